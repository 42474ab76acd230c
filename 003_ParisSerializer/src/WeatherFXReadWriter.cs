/*
 * Reads and writes the WeatherFX part of an object after GameObject2dReadWriter. It stores two
 * sound IDs, a scatter value, a spawn rectangle, two start flags and the weather type. Its scope
 * test differs from the Character and Player read-writers: these fields are present when
 * SerializingScope is Cafe or Tool, and not in RuntimeEditableOnly. The scope must match between
 * writing and reading. GetDependencies also names the WeatherTypes enum.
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
    public class WeatherFXReadWriter : GameObject2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Effects.WeatherFX";
        }

        public override int VERSION
        {
            get
            {
                return 2058754110;
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // WeatherFX is created before base.Read so the base fills that instance. A
                // supplied obj is reused.
                obj = new WeatherFX();
            }
            base.Read(reader, ref obj);

            WeatherFX entry = (WeatherFX)obj;

            // Under any other scope, nothing beyond the base is read, so the object keeps its
            // existing values for these fields.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Cafe ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Tool)
            {
                entry.IntroSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                entry.LoopSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                entry.ParticleScatter = reader.ReadInt32();
                // The rectangle is stored as four Int32 values in the order X, Y, Width, Height,
                // sixteen bytes in all. For example, 10, 20, 300 and 40 rebuild Rectangle(10, 20,
                // 300, 40), which relies on that constructor's argument order.
                int SpawnZone_X = reader.ReadInt32();
                int SpawnZone_Y = reader.ReadInt32();
                int SpawnZone_Width = reader.ReadInt32();
                int SpawnZone_Height = reader.ReadInt32();
                entry.SpawnZone = new Rectangle(SpawnZone_X, SpawnZone_Y, SpawnZone_Width, SpawnZone_Height);
                entry.StartEnableSound = reader.ReadBoolean();
                entry.StartMuteMusic = reader.ReadBoolean();
                // The enum is read back from a raw Int32, and the cast does not check that the
                // number names a WeatherTypes member.
                entry.WeatherType = (WeatherTypes)reader.ReadInt32();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            WeatherFX entry = (WeatherFX)obj;

            // This test must stay identical to the one in Read. Otherwise the stream holds fields
            // that Read skips, or lacks fields that Read expects.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Cafe ||
                ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Tool)
            {
                BinaryContentManager.Singleton.Save(writer, entry.IntroSound, null);
                BinaryContentManager.Singleton.Save(writer, entry.LoopSound, null);
                writer.Write(entry.ParticleScatter);
                // Writes the rectangle's four parts as separate ints, in the order Read rebuilds
                // them.
                writer.Write(entry.SpawnZone.X);
                writer.Write(entry.SpawnZone.Y);
                writer.Write(entry.SpawnZone.Width);
                writer.Write(entry.SpawnZone.Height);
                writer.Write(entry.StartEnableSound);
                writer.Write(entry.StartMuteMusic);
                writer.Write((int)entry.WeatherType);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> result = base.GetDependencies(obj);
            result.Add(typeof(WeatherFXReadWriter).AssemblyQualifiedName);
            // WeatherTypes is listed because WeatherType is written as a raw Int32 cast of that
            // enum.
            result.Add(typeof(Paris.Game.Effects.WeatherTypes).AssemblyQualifiedName);
            return result;
        }
    }
}
