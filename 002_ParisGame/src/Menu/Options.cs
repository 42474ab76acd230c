/*
 * Fills a selection menu with option rows and binds each row to a callback that writes the chosen
 * index straight into the audio manager, renderer, localisation manager, saved settings or game
 * info, then sets HaveChanged. Init must run before SetupOptions, because AddOptionsItem copies
 * the arrow textures into each new row. Tick compares the renderer's fullscreen flag with
 * WasRendererFullScreen to catch window-mode changes made outside the menu, and
 * WindowModeChangedExternally resyncs the rows. ResetToDefaults writes to rows that SetupOptions
 * creates only in the MainMenu scheme, and its menu row exists only there.
 */
using System;
using System.Linq;
using Paris.Engine.Audio;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;
using Paris.Engine.Menu.Control;
using Paris.Engine.System.Helper;
using Paris.Engine.System.Localisation;
using Paris.Game.Menu.Control;
using Paris.System.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Data;
using Paris.Engine.System.Input;
using Paris.Game.HUD;

namespace Paris.Game.Menu
{
    public class Options
    {
        /// <summary>
        /// MainMenu adds the blacksmith, title music, 8-bit music, controls and reset rows after
        /// the common ones; PauseMenu gets only the common rows.
        /// </summary>
        public enum MenuSchemes
        {
            MainMenu,
            PauseMenu
        }

        /// <summary>
        /// Records the current fullscreen state so the first Tick does not see a change, and loads
        /// the arrow textures that AddOptionsItem hands to every row.
        /// </summary>
        public void Init()
        {
            WasRendererFullScreen = Renderer.Singleton.Fullscreen;

            _arrowLeftTexture = GameContextManager.Singleton.LoadContent<Texture2D>("HUD\\ArrowLeft");
            _arrowRightTexture = GameContextManager.Singleton.LoadContent<Texture2D>("HUD\\ArrowRight");
        }

        /// <summary>
        /// Runs each frame; a mismatch means the renderer's mode changed without going through
        /// WindowModeChanged, which keeps WasRendererFullScreen in step itself.
        /// </summary>
        public void Tick(float deltaTime)
        {
            var rend = Renderer.Singleton;
            if (rend.Fullscreen != WasRendererFullScreen)
            {
                WindowModeChangedExternally();
            }
        }

        /// <summary>
        /// Set by every change callback and by the resync and reset methods; nothing in this class
        /// clears it.
        /// </summary>
        public bool HaveChanged { get; set; }
        public bool WasRendererFullScreen { get; set; }

        private OptionSelectionItem _windowMode;
        private OptionSelectionItem _resolutionScale;

        private OptionSelectionItem _languageOpt;
        private OptionSelectionItem _musicVolume;
        private OptionSelectionItem _soundVolume;

        private OptionSelectionItem _titleScreenMusic;
        private OptionSelectionItem _music8bitSetting;

        private OptionSelectionItem _vibration;
        private OptionSelectionItem _displayFilter;

        private OptionSelectionItem _blacksmith;

        private TextSelectionItem _buttonConfig;
        private TextSelectionItem _resetToDefaults;
        public Action<SelectionItem> ButtonConfigSelected { get; set; }
        public Action<SelectionItem> ResetToDefaultsSelected { get; set; }

        private Texture2D _arrowLeftTexture;
        private Texture2D _arrowRightTexture;

        public MenuController CurrentController { get; set; }

