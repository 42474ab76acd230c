/*
 * Converts a DragonSilhouette object to and from binary on top of the animated-object
 * reader-writer. The base fields go first, then the fields for each scope. A parallax vector is
 * present for Design or Client scope, and a landing sound for Design or SimulationServer scope.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Game;
using Paris.Engine.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParisSerializer
{
    /// <summary>
    /// Adds two scope-gated fields after the animated-object fields handled by the base class.
    /// </summary>
    public class DragonSilhouetteReadWriter : AnimatedGameObjectReadWriter
    {
        public override string LinkedClass()
        {
			return "Paris.Game.Actor.DragonSilhouette";
        }

        public override int VERSION
        {
			get { return 1044195753; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Game.Actor.DragonSilhouette();
            base.Read(reader, ref obj);
			Paris.Game.Actor.DragonSilhouette cObj = (Paris.Game.Actor.DragonSilhouette)obj;

			// ParallaxFactor is stored as two floats, X then Y, only for Design or Client scope.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Design || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client)
			{
				float parallaxFactor_X = reader.ReadSingle();
				float parallaxFactor_Y = reader.ReadSingle();
				cObj.ParallaxFactor = new Vector2(parallaxFactor_X, parallaxFactor_Y);
			}

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Design || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.SimulationServer)
			{
				// Under Design scope this sound follows the parallax floats; the Write order must
				// match.
				cObj.DragonLandSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
			}
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            // Base fields are written first, so Read's base call must run before its own reads.
            base.Write(writer, obj, writeType);
			Paris.Game.Actor.DragonSilhouette cObj = (Paris.Game.Actor.DragonSilhouette)obj;

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Design || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client)
			{
				writer.Write(cObj.ParallaxFactor.X);
				writer.Write(cObj.ParallaxFactor.Y);
			}

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Design || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.SimulationServer)
			{
				BinaryContentManager.Singleton.Save(writer, cObj.DragonLandSound);
			}
        }

        /// <summary>
        /// Appends this reader-writer's assembly-qualified name to the base class's list.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
			List<string> rtn = base.GetDependencies(obj);
            rtn.Add(typeof(DragonSilhouetteReadWriter).AssemblyQualifiedName);
            return rtn;
        }
    }
}
