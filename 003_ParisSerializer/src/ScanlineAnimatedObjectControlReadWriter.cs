/*
 * Reads and writes a ScanlineAnimatedObjectControl through AnimatedObjectControlReadWriter, adding
 * no data. Read creates the concrete type when none is supplied, Write only passes on to the base,
 * and GetDependencies adds this read-writer's name. This is the only file here that imports
 * Paris.Game.Menu.Control, the namespace where the handled type lives.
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
using Paris.Game.Menu.Control;

namespace ParisSerializer
{
    public class ScanlineAnimatedObjectControlReadWriter : AnimatedObjectControlReadWriter
    {
        public override string LinkedClass()
        {
            // The namespace in this string must match the type's real location, and no compiler
            // check ties the two together.
            return "Paris.Game.Menu.Control.ScanlineAnimatedObjectControl";
        }

        public override int VERSION
        {
            get
            {
                return 1732037596;
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // The instance is created before base.Read so the base fills a
            // ScanlineAnimatedObjectControl. A non-null obj is reused.
            if (obj == null)
            {
                obj = new ScanlineAnimatedObjectControl();
            }
            base.Read(reader, ref obj);

            // This cast throws InvalidCastException if a supplied obj has another type.
            ScanlineAnimatedObjectControl entry = (ScanlineAnimatedObjectControl)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            ScanlineAnimatedObjectControl entry = (ScanlineAnimatedObjectControl)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> result = base.GetDependencies(obj);
            // Puts this read-writer's name after the base entries.
            result.Add(typeof(ScanlineAnimatedObjectControlReadWriter).AssemblyQualifiedName);
            return result;
        }
    }
}
