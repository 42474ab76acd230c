/*
 * Serializes a Balrog actor to and from a binary stream, adding its own fields on top of what the
 * enemy serializer handles. Read and Write each call the base first and then handle two
 * scope-gated sections in the same order. The byte layout is therefore the inherited fields, then
 * the serpent section, then the game section. GetDependencies extends the base list with this
 * writer's type name.
 */
using System;
using System.IO;
using Paris.Game.Actor;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Microsoft.Xna.Framework;


namespace ParisSerializer
{
    // Generated from Paris.Game.Actor.Balrog

    public class BalrogReadWriter : EnemyReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.Balrog";
        }

        public override Int32 VERSION
        {
            get { return 690335528; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            if (obj == null)
            {
                // When the caller passes no instance, a Balrog is created here before the base
                // call, so every base layer fills an object of the right type and the cast below
                // succeeds.
                obj = new Paris.Game.Actor.Balrog();
            }
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Balrog objAsT = (Paris.Game.Actor.Balrog)obj;

            // serpent
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Serpent)
            {
                // A scope of None reads both sections, while Serpent or Game reads only the
                // matching one. Write tests the same scope, so a section is in the stream exactly
                // when it is read back.
                objAsT.AlwaysFaceTarget = reader.ReadBoolean();

                objAsT.AttackDelay = reader.ReadSingle();
        
            }

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                
                // The offset is stored as three consecutive floats, X, Y and Z (12 bytes),
                // matching the three separate writes in Write.
                float X = reader.ReadSingle();
        
                float Y = reader.ReadSingle();
        
                float Z = reader.ReadSingle();
        
                objAsT.GeyserImpactOffset = new Microsoft.Xna.Framework.Vector3(X,Y,Z);

                objAsT.GeyserImpactPriority = (Paris.Engine.Data.RenderPriorityID)BinaryContentManager.Singleton.Read(reader);

                // Write turned a null path into "", so a missing path reloads as an empty string,
                // not null.
                objAsT.ProjectilePath = reader.ReadString();

                objAsT.ShootSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);

            }

        }

        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            // writeType is only passed down to the base; this layer never looks at it.
            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Balrog objAsT = (Paris.Game.Actor.Balrog)obj;

            // serpent
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Serpent)
            {
                writer.Write(objAsT.AlwaysFaceTarget);

                writer.Write(objAsT.AttackDelay);

            }

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                
                // Components go out one at a time in X, Y, Z order, and Read rebuilds the Vector3
                // from them in that order.
                writer.Write(objAsT.GeyserImpactOffset.X);

                writer.Write(objAsT.GeyserImpactOffset.Y);

                writer.Write(objAsT.GeyserImpactOffset.Z);

                BinaryContentManager.Singleton.Save(writer, objAsT.GeyserImpactPriority, null);

                writer.Write(objAsT.ProjectilePath == null ? "" : objAsT.ProjectilePath);

                BinaryContentManager.Singleton.Save(writer, objAsT.ShootSound, null);
                
            }

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.Balrog objAsT = (Paris.Game.Actor.Balrog)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            // Appended after the base entries, so the list runs from the most basic writer to this
            // one.
            ret.Add(typeof(BalrogReadWriter).AssemblyQualifiedName);

            return ret;
        }

    }
}
