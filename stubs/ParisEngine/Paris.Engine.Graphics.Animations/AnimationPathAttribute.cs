// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Graphics.Animations
{
    /// <summary>Marks a property holding the path of an animation set, optionally under a folder.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AnimationPathAttribute : Attribute
    {
        public string Folder { get; private set; }

        public AnimationPathAttribute()
        {
        }

        public AnimationPathAttribute(string folder)
        {
            Folder = folder;
        }
    }
}
