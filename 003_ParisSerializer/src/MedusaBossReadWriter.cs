/*
 * Serializes a MedusaBoss. EnemyBossReadWriter handles the inherited boss data, and then, only
 * when ParisObject.SerializingScope is Quest or Game, 24 boss-specific settings are streamed in
 * one fixed order. Floats, ints and bools go through BinaryReader and BinaryWriter directly, the
 * repositioning enum is stored as its Int32 value, and sound ids and curves are handed to
 * BinaryContentManager.Singleton. These values carry no names or tags, so Read must mirror Write
 * field for field and type for type. GetDependencies reports this read-writer and the enum type it
 * encodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Types;
using Microsoft.Xna.Framework;
using Paris.Game.Actor;
using Paris.Game.System;
using Paris.Game.Effects;

namespace ParisSerializer
{
    /// <summary>
    /// Derives from EnemyBossReadWriter, and the boss-specific block is always placed after
    /// everything base.Write emits.
    /// </summary>
    public class MedusaBossReadWriter : EnemyBossReadWriter
    {
        public override string LinkedClass()
		{
            return "Paris.Game.Actor.MedusaBoss";
        }

        public override int VERSION
		{
            get { return 539247497; }
        }

        /// <summary>
        /// Fills the MedusaBoss passed in, or a new one when obj is null. Through the ref parameter
        /// the caller ends up holding the populated instance.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new MedusaBoss();
            }

            // Base fields come first in the stream, so base.Read must run before any MedusaBoss
            // field is read.
            base.Read(reader, ref obj);
            MedusaBoss _Actor = (MedusaBoss)obj;

            // Outside Quest and Game scope nothing more is read for this type, which matches Write
            // skipping the block. Inside it, the directly read values are 13 floats, 3 Int32s and
            // 2 bools, so 13×4 + 3×4 + 2×1 = 66 bytes. On top of that comes whatever
            // BinaryContentManager reads for the 4 sound ids and 2 curves. OutOfFrameRepositioning
            // is read as an Int32 and cast back to MedusaBoss.OutOfFrameRepositionType.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // HundredSwordSlapAttackDuration
                _Actor.HundredSwordSlapAttackDuration = reader.ReadSingle();
                
                // InterruptPauseOnHurt
                _Actor.InterruptPauseOnHurt = reader.ReadBoolean();
                
                // MakeItRainBeginSound
                _Actor.MakeItRainBeginSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                
                // MakeItRainFlyInDisplacementCurveX
                _Actor.MakeItRainFlyInDisplacementCurveX = (ParisCurve)BinaryContentManager.Singleton.Read(reader);
                
                // MakeItRainFlyInDisplacementCurveY
                _Actor.MakeItRainFlyInDisplacementCurveY = (ParisCurve)BinaryContentManager.Singleton.Read(reader);
                
                // MakeItRainFlyInDisplacementDuration
                _Actor.MakeItRainFlyInDisplacementDuration = reader.ReadSingle();
                
                // OutOfFrameRepositioning
                _Actor.OutOfFrameRepositioning = (MedusaBoss.OutOfFrameRepositionType)reader.ReadInt32();
                
                // PauseSelectAttackDuration
                _Actor.PauseSelectAttackDuration = reader.ReadSingle();
                
                // PeekabooFlyOffSpeed
                _Actor.PeekabooFlyOffSpeed = reader.ReadSingle();
                
                // PeekabooPopInDuration
                _Actor.PeekabooPopInDuration = reader.ReadSingle();
                
                // PeekabooWaitOffScreen
                _Actor.PeekabooWaitOffScreen = reader.ReadSingle();
                
                // PetrifyEndWaitDuration
                _Actor.PetrifyEndWaitDuration = reader.ReadSingle();
                
                // PetrifySpellCount
                _Actor.PetrifySpellCount = reader.ReadInt32();
                
                // PetrifySpellDelay
                _Actor.PetrifySpellDelay = reader.ReadSingle();
                
                // PetrifySpellShootSound
                _Actor.PetrifySpellShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                
                // PetrifySpellSpeed
                _Actor.PetrifySpellSpeed = reader.ReadSingle();
                
                // SnakeSpawnCountMin
                _Actor.SnakeSpawnCountMin = reader.ReadInt32();
                
                // SnakeSpawnDelay
                _Actor.SnakeSpawnDelay = reader.ReadSingle();
                
                // SnakeSpawnSound
                _Actor.SnakeSpawnSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                
                // SnakesSpawnedUntilFree
                _Actor.SnakesSpawnedUntilFree = reader.ReadBoolean();
                
                // SpinDashAcceleration
                _Actor.SpinDashAcceleration = reader.ReadSingle();
                
                // SpinDashSpeed
                _Actor.SpinDashSpeed = reader.ReadSingle();
                
                // SpinDashStartSound
                _Actor.SpinDashStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                
                // SpinDashWaitOffScreen
                _Actor.SpinDashWaitOffScreen = reader.ReadSingle();
            }
        }

        /// <summary>
        /// writeType is only passed on to base.Write. The boss-specific fields are written the same
        /// way whatever its value.
        /// </summary>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            MedusaBoss _MedusaBoss = (MedusaBoss)obj;

            // The block is written only in Quest or Game scope. The sequence from
            // HundredSwordSlapAttackDuration to SpinDashWaitOffScreen is the layout Read depends
            // on, so a new field has to go at the same position in both methods.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // HundredSwordSlapAttackDuration
                writer.Write(_MedusaBoss.HundredSwordSlapAttackDuration);
                
                // InterruptPauseOnHurt
                writer.Write(_MedusaBoss.InterruptPauseOnHurt);
                
                // MakeItRainBeginSound
                BinaryContentManager.Singleton.Save(writer, _MedusaBoss.MakeItRainBeginSound, null);
                
                // MakeItRainFlyInDisplacementCurveX
                BinaryContentManager.Singleton.Save(writer, _MedusaBoss.MakeItRainFlyInDisplacementCurveX, null);
                
                // MakeItRainFlyInDisplacementCurveY
                BinaryContentManager.Singleton.Save(writer, _MedusaBoss.MakeItRainFlyInDisplacementCurveY, null);
                
                // MakeItRainFlyInDisplacementDuration
                writer.Write(_MedusaBoss.MakeItRainFlyInDisplacementDuration);
                
                // _MedusaBoss.OutOfFrameRepositioning is of type MedusaBoss.OutOfFrameRepositionType
                // OutOfFrameRepositioning
                writer.Write((int)_MedusaBoss.OutOfFrameRepositioning);
                
                // PauseSelectAttackDuration
                writer.Write(_MedusaBoss.PauseSelectAttackDuration);
                
                // PeekabooFlyOffSpeed
                writer.Write(_MedusaBoss.PeekabooFlyOffSpeed);
                
                // PeekabooPopInDuration
                writer.Write(_MedusaBoss.PeekabooPopInDuration);
                
                // PeekabooWaitOffScreen
                writer.Write(_MedusaBoss.PeekabooWaitOffScreen);
                
                // PetrifyEndWaitDuration
                writer.Write(_MedusaBoss.PetrifyEndWaitDuration);
                
                // PetrifySpellCount
                writer.Write(_MedusaBoss.PetrifySpellCount);
                
                // PetrifySpellDelay
                writer.Write(_MedusaBoss.PetrifySpellDelay);
                
                // PetrifySpellShootSound
                BinaryContentManager.Singleton.Save(writer, _MedusaBoss.PetrifySpellShootSound, null);
                
                // PetrifySpellSpeed
                writer.Write(_MedusaBoss.PetrifySpellSpeed);
                
                // SnakeSpawnCountMin
                writer.Write(_MedusaBoss.SnakeSpawnCountMin);
                
                // SnakeSpawnDelay
                writer.Write(_MedusaBoss.SnakeSpawnDelay);
                
                // SnakeSpawnSound
                BinaryContentManager.Singleton.Save(writer, _MedusaBoss.SnakeSpawnSound, null);
                
                // SnakesSpawnedUntilFree
                writer.Write(_MedusaBoss.SnakesSpawnedUntilFree);
                
                // SpinDashAcceleration
                writer.Write(_MedusaBoss.SpinDashAcceleration);
                
                // SpinDashSpeed
                writer.Write(_MedusaBoss.SpinDashSpeed);
                
                // SpinDashStartSound
                BinaryContentManager.Singleton.Save(writer, _MedusaBoss.SpinDashStartSound, null);
                
                // SpinDashWaitOffScreen
                writer.Write(_MedusaBoss.SpinDashWaitOffScreen);
            }
        }
		
		public override List<String> GetDependencies(object obj)
		{
            List<String> list = base.GetDependencies(obj);
            list.Add(typeof(MedusaBossReadWriter).AssemblyQualifiedName);
            // The enum type is listed because Write stores OutOfFrameRepositioning as a raw Int32,
            // and the meaning of that number depends on the enum's values. Casting it back does
            // not check that the integer names a defined member.
            list.Add(typeof(MedusaBoss.OutOfFrameRepositionType).AssemblyQualifiedName);
            return list;
		}

    }
}