        /// <summary>
        /// Adds a row with the shared font, width 166, colours and arrows, and returns it typed as
        /// OptionSelectionItem so callers can add choices and a callback.
        /// </summary>
        private OptionSelectionItem AddOptionsItem(SelectionMenuControl selectionControl, LocID locID)
        {
            return ((OptionSelectionItem)selectionControl.Add(new OptionSelectionItem(
                locID, MainMenu.MENU_FONT, 166, PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled)
            {
                ArrowLeftTexture = _arrowLeftTexture,
                ArrowRightTexture = _arrowRightTexture,
                ArrowLeftColor = PanzerPaladinColors.ArrowLeftColor,
                ArrowRightColor = PanzerPaladinColors.ArrowRightColor
            }));
        }
        /// <summary>
        /// Clears the control first, so calling this again rebuilds the rows rather than appending
        /// duplicates; row order here is the order shown.
        /// </summary>
        public void SetupOptions(MenuSchemes menuScheme, SelectionMenuControl selectionControl)
        {
            var renderer = Renderer.Singleton;

            selectionControl.Clear();

            _languageOpt = AddOptionsItem(selectionControl, new LocID("mnuLanguage"));
            foreach (LocManager.LanguageInfo languageInfo in LocManager.Singleton.LanguageList)
            {
                _languageOpt.AddOption(languageInfo.LanguageName);
            }
            // The row index is the position in LanguageList, and LanguageChanged writes that index
            // back to CurrentLanguage.
            _languageOpt.Value = LocManager.Singleton.CurrentLanguage;
            _languageOpt.OptionChangedCallback = LanguageChanged;
            _musicVolume = AddOptionsItem(selectionControl, new LocID("mnuMusicVolume"));
            _soundVolume = AddOptionsItem(selectionControl, new LocID("mnuSoundVolume"));
            // Adds 21 choices, "0" to "100" in steps of 5, so choice index times 5 is the
            // percentage.
            for (int i = 0; i <= 100; i += 5)
            {
                _musicVolume.AddOption(i.ToString());
                _soundVolume.AddOption(i.ToString());
            }
            // Volume is mapped to an index by rounding the percentage up, then integer-dividing by
            // 5: a volume of 0.47 gives ceil(47) = 47, then 47 / 5 = 9, shown as "45".
            _musicVolume.Value = (int)Math.Ceiling(AudioManager.Singleton.MusicVolume * 100f) / 5;
            _soundVolume.Value = (int)Math.Ceiling(AudioManager.Singleton.SoundVolume * 100f) / 5;
            _musicVolume.OptionChangedCallback = MusicVolumeChanged;
            _soundVolume.OptionChangedCallback = SoundVolumeChanged;

            // Volume rows stop at 0 and 100 rather than cycling past the ends.
            _musicVolume.ValuesWrapAround = false;
            _soundVolume.ValuesWrapAround = false;

            _vibration = AddOptionsItem(selectionControl, new LocID("mnuVibration"));
            _vibration.AddOption(new LocID("mnuOn"));
            _vibration.AddOption(new LocID("mnuOff"));
            // Index 0 is On, so the saved flag maps to 0 when true and 1 when false;
            // VibrationChanged reverses this.
            _vibration.Value = SettingsSaveGame.StaticVibration ? 0 : 1;
            _vibration.OptionChangedCallback = VibrationChanged;

            _displayFilter = AddOptionsItem(selectionControl, new LocID("mnuDisplayFilter"));
            _displayFilter.AddOption(new LocID("mnuOff"));
            _displayFilter.AddOption(new LocID("mnuDisplayFilterCRT"));
            _displayFilter.AddOption(new LocID("mnuDisplayFilterCRTCurve"));
            // The saved filter number is used directly as the index: 0 off, 1 CRT, 2 CRT with
            // curve.
            _displayFilter.Value = SettingsSaveGame.StaticDisplayFilterType;
            _displayFilter.OptionChangedCallback = DisplayFilterChanged;

            _windowMode = AddOptionsItem(selectionControl, new LocID("mnuWindowMode"));
            _resolutionScale = AddOptionsItem(selectionControl, new LocID("mnuResolutionScale"));
            _windowMode.AddOption(new LocID("mnuFullScreen"));
            _windowMode.AddOption(new LocID("mnuWindowed"));
            // Index 0 is full screen and 1 is windowed, matching the test in WindowModeChanged.
            _windowMode.Value = renderer.Fullscreen ? 0 : 1;
            _windowMode.OptionChangedCallback = WindowModeChanged;

            // Links the scale row to the window-mode row so the window-mode callbacks can reach it
            // through Tag.
            _windowMode.Tag = _resolutionScale;

            // The largest whole multiple of the game resolution that fits the display on both
            // axes: for example a 1920×1080 display and a 480×270 game resolution give min(4, 4) =
            // 4.
            int maxGameScale = Math.Min((int)(renderer.GraphicsDevice.Adapter.CurrentDisplayMode.Width / EngineSettings.Singleton.GameResolution.X),
                (int)(renderer.GraphicsDevice.Adapter.CurrentDisplayMode.Height / EngineSettings.Singleton.GameResolution.Y));
            // Adds "1x" up to the maximum, so index i means scale i + 1; when the display is
            // smaller than the game resolution no choices are added.
            for (int i = 0; i < maxGameScale; ++i)
                _resolutionScale.AddOption(((int)(i + 1)) + "x");

            // Clamps the current scale into the offered range before turning it into a zero-based
            // index.
            _resolutionScale.Value = (int)ParisMath.Clamp(renderer.GameScale, 1, maxGameScale) - 1;
            _resolutionScale.OptionChangedCallback = ResolutionScaleChanged;
            // Scale only applies to windowed mode, so the row starts disabled in full screen.
            _resolutionScale.Disabled = renderer.Fullscreen;

            if (menuScheme == MenuSchemes.MainMenu)
            {
                //blacksmith's reward
                _blacksmith = AddOptionsItem(selectionControl, new LocID("mnuBlacksmithFilter"));
                // Enum.GetNames lists names in value order and the index is cast to and from
                // WeaponBlacksmithSetting, so row and enum match while the enum's values run 0, 1,
                // 2 and so on.
                foreach (string name in Enum.GetNames(typeof(WeaponBlacksmithSetting)))
                {
                    _blacksmith.AddOption(new LocID("mnuBSSet" + name));
                }
                _blacksmith.Value = (int)GameInfo.Singleton.BlacksmithSettings;
                _blacksmith.OptionChangedCallback = BlacksmithChanged;
                // The row is still built and bound, only hidden, when parental control does not
                // allow online interaction.
                _blacksmith.Hidden = !ParentalControl.AllowOnlineInteraction();

                //title screen music
                _titleScreenMusic = AddOptionsItem(selectionControl, new LocID("mnuTitleScreenMusic"));
                _titleScreenMusic.AddOption(new LocID("mnuTitleScreenOriginal"));
                _titleScreenMusic.AddOption(new LocID("mnuTitleScreenPowerglove"));
                // Index 1 selects the alternate track; TitleScreenMusicChanged treats any non-zero
                // index as alternate.
                _titleScreenMusic.Value = SettingsSaveGame.StaticIsUsingAlternateTitleScreenMusic ? 1 : 0;
                _titleScreenMusic.OptionChangedCallback = TitleScreenMusicChanged;
                _titleScreenMusic.Disabled = !GameUserSave.Singleton.HasUnlockedAlternateTitleScreenMusic;

                // Without challenge availability this row is never created and _music8bitSetting
                // keeps its earlier value.
                if (GameInfo.Singleton.IsChallengeAvailable)
                {
                    _music8bitSetting = AddOptionsItem(selectionControl, new LocID("mnuMusicType"));
                    _music8bitSetting.AddOption(new LocID("mnuTitleScreenOriginal"));
                    _music8bitSetting.AddOption(new LocID("mnu8bit"));
                    _music8bitSetting.Value = SettingsSaveGame.StaticIsUsing8BitMusic ? 1 : 0;
                    _music8bitSetting.OptionChangedCallback = Music8BitSettingChanged;
                }

                //customize buttons
                _buttonConfig = (TextSelectionItem)selectionControl.Add(new TextSelectionItem(new LocID("mnuCustomizeControls"), MainMenu.MENU_FONT, PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled));
                // The delegate reads ButtonConfigSelected when the row is chosen, so a handler
                // assigned after SetupOptions is still used, and an unset handler does nothing.
                _buttonConfig.SelectCallback = delegate (SelectionItem item) { ButtonConfigSelected?.Invoke(item); };

                //reset to defaults
                _resetToDefaults = (TextSelectionItem)selectionControl.Add(new TextSelectionItem(new LocID("mnuResetToDefaults"), MainMenu.MENU_FONT, PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled));
                _resetToDefaults.SelectCallback = delegate (SelectionItem item) { ResetToDefaultsSelected?.Invoke(item); };
            }
        }

