/*
 * Extends the engine's user save with game data: a title-music unlock flag, a best tournament
 * score and per-stage records. These are serialised after the base fields in a versioned binary
 * layout. Read skips any field newer than the stored version, so that field keeps its default,
 * while Write always emits the current layout.
 */
using System;
using Paris.Engine.Save;
using System.IO;
using System.Linq;
using Paris.Engine.Data;
using Microsoft.Xna.Framework.Input;
using NLog;
using Paris.Engine.Context;
using Paris.Game.System;
using Paris.Engine.System;
using System.Collections.Generic;

namespace Paris.Game
{
    public class GameUserSave : UserSave
    {
        #region consts
        /// <summary>
        /// Raising this requires a matching version guard in Read for any new field, because Write
        /// emits every field unconditionally.
        /// </summary>
        const int CURRENTVERSION = 3;
        protected override int CurrentVersion { get { return CURRENTVERSION; } }

        #endregion
        #region members
        public bool HasUnlockedAlternateTitleScreenMusic { get; set; } = false;

        /// <summary>
        /// Starts at the lowest possible int, so any recorded score compares higher.
        /// </summary>
        public int BestOverallTournamentScore { get; set; } = Int32.MinValue;
        public List<UserSaveGameStageInfo> StagesInfo { get; set; } = new List<UserSaveGameStageInfo>();
        #endregion

        #region Helpers

        public GameUserSave() : base(){}

        /// <summary>
        /// Casts the base class's shared instance. It returns null if no instance has been created,
        /// and it throws InvalidCastException if that instance is a plain UserSave.
        /// </summary>
        public static new GameUserSave Singleton { get { return (GameUserSave)UserSave._singleton; } }
        
        public override bool Read(BinaryReader reader)
        {
            if (!base.Read(reader)) return false;
            if (Version >= 2)
            {
                HasUnlockedAlternateTitleScreenMusic = reader.ReadBoolean();
            }
            if (Version >= 3)
            {
                BestOverallTournamentScore = reader.ReadInt32();
            }
            if (Version >= 3)
            {
                // Entries are appended to the existing list without clearing it first, and each
                // entry is read with the stored version.
                var count = reader.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    var info = new UserSaveGameStageInfo();
                    info.Read(reader, Version);
                    StagesInfo.Add(info);
                }
            }
            return true;
        }
        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);
            writer.Write(HasUnlockedAlternateTitleScreenMusic);
            writer.Write(BestOverallTournamentScore);
            writer.Write((int)StagesInfo.Count);
            foreach (var info in StagesInfo)
            {
                info.Write(writer);
            }
        }

        public UserSaveGameStageInfo GetStageInfo(string stageName)
        {
            // Returns the first entry whose name matches exactly, or null when there is none.
            return StagesInfo.Find(x => x.StageName == stageName);
        }
        #endregion
    }
}
