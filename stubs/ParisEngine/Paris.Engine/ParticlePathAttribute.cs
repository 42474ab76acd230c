// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine
{
    /// <summary>Marks a property holding the path of a particle system project.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ParticlePathAttribute : Attribute
    {
    }
}
