/*
 * Serializes the properties that AnimatedProjectile adds on top of its projectile base class, in a
 * fixed binary order. Read and Write each run the base class first, so the inherited data comes
 * before these fields in the stream. They then handle fourteen properties, but only when the
 * shared ParisObject.SerializingScope is All or Edit. Both methods must list the same properties
 * in the same order with matching types, because the stream carries no field names.
 * GetDependencies reports the type names this data relies on.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class AnimatedProjectileReadWriter : ProjectileReadWriter
    {
        /// <summary>
        /// Full name of the game type whose objects this read-writer handles.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.AnimatedProjectile";
        }

        public override int VERSION
        {
            get { return 415948179; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
			// No instance is created here when obj is null, so obj must arrive set or be filled in
			// by base.Read before the cast below.
			base.Read(reader, ref obj);

            Paris.Game.Actor.Projectiles.AnimatedProjectile thisObj = (Paris.Game.Actor.Projectiles.AnimatedProjectile)obj;
            // Under any other scope nothing is read here, so Write must have run under a matching
            // scope or later reads fall out of step with the stream.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				// Animation, palette and other ID-typed values are decoded by
				// BinaryContentManager, mirroring its Save calls in Write.
				thisObj.ActiveAnimation = (Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				thisObj.CanBeBlocked = reader.ReadBoolean();
				thisObj.Damage = reader.ReadSingle();
				// The enum arrives as a 32-bit integer and the cast back to WeaponType does not
				// check that the value is a defined member.
				thisObj.DamageType = (Paris.Game.System.WeaponType)reader.ReadInt32();
				thisObj.DeathAnimation = (Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				thisObj.DeathDuration = reader.ReadSingle();
				thisObj.DefaultPalette = (Paris.Engine.Graphics.Animations.AnimationTextureID)BinaryContentManager.Singleton.Read(reader);
				thisObj.InitialRotation = reader.ReadSingle();
				thisObj.InitialRotationHitEffect = reader.ReadSingle();
				thisObj.PostDeathAnimation = (Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				thisObj.Pushback = reader.ReadSingle();
				thisObj.RotateHitEffect = reader.ReadBoolean();
				thisObj.RotateOnThrow = reader.ReadBoolean();
				thisObj.StopAnimationForBlinkOnDeath = reader.ReadBoolean();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.Projectiles.AnimatedProjectile thisObj = (Paris.Game.Actor.Projectiles.AnimatedProjectile)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				BinaryContentManager.Singleton.Save(writer, thisObj.ActiveAnimation);
				writer.Write(thisObj.CanBeBlocked);
				writer.Write(thisObj.Damage);
				// Written as an int so that Read's ReadInt32 consumes exactly these four bytes.
				writer.Write((int)thisObj.DamageType);
				BinaryContentManager.Singleton.Save(writer, thisObj.DeathAnimation);
				writer.Write(thisObj.DeathDuration);
				BinaryContentManager.Singleton.Save(writer, thisObj.DefaultPalette);
				writer.Write(thisObj.InitialRotation);
				writer.Write(thisObj.InitialRotationHitEffect);
				BinaryContentManager.Singleton.Save(writer, thisObj.PostDeathAnimation);
				writer.Write(thisObj.Pushback);
				writer.Write(thisObj.RotateHitEffect);
				writer.Write(thisObj.RotateOnThrow);
				writer.Write(thisObj.StopAnimationForBlinkOnDeath);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            // Adds this read-writer's type and WeaponType, the enum stored as an int above, to the
            // list returned by the base class.
            ret.Add(typeof(AnimatedProjectileReadWriter).AssemblyQualifiedName);
            ret.Add(typeof(Paris.Game.System.WeaponType).AssemblyQualifiedName);

            return ret;
        }
    }
}
