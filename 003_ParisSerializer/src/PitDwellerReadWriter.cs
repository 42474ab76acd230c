/*
 * Serializes a PitDweller on top of the enemy serializer. After the base fields, a serpent section
 * stores three floats for attack delay and two distances. A game section then stores two sounds
 * and an upward impulse. Both sections are gated by the serializing scope, and Read must consume
 * exactly what Write produced, in the same order.
 */
using System;
using System.IO;
using Paris.Game.Actor;
using Paris.Engine;
using Paris.Engine.Audio;


namespace ParisSerializer
{
    // Generated from Paris.Game.Actor.PitDweller

    public class PitDwellerReadWriter : EnemyReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.PitDweller";
        }

        public override Int32 VERSION
        {
            get { return -924924356; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            if (obj == null)
            {
                // Made here so base.Read fills a PitDweller and the cast below succeeds.
                obj = new Paris.Game.Actor.PitDweller();
            }
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.PitDweller objAsT = (Paris.Game.Actor.PitDweller)obj;

            // serpent
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Serpent)
            {
                // Three floats (12 bytes), read only when the scope is None or Serpent.
                objAsT.AttackDelay = reader.ReadSingle();

                objAsT.DetectionDistance = reader.ReadSingle();

                objAsT.DisplacementDistance = reader.ReadSingle();
            }

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // Both sounds are decoded by BinaryContentManager in the order Write saved them:
                // emerge, then submerge.
                objAsT.EmergeSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);

                objAsT.SubmergeSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);

                objAsT.UpImpulse = reader.ReadSingle();
            }

        }

        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            base.Write(writer, obj, writeType);

            Paris.Game.Actor.PitDweller objAsT = (Paris.Game.Actor.PitDweller)obj;

            // serpent
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Serpent)
            {
                writer.Write(objAsT.AttackDelay);

                writer.Write(objAsT.DetectionDistance);

                writer.Write(objAsT.DisplacementDistance);
            }

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // Saved through the manager rather than as raw integers; Read uses the manager's
                // Read at the same positions.
                BinaryContentManager.Singleton.Save(writer, objAsT.EmergeSound, null);

                BinaryContentManager.Singleton.Save(writer, objAsT.SubmergeSound, null);

                writer.Write(objAsT.UpImpulse);
            }

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.PitDweller objAsT = (Paris.Game.Actor.PitDweller)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            // Appended after the enemy writer's dependency entries.
            ret.Add(typeof(PitDwellerReadWriter).AssemblyQualifiedName);

            return ret;
        }

    }
}
