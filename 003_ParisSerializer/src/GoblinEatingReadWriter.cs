/*
 * Serializes a GoblinEating actor entirely through the enemy serializer, adding no fields of its
 * own. Read provides the concrete instance and GetDependencies appends this writer's name.
 */
using System;
using System.IO;
using Paris.Game.Actor;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;


namespace ParisSerializer
{
    // Generated from Paris.Game.Actor.GoblinEating

    public class GoblinEatingReadWriter : EnemyReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.GoblinEating";
        }

        public override Int32 VERSION
        {
            get { return 1752394321; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            if (obj == null)
            {
                // Created before base.Read so the enemy and character layers fill a GoblinEating
                // and the cast succeeds.
                obj = new Paris.Game.Actor.GoblinEating();
            }
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.GoblinEating objAsT = (Paris.Game.Actor.GoblinEating)obj;

        }

        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            base.Write(writer, obj, writeType);

            Paris.Game.Actor.GoblinEating objAsT = (Paris.Game.Actor.GoblinEating)obj;

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.GoblinEating objAsT = (Paris.Game.Actor.GoblinEating)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            // Appended after the enemy chain's entries, so this writer comes last in the list.
            ret.Add(typeof(GoblinEatingReadWriter).AssemblyQualifiedName);

            return ret;
        }

    }
}
