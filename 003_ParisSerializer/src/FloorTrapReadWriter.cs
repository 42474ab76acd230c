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
	/// This class will be dynamically used to serialize instances of FloorTrap.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class FloorTrapReadWriter : ObstacleReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// This string must match the full name of FloorTrap, or a reader-writer for it will
			// not be linked.
			return "Paris.Game.Actor.Obstacle.FloorTrap";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				return 1086069885;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// A new FloorTrap is made only when the caller passes no object; otherwise the object
			// that was given is filled in place.
			if (obj == null) 
				obj = new FloorTrap();
                	base.Read(reader, ref obj);
			FloorTrap bObj = (FloorTrap)obj;

			// All FloorTrap fields count as assets, so a stats-only stream holds nothing for this
			// class beyond its base fields.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{
				// The sound is read through the content manager rather than as a plain int, so its
				// format is whatever Save writes at the same point in Write.
				bObj.CloseSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
				bObj.ClosingDelay = reader.ReadSingle();
				// The collision box is stored as four ints in the order X, Y, Width, Height; Write
				// must keep the same order.
				int iX=reader.ReadInt32();
				int iY=reader.ReadInt32();
				int iW=reader.ReadInt32();
				int iH=reader.ReadInt32();
				bObj.CollisionBox = new Rectangle(iX, iY, iW, iH);
				bObj.OpeningDelay = reader.ReadSingle();
				bObj.OpenSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
			}
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            base.Write(writer, obj, writeType);
			FloorTrap iObj = (FloorTrap)obj;

			// The order here must match Read field for field: close sound, closing delay, the four
			// box values, opening delay, open sound.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{

					BinaryContentManager.Singleton.Save(writer, iObj.CloseSound);
				writer.Write(iObj.ClosingDelay);
				writer.Write(iObj.CollisionBox.X);
				writer.Write(iObj.CollisionBox.Y);
				writer.Write(iObj.CollisionBox.Width);
				writer.Write(iObj.CollisionBox.Height);
				writer.Write(iObj.OpeningDelay);
				BinaryContentManager.Singleton.Save(writer, iObj.OpenSound);
			}
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(FloorTrapReadWriter).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End FloorTrapReadWriter Class
} //End ParisSerializer Namespace