        /// <summary>
        /// Brings the window-mode and scale rows in line with the renderer after an outside change.
        /// In windowed mode the scale row is set from WindowedGameScale, so a scale of 3 selects
        /// index 2.
        /// </summary>
        public void WindowModeChangedExternally()
        {
            _windowMode.Value = Renderer.Singleton.Fullscreen ? 0 : 1;

            if (!Renderer.Singleton.Fullscreen) // not set by change callback
            {
                (_windowMode.Tag as OptionSelectionItem).Value = (int)Renderer.Singleton.WindowedGameScale - 1;
            }
            (_windowMode.Tag as OptionSelectionItem).Disabled = Renderer.Singleton.Fullscreen;

            // Updating the stored state stops Tick from calling this again on every following
            // frame.
            WasRendererFullScreen = Renderer.Singleton.Fullscreen;

            HaveChanged = true;
        }

        /// <summary>
        /// Applies the chosen window mode and keeps the scale row and WindowedGameScale in step
        /// across the switch.
        /// </summary>
        public void WindowModeChanged(SelectionItem selection)
        {
            var renderer = Renderer.Singleton;

            OptionSelectionItem optionSelectionItem = (OptionSelectionItem)selection;

            // Checked before the mode changes: when leaving windowed mode, the scale row's choice
            // is saved to WindowedGameScale so it survives the time spent in full screen.
            if (!renderer.Fullscreen) // not set by change callback
            {
                renderer.WindowedGameScale = (float)((optionSelectionItem.Tag as OptionSelectionItem).Value + 1);
            }

            // After this line the renderer's flag is the new mode, so the following checks see the
            // target state.
            renderer.Fullscreen = optionSelectionItem.Value == 0;

            if (!renderer.Fullscreen)
            {
                (optionSelectionItem.Tag as OptionSelectionItem).Value = (int)renderer.WindowedGameScale - 1;
            }

            (optionSelectionItem.Tag as OptionSelectionItem).Disabled = renderer.Fullscreen;

            AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);

