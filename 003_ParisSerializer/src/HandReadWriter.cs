/*
 * Serializes a Hand actor. The enemy serializer runs first, then a serpent section with attack
 * timing and start orientation, then a game section with projectile settings. Each section is
 * handled only when the serializing scope is None or equals that section's scope. Read mirrors
 * Write field for field.
 */
using System;
using System.IO;
using Paris.Game.Actor;
using Paris.Engine;
using Paris.Engine.Audio;


namespace ParisSerializer
{
    // Generated from Paris.Game.Actor.Hand

    public class HandReadWriter : EnemyReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.Hand";
        }

        public override Int32 VERSION
        {
            get { return -877017879; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            if (obj == null)
            {
                // Creating the Hand up front lets the base serializers fill it in place.
                obj = new Paris.Game.Actor.Hand();
            }
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Hand objAsT = (Paris.Game.Actor.Hand)obj;

            // serpent
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Serpent)
            {
                
                objAsT.AttackDelay = reader.ReadSingle();

                // A one-byte boolean sits between two floats, so reading it as anything else would
                // misalign InitialAttackDelay.
                objAsT.FaceUpOnStart = reader.ReadBoolean();

                objAsT.InitialAttackDelay = reader.ReadSingle();
        
            }

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
        
                // Receives "" wherever Write saw a null path.
                objAsT.ProjectilePath = reader.ReadString();

                objAsT.ProjectileSpeed = reader.ReadSingle();
                
            }

        }

        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Hand objAsT = (Paris.Game.Actor.Hand)obj;

            // serpent
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Serpent)
            {
                
                writer.Write(objAsT.AttackDelay);

                writer.Write(objAsT.FaceUpOnStart);

                writer.Write(objAsT.InitialAttackDelay);

            }

            // game
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.None  ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                
                // The null check keeps BinaryWriter.Write from being handed a null string, which
                // it rejects.
                writer.Write(objAsT.ProjectilePath == null ? "" : objAsT.ProjectilePath);

                writer.Write(objAsT.ProjectileSpeed);
                
            }

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.Hand objAsT = (Paris.Game.Actor.Hand)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            // Adds this writer after the enemy chain's entries.
            ret.Add(typeof(HandReadWriter).AssemblyQualifiedName);

            return ret;
        }

    }
}
