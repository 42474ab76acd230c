/*
 * Serializes a Wolf after the enemy serializer, adding only a game section. Under Serpent scope,
 * nothing beyond the enemy fields is read or written. The section mixes floats, Int32 values and
 * one sound. Read must consume them in the exact order Write emits them.
 */
using System;
using System.IO;
using Paris.Game.Actor;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Types;


namespace ParisSerializer
{
    // Generated from Paris.Game.Actor.Wolf

    public class WolfReadWriter : EnemyReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.Wolf";
        }

        public override Int32 VERSION
        {
            get { return 1722389815; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            if (obj == null)
            {
                // Created first so the base serializers fill a Wolf.
                obj = new Paris.Game.Actor.Wolf();
            }
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Wolf objAsT = (Paris.Game.Actor.Wolf)obj;

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                
                // This whole block is skipped under Serpent scope, matching Write, which also
                // writes nothing here in that case.
                objAsT.HurtAngryRushDelay = reader.ReadSingle();

                objAsT.RunSoundLoop = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);

                objAsT.RushAccel = reader.ReadSingle();

                objAsT.RushMaxSpeed = reader.ReadSingle();

                // Max comes before Min in the stream; swapping these two reads would quietly
                // exchange the values, since both are floats of the same size.
                objAsT.RushTargetCheckDelayMax = reader.ReadSingle();

                objAsT.RushTargetCheckDelayMin = reader.ReadSingle();

                // The four wall-check ranges are Int32, not floats; reading them with ReadSingle
                // would reinterpret the same four bytes as a different number.
                objAsT.RushWallCheckForwardMaxRange = reader.ReadInt32();

                objAsT.RushWallCheckStopRangeMax = reader.ReadInt32();

                objAsT.RushWallCheckStopRangeMin = reader.ReadInt32();

                objAsT.RushWallCheckTurnAroundMaxRange = reader.ReadInt32();

                objAsT.StopDecel = reader.ReadSingle();

                objAsT.TurnDuration = reader.ReadSingle();

            }

        }

        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Wolf objAsT = (Paris.Game.Actor.Wolf)obj;

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {

                // The write order here defines the layout that Read depends on, so fields can't be
                // reordered in only one of the two methods.
                writer.Write(objAsT.HurtAngryRushDelay);

                BinaryContentManager.Singleton.Save(writer, objAsT.RunSoundLoop, null);

                writer.Write(objAsT.RushAccel);

                writer.Write(objAsT.RushMaxSpeed);

                // Written Max then Min, the order Read expects.
                writer.Write(objAsT.RushTargetCheckDelayMax);

                writer.Write(objAsT.RushTargetCheckDelayMin);

                writer.Write(objAsT.RushWallCheckForwardMaxRange);

                writer.Write(objAsT.RushWallCheckStopRangeMax);

                writer.Write(objAsT.RushWallCheckStopRangeMin);

                writer.Write(objAsT.RushWallCheckTurnAroundMaxRange);

                writer.Write(objAsT.StopDecel);

                writer.Write(objAsT.TurnDuration);

            }

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.Wolf objAsT = (Paris.Game.Actor.Wolf)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            // Added after the enemy chain's entries.
            ret.Add(typeof(WolfReadWriter).AssemblyQualifiedName);

            return ret;
        }

    }
}
