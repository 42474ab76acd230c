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
	/// This class will be dynamically used to serialize instances of Laser.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class LaserReadWriter : ExpandableObstacleReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// This string must match the full name of Laser, or a reader-writer for it will not be
			// linked.
			return "Paris.Game.Actor.Obstacle.Laser";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				return 1469813542;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// A Laser is made here before the base readers run, so the null checks further up the
			// chain do not make a base type in its place.
			if (obj == null) 
				obj = new Laser();
                	// The fields of ExpandableObstacle, including Size, come before the Laser
                	// fields in the stream.
                	base.Read(reader, ref obj);
			Laser bObj = (Laser)obj;

			// The four durations and DynamicSize are read in alphabetical order, so the bool sits
			// between two floats; Write must use the same order.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				bObj.ActiveDuration = reader.ReadSingle();
				bObj.AnticDuration = reader.ReadSingle();
				bObj.DynamicSize = reader.ReadBoolean();
				bObj.InactiveDuration = reader.ReadSingle();
				bObj.InitialDelay = reader.ReadSingle();
			}

			// The activation sound is the only Laser asset, and it comes after all the stats.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{
				bObj.ActivationSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
			}
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            base.Write(writer, obj, writeType);
			Laser iObj = (Laser)obj;

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				writer.Write(iObj.ActiveDuration);
				writer.Write(iObj.AnticDuration);
				// This bool takes one byte in the stream, so moving it changes where every later
				// float begins.
				writer.Write(iObj.DynamicSize);
				writer.Write(iObj.InactiveDuration);
				writer.Write(iObj.InitialDelay);
			}

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{

					BinaryContentManager.Singleton.Save(writer, iObj.ActivationSound);
			}
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(LaserReadWriter).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End LaserReadWriter Class
} //End ParisSerializer Namespace
