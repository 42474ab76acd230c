/*
 * Serializes a GashadokuroBoss after the part that EnemyBossReadWriter handles. Read and Write add
 * one block of their own, only when ParisObject.SerializingScope is DESIGNER or GAMECODE; under
 * any other scope, SHARED included, nothing is stored past the base data. The block holds raw
 * BinaryReader and BinaryWriter primitives and values passed through
 * BinaryContentManager.Singleton, in one fixed order that both methods must keep. It ends with a
 * count-prefixed list of summon positions. GetDependencies adds this read-writer's
 * assembly-qualified name to the base list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor.Bosses.Gashadokuro;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Types;
using static Paris.Engine.GameObjectAttributes;

namespace ParisSerializer
{
    public class GashadokuroBossReadWriter : EnemyBossReadWriter
    {
        #region Methods
        public override string LinkedClass() { return "Paris.Game.Actor.Bosses.Gashadokuro.GashadokuroBoss"; }
        public override int VERSION { get { return -704222062; } }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj is replaced by a new GashadokuroBoss and returned through the ref
            // parameter; otherwise the caller's instance is filled in place.
            if (obj == null)
                obj = new GashadokuroBoss();
            base.Read(reader, ref obj);
            GashadokuroBoss Info = (GashadokuroBoss)obj;

            
            if(ParisObject.SerializingScope == PropertyScope.DESIGNER || ParisObject.SerializingScope == PropertyScope.GAMECODE)
            {
                // Sound IDs come back from BinaryContentManager.Singleton as object. The cast
                // throws InvalidCastException if the stored value is not a SoundID.
                Info.EyeFlashSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                // The fire count is an Int32; the delay and speed after it are Singles.
                Info.EyeOfFireCount = reader.ReadInt32();

                Info.EyeOfFireDelay = reader.ReadSingle();

                Info.EyeOfFireSpeed = reader.ReadSingle();

                // Each Max is stored before its Min for the normal, summon and weak delays alike.
                // Write keeps the same Max-then-Min order.
                Info.IdleNormalDelayMax = reader.ReadSingle();

                Info.IdleNormalDelayMin = reader.ReadSingle();

                Info.IdleSummonDelayMax = reader.ReadSingle();

                Info.IdleSummonDelayMin = reader.ReadSingle();

                Info.IdleWeakDelayMax = reader.ReadSingle();

                Info.IdleWeakDelayMin = reader.ReadSingle();

                Info.OpenMouthIntroSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.OpenMouthLoopSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.OpenMouthStopSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.ScreamPatternSlotDelay = reader.ReadSingle();

                Info.ScreamPatternSlotOffsetX = reader.ReadSingle();

                Info.ScreamPatternSlotStartOffsetX = reader.ReadSingle();

                Info.ShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.SummonCount = reader.ReadInt32();

                // Write stores a null SummonedEnemy as an empty string, so it reads back as empty
                // rather than null.
                Info.SummonedEnemy = reader.ReadString();

                // An Int32 count, then X and Y Singles for each position, so a count of 3 takes 4
                // + 3×8 = 28 bytes. A count of zero or less reads none. Items are added after
                // whatever the list already holds. This list is the last thing this class stores.
                int summonPositionCount = reader.ReadInt32();
                for (int i = 0; i < summonPositionCount; i++)
                {
                    PropertyVector2 summonPositionItem = new PropertyVector2();
                    summonPositionItem.X = reader.ReadSingle();
                    summonPositionItem.Y = reader.ReadSingle();
                    Info.SummonPosition.Add(summonPositionItem);
                }

            }
        }

        public override void Write(BinaryWriter writer, Object obj, bool writeType)
        {
            // Base data is written first to match Read; writeType only goes to the base.
            base.Write(writer, obj, writeType);
            GashadokuroBoss Info = (GashadokuroBoss)obj;

            
            if(ParisObject.SerializingScope == PropertyScope.DESIGNER || ParisObject.SerializingScope == PropertyScope.GAMECODE)
            {
                BinaryContentManager.Singleton.Save(writer, Info.EyeFlashSound, null);
                writer.Write(Info.EyeOfFireCount);
                writer.Write(Info.EyeOfFireDelay);
                writer.Write(Info.EyeOfFireSpeed);
                writer.Write(Info.IdleNormalDelayMax);
                writer.Write(Info.IdleNormalDelayMin);
                writer.Write(Info.IdleSummonDelayMax);
                writer.Write(Info.IdleSummonDelayMin);
                writer.Write(Info.IdleWeakDelayMax);
                writer.Write(Info.IdleWeakDelayMin);
                BinaryContentManager.Singleton.Save(writer, Info.OpenMouthIntroSound, null);
                BinaryContentManager.Singleton.Save(writer, Info.OpenMouthLoopSound, null);
                BinaryContentManager.Singleton.Save(writer, Info.OpenMouthStopSound, null);
                writer.Write(Info.ScreamPatternSlotDelay);
                writer.Write(Info.ScreamPatternSlotOffsetX);
                writer.Write(Info.ScreamPatternSlotStartOffsetX);
                BinaryContentManager.Singleton.Save(writer, Info.ShootSound, null);
                writer.Write(Info.SummonCount);
                
                // BinaryWriter.Write(string) throws on null, so null is written as an empty
                // string.
                writer.Write((Info.SummonedEnemy == null ? "" : Info.SummonedEnemy));
                // The count goes before the pairs so Read knows how many to take.
                writer.Write(Info.SummonPosition.Count);
                for (int i = 0; i < Info.SummonPosition.Count; i++)
                {
                    writer.Write(Info.SummonPosition[i].X);
                    writer.Write(Info.SummonPosition[i].Y);
                }
            }
        }

        public override List<string> GetDependencies(Object obj)
        {
            GashadokuroBoss Info = (GashadokuroBoss)obj;
            List<string> result = base.GetDependencies(obj);

            result.Add(typeof(GashadokuroBossReadWriter).AssemblyQualifiedName);
            return result;
        }
        #endregion
    }

}
