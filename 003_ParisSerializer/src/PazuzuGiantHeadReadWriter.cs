/*
 * Serializes Paris.Game.Actor.PazuzuGiantHead on top of SegmentedEnemyReadWriter, using two field
 * groups chosen by the static ParisObject.SerializingScope. The movement settings belong to the
 * Global group, and the body-part count and wind particle path belong to the NonCatProperties
 * group. AllProperties writes both groups, movement first. Read tests the same scopes in the same
 * order, so the scope must not change between writing and reading a stream.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;


using Paris.Engine;
using Paris.Engine.Types;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class PazuzuGiantHeadReadWriter : SegmentedEnemyReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.PazuzuGiantHead";
        }

        public override int VERSION
        {
            get
            {
                return 487889153;
            }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Game.Actor.PazuzuGiantHead();
            base.Read(reader, ref obj);
            Paris.Game.Actor.PazuzuGiantHead AsMyClass = (Paris.Game.Actor.PazuzuGiantHead)obj;

            // Under the Global scope alone this block is the whole of the class's data: 28 bytes,
            // made of three floats and then four Int32 rectangle values.
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AllProperties ||
                Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Global)
            {
                AsMyClass.MovementAccel = reader.ReadSingle();
                AsMyClass.MovementAngularSpeed = reader.ReadSingle();
                AsMyClass.MovementMaxSpeed = reader.ReadSingle();
                // The Rectangle is stored as X, Y, Width and Height, four Int32 values, and
                // rebuilt in that order.
                int MovementZone_X = reader.ReadInt32();
                int MovementZone_Y = reader.ReadInt32();
                int MovementZone_Width = reader.ReadInt32();
                int MovementZone_Height = reader.ReadInt32();
                AsMyClass.MovementZone = new Microsoft.Xna.Framework.Rectangle(MovementZone_X, MovementZone_Y, MovementZone_Width, MovementZone_Height);
            }

            // This second test runs independently of the first, so under AllProperties both blocks
            // are read, one after the other.
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AllProperties ||
                Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.NonCatProperties)
            {
                AsMyClass.BodyPartCount = reader.ReadInt32();
                // ReadString reads the length-prefixed string that BinaryWriter.Write(string)
                // produced; a null path was written as an empty string, so it comes back empty,
                // not null.
                AsMyClass.WindParticlePath = reader.ReadString();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.PazuzuGiantHead AsMyClass = (Paris.Game.Actor.PazuzuGiantHead)obj;
            // This block is written before the NonCatProperties block, the same order in which
            // Read reads them.
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AllProperties ||
                Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Global)
            {
                writer.Write(AsMyClass.MovementAccel);
                writer.Write(AsMyClass.MovementAngularSpeed);
                writer.Write(AsMyClass.MovementMaxSpeed);
                writer.Write(AsMyClass.MovementZone.X);
                writer.Write(AsMyClass.MovementZone.Y);
                writer.Write(AsMyClass.MovementZone.Width);
                writer.Write(AsMyClass.MovementZone.Height);
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AllProperties ||
                Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.NonCatProperties)
            {
                writer.Write(AsMyClass.BodyPartCount);
                // A null path is replaced by an empty string, because BinaryWriter.Write(string)
                // throws ArgumentNullException on null.
                writer.Write(AsMyClass.WindParticlePath == null ? "" : AsMyClass.WindParticlePath);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> tmp = base.GetDependencies(obj);
            tmp.Add(typeof(PazuzuGiantHeadReadWriter).AssemblyQualifiedName);
            return tmp;
        }
    }
}
