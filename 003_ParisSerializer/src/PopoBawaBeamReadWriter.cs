/*
 * Serializes Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBeam. After the EnemyProjectileReadWriter
 * fields it adds a cycle duration and three animation IDs, but only when the scope is
 * AllProperties or NonCatProperties. Read creates the beam if obj is null, reads the base fields
 * and then this block in the order Write emits it. GetDependencies appends this read-writer's name
 * to the base's list.
 */
using System.Collections.Generic;


using Paris.Engine;
using Paris.Engine.Types;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class PopoBawaBeamReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBeam";
        }

        public override int VERSION
        {
            get
            {
                return 883983005;
            }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBeam();
            base.Read(reader, ref obj);
            Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBeam AsMyClass = (Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBeam)obj;

            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AllProperties ||
                Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.NonCatProperties)
            {
                // The 4-byte float comes first in the block, before the three animation IDs.
                AsMyClass.BeamCycleDuration = reader.ReadSingle();
                // BinaryContentManager returns each animation ID as object, hence the AnimationID
                // casts; the three must stay in the same order as the Save calls in Write.
                AsMyClass.CycleBodyAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.CycleSourceAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.EndAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBeam AsMyClass = (Paris.Game.Actor.Bosses.PopoBawa.PopoBawaBeam)obj;
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AllProperties ||
                Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.NonCatProperties)
            {
                // Written first, matching the ReadSingle that opens the block in Read.
                writer.Write(AsMyClass.BeamCycleDuration);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.CycleBodyAnimation);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.CycleSourceAnimation);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.EndAnimation);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> tmp = base.GetDependencies(obj);
            tmp.Add(typeof(PopoBawaBeamReadWriter).AssemblyQualifiedName);
            return tmp;
        }
    }
}
