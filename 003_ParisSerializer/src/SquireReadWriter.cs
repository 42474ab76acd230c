/*
 * Serializes Squire objects by running the PlayerReadWriter chain first and then, under the
 * CONSTRUCT or RUNTIME scope, three sound IDs handed to BinaryContentManager.Singleton. Read and
 * Write process EjectedFromPaladinSound, EnteredPaladinSound and JumpInPaladinSound in that order,
 * and each read result is cast to SoundID, so the two orders must stay in step.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class SquireReadWriter : PlayerReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Squire";
        }

        public override int VERSION
        {
            get { return 835572972; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new Squire();
            }

            // Player data precedes the sounds in the stream.
            base.Read(reader, ref obj);

            Squire squire = (Squire)obj;

            

            // Under INSTANCE or any other scope none of the three sounds is in the stream.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                // The content manager decides how many bytes each sound occupies; this code only
                // fixes their order.
                squire.EjectedFromPaladinSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                

                squire.EnteredPaladinSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                

                squire.JumpInPaladinSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

            }

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Squire squire = (Squire)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                BinaryContentManager.Singleton.Save(writer, squire.EjectedFromPaladinSound, null);

                

                BinaryContentManager.Singleton.Save(writer, squire.EnteredPaladinSound, null);

                

                BinaryContentManager.Singleton.Save(writer, squire.JumpInPaladinSound, null);

            }

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Appended after all names from the base list.
            dependencies.Add(typeof(SquireReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
