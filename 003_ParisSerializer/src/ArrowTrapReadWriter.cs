/*
 * Serializes an ArrowTrap to and from a binary stream on top of the orientable-obstacle
 * reader/writer. Each direction first defers to the base class for inherited fields. It then
 * handles an editor-scoped block (detection length and fire delay) and a normal-scoped block
 * (projectile path, spawn offset, speed and sound). The shared static ParisObject.SerializingScope
 * decides which blocks are present. Read and Write must agree on both field order and scope,
 * because the data has no markers to resync on.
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
using Paris.Game.Actor;
using Paris.Game.Actor.Obstacle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParisSerializer
{
    public class ArrowTrapReadWriter : OrientableObstacleReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Obstacle.ArrowTrap";
        }
        public override int VERSION
        {
            get { return -1556287042; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Creates the trap when the caller supplies none, so the base class and this method
            // fill one object.
            if (obj == null) obj = new global::Paris.Game.Actor.Obstacle.ArrowTrap();
            base.Read(reader, ref obj);

            global::Paris.Game.Actor.Obstacle.ArrowTrap @arrowtrap = (global::Paris.Game.Actor.Obstacle.ArrowTrap)obj;
			// Both reads the two blocks in turn; Editor or Normal reads only its own block. This
			// must match the scope that was active when the data was written.
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                // Each of these values is a 4-byte float, read in the same order Write stores
                // them.
                @arrowtrap.DetectionLength = reader.ReadSingle();
                @arrowtrap.FireDelay = reader.ReadSingle();
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                @arrowtrap.ProjectilePath = reader.ReadString();
                // The two floats are read before the Vector2 is built, since X precedes Y in the
                // stream.
                float _ProjectileSpawnOffsetX = reader.ReadSingle();
			    float _ProjectileSpawnOffsetY = reader.ReadSingle();
			    @arrowtrap.ProjectileSpawnOffset = new Microsoft.Xna.Framework.Vector2(_ProjectileSpawnOffsetX, _ProjectileSpawnOffsetY);
                @arrowtrap.ProjectileSpeed = reader.ReadSingle();
                // The content manager reads the stored sound reference, and its result is cast to
                // SoundID.
                @arrowtrap.ShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);                
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // The base class serializes inherited state first, keeping the layout aligned with
            // Read.
            base.Write(writer, obj, writeType);

            global::Paris.Game.Actor.Obstacle.ArrowTrap @arrowtrap = (global::Paris.Game.Actor.Obstacle.ArrowTrap)obj;
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                writer.Write(@arrowtrap.DetectionLength);
                writer.Write(@arrowtrap.FireDelay);
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                // Null becomes "", so a trap saved without a path loads back with an empty string.
                writer.Write(@arrowtrap.ProjectilePath == null ? "" : @arrowtrap.ProjectilePath);
                writer.Write(@arrowtrap.ProjectileSpawnOffset.X);
			    writer.Write(@arrowtrap.ProjectileSpawnOffset.Y);
                writer.Write(@arrowtrap.ProjectileSpeed);
                BinaryContentManager.Singleton.Save(writer, @arrowtrap.ShootSound);                
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Adds this reader/writer to the dependency names collected by the base chain.
            dependencies.Add(typeof(ArrowTrapReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

	}
}
