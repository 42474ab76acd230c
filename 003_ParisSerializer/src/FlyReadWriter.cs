/*
 * Serializes Fly actors as EnemyReadWriter's record followed by up to two sections. The Data
 * section holds IsMovementHeightRandom. The Graphic section holds attack timing, height steps,
 * movement size, projectile settings and the shoot sound. The static ParisObject.SerializingScope
 * decides which sections are present: Both writes both in that order, Data writes only the bool
 * and Graphic writes only the second block. Read consumes fields in exactly Write's order, so a
 * field added to one method must go in at the same position in the other.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class FlyReadWriter : EnemyReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Fly";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Built only when no instance is supplied; otherwise the given Fly is filled in
                // place.
                obj = new Paris.Game.Actor.Fly();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.Fly fly1 = (Paris.Game.Actor.Fly)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                fly1.IsMovementHeightRandom = reader.ReadBoolean();
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                fly1.AttackDelay = reader.ReadSingle();
                fly1.AttackPauseDuration = reader.ReadSingle();
                fly1.HeightSteps = reader.ReadInt32();
                // The stream holds MovementSize as two separate floats, X then Y, so they are read
                // into locals before the Vector2 is built.
                float single1 = reader.ReadSingle();
                float single2 = reader.ReadSingle();
                fly1.MovementSize = new Microsoft.Xna.Framework.Vector2(single1, single2);
                // Write stores a null path as an empty string, so a null ProjectilePath comes back
                // as "" after a round trip.
                fly1.ProjectilePath = reader.ReadString();
                fly1.ProjectileSpeed = reader.ReadSingle();
                // The content manager decodes the sound from whatever layout its Save call wrote,
                // and the result is cast to SoundID.
                fly1.ShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Fly fly1 = (Paris.Game.Actor.Fly)obj;
            // Under scope Data, the only thing written after the base record is this single bool.
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                writer.Write(fly1.IsMovementHeightRandom);
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                writer.Write(fly1.AttackDelay);
                writer.Write(fly1.AttackPauseDuration);
                writer.Write(fly1.HeightSteps);
                writer.Write(fly1.MovementSize.X);
                writer.Write(fly1.MovementSize.Y);
                writer.Write((fly1.ProjectilePath == null) ? "" : fly1.ProjectilePath);
                writer.Write(fly1.ProjectileSpeed);
                BinaryContentManager.Singleton.Save(writer, fly1.ShootSound, null);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            // Appends this class's name after the names from EnemyReadWriter's chain.
            list1.Add(typeof(FlyReadWriter).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return 1494466580;
            }
        }
    }
}
