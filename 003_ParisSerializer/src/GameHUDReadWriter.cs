/*
 * Handles GameHUD as a plain ParisObject. Read supplies a new GameHUD when obj is null and then
 * defers to ParisObjectReadWriter, and Write writes nothing beyond the base. The begin and end
 * hooks are inherited unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Engine.Scene;
using Paris.Engine.Scene.HUD;

namespace ParisSerializer
{
    public class GameHUDReadWriter : ParisObjectReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.Scene.HUD.GameHUD"; }
        public override Int32 VERSION { get { return 655213666; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new GameHUD();

            base.Read(reader, ref obj);

            // This cast throws an InvalidCastException if a caller passes an object that is not a
            // GameHUD.
            GameHUD curObj = (GameHUD)obj;
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            GameHUD curObj = (GameHUD)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(GameHUDReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
