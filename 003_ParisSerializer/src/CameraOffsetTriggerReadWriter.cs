/*
 * Stores a CameraOffsetTrigger's camera offset as binary, after the fields the trigger base read
 * writer handles. The OffsetPosition enum is written as its Int32 value and cast back on read.
 * This happens only when SerializingScope is Common or Editor, so a Network-scope stream carries
 * no offset for this class.
 */
using System.Collections.Generic;
using Paris.Game;
using Paris.Engine;
using Paris.Game.Triggers;

namespace ParisSerializer
{
    /// <summary>
    /// Binary read writer for the Paris.Game.Triggers.CameraOffsetTrigger class.
    /// </summary>
    public class CameraOffsetTriggerReadWriter : TriggerReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Game.Triggers.CameraOffsetTrigger");
        }

        public override int VERSION
        {
            get { return 1696744055; }
        }

        #endregion

        #region Reads/Writes
        /// <summary>
        /// Builds a new CameraOffsetTrigger when obj is null. base.Read must run first because the
        /// base fields come before the offset in the stream.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null) obj = new CameraOffsetTrigger();
            base.Read(reader, ref obj);
            CameraOffsetTrigger real = (CameraOffsetTrigger)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                  real.CameraOffset = (CameraOffsetTrigger.OffsetPosition)reader.ReadInt32();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            CameraOffsetTrigger real = (CameraOffsetTrigger)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                  // Writing the enum as an int takes a fixed four bytes per trigger, which matches
                  // the ReadInt32 in Read.
                  writer.Write((int)real.CameraOffset);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(CameraOffsetTriggerReadWriter).AssemblyQualifiedName);
            // The OffsetPosition enum type is listed as well, because the stream holds its values.
            depends.Add(typeof(CameraOffsetTrigger.OffsetPosition).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
