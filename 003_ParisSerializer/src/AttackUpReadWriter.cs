/*
 * Reads and writes AttackUp objects. Read creates the instance when none is given, lets the
 * AttackMod, PlayerMod and Spell readers fill the inherited fields, and then reads three
 * visual-effect values. Write follows the same order, so each base writes its part first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class AttackUpReadWriter : AttackModReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.AttackUp";
        }

        public override int VERSION { get { return 796908893; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // With nonPublic set to true, Activator can use a non-public parameterless
            // constructor; the new object is then passed down by ref.
            if (obj == null)
                obj = (AttackUp)Activator.CreateInstance(typeof(AttackUp), true);

            base.Read(reader, ref obj);

            AttackUp Thing = (AttackUp)obj;

            // These three fields are in the stream only under Game or Full scope; the writer must
            // have used the same scope, or every read after this point falls out of step.
            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                Thing.VFXDuration = reader.ReadSingle();
                Thing.VFXSpawnQuantity = reader.ReadInt32();
                Thing.VFXSpeed = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            AttackUp Thing = (AttackUp)obj;

            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                writer.Write(Thing.VFXDuration);
                writer.Write(Thing.VFXSpawnQuantity);
                writer.Write(Thing.VFXSpeed);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(AttackUpReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
