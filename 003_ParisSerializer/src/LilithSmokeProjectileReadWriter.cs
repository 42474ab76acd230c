/*
 * Serializes a LilithSmokeProjectile. EnemyProjectileReadWriter handles the inherited projectile
 * data first. Then, in Quest or Game scope only, three fields follow in a fixed order: an
 * animation id and a sound id, both stored through BinaryContentManager.Singleton, with a float
 * duration between them. Read takes them in exactly the order Write produces them, so reordering
 * one side alone would shift every later value in the stream.
 */
using System;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using System.IO;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Effects;
using System.Collections.Generic;

namespace ParisSerializer
{
    public class LilithSmokeProjectileReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
		{
            return "Paris.Game.Actor.Projectiles.LilithSmokeProjectile";
        }

        public override int VERSION
		{
            get { return -1004475867; }
        }

        /// <summary>
        /// Creates the instance when obj is null and lets the base class fill it before casting. If
        /// a caller passes some other type, the cast throws InvalidCastException, and by then the
        /// base data has already been consumed.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
			{
                obj = new LilithSmokeProjectile();
            }

            base.Read(reader, ref obj);
			LilithSmokeProjectile _Actor = (LilithSmokeProjectile)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // ExplodedAnimation
                _Actor.ExplodedAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                
                // ExplodedDuration
                _Actor.ExplodedDuration = reader.ReadSingle();
                
                // SmokeCloudSound
                _Actor.SmokeCloudSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            LilithSmokeProjectile _LilithSmokeProjectile = (LilithSmokeProjectile)obj;

            // The three calls below must stay in the same sequence as the matching reads in Read.
            // The float ExplodedDuration sits between the two content-manager values, so it must
            // not be moved past either of them.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // ExplodedAnimation
                BinaryContentManager.Singleton.Save(writer, _LilithSmokeProjectile.ExplodedAnimation, null);
                
                // ExplodedDuration
                writer.Write(_LilithSmokeProjectile.ExplodedDuration);
                
                // SmokeCloudSound
                BinaryContentManager.Singleton.Save(writer, _LilithSmokeProjectile.SmokeCloudSound, null);
            }
        }
		
		public override List<String> GetDependencies(object obj)
		{
            List<String> list = base.GetDependencies(obj);
            // The list from the base class is extended and returned, so this read-writer's name
            // comes after whatever the base contributed.
            list.Add(typeof(LilithSmokeProjectileReadWriter).AssemblyQualifiedName);
            return list;
		}

    }
}
