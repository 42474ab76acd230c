/*
 * Reads and writes a Boulder in binary form, extending the obstacle reader/writer. The base class
 * handles inherited fields. After that, an editor-scoped block holds the starting direction, and a
 * normal-scoped block holds the collision box, death animation, wall-hit sound and speed. The
 * shared ParisObject.SerializingScope chooses which blocks appear. Read and Write must list the
 * fields in identical order. GetDependencies reports both this reader/writer and the Direction
 * enum whose integer values appear in the stream.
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
    public class BoulderReadWriter : ObstacleReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Obstacle.Boulder";
        }
        public override int VERSION
        {
            get { return -947640177; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A new Boulder is made when obj is null, so base.Read and the cast below work on the
            // same instance.
            if (obj == null) obj = new global::Paris.Game.Actor.Obstacle.Boulder();
            base.Read(reader, ref obj);

            global::Paris.Game.Actor.Obstacle.Boulder @boulder = (global::Paris.Game.Actor.Obstacle.Boulder)obj;
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                // The direction is stored as its underlying int. Any int is accepted by the cast,
                // even one with no matching named value.
                @boulder.InitialDirection = (global::Paris.Game.Actor.Obstacle.Boulder.Direction) reader.ReadInt32();
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                // The rectangle takes four 4-byte ints in X, Y, Width, Height order. For example,
                // a 32x48 box at (0, 0) uses 16 bytes: 0, 0, 32, 48.
                int _CollisionBoxX = reader.ReadInt32();
			    int _CollisionBoxY = reader.ReadInt32();
			    int _CollisionBoxWidth = reader.ReadInt32();
			    int _CollisionBoxHeight = reader.ReadInt32();
			    @boulder.CollisionBox = new Microsoft.Xna.Framework.Rectangle(_CollisionBoxX, _CollisionBoxY, _CollisionBoxWidth, _CollisionBoxHeight);
                // The animation ID comes before the sound ID here, as in Write, and each is
                // decoded by the content manager.
                @boulder.DeathAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                @boulder.HitWallSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                @boulder.Speed = reader.ReadSingle();                
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Inherited fields are written before this type's, matching the order in Read.
            base.Write(writer, obj, writeType);

            global::Paris.Game.Actor.Obstacle.Boulder @boulder = (global::Paris.Game.Actor.Obstacle.Boulder)obj;
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                // The enum is cast to int so it takes 4 bytes, which ReadInt32 in Read expects.
                writer.Write((int) @boulder.InitialDirection);
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                writer.Write(@boulder.CollisionBox.X);
			    writer.Write(@boulder.CollisionBox.Y);
			    writer.Write(@boulder.CollisionBox.Width);
			    writer.Write(@boulder.CollisionBox.Height);
                BinaryContentManager.Singleton.Save(writer, @boulder.DeathAnimation);
                BinaryContentManager.Singleton.Save(writer, @boulder.HitWallSound);
                writer.Write(@boulder.Speed);                
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(BoulderReadWriter).AssemblyQualifiedName);
            // The Direction enum is listed too, since its integer form is part of the stored data.
            dependencies.Add(typeof(global::Paris.Game.Actor.Obstacle.Boulder.Direction).AssemblyQualifiedName);
            return dependencies;
        }

	}
}
