// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine
{
    /// <summary>Marks a property holding the path of an actor template (under 2d\Actor2d, optionally of a folder and type).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ActorPathAttribute : Attribute
    {
        public string Folder { get; private set; }
        public Type ActorType { get; private set; }

        public ActorPathAttribute()
        {
        }

        public ActorPathAttribute(string folder, Type actorType)
        {
            Folder = folder;
            ActorType = actorType;
        }
    }
}
