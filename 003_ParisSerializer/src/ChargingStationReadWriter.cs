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
	/// This class will be dynamically used to serialize instances of ChargingStation.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class ChargingStationReadWriter : Actor2dReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// This string must match the full name of ChargingStation, or a reader-writer for it
			// will not be linked.
			return "Paris.Game.Actor.Objects.ChargingStation";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				return -1442784910;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// A new ChargingStation is made only when no object is given.
			if (obj == null) 
				obj = new ChargingStation();
                	base.Read(reader, ref obj);
			ChargingStation bObj = (ChargingStation)obj;

			// Both fields count as assets, so they are present only when the scope includes
			// assets; the sound comes first and then HealAmount as an int.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{
				bObj.DrainingLoopSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
				bObj.HealAmount = reader.ReadInt32();
			}
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            base.Write(writer, obj, writeType);
			ChargingStation iObj = (ChargingStation)obj;

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{

					BinaryContentManager.Singleton.Save(writer, iObj.DrainingLoopSound);
				// This is written as an int and read back with ReadInt32.
				writer.Write(iObj.HealAmount);
			}
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(ChargingStationReadWriter).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End ChargingStationReadWriter Class
} //End ParisSerializer Namespace
