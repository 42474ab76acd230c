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
	/// This class will be dynamically used to serialize instances of Obstacle.
    /// This class was intended to be optionally edited to override the default serializations.
	/// </summary>
	public class ObstacleReadWriter : AnimatedGameObjectReadWriter
	{

        /// <summary> This function returns the qualifed class name for serialization.
		/// </summary>
		public override string LinkedClass()
		{
			// This string must match the full name of Obstacle, or a reader-writer for it will not
			// be linked.
			return "Paris.Game.Actor.Obstacle.Obstacle";
		} //End LinkedClass() function

		/// <summary> This function returns the version number to be used for error checking.
		/// </summary>
        public override int VERSION
		{
			get
			{
				return -323927011;
			}
		} //End VERSION function
	  
		/// <summary> This function does the actual reading.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// A new Obstacle is made only when no object is given; subclasses make their own type
			// before they call this.
			if (obj == null) 
				obj = new Obstacle();
                	base.Read(reader, ref obj);
			Obstacle bObj = (Obstacle)obj;

			// All Obstacle fields count as assets, so in a stats-only stream nothing here is read.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{
				bObj.Animation = (AnimationID)BinaryContentManager.Singleton.Read(reader); 
				bObj.CanAttackBoxDamageEnemies = reader.ReadBoolean();
				bObj.Damage = reader.ReadInt32();
				// The damage type is stored as the int value of the WeaponType enum.
				bObj.DamageType = (WeaponType)reader.ReadInt32();
			}
		}

        /// <summary> This function does the actual writing.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, Boolean writeType)
		{
            base.Write(writer, obj, writeType);
			Obstacle iObj = (Obstacle)obj;

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.StatsAndAssets || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AssetsOnly)
			{

					BinaryContentManager.Singleton.Save(writer, iObj.Animation);
				writer.Write(iObj.CanAttackBoxDamageEnemies);
				writer.Write(iObj.Damage);
				// The cast to int is needed so Read can take it back with ReadInt32.
				writer.Write((int)iObj.DamageType);
			}
		}

        /// <summary> This function gets the assembly qualified names of all the possibly
        /// used enumerations.
		/// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(ObstacleReadWriter).AssemblyQualifiedName);
            // WeaponType is listed because its values are stored in the stream as ints.
            dependencies.Add(typeof(WeaponType).AssemblyQualifiedName);

            return dependencies;
        } //End GetDependencies() function 

	} //End ObstacleReadWriter Class
} //End ParisSerializer Namespace
