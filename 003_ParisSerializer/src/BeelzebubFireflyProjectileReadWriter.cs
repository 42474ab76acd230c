/*
 * Serializes the BeelzebubFireflyProjectile type. It adds one sound field after the data
 * EnemyProjectileReadWriter handles. Read builds or fills the object and lets the base consume
 * inherited fields. It then reads BurnGroundSound through BinaryContentManager, and Write mirrors
 * that order. The extra field is present only under the serializable or property_tool scope,
 * checked identically on both sides.
 */
using System.IO;
using Paris.Game.Actor.Projectiles;
using System.Collections.Generic;
using Paris.Engine;
using static Paris.Engine.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Paris.Engine.Types;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class BeelzebubFireflyProjectileReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.BeelzebubFireflyProjectile";
        }
        public override int VERSION
        {
            get { return 1444387955; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            
            // Build a new projectile only when none is supplied. Otherwise the caller's instance
            // is filled in place.
            if (obj == null)
                obj = new BeelzebubFireflyProjectile();
            base.Read(reader, ref obj);
            var o = (BeelzebubFireflyProjectile)obj;
            if (ParisObject.SerializingScope == PropertyScope.serializable || ParisObject.SerializingScope == PropertyScope.property_tool)
            {
                // Reading depends on Write having saved this field under the same scope. The cast
                // throws if the stored value is not a SoundID.
                o.BurnGroundSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            
            // Writing base data first keeps the layout aligned with Read. writeType is passed
            // through untouched.
            base.Write(writer, obj, writeType);
            var o = (BeelzebubFireflyProjectile)obj;
            if (ParisObject.SerializingScope == PropertyScope.serializable || ParisObject.SerializingScope == PropertyScope.property_tool)
            {
                BinaryContentManager.Singleton.Save(writer, o.BurnGroundSound); //SoundIDReadWriter
            }
        }
        public override List<string> GetDependencies(object obj)
        {
            var l = base.GetDependencies(obj);
            // Appends this writer's assembly-qualified name to the base list.
            l.Add(typeof(BeelzebubFireflyProjectileReadWriter).AssemblyQualifiedName);
            return l;
        }
    }
}
