using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Game.Controller;
using Paris.Game.Data;
using Paris.Game.Effects;
using Paris.Game.HUD;
using Paris.Game.Recorder;
using Paris.Game.System;

namespace Paris.Game
{
    /// <summary>
    /// The game's context manager: loads the game settings and the saves, gives players the game's
    /// controller, and keeps the loading cutscene, palette shift and display filter that contexts ask for.
    /// </summary>
    public class GameContextManager : ContextManager
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        public const string GAME_SETTINGS_PATH = "Settings\\GameSettings";
        public const string PALETTE_FLASH_SHADER_PATH = "Shaders\\PaletteFlash";
        /// <summary>Save slots each player has.</summary>
        public const int SAVE_SLOTS_PER_PLAYER = 4;

        private PaletteFlashShader _paletteFlashShader;

        public static new GameContextManager Singleton
        {
            get { return ContextManager.Singleton as GameContextManager; }
        }

        /// <summary>What the next stage load shows while it loads.</summary>
        public GameLoadingCutscene LoadingCutscene { get; private set; }

        /// <summary>Set when the player skipped the level intro; the Paladin then lands at once.</summary>
        public bool SkippedLevelIntro { get; set; }

        public int DisplayFilterType { get; private set; }

        /// <summary>Colour added to the palette by a GameGoblin code; null when none.</summary>
        public Color? PaletteShiftColor { get; private set; }

        public PaletteFlashShader PaletteFlashShader
        {
            get
            {
                if (_paletteFlashShader == null)
                {
                    _paletteFlashShader = new PaletteFlashShader(PALETTE_FLASH_SHADER_PATH);
                    _paletteFlashShader.Load();
                }
                return _paletteFlashShader;
            }
        }

        public GameContextManager()
        {
            PlayerManager.Singleton.CreateController = input => new GamePlayerController { ControllerType = input };
        }

        /// <summary>
        /// Reads the game settings, registers the settings, user and slot saves, fetches the weapons (the
        /// players and checkpoints of every stage wait for them), and switches to the settings' entry
        /// point context.
        /// </summary>
        public void Start()
        {
            GameSettings.Singleton = LoadContent<GameSettings>(GAME_SETTINGS_PATH, true, false);
            SaveSystemBase saves = SaveSystemBase.Singleton;
            saves.Add(new SettingsSaveGame());
            saves.Add(new GameUserSave());
            int players = EngineSettings.Singleton != null ? Math.Max(EngineSettings.Singleton.MaxPlayers, 1) : 1;
            for (int player = 0; player < players; player++)
            {
                for (int slot = 0; slot < SAVE_SLOTS_PER_PLAYER; slot++)
                {
                    saves.GetSaveOfType<SaveGame>(player, (SaveSlot)slot);
                }
            }
            GameInfo.Singleton.FetchWeapons();
            SwitchToContext(GameSettings.Singleton.GameContextEntryPoint);
        }

        public void SetLoadingCutscene(GameLoadingCutscene loadingCutscene)
        {
            LoadingCutscene = loadingCutscene;
            _log.Info("Loading cutscene: {0}", loadingCutscene);
        }

        public void ApplyDisplayFilter(int filterType)
        {
            if (DisplayFilterType != filterType)
            {
                DisplayFilterType = filterType;
                _log.Info("Display filter: {0}", filterType);
            }
        }

        public void PaletteShift(byte red, byte green, byte blue)
        {
            PaletteShiftColor = new Color(red, green, blue);
            _log.Info("Palette shift: {0} {1} {2}", red, green, blue);
        }

        public void PaletteUnshift()
        {
            if (PaletteShiftColor.HasValue)
            {
                PaletteShiftColor = null;
                _log.Info("Palette shift removed");
            }
        }

        /// <summary>
        /// The recorder runs first, so replayed input is in place before the context ticks; then the
        /// context, the tournament's fight timer, and the debug cheat menu while open.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            RecorderManager.Singleton.Tick(deltaTime);
            base.Tick(deltaTime);
            if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
            {
                TournamentManager.Singleton.Tick(deltaTime);
            }
            CheatManager.Singleton.Tick(deltaTime);
        }

        /// <summary>The recorder's run timer and ghost gauge go over the context, the cheat menu over all.</summary>
        public override void Render()
        {
            base.Render();
            if (RecorderManager.Singleton.RecorderMode != RecorderManager.RecorderModeType.None)
            {
                RecorderManager.Singleton.Recorder.Render();
            }
            CheatManager.Singleton.Render();
        }
    }
}
