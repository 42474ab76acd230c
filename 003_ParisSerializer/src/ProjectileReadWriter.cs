/*
 * Serializes Projectile objects, adding sixteen settings after the Actor2dReadWriter base data
 * when the serializing scope is CONSTRUCT or RUNTIME. Read and Write walk the fields in the same
 * alphabetical order with matching types: twelve bools, one path string, two sound IDs handed to
 * BinaryContentManager.Singleton, and a closing float TimeLimit. WeaponProjectileReadWriter
 * derives from this class and calls into it, so changing the field list here also shifts the
 * layout of its streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class ProjectileReadWriter : Actor2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectile";
        }

        public override int VERSION
        {
            get { return -1385255878; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new Projectile();
            }

            // Base fields come first in the stream, so this call must precede the projectile
            // fields below.
            base.Read(reader, ref obj);

            Projectile projectile = (Projectile)obj;

            

            // Outside CONSTRUCT and RUNTIME none of the sixteen fields are read, matching Write.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                projectile.BlinkOnDeath = reader.ReadBoolean();

                

                projectile.CanBounceOnDownStab = reader.ReadBoolean();

                

                projectile.CanCollideWithTiles = reader.ReadBoolean();

                

                projectile.CanFlip = reader.ReadBoolean();

                

                projectile.CanGoUpThroughFallThrough = reader.ReadBoolean();

                

                projectile.CanHitWallOnX = reader.ReadBoolean();

                

                projectile.CanHitWallOnY = reader.ReadBoolean();

                

                // Comes back as an empty string, not null, when the projectile had no path at
                // write time.
                projectile.DeathParticleFXPath = reader.ReadString();

                

                projectile.Deflectable = reader.ReadBoolean();

                

                projectile.DieOnHitTarget = reader.ReadBoolean();

                

                // Sounds are read through the content manager and cast to SoundID; HitTargetSound
                // must come before HitWallSound, as in Write.
                projectile.HitTargetSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                

                projectile.HitWallSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                

                projectile.IgnoreFallthrough = reader.ReadBoolean();

                

                projectile.NullifyDamageOnDeath = reader.ReadBoolean();

                

                projectile.ShouldDestroyOnDeflect = reader.ReadBoolean();

                

                // TimeLimit is the last field and the only float, read as four bytes to match the
                // Single written.
                projectile.TimeLimit = reader.ReadSingle();

            }

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Projectile projectile = (Projectile)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                writer.Write(projectile.BlinkOnDeath);

                

                writer.Write(projectile.CanBounceOnDownStab);

                

                writer.Write(projectile.CanCollideWithTiles);

                

                writer.Write(projectile.CanFlip);

                

                writer.Write(projectile.CanGoUpThroughFallThrough);

                

                writer.Write(projectile.CanHitWallOnX);

                

                writer.Write(projectile.CanHitWallOnY);

                

                // Null is replaced with an empty string because BinaryWriter.Write(string) rejects
                // null.
                writer.Write(projectile.DeathParticleFXPath == null ? "" : projectile.DeathParticleFXPath);

                

                writer.Write(projectile.Deflectable);

                

                writer.Write(projectile.DieOnHitTarget);

                

                BinaryContentManager.Singleton.Save(writer, projectile.HitTargetSound, null);

                

                BinaryContentManager.Singleton.Save(writer, projectile.HitWallSound, null);

                

                writer.Write(projectile.IgnoreFallthrough);

                

                writer.Write(projectile.NullifyDamageOnDeath);

                

                writer.Write(projectile.ShouldDestroyOnDeflect);

                

                // The Single cast fixes the written width at four bytes for ReadSingle.
                writer.Write((Single)projectile.TimeLimit);

            }

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Derived readers such as WeaponProjectileReadWriter add their own name after this
            // one.
            dependencies.Add(typeof(ProjectileReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
