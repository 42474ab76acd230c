/*
 * Serializes GoblinAxe actors as EnemyReadWriter's record plus two sections chosen by the static
 * ParisObject.SerializingScope. The Data section holds facing, attack delay, attack pattern and
 * initial delay. The Graphic section holds the projectile's fall values, path, two launch speeds
 * and the shoot sound. Read mirrors Write field for field. GetDependencies also reports the
 * attack-pattern enum type, whose values the Data section stores.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class GoblinAxeReadWriter : EnemyReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.GoblinAxe";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Built only when the caller supplies no instance; a supplied one is filled in
                // place.
                obj = new Paris.Game.Actor.GoblinAxe();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.GoblinAxe axe1 = (Paris.Game.Actor.GoblinAxe)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                axe1.AlwaysFaceTarget = reader.ReadBoolean();
                axe1.AttackDelay = reader.ReadSingle();
                // The enum is stored as its Int32 value; a number with no matching member still
                // casts without an error.
                axe1.AttackPattern = (Paris.Game.Actor.GoblinAxe.AttackPatternType)reader.ReadInt32();
                axe1.InitialAttackDelay = reader.ReadSingle();
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                axe1.ProjectileFallAccel = reader.ReadSingle();
                axe1.ProjectileFallMaxSpeed = reader.ReadSingle();
                // A path that was null when written arrives as an empty string, because Write
                // substitutes "".
                axe1.ProjectilePath = reader.ReadString();
                // The two vectors are stored in the order High then Low, each as X then Y: 16
                // bytes in all.
                float single1 = reader.ReadSingle();
                float single2 = reader.ReadSingle();
                axe1.ProjectileSpeedHigh = new Microsoft.Xna.Framework.Vector2(single1, single2);
                float single3 = reader.ReadSingle();
                float single4 = reader.ReadSingle();
                axe1.ProjectileSpeedLow = new Microsoft.Xna.Framework.Vector2(single3, single4);
                // The shoot sound comes last in the Graphic section, decoded by the content
                // manager and cast to SoundID.
                axe1.ShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.GoblinAxe axe1 = (Paris.Game.Actor.GoblinAxe)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                writer.Write(axe1.AlwaysFaceTarget);
                writer.Write(axe1.AttackDelay);
                // Written as an int so that Read can cast the value straight back to
                // AttackPatternType.
                writer.Write((int)axe1.AttackPattern);
                writer.Write(axe1.InitialAttackDelay);
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                writer.Write(axe1.ProjectileFallAccel);
                writer.Write(axe1.ProjectileFallMaxSpeed);
                // A null ProjectilePath is written as "" so the string write always has a value.
                writer.Write((axe1.ProjectilePath == null) ? "" : axe1.ProjectilePath);
                writer.Write(axe1.ProjectileSpeedHigh.X);
                writer.Write(axe1.ProjectileSpeedHigh.Y);
                writer.Write(axe1.ProjectileSpeedLow.X);
                writer.Write(axe1.ProjectileSpeedLow.Y);
                BinaryContentManager.Singleton.Save(writer, axe1.ShootSound, null);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            list1.Add(typeof(GoblinAxeReadWriter).AssemblyQualifiedName);
            // Listed after this class's own name, so the enum type appears last in the returned
            // list.
            list1.Add(typeof(Paris.Game.Actor.GoblinAxe.AttackPatternType).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return 2129691030;
            }
        }
    }
}
