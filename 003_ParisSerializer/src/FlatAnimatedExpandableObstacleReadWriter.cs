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
    /// Reader/writer for FlatAnimatedExpandableObstacle. It adds no fields, and IndestructibleBlock
    /// and Spikes derive from it.
    /// </summary>
    public class FlatAnimatedExpandableObstacleReadWriter : FlatExpandableObstacleReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.Obstacle.FlatAnimatedExpandableObstacle");
        }

        /// <summary>
        /// Format stamp for this handler.
        /// </summary>
        public override int VERSION { get { return 2125540739; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Only create the object when null is passed. Subclasses pass their own instance, so
            // this branch is skipped for them.
            if (obj == null)
                obj = new FlatAnimatedExpandableObstacle();
            
            // All stored data comes from FlatExpandableObstacleReadWriter. Nothing is read after
            // it.
            base.Read(reader, ref obj);

            Paris.Game.Actor.Obstacle.FlatAnimatedExpandableObstacle target = (Paris.Game.Actor.Obstacle.FlatAnimatedExpandableObstacle)obj;
        }

        /// <summary>
        /// Write the data to the file
        /// </summary>
        /// <param name="writer">File writer</param>
        /// <param name="obj">The object we are writing</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Only base fields are written. Subclasses append after this.
            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Obstacle.FlatAnimatedExpandableObstacle source = (Paris.Game.Actor.Obstacle.FlatAnimatedExpandableObstacle)obj;
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Adds this handler's type to the base dependency list. Subclasses then add their own
            // types on top.
            dependencies.Add(typeof(FlatAnimatedExpandableObstacleReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
