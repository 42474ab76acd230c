/*
 * Serializes a TutorialTrigger in two scope-gated groups after the trigger base fields. The
 * tutorial type is written as an Int32 in Common or Editor scope, and the start and success sounds
 * follow in Common or Network scope. In Common scope both groups are present with the type first;
 * Editor scope holds only the type, and Network scope only the two sounds. The sounds are nested
 * SoundID objects handed to BinaryContentManager.Singleton rather than written field by field
 * here.
 */
using System.Collections.Generic;
using Paris.Game;
using Paris.Engine;
using Paris.Game.Triggers;
using Paris.Game.Data;

namespace ParisSerializer
{
    public class TutorialTriggerReadWriter : TriggerReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Game.Triggers.TutorialTrigger");
        }

        public override int VERSION
        {
            get { return 145053707; }
        }

        #endregion

        #region Reads/Writes
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null) obj = new TutorialTrigger();
            base.Read(reader, ref obj);
            TutorialTrigger real = (TutorialTrigger)obj;

            // This block and the next are checked separately, so in Common scope both run, in this
            // order.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                  real.Tutorial = (TutorialType)reader.ReadInt32();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Network)
            {
                  // Each SoundID is read back through the content manager and cast, the start
                  // sound before the success sound, as Write stored them. The cast throws if the
                  // stream holds a different object type at this point.
                  real.TutorialStartSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
                  real.TutorialSuccessSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            TutorialTrigger real = (TutorialTrigger)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                  writer.Write((int)real.Tutorial);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Network)
            {
                  // The order here must match the two Read calls: the start sound first, then the
                  // success sound.
                  Paris.Engine.BinaryContentManager.Singleton.Save(writer, real.TutorialStartSound, null);
                  Paris.Engine.BinaryContentManager.Singleton.Save(writer, real.TutorialSuccessSound, null);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(TutorialTriggerReadWriter).AssemblyQualifiedName);
            // TutorialType is listed because its values are stored as Int32 in the stream.
            depends.Add(typeof(TutorialType).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
