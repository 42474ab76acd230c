/*
 * Binary serialization for a BoulderSpawner, built on the obstacle reader/writer. After the base
 * class handles inherited fields, an editor-scoped block holds pool size, delays and spawn
 * direction. A normal-scoped block holds the collision box, two idle animations, a pre-flip flag,
 * projectile path, fall delay, spawn offset and spawn sound. The shared
 * ParisObject.SerializingScope decides which blocks are present. The reads in Read mirror the
 * writes in Write one for one. Adding, removing or reordering a field on one side only would shift
 * every later value and misread the rest of the stream.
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
    public class BoulderSpawnerReadWriter : ObstacleReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Obstacle.BoulderSpawner";
        }
        public override int VERSION
        {
            get { return -1997832725; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Supplies a new spawner when obj is null, so base.Read populates the object that is
            // cast below.
            if (obj == null) obj = new global::Paris.Game.Actor.Obstacle.BoulderSpawner();
            base.Read(reader, ref obj);

            global::Paris.Game.Actor.Obstacle.BoulderSpawner @boulderspawner = (global::Paris.Game.Actor.Obstacle.BoulderSpawner)obj;
			// Scope Both reads this block and the next. Editor and Normal each read only their own
			// block.
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                // The pool size is an int32 and the two delays are floats, read in the exact order
                // Write used.
                @boulderspawner.BoulderPoolSize = reader.ReadInt32();
                @boulderspawner.FireDelay = reader.ReadSingle();
                @boulderspawner.InitialDelay = reader.ReadSingle();
                // The spawn direction reuses the Boulder.Direction enum and is stored as its int
                // value.
                @boulderspawner.SpawnDirection = (global::Paris.Game.Actor.Obstacle.Boulder.Direction) reader.ReadInt32();
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                // Four ints rebuild the collision rectangle as X, Y, Width, Height.
                int _CollisionBoxX = reader.ReadInt32();
			    int _CollisionBoxY = reader.ReadInt32();
			    int _CollisionBoxWidth = reader.ReadInt32();
			    int _CollisionBoxHeight = reader.ReadInt32();
			    @boulderspawner.CollisionBox = new Microsoft.Xna.Framework.Rectangle(_CollisionBoxX, _CollisionBoxY, _CollisionBoxWidth, _CollisionBoxHeight);
                // The left idle animation comes before the right one, the same order Save used in
                // Write.
                @boulderspawner.IdleLeftAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                @boulderspawner.IdleRightAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                // A single-byte boolean sits between the animation IDs and the path string.
                @boulderspawner.IsLeftAnimationIsPreflipped = reader.ReadBoolean();
                @boulderspawner.ProjectilePath = reader.ReadString();
                @boulderspawner.SpawnFallDelay = reader.ReadSingle();
                // X is read before Y, then the pair is combined into the spawn offset.
                float _SpawnOffsetX = reader.ReadSingle();
			    float _SpawnOffsetY = reader.ReadSingle();
			    @boulderspawner.SpawnOffset = new Microsoft.Xna.Framework.Vector2(_SpawnOffsetX, _SpawnOffsetY);
                @boulderspawner.SpawnSound = (SoundID)BinaryContentManager.Singleton.Read(reader);                
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // The base class writes inherited fields first, keeping the stream aligned with Read.
            base.Write(writer, obj, writeType);

            global::Paris.Game.Actor.Obstacle.BoulderSpawner @boulderspawner = (global::Paris.Game.Actor.Obstacle.BoulderSpawner)obj;
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                writer.Write(@boulderspawner.BoulderPoolSize);
                writer.Write(@boulderspawner.FireDelay);
                writer.Write(@boulderspawner.InitialDelay);
                // The enum is cast to int for a 4-byte value that ReadInt32 can restore.
                writer.Write((int) @boulderspawner.SpawnDirection);
            }
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                writer.Write(@boulderspawner.CollisionBox.X);
			    writer.Write(@boulderspawner.CollisionBox.Y);
			    writer.Write(@boulderspawner.CollisionBox.Width);
			    writer.Write(@boulderspawner.CollisionBox.Height);
                BinaryContentManager.Singleton.Save(writer, @boulderspawner.IdleLeftAnimation);
                BinaryContentManager.Singleton.Save(writer, @boulderspawner.IdleRightAnimation);
                writer.Write(@boulderspawner.IsLeftAnimationIsPreflipped);
                // A null projectile path is stored as "", so it loads back as an empty string
                // rather than null.
                writer.Write(@boulderspawner.ProjectilePath == null ? "" : @boulderspawner.ProjectilePath);
                writer.Write(@boulderspawner.SpawnFallDelay);
                writer.Write(@boulderspawner.SpawnOffset.X);
			    writer.Write(@boulderspawner.SpawnOffset.Y);
                BinaryContentManager.Singleton.Save(writer, @boulderspawner.SpawnSound);                
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(BoulderSpawnerReadWriter).AssemblyQualifiedName);
            // Boulder.Direction is listed because its integer values are written into the stream.
            dependencies.Add(typeof(global::Paris.Game.Actor.Obstacle.Boulder.Direction).AssemblyQualifiedName);
            return dependencies;
        }

	}
}
