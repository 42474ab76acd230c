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
	/// This class will be dynamically used to serialize instances of Whip.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class WhipReadWriter : Actor2dReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// This string must match the full name of Whip, or a reader-writer for it will not be
			// linked.
			return "Paris.Game.Actor.Objects.Whip";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				return -339144020;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// A new Whip is made only when no object is given.
			if (obj == null) 
				obj = new Whip();
                	base.Read(reader, ref obj);
			Whip bObj = (Whip)obj;

			// The three sounds are read in the order attack, hit, latch, and only when the scope
			// includes assets.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{
				bObj.AttackSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
				bObj.HitSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
				bObj.LatchSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
			}
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            base.Write(writer, obj, writeType);
			Whip iObj = (Whip)obj;

			// This order must match Read exactly: attack, hit, latch.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{

					BinaryContentManager.Singleton.Save(writer, iObj.AttackSound);

					BinaryContentManager.Singleton.Save(writer, iObj.HitSound);

					BinaryContentManager.Singleton.Save(writer, iObj.LatchSound);
			}
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(WhipReadWriter).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End WhipReadWriter Class
} //End ParisSerializer Namespace
