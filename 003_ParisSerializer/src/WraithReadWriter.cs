/*
 * Serializes a Wraith through the swordplay serializer, which in turn defers to the enemy
 * serializer. No fields of its own are added.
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
    // Generated from Paris.Game.Actor.Wraith

    public class WraithReadWriter : EnemySwordplayReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.Wraith";
        }

        public override Int32 VERSION
        {
            get { return -768299856; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            if (obj == null)
            {
                // Created here before delegating, so every layer below fills the same Wraith
                // instance and the cast below succeeds.
                obj = new Paris.Game.Actor.Wraith();
            }
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Wraith objAsT = (Paris.Game.Actor.Wraith)obj;

        }

        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Wraith objAsT = (Paris.Game.Actor.Wraith)obj;

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.Wraith objAsT = (Paris.Game.Actor.Wraith)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            // Appended after the swordplay and enemy entries, giving a list ordered from the base
            // writer to this one.
            ret.Add(typeof(WraithReadWriter).AssemblyQualifiedName);

            return ret;
        }

    }
}
