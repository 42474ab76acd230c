/*
 * Reads and writes the fields shared by PlayerMod types. After SpellReadWriter handles the Spell
 * data, it stores a blink duration, a cancel flag, a duration and a factor. Subclass readers such
 * as AttackUpReadWriter create the object and call down here, so these four values sit right after
 * the Spell fields and before any subclass fields.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class PlayerModReadWriter : SpellReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.PlayerMod";
        }

        public override int VERSION { get { return -933668841; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // This reader does not create an instance, so the object must come from a subclass
            // reader or from the caller.
            base.Read(reader, ref obj);

            PlayerMod Thing = (PlayerMod)obj;

            // The four fields appear only under Game or Full scope, in the same order as Write:
            // float, bool, float, float.
            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                Thing.BlinkDuration = reader.ReadSingle();
                Thing.CancelOtherSpellsWithSameStat = reader.ReadBoolean();
                Thing.Duration = reader.ReadSingle();
                Thing.Factor = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            PlayerMod Thing = (PlayerMod)obj;

            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                writer.Write(Thing.BlinkDuration);
                writer.Write(Thing.CancelOtherSpellsWithSameStat);
                writer.Write(Thing.Duration);
                writer.Write(Thing.Factor);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(PlayerModReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
