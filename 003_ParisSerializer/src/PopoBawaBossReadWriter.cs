/*
 * Serializes Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBoss after the EnemyBossReadWriter fields,
 * with one block that is handled only under the AllProperties or NonCatProperties scope. The block
 * mixes plain floats, BinaryContentManager values cast to SoundID or Range, a string, and a
 * Vector2. It also holds two variable-length lists of PropertyVector2 points, each stored as an
 * Int32 count followed by that many X and Y float pairs. Read takes the fields in exactly the
 * order Write produces them, so adding or moving a field means changing both methods together.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;


using Paris.Engine;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class PopoBawaBossReadWriter : EnemyBossReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBoss";
        }

        public override int VERSION
        {
            get
            {
                return 561025724;
            }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBoss();
            base.Read(reader, ref obj);
            Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBoss AsMyClass = (Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBoss)obj;

            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AllProperties ||
                Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.NonCatProperties)
            {
                AsMyClass.BeamSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);
                // Range values are decoded by BinaryContentManager and cast; Range here is the
                // alias for Paris.Engine.Types.Range declared among the using directives.
                AsMyClass.DesperateDivesCount = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.DesperateFlyAround = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.DesperateFlyAroundPatternA = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.DesperateFlyAroundPatternB = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.DesperateFlySpeedX = reader.ReadSingle();
                AsMyClass.DesperateSpearShots = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.DesperateSummonCount = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.DiveDelay = reader.ReadSingle();
                AsMyClass.DiveSpeed = reader.ReadSingle();
                AsMyClass.DiveStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.FlyToSpeed = reader.ReadSingle();
                AsMyClass.HealthyDivesCount = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.HealthyFlyAround = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.HealthyFlyAroundPatternA = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.HealthyFlyAroundPatternB = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.HealthyFlySpeedX = reader.ReadSingle();
                AsMyClass.HealthyMinRatio = reader.ReadSingle();
                AsMyClass.HealthySpearShots = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.HealthySummonCount = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.IdlePositionRange = (Range)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.IdlePosY = reader.ReadSingle();
                AsMyClass.IdleRangeY = reader.ReadSingle();
                AsMyClass.InitialDiveDelay = reader.ReadSingle();
                AsMyClass.OddsToShootMidair = reader.ReadSingle();
                // The count comes first: with a count of 2 the loop reads 4 floats, so the list
                // takes 4 + 16 = 20 bytes; a count of 0 reads nothing further.
                int PerchPositions = reader.ReadInt32();
                for (int i = 0; i < PerchPositions; i++)
                {
                    Paris.Engine.Types.PropertyVector2 PerchPositions_i = new Paris.Engine.Types.PropertyVector2();
                    PerchPositions_i.X = reader.ReadSingle();
                    PerchPositions_i.Y = reader.ReadSingle();
                    // Points are appended to the list the object already holds, so PerchPositions
                    // must be non-null when Read runs, and any entries it already had stay in
                    // front of the loaded ones.
                    AsMyClass.PerchPositions.Add(PerchPositions_i);
                }
                AsMyClass.ShootChargeSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.ShootSpearsSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.SpearSpeed = reader.ReadSingle();
                AsMyClass.SummonDuration = reader.ReadSingle();
                // A null SummonedEnemy was written as an empty string, so it reads back as an
                // empty string, not null.
                AsMyClass.SummonedEnemy = reader.ReadString();
                // Vector2 stored as X then Y and rebuilt from the two floats.
                float SummoningBossPositon_X = reader.ReadSingle();
                float SummoningBossPositon_Y = reader.ReadSingle();
                AsMyClass.SummoningBossPositon = new Microsoft.Xna.Framework.Vector2(SummoningBossPositon_X, SummoningBossPositon_Y);
                // Uses the same count-then-pairs layout as PerchPositions, read into
                // SummonPosition, whose points are likewise appended.
                int SummonPosition = reader.ReadInt32();
                for (int i = 0; i < SummonPosition; i++)
                {
                    Paris.Engine.Types.PropertyVector2 SummonPosition_i = new Paris.Engine.Types.PropertyVector2();
                    SummonPosition_i.X = reader.ReadSingle();
                    SummonPosition_i.Y = reader.ReadSingle();
                    AsMyClass.SummonPosition.Add(SummonPosition_i);
                }
                // WingFlapSound is the last value in the block; a new field written after it in
                // Write must also be read after it here.
                AsMyClass.WingFlapSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBoss AsMyClass = (Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBoss)obj;
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AllProperties ||
                Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.NonCatProperties)
            {
                BinaryContentManager.Singleton.Save(writer, AsMyClass.BeamSoundLoop);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.DesperateDivesCount);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.DesperateFlyAround);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.DesperateFlyAroundPatternA);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.DesperateFlyAroundPatternB);
                writer.Write(AsMyClass.DesperateFlySpeedX);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.DesperateSpearShots);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.DesperateSummonCount);
                writer.Write(AsMyClass.DiveDelay);
                writer.Write(AsMyClass.DiveSpeed);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.DiveStartSound);
                writer.Write(AsMyClass.FlyToSpeed);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.HealthyDivesCount);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.HealthyFlyAround);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.HealthyFlyAroundPatternA);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.HealthyFlyAroundPatternB);
                writer.Write(AsMyClass.HealthyFlySpeedX);
                writer.Write(AsMyClass.HealthyMinRatio);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.HealthySpearShots);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.HealthySummonCount);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.IdlePositionRange);
                writer.Write(AsMyClass.IdlePosY);
                writer.Write(AsMyClass.IdleRangeY);
                writer.Write(AsMyClass.InitialDiveDelay);
                writer.Write(AsMyClass.OddsToShootMidair);
                // The count is taken from the list itself, so it always equals the number of X and
                // Y pairs the loop then writes.
                writer.Write(AsMyClass.PerchPositions.Count);
                for (int i = 0; i < AsMyClass.PerchPositions.Count; i++)
                {
                    writer.Write(AsMyClass.PerchPositions[i].X);
                    writer.Write(AsMyClass.PerchPositions[i].Y);
                }
                BinaryContentManager.Singleton.Save(writer, AsMyClass.ShootChargeSound);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.ShootSpearsSound);
                writer.Write(AsMyClass.SpearSpeed);
                writer.Write(AsMyClass.SummonDuration);
                // A null name is written as an empty string, because BinaryWriter.Write(string)
                // throws ArgumentNullException on null.
                writer.Write(AsMyClass.SummonedEnemy == null ? "" : AsMyClass.SummonedEnemy);
                writer.Write(AsMyClass.SummoningBossPositon.X);
                writer.Write(AsMyClass.SummoningBossPositon.Y);
                // Same count-then-pairs layout as the perch list above.
                writer.Write(AsMyClass.SummonPosition.Count);
                for (int i = 0; i < AsMyClass.SummonPosition.Count; i++)
                {
                    writer.Write(AsMyClass.SummonPosition[i].X);
                    writer.Write(AsMyClass.SummonPosition[i].Y);
                }
                BinaryContentManager.Singleton.Save(writer, AsMyClass.WingFlapSound);
            }
        }

        /// <summary>
        /// Returns the base class's list with this read-writer's assembly-qualified type name
        /// appended after the base's entries.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> tmp = base.GetDependencies(obj);
            tmp.Add(typeof(PopoBawaBossReadWriter).AssemblyQualifiedName);
            return tmp;
        }
    }
}
