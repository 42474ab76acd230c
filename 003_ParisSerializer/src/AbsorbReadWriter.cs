/*
 * Converts a Paris.Game.Spells.Absorb to and from a binary stream on top of SpellReadWriter. Read
 * and Write each let the base class handle the inherited fields first, then handle Absorb's own
 * fields in the same fixed order. Those fields are read or written only while the static
 * ParisObject.SerializingScope is SerializeAll or SerializeFiltered. The scope in force when a
 * stream is read must therefore match the one used when it was written, or later bytes are taken
 * for the wrong fields. GetDependencies extends the base list with this class's type name.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class AbsorbReadWriter : SpellReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.Absorb"; }

        public override int VERSION { get { return -1156682105; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A caller may pass an existing object to fill in. Only when it passes null is a fresh
            // Absorb created here, before base.Read fills the inherited fields into it.
            if (obj == null)
            {
                obj = new Paris.Game.Spells.Absorb();
            }
            base.Read(reader, ref obj);
            Paris.Game.Spells.Absorb casted = ((Paris.Game.Spells.Absorb)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeFiltered)))
            {
                casted.AmountAbsorbed = reader.ReadInt32();
                casted.DelayBetweenTargets = reader.ReadSingle();
                casted.ExplosionAcceleration = reader.ReadSingle();
                // Strings come back exactly as stored, so a path that was null at write time reads
                // back as an empty string, because Write stores null as "".
                string explosionFXPathString = reader.ReadString();
                casted.ExplosionFXPath = explosionFXPathString;
                casted.ExplosionInitialSpeed = reader.ReadSingle();
                casted.ExplosionMaxSpeed = reader.ReadSingle();
                string healFXPathString = reader.ReadString();
                casted.HealFXPath = healFXPathString;
                // The sound ID is decoded by the shared BinaryContentManager rather than by this
                // reader, mirroring the Save call in Write.
                casted.HealSound = ((Paris.Engine.Audio.SoundID)(Paris.Engine.BinaryContentManager.Singleton.Read(reader)));
                string trailFXPathString = reader.ReadString();
                casted.TrailFXPath = trailFXPathString;   
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.Absorb casted = ((Paris.Game.Spells.Absorb)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeFiltered)))
            {
                writer.Write(casted.AmountAbsorbed);
                writer.Write(casted.DelayBetweenTargets);
                writer.Write(casted.ExplosionAcceleration);
                // BinaryWriter.Write(string) writes a length prefix and then the characters, and
                // it rejects null, so null paths are stored as empty strings.
                string explosionFXPathString = ((casted.ExplosionFXPath == null) ? "" : casted.ExplosionFXPath);
                writer.Write(explosionFXPathString);
                writer.Write(casted.ExplosionInitialSpeed);
                writer.Write(casted.ExplosionMaxSpeed);
                string healFXPathString = ((casted.HealFXPath == null) ? "" : casted.HealFXPath);
                writer.Write(healFXPathString);
                Paris.Engine.BinaryContentManager.Singleton.Save(writer, casted.HealSound, null);
                string trailFXPathString = ((casted.TrailFXPath == null) ? "" : casted.TrailFXPath);
                writer.Write(trailFXPathString);
            }
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            // Appends this reader's assembly-qualified name to whatever the base readers listed.
            dependencies.Add(typeof(AbsorbReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
