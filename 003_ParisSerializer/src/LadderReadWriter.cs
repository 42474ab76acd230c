/*
 * Serializes a Ladder's animation set name after the trigger base fields, only in Common or
 * Network scope. The name is written as a length-prefixed BinaryWriter string. A null name is
 * written as an empty string, so after a round trip a null AnimationSet comes back as "" rather
 * than null.
 */
using System.Collections.Generic;
using Paris.Game;
using Paris.Engine;
using Paris.Game.Triggers;

namespace ParisSerializer
{
    /// <summary>
    /// Binary read writer for the Paris.Game.Triggers.Ladder class.
    /// </summary>
    public class LadderReadWriter : TriggerReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Game.Triggers.Ladder");
        }

        public override int VERSION
        {
            get { return 1130746778; }
        }

        #endregion

        #region Reads/Writes
        /// <summary>
        /// Creates a Ladder when obj is null, then lets the base class consume its part of the
        /// stream before the name is read.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null) obj = new Ladder();
            base.Read(reader, ref obj);
            Ladder real = (Ladder)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Network)
            {
                  real.AnimationSet = reader.ReadString();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            Ladder real = (Ladder)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Network)
            {
                  writer.Write(real.AnimationSet == null ? "" : real.AnimationSet);
            }
        }

        /// <summary>
        /// Adds this read writer's assembly-qualified name to the list from the base.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(LadderReadWriter).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
