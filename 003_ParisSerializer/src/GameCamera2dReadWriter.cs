/*
 * Handles GameCamera2d, which has no fields of its own. Read creates the camera when none is
 * supplied, and Write adds no bytes, so the stream layout is exactly that of
 * GameObject2dReadWriter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Scene;

namespace ParisSerializer
{
    public class GameCamera2dReadWriter : GameObject2dReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.Scene.GameCamera2d"; }
        public override Int32 VERSION { get { return 1995144753; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new GameCamera2d();

            base.Read(reader, ref obj);

            GameCamera2d curObj = (GameCamera2d)obj;
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            GameCamera2d curObj = (GameCamera2d)obj;
        }

        /// <summary>
        /// Each readwriter level appends its own type's assembly-qualified name after the names its
        /// base returns, so the list runs from the most basic level to the most derived.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(GameCamera2dReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
