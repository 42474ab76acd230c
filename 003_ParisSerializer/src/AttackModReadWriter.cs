/*
 * Reads and writes AttackMod objects by deferring to PlayerModReadWriter; AttackMod stores no
 * fields of its own, so its bytes are exactly the PlayerMod layout.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class AttackModReadWriter : PlayerModReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.AttackMod";
        }

        public override int VERSION { get { return -748915203; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // No instance is created here when obj is null; AttackUpReadWriter creates its object
            // before it calls down to this reader.
            base.Read(reader, ref obj);

            AttackMod Thing = (AttackMod)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            AttackMod Thing = (AttackMod)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(AttackModReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
