using System;
using System.Collections.Generic;

using System.IO;
using Paris;
using Paris.Engine;
using Paris.Game.Actor.Objects;
using Paris.Game.System;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Audio;
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Graphics;

namespace ParisSerializer
{
	/// <summary>
	/// This class will be dynamically used to serialize instances of Ring.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class RingReadWriter : Actor2dReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// This string must match the full name of Ring, or a reader-writer for it will not be
			// linked.
			return "Paris.Game.Actor.Objects.Ring";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				return -1885171390;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// A new Ring is made only when no object is given; all of its data is read by the base
			// reader.
			if (obj == null) 
				obj = new Ring();
                	base.Read(reader, ref obj);
			Ring bObj = (Ring)obj;
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            // Ring adds no fields of its own, so its stream is exactly the base stream.
            base.Write(writer, obj, writeType);
			Ring iObj = (Ring)obj;
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(RingReadWriter).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End RingReadWriter Class
} //End ParisSerializer Namespace
