/*
 * Serializes Paris.Game.Spells.DefenseUp on top of DefenseModReadWriter. After the inherited
 * fields it appends three visual-effect values: VFXDuration as a float, VFXSpawnQuantity as an
 * Int32 and VFXSpeed as a float. They are handled only under the SerializeAll or SerializeFiltered
 * scope, which Read and Write check identically.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class DefenseUpReadWriter : DefenseModReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.DefenseUp"; }

        public override int VERSION { get { return 796908893; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // DefenseModReadWriter creates no object itself, so the concrete DefenseUp is made
                // here first.
                obj = new Paris.Game.Spells.DefenseUp();
            }
            base.Read(reader, ref obj);
            Paris.Game.Spells.DefenseUp casted = ((Paris.Game.Spells.DefenseUp)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeFiltered)))
            {
                // These take twelve bytes in the order float, int, float. A reader and writer
                // under different scopes would disagree on whether these bytes exist at all.
                casted.VFXDuration = reader.ReadSingle();
                casted.VFXSpawnQuantity = reader.ReadInt32();
                casted.VFXSpeed = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.DefenseUp casted = ((Paris.Game.Spells.DefenseUp)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeFiltered)))
            {
                writer.Write(casted.VFXDuration);
                writer.Write(casted.VFXSpawnQuantity);
                writer.Write(casted.VFXSpeed);
            }
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(DefenseUpReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
