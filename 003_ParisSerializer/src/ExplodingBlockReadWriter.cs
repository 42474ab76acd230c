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
	/// This class will be dynamically used to serialize instances of ExplodingBlock.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class ExplodingBlockReadWriter : ObstacleReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// This string must match the full name of ExplodingBlock, or a reader-writer for it
			// will not be linked.
			return "Paris.Game.Actor.Obstacle.ExplodingBlock";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				return 1809524009;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// A new ExplodingBlock is made only when no object is passed in; a given object is
			// filled in place.
			if (obj == null) 
				obj = new ExplodingBlock();
                	base.Read(reader, ref obj);
			ExplodingBlock bObj = (ExplodingBlock)obj;

			// The stats block is read before the assets block, the same order Write uses. With
			// StatsAndAssets both blocks are read, one after the other.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				// The enum is stored as its int value, so reordering or renumbering
				// DetectionDirection would change the meaning of saved data.
				bObj.DetectionDir = (ExplodingBlock.DetectionDirection)reader.ReadInt32();
			}

			// The six animation IDs are read in alphabetical order, Bottom to Warning, which
			// matches the writes below; inserting a new field means changing both sides at the
			// same spot.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{
				bObj.ActivateSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
				bObj.AnimationBottom = (AnimationID)BinaryContentManager.Singleton.Read(reader); 
				bObj.AnimationExplosion = (AnimationID)BinaryContentManager.Singleton.Read(reader); 
				bObj.AnimationLeft = (AnimationID)BinaryContentManager.Singleton.Read(reader); 
				bObj.AnimationRight = (AnimationID)BinaryContentManager.Singleton.Read(reader); 
				bObj.AnimationTop = (AnimationID)BinaryContentManager.Singleton.Read(reader); 
				bObj.AnimationWarning = (AnimationID)BinaryContentManager.Singleton.Read(reader); 
				// The box is four ints in the order X, Y, Width, Height.
				int iX=reader.ReadInt32();
				int iY=reader.ReadInt32();
				int iW=reader.ReadInt32();
				int iH=reader.ReadInt32();
				bObj.CollisionBox = new Rectangle(iX, iY, iW, iH);
				bObj.ExplodeSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
				// These three floats are read in the order radius, respawn delay, warning
				// duration, matching the last three writes.
				bObj.ExplosionRadius = reader.ReadSingle();
				bObj.RespawnDelay = reader.ReadSingle();
				bObj.WarningDuration = reader.ReadSingle();
			}
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            base.Write(writer, obj, writeType);
			ExplodingBlock iObj = (ExplodingBlock)obj;

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				// The cast to int gives a 4-byte value, which Read takes back with ReadInt32.
				writer.Write((int)iObj.DetectionDir);
			}

			// Each field must be written at the same point in the order that Read takes it, or
			// every later field is read wrong.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{

					BinaryContentManager.Singleton.Save(writer, iObj.ActivateSound);

					BinaryContentManager.Singleton.Save(writer, iObj.AnimationBottom);

					BinaryContentManager.Singleton.Save(writer, iObj.AnimationExplosion);

					BinaryContentManager.Singleton.Save(writer, iObj.AnimationLeft);

					BinaryContentManager.Singleton.Save(writer, iObj.AnimationRight);

					BinaryContentManager.Singleton.Save(writer, iObj.AnimationTop);

					BinaryContentManager.Singleton.Save(writer, iObj.AnimationWarning);
				writer.Write(iObj.CollisionBox.X);
				writer.Write(iObj.CollisionBox.Y);
				writer.Write(iObj.CollisionBox.Width);
				writer.Write(iObj.CollisionBox.Height);
				BinaryContentManager.Singleton.Save(writer, iObj.ExplodeSound);
				writer.Write(iObj.ExplosionRadius);
				writer.Write(iObj.RespawnDelay);
				writer.Write(iObj.WarningDuration);
			}
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(ExplodingBlockReadWriter).AssemblyQualifiedName);
            // The enum type is listed because its values are stored as ints in the stream.
            dependencies.Add(typeof(ExplodingBlock.DetectionDirection).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End ExplodingBlockReadWriter Class
} //End ParisSerializer Namespace
