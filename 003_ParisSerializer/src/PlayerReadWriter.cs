/*
 * Reads and writes the Player part of an object on top of CharacterReadWriter. It supplies the
 * Player instance that the Character step needs, and then adds six sound IDs and a particle path.
 * As in the Character step, these fields exist only when SerializingScope is Cafe or
 * RuntimeEditableOnly. They come after all Character fields, so both Read and Write call the base
 * first.
 */
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Game;
using Paris.Game.Cutscenes;
using Paris.Game.Actor;
using Paris.Game.Effects;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Game;
using Paris.Engine.Game.Data;
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Game.Data;
using Paris.Game.System;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class PlayerReadWriter : CharacterReadWriter
    {
        public override string LinkedClass()
        {
            // This is a plain string, so the compiler does not check it against the Player type.
            return "Paris.Game.Actor.Player";
        }

        public override int VERSION
        {
            get
            {
                return -516826057;
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // The Player must exist before base.Read runs, because CharacterReadWriter.Read has no
            // null check and casts obj to Character.
            if (obj == null)
            {
                obj = new Player();
            }
            base.Read(reader, ref obj);

            Player entry = (Player)obj;

            // Uses the same scope test as the Character fields. If Write ran under a different
            // scope than Read, these seven values are either missing from the stream or read from
            // the wrong bytes.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Cafe ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RuntimeEditableOnly)
            {
                // The six sound IDs are read through BinaryContentManager in the same order Write
                // saves them.
                entry.DeathOutOfBoundsSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                entry.GrappledBreakFreeSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                entry.GrappledMashSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                entry.GrappledStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                entry.JumpSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                entry.LandSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                // Write replaces null with "", so a missing path reads back as "" and never as
                // null.
                entry.WeaponWallHitParticlePath = reader.ReadString();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Player entry = (Player)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Cafe ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RuntimeEditableOnly)
            {
                // Each sound goes through BinaryContentManager.Save, so its byte size is set by
                // that manager and not by this class.
                BinaryContentManager.Singleton.Save(writer, entry.DeathOutOfBoundsSound, null);
                BinaryContentManager.Singleton.Save(writer, entry.GrappledBreakFreeSound, null);
                BinaryContentManager.Singleton.Save(writer, entry.GrappledMashSound, null);
                BinaryContentManager.Singleton.Save(writer, entry.GrappledStartSound, null);
                BinaryContentManager.Singleton.Save(writer, entry.JumpSound, null);
                BinaryContentManager.Singleton.Save(writer, entry.LandSound, null);
                // The guard is needed because BinaryWriter.Write(string) throws
                // ArgumentNullException on null.
                writer.Write(entry.WeaponWallHitParticlePath == null ? "" : entry.WeaponWallHitParticlePath);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> result = base.GetDependencies(obj);
            // Adds this read-writer's name after the Character and base entries.
            result.Add(typeof(PlayerReadWriter).AssemblyQualifiedName);
            return result;
        }
    }
}
