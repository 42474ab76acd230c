/*
 * Reads and writes a Shadow by passing all the work to GameObject2dReadWriter. It adds no fields,
 * so the stream matches the base layout. Read creates a Shadow when obj is null, and
 * GetDependencies adds this read-writer's name.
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
    public class ShadowReadWriter : GameObject2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Effects.Shadow";
        }

        public override int VERSION
        {
            get
            {
                return -743789277;
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // The Shadow is created before base.Read so the base fills the right type. A supplied
            // obj is used as it is.
            if (obj == null)
            {
                obj = new Shadow();
            }
            base.Read(reader, ref obj);

            // If obj was supplied with another type, this cast throws InvalidCastException after
            // the base has read.
            Shadow entry = (Shadow)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Shadow entry = (Shadow)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> result = base.GetDependencies(obj);
            // Adds this read-writer's name after the base entries.
            result.Add(typeof(ShadowReadWriter).AssemblyQualifiedName);
            return result;
        }
    }
}
