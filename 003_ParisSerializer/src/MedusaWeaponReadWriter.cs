/*
 * Serializes a MedusaWeapon. EnemyReadWriter handles the inherited enemy data, and then, in Quest
 * or Game scope only, the weapon's attack, orbit and movement tuning values are streamed in one
 * fixed order. Every value is a float except one sound id, which is saved through
 * BinaryContentManager.Singleton. The two Vector2 offsets are split into their X and Y floats and
 * rebuilt on read. Read mirrors Write exactly, so the order of calls in the two methods is the
 * format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Types;
using Paris.Game.Actor;
using Microsoft.Xna.Framework;
using Paris.Game.Actor.Projectiles;
using Microsoft.Xna.Framework.Graphics;
using Paris.Game.System;

namespace ParisSerializer
{
    /// <summary>
    /// Unlike the boss read-writers, this one sits directly on EnemyReadWriter, so its block
    /// follows the plain enemy data.
    /// </summary>
    public class MedusaWeaponReadWriter : EnemyReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.MedusaWeapon";
        }

        public override int VERSION
        {
            get { return -1441036651; }
        }

        /// <summary>
        /// When obj is null a new MedusaWeapon is created. Otherwise the given object is filled in
        /// place, and it must be a MedusaWeapon for the cast after base.Read to succeed.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new MedusaWeapon();
            }

            // base.Read has to consume the inherited data first, because Write puts that data
            // ahead of the weapon fields.
            base.Read(reader, ref obj);
            MedusaWeapon _Actor = (MedusaWeapon)obj;

            // In these scopes the directly read values are 23 floats: 19 single values plus two
            // Vector2s of two floats each, so 23×4 = 92 bytes. MakeItRainShootDownSound's
            // content-manager data sits between the 11th and 12th float.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // HundredSwordSlapAttackReach
                _Actor.HundredSwordSlapAttackReach = reader.ReadSingle();

                // HundredSwordSlapMoveSpeed
                _Actor.HundredSwordSlapMoveSpeed = reader.ReadSingle();

                // MakeItRainDuplicatesMoveInPositionDuration
                _Actor.MakeItRainDuplicatesMoveInPositionDuration = reader.ReadSingle();

                // MakeItRainFallDelay
                _Actor.MakeItRainFallDelay = reader.ReadSingle();

                // MakeItRainFallDuration
                _Actor.MakeItRainFallDuration = reader.ReadSingle();

                // MakeItRainFallSpeed
                _Actor.MakeItRainFallSpeed = reader.ReadSingle();

                // MakeItRainMotionRange
                _Actor.MakeItRainMotionRange = reader.ReadSingle();

                // MakeItRainMotionSpeed
                _Actor.MakeItRainMotionSpeed = reader.ReadSingle();

                // MakeItRainMoveInPositionDuration
                _Actor.MakeItRainMoveInPositionDuration = reader.ReadSingle();

                // MakeItRainPositionOffset
                float __MakeItRainPositionOffset_X = reader.ReadSingle();
                // The second of two consecutive floats for MakeItRainPositionOffset. Reading both
                // into locals keeps the X-then-Y order that Write uses.
                float __MakeItRainPositionOffset_Y = reader.ReadSingle();
                // The property gets a new Vector2 built from the two floats, so the previous
                // offset is fully replaced.
                _Actor.MakeItRainPositionOffset = new Vector2(__MakeItRainPositionOffset_X, __MakeItRainPositionOffset_Y);

                // MakeItRainShootDownSound
                _Actor.MakeItRainShootDownSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                // MoveBorderDistanceMin
                _Actor.MoveBorderDistanceMin = reader.ReadSingle();

                // OrbitGrowthRate
                _Actor.OrbitGrowthRate = reader.ReadSingle();

                // OrbitInterpolateSpeed
                _Actor.OrbitInterpolateSpeed = reader.ReadSingle();

                // OrbitMaxRotationSpeed
                _Actor.OrbitMaxRotationSpeed = reader.ReadSingle();

                // OrbitPositionOffset
                float __OrbitPositionOffset_X = reader.ReadSingle();
                // Same split as MakeItRainPositionOffset: X and then Y, each a 4-byte float.
                float __OrbitPositionOffset_Y = reader.ReadSingle();
                _Actor.OrbitPositionOffset = new Vector2(__OrbitPositionOffset_X, __OrbitPositionOffset_Y);

                // OrbitRadius
                _Actor.OrbitRadius = reader.ReadSingle();

                // OrbitRotationAccel
                _Actor.OrbitRotationAccel = reader.ReadSingle();

                // PeekabooAttackDelay
                _Actor.PeekabooAttackDelay = reader.ReadSingle();

                // PeekabooAttackReach
                _Actor.PeekabooAttackReach = reader.ReadSingle();

                // PeekabooMedusaReach
                _Actor.PeekabooMedusaReach = reader.ReadSingle();

                // PeekabooMoveSpeed
                _Actor.PeekabooMoveSpeed = reader.ReadSingle();
            }
        }

        /// <summary>
        /// Base data is written first so that Read, which calls base.Read first, finds it at the
        /// start of this object's data.
        /// </summary>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            MedusaWeapon _MedusaWeapon = (MedusaWeapon)obj;

            // Must test the same scopes as Read. If Write runs in a scope where Read skips the
            // block, the 92 float bytes and the sound data stay in the stream and are read as
            // whatever comes next.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // HundredSwordSlapAttackReach
                writer.Write(_MedusaWeapon.HundredSwordSlapAttackReach);

                // HundredSwordSlapMoveSpeed
                writer.Write(_MedusaWeapon.HundredSwordSlapMoveSpeed);

                // MakeItRainDuplicatesMoveInPositionDuration
                writer.Write(_MedusaWeapon.MakeItRainDuplicatesMoveInPositionDuration);

                // MakeItRainFallDelay
                writer.Write(_MedusaWeapon.MakeItRainFallDelay);

                // MakeItRainFallDuration
                writer.Write(_MedusaWeapon.MakeItRainFallDuration);

                // MakeItRainFallSpeed
                writer.Write(_MedusaWeapon.MakeItRainFallSpeed);

                // MakeItRainMotionRange
                writer.Write(_MedusaWeapon.MakeItRainMotionRange);

                // MakeItRainMotionSpeed
                writer.Write(_MedusaWeapon.MakeItRainMotionSpeed);

                // MakeItRainMoveInPositionDuration
                writer.Write(_MedusaWeapon.MakeItRainMoveInPositionDuration);

                // MakeItRainPositionOffset
                writer.Write(_MedusaWeapon.MakeItRainPositionOffset.X);
                // Y follows X directly, matching the two ReadSingle calls for this offset.
                writer.Write(_MedusaWeapon.MakeItRainPositionOffset.Y);

                // MakeItRainShootDownSound
                BinaryContentManager.Singleton.Save(writer, _MedusaWeapon.MakeItRainShootDownSound, null);

                // MoveBorderDistanceMin
                writer.Write(_MedusaWeapon.MoveBorderDistanceMin);

                // OrbitGrowthRate
                writer.Write(_MedusaWeapon.OrbitGrowthRate);

                // OrbitInterpolateSpeed
                writer.Write(_MedusaWeapon.OrbitInterpolateSpeed);

                // OrbitMaxRotationSpeed
                writer.Write(_MedusaWeapon.OrbitMaxRotationSpeed);

                // OrbitPositionOffset
                writer.Write(_MedusaWeapon.OrbitPositionOffset.X);
                // Written X then Y like the other offset. Swapping these lines would swap the axes
                // on read without raising any error.
                writer.Write(_MedusaWeapon.OrbitPositionOffset.Y);

                // OrbitRadius
                writer.Write(_MedusaWeapon.OrbitRadius);

                // OrbitRotationAccel
                writer.Write(_MedusaWeapon.OrbitRotationAccel);

                // PeekabooAttackDelay
                writer.Write(_MedusaWeapon.PeekabooAttackDelay);

                // PeekabooAttackReach
                writer.Write(_MedusaWeapon.PeekabooAttackReach);

                // PeekabooMedusaReach
                writer.Write(_MedusaWeapon.PeekabooMedusaReach);

                // PeekabooMoveSpeed
                writer.Write(_MedusaWeapon.PeekabooMoveSpeed);
            }
        }

        public override List<String> GetDependencies(object obj)
        {
            List<String> list = base.GetDependencies(obj);
            // Only this read-writer's name is added. The Vector2 and SoundID types of the fields
            // are not listed.
            list.Add(typeof(MedusaWeaponReadWriter).AssemblyQualifiedName);
            return list;
        }

    }
}
