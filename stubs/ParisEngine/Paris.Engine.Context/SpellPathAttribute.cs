// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Context
{
    /// <summary>Marks a property holding the path of a spell.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SpellPathAttribute : Attribute
    {
    }
}
