// Stand-in for the game's engine, which is not part of this code.
// An emitter: the particle instances it spawns, once or looping.
using System;
using System.Collections.Generic;

namespace Paris.Engine.Graphics
{
    public class ParticleEmitterPattern
    {
        public float EmitterClassDelay;
        public bool Looping;
        public string Name;
        public List<ParticleInstance> ParticleInstances = new List<ParticleInstance>();
        public bool Stopped;

        internal ParticleEmitterPattern MemberwiseCopy()
        {
            return (ParticleEmitterPattern)MemberwiseClone();
        }
    }
}
