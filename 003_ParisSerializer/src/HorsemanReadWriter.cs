/*
 * Converts a Horseman boss between its in-memory properties and a binary stream, layered on top of
 * the boss base read-writer. Read and Write each hand off to the base first, then handle
 * Horseman's own properties in exactly the same sequence, because the stream carries no field
 * names or tags and position alone pairs each value with its property. The static
 * ParisObject.SerializingScope decides which blocks are present: Level adds one boolean, Type adds
 * the tuning block, and Both adds the two in that order. Data written under one scope can only be
 * read back correctly under the same scope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Types;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Microsoft.Xna.Framework.Graphics;



using Paris.Game.Actor;

namespace ParisSerializer
{

    /// <summary>
    /// Handles only Horseman's own properties; everything inherited from the boss base type is read
    /// and written by EnemyBossReadWriter before this class's block.
    /// </summary>
    public class HorsemanReadWriter : EnemyBossReadWriter
    {
        /// <summary>
        /// The assembly qualified name of the class this ReadWriter is for.
        /// </summary>
        public override string LinkedClass()
        {
            // A string literal rather than something derived from typeof, so it does not follow a
            // rename or namespace move of the Horseman class on its own.
            return "Paris.Game.Actor.Horseman";
        }

        /// <summary>
        /// The unique version number for this ReadWriter. Must be updated whenever the ReadWriter is updated.
        /// </summary>
        public override int VERSION
        {
            // A fixed constant; the layout it stands for is the exact sequence of values in Read
            // and Write below, so adding, removing, reordering or retyping any of them changes
            // that layout.
            get { return -1570645304; }
        }

        /// <summary>
        /// Reads a game object using the given reader into a new instance of LinkedClass.
        /// </summary>
        /// <param name="reader">The reader to read the data from</param>
        /// <param name="obj">A reference to either a new instance of the class if obj was null, or the instance of the class to read into.</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A new Horseman is built only when the caller supplies none; an existing instance
            // passed in has its values overwritten in place.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.Horseman();
            }
            
            // Runs before the cast and before this class reads anything, because the inherited
            // properties come first in the stream; the base receives the Horseman already created
            // above, so its fields land on this same object.
            base.Read(reader, ref obj);

            // Throws InvalidCastException if obj is some other type, for example an existing
            // object of a different class passed in by the caller.
            var Horseman = (Paris.Game.Actor.Horseman)obj;

            // The non-short-circuit | evaluates both comparisons, but the result is the same as
            // ||: true for Level or Both, false for Type.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Level | ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both)
            {
                // The only level-scoped value, read ahead of the type block to match Write; under
                // Both the stream holds this one boolean byte followed by all the tuning values.
                Horseman.IsEndOfStageBoss = reader.ReadBoolean();
            }
            // True for Type or Both; with scope Level, Read stops after the boolean above and
            // leaves every tuning value untouched.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Type | ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both)
            {
                // The tuning values run in case-insensitive alphabetical order of property name,
                // and the sequence is the only link between a value and its property, so
                // inserting, removing or swapping a line here shifts every later value unless
                // Write changes identically.
                Horseman.BackHopDuration = reader.ReadSingle();
                Horseman.BackHopIntensity = reader.ReadSingle();
                // Each reader call has to match the size and encoding of the BinaryWriter.Write
                // overload that the property's type selects in Write; reading an int-written value
                // with ReadSingle would reinterpret the same four bytes as a float.
                Horseman.BackHopMaxRepeats = reader.ReadInt32();
                Horseman.BackHopRange = reader.ReadSingle();
                // Sounds go through the shared BinaryContentManager instead of a primitive reader
                // call; its Read returns an object that is cast to SoundID, and the bytes consumed
                // here are whatever the matching Save call produced.
                Horseman.CatchSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                Horseman.ChangeGuardBeforeMeleeChance = reader.ReadSingle();
                Horseman.ChangeGuardCompletionDelay = reader.ReadSingle();
                Horseman.ChangeGuardReactionChance = reader.ReadSingle();
                Horseman.CorneredDistanceFromEdge = reader.ReadSingle();
                Horseman.DashAccel = reader.ReadSingle();
                Horseman.DashEndDuration = reader.ReadSingle();
                Horseman.DashMaxSpeed = reader.ReadSingle();
                Horseman.DashSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                Horseman.DashWarningDuration = reader.ReadSingle();
                Horseman.DefensiveMoveLimit = reader.ReadInt32();
                Horseman.DownStabReactionWindow = reader.ReadSingle();
                Horseman.EndingTalkSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                Horseman.HopBehindWhenCorneredChance = reader.ReadSingle();
                Horseman.HopBehindWhenCorneredRequiredPlayerDistance = reader.ReadSingle();
                Horseman.HopBehindWhenCorneredTargetDistance = reader.ReadSingle();
                Horseman.HopDuration = reader.ReadSingle();
                Horseman.HopIntensity = reader.ReadSingle();
                Horseman.HopRecovery = reader.ReadSingle();
                Horseman.JumpSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                Horseman.JumpToCornerDistanceFromEdge = reader.ReadInt32();
                Horseman.LandSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                Horseman.MeleeChanceAfterWaiting = reader.ReadSingle();
                Horseman.MeleeRecovery = reader.ReadSingle();
                Horseman.MeleeStabVsSwingChance = reader.ReadSingle();
                Horseman.MoveIntoMeleeCheckThreshold = reader.ReadInt32();
                Horseman.MoveIntoMeleeCooldown = reader.ReadSingle();
                Horseman.MoveIntoMeleeTargetDistance = reader.ReadInt32();
                Horseman.RearKickLimit = reader.ReadInt32();
                Horseman.RearKickReach = reader.ReadSingle();
                Horseman.RearKickRecovery = reader.ReadSingle();
                Horseman.RearKickSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                Horseman.RearKickTurnAroundCooldown = reader.ReadSingle();
                Horseman.SpecialMaxRepeats = reader.ReadInt32();
                Horseman.SpecialMeleeCountRequired = reader.ReadInt32();
                Horseman.SpecialRecovery = reader.ReadSingle();
                Horseman.StabSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                Horseman.StabSwingMaxRepeats = reader.ReadInt32();
                Horseman.StandingUpSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                Horseman.ThrowProjectileAccel = reader.ReadSingle();
                Horseman.ThrowProjectileMaxSpeed = reader.ReadSingle();
                Horseman.ThrowProjectileStartSpeed = reader.ReadSingle();
                Horseman.ThrowSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                Horseman.TurnAroundCooldown = reader.ReadSingle();
                Horseman.TurnAroundRecovery = reader.ReadSingle();
                Horseman.WaitDelayMax = reader.ReadSingle();
                // WaitDelayMax precedes WaitDelayMin only because of the alphabetical ordering;
                // the pair must stay in the same order as in Write.
                Horseman.WaitDelayMin = reader.ReadSingle();
                Horseman.WaitVsBackHopChance = reader.ReadSingle();
                Horseman.WalkMaxDuration = reader.ReadSingle();
            }
        }

        /// <summary>
        /// Writes the given game object using the given writer
        /// </summary>
        /// <param name="writer">The writer object to write the data to.</param>
        /// <param name="obj">The object to be written</param>
        /// <param name="writeType">Whether or not to write the type information (This is required if writing a property on a type other than itself)</param>
        /// <exception cref="System.Exception">Thrown when obj is not an instance of LinkedClass</exception>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Base properties are written first, matching the order Read consumes them; writeType
            // is passed only to the base and does not affect the Horseman block.
            base.Write(writer, obj, writeType);

            // Throws InvalidCastException when obj is not a Horseman; base.Write has already run
            // by then, so the writer may already hold the base's output.
            var Horseman = (Paris.Game.Actor.Horseman)obj;

            // Same scope test as in Read; if the scope differs between writing and reading, the
            // reader takes the boolean as the first tuning value or a tuning byte as the boolean,
            // and every later value is misaligned.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Level | ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both)
            {
                // BinaryWriter writes a bool as a single byte, which ReadBoolean consumes on the
                // other side.
                writer.Write(Horseman.IsEndOfStageBoss);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Type | ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both)
            {
                // Must mirror Read line for line: the same properties, the same sequence, and an
                // overload whose encoding matches the reader method used for that property.
                writer.Write(Horseman.BackHopDuration);
                writer.Write(Horseman.BackHopIntensity);
                writer.Write(Horseman.BackHopMaxRepeats);
                writer.Write(Horseman.BackHopRange);
                // Save is called with null as the third argument for every sound in this file; its
                // output is consumed by BinaryContentManager.Singleton.Read at the matching
                // position in Read.
                BinaryContentManager.Singleton.Save(writer, Horseman.CatchSound, null);
                writer.Write(Horseman.ChangeGuardBeforeMeleeChance);
                writer.Write(Horseman.ChangeGuardCompletionDelay);
                writer.Write(Horseman.ChangeGuardReactionChance);
                writer.Write(Horseman.CorneredDistanceFromEdge);
                writer.Write(Horseman.DashAccel);
                writer.Write(Horseman.DashEndDuration);
                writer.Write(Horseman.DashMaxSpeed);
                BinaryContentManager.Singleton.Save(writer, Horseman.DashSound, null);
                writer.Write(Horseman.DashWarningDuration);
                writer.Write(Horseman.DefensiveMoveLimit);
                writer.Write(Horseman.DownStabReactionWindow);
                BinaryContentManager.Singleton.Save(writer, Horseman.EndingTalkSound, null);
                writer.Write(Horseman.HopBehindWhenCorneredChance);
                writer.Write(Horseman.HopBehindWhenCorneredRequiredPlayerDistance);
                writer.Write(Horseman.HopBehindWhenCorneredTargetDistance);
                writer.Write(Horseman.HopDuration);
                writer.Write(Horseman.HopIntensity);
                writer.Write(Horseman.HopRecovery);
                BinaryContentManager.Singleton.Save(writer, Horseman.JumpSound, null);
                writer.Write(Horseman.JumpToCornerDistanceFromEdge);
                BinaryContentManager.Singleton.Save(writer, Horseman.LandSound, null);
                writer.Write(Horseman.MeleeChanceAfterWaiting);
                writer.Write(Horseman.MeleeRecovery);
                writer.Write(Horseman.MeleeStabVsSwingChance);
                writer.Write(Horseman.MoveIntoMeleeCheckThreshold);
                writer.Write(Horseman.MoveIntoMeleeCooldown);
                writer.Write(Horseman.MoveIntoMeleeTargetDistance);
                writer.Write(Horseman.RearKickLimit);
                writer.Write(Horseman.RearKickReach);
                writer.Write(Horseman.RearKickRecovery);
                BinaryContentManager.Singleton.Save(writer, Horseman.RearKickSound, null);
                writer.Write(Horseman.RearKickTurnAroundCooldown);
                writer.Write(Horseman.SpecialMaxRepeats);
                writer.Write(Horseman.SpecialMeleeCountRequired);
                writer.Write(Horseman.SpecialRecovery);
                BinaryContentManager.Singleton.Save(writer, Horseman.StabSound, null);
                writer.Write(Horseman.StabSwingMaxRepeats);
                BinaryContentManager.Singleton.Save(writer, Horseman.StandingUpSound, null);
                writer.Write(Horseman.ThrowProjectileAccel);
                writer.Write(Horseman.ThrowProjectileMaxSpeed);
                writer.Write(Horseman.ThrowProjectileStartSpeed);
                BinaryContentManager.Singleton.Save(writer, Horseman.ThrowSound, null);
                writer.Write(Horseman.TurnAroundCooldown);
                writer.Write(Horseman.TurnAroundRecovery);
                writer.Write(Horseman.WaitDelayMax);
                writer.Write(Horseman.WaitDelayMin);
                writer.Write(Horseman.WaitVsBackHopChance);
                writer.Write(Horseman.WalkMaxDuration);
            }
        }

        /// <summary>
        /// Returns a list of dependency files that need to be loaded before the object represented by obj is created
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            // Starts from the base list so inherited dependencies come first, then this
            // read-writer's own entry is appended.
            var list = base.GetDependencies(obj);

            // Uses typeof on the read-writer class, not on Horseman, so the entry names this
            // serializer type and tracks its actual name, unlike the literal in LinkedClass.
            list.Add(typeof(HorsemanReadWriter).AssemblyQualifiedName);
            

            // Returned as built, with no filtering of duplicate entries.
            return list;
        }

    }
}
