/*
 * Binary handlers for particle system data: emitter instances, emitter patterns with their
 * particle instance lists, particle instances, particle patterns and the ParticleFX game object.
 * Each Read creates the object when obj is null, lets the base read the inherited fields, then
 * reads its own fields in the exact order its Write emits them, alphabetical by property name.
 * Vectors are split into X then Y floats and enums into an int. Nested values such as particle
 * instance lists, render priorities and animation IDs go through BinaryContentManager.Singleton.
 * ParticleFX writes its own fields only under some serializing scopes, so its reads and writes
 * must run under the same scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Data;

namespace ParisSerializer
{
    public class ParticleEmitterInstanceReadWriter : BinaryReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.ParticleEmitterInstance";
        }

        public override int VERSION
        {
            get { return -1691664535; }
        }

        /// <summary>
        /// After the base fields, this type's own layout is fixed-size: bool (1 byte), int (4),
        /// float (4), two floats for Offset (8), int (4) and bool (1), 22 bytes in all.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new ParticleEmitterInstance();
            }
            
            base.Read(reader, ref obj);
            ParticleEmitterInstance particleEmitterInstance = (ParticleEmitterInstance)obj;

            particleEmitterInstance.AttachToSystem = reader.ReadBoolean();

            particleEmitterInstance.ClusterID = reader.ReadInt32();

            particleEmitterInstance.EmitterInstanceDelay = reader.ReadSingle();

            // Offset is stored as X then Y, and Write must keep that order.
            float x_Offset = reader.ReadSingle();
            float y_Offset = reader.ReadSingle();
            particleEmitterInstance.Offset = new Microsoft.Xna.Framework.Vector2(x_Offset, y_Offset);

            particleEmitterInstance.PatternID = reader.ReadInt32();

            particleEmitterInstance.Stopped = reader.ReadBoolean();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            ParticleEmitterInstance particleEmitterInstance = (ParticleEmitterInstance)obj;

            // Written in the same order Read consumes them. Any field added here needs a matching
            // read at the same position.
            writer.Write(particleEmitterInstance.AttachToSystem);

            writer.Write(particleEmitterInstance.ClusterID);

            writer.Write(particleEmitterInstance.EmitterInstanceDelay);

            writer.Write(particleEmitterInstance.Offset.X);
            writer.Write(particleEmitterInstance.Offset.Y);

            writer.Write(particleEmitterInstance.PatternID);

            writer.Write(particleEmitterInstance.Stopped);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(ParticleEmitterInstanceReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }

    public class ParticleEmitterPatternReadWriter : BinaryReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.ParticleEmitterPattern";
        }

        public override int VERSION
        {
            get { return -1056825619; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new ParticleEmitterPattern();
            }
            
            base.Read(reader, ref obj);
            ParticleEmitterPattern particleEmitterPattern = (ParticleEmitterPattern)obj;

            // The order is delay, looping flag, name, instance list, then the stopped flag.
            // Stopped comes after the list, so every list item must be fully consumed before it
            // can be read.
            particleEmitterPattern.EmitterClassDelay = reader.ReadSingle();

            particleEmitterPattern.Looping = reader.ReadBoolean();

            particleEmitterPattern.Name = reader.ReadString();

            // The list is an int count followed by that many objects read by the content manager.
            // Each is appended to ParticleInstances without clearing it first. A stored object
            // that is not a ParticleInstance makes the cast throw InvalidCastException.
            int listCountparticleInstances = reader.ReadInt32();
            for (int i = 0; i < listCountparticleInstances; i++)
            {
                ParticleInstance listItemparticleInstances = (ParticleInstance)BinaryContentManager.Singleton.Read(reader);

                particleEmitterPattern.ParticleInstances.Add((ParticleInstance)listItemparticleInstances);
            }

            particleEmitterPattern.Stopped = reader.ReadBoolean();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            ParticleEmitterPattern particleEmitterPattern = (ParticleEmitterPattern)obj;

            writer.Write(particleEmitterPattern.EmitterClassDelay);

            writer.Write(particleEmitterPattern.Looping);

            // A null Name is written as "", so it reads back as an empty string.
            writer.Write(particleEmitterPattern.Name == null ? "" : particleEmitterPattern.Name);

            // The count goes before the items so Read knows how many content manager reads to
            // make. A count of zero writes no items.
            writer.Write(particleEmitterPattern.ParticleInstances.Count);

            for (int i = 0; i < particleEmitterPattern.ParticleInstances.Count; i++)
            {
                // Items are saved through the content manager, so their bytes depend on how it
                // encodes a ParticleInstance, not on code in this class.
                BinaryContentManager.Singleton.Save(writer, particleEmitterPattern.ParticleInstances[i]);
            }

            writer.Write(particleEmitterPattern.Stopped);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(ParticleEmitterPatternReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }
    
    public class ParticleInstanceReadWriter : BinaryReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.ParticleInstance";
        }

        public override int VERSION
        {
            get { return -1617272118; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new ParticleInstance();
            }
            
            base.Read(reader, ref obj);
            ParticleInstance particleInstance = (ParticleInstance)obj;

            // Most values here have a fixed size: floats and ints take 4 bytes, bools take 1 and
            // vectors take two floats. Priority is the exception, because it is read through the
            // content manager and its length depends on that encoding.
            particleInstance.Angle = reader.ReadSingle();

            particleInstance.AngleSpreadMax = reader.ReadSingle();

            particleInstance.AngleSpreadMin = reader.ReadSingle();

            particleInstance.AngleSpreadPerExtraParticle = reader.ReadSingle();

            // The four flags that follow are single bytes read in alphabetical order:
            // AttachToSystem, Disabled, Hidden, HorizontalFlipped.
            particleInstance.AttachToSystem = reader.ReadBoolean();

            particleInstance.Disabled = reader.ReadBoolean();

            particleInstance.Hidden = reader.ReadBoolean();

            particleInstance.HorizontalFlipped = reader.ReadBoolean();

            // Offset and OffsetStep are each rebuilt from two floats, X first, matching the paired
            // writes in Write.
            float x_Offset = reader.ReadSingle();
            float y_Offset = reader.ReadSingle();
            particleInstance.Offset = new Microsoft.Xna.Framework.Vector2(x_Offset, y_Offset);

            float x_OffsetStep = reader.ReadSingle();
            float y_OffsetStep = reader.ReadSingle();
            particleInstance.OffsetStep = new Microsoft.Xna.Framework.Vector2(x_OffsetStep, y_OffsetStep);

            particleInstance.ParticleInstanceDelay = reader.ReadSingle();

            particleInstance.PatternID = reader.ReadInt32();

            // Priority is not stored as a primitive. The content manager reads it back and it is
            // cast to RenderPriorityID, mirroring the Save call at the same position in Write.
            particleInstance.Priority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);

            particleInstance.RotationAngle = reader.ReadSingle();

            particleInstance.RotationClockwise = reader.ReadBoolean();

            particleInstance.RotationDelayMax = reader.ReadSingle();

            particleInstance.RotationDelayMin = reader.ReadSingle();

            particleInstance.SpawnChance = reader.ReadSingle();

            particleInstance.SpawnExtraParticlesPerEmit = reader.ReadInt32();

            particleInstance.SpawnIntervalMax = reader.ReadSingle();

            particleInstance.SpawnIntervalMin = reader.ReadSingle();

            particleInstance.SpawnMaxLoops = reader.ReadInt32();

            float x_SpawnRange = reader.ReadSingle();
            float y_SpawnRange = reader.ReadSingle();
            particleInstance.SpawnRange = new Microsoft.Xna.Framework.Vector2(x_SpawnRange, y_SpawnRange);

            float x_SpawnRangeMin = reader.ReadSingle();
            float y_SpawnRangeMin = reader.ReadSingle();
            particleInstance.SpawnRangeMin = new Microsoft.Xna.Framework.Vector2(x_SpawnRangeMin, y_SpawnRangeMin);

            float x_SpawnScatter = reader.ReadSingle();
            float y_SpawnScatter = reader.ReadSingle();
            particleInstance.SpawnScatter = new Microsoft.Xna.Framework.Vector2(x_SpawnScatter, y_SpawnScatter);

            // SpawnShape is stored as its int value. Casting the int back does not check that it
            // names a defined SpawnShapes member, so an unknown value is kept as-is.
            particleInstance.SpawnShape = (ParticleInstance.SpawnShapes)reader.ReadInt32();

            particleInstance.SpeedRatioMax = reader.ReadSingle();

            particleInstance.SpeedRatioMin = reader.ReadSingle();

            particleInstance.TargetEnabled = reader.ReadBoolean();

            float x_TargetOffset = reader.ReadSingle();
            float y_TargetOffset = reader.ReadSingle();
            particleInstance.TargetOffset = new Microsoft.Xna.Framework.Vector2(x_TargetOffset, y_TargetOffset);

            particleInstance.TimeLimitOverrideEnabled = reader.ReadBoolean();

            particleInstance.TimeLimitOverrideMax = reader.ReadSingle();

            particleInstance.TimeLimitOverrideMin = reader.ReadSingle();

            particleInstance.VerticalFlipped = reader.ReadBoolean();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            ParticleInstance particleInstance = (ParticleInstance)obj;

            writer.Write(particleInstance.Angle);

            writer.Write(particleInstance.AngleSpreadMax);

            writer.Write(particleInstance.AngleSpreadMin);

            writer.Write(particleInstance.AngleSpreadPerExtraParticle);

            writer.Write(particleInstance.AttachToSystem);

            writer.Write(particleInstance.Disabled);

            writer.Write(particleInstance.Hidden);

            writer.Write(particleInstance.HorizontalFlipped);

            writer.Write(particleInstance.Offset.X);
            writer.Write(particleInstance.Offset.Y);

            writer.Write(particleInstance.OffsetStep.X);
            writer.Write(particleInstance.OffsetStep.Y);

            writer.Write(particleInstance.ParticleInstanceDelay);

            writer.Write(particleInstance.PatternID);

            // Saved through the content manager between PatternID and RotationAngle. Read performs
            // its matching content manager read at the same position.
            BinaryContentManager.Singleton.Save(writer, particleInstance.Priority);

            writer.Write(particleInstance.RotationAngle);

            writer.Write(particleInstance.RotationClockwise);

            writer.Write(particleInstance.RotationDelayMax);

            writer.Write(particleInstance.RotationDelayMin);

            writer.Write(particleInstance.SpawnChance);

            writer.Write(particleInstance.SpawnExtraParticlesPerEmit);

            writer.Write(particleInstance.SpawnIntervalMax);

            writer.Write(particleInstance.SpawnIntervalMin);

            writer.Write(particleInstance.SpawnMaxLoops);

            writer.Write(particleInstance.SpawnRange.X);
            writer.Write(particleInstance.SpawnRange.Y);

            writer.Write(particleInstance.SpawnRangeMin.X);
            writer.Write(particleInstance.SpawnRangeMin.Y);

            writer.Write(particleInstance.SpawnScatter.X);
            writer.Write(particleInstance.SpawnScatter.Y);

            // The enum is written as a 4-byte int to match the ReadInt32 in Read.
            writer.Write((int)particleInstance.SpawnShape);

            writer.Write(particleInstance.SpeedRatioMax);

            writer.Write(particleInstance.SpeedRatioMin);

            writer.Write(particleInstance.TargetEnabled);

            writer.Write(particleInstance.TargetOffset.X);
            writer.Write(particleInstance.TargetOffset.Y);

            writer.Write(particleInstance.TimeLimitOverrideEnabled);

            writer.Write(particleInstance.TimeLimitOverrideMax);

            writer.Write(particleInstance.TimeLimitOverrideMin);

            writer.Write(particleInstance.VerticalFlipped);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(ParticleInstanceReadWriter).AssemblyQualifiedName);
            // Besides the handler's own name, the list also names the SpawnShapes enum type, whose
            // values this handler stores.
            dependencies.Add(typeof(ParticleInstance.SpawnShapes).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }

    public class ParticlePatternReadWriter : BinaryReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.ParticlePattern";
        }

        public override int VERSION
        {
            get { return 342855492; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new ParticlePattern();
            }
            
            base.Read(reader, ref obj);
            ParticlePattern particlePattern = (ParticlePattern)obj;

            // The fields are read in alphabetical order by property name, from AnimationPath to
            // TimeLimitMin, which is the same sequence Write emits. Moving one field in only one
            // method shifts every later read.
            particlePattern.AnimationPath = reader.ReadString();

            particlePattern.BlinkNearDeath = reader.ReadBoolean();

            particlePattern.Disabled = reader.ReadBoolean();

            particlePattern.DisappearAtEndSpeed = reader.ReadBoolean();

            particlePattern.EnableMidSpeedAdjust = reader.ReadBoolean();

            particlePattern.EndAngularSpeed = reader.ReadSingle();

            // This is the first of three animation IDs (End, Idle, Start) read through the content
            // manager at their alphabetical positions. Each mirrors a Save call in Write.
            particlePattern.EndAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);

            particlePattern.EndAnimationEnabled = reader.ReadBoolean();

            float x_EndSpeed = reader.ReadSingle();
            float y_EndSpeed = reader.ReadSingle();
            particlePattern.EndSpeed = new Microsoft.Xna.Framework.Vector2(x_EndSpeed, y_EndSpeed);

            // The four gravity vectors follow in turn: GravityAccel, GravityEndSpeed,
            // GravityStartSpeedMax, GravityStartSpeedMin. Each is two floats, X then Y.
            float x_GravityAccel = reader.ReadSingle();
            float y_GravityAccel = reader.ReadSingle();
            particlePattern.GravityAccel = new Microsoft.Xna.Framework.Vector2(x_GravityAccel, y_GravityAccel);

            float x_GravityEndSpeed = reader.ReadSingle();
            float y_GravityEndSpeed = reader.ReadSingle();
            particlePattern.GravityEndSpeed = new Microsoft.Xna.Framework.Vector2(x_GravityEndSpeed, y_GravityEndSpeed);

            float x_GravityStartSpeedMax = reader.ReadSingle();
            float y_GravityStartSpeedMax = reader.ReadSingle();
            particlePattern.GravityStartSpeedMax = new Microsoft.Xna.Framework.Vector2(x_GravityStartSpeedMax, y_GravityStartSpeedMax);

            float x_GravityStartSpeedMin = reader.ReadSingle();
            float y_GravityStartSpeedMin = reader.ReadSingle();
            particlePattern.GravityStartSpeedMin = new Microsoft.Xna.Framework.Vector2(x_GravityStartSpeedMin, y_GravityStartSpeedMin);

            particlePattern.Hidden = reader.ReadBoolean();

            // IdleAnimation goes through the content manager, so its size is whatever that
            // encoding uses. It is followed by the 4-byte IdleAnimationLoopCount.
            particlePattern.IdleAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);

            particlePattern.IdleAnimationLoopCount = reader.ReadInt32();

            float x_MidAccel = reader.ReadSingle();
            float y_MidAccel = reader.ReadSingle();
            particlePattern.MidAccel = new Microsoft.Xna.Framework.Vector2(x_MidAccel, y_MidAccel);

            particlePattern.MidAccelDelay = reader.ReadSingle();

            particlePattern.MidAngularAccel = reader.ReadSingle();

            particlePattern.MidAngularSpeed = reader.ReadSingle();

            float x_MidSpeed = reader.ReadSingle();
            float y_MidSpeed = reader.ReadSingle();
            particlePattern.MidSpeed = new Microsoft.Xna.Framework.Vector2(x_MidSpeed, y_MidSpeed);

            // Name sits in the middle of the layout, after MidSpeed, because of the alphabetical
            // order rather than at the start.
            particlePattern.Name = reader.ReadString();

            particlePattern.RotationSnap90 = reader.ReadBoolean();

            particlePattern.RotationSpeed = reader.ReadSingle();

            particlePattern.SpawnEmitterOnDeathClusterID = reader.ReadInt32();

            float x_StartAccel = reader.ReadSingle();
            float y_StartAccel = reader.ReadSingle();
            particlePattern.StartAccel = new Microsoft.Xna.Framework.Vector2(x_StartAccel, y_StartAccel);

            particlePattern.StartAccelDelay = reader.ReadSingle();

            particlePattern.StartAngularAccel = reader.ReadSingle();

            particlePattern.StartAngularSpeed = reader.ReadSingle();

            // StartAnimation is the last of the three content manager values in this layout.
            particlePattern.StartAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);

            particlePattern.StartAnimationEnabled = reader.ReadBoolean();

            float x_StartSpeed = reader.ReadSingle();
            float y_StartSpeed = reader.ReadSingle();
            particlePattern.StartSpeed = new Microsoft.Xna.Framework.Vector2(x_StartSpeed, y_StartSpeed);

            particlePattern.TimeLimitMax = reader.ReadSingle();

            particlePattern.TimeLimitMin = reader.ReadSingle();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            ParticlePattern particlePattern = (ParticlePattern)obj;

            // Null strings are written as "", so AnimationPath and Name read back as empty strings
            // rather than null.
            writer.Write(particlePattern.AnimationPath == null ? "" : particlePattern.AnimationPath);

            writer.Write(particlePattern.BlinkNearDeath);

            writer.Write(particlePattern.Disabled);

            writer.Write(particlePattern.DisappearAtEndSpeed);

            writer.Write(particlePattern.EnableMidSpeedAdjust);

            writer.Write(particlePattern.EndAngularSpeed);

            // These content manager Save calls must stay at the same positions as their Read
            // calls, or every later field is misread.
            BinaryContentManager.Singleton.Save(writer, particlePattern.EndAnimation);

            writer.Write(particlePattern.EndAnimationEnabled);

            writer.Write(particlePattern.EndSpeed.X);
            writer.Write(particlePattern.EndSpeed.Y);

            writer.Write(particlePattern.GravityAccel.X);
            writer.Write(particlePattern.GravityAccel.Y);

            writer.Write(particlePattern.GravityEndSpeed.X);
            writer.Write(particlePattern.GravityEndSpeed.Y);

            writer.Write(particlePattern.GravityStartSpeedMax.X);
            writer.Write(particlePattern.GravityStartSpeedMax.Y);

            writer.Write(particlePattern.GravityStartSpeedMin.X);
            writer.Write(particlePattern.GravityStartSpeedMin.Y);

            writer.Write(particlePattern.Hidden);

            BinaryContentManager.Singleton.Save(writer, particlePattern.IdleAnimation);

            writer.Write(particlePattern.IdleAnimationLoopCount);

            writer.Write(particlePattern.MidAccel.X);
            writer.Write(particlePattern.MidAccel.Y);

            writer.Write(particlePattern.MidAccelDelay);

            writer.Write(particlePattern.MidAngularAccel);

            writer.Write(particlePattern.MidAngularSpeed);

            writer.Write(particlePattern.MidSpeed.X);
            writer.Write(particlePattern.MidSpeed.Y);

            writer.Write(particlePattern.Name == null ? "" : particlePattern.Name);

            writer.Write(particlePattern.RotationSnap90);

            writer.Write(particlePattern.RotationSpeed);

            writer.Write(particlePattern.SpawnEmitterOnDeathClusterID);

            writer.Write(particlePattern.StartAccel.X);
            writer.Write(particlePattern.StartAccel.Y);

            writer.Write(particlePattern.StartAccelDelay);

            writer.Write(particlePattern.StartAngularAccel);

            writer.Write(particlePattern.StartAngularSpeed);

            BinaryContentManager.Singleton.Save(writer, particlePattern.StartAnimation);

            writer.Write(particlePattern.StartAnimationEnabled);

            writer.Write(particlePattern.StartSpeed.X);
            writer.Write(particlePattern.StartSpeed.Y);

            writer.Write(particlePattern.TimeLimitMax);

            writer.Write(particlePattern.TimeLimitMin);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(ParticlePatternReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }

    public class ParticleFXReadWriter : GameObject2dReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.ParticleFX";
        }

        public override int VERSION
        {
            get { return -522535792; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new ParticleFX();
            }
            
            // GameObject2dReadWriter reads its fields first, so ParticleFX's own values come after
            // everything the 2D game object chain stores.
            base.Read(reader, ref obj);
            ParticleFX particleFX = (ParticleFX)obj;

            // The scope is read from ParisObject rather than from the object being read, so the
            // caller must set it the same way for Write and Read. If it differs, Read either skips
            // a string and float that were written, or consumes bytes that belong to whatever
            // comes next.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.GAME || 
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.INITIAL_VALUE)
            {
                particleFX.ParticleSystemProjectPath = reader.ReadString();

                particleFX.TimeLimit = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            ParticleFX particleFX = (ParticleFX)obj;

            // Under GAME or INITIAL_VALUE scope this appends a string and a 4-byte float after the
            // base fields. Under any other scope ParticleFX adds no bytes of its own.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.GAME || 
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.INITIAL_VALUE)
            {
                // A null ParticleSystemProjectPath is written as "", so it reads back as an empty
                // string.
                writer.Write(particleFX.ParticleSystemProjectPath == null ? "" : particleFX.ParticleSystemProjectPath);

                writer.Write(particleFX.TimeLimit);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(ParticleFXReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }
}
