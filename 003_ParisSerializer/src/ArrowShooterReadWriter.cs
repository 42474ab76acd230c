/*
 * Converts an ArrowShooter to and from a binary stream, building on the orientable-obstacle
 * reader/writer. Read and Write both let the base class handle inherited fields first. They then
 * handle this type's own fields in two blocks, chosen by the shared static
 * ParisObject.SerializingScope: editor-scoped timing and visibility values, then normal-scoped
 * projectile values. The stream carries no field names or tags, so Read must take exactly the
 * fields Write produced, in the same order and under the same scope. GetDependencies adds this
 * reader/writer to the list its base classes build.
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
    public class ArrowShooterReadWriter : OrientableObstacleReadWriter
    {
        /// <summary>
        /// Names the handled game class as a full namespace-qualified string, not a type reference.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Obstacle.ArrowShooter";
        }
        public override int VERSION
        {
            get { return -1231151520; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj is replaced with a new ArrowShooter, so base.Read fills the same instance
            // that is cast below. A non-null obj of any other type makes that cast throw
            // InvalidCastException.
            if (obj == null) obj = new global::Paris.Game.Actor.Obstacle.ArrowShooter();
            base.Read(reader, ref obj);

            global::Paris.Game.Actor.Obstacle.ArrowShooter @arrowshooter = (global::Paris.Game.Actor.Obstacle.ArrowShooter)obj;
			// With scope Both, both blocks are read. Editor reads only this block and Normal reads
			// only the next, matching the checks in Write.
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                @arrowshooter.FireDelay = reader.ReadSingle();
                @arrowshooter.InitialDelay = reader.ReadSingle();
                @arrowshooter.UseOnlyPositionForVisibility = reader.ReadBoolean();
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                @arrowshooter.ProjectilePath = reader.ReadString();
                // The offset is stored as two 4-byte floats, X then Y. For example, (12, -4) comes
                // back from the 8 bytes Write put there and is rebuilt into a Vector2.
                float _ProjectileSpawnOffsetX = reader.ReadSingle();
			    float _ProjectileSpawnOffsetY = reader.ReadSingle();
			    @arrowshooter.ProjectileSpawnOffset = new Microsoft.Xna.Framework.Vector2(_ProjectileSpawnOffsetX, _ProjectileSpawnOffsetY);
                @arrowshooter.ProjectileSpeed = reader.ReadSingle();
                // The sound ID is decoded by the shared content manager, which must consume
                // exactly the bytes its Save wrote.
                @arrowshooter.ShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);                
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // The base class writes first, so inherited fields come before this type's fields, the
            // order Read expects.
            base.Write(writer, obj, writeType);

            global::Paris.Game.Actor.Obstacle.ArrowShooter @arrowshooter = (global::Paris.Game.Actor.Obstacle.ArrowShooter)obj;
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                writer.Write(@arrowshooter.FireDelay);
                writer.Write(@arrowshooter.InitialDelay);
                writer.Write(@arrowshooter.UseOnlyPositionForVisibility);
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                // A null path is written as an empty string, so after a round trip the property
                // holds "" rather than null.
                writer.Write(@arrowshooter.ProjectilePath == null ? "" : @arrowshooter.ProjectilePath);
                writer.Write(@arrowshooter.ProjectileSpawnOffset.X);
			    writer.Write(@arrowshooter.ProjectileSpawnOffset.Y);
                writer.Write(@arrowshooter.ProjectileSpeed);
                BinaryContentManager.Singleton.Save(writer, @arrowshooter.ShootSound);                
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Appends this reader/writer's assembly-qualified name to the names gathered by the
            // base classes.
            dependencies.Add(typeof(ArrowShooterReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

	}
}
