// Stand-in for the game's engine, which is not part of this code.
// A particle effect as made in the editor: emitters placed, emitter kinds and particle kinds.
using System;
using System.Collections.Generic;

namespace Paris.Engine.Graphics
{
    public class ParticleSystemProject
    {
        public List<ParticleEmitterInstance> EmitterInstances = new List<ParticleEmitterInstance>();
        public List<ParticleEmitterPattern> EmitterPatterns = new List<ParticleEmitterPattern>();
        public List<ParticlePattern> ParticlePatterns = new List<ParticlePattern>();

        /// <summary>A copy whose lists and items can be changed without touching this project.</summary>
        public ParticleSystemProject Clone()
        {
            ParticleSystemProject copy = new ParticleSystemProject();
            foreach (ParticleEmitterInstance instance in EmitterInstances)
            {
                copy.EmitterInstances.Add(instance.MemberwiseCopy());
            }
            foreach (ParticleEmitterPattern pattern in EmitterPatterns)
            {
                ParticleEmitterPattern patternCopy = pattern.MemberwiseCopy();
                patternCopy.ParticleInstances = new List<ParticleInstance>();
                foreach (ParticleInstance particle in pattern.ParticleInstances)
                {
                    patternCopy.ParticleInstances.Add(particle.MemberwiseCopy());
                }
                copy.EmitterPatterns.Add(patternCopy);
            }
            foreach (ParticlePattern pattern in ParticlePatterns)
            {
                copy.ParticlePatterns.Add(pattern.MemberwiseCopy());
            }
            return copy;
        }
    }
}
