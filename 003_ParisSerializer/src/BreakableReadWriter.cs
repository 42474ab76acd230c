using System;
using System.Collections.Generic;

using System.IO;
using Paris;
using Paris.Engine;
using Paris.Game.Actor.Breakables;
using Paris.Game.System;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Audio;
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Graphics;

namespace ParisSerializer
{
	/// <summary>
	/// This class will be dynamically used to serialize instances of Breakable.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class BreakableReadWriter : CharacterReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// This string must match the full name of Breakable, or a reader-writer for it will
			// not be linked.
			return "Paris.Game.Actor.Breakables.Breakable";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				return -430340502;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// A new Breakable is made only when no object is passed in; a given object is filled
			// in place.
			if (obj == null) 
				obj = new Breakable();
                	base.Read(reader, ref obj);
			Breakable bObj = (Breakable)obj;

			// The stats bool is read before any assets, the same order Write uses.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				bObj.ReplaceCollisionWithTiles = reader.ReadBoolean();
			}

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{
				bObj.DeathAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader); 
				// A null path is written as an empty string, so after loading this field is never
				// null; an empty string comes back empty, not null.
				bObj.DeathFXPath = reader.ReadString();
				// The offset is stored as two floats, X and then Y.
				float fDSX=reader.ReadSingle();
				float fDSY=reader.ReadSingle();
				bObj.DeathSpawnOffset = new Vector2(fDSX, fDSY);
				bObj.IdleAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader); 
				bObj.PreDeathDuration = reader.ReadSingle();
				bObj.PreDeathFXPath = reader.ReadString();
			}
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            base.Write(writer, obj, writeType);
			Breakable iObj = (Breakable)obj;

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsOnly)
			{
				writer.Write(iObj.ReplaceCollisionWithTiles);
			}

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{

					BinaryContentManager.Singleton.Save(writer, iObj.DeathAnimation);
				// BinaryWriter cannot write a null string, so a null path is written as an empty
				// string.
				writer.Write((iObj.DeathFXPath == null) ? "" : iObj.DeathFXPath);
				writer.Write(iObj.DeathSpawnOffset.X);
				writer.Write(iObj.DeathSpawnOffset.Y);

					BinaryContentManager.Singleton.Save(writer, iObj.IdleAnimation);
				writer.Write(iObj.PreDeathDuration);
				// The same null-to-empty rule is applied to the pre-death path.
				writer.Write((iObj.PreDeathFXPath == null) ? "" : iObj.PreDeathFXPath);
			}
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(BreakableReadWriter).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End BreakableReadWriter Class
} //End ParisSerializer Namespace
