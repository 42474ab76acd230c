/*
 * Stores a ParticleSystemProject as three count-prefixed lists: emitter instances, emitter
 * patterns and particle patterns, in that order. Each element is written and read through
 * BinaryContentManager.Singleton, so the element classes supply their own layout; this class only
 * writes an Int32 count before each list. Unlike the menu read-writers, there is no scope check,
 * so all three lists are processed in every scope.
 */
using System;
using Paris;
using Paris.System;
using Paris.Engine;
using Paris.Engine.Graphics;
using System.Collections.Generic;
using System.IO;

namespace ParisSerializer
{
    public class ParticleSystemProjectReadWriter
		: BinaryReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.ParticleSystemProject";
        }
        public override int VERSION
        {
            get { return 810178919; }
        }

		public override void Read(BinaryReader reader, ref object obj)
        {	
            if (obj == null)
            {
                obj = new ParticleSystemProject();
            }
            
			// Base fields are read before the lists, matching the order in Write.
			base.Read(reader, ref obj);
            
			ParticleSystemProject	_object = (ParticleSystemProject)obj;

            // Entries are appended to the existing list, so a passed-in project keeps whatever it
            // already held; a count of 0 or below reads nothing.
            int count = reader.ReadInt32();

            for (int i = 0; i < count; ++i)
            {
                // The content manager reads one element of whatever layout it saved, and the
                // result is cast to the list's element type.
                ParticleEmitterInstance _instance = (ParticleEmitterInstance)BinaryContentManager.Singleton.Read(reader);
                _object.EmitterInstances.Add(_instance);
            }

            // The second count follows directly after the last emitter instance; for example, two
            // instances and one pattern give Int32 2, two elements, Int32 1, one element, then the
            // third count.
            int count2 = reader.ReadInt32();

            for (int i = 0; i < count2; ++i)
            {
                ParticleEmitterPattern _pattern = (ParticleEmitterPattern)BinaryContentManager.Singleton.Read(reader);
                _object.EmitterPatterns.Add(_pattern);
            }

            int count3 = reader.ReadInt32();

            for (int i = 0; i < count3; ++i)
            {
                ParticlePattern _particle = (ParticlePattern)BinaryContentManager.Singleton.Read(reader);
                _object.ParticlePatterns.Add(_particle);
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

			ParticleSystemProject	_object = (ParticleSystemProject)obj;
        
			// The count is written before the loop so Read knows how many elements to pull.
			writer.Write(_object.EmitterInstances.Count);
            
			for (int i = 0; i < _object.EmitterInstances.Count; ++i)
            {
                BinaryContentManager.Singleton.Save(writer, _object.EmitterInstances[i], null);
            }

            writer.Write(_object.EmitterPatterns.Count);
            for (int i = 0; i < _object.EmitterPatterns.Count; ++i)
            {
                BinaryContentManager.Singleton.Save(writer, _object.EmitterPatterns[i], null);
            }

            writer.Write(_object.ParticlePatterns.Count);
            for (int i = 0; i < _object.ParticlePatterns.Count; ++i)
            {
                // Particle patterns are written last, matching the third loop in Read.
                BinaryContentManager.Singleton.Save(writer, _object.ParticlePatterns[i], null);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<String> deps = base.GetDependencies(obj);

            deps.Add(typeof(ParticleSystemProjectReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
