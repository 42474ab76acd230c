/*
 * Binds the LevelEntrance class to a binary read writer that adds no fields of its own. Everything
 * stored for a level entrance comes from the GameObject2d base read writer, while this class
 * supplies the linked class name, a version number and a dependency entry.
 */
using System.Collections.Generic;
using Paris.Game;
using Paris.Engine;
using Paris.Game.Triggers;

namespace ParisSerializer
{
    /// <summary>
    /// Binary read writer for the Paris.Game.Triggers.LevelEntrance class.
    /// </summary>
    public class LevelEntranceReadWriter : GameObject2dReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Game.Triggers.LevelEntrance");
        }

        public override int VERSION
        {
            get { return 1700424450; }
        }

        #endregion

        #region Reads/Writes
        /// <summary>
        /// Creates the LevelEntrance only when obj is null and otherwise delegates to the base. The
        /// cast throws InvalidCastException if obj holds an unrelated type.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null) obj = new LevelEntrance();
            base.Read(reader, ref obj);
            LevelEntrance real = (LevelEntrance)obj;
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            LevelEntrance real = (LevelEntrance)obj;
        }

        /// <summary>
        /// Adds this read writer's assembly-qualified name to the base list.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(LevelEntranceReadWriter).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
