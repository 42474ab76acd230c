/*
 * Reads and writes a CartPlatform's own properties after its platform base class has handled the
 * inherited ones. The data falls into two scope-gated blocks. The path points and StopOnEnd are
 * present when SerializingScope is All or Instance, and the fall, sound and respawn values when it
 * is All or Edit. Under All both blocks appear, Instance first. Write and Read must run under the
 * same scope so that each reads exactly what the other wrote.
 */
using System;
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class CartPlatformReadWriter : PlatformReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Platforms.CartPlatform";
        }

        public override int VERSION
        {
            get { return -707044129; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // When no target is given, a new CartPlatform is made before base.Read, so the
            // inherited and the own fields land on the same concrete object.
            if (obj == null)
                obj = new Paris.Game.Actor.Platforms.CartPlatform();

			base.Read(reader, ref obj);

            Paris.Game.Actor.Platforms.CartPlatform thisObj = (Paris.Game.Actor.Platforms.CartPlatform)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
                // Path is stored as a count followed by that many X,Y float pairs; a three-point
                // path takes 4 + 3 × 8 = 28 bytes, and a count of zero reads no pairs.
                int pathCount = reader.ReadInt32();
                for (int pathIndex = 0; pathIndex < pathCount; pathIndex++)
                {
                    Paris.Engine.Types.PropertyVector2 QpathValue = new Paris.Engine.Types.PropertyVector2();
					QpathValue.X = reader.ReadSingle();
					QpathValue.Y = reader.ReadSingle();
                    // Points are appended to Path as it stands, so any points it already holds
                    // stay ahead of the ones read here.
                    thisObj.Path.Add(QpathValue);
                }
				thisObj.StopOnEnd = reader.ReadBoolean();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				thisObj.FallAcceleration = reader.ReadSingle();
				thisObj.FallSpeed = reader.ReadSingle();
				thisObj.MoveSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
				thisObj.RespawnTime = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.Platforms.CartPlatform thisObj = (Paris.Game.Actor.Platforms.CartPlatform)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
                // The count goes first so that Read knows how many pairs follow.
                writer.Write(thisObj.Path.Count);
                for (int pathIndex = 0; pathIndex < thisObj.Path.Count; pathIndex++)
                {
                    writer.Write(thisObj.Path[pathIndex].X);
                    writer.Write(thisObj.Path[pathIndex].Y);
                }
				writer.Write(thisObj.StopOnEnd);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				writer.Write(thisObj.FallAcceleration);
				writer.Write(thisObj.FallSpeed);
				BinaryContentManager.Singleton.Save(writer, thisObj.MoveSound);
				writer.Write(thisObj.RespawnTime);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            // Appends this read-writer's assembly-qualified name to the base list.
            ret.Add(typeof(CartPlatformReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
