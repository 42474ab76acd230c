/*
 * Reads and writes the GoblinChariot-specific fields after the EnemyReadWriter base has handled
 * the inherited data, so the byte layout is the base block followed by this class's fields. Which
 * fields appear depends on the static ParisObject.SerializingScope. All_Properties writes both
 * groups, Only_Game_Properties writes only InitialDelay, and Only_Temp_Properties writes only the
 * sound, flag, ranges and speeds. Read and Write must run under the same scope and keep the same
 * field order, or every later value is misread.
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
    public class GoblinChariotReadWriter : EnemyReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.GoblinChariot";
        }

        public override int VERSION
        {
            get 
            { 
                return 28203822; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                obj = new Paris.Game.Actor.GoblinChariot();
            }
            base.Read(reader, ref obj);
            var goblinchariot = (Paris.Game.Actor.GoblinChariot) obj;
            // The game group holds one 4-byte float. Any scope other than the two listed skips it
            // on both sides.
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                goblinchariot.InitialDelay = reader.ReadSingle();
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                // Sound IDs and Range values go through BinaryContentManager, which returns an
                // object. The cast throws InvalidCastException if the stored value is of another
                // type.
                goblinchariot.ChargeSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                goblinchariot.IsSameYActive = reader.ReadBoolean();
                goblinchariot.PuffFXDelay = (Paris.Engine.Types.Range)BinaryContentManager.Singleton.Read(reader);
                goblinchariot.PuffFXDelayTurn = (Paris.Engine.Types.Range)BinaryContentManager.Singleton.Read(reader);
                goblinchariot.RunAccel = reader.ReadSingle();
                goblinchariot.RunMaxSpeed = reader.ReadSingle();
                goblinchariot.StopDecel = reader.ReadSingle();
            }

        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var goblinchariot = (Paris.Game.Actor.GoblinChariot) obj;
            // This mirrors the Read branch exactly, so adding or reordering a field here needs the
            // same change in Read.
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                writer.Write(goblinchariot.InitialDelay);
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                BinaryContentManager.Singleton.Save(writer, goblinchariot.ChargeSound);
                writer.Write(goblinchariot.IsSameYActive);
                BinaryContentManager.Singleton.Save(writer, goblinchariot.PuffFXDelay);
                BinaryContentManager.Singleton.Save(writer, goblinchariot.PuffFXDelayTurn);
                writer.Write(goblinchariot.RunAccel);
                writer.Write(goblinchariot.RunMaxSpeed);
                writer.Write(goblinchariot.StopDecel);
            }

        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Appends this read-writer's assembly-qualified type name to the list the base
                // built, with no duplicate check.
                result.Add(typeof(GoblinChariotReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
