/*
 * Reads and writes a Bumper's state as binary. The base GameObject2d read writer handles the
 * inherited fields first, and then this class adds the collision box as four Int32 values. Read
 * and Write must keep the same field order. Both touch the box only when SerializingScope is
 * Common or Network, so the writer and the reader need the same scope, or later data is read from
 * the wrong offset.
 */
using System.Collections.Generic;
using Paris.Game;
using Paris.Engine;

namespace ParisSerializer
{
    public class BumperReadWriter : GameObject2dReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Game.Bumper");
        }

        public override int VERSION
        {
            get { return -987496006; }
        }

        #endregion

        #region Reads/Writes
        /// <summary>
        /// Creates a Bumper when obj is null, so a caller can pass null to get a new object, or
        /// pass an existing one to have it filled in place through the ref parameter.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null) obj = new Bumper();
            base.Read(reader, ref obj);
            Bumper real = (Bumper)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Network)
            {
                  // Reads X, Y, Width and Height in the order Write stored them, so a box of (10,
                  // 20, 32, 48) comes back as that Rectangle from 16 bytes.
                  var _local0 = reader.ReadInt32();
                  var _local1 = reader.ReadInt32();
                  var _local2 = reader.ReadInt32();
                  var _local3 = reader.ReadInt32();
                  real.CollisionBox = new Microsoft.Xna.Framework.Rectangle(_local0, _local1, _local2, _local3);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            Bumper real = (Bumper)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Network)
            {
                  writer.Write(real.CollisionBox.X);
                  writer.Write(real.CollisionBox.Y);
                  writer.Write(real.CollisionBox.Width);
                  writer.Write(real.CollisionBox.Height);
            }
        }

        /// <summary>
        /// Extends the list returned by the base class with this read writer's assembly-qualified
        /// name.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(BumperReadWriter).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