            // Recording the new state here keeps Tick from treating this menu-made change as an
            // outside one.
            WasRendererFullScreen = Renderer.Singleton.Fullscreen;

            HaveChanged = true;
        }

        /// <summary>
        /// Turns the chosen index into a whole scale, for example index 2 into 3x, and resizes the
        /// back buffer to game resolution times that scale.
        /// </summary>
        public void ResolutionScaleChanged(SelectionItem selection)
        {
            OptionSelectionItem optionSelectionItem = (OptionSelectionItem)selection;

            var rend = Renderer.Singleton;
            rend.WindowedGameScale = (optionSelectionItem.Value + 1);
            rend.GameScale = rend.WindowedGameScale;

            rend.GraphicsMgr.PreferredBackBufferWidth = (int)(EngineSettings.Singleton.GameResolution.X * rend.GameScale);
            rend.GraphicsMgr.PreferredBackBufferHeight = (int)(EngineSettings.Singleton.GameResolution.Y * rend.GameScale);
            // ApplyChanges comes before SetViewport so the viewport is set up for the resized back
            // buffer.
            rend.GraphicsMgr.ApplyChanges();

            rend.SetViewport();

            AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);

            HaveChanged = true;
        }

        public void MusicVolumeChanged(SelectionItem selection)
        {
            OptionSelectionItem optionSelectionItem = (OptionSelectionItem)selection;
            // Inverse of the mapping in SetupOptions: index 9 gives 9 * 5 / 100 = 0.45. No
            // feedback sound is played for music.
            AudioManager.Singleton.MusicVolume = optionSelectionItem.Value * 5.0f / 100.0f;

            HaveChanged = true;
        }

        public void SoundVolumeChanged(SelectionItem selection)
        {
            OptionSelectionItem optionSelectionItem = (OptionSelectionItem)selection;
            AudioManager.Singleton.SoundVolume = optionSelectionItem.Value * 5.0f / 100.0f;

            // The select sound plays after the new sound volume has been set.
            AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);

            HaveChanged = true;
        }

        public void TitleScreenMusicChanged(SelectionItem selection)
        {
            OptionSelectionItem optionSelectionItem = (OptionSelectionItem)selection;
            SettingsSaveGame.StaticIsUsingAlternateTitleScreenMusic = optionSelectionItem.Value != 0;

            // start/stop the music right away
            GameInfo.Singleton.PlayTitleScreenMusic();

            HaveChanged = true;
        }

        public void Music8BitSettingChanged(SelectionItem selection)
        {
            OptionSelectionItem optionSelectionItem = (OptionSelectionItem)selection;
            SettingsSaveGame.StaticIsUsing8BitMusic = optionSelectionItem.Value != 0;

            // The title track is restarted only while the original title music is chosen.
            if (!SettingsSaveGame.StaticIsUsingAlternateTitleScreenMusic)
            {
                GameInfo.Singleton.PlayTitleScreenMusic();
            }

            HaveChanged = true;
        }

        public void VibrationChanged(SelectionItem selection)
        {
            OptionSelectionItem optionSelectionItem = (OptionSelectionItem)selection;
            // Index 0 means On, so vibration is enabled exactly when the index is 0.
            SettingsSaveGame.StaticVibration = optionSelectionItem.Value == 0;

            // Applies the setting to four rumble slots, numbered 0 to 3.
            for (int i = 0; i < 4; ++i)
            {
                InputManager.Singleton.AllowRumble[i] = SettingsSaveGame.StaticVibration;
            }

            if (CurrentController != null)
            {
                // Gives the controller in use a short rumble as feedback; skipped when no
                // controller has been assigned.
                InputManager.Singleton.SetRumble(CurrentController.GetControllerType(), 0.8f, 0.8f, 0.2f);
            }

            AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);

            HaveChanged = true;
        }

        public void DisplayFilterChanged(SelectionItem selection)
        {
            OptionSelectionItem optionSelectionItem = (OptionSelectionItem)selection;
            // The index is stored as the filter number and applied at once.
            SettingsSaveGame.StaticDisplayFilterType = optionSelectionItem.Value;

            GameContextManager.Singleton.ApplyDisplayFilter(SettingsSaveGame.StaticDisplayFilterType);

            AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);

            HaveChanged = true;
        }

        public void BlacksmithChanged(SelectionItem selection)
        {
            OptionSelectionItem optionSelectionItem = (OptionSelectionItem)selection;
            GameInfo.Singleton.BlacksmithSettings = (WeaponBlacksmithSetting)optionSelectionItem.Value;

            AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);

            HaveChanged = true;
        }

        public void LanguageChanged(SelectionItem selection)
        {
            OptionSelectionItem optionSelectionItem = (OptionSelectionItem)selection;
            // The index is the position in LanguageList, as filled in SetupOptions.
            LocManager.Singleton.CurrentLanguage = optionSelectionItem.Value;

            AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);

            HaveChanged = true;
        }

        /// <summary>
        /// Restores defaults in the renderer, audio, saved settings, game info and language, then
        /// sets the rows from those stored values.
        /// </summary>
        public void ResetToDefaults()
        {
            var renderer = Renderer.Singleton;

            // One step below the largest fitting scale, but at least 1: a maximum of 4 gives 3,
            // and a maximum of 1 gives max(0, 1) = 1.
            int defaultScale = Math.Max(Math.Min((int)(renderer.GraphicsDevice.Adapter.CurrentDisplayMode.Width / EngineSettings.Singleton.GameResolution.X),
                (int)(renderer.GraphicsDevice.Adapter.CurrentDisplayMode.Height / EngineSettings.Singleton.GameResolution.Y)) - 1, 1);

            Renderer.Singleton.WindowedGameScale = defaultScale;
            // The scale row is zero-based, so scale 3 is index 2.
            _resolutionScale.Value = defaultScale - 1;

            //reset audio
            AudioManager.Singleton.MusicVolume = EngineSettings.Singleton.DefaultMusicVolume;
            AudioManager.Singleton.SoundVolume = EngineSettings.Singleton.DefaultSoundVolume;

            SettingsSaveGame.StaticVibration = true;
            SettingsSaveGame.StaticDisplayFilterType = 0;

            GameContextManager.Singleton.ApplyDisplayFilter(SettingsSaveGame.StaticDisplayFilterType);

            GameInfo.Singleton.BlacksmithSettings = WeaponBlacksmithSetting.TributeApproved;

            // Language 0 is the first entry of LanguageList.
            LocManager.Singleton.CurrentLanguage = 0;

            //redo all values to reflect the change
            _musicVolume.Value = (int)Math.Ceiling(AudioManager.Singleton.MusicVolume * 100f) / 5;
            _soundVolume.Value = (int)Math.Ceiling(AudioManager.Singleton.SoundVolume * 100f) / 5;
            _vibration.Value = SettingsSaveGame.StaticVibration ? 0 : 1;
            _displayFilter.Value = SettingsSaveGame.StaticVibration ? 0 : 1;
            _blacksmith.Value = (int)GameInfo.Singleton.BlacksmithSettings;
            _languageOpt.Value = LocManager.Singleton.CurrentLanguage;

            HaveChanged = true;
        }
    }
}
