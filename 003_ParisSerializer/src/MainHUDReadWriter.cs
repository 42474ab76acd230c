/*
 * Reads and writes a MainHUD by passing everything to GameHUDReadWriter. It adds no fields, so the
 * stream holds only what the base writes, and its own name is added to the dependency list.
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
    public class MainHUDReadWriter : GameHUDReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.HUD.MainHUD";
        }

        public override int VERSION
        {
            get
            {
                return 1602629844;
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A new MainHUD is created only when obj is null, before base.Read, so the base fills
            // an instance of the right type. A supplied obj is used as given.
            if (obj == null)
            {
                obj = new MainHUD();
            }
            base.Read(reader, ref obj);

            // If obj is not a MainHUD, this cast throws InvalidCastException after the base has
            // already read its part.
            MainHUD entry = (MainHUD)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            MainHUD entry = (MainHUD)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> result = base.GetDependencies(obj);
            // Adds this read-writer's name after the base entries.
            result.Add(typeof(MainHUDReadWriter).AssemblyQualifiedName);
            return result;
        }
    }
}
