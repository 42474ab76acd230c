using System;
using System.Collections.Generic;

using System.IO;
using Paris;
using Paris.Engine;
using Paris.Game.Actor.Obstacle;
using Paris.Game.System;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Audio;
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Graphics;

namespace ParisSerializer
{
	/// <summary>
	/// This class will be dynamically used to serialize instances of ExpandableObstacle.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class ExpandableObstacleReadWriter : OrientableObstacleReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// The name must match the full name of the class this reader-writer handles, so
			// renaming or moving that class means changing this string too.
			return "Paris.Game.Actor.Obstacle.ExpandableObstacle";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				// ExpandableObstacle and FlatExpandableObstacle return the same number, so this
				// value alone cannot tell their data apart.
				return 1345148678;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// A caller can pass an existing object to be filled in place; a new ExpandableObstacle
			// is made only when none is given, and the base reader then fills that same object.
			if (obj == null) 
				obj = new ExpandableObstacle();
                	// The base fields come first in the stream, so the base read must run before
                	// Size is read, in the same order that Write uses.
                	base.Read(reader, ref obj);
			ExpandableObstacle bObj = (ExpandableObstacle)obj;

			// Size is a stat, so it is read only when the current scope includes stats; an
			// assets-only stream has no Size in it.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				bObj.Size = reader.ReadInt32();
			}
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            // The base fields are written first, so Read must call the base reader first to stay
            // lined up with the stream.
            base.Write(writer, obj, writeType);
			ExpandableObstacle iObj = (ExpandableObstacle)obj;

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				// This is written as a 4-byte int and is read back with ReadInt32, so the types
				// must stay matched.
				writer.Write(iObj.Size);
			}
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // The type names of this reader-writer are added after the names from the base
            // classes, so the list builds up along the chain of inheritance.
            dependencies.Add(typeof(ExpandableObstacleReadWriter).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End ExpandableObstacleReadWriter Class
} //End ParisSerializer Namespace
