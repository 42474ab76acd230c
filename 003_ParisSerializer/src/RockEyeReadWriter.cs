/*
 * Serializes RockEye actors as the EnemyReadWriter base data followed by two groups. Two shoot
 * delays sit under the game scope, and the projectile path, speed and shoot sound sit under the
 * temp scope. ParisObject.SerializingScope is checked separately in Read and Write, and with
 * All_Properties both groups appear, game first. The order of reads must match the order of
 * writes.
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
    public class RockEyeReadWriter : EnemyReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.RockEye";
        }

        public override int VERSION
        {
            get 
            { 
                return -1273722572; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                obj = new Paris.Game.Actor.RockEye();
            }
            base.Read(reader, ref obj);
            var rockeye = (Paris.Game.Actor.RockEye) obj;
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                // Reads two 4-byte floats, the initial delay before the regular one, as Write
                // emits them.
                rockeye.InitialShootDelay = reader.ReadSingle();
                rockeye.ShootDelay = reader.ReadSingle();
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                // A null path saved by Write comes back as an empty string.
                rockeye.ProjectilePath = reader.ReadString();
                rockeye.ProjectileSpeed = reader.ReadSingle();
                rockeye.ShootSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            }

        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var rockeye = (Paris.Game.Actor.RockEye) obj;
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                writer.Write(rockeye.InitialShootDelay);
                writer.Write(rockeye.ShootDelay);
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                // Null paths are stored as "" because BinaryWriter.Write(string) throws
                // ArgumentNullException on null.
                writer.Write((rockeye.ProjectilePath == null) ? "" : rockeye.ProjectilePath);
                writer.Write(rockeye.ProjectileSpeed);
                // The sound goes through BinaryContentManager, and on the other side the result of
                // its Read is cast back to SoundID.
                BinaryContentManager.Singleton.Save(writer, rockeye.ShootSound);
            }

        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Appends this read-writer's assembly-qualified name to the base list.
                result.Add(typeof(RockEyeReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
