/*
 * Serializes Specter actors as EnemyReadWriter's record followed by two scope-gated sections. The
 * Data section holds AlwaysFaceTarget and InitialMotionDelay. The Graphic section holds three int
 * distances and two motion floats. Read and Write test the static ParisObject.SerializingScope the
 * same way and list the fields in the same order. Changing either method alone would shift every
 * later byte.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class SpecterReadWriter : EnemyReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Specter";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Built only when no instance is supplied; otherwise the given Specter is filled
                // in place.
                obj = new Paris.Game.Actor.Specter();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.Specter specter1 = (Paris.Game.Actor.Specter)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                // Read as 1 bool byte followed by a 4-byte float, 5 bytes in all.
                specter1.AlwaysFaceTarget = reader.ReadBoolean();
                specter1.InitialMotionDelay = reader.ReadSingle();
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                // The three distances are ints and the two motion values are floats, 20 bytes in
                // all under scope Graphic or Both.
                specter1.DeactivationDistanceHorizontal = reader.ReadInt32();
                specter1.DeactivationDistanceVertical = reader.ReadInt32();
                specter1.LoopRepositionDistance = reader.ReadInt32();
                specter1.MotionRange = reader.ReadSingle();
                specter1.MotionSpeed = reader.ReadSingle();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Specter specter1 = (Paris.Game.Actor.Specter)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                // Same order as Read: the bool first, then the float.
                writer.Write(specter1.AlwaysFaceTarget);
                writer.Write(specter1.InitialMotionDelay);
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                // This order must match the Graphic block in Read exactly: the three distances,
                // then MotionRange, then MotionSpeed.
                writer.Write(specter1.DeactivationDistanceHorizontal);
                writer.Write(specter1.DeactivationDistanceVertical);
                writer.Write(specter1.LoopRepositionDistance);
                writer.Write(specter1.MotionRange);
                writer.Write(specter1.MotionSpeed);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            // Appends this class's name after the names from EnemyReadWriter's chain.
            list1.Add(typeof(SpecterReadWriter).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return -1795547951;
            }
        }
    }
}
