/*
 * Serializes a BreakableWall by handing all reading and writing to the breakable serializer. It
 * adds no fields of its own, so its stream layout is exactly the base layout. It only supplies the
 * concrete instance on read and its own name in the dependency list.
 */
using System;
using System.IO;
using Paris.Engine;
using Paris.Engine.Data;
using Paris.Game.Actor.Breakables;
using Paris.Game.System;
using Microsoft.Xna.Framework;


namespace ParisSerializer
{
    // Generated from Paris.Game.Actor.Breakables.BreakableWall

    public class BreakableWallReadWriter : BreakableReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.Breakables.BreakableWall";
        }

        public override Int32 VERSION
        {
            get { return 1434966654; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            if (obj == null)
            {
                // Creating the wall before base.Read makes the base fill a BreakableWall, which
                // the cast below relies on.
                obj = new Paris.Game.Actor.Breakables.BreakableWall();
            }
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Breakables.BreakableWall objAsT = (Paris.Game.Actor.Breakables.BreakableWall)obj;

        }

        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Breakables.BreakableWall objAsT = (Paris.Game.Actor.Breakables.BreakableWall)obj;

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.Breakables.BreakableWall objAsT = (Paris.Game.Actor.Breakables.BreakableWall)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            // Adds this writer's assembly-qualified name after everything the base contributed.
            ret.Add(typeof(BreakableWallReadWriter).AssemblyQualifiedName);

            return ret;
        }

    }
}
