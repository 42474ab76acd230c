/*
 * Serializes a FlyingImp by running the enemy serializer and then adding its own fields in two
 * scope-gated sections. The serpent section holds one boolean. The game section holds attack
 * timing, motion, projectile and sound settings. Read and Write must keep the same field order and
 * the same scope tests, because the stream carries no field names.
 */
using System;
using System.IO;
using Paris.Game.Actor;
using Paris.Engine;
using Paris.Engine.Audio;


namespace ParisSerializer
{
    // Generated from Paris.Game.Actor.FlyingImp

    public class FlyingImpReadWriter : EnemyReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.FlyingImp";
        }

        public override Int32 VERSION
        {
            get { return 1245815056; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            if (obj == null)
            {
                // Created before base.Read so every layer fills the same FlyingImp instance.
                obj = new Paris.Game.Actor.FlyingImp();
            }
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.FlyingImp objAsT = (Paris.Game.Actor.FlyingImp)obj;

            // serpent
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Serpent)
            {
                // With scope None both sections are read; with Serpent only this boolean is read;
                // with Game only the block below.
                objAsT.AlwaysFaceTarget = reader.ReadBoolean();
            }

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                objAsT.AttackDelay = reader.ReadSingle();

                objAsT.AttackPauseDuration = reader.ReadSingle();

                objAsT.MotionRange = reader.ReadSingle();

                objAsT.MotionSpeed = reader.ReadSingle();

                // An empty string comes back wherever Write replaced a null path.
                objAsT.ProjectilePath = reader.ReadString();

                objAsT.ProjectileSpeed = reader.ReadSingle();

                objAsT.ShootSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);

            }
        }

        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            base.Write(writer, obj, writeType);

            Paris.Game.Actor.FlyingImp objAsT = (Paris.Game.Actor.FlyingImp)obj;

            // serpent
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Serpent)
            {
                writer.Write(objAsT.AlwaysFaceTarget);
            }

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                writer.Write(objAsT.AttackDelay);

                writer.Write(objAsT.AttackPauseDuration);

                writer.Write(objAsT.MotionRange);

                writer.Write(objAsT.MotionSpeed);

                // BinaryWriter cannot write a null string, so a missing path is stored as "".
                writer.Write(objAsT.ProjectilePath == null ? "" : objAsT.ProjectilePath);

                writer.Write(objAsT.ProjectileSpeed);

                // Encoded by BinaryContentManager; Read decodes it through the same manager at the
                // matching position.
                BinaryContentManager.Singleton.Save(writer, objAsT.ShootSound, null);
            }

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.FlyingImp objAsT = (Paris.Game.Actor.FlyingImp)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            ret.Add(typeof(FlyingImpReadWriter).AssemblyQualifiedName);

            return ret;
        }

    }
}
