/*
 * Serializes GoblinKnife actors on top of GoblinJavelinReadWriter, so the stream holds the
 * javelin's whole record first and then this class's fields. The Data section stores the knife's
 * own AttackPattern as an Int32. The Graphic section stores the jump sound followed by one float,
 * JumpSpeed. The static ParisObject.SerializingScope selects the sections, and both methods check
 * it the same way so the byte positions stay matched.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class GoblinKnifeReadWriter : GoblinJavelinReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.GoblinKnife";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // The instance is created only when none is supplied, before the javelin base
                // reads into it.
                obj = new Paris.Game.Actor.GoblinKnife();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.GoblinKnife knife1 = (Paris.Game.Actor.GoblinKnife)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                // This reads GoblinKnife.AttackPatternType, a nested type of GoblinKnife, and not
                // GoblinAxe's enum of the same name.
                knife1.AttackPattern = (Paris.Game.Actor.GoblinKnife.AttackPatternType)reader.ReadInt32();
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                // Sound first, then a single-float JumpSpeed, matching the order used in Write.
                knife1.JumpSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                knife1.JumpSpeed = reader.ReadSingle();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.GoblinKnife knife1 = (Paris.Game.Actor.GoblinKnife)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                // The enum goes out as an int, 4 bytes.
                writer.Write((int)knife1.AttackPattern);
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                BinaryContentManager.Singleton.Save(writer, knife1.JumpSound, null);
                writer.Write(knife1.JumpSpeed);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            list1.Add(typeof(GoblinKnifeReadWriter).AssemblyQualifiedName);
            // Both this read-writer and the knife's enum type are appended after the javelin
            // chain's entries.
            list1.Add(typeof(Paris.Game.Actor.GoblinKnife.AttackPatternType).AssemblyQualifiedName);
            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return -1269257583;
            }
        }
    }
}
