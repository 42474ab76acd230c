/*
 * Serializes a LevelSwitchTrigger's exit direction, target entrance and target scene path after
 * the trigger base fields. All three are written only in Common or Editor scope. They must be read
 * in the order they were written: the Int32 direction first, then the two length-prefixed strings,
 * entrance before scene path.
 */
using System.Collections.Generic;
using Paris.Game;
using Paris.Engine;
using Paris.Game.Triggers;

namespace ParisSerializer
{
    /// <summary>
    /// Binary read writer for the Paris.Game.Triggers.LevelSwitchTrigger class.
    /// </summary>
    public class LevelSwitchTriggerReadWriter : TriggerReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Game.Triggers.LevelSwitchTrigger");
        }

        public override int VERSION
        {
            get { return -1794909783; }
        }

        #endregion

        #region Reads/Writes
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            // A null obj is replaced by a new LevelSwitchTrigger, and the caller receives it
            // through the ref parameter.
            if (obj == null) obj = new LevelSwitchTrigger();
            base.Read(reader, ref obj);
            LevelSwitchTrigger real = (LevelSwitchTrigger)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                  real.DirectionToExit = (LevelSwitchTrigger.ExitDirection)reader.ReadInt32();
                  // Strings come back exactly as written, so an entrance or scene path that was
                  // null when saved is read as an empty string.
                  real.TargetEntrance = reader.ReadString();
                  real.TargetScenePath = reader.ReadString();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            LevelSwitchTrigger real = (LevelSwitchTrigger)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                  writer.Write((int)real.DirectionToExit);
                  // Null strings become "" because the string writer needs a value to
                  // length-prefix.
                  writer.Write(real.TargetEntrance == null ? "" : real.TargetEntrance);
                  writer.Write(real.TargetScenePath == null ? "" : real.TargetScenePath);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(LevelSwitchTriggerReadWriter).AssemblyQualifiedName);
            // ExitDirection is listed because its values are stored in the stream.
            depends.Add(typeof(LevelSwitchTrigger.ExitDirection).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
