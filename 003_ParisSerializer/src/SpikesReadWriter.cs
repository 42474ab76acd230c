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
using Paris.Game.Actor.Obstacle;


namespace ParisSerializer
{
    /// <summary>
    /// Reader/writer for Spikes. It adds no fields, so its layout equals
    /// FlatAnimatedExpandableObstacleReadWriter's.
    /// </summary>
    public class SpikesReadWriter : FlatAnimatedExpandableObstacleReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.Obstacle.Spikes");
        }

        /// <summary>
        /// Format stamp for this handler.
        /// </summary>
        public override int VERSION { get { return -1509423019; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Create Spikes here before base.Read, so the parent handlers fill this instance
            // rather than creating their own.
            if (obj == null)
                obj = new Spikes();
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Obstacle.Spikes target = (Paris.Game.Actor.Obstacle.Spikes)obj;
        }

        /// <summary>
        /// Write the data to the file
        /// </summary>
        /// <param name="writer">File writer</param>
        /// <param name="obj">The object we are writing</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Only inherited fields are written.
            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Obstacle.Spikes source = (Paris.Game.Actor.Obstacle.Spikes)obj;
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Adds this handler's type after those of all parent handlers.
            dependencies.Add(typeof(SpikesReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
