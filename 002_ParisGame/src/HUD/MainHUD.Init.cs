/*
 * Sets up the in-game HUD once per level. It loads three menu assets (the HUD, the pause menu and
 * the game-over screen) and initialises each one. It then finds their controls by name and casts
 * each to its expected type, so a control with another type throws InvalidCastException here.
 * Start positions and widths are recorded for later animations, and the handlers for four state
 * machines are registered. Pause and game-over entries are built from enum values, with labels and
 * the pause layout chosen from the game mode and replay state. Finally, a free list of
 * weapon-added data is filled.
 */
using System;
using Paris.Engine;
using Paris.Engine.Menu.Control;
using Paris.Engine.Scene.HUD;
using Paris.Engine.System.Localisation;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Data;
using Paris.Engine.Graphics.Shaders;
using Paris.Engine.Audio;
using Paris.System.FSM;
using Paris.Engine.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Game.Menu;
using static Paris.Game.Menu.Options;
using Paris.Game.Menu.Control;
using Paris.Engine.Menu;
using Paris.Game.Recorder;
using Paris.Engine.System;

namespace Paris.Game.HUD
{
	public partial class MainHUD : GameHUD
	{
		override public void Init()
		{

            // In the editor nothing below runs, so none of the fields it assigns are set.
            if (ContextManager.Singleton.EditorMode) // Instanced in the editor, bypass
            {
                return;
            }

            // Content loads and the base HUD setup run only after this call returns for the
            // PostLevel preloading state.
            ContextManager.Singleton.WaitUntilPoolManagerIsInitialized(ContextManager.PreloadingState.PostLevel);

			base.Init();

            //**********************************************
            // Top-level assets
            _weaponHUDSelected = ContextManager.Singleton.LoadContent<Texture2D>("HUD\\WeaponSelectionActive");
            // Both textures are loaded up front, so switching between selected and unselected
            // weapon states needs no further loads.
            _weaponHUDUnselected = ContextManager.Singleton.LoadContent<Texture2D>("HUD\\WeaponSelectionInactive");

			// Every later lookup on _hud depends on this load and the Init call that follows it.
			_hud = ContextManager.Singleton.LoadContent<GameMenu>("Menu\\Project\\HUD");
			_hud.Init();
            // The button display is anchored from the bottom-right of the game resolution, e.g. a
            // 320×180 resolution gives an anchor of (311, 174). Its labels are lower case.
            SetupButtonDisplay(EngineSettings.Singleton.GameResolution + new Vector2(-9.0f, -6.0f), TextCase.Lower);
            // The nine-patch background is handed to ButtonDisplay, which gets a 2-pixel downward
            // shift and a 1-pixel shorter size. The background starts hidden.
            NinePatchControl buttonDisplayBackground = (NinePatchControl) _hud.GetGameObjectByName("ButtonDisplayBackground");
            ButtonDisplay.Background = buttonDisplayBackground;
            ButtonDisplay.BackgroundPositionOffset = new Point(0, 2);
            ButtonDisplay.BackgroundSizeOffset = new Point(0, -1);
            ButtonDisplay.TextColor = PanzerPaladinColors.TextDeselected;
            buttonDisplayBackground.Visible = false;

            //**********************************************
            // Weapon
            _weaponGroup = (GroupControl)_hud.GetGameObjectByName("WeaponInfo");
            _weaponBackground = (AnimatedObjectControl)_hud.GetGameObjectByName("WeaponBackground");
            // Animation messages from the weapon background reach
            // WeaponBackgroundAnimMessageTriggered. Each call to Init adds another subscription to
            // this event.
            _weaponBackground.Animator.AnimMessageTriggered += WeaponBackgroundAnimMessageTriggered;

            _weaponType = (AnimatedObjectControl)_hud.GetGameObjectByName("WeaponType");
            _weaponSpellTopBar = (ColoredBoxControl)_hud.GetGameObjectByName("WeaponSpellTopBar");
            _weaponSpell = (MenuTextControl)_hud.GetGameObjectByName("WeaponSpellName");
            // The spell name and its title start hidden, so the weapon info can show them later
            // without a flash of stale text.
            _weaponSpell.Visible = false;
            _weaponSpellTitle = (MenuTextControl)_hud.GetGameObjectByName("WeaponSpell");
            _weaponSpellTitle.Visible = false;
            if (!ContextManager.Singleton.EditorMode)
            {
                // Two gradient presets are created for the weapon text: yellow to near-white and
                // orange to yellow, both with a gradient position of 3.
                _gradientFontShaderData = Renderer.Singleton.GradientFontShader.CreateData();
                _gradientFontShaderData.TextColor = PanzerPaladinColors.Yellow;
                _gradientFontShaderData.TextColor2 = PanzerPaladinColors.NearWhite;
                _gradientFontShaderData.GradientY = 3.0f;

                _gradientFontShaderDataOrange = Renderer.Singleton.GradientFontShader.CreateData();
                _gradientFontShaderDataOrange.TextColor = PanzerPaladinColors.Orange;
                _gradientFontShaderDataOrange.TextColor2 = PanzerPaladinColors.Yellow;
                _gradientFontShaderDataOrange.GradientY = 3.0f;
            }

            // The durability flash, slot dot and added-equipped icon start hidden. The gauge and
            // brackets keep the visibility set in the menu asset.
            _weaponDurabilityGroup = (GroupControl)_hud.GetGameObjectByName("WeaponDurabilityGroup");
            _weaponDurability = (AnimatedGaugeBar)_hud.GetGameObjectByName("WeaponDurability");
            _weaponDurabilityBracketLeft = (AnimatedObjectControl)_hud.GetGameObjectByName("WeaponDurabilityBracketLeft");
            _weaponDurabilityBracketRight = (AnimatedObjectControl)_hud.GetGameObjectByName("WeaponDurabilityBracketRight");
            _weaponDurabilityFlash = (AnimatedObjectControl)_hud.GetGameObjectByName("WeaponDurabilityFlash");
            _weaponDurabilityFlash.Visible = false;
            _weaponSlotDot = (AnimatedObjectControl)_hud.GetGameObjectByName("WeaponSlotDot");
            _weaponSlotDot.Visible = false;
            _weaponAddedEquipped = (AnimatedObjectControl)_hud.GetGameObjectByName("WeaponAddedEquipped");
            _weaponAddedEquipped.Visible = false;

            // The weapon HUD machine is initialised before its states are added. Each state is a
            // handler method of this class, covering hidden, a three-step appearing sequence,
            // shown and disappearing.
            _fsmWeaponHUD.Init();
            _fsmWeaponHUD.AddState(new FSM.State(WeaponHUDStateHidden));
            _fsmWeaponHUD.AddState(new FSM.State(WeaponHUDStateAppearingIntro));
            _fsmWeaponHUD.AddState(new FSM.State(WeaponHUDStateAppearingFillBar));
            _fsmWeaponHUD.AddState(new FSM.State(WeaponHUDStateAppearingShowSlotDots));
            _fsmWeaponHUD.AddState(new FSM.State(WeaponHUDStateShown));
            _fsmWeaponHUD.AddState(new FSM.State(WeaponHUDStateDisappearing));

            //**********************************************
            // Player
            _playerGroup = (GroupControl) _hud.GetGameObjectByName("PlayerInfo");
            _squireEnergy = (AnimatedGaugeBar) _hud.GetGameObjectByName("SquireEnergy");
			
			_paladinEnergy = (AnimatedGaugeBar) _hud.GetGameObjectByName("PaladinEnergy");
            // The original gauge width is kept so later changes to the paladin gauge can be
            // measured against it. The flag starts false until that change has been applied.
            _paladinEnergyInitialWidth = _paladinEnergy.Width;
            _paladinEnergyUpdated = false;
			
            _playerPortrait = (AnimatedObjectControl) _hud.GetGameObjectByName("PlayerPortrait");

            _squireName = (AnimatedObjectControl) _hud.GetGameObjectByName("SquireName");
            // Initial positions of the names, brackets and lives counters are copies of Position2D
            // taken before anything moves them, so the HUD can return them to their layout
            // positions.
            _squireNameInitialPosition = _squireName.Position2D;

			_paladinName = (AnimatedObjectControl) _hud.GetGameObjectByName("PaladinName");
			_paladinNameInitialPosition = _paladinName.Position2D;

            // Index 0 holds the left bracket and index 1 the right bracket, so both bracket arrays
            // need at least two slots.
            _squireHealthBarBrackets[0] = (AnimatedObjectControl) _hud.GetGameObjectByName("SquireHealthBarBracketLeft");
			_squireHealthBarBracketsInitialPosition[0] = _squireHealthBarBrackets[0].Position2D;
			_squireHealthBarBrackets[1] = (AnimatedObjectControl) _hud.GetGameObjectByName("SquireHealthBarBracketRight");
			_squireHealthBarBracketsInitialPosition[1] = _squireHealthBarBrackets[1].Position2D;

			_paladinHealthBarBrackets[0] = (AnimatedObjectControl) _hud.GetGameObjectByName("PaladinHealthBarBracketLeft");
			_paladinHealthBarBracketsInitialPosition[0] = _paladinHealthBarBrackets[0].Position2D;
			_paladinHealthBarBrackets[1] = (AnimatedObjectControl) _hud.GetGameObjectByName("PaladinHealthBarBracketRight");
			_paladinHealthBarBracketsInitialPosition[1] = _paladinHealthBarBrackets[1].Position2D;
			// The upgraded bracket positions start as a copy of the initial ones. Until other code
			// changes them, an upgrade leaves the brackets where they were.
			Array.Copy(_paladinHealthBarBracketsInitialPosition, _paladinHealthBarBracketsUpgradedPosition,
				_paladinHealthBarBracketsInitialPosition.Length);

			_squireLives = (FloatTextControl)_hud.GetGameObjectByName("SquireLives");
			_squireLivesInitialPosition = _squireLives.Position2D;

			_paladinLives = (FloatTextControl) _hud.GetGameObjectByName("PaladinLives");
			_paladinLivesInitialPosition = _paladinLives.Position2D;

			// The ToArms graphic starts hidden and its delay timer starts at zero.
			_toArms = (AnimatedObjectControl) _hud.GetGameObjectByName("ToArms");
			_toArms.Visible = false;
			_toArmsDelayTimer = 0.0f;

            _checkPointActivateMessage = (CheckpointHUDMessageControl)_hud.GetGameObjectByName("CheckpointActivateHUDMessageControl");

            _checkPointDeactivateMessage = (CheckpointHUDMessageControl)_hud.GetGameObjectByName("CheckpointDeactivateHUDMessageControl");
            // The deactivate message reuses the activate control type but is recoloured:
            // deselected text while shown and selected text as it disappears.
            _checkPointDeactivateMessage.MainColor = PanzerPaladinColors.TextDeselected;
            _checkPointDeactivateMessage.FlashOutlineColor2 = PanzerPaladinColors.TextDeselected; // no second color
            _checkPointDeactivateMessage.DisappearColor = PanzerPaladinColors.TextSelected;

            _spiritMessage = (CheckpointHUDMessageControl)_hud.GetGameObjectByName("SpiritHUDMessageControl");
            _endgameChoiceMessage = (CheckpointHUDMessageControl)_hud.GetGameObjectByName("EndgameChoiceHUDMessageControl");

            _gameGoblinIcon = (AnimatedObjectControl)_hud.GetGameObjectByName("GameGoblinIcon");
            _gameGoblinIcon.Visible = false;

			// The animation path must be set before Init, because Init uses it to prepare the
			// weapon outro animation.
			_weaponOutroAnim.AnimationSetPath = WEAPON_OUTRO_ANIMATION_PATH;
			_weaponOutroAnim.Init();
            
            //**********************************************
            // Tutorial
			_tutorialGroup = (GroupControl)_hud.GetGameObjectByName("Tutorial");
			// The tutorial text is built against _hud, and its four-state machine covers hidden,
			// intro, display and outro.
			_tutorialText = new TextWithCursor(_hud);

			_fsmTutorial.Init();
			_fsmTutorial.AddState(new FSM.State(TutorialStateHidden));
			_fsmTutorial.AddState(new FSM.State(TutorialStateIntro));
			_fsmTutorial.AddState(new FSM.State(TutorialStateDisplay));
			_fsmTutorial.AddState(new FSM.State(TutorialStateOutro));

            //**********************************************
            // Boss
            _bossGroup = (GroupControl)_hud.GetGameObjectByName("BossInfo");
            // The boss panel starts hidden with an empty name, its state set to Hidden and its
            // timer at zero. The siren sound ID is created once here for later playback.
            _bossGroup.Visible = false;
            _bossName = (MenuTextControl)_hud.GetGameObjectByName("BossName");
            _bossName.Text.ID = "";
            _bossEnergy = (AnimatedGaugeBar)_hud.GetGameObjectByName("BossEnergy");
            _bossHUDState = BossHUDStates.Hidden;
            _bossHUDTimer = 0.0f;

            _bossWarning = (AnimatedObjectControl)_hud.GetGameObjectByName("BossWarning");
            _bossWarning.Visible = false;
            _bossWarningSound = new SoundID("BossWarningSiren");

            //**********************************************
            // Status Effect Icon
            _statusEffectIcon = (AnimatedObjectControl)_hud.GetGameObjectByName("StatusIcon");
            // The status icon starts hidden. Its machine has hidden, shown, flipping and blinking
            // states.
            _statusEffectIcon.Visible = false;

            _fsmStatusEffectIcon.Init();
            _fsmStatusEffectIcon.AddState(new FSM.State(StatusEffectIconStateHidden));
            _fsmStatusEffectIcon.AddState(new FSM.State(StatusEffectIconStateShown));
            _fsmStatusEffectIcon.AddState(new FSM.State(StatusEffectIconStateFlipping));
            _fsmStatusEffectIcon.AddState(new FSM.State(StatusEffectIconStateBlinking));

            //**********************************************
            // Pause menu
            _pauseMenu = ContextManager.Singleton.LoadContent<GameMenu>("Menu\\Project\\PauseMenu");
			_pauseMenu.Init();

			_pauseMenuChoices = (NinePatchControl) _pauseMenu.GetGameObjectByName("PauseMenu");
			_pauseMenuSelection = (SelectionMenuControl) _pauseMenu.GetGameObjectByName("PauseMenuSelection");

			_pauseMenuChoicesLong = (NinePatchControl)_pauseMenu.GetGameObjectByName("PauseMenuLong");
			_pauseMenuSelectionLong = (SelectionMenuControl)_pauseMenu.GetGameObjectByName("PauseMenuSelectionLong");

			_popup = (NinePatchControl) _pauseMenu.GetGameObjectByName("Popup");
            _popupDialog = (DialogControl) _pauseMenu.GetGameObjectByName("PopupDialog");
            // ClearOnDone is turned off so the popup dialog keeps its content after it finishes.
            _popupDialog.Dlg.ClearOnDone = false;
            // Stores the dialog's offset from its popup window as a vector, e.g. a dialog at (60,
            // 40) in a popup at (20, 10) gives (40, 30). The popup starts hidden and ignores any
            // text colour forced by its parent.
            _popupDialogOffsetFromWindow = _popupDialog.Position2D - _popup.Position2D;
			_popup.Visible = false;
			_popup.IgnoreParentForceTextColor = true;

			_tournamentGroup = (GroupControl)_hud.GetGameObjectByName("TournamentInfo");
            _tournamentScore = (MenuTextControl)_hud.GetGameObjectByName("ScoreValue");
			_tournamentScoreHeader = (MenuTextControl)_hud.GetGameObjectByName("ScoreHeader");
            // When a replay ghost is being played, the tournament score and its header are hidden.
            // Both time values are hidden in every case.
            if (!ContextManager.Singleton.EditorMode &&
                RecorderManager.Singleton.GhostType == RecorderManager.GhostInteractionType.ReplayGhost)
            {
                _tournamentScore.Visible = false;
                _tournamentScoreHeader.Visible = false;
            }
			_tournamentTime0 = (MenuTextControl)_hud.GetGameObjectByName("TimeValue0");
			_tournamentTime1 = (MenuTextControl)_hud.GetGameObjectByName("TimeValue1");
			_tournamentTime0.Visible = false;
			_tournamentTime1.Visible = false;
            if (!ContextManager.Singleton.EditorMode)
            {
                // This orange-to-yellow preset uses the inner-outline font shader with its 8-way
                // mode turned off.
                _innerOutlineFontShaderData = Renderer.Singleton.InnerOutlineFontShader.CreateData();
                _innerOutlineFontShaderData.TextColor = PanzerPaladinColors.Orange;
                _innerOutlineFontShaderData.TextColor2 = PanzerPaladinColors.Yellow;
                _innerOutlineFontShaderData.Is8Way = false;
            }

            // The tally machine has seven states, running from hidden through waiting, points,
            // bonus display and bonus calculation, then a final wait and done.
            _fsmTournamentTally.Init();
            _fsmTournamentTally.AddState(new FSM.State(TournamentTallyStateHidden));
            _fsmTournamentTally.AddState(new FSM.State(TournamentTallyStateWaitToStart));
			_fsmTournamentTally.AddState(new FSM.State(TournamentTallyStateShowPoints));
			_fsmTournamentTally.AddState(new FSM.State(TournamentTallyStateShowBonus));
			_fsmTournamentTally.AddState(new FSM.State(TournamentTallyStateCalculateBonus));
			_fsmTournamentTally.AddState(new FSM.State(TournamentTallyStateWaitToEnd));
			_fsmTournamentTally.AddState(new FSM.State(TournamentTallyStateDone));

			_tournamentTallyGroup = (GroupControl)_hud.GetGameObjectByName("TournamentTallyInfo");
			_tournamentTallyEnergyValue = (MenuTextControl)_hud.GetGameObjectByName("TallyEnergyValue");
			_tournamentTallyTimeValue = (MenuTextControl)_hud.GetGameObjectByName("TallyTimeValue");
			_tournamentTallyPerfectValue = (MenuTextControl)_hud.GetGameObjectByName("TallyPerfectValue");
			_tournamentTallyBonusHeader = (MenuTextControl)_hud.GetGameObjectByName("TallyBonusHeader");
			_tournamentTallyBonusValue = (MenuTextControl)_hud.GetGameObjectByName("TallyBonusValue");
			_tournamentTallySeparator = (AnimatedGaugeBar)_hud.GetGameObjectByName("TallySeparator");

			_challengeGroup = (GroupControl) _hud.GetGameObjectByName("ChallengeInfo");
			_challengeIcon = (AnimatedObjectControl) _hud.GetGameObjectByName("ChallengeIcon");
			_challengeProgress = (MenuTextControl) _hud.GetGameObjectByName("ChallengeProgress");
			_challengeGroup.Visible = false;

			//*************************
			// Options menu
			_options.Init();
			_optionsMenu = (NinePatchControl) _pauseMenu.GetGameObjectByName("OptionsMenu");
			_optionsMenu.Visible = false;
			_optionsMenuSelection = (SelectionMenuControl) _pauseMenu.GetGameObjectByName("OptionsMenuSelection");
			_options.SetupOptions(MenuSchemes.PauseMenu, _optionsMenuSelection);

		    //***********************
            // Main pause selections
		    FontID pauseMenuFont = new FontID();
		    // Replay selections are turned off during playback or while the recorder is loading,
		    // unless the player is racing a ghost.
		    bool disableAllReplaySelections =
		        (RecorderManager.Singleton.IsPlayback || RecorderManager.Singleton.Recorder.IsLoading) &&
		        !RecorderManager.Singleton.IsPlayingAgainstGhost;
		    // Stays true only when the Restart entry is kept. That decides whether the long or the
		    // short pause panel is used.
		    bool hasMoreSelections = true;

		    // Enum.GetValues returns the values in ascending numeric order, so entries are added
		    // in that order.
		    foreach (PauseMenuSelection selection in Enum.GetValues(typeof (PauseMenuSelection)))
		    {
		        string pauseMenuID = selection.ToString();

                // In Speedrun, Tournament and Challenge modes the world-map entry is relabelled as
                // "BackMenu". Its callback is unchanged.
                if (selection == PauseMenuSelection.BackWorldMap &&
                    (GameInfo.Singleton.CurrentGameMode == GameMode.Speedrun ||
                     GameInfo.Singleton.CurrentGameMode == GameMode.Tournament ||
                     GameInfo.Singleton.CurrentGameMode == GameMode.Challenge))
                {
                    pauseMenuID = "BackMenu";
                }

		        // Restart is kept only in Speedrun or Challenge mode and only when replay
		        // selections are allowed. For example, Story mode or a Speedrun playback without a
		        // ghost skips it, which selects the short panel.
		        if (selection == PauseMenuSelection.Restart &&
		            ((GameInfo.Singleton.CurrentGameMode != GameMode.Speedrun && GameInfo.Singleton.CurrentGameMode != GameMode.Challenge) ||
		             disableAllReplaySelections))
		        {
		            hasMoreSelections = false;
		            continue;
		        }

                // The label's localisation key is "mnu" plus the entry's ID, e.g. Resume gives
                // "mnuResume" and the renamed world-map entry gives "mnuBackMenu".
                TextSelectionItem selItem = new TextSelectionItem(new LocID("mnu" + pauseMenuID), pauseMenuFont,
                    PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled);
				selItem.Case = TextCase.Lower;

                switch (selection)
                {
			        case PauseMenuSelection.Resume:
			            selItem.SelectCallback = OnPauseResume;
			            selItem.SelectSound = MenuSounds.EXIT_SOUND;
			            break;
                    case PauseMenuSelection.Options:
                        selItem.SelectCallback = OnPauseOptions;
                        selItem.SelectSound = MenuSounds.CONFIRM_SOUND;
                        break;
                    // The same callback serves both cases; the label change above is the only
                    // difference between them.
                    case PauseMenuSelection.BackWorldMap: // Exit to: world map or main menu
                        selItem.SelectCallback = OnPauseBackWorldMapOrMenu;
                        selItem.SelectSound = MenuSounds.QUIT_WARNING_SOUND;
                        break;
                    case PauseMenuSelection.Restart:
                        selItem.SelectCallback = OnPauseRestart;
                        selItem.SelectSound = MenuSounds.GAME_START_SOUND;
                        break;
                    case PauseMenuSelection.Exit:
                        selItem.SelectCallback = OnPauseExit;
                        selItem.SelectSound = MenuSounds.QUIT_WARNING_SOUND;
                        break;
                }

                // The same item object goes into both selection controls, so the long and short
                // panels share its callback, sound and state.
                _pauseMenuSelection.Add(selItem);
		        _pauseMenuSelectionLong.Add(selItem);
		    }

		    // Only the chosen panel stays visible. The _active fields are the ones the rest of the
		    // HUD uses for the pause choices.
		    if (hasMoreSelections)
		    {
                _activePauseMenuChoices = _pauseMenuChoicesLong;
                _activePauseMenuSelection = _pauseMenuSelectionLong;
                _pauseMenuChoices.Visible = false;
		    }
		    else
		    {
                _activePauseMenuChoices = _pauseMenuChoices;
                _activePauseMenuSelection = _pauseMenuSelection;
                _pauseMenuChoicesLong.Visible = false;
		    }

            //***********************
            // Inventory selections
            _pauseInventory = (MenuTextureControl)_pauseMenu.GetGameObjectByName("InventoryTitle");

            _inventoryEquippedSelection = (SelectionMenuControl)_pauseMenu.GetGameObjectByName("EquippedSelection");
            _inventoryStorageSelection = (SelectionMenuControl)_pauseMenu.GetGameObjectByName("StorageSelection");

            _inventoryWeaponTypeValue = (MenuTextControl)_pauseMenu.GetGameObjectByName("TypeValue");
            _inventoryWeaponTypeIcon = (AnimatedObjectControl)_pauseMenu.GetGameObjectByName("TypeIcon");
            _inventoryDurabilityValue = (FloatTextControl)_pauseMenu.GetGameObjectByName("DurabilityValue");
            _inventoryBurdenValue = (FloatTextControl)_pauseMenu.GetGameObjectByName("BurdenValue");
            _inventoryDmgValue = (FloatTextControl)_pauseMenu.GetGameObjectByName("DamageValue");
            _inventorySpellValue = (MenuTextControl)_pauseMenu.GetGameObjectByName("SpellValue");
            _inventoryWeaponRenderer = (WeaponRendererControl)_pauseMenu.GetGameObjectByName("WeaponRenderer");
            _inventoryTotalSpiritBurden = (FloatTextControl)_pauseMenu.GetGameObjectByName("SpiritBurdenTotal");
            _inventorySpiritBurdenLevel = (MenuTextControl)_pauseMenu.GetGameObjectByName("SpiritBurdenRankingValue");
            _inventorySpiritBurdenLevelTip = (AnimatedObjectControl)_pauseMenu.GetGameObjectByName("SpiritBurdenRankingTip");
            _inventoryDangerLevel = (MenuTextControl)_pauseMenu.GetGameObjectByName("SpiritBurdenDangerLevel");

            //**********************
            // Misc
            _pauseInventoryHeader = (NinePatchControl)_pauseMenu.GetGameObjectByName("Header");
            _pauseMenuGroup = (GroupControl)_pauseMenu.GetGameObjectByName("PauseMenuGroup");
            _pauseTitle = (MenuTitleHeader)_pauseMenu.GetGameObjectByName("PauseHeader");
            _inventoryMenuGroup = (GroupControl)_pauseMenu.GetGameObjectByName("InventoryMenuGroup");

            // This lookup is not cast, so the container keeps whatever base type
            // GetGameObjectByName returns.
            _inventorySelectedWeaponContainer = _pauseMenu.GetGameObjectByName("SelectedWeapon");

            _pauseText = (MenuTextControl)_pauseMenu.GetGameObjectByName("PauseText");
            _inventoryText = (MenuTextControl)_pauseMenu.GetGameObjectByName("InventoryText");

            //**********************
            // Game over screen
            _gameOverMenu = ContextManager.Singleton.LoadContent<GameMenu>("Menu\\Project\\GameOver");
            _gameOverMenu.Init();

            _gameOvertTournamentPointsDeduction =
                (MenuTextControl)_gameOverMenu.GetGameObjectByName("TournamentPointsDeduction");
            _gameOverSelection = (SelectionMenuControl)_gameOverMenu.GetGameObjectByName("GameOverSelection");
            // One item is added per GameOverItems value. Apart from ReturnToTitleScreen, each key
            // is "mnu" plus the value's name.
            foreach (GameOverItems selection in Enum.GetValues(typeof (GameOverItems)))
            {
                LocID itemID;
                // In Story mode the return entry is labelled as stage select. Every other mode
                // uses the lower-case back label.
                if (selection == GameOverItems.ReturnToTitleScreen)
                {
                    if (GameInfo.Singleton.CurrentGameMode == GameMode.Story)
                    {
                        itemID = new LocID("mnuStageSelect");
                    }
                    else
                    {
                        itemID = new LocID("mnuBackLowerCase");
                    }
                }
                else
                {
                    itemID = new LocID("mnu" + selection.ToString());
                }

                TextSelectionItem selItem = new TextSelectionItem(itemID, pauseMenuFont,
                    PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled);
                // IsMultilineCentered is set on every game-over item so labels that wrap stay
                // centered.
                selItem.IsMultilineCentered = true;
                _gameOverSelection.Add(selItem);
            }

            // Items are indexed by casting the enum value. This holds only if _gameOverSelection
            // started empty and the enum values run 0, 1, 2… in the order they were added.
            _gameOverSelection.Items[(int) GameOverItems.Continue].SelectCallback =
                GameOverContinueSelected;
            // Continue plays the enter sound and returning plays the cancel sound; the IDs are set
            // directly on each item's SelectSound.
            _gameOverSelection.Items[(int)GameOverItems.Continue].SelectSound.ID = "MenuEnter";
            _gameOverSelection.Items[(int)GameOverItems.ReturnToTitleScreen].SelectCallback = GameOverReturnToTitle;
            _gameOverSelection.Items[(int)GameOverItems.ReturnToTitleScreen].SelectSound.ID = "MenuCancel";

            // The free list is topped up to five entries. If it already holds five or more,
            // nothing is added, and existing entries are kept.
            while (_weaponAddedEquippedDataFreeList.Count < 5)
            {
                _weaponAddedEquippedDataFreeList.Add(new WeaponAddedEquippedData());
            }

            // As with the outro animation, the path is set before Init so the move-icon animation
            // loads from it.
            _weaponAddedEquippedMoveIcon.AnimationSetPath = WEAPON_ADDED_EQUIPPED_MOVE_ANIMATION_PATH;
            _weaponAddedEquippedMoveIcon.Init();
        }
	}
}
