/*
 * Reads and writes the fields common to Spell types, layered on GameObject2dReadWriter. After the
 * base data it stores an apply sound, the paladin spell type, a weapon-break sound flag, an apply
 * effect path and a spell name. Subclass readers such as BurstReadWriter call base first, so these
 * fields come before their own.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class SpellReadWriter : GameObject2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.Spell";
        }

        public override int VERSION { get { return -792623614; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            base.Read(reader, ref obj);

            Spell Thing = (Spell)obj;

            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                Thing.ApplySound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
                // The enum is stored as its underlying int value, because Write casts it to int.
                Thing.PaladinSpell = (Spell.PaladinSpellType)reader.ReadInt32();
                Thing.PlayWeaponBreakSound = reader.ReadBoolean();
                Thing.SpellApplyFXPath = reader.ReadString();
                Thing.SpellName = reader.ReadString();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Spell Thing = (Spell)obj;

            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                Paris.Engine.BinaryContentManager.Singleton.Save(writer, Thing.ApplySound, null);
                writer.Write((int)Thing.PaladinSpell);
                writer.Write(Thing.PlayWeaponBreakSound);
                // Null strings are written as empty strings, so after a round trip they come back
                // empty, not null.
                writer.Write(Thing.SpellApplyFXPath == null ? "" : Thing.SpellApplyFXPath);
                writer.Write(Thing.SpellName == null ? "" : Thing.SpellName);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(SpellReadWriter).AssemblyQualifiedName);
            // Besides this reader, the assembly-qualified name of the PaladinSpellType enum is
            // listed, since Read and Write cast to and from it.
            dependencies.Add(typeof(Spell.PaladinSpellType).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
