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
	/// This class will be dynamically used to serialize instances of FlatExpandableObstacle.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class FlatExpandableObstacleReadWriter : OrientableObstacleReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// This string must match the full name of FlatExpandableObstacle, or a reader-writer
			// for it will not be linked.
			return "Paris.Game.Actor.Obstacle.FlatExpandableObstacle";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				// This is the same number that ExpandableObstacle returns.
				return 1345148678;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
            // There is no null check here, unlike the other readers, so the object is created by
            // whatever base Read is run; the cast below needs that object to be a
            // FlatExpandableObstacle.
            base.Read(reader, ref obj);
			FlatExpandableObstacle bObj = (FlatExpandableObstacle)obj;

			// Size is a stat, so it is present only when the scope includes stats.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				bObj.Size = reader.ReadInt32();
			}
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            base.Write(writer, obj, writeType);
			FlatExpandableObstacle iObj = (FlatExpandableObstacle)obj;

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				// This is a 4-byte int, matching the ReadInt32 in Read.
				writer.Write(iObj.Size);
			}
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(FlatExpandableObstacleReadWriter).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End FlatExpandableObstacleReadWriter Class
} //End ParisSerializer Namespace
