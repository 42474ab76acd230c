/*
 * Reads and writes a CheckpointHUDMessageControl by passing all the work to
 * MenuTextControlReadWriter. It adds no fields, so its stream layout is exactly the base layout,
 * and GetDependencies only adds its own name.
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
    public class CheckpointHUDMessageControlReadWriter : MenuTextControlReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.HUD.CheckpointHUDMessageControl";
        }

        public override int VERSION
        {
            get
            {
                return -1044747107;
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // The concrete type is created here, before base.Read, so the object the base fills is
            // already a CheckpointHUDMessageControl and the cast below succeeds. A non-null obj is
            // reused as given.
            if (obj == null)
            {
                obj = new CheckpointHUDMessageControl();
            }
            base.Read(reader, ref obj);

            // If obj already held another type, this cast throws InvalidCastException after the
            // base has consumed its bytes.
            CheckpointHUDMessageControl entry = (CheckpointHUDMessageControl)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            CheckpointHUDMessageControl entry = (CheckpointHUDMessageControl)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> result = base.GetDependencies(obj);
            // Puts this read-writer's assembly-qualified name after the base entries, so the base
            // names come first.
            result.Add(typeof(CheckpointHUDMessageControlReadWriter).AssemblyQualifiedName);
            return result;
        }
    }
}
