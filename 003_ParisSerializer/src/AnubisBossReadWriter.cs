using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Types;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Microsoft.Xna.Framework.Graphics;



using Paris.Game.Actor;

namespace ParisSerializer
{

    /// <summary>
    /// Serializes AnubisBoss settings. It has no level-scoped fields, so under Level scope only the
    /// base class data is written or read.
    /// </summary>
    public class AnubisBossReadWriter : EnemyBossReadWriter
    {
        /// <summary>
        /// The assembly qualified name of the class this ReadWriter is for.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.AnubisBoss";
        }

        /// <summary>
        /// The unique version number for this ReadWriter. Must be updated whenever the ReadWriter is updated.
        /// </summary>
        public override int VERSION
        {
            // This must be changed whenever the field list below changes.
            get { return  2126158363; }
        }

        /// <summary>
        /// Reads a game object using the given reader into a new instance of LinkedClass.
        /// </summary>
        /// <param name="reader">The reader to read the data from</param>
        /// <param name="obj">A reference to either a new instance of the class if obj was null, or the instance of the class to read into.</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // When obj is null, a new AnubisBoss is created; otherwise the existing instance is
            // filled in.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.AnubisBoss();
            }
            
            // The base fields come before the AnubisBoss fields in the stream.
            base.Read(reader, ref obj);

            var AnubisBoss = (Paris.Game.Actor.AnubisBoss)obj;

            // Every AnubisBoss field is type-scoped, so this block runs under Type or Both and
            // nothing is read under Level alone.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Type | ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both)
            {
                AnubisBoss.AirAttackFallAcceleration = reader.ReadSingle();
                AnubisBoss.AirAttackFallSpeed = reader.ReadSingle();
                // Curves are loaded through the content manager, so how many bytes they take is up
                // to it.
                AnubisBoss.AirAttackJumpCurveX = (ParisCurve)BinaryContentManager.Singleton.Read(reader);
                AnubisBoss.AirAttackJumpCurveY = (ParisCurve)BinaryContentManager.Singleton.Read(reader);
                AnubisBoss.AirAttackJumpDuration = reader.ReadSingle();
                AnubisBoss.AirAttackJumpHeight = reader.ReadSingle();
                AnubisBoss.AirAttackSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AnubisBoss.DashAcceleration = reader.ReadSingle();
                AnubisBoss.DashChargeSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AnubisBoss.DashSpeed = reader.ReadSingle();
                AnubisBoss.DashStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AnubisBoss.EjectSpellCastDuration = reader.ReadSingle();
                AnubisBoss.EjectSpellPaladinPushedDuration = reader.ReadSingle();
                // A Vector2 is stored as two floats, X then Y, matching the pair written by Write.
                float EjectSpellProjectileAcceleration_x = reader.ReadSingle();
                float EjectSpellProjectileAcceleration_y = reader.ReadSingle();
                AnubisBoss.EjectSpellProjectileAcceleration = new Vector2(EjectSpellProjectileAcceleration_x, EjectSpellProjectileAcceleration_y);
                AnubisBoss.EjectSpellProjectileLifespan = reader.ReadSingle();
                AnubisBoss.EjectSpellProjectileSpeed = reader.ReadSingle();
                AnubisBoss.EjectSpellTeleportDistanceFromArenaBounds = reader.ReadSingle();
                AnubisBoss.FloatingSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);
                // A bool takes one byte here. Changing its type would shift all later fields.
                AnubisBoss.InterruptPauseOnHurt = reader.ReadBoolean();
                AnubisBoss.JumpSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AnubisBoss.PauseSelectAttackDuration = reader.ReadSingle();
                AnubisBoss.ProjectileChargeSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AnubisBoss.ProjectileShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AnubisBoss.StompBlockFallDuration = reader.ReadSingle();
                AnubisBoss.StompSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AnubisBoss.StompWaitDuration = reader.ReadSingle();
                AnubisBoss.WalkSlashMaxAttacks = reader.ReadInt32();
                AnubisBoss.WalkSlashMaxDamageTaken = reader.ReadSingle();
                AnubisBoss.WalkSlashMaxDuration = reader.ReadSingle();
                AnubisBoss.WalkSlashMoveBackDistance = reader.ReadSingle();
                AnubisBoss.WalkSlashPostAttackWaitDuration = reader.ReadSingle();
                AnubisBoss.WalkSlashRandomAttackHeight = reader.ReadBoolean();
            }
        }

        /// <summary>
        /// Writes the given game object using the given writer
        /// </summary>
        /// <param name="writer">The writer object to write the data to.</param>
        /// <param name="obj">The object to be written</param>
        /// <param name="writeType">Whether or not to write the type information (This is required if writing a property on a type other than itself)</param>
        /// <exception cref="System.Exception">Thrown when obj is not an instance of LinkedClass</exception>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // The base fields are written first to mirror Read.
            base.Write(writer, obj, writeType);

            var AnubisBoss = (Paris.Game.Actor.AnubisBoss)obj;

            // This scope check must stay the same as the one in Read.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Type | ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both)
            {
                writer.Write(AnubisBoss.AirAttackFallAcceleration);
                writer.Write(AnubisBoss.AirAttackFallSpeed);
                BinaryContentManager.Singleton.Save(writer, AnubisBoss.AirAttackJumpCurveX, null);
                BinaryContentManager.Singleton.Save(writer, AnubisBoss.AirAttackJumpCurveY, null);
                writer.Write(AnubisBoss.AirAttackJumpDuration);
                writer.Write(AnubisBoss.AirAttackJumpHeight);
                BinaryContentManager.Singleton.Save(writer, AnubisBoss.AirAttackSound, null);
                writer.Write(AnubisBoss.DashAcceleration);
                BinaryContentManager.Singleton.Save(writer, AnubisBoss.DashChargeSound, null);
                writer.Write(AnubisBoss.DashSpeed);
                BinaryContentManager.Singleton.Save(writer, AnubisBoss.DashStartSound, null);
                writer.Write(AnubisBoss.EjectSpellCastDuration);
                writer.Write(AnubisBoss.EjectSpellPaladinPushedDuration);
                // X is written before Y; Read rebuilds the vector in that order.
                writer.Write(AnubisBoss.EjectSpellProjectileAcceleration.X);
                writer.Write(AnubisBoss.EjectSpellProjectileAcceleration.Y);
                writer.Write(AnubisBoss.EjectSpellProjectileLifespan);
                writer.Write(AnubisBoss.EjectSpellProjectileSpeed);
                writer.Write(AnubisBoss.EjectSpellTeleportDistanceFromArenaBounds);
                BinaryContentManager.Singleton.Save(writer, AnubisBoss.FloatingSoundLoop, null);
                writer.Write(AnubisBoss.InterruptPauseOnHurt);
                BinaryContentManager.Singleton.Save(writer, AnubisBoss.JumpSound, null);
                writer.Write(AnubisBoss.PauseSelectAttackDuration);
                BinaryContentManager.Singleton.Save(writer, AnubisBoss.ProjectileChargeSound, null);
                BinaryContentManager.Singleton.Save(writer, AnubisBoss.ProjectileShootSound, null);
                writer.Write(AnubisBoss.StompBlockFallDuration);
                BinaryContentManager.Singleton.Save(writer, AnubisBoss.StompSoundLoop, null);
                writer.Write(AnubisBoss.StompWaitDuration);
                writer.Write(AnubisBoss.WalkSlashMaxAttacks);
                writer.Write(AnubisBoss.WalkSlashMaxDamageTaken);
                writer.Write(AnubisBoss.WalkSlashMaxDuration);
                writer.Write(AnubisBoss.WalkSlashMoveBackDistance);
                writer.Write(AnubisBoss.WalkSlashPostAttackWaitDuration);
                writer.Write(AnubisBoss.WalkSlashRandomAttackHeight);
            }
        }

        /// <summary>
        /// Returns a list of dependency files that need to be loaded before the object represented by obj is created
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            var list = base.GetDependencies(obj);

            list.Add(typeof(AnubisBossReadWriter).AssemblyQualifiedName);
            

            return list;
        }

    }
}
