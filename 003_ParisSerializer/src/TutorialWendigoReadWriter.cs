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
    /// Reader/writer for TutorialWendigo. It adds no fields, so its stream layout equals
    /// Actor2dReadWriter's.
    /// </summary>
    public class TutorialWendigoReadWriter : Actor2dReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.Objects.TutorialWendigo");
        }

        /// <summary>
        /// Format stamp for this handler. Bump it if fields are ever added here.
        /// </summary>
        public override int VERSION { get { return -1799442400; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj means creating a new TutorialWendigo. Otherwise the given object is
            // filled in place.
            if (obj == null)
                obj = new TutorialWendigo();
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Objects.TutorialWendigo target = (Paris.Game.Actor.Objects.TutorialWendigo)obj;
        }

        /// <summary>
        /// Write the data to the file
        /// </summary>
        /// <param name="writer">File writer</param>
        /// <param name="obj">The object we are writing</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Only base fields are written. Any new fields must go after this call and be read
            // after base.Read.
            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Objects.TutorialWendigo source = (Paris.Game.Actor.Objects.TutorialWendigo)obj;
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Adds this handler's type to the dependencies gathered by the base.
            dependencies.Add(typeof(TutorialWendigoReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
