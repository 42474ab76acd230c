/*
 * Links WizardProjectile to the serializer without adding data of its own, and
 * EnemyProjectileReadWriter reads and writes every field. Read makes a new WizardProjectile when
 * obj is null, so the base class fills this type.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class WizardProjectileReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.WizardProjectile";
        }

        public override int VERSION
        {
            get { return 1944099304; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Game.Actor.Projectiles.WizardProjectile();

			base.Read(reader, ref obj);

            // The cast throws InvalidCastException if obj is some other projectile type.
            Paris.Game.Actor.Projectiles.WizardProjectile thisObj = (Paris.Game.Actor.Projectiles.WizardProjectile)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.Projectiles.WizardProjectile thisObj = (Paris.Game.Actor.Projectiles.WizardProjectile)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            // Appends this read-writer's assembly-qualified name to the base list.
            ret.Add(typeof(WizardProjectileReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
