/*
 * Serializes WispFX objects after the FXReadWriter base data, adding three travel settings when
 * the scope is CONSTRUCT or RUNTIME. TravelCurve goes through BinaryContentManager.Singleton and
 * is cast back to ParisCurve on Read, then TravelSpeed and VerticalDistanceToTravel follow as
 * four-byte floats. Read and Write share the scope test and the order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Effects;
using Paris.Engine.Types;

namespace ParisSerializer
{
    public class WispFXReadWriter : FXReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Effects.WispFX";
        }

        public override int VERSION
        {
            get { return -1886880753; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new WispFX();
            }

            base.Read(reader, ref obj);

            WispFX wispfx = (WispFX)obj;

            

            // Outside these two scopes the stream holds nothing here beyond the base data.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                // The curve is the first field, so any change in how the content manager stores it
                // shifts the two floats after it.
                wispfx.TravelCurve = (ParisCurve)BinaryContentManager.Singleton.Read(reader);

                

                wispfx.TravelSpeed = reader.ReadSingle();

                

                wispfx.VerticalDistanceToTravel = reader.ReadSingle();

            }

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            WispFX wispfx = (WispFX)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                BinaryContentManager.Singleton.Save(writer, wispfx.TravelCurve, null);

                

                // Single casts keep both values at four bytes for ReadSingle.
                writer.Write((Single)wispfx.TravelSpeed);

                

                writer.Write((Single)wispfx.VerticalDistanceToTravel);

            }

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(WispFXReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
