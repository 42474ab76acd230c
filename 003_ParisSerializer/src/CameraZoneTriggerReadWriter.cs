/*
 * Serializes a CameraZoneTrigger's camera zone rectangle after the fields handled by the trigger
 * base read writer. The rectangle goes out as four Int32 values in X, Y, Width, Height order and
 * is rebuilt from them in that same order on read. The data is written only in Common or Editor
 * scope, so it is absent from Network-scope streams, and both sides must use the same scope to
 * stay aligned.
 */
using System.Collections.Generic;
using Paris.Game;
using Paris.Engine;
using Paris.Game.Triggers;

namespace ParisSerializer
{
    /// <summary>
    /// Binary read writer for the Paris.Game.Triggers.CameraZoneTrigger class.
    /// </summary>
    public class CameraZoneTriggerReadWriter : TriggerReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Game.Triggers.CameraZoneTrigger");
        }

        public override int VERSION
        {
            get { return 1912151803; }
        }

        #endregion

        #region Reads/Writes
        /// <summary>
        /// A null obj yields a fresh CameraZoneTrigger; otherwise the given instance is filled in
        /// place.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null) obj = new CameraZoneTrigger();
            base.Read(reader, ref obj);
            CameraZoneTrigger real = (CameraZoneTrigger)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                  // Example: a zone at (0, 0) sized 640 by 360 is read as 0, 0, 640, 360 and
                  // becomes that Rectangle.
                  var _local0 = reader.ReadInt32();
                  var _local1 = reader.ReadInt32();
                  var _local2 = reader.ReadInt32();
                  var _local3 = reader.ReadInt32();
                  real.CameraZone = new Microsoft.Xna.Framework.Rectangle(_local0, _local1, _local2, _local3);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            CameraZoneTrigger real = (CameraZoneTrigger)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                  writer.Write(real.CameraZone.X);
                  writer.Write(real.CameraZone.Y);
                  writer.Write(real.CameraZone.Width);
                  writer.Write(real.CameraZone.Height);
            }
        }

        /// <summary>
        /// Appends this read writer's assembly-qualified name to the dependencies collected by the
        /// trigger base.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(CameraZoneTriggerReadWriter).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
