/*
 * Reads and writes a CrumblingBlock in binary form, extending the obstacle reader/writer. The base
 * class handles inherited fields. Then comes an editor-scoped detection length, followed by a
 * normal-scoped block: collision box, crumbling duration, fall sound and respawn delay. The shared
 * ParisObject.SerializingScope decides which of the two blocks is present. Read and Write must
 * keep identical order and scope, since a mismatch misaligns every value after it.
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
    public class CrumblingBlockReadWriter : ObstacleReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Obstacle.CrumblingBlock";
        }
        public override int VERSION
        {
            get { return 1219209335; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A new block is created when obj is null, so base.Read and this method fill one
            // object.
            if (obj == null) obj = new global::Paris.Game.Actor.Obstacle.CrumblingBlock();
            base.Read(reader, ref obj);

            global::Paris.Game.Actor.Obstacle.CrumblingBlock @crumblingblock = (global::Paris.Game.Actor.Obstacle.CrumblingBlock)obj;
			// Both reads this block and the next; Editor or Normal reads only its own block.
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                // This block holds one 4-byte float.
                @crumblingblock.DetectionLength = reader.ReadSingle();
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                // Four ints in X, Y, Width, Height order make the collision rectangle. A 16x8 box
                // at (4, 2) is stored as 4, 2, 16, 8.
                int _CollisionBoxX = reader.ReadInt32();
			    int _CollisionBoxY = reader.ReadInt32();
			    int _CollisionBoxWidth = reader.ReadInt32();
			    int _CollisionBoxHeight = reader.ReadInt32();
			    @crumblingblock.CollisionBox = new Microsoft.Xna.Framework.Rectangle(_CollisionBoxX, _CollisionBoxY, _CollisionBoxWidth, _CollisionBoxHeight);
                // The duration and the respawn delay are floats, separated in the stream by the
                // sound ID.
                @crumblingblock.CrumblingDuration = reader.ReadSingle();
                @crumblingblock.FallSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                @crumblingblock.RespawnDelay = reader.ReadSingle();                
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // The base class writes inherited fields first to match the order in Read.
            base.Write(writer, obj, writeType);

            global::Paris.Game.Actor.Obstacle.CrumblingBlock @crumblingblock = (global::Paris.Game.Actor.Obstacle.CrumblingBlock)obj;
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                writer.Write(@crumblingblock.DetectionLength);
            }
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                // The rectangle is split into its four int fields in the order Read reassembles
                // them.
                writer.Write(@crumblingblock.CollisionBox.X);
			    writer.Write(@crumblingblock.CollisionBox.Y);
			    writer.Write(@crumblingblock.CollisionBox.Width);
			    writer.Write(@crumblingblock.CollisionBox.Height);
                writer.Write(@crumblingblock.CrumblingDuration);
                // The fall sound goes through the content manager, which Read uses to decode it.
                BinaryContentManager.Singleton.Save(writer, @crumblingblock.FallSound);
                writer.Write(@crumblingblock.RespawnDelay);                
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Appends this reader/writer's assembly-qualified name to the base list.
            dependencies.Add(typeof(CrumblingBlockReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

	}
}
