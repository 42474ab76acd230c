/*
 * Stores a HorsemanProjectile's moving sound and return-flight settings after the enemy-projectile
 * base class's data. All four values sit in one block that is written only when SerializingScope
 * is All or Edit. In any other scope the record ends with the base data. Write's order, the sound
 * through BinaryContentManager and then three floats, must match Read's.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class HorsemanProjectileReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.HorsemanProjectile";
        }

        public override int VERSION
        {
            get { return -841041277; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A new HorsemanProjectile is made when obj is null, so the base and own fields fill
            // the same instance.
            if (obj == null)
                obj = new Paris.Game.Actor.Projectiles.HorsemanProjectile();

			base.Read(reader, ref obj);

            Paris.Game.Actor.Projectiles.HorsemanProjectile thisObj = (Paris.Game.Actor.Projectiles.HorsemanProjectile)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				// The sound ID is decoded by the content manager, matching its Save call in Write,
				// before the three float fields.
				thisObj.MovingSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
				thisObj.ReturnAccel = reader.ReadSingle();
				thisObj.ReturnDisappearDistance = reader.ReadSingle();
				thisObj.ReturnMaxSpeed = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.Projectiles.HorsemanProjectile thisObj = (Paris.Game.Actor.Projectiles.HorsemanProjectile)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				BinaryContentManager.Singleton.Save(writer, thisObj.MovingSound);
				writer.Write(thisObj.ReturnAccel);
				writer.Write(thisObj.ReturnDisappearDistance);
				writer.Write(thisObj.ReturnMaxSpeed);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            // Appends this read-writer's assembly-qualified name to the base list.
            ret.Add(typeof(HorsemanProjectileReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
