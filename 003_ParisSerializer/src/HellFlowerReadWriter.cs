/*
 * Serializes HellFlower actors as the EnemyReadWriter base data followed by two groups. A
 * game-scope group holds attack timing and projectile spread values, and a temp-scope group holds
 * only ShootSound. The static ParisObject.SerializingScope decides which groups appear, and
 * All_Properties writes both, game first, then temp. Read mirrors Write field by field, so the two
 * must agree on scope and order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paris;
using Paris.Engine;
using static Paris.Engine.GameObjectAttributes;

namespace ParisSerializer
{
    public class HellFlowerReadWriter : EnemyReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.HellFlower";
        }

        public override int VERSION
        {
            get 
            { 
                return -1049794893; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                obj = new Paris.Game.Actor.HellFlower();
            }
            base.Read(reader, ref obj);
            var hellflower = (Paris.Game.Actor.HellFlower) obj;
            // The game group is eight values, 32 bytes in all, read in the exact order Write emits
            // them.
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                hellflower.AttackDelay = reader.ReadSingle();
                hellflower.InitialDelay = reader.ReadSingle();
                hellflower.ProjectileAccelerationX = reader.ReadSingle();
                hellflower.ProjectileAccelerationY = reader.ReadSingle();
                hellflower.ProjectileDeltaAngle = reader.ReadSingle();
                hellflower.ProjectileMoveSpeed = reader.ReadSingle();
                // ProjectileNumberOfEachSide is the only Int32 in the group and the rest are
                // 4-byte floats, so reading it as a float would reinterpret its bits.
                hellflower.ProjectileNumberOfEachSide = reader.ReadInt32();
                hellflower.ProjectileStartAngle = reader.ReadSingle();
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                // The value from BinaryContentManager is cast to SoundID, and a different stored
                // type throws InvalidCastException.
                hellflower.ShootSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            }

        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var hellflower = (Paris.Game.Actor.HellFlower) obj;
            // The field order here defines the layout Read depends on, so change both together.
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                writer.Write(hellflower.AttackDelay);
                writer.Write(hellflower.InitialDelay);
                writer.Write(hellflower.ProjectileAccelerationX);
                writer.Write(hellflower.ProjectileAccelerationY);
                writer.Write(hellflower.ProjectileDeltaAngle);
                writer.Write(hellflower.ProjectileMoveSpeed);
                writer.Write(hellflower.ProjectileNumberOfEachSide);
                writer.Write(hellflower.ProjectileStartAngle);
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                BinaryContentManager.Singleton.Save(writer, hellflower.ShootSound);
            }

        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Adds this read-writer's assembly-qualified name to what the base collected.
                result.Add(typeof(HellFlowerReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
