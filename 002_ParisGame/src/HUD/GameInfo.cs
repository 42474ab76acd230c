using System;
using System.Linq;
using Paris.Engine.Audio;
using Paris.Engine.Game.Data;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.System;

namespace Paris.Game.HUD
{
    /// <summary>
    /// State of the running session: game mode, remix, difficulty, stage music and the flags menus
    /// leave for the next menu.
    /// </summary>
    public class GameInfo
    {
        private static GameInfo _singleton;

        private const string TITLE_SCREEN_MUSIC = "Panzer_Titlescreen";
        private const string TITLE_SCREEN_MUSIC_8BIT = "Panzer_Titlescreen_8bit";
        private const string TITLE_SCREEN_MUSIC_ALTERNATE = "Panzer_Titlescreen_Alternate";

        private WeaponBlacksmithSetting _blacksmithSettings = WeaponBlacksmithSetting.TributeApproved;

        public static GameInfo Singleton
        {
            get { return _singleton ?? (_singleton = new GameInfo()); }
        }

        public GameMode CurrentGameMode;
        public bool IsStoryModeRemixed;
        public Difficulty DifficultySetting = Difficulty.Normal;
        public StageIntroTypes StageIntroType = StageIntroTypes.Default;
        public StageInfo CurrentSpeedrunStage;
        public float LastSpeedrunTime;
        public bool HasSuccessfullyFinishedSpeedrun;
        public string NextSelectedLevelSelectStage = "";
        public bool TryOpenLevelSelectInInvertedTower;
        public bool JustClearedFirstStageFirstTime;
        public bool ExitWorkshopToLevelSelect;
        public bool ExitToMainMenuGameModeSelection;
        public bool ExitBlacksmithToMainMenuGameModeSelection;

        /// <summary>Seconds spent in the current stage; the Stage context counts it.</summary>
        public float TimeInLevel;

        /// <summary>Seconds the title theme plays on the press-start screen before the opening runs.</summary>
        public float TitleScreenMusicDuration = 60f;

        /// <summary>Which custom weapons the blacksmith shows; changing it refreshes the weapon list.</summary>
        public WeaponBlacksmithSetting BlacksmithSettings
        {
            get { return _blacksmithSettings; }
            set
            {
                if (_blacksmithSettings != value)
                {
                    _blacksmithSettings = value;
                    if (WeaponManager.Singleton.Preloaded)
                    {
                        FetchWeapons();
                    }
                }
            }
        }

        /// <summary>Challenge mode is offered when some stage is a challenge.</summary>
        public bool IsChallengeAvailable
        {
            get { return StageManager.Singleton.Stages.Any(s => s.SpeedrunIsChallenge); }
        }

        /// <summary>Context a finished or abandoned speedrun or challenge returns to.</summary>
        public string SpeedrunReturnMenuContext
        {
            get { return GameSettings.Singleton.GameContextSpeedrunMenu; }
        }

        /// <summary>Loads the weapons the first time, later reloads the custom ones under the current blacksmith setting.</summary>
        public void FetchWeapons()
        {
            if (!WeaponManager.Singleton.Preloaded)
            {
                WeaponManager.Singleton.Load();
            }
            else
            {
                WeaponManager.Singleton.BlacksmithFilterChanged();
            }
        }

        /// <summary>Starts the named music unless it already plays; every caller plays it at full volume.</summary>
        public void PlayMusic(string name, bool loop = true, bool restartIfPlaying = false, float volume = 1f)
        {
            if (!restartIfPlaying && IsCurrentMusicPlaying(name))
            {
                return;
            }
            AudioManager.Singleton.PlayMusic(new SoundID(name), loop);
        }

        /// <summary>The title theme the options chose: the alternate one once unlocked and picked, else the original or its 8-bit version.</summary>
        public void PlayTitleScreenMusic()
        {
            string music = SettingsSaveGame.StaticIsUsingAlternateTitleScreenMusic ? TITLE_SCREEN_MUSIC_ALTERNATE
                : SettingsSaveGame.StaticIsUsing8BitMusic ? TITLE_SCREEN_MUSIC_8BIT : TITLE_SCREEN_MUSIC;
            PlayMusic(music, true, false);
        }

        public bool IsCurrentMusicPlaying(string name)
        {
            SoundID current = AudioManager.Singleton.CurrentMusic;
            return current != null && string.Equals(current.ID, name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
