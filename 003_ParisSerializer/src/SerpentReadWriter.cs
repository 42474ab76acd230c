/*
 * Serializes Serpent actors on top of SegmentedEnemyReadWriter, which adds nothing to the enemy
 * record. The Data section holds three movement floats and the MovementZone rectangle as four
 * ints. The Graphic section holds the body-part count, the body-part path and the spacing between
 * parts. The static ParisObject.SerializingScope selects which sections appear, and Read walks
 * them in Write's order.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class SerpentReadWriter : SegmentedEnemyReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Serpent";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Created only when no object is supplied, before the base chain reads into it.
                obj = new Paris.Game.Actor.Serpent();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.Serpent serpent1 = (Paris.Game.Actor.Serpent)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                serpent1.MovementAccel = reader.ReadSingle();
                serpent1.MovementAngularSpeed = reader.ReadSingle();
                serpent1.MovementMaxSpeed = reader.ReadSingle();
                // The four ints arrive in Rectangle constructor order: X, Y, Width, Height.
                int num1 = reader.ReadInt32();
                int num2 = reader.ReadInt32();
                int num3 = reader.ReadInt32();
                int num4 = reader.ReadInt32();
                serpent1.MovementZone = new Microsoft.Xna.Framework.Rectangle(num1, num2, num3, num4);
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                // BodyPartCount is only read here as a value; no parts are created from it in this
                // method.
                serpent1.BodyPartCount = reader.ReadInt32();
                // A null BodyPartPath is written as "", so it reads back as an empty string.
                serpent1.BodyPartPath = reader.ReadString();
                serpent1.PartSpacing = reader.ReadInt32();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Serpent serpent1 = (Paris.Game.Actor.Serpent)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                writer.Write(serpent1.MovementAccel);
                writer.Write(serpent1.MovementAngularSpeed);
                writer.Write(serpent1.MovementMaxSpeed);
                // The zone takes 16 bytes, written field by field in the order Read passes them to
                // the Rectangle constructor.
                writer.Write(serpent1.MovementZone.X);
                writer.Write(serpent1.MovementZone.Y);
                writer.Write(serpent1.MovementZone.Width);
                writer.Write(serpent1.MovementZone.Height);
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                writer.Write(serpent1.BodyPartCount);
                // The empty-string substitute keeps the string write from receiving null.
                writer.Write((serpent1.BodyPartPath == null) ? "" : serpent1.BodyPartPath);
                writer.Write(serpent1.PartSpacing);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            // Appends this class's name after SegmentedEnemyReadWriter's chain of entries.
            list1.Add(typeof(SerpentReadWriter).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return -638561606;
            }
        }
    }
}
