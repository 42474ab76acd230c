/*
 * Serializes MiniDrake actors as the EnemyReadWriter base data plus two groups: a game-scope group
 * with a facing flag and two delays, and a temp-scope group with a particle system path. Which
 * groups are present follows the static ParisObject.SerializingScope. The scope is checked
 * independently in Read and Write, so both sides need the same scope.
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
    public class MiniDrakeReadWriter : EnemyReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.MiniDrake";
        }

        public override int VERSION
        {
            get 
            { 
                return -453975654; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                obj = new Paris.Game.Actor.MiniDrake();
            }
            base.Read(reader, ref obj);
            var minidrake = (Paris.Game.Actor.MiniDrake) obj;
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                // The game group is one byte for the bool and then two 4-byte floats, 9 bytes in
                // total, in the same order Write uses.
                minidrake.AlwaysFaceTarget = reader.ReadBoolean();
                minidrake.AttackDelay = reader.ReadSingle();
                minidrake.InitialDelay = reader.ReadSingle();
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                // A path saved as null reads back as an empty string, because Write stores "" in
                // its place.
                minidrake.ParticleSystemProjectPath = reader.ReadString();
            }

        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var minidrake = (Paris.Game.Actor.MiniDrake) obj;
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                writer.Write(minidrake.AlwaysFaceTarget);
                writer.Write(minidrake.AttackDelay);
                writer.Write(minidrake.InitialDelay);
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                // BinaryWriter.Write(string) rejects null with ArgumentNullException, so null is
                // written as an empty string.
                writer.Write((minidrake.ParticleSystemProjectPath == null) ? "" : minidrake.ParticleSystemProjectPath);
            }

        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Adds this read-writer's assembly-qualified name to the base list.
                result.Add(typeof(MiniDrakeReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
