/*
 * Stores one stage's name and best speedrun time for the user save, written as a string followed
 * by a single-precision float.
 */
using Paris.Engine.Game;
using Paris.Engine.Save;
using System.IO;
using NLog;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.System;
using Paris.Engine.Graphics;
using Paris.Game.Data;
using static Paris.Engine.Data.EngineSettings;
using Paris.Engine.Audio;

namespace Paris.Game
{
    public class UserSaveGameStageInfo
    {
        #region members
        public string StageName { get; set; }
        public float BestOverallSpeedrunTime { get; set; } = SaveGame.INVALID_SPEEDRUN_TIME;
        #endregion

        #region Helpers
        public void Write(BinaryWriter writer)
        {
            // Throws if StageName is null, because BinaryWriter rejects null strings.
            writer.Write(StageName);
            writer.Write(BestOverallSpeedrunTime);
        }

        /// <summary>
        /// Must read the fields in the same order that Write emits them.
        /// </summary>
        public void Read(BinaryReader reader, int version)
        {
            StageName = reader.ReadString();
            BestOverallSpeedrunTime = reader.ReadSingle();
        }
        #endregion
    }
}
