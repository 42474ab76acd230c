// Stand-in for the game's engine, which is not part of this code.
// An emitter placed in a particle system project: which emitter pattern, where, after what delay.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics
{
    public class ParticleEmitterInstance
    {
        public bool AttachToSystem;
        public int ClusterID;
        public float EmitterInstanceDelay;
        public Vector2 Offset;
        public int PatternID;
        public bool Stopped;

        internal ParticleEmitterInstance MemberwiseCopy()
        {
            return (ParticleEmitterInstance)MemberwiseClone();
        }
    }
}
