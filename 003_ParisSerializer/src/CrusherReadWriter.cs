/*
 * Serializes a Crusher to and from a binary stream on top of the obstacle reader/writer. Inherited
 * fields are handled by the base class first. Then an editor-scoped block holds four floats for
 * displacement distance and duration, initial delay and pause. A normal-scoped block holds three
 * sound IDs and a displacement curve, all delegated to the shared content manager. The shared
 * ParisObject.SerializingScope selects the blocks. Read must take the values in the same order
 * Write stores them.
 */
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Paris.Game.Actor;
using Paris.Game.Actor.Obstacle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParisSerializer
{
    public class CrusherReadWriter : ObstacleReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Obstacle.Crusher";
        }
        public override int VERSION
        {
            get { return -589856242; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Creates the Crusher when obj is null, so the base class and the cast below share one
            // instance.
            if (obj == null) obj = new global::Paris.Game.Actor.Obstacle.Crusher();
            base.Read(reader, ref obj);

            global::Paris.Game.Actor.Obstacle.Crusher @crusher = (global::Paris.Game.Actor.Obstacle.Crusher)obj;
			// Both reads this block and the next. Editor or Normal reads only its own block.
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                // These four floats take 16 bytes in total and are read in the order Write emits
                // them.
                @crusher.DisplacementDistance = reader.ReadSingle();
                @crusher.DisplacementDuration = reader.ReadSingle();
                @crusher.InitialDelay = reader.ReadSingle();
                @crusher.PauseDuration = reader.ReadSingle();
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                // The ascend and descend sounds come before the curve, and the impact sound comes
                // after it.
                @crusher.AscendSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                @crusher.DescendSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                // The curve is stored through the content manager like the sounds, and the result
                // is cast to ParisCurve.
                @crusher.DisplacementCurve = (ParisCurve)BinaryContentManager.Singleton.Read(reader); 
                @crusher.ImpactSound = (SoundID)BinaryContentManager.Singleton.Read(reader);                
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // The base class writes inherited fields before this type's, as Read expects.
            base.Write(writer, obj, writeType);

            global::Paris.Game.Actor.Obstacle.Crusher @crusher = (global::Paris.Game.Actor.Obstacle.Crusher)obj;
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                // Each float is written directly as 4 bytes, matching ReadSingle on load.
                writer.Write(@crusher.DisplacementDistance);
                writer.Write(@crusher.DisplacementDuration);
                writer.Write(@crusher.InitialDelay);
                writer.Write(@crusher.PauseDuration);
            }
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                // The content manager handles each sound and the curve, keeping the order Read
                // relies on.
                BinaryContentManager.Singleton.Save(writer, @crusher.AscendSound);
                BinaryContentManager.Singleton.Save(writer, @crusher.DescendSound);
                BinaryContentManager.Singleton.Save(writer, @crusher.DisplacementCurve);
                BinaryContentManager.Singleton.Save(writer, @crusher.ImpactSound);                
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Adds this reader/writer to the dependency names from the base chain.
            dependencies.Add(typeof(CrusherReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

	}
}
