/*
 * Serializes the fields shared by enemies, sitting between the character serializer and the
 * specific enemy writers. Read and Write first run the character serializer, then handle a serpent
 * section and a game section. Each section is included only when the current serializing scope is
 * None or matches it. Enemy subclass writers call in here before handling their own fields, so
 * their streams start with these fields in this order. GetDependencies adds this writer and the
 * two enums it stores as plain integers.
 */
using System;
using System.IO;
using Paris.Game.Actor;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Graphics.Animations;
using Paris.Game.System;


namespace ParisSerializer
{
    // Generated from Paris.Game.Actor.Enemy

    public class EnemyReadWriter : CharacterReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.Enemy";
        }

        public override Int32 VERSION
        {
            get { return -972949975; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            if (obj == null)
            {
                // Skipped when a subclass writer has already created its own instance; that
                // instance is then filled in place.
                obj = new Paris.Game.Actor.Enemy();
            }
            
            // Character fields are read first because Write emits them first; swapping the order
            // would shift every value that follows.
            base.Read(reader, ref obj);

            Paris.Game.Actor.Enemy objAsT = (Paris.Game.Actor.Enemy)obj;

            // serpent
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Serpent)
            {
                
                // The rectangle is stored as four Int32 values, X, Y, Width and Height (16 bytes
                // in total), and rebuilt in that order.
                int X = reader.ReadInt32();
        
                int Y = reader.ReadInt32();
        
                int Width = reader.ReadInt32();
        
                int Height = reader.ReadInt32();
        
                objAsT.DetectionRect = new Microsoft.Xna.Framework.Rectangle(X,Y,Width,Height);

                objAsT.DropChance = reader.ReadSingle();
        
                // WeaponDrop goes through BinaryContentManager rather than a raw integer, so its
                // encoding is whatever that manager's Save produced in Write.
                objAsT.WeaponDrop = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);

            }

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
            
                // The game section's fields come in a fixed sequence that must line up one-for-one
                // with the writes in Write; the stream carries no field names.
                objAsT.AIAttackChanceChangeGuard = reader.ReadSingle();

                objAsT.AIAttackChanceWait = reader.ReadSingle();

                objAsT.AIBackdashCooldown = (Paris.Engine.Types.Range)BinaryContentManager.Singleton.Read(reader);

                objAsT.AIBackstepDelay = (Paris.Engine.Types.Range)BinaryContentManager.Singleton.Read(reader);

                objAsT.AIPostMoveWaitDuration = (Paris.Engine.Types.Range)BinaryContentManager.Singleton.Read(reader);

                objAsT.AIReactionChangeGuardChance = reader.ReadSingle();

                objAsT.AIThinkDelay = (Paris.Engine.Types.Range)BinaryContentManager.Singleton.Read(reader);

                // Sound and animation IDs in this section are decoded by BinaryContentManager at
                // the same positions where Write saved them.
                objAsT.AttackSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);

                objAsT.BodyDamage = reader.ReadInt32();

                // Enum values stored as Int32 are cast back without a range check, so an integer
                // with no named member still loads as that numeric enum value.
                objAsT.BodyDamageType = (Paris.Game.System.WeaponType)reader.ReadInt32();
        
                objAsT.DeathAndDropSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);

                objAsT.FallAcceleration = reader.ReadSingle();

                objAsT.FallMaxSpeed = reader.ReadSingle();

                objAsT.ParryStaggerStyle = (Paris.Game.Actor.Enemy.StaggerStyle)reader.ReadInt32();

                objAsT.PlayerTargetLock = reader.ReadSingle();

                objAsT.SpellHitSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);

                // Null was written as "", so a missing spell name reloads as an empty string.
                objAsT.SpellOnHit = reader.ReadString();

                objAsT.StaggeredAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);

                objAsT.StaggeredNoWeaponAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);

                objAsT.WalkAcceleration = reader.ReadSingle();

                objAsT.WalkSpeed = reader.ReadSingle();

                objAsT.Weakness = (Paris.Game.System.WeaponType)reader.ReadInt32();

                objAsT.WeaponDamage = reader.ReadInt32();

                objAsT.WeaponDamageType = (Paris.Game.System.WeaponType)reader.ReadInt32();

            }

        }

        /// <summary>
        /// writeType is forwarded to the character serializer and not used by this layer.
        /// </summary>
        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Enemy objAsT = (Paris.Game.Actor.Enemy)obj;

            // serpent
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Serpent)
            {
                
                // Written field by field rather than as a Rectangle; these four writes match the
                // four ReadInt32 calls in Read.
                writer.Write(objAsT.DetectionRect.X);
        
                writer.Write(objAsT.DetectionRect.Y);
        
                writer.Write(objAsT.DetectionRect.Width);
        
                writer.Write(objAsT.DetectionRect.Height);

                writer.Write(objAsT.DropChance);
        
                BinaryContentManager.Singleton.Save(writer, objAsT.WeaponDrop, null);

            }

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
            
                writer.Write(objAsT.AIAttackChanceChangeGuard);

                writer.Write(objAsT.AIAttackChanceWait);

                BinaryContentManager.Singleton.Save(writer, objAsT.AIBackdashCooldown, null);

                BinaryContentManager.Singleton.Save(writer, objAsT.AIBackstepDelay, null);

                BinaryContentManager.Singleton.Save(writer, objAsT.AIPostMoveWaitDuration, null);

                writer.Write(objAsT.AIReactionChangeGuardChance);

                BinaryContentManager.Singleton.Save(writer, objAsT.AIThinkDelay, null);

                BinaryContentManager.Singleton.Save(writer, objAsT.AttackSound, null);

                writer.Write(objAsT.BodyDamage);

                // Enums are cast to int so each takes 4 bytes, matching ReadInt32 in Read.
                writer.Write((int)objAsT.BodyDamageType);
        
                BinaryContentManager.Singleton.Save(writer, objAsT.DeathAndDropSound, null);

                writer.Write(objAsT.FallAcceleration);

                writer.Write(objAsT.FallMaxSpeed);

                writer.Write((int)objAsT.ParryStaggerStyle);

                writer.Write(objAsT.PlayerTargetLock);

                BinaryContentManager.Singleton.Save(writer, objAsT.SpellHitSound, null);

                // Null is replaced with "" because BinaryWriter.Write(string) throws on a null
                // string.
                writer.Write(objAsT.SpellOnHit == null ? "" : objAsT.SpellOnHit);

                BinaryContentManager.Singleton.Save(writer, objAsT.StaggeredAnimation, null);

                BinaryContentManager.Singleton.Save(writer, objAsT.StaggeredNoWeaponAnimation, null);

                writer.Write(objAsT.WalkAcceleration);

                writer.Write(objAsT.WalkSpeed);

                writer.Write((int)objAsT.Weakness);

                writer.Write(objAsT.WeaponDamage);

                writer.Write((int)objAsT.WeaponDamageType);

            }

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.Enemy objAsT = (Paris.Game.Actor.Enemy)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            ret.Add(typeof(EnemyReadWriter).AssemblyQualifiedName);

            // The enums written as raw integers are listed as dependencies after this writer and
            // after the base entries.
            ret.Add(typeof(Paris.Game.System.WeaponType).AssemblyQualifiedName);

            ret.Add(typeof(Paris.Game.Actor.Enemy.StaggerStyle).AssemblyQualifiedName);

            return ret;
        }

    }
}
