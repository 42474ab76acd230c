/*
 * Serializes BoidFX objects: the FXReadWriter base handles inherited data first, then five boid
 * settings follow in a fixed order, but only when ParisObject.SerializingScope is CONSTRUCT or
 * RUNTIME. Read and Write use the same scope test and the same field order and types (bool, float,
 * float, bool, float), so a stream written under one scope must be read under that same scope or
 * the reader falls out of step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Effects;

namespace ParisSerializer
{
    public class BoidFXReadWriter : FXReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Effects.BoidFX";
        }

        public override int VERSION
        {
            get { return 1817132380; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new BoidFX();
            }

            base.Read(reader, ref obj);

            BoidFX boidfx = (BoidFX)obj;

            

            // Under any other scope nothing extra is read here, matching Write, which also skips
            // these fields.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                boidfx.AttractionEnabled = reader.ReadBoolean();

                

                boidfx.AttractionFactor = reader.ReadSingle();

                

                boidfx.DispersionDistance = reader.ReadSingle();

                

                boidfx.DispersionEnabled = reader.ReadBoolean();

                

                boidfx.DispersionFactor = reader.ReadSingle();

            }

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            BoidFX boidfx = (BoidFX)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                writer.Write(boidfx.AttractionEnabled);

                

                // Casting to Single selects the four-byte float overload, which ReadSingle expects
                // on the way back.
                writer.Write((Single)boidfx.AttractionFactor);

                

                writer.Write((Single)boidfx.DispersionDistance);

                

                writer.Write(boidfx.DispersionEnabled);

                

                writer.Write((Single)boidfx.DispersionFactor);

            }

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // The returned list holds the base's entries followed by this type's
            // assembly-qualified name.
            dependencies.Add(typeof(BoidFXReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
