/*
 * Reads and writes the Character part of an object in a binary stream, on top of
 * Actor2dReadWriter. Read and Write each call the base first, then handle block sound, the death
 * sound list, default palette, hurt sound, max HP and the down-stab repulse flag, in the same
 * fixed order. Those fields are in the stream only while ParisObject.SerializingScope is Cafe or
 * RuntimeEditableOnly, so the scope must be the same when a stream is read as when it was written.
 * Otherwise every later read starts at the wrong byte. GetDependencies adds this read-writer's
 * assembly-qualified name to the base list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class CharacterReadWriter : Actor2dReadWriter
    {
        /// <summary>
        /// Returns the full name of the handled type as a plain string, so the compiler does not
        /// catch it if that type is renamed or moved.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Character";
        }

        public override int VERSION
        {
            get
            {
                return 298150568;
            }
        }

        /// <summary>
        /// Has no null check of its own, so obj must hold a Character once base.Read returns.
        /// PlayerReadWriter meets this by creating a Player before calling in.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            base.Read(reader, ref obj);

            Character entry = (Character)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Cafe ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RuntimeEditableOnly)
            {
                entry.BlockSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                // This is the count prefix written by Write. A count of zero leaves DeathSound as
                // it was, and any items read are appended to whatever the list already holds.
                int DeathSound_Length = reader.ReadInt32();

                for (int i = 0; i < DeathSound_Length; i++)
                {
                    // Only Snd is in the stream, so any other SoundItem member keeps the value the
                    // constructor gives it.
                    Paris.Engine.Audio.SoundItem DeathSound_o = new Paris.Engine.Audio.SoundItem();

                    DeathSound_o.Snd = (SoundID)BinaryContentManager.Singleton.Read(reader);

                    entry.DeathSound.Add(DeathSound_o);
                }
                entry.DefaultPalette = (AnimationTextureID)BinaryContentManager.Singleton.Read(reader);
                entry.HurtSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                entry.MaxHP = reader.ReadInt32();
                entry.RepulseDownStab = reader.ReadBoolean();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Character entry = (Character)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Cafe ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RuntimeEditableOnly)
            {
                BinaryContentManager.Singleton.Save(writer, entry.BlockSound, null);
                // Example: two death sounds are written as an Int32 2 followed by two Save
                // records, which is what the loop in Read expects.
                writer.Write(entry.DeathSound.Count);

                for (int i = 0; i < entry.DeathSound.Count; i++)
                {
                    BinaryContentManager.Singleton.Save(writer, entry.DeathSound[i].Snd, null);
                }
                BinaryContentManager.Singleton.Save(writer, entry.DefaultPalette, null);
                BinaryContentManager.Singleton.Save(writer, entry.HurtSound, null);
                writer.Write(entry.MaxHP);
                writer.Write(entry.RepulseDownStab);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> result = base.GetDependencies(obj);
            result.Add(typeof(CharacterReadWriter).AssemblyQualifiedName);
            return result;
        }
    }
}
