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
    /// Reader/writer for DamageZone. It adds no fields, so its layout equals
    /// FlatExpandableObstacleReadWriter's.
    /// </summary>
    public class DamageZoneReadWriter : FlatExpandableObstacleReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.Obstacle.DamageZone");
        }

        /// <summary>
        /// Format stamp for this handler.
        /// </summary>
        public override int VERSION { get { return -1351644473; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Create a DamageZone here before base.Read, so the parent does not construct its own
            // type.
            if (obj == null)
                obj = new DamageZone();
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Obstacle.DamageZone target = (Paris.Game.Actor.Obstacle.DamageZone)obj;
        }

        /// <summary>
        /// Write the data to the file
        /// </summary>
        /// <param name="writer">File writer</param>
        /// <param name="obj">The object we are writing</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Only base fields are written. New fields go after this line and must be read after
            // base.Read.
            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Obstacle.DamageZone source = (Paris.Game.Actor.Obstacle.DamageZone)obj;
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Adds this handler's type to the inherited dependency list.
            dependencies.Add(typeof(DamageZoneReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
