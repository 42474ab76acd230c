using System.IO;
using System;
using Paris.Engine;
using Paris.Engine.System;
using Paris.Engine.Data;
using Paris.Engine.Audio;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Paris.System.Input;

using Paris.Game.System;

using Paris.Game.Actor;
using Paris.Game.Actor.Objects;


namespace ParisSerializer
{
    /// <summary>
    /// Reader/writer for AvalonShip. It adds no fields of its own, so the stream layout is exactly
    /// that of AnimatedGameObjectReadWriter.
    /// </summary>
    public class AvalonShipReadWriter : AnimatedGameObjectReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.AvalonShip");
        }

        /// <summary>
        /// Format stamp for this handler. Change it whenever the field order below changes, so that
        /// files written in the old layout are not read as the new one.
        /// </summary>
        public override int VERSION { get { return 1442696851; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj means the caller wants a fresh instance. Otherwise the base fields are
            // read into the existing object.
            if (obj == null)
                obj = new AvalonShip();
            
            // Base fields must be read first, because Write emits them first.
            base.Read(reader, ref obj);

            Paris.Game.Actor.AvalonShip target = (Paris.Game.Actor.AvalonShip)obj;
            
        }

        /// <summary>
        /// Write the data to the file
        /// </summary>
        /// <param name="writer">File writer</param>
        /// <param name="obj">The object we are writing</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // The base fields come first. Any fields added here must follow in the same order that
            // Read consumes them.
            base.Write(writer, obj, writeType);

            Paris.Game.Actor.AvalonShip source = (Paris.Game.Actor.AvalonShip)obj;
            
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Registers this handler's own type as a dependency, alongside whatever the base
            // reported.
            dependencies.Add(typeof(AvalonShipReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
