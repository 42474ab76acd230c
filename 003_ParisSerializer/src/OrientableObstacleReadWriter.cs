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
	/// This class will be dynamically used to serialize instances of OrientableObstacle.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class OrientableObstacleReadWriter : ObstacleReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// This string must match the full name of OrientableObstacle, or a reader-writer for
			// it will not be linked.
			return "Paris.Game.Actor.Obstacle.OrientableObstacle";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				return -154764564;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// Subclasses make their own type before they call this, so an OrientableObstacle is
			// made here only when this class itself is read.
			if (obj == null) 
				obj = new OrientableObstacle();
                	base.Read(reader, ref obj);
			OrientableObstacle bObj = (OrientableObstacle)obj;

			// Orientation is a stat but UseFlips is an asset, so they sit in separate blocks, with
			// the stats block first.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				// The direction is stored as an int, so the numbering of the enum values must stay
				// the same for saved data to load correctly.
				bObj.Orientation = (OrientableObstacle.Direction)reader.ReadInt32();
			}

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{
				bObj.UseFlips = reader.ReadBoolean();
			}
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            base.Write(writer, obj, writeType);
			OrientableObstacle iObj = (OrientableObstacle)obj;

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				writer.Write((int)iObj.Orientation);
			}

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{
				// This bool is written only when the scope includes assets, matching the asset
				// block in Read.
				writer.Write(iObj.UseFlips);
			}
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(OrientableObstacleReadWriter).AssemblyQualifiedName);
            // The Direction enum is listed because its values are stored as ints.
            dependencies.Add(typeof(OrientableObstacle.Direction).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End OrientableObstacleReadWriter Class
} //End ParisSerializer Namespace
