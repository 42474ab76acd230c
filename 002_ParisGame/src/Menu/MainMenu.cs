/*
 * Runs the game's front end as a state machine: an animated title intro and Press Start screen,
 * then a door-opening main menu and its submenus for save slots, game modes, story variant,
 * difficulty, options and control rebinding. Each screen is one FSM state. Its Start, Update and
 * End steps show and hide that screen's control group, slide it in using the shared _localTimer,
 * and set the active button prompts. Accept, Cancel, X and Y input and the list item callbacks
 * move between states, while popups park the machine in WaitForPopup until their callback picks
 * the next state. Choices are written to GameInfo and the host player's save before switching to
 * another context or stage. Reset reads GameInfo flags to re-enter at game-mode selection after a
 * mode ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Cutscenes;
using Paris.Engine.Data;
using Paris.Engine.Game.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Engine.System.Popup;
using Paris.Engine.System.RichPrescence;
using Paris.System.FSM;
using Paris.System.Helper;
using Paris.System.Input;
using Paris.Game.Levels;
using Paris.Game.Data;
using Paris.Game.Menu.Control;
using Paris.Game.System;
using Paris.Game.HUD;

namespace Paris.Game.Menu
{
	public partial class MainMenu : MenuBase
    {
		/// <summary>
		/// Each value names one step of the menu flow. AddStates registers one handler per value in
		/// this same order, and every transition casts one of these values to byte.
		/// </summary>
		private enum States
		{
			TitleScreenIntro,
			TitleScreen,
			TitleScreenDisappear,
			LoadingSaveData,
			ShowMainMenu,
			MainMenu,
			SelectSlot,
			SelectGameMode,
			SelectStory,
			Difficulty,
			Options,
			ButtonConfig,
			BackToTitleScreen,
			WaitForPopup
		}
		
		/// <summary>
		/// Font shared by every text item built in Init and by the button-config items.
		/// </summary>
		public static readonly FontID MENU_FONT = new FontID( "DataMind" );
		
		/// <summary>
		/// Half-period of the Press Start blink: the text toggles visibility each time this many
		/// seconds pass, so a full on/off cycle takes 1.6 seconds.
		/// </summary>
		private const float				BLINK_TIMER = 0.8f;
		/// <summary>
		/// Length of every submenu slide-in and of the heading slide. A state's Start loads
		/// _localTimer with it and UpdateMenuSlideIn counts it down; with 0.1 s left, t = (0.2 -
		/// 0.1) / 0.2 = 0.5.
		/// </summary>
		private const float				MENU_MOVE_DURATION = 0.2f;
		/// <summary>
		/// Time for the two door textures to ease from their start X positions to their final ones
		/// in StateShowMainMenu.
		/// </summary>
		private const float				DOOR_OPEN_DURATION = 0.7f;
		/// <summary>
		/// Time for the Press Start panel to slide up from below the screen in the intro, and to
		/// slide back down in StateTitleDisappear.
		/// </summary>
		private const float				PRESS_START_SLIDE_DURATION = 0.2f;
		/// <summary>
		/// Time for the Press Start text to step through its four colours; each quarter, about
		/// 0.0525 s, brings the next colour.
		/// </summary>
		private const float				PRESS_START_FADE_DURATION = 0.21f;
		private const float				PRESS_START_WAIT_FOR_INPUT_TIMEOUT = 30.0f;

		/// <summary>
		/// Horizontal positions of the door textures, closed at the start values and open at the
		/// final ones. Each door travels 120 units outward: left 0 to -120, right 154 to 274.
		/// SkipToGameModeSelection jumps straight to the final values.
		/// </summary>
		private const float				START_LEFT_DOOR_POS = 0.0f;
		private const float				FINAL_LEFT_DOOR_POS = -120.0f;
		private const float				START_RIGHT_DOOR_POS = 154.0f;
		private const float				FINAL_RIGHT_DOOR_POS = 274.0f;

		/// <summary>
		/// Read once from the running assembly's version and written into the version-number text
		/// on every Reset.
		/// </summary>
		private static readonly string VERSION_TEXT = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		
		/// <summary>
		/// Init adds the items from Enum.GetNames, which orders names by value, so each member's
		/// value is also its index in _mainMenuSelection.Items. Callbacks and Disabled flags are
		/// reached through these casts.
		/// </summary>
		private enum MainMenuItems
		{
			LoadGame = 0,
			NewGame,
			Awards,
			Options,
			Exit
		};
		
		/// <summary>
		/// Also used as indexes into _gameModeSelection.Items. Challenge is last, so leaving it out
		/// in Init when challenges are unavailable does not shift the other indexes.
		/// </summary>
		private enum GameModeItems
		{
			Story = 0,
			Blacksmith,
			Speedrun,
			Tournament,
			Challenge
		};

		/// <summary>
		/// Seconds the player has, after choosing an action in the button-config list, to press a
		/// new input before the countdown ends without a change.
		/// </summary>
		private const float BUTTON_CONFIG_COUNTDOWN_DURATION = 10.0f;

		/// <summary>
		/// Shared timer reused by every state. Slide-ins count it down from MENU_MOVE_DURATION,
		/// while the intro, title-disappear and door-opening steps count it up from zero. Each
		/// state's Start must set it before its Update reads it.
		/// </summary>
		private float _localTimer = 0.0f;
		private float _pressStartWaitForInputTimer = 0.0f;
		/// <summary>
		/// Set when a binding changes or all controls are reset; leaving Options for the main menu
		/// then requests a settings save. Cleared on Reset.
		/// </summary>
		private bool _buttonConfigChanged;

		private NinePatchControl _pressStartPanel;
		private MenuTextControl _pressStart;
		/// <summary>
		/// When true, StateTitleScreen skips its input check for one Update and then clears the
		/// flag. This keeps the press that led into the title screen from also counting as Press
		/// Start.
		/// </summary>
		private bool _pressStartIgnoreInputFrame;
		private AnimatedObjectControl _backgroundControl;
		private AnimatedObjectControl _titleScreenControl;
		private AnimatedObjectControl _titleScreenStarControl;
		private MenuTitleHeader _menuTitleHeader;
		/// <summary>
		/// Y of the heading as laid out in the menu data. It is restored when leaving the story and
		/// options screens, which slide the heading.
		/// </summary>
		private float _menuTitleHeaderInitialY;
		/// <summary>
		/// Heading Y captured when a state starts, used as the start point of ApplyHeadingSlide.
		/// </summary>
		private float _menuTitleHeaderTransitionStartY;

		private MenuTextureControl _mainMenuLeftDoor;
		private MenuTextureControl _mainMenuRightDoor;

		private GroupControl _mainGroup;
		private GroupControl _mainMenuGroup;
		private SelectionMenuControl _mainMenuSelection;
		/// <summary>
		/// False until RefreshLoadGameMenuSelection has picked the default main-menu item. While
		/// false, that method selects Load Game when any save exists and New Game otherwise.
		/// </summary>
		private bool _mainMenuOpenedBefore;

		private GroupControl _saveSlotGroup;
		private SelectionMenuControl _saveSlotSelection;

		private GroupControl _gameModeGroup;
		private SelectionMenuControl _gameModeSelection;

		private GroupControl _storyGroup;
		private CarouselControl _storySelection;
		private SelectionTextArrowsControl _storyCurrentSelectionName;

		private GroupControl _difficultyGroup;
		private SelectionMenuControl _difficultySelection;

		private GroupControl _optionsGroup;
		private SelectionMenuControl _optionsSelection;
		
		private GroupControl _buttonConfigGroup;
		private SelectionMenuControl _buttonConfigSelection;

		private GroupControl _saveSlotDeleteConfirmPopup;
		private MenuTextControl _saveSlotDeleteConfirmPopupText;
		private FloatTextControl _versionNumber;

		/// <summary>
		/// Builds and ticks the options list. Init must call _options.Init before SetupOptions
		/// fills _optionsSelection.
		/// </summary>
		Options _options = new Options();

		private NinePatchControl _scrollBarShort;
		private NinePatchControl _scrollBarTall;

		/// <summary>
		/// Remaining seconds of the rebinding countdown; only read while
		/// _buttonConfigCountdownActive is true.
		/// </summary>
		private float _buttonConfigCountdownTimer;
		private bool _buttonConfigCountdownActive;
		/// <summary>
		/// Input ID picked up during the countdown and waiting to be released; -1 means none has
		/// been seen yet.
		/// </summary>
		private int _buttonConfigHeldButton = -1;
		private AnimatedObject2dData _buttonConfigAnimData;

		/// <summary>
		/// True when the slot list was opened from Load Game, false when opened from New Game. It
		/// decides which slots are disabled, which prompts show, and what Accept does with the
		/// chosen slot.
		/// </summary>
		private bool _isSaveSlotForLoading;
		/// <summary>
		/// Set true by Accept and by the forward menu callbacks, false by Cancel. States reset
		/// their default selection only when moving forward, so backing out keeps the previous
		/// choice.
		/// </summary>
		private bool _isMovingForwardInMenuTree;

		/// <summary>
		/// Passes MenuButtons.None and the menu data path to the base class; all controls are
		/// looked up later in Init.
		/// </summary>
		public MainMenu()
			: base( MenuButtons.None, "Menu\\Project\\MainMenu" )
		{
		}
		
		/// <summary>
		/// Looks up each control of the menu data by name and casts it to its expected type, fills
		/// the selection lists, and hides the groups until their states show them. base.Init runs
		/// first, before _menu is queried.
		/// </summary>
		public override void Init()
		{
			base.Init();

			_pressStartPanel = (NinePatchControl)_menu.GetGameObjectByName( "PressStartPanel" );
			_pressStartPanel.Visible = false;
			_pressStart = (MenuTextControl)_menu.GetGameObjectByName( "PressStart" );
			_backgroundControl = (AnimatedObjectControl)_menu.GetGameObjectByName( "Background" );
			_titleScreenControl = (AnimatedObjectControl)_menu.GetGameObjectByName( "TitleScreenLogo" );
			_titleScreenStarControl = (AnimatedObjectControl)_menu.GetGameObjectByName( "LogoStar" );
			_menuTitleHeader = (MenuTitleHeader)_menu.GetGameObjectByName( "MenuTitleHeader" );
			_menuTitleHeaderInitialY = _menuTitleHeader.Position.Y;
			
			_mainMenuLeftDoor = (MenuTextureControl)_menu.GetGameObjectByName( "LeftDoor" );
			_mainMenuLeftDoor.Visible = false;
			_mainMenuRightDoor = (MenuTextureControl)_menu.GetGameObjectByName( "RightDoor" );
			_mainMenuRightDoor.Visible = false;

			_mainGroup = (GroupControl)_menu.GetGameObjectByName( "MainMenu" );
			_mainGroup.Visible = false;

			_mainMenuGroup = (GroupControl)_menu.GetGameObjectByName( "MainMenuGroup" );
			_mainMenuGroup.Visible = true;
			_mainMenuSelection = (SelectionMenuControl)_menu.GetGameObjectByName( "MainMenuSelection" );
			
			// One text item per MainMenuItems name, localised through the "mnu" prefix plus the
			// name.
			foreach( string name in Enum.GetNames( typeof( MainMenuItems ) ) )
			{
				_mainMenuSelection.Add( new TextSelectionItem
				(
					new LocID( "mnu"+name ),
					MENU_FONT,
					PanzerPaladinColors.TextSelected,
					PanzerPaladinColors.TextDeselected,
					PanzerPaladinColors.TextDisabled
				) );
			}
			
			//Add the callbacks
			_mainMenuSelection.Items[ (int)MainMenuItems.NewGame ].SelectCallback		= NewGameSelected;
			_mainMenuSelection.Items[ (int)MainMenuItems.LoadGame ].SelectCallback		= LoadGameSelected;
			_mainMenuSelection.Items[ (int)MainMenuItems.Awards ].SelectCallback		= AwardsSelected;
			_mainMenuSelection.Items[ (int)MainMenuItems.Options ].SelectCallback		= OptionsSelected;
			_mainMenuSelection.Items[ (int)MainMenuItems.Exit ].SelectCallback			= ExitSelected;

			// Reset before hiding; StateShowMainMenu makes the list visible only after the doors
			// have opened.
			_mainMenuSelection.ResetSelection();
			_mainMenuSelection.Visible = false;
			_mainMenuOpenedBefore = false;

			_difficultyGroup = (GroupControl)_menu.GetGameObjectByName( "DifficultyGroup" );
			_difficultySelection = (SelectionMenuControl)_menu.GetGameObjectByName( "DifficultySelection" );
			// DifficultySelected casts the selection index back to Difficulty, so these items must
			// stay in Enum.GetNames order. Every item shares the one callback.
			foreach( string name in Enum.GetNames( typeof( Difficulty ) ) )
			{
				var difficultyItem = new TextSelectionItem
				(
					new LocID( "mnu"+name+"Icon" ),
					MENU_FONT,
					PanzerPaladinColors.TextSelected,
					PanzerPaladinColors.TextDeselected,
					PanzerPaladinColors.TextDisabled
				);
				difficultyItem.SelectCallback = DifficultySelected;
				_difficultySelection.Add( difficultyItem );
			}
			_difficultySelection.Case = TextCase.Default;
			_difficultySelection.Visible = false;

			_saveSlotGroup = (GroupControl)_menu.GetGameObjectByName( "SaveSlotGroup" );
			_saveSlotSelection = (SelectionMenuControl)_menu.GetGameObjectByName( "SaveSlotSelection" );
			var saves = SaveSystemBase.Singleton.PlayerSaves;
			// Creates MaxPlayers * 4 slot items, each tagged with the save at the same index;
			// later code casts Tag back to SaveGame. The text is left empty here and filled in
			// StateSelectSlot.
			for( int i = 0; i < EngineSettings.Singleton.MaxPlayers * 4; i++ )
			{
				var selection = new TextSelectionItem( "",
					MENU_FONT,
					PanzerPaladinColors.TextSelected,
					PanzerPaladinColors.TextDeselected,
					PanzerPaladinColors.TextDisabled
				);
				selection.Tag = saves[i];
				_saveSlotSelection.Add( selection );
			}
			_saveSlotGroup.Visible = false;
			
			_gameModeGroup = (GroupControl)_menu.GetGameObjectByName( "GameModeGroup" );
			_gameModeSelection = (SelectionMenuControl)_menu.GetGameObjectByName( "GameModeSelection" );
			foreach( GameModeItems item in Enum.GetValues( typeof( GameModeItems ) ) )
			{
				if( GameInfo.Singleton.IsChallengeAvailable == false && item == GameModeItems.Challenge ) continue;
				_gameModeSelection.Add( new TextSelectionItem
				(
					new LocID( "mnu"+item.ToString() ),
					MENU_FONT,
					PanzerPaladinColors.TextSelected,
					PanzerPaladinColors.TextDeselected,
					PanzerPaladinColors.TextDisabled
				) );
			}
			_gameModeGroup.Visible = false;
			
			_storyGroup = (GroupControl)_menu.GetGameObjectByName( "StoryGroup" );
			_storySelection = (CarouselControl)_menu.GetGameObjectByName( "StorySelection" );
			{
				var remixedInfo = new CarouselControl.CarouselItemInfo();
				remixedInfo.Name = new LocID("mnuStoryClassic");
				remixedInfo.SelectedAnim = "Classicselected";
				remixedInfo.UnselectedAnim = "Classicidle";
				remixedInfo.Disabled = false;
				_storySelection.Add(remixedInfo);
				
				var tournamentInfo = new CarouselControl.CarouselItemInfo();
				tournamentInfo.Name = new LocID("mnuStoryRemixed");
				tournamentInfo.SelectedAnim = "Remixedselected";
				tournamentInfo.UnselectedAnim = "Remixedidle";
				// Starts disabled; StateSelectStory enables it when the chosen save has remix
				// mode.
				tournamentInfo.Disabled = true;
				_storySelection.Add(tournamentInfo);
			}
			_storyCurrentSelectionName = (SelectionTextArrowsControl)_menu.GetGameObjectByName( "StorySelectionText" );
			_storyGroup.Visible = false;

			_options.Init();
			_optionsGroup = (GroupControl)_menu.GetGameObjectByName( "OptionsGroup" );
			_optionsSelection = (SelectionMenuControl)_menu.GetGameObjectByName( "OptionsSelection" );
			_optionsSelection.Visible = false;
			// Options fills the list, then calls back into this class for the button-config and
			// reset-to-defaults entries.
			_options.SetupOptions(Options.MenuSchemes.MainMenu, _optionsSelection);
			_options.ButtonConfigSelected = this.ButtonConfigSelected;
			_options.ResetToDefaultsSelected = this.ResetToDefaultsSelected;
			
			_buttonConfigGroup = (GroupControl)_menu.GetGameObjectByName( "ControlsGroup" );
			_buttonConfigSelection = (SelectionMenuControl)_menu.GetGameObjectByName( "ControlsSelection" );
			_buttonConfigSelection.Visible = false;
			// Animation data for the button icons drawn by each InputActionSelectionItem. It is
			// loaded once here and shared by every item that SetupButtonConfigSelection builds.
			_buttonConfigAnimData = ContextManager.Singleton.LoadContent<AnimatedObject2dData>("2d\\Animations\\Menu\\ButtonConfig\\ButtonConfig");
			_buttonConfigAnimData.Init();
			// Initialise the Button Combo Icon Animation textures.
			const string buttonAnimPath = "2d\\Animations\\Menu\\ButtonConfig\\ButtonConfig";
			// The Substring keeps everything up to and including the last backslash, so the
			// textures load from the animation's own folder.
			_buttonConfigAnimData.LoadTextures( buttonAnimPath.Substring(0, buttonAnimPath.LastIndexOf( '\\' ) + 1 ) );

			_saveSlotDeleteConfirmPopup = (GroupControl)_menu.GetGameObjectByName( "PopupGroup" );
			_saveSlotDeleteConfirmPopup.Visible = false;
			_saveSlotDeleteConfirmPopupText = (MenuTextControl)_menu.GetGameObjectByName( "PopupText" );

			// The button-display background serves as a template: ButtonDisplay draws it with
			// these offsets and each popup copies it, so the control itself is hidden.
			var bg = (NinePatchControl)_menu.GetGameObjectByName( "ButtonDisplayBackground" );
			ButtonDisplay.Background = bg;
			ButtonDisplay.BackgroundPositionOffset = new Point( 0, 2 );
			ButtonDisplay.BackgroundSizeOffset = new Point( 0, -1 );
			ButtonDisplay.TextColor = PanzerPaladinColors.TextDeselected;
			bg.Visible = false;
			_versionNumber = (FloatTextControl)_menu.GetGameObjectByName( "VersionNumber" );

			_scrollBarShort = (NinePatchControl)_menu.GetGameObjectByName( "ScrollBarShort" );
			_scrollBarTall = (NinePatchControl)_menu.GetGameObjectByName( "ScrollBarTall" );
			
			RichPresenceManager.Singleton.SetStatus( new LocID("rpMainMenu") );
		}

		/// <summary>
		/// Picks the entry point each time the menu is shown. A return from the blacksmith screen
		/// or from another game mode jumps straight to game-mode selection with the matching item
		/// chosen; otherwise the full title intro plays. In every branch the game mode ends as None
		/// and the remix flag as false.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			_pressStartIgnoreInputFrame = false;
			_buttonDisplay.TextCase = TextCase.UpperCase;
			_buttonDisplay.OverrideMenuButtonOrder = null;
			_buttonConfigChanged = false;
			_versionNumber.StringValue = VERSION_TEXT;
			_scrollBarShort.Visible = false;
			_scrollBarTall.Visible = false;

			// Each flag is cleared as soon as it is read, so a flag set once redirects only one
			// return.
			if( GameInfo.Singleton.ExitBlacksmithToMainMenuGameModeSelection )
			{
				GameInfo.Singleton.ExitBlacksmithToMainMenuGameModeSelection = false;
				// SkipToGameModeSelection reads CurrentGameMode, so it runs before the mode is
				// cleared below; the Blacksmith selection then replaces whatever item it chose.
				SkipToGameModeSelection();
				this._gameModeSelection.Selection = (int)GameModeItems.Blacksmith;
				GameInfo.Singleton.CurrentGameMode = GameMode.None;
				GameInfo.Singleton.IsStoryModeRemixed = false;
				this._fsm.SetState((byte)States.SelectGameMode);
			}
			else if( GameInfo.Singleton.ExitToMainMenuGameModeSelection )
			{
				GameInfo.Singleton.ExitToMainMenuGameModeSelection = false;
				SkipToGameModeSelection();
				// Modes not listed, such as None, keep the selection SkipToGameModeSelection made.
				// Example: returning from a speedrun highlights the Speedrun item.
				switch( GameInfo.Singleton.CurrentGameMode )
				{
					case GameMode.Story:
						this._gameModeSelection.Selection = (int)GameModeItems.Story;
						break;
					case GameMode.Speedrun:
						this._gameModeSelection.Selection = (int)GameModeItems.Speedrun;
						break;
					case GameMode.Tournament:
						this._gameModeSelection.Selection = (int)GameModeItems.Tournament;
						break;
					case GameMode.Challenge:
						this._gameModeSelection.Selection = (int)GameModeItems.Challenge;
						break;
				}
				GameInfo.Singleton.CurrentGameMode = GameMode.None;
				GameInfo.Singleton.IsStoryModeRemixed = false;
				this._fsm.SetState((byte)States.SelectGameMode);
			}
			else
			{
				GameInfo.Singleton.CurrentGameMode = GameMode.None;
				GameInfo.Singleton.IsStoryModeRemixed = false;
				this._fsm.SetState((byte)States.TitleScreenIntro);
			}
		}

		/// <summary>
		/// Used by the intro both when it finishes and when input skips it. The remix popup shows
		/// only when player 0 exists and its save has remix mode enabled but has not yet viewed the
		/// popup; the popup's callback then moves on to TitleScreen.
		/// </summary>
		private void EnterTitleScreenOrPopup()
		{
			var player = PlayerManager.Singleton.Synched && PlayerManager.Singleton.Players.Count > 0 ? PlayerManager.Singleton.Players[0] : null;
			var save = player != null ? (SaveGame)player.Save : null;
			if( save != null && !save.HasViewedPopupUnlockedRemixed && save.IsRemixModeEnabled() )
			{
				// Makes the title screen skip the input check of its first Update after the popup
				// hands control back.
				_pressStartIgnoreInputFrame = true;
				this.StartRemixPopup( save, (byte)States.TitleScreen );
			}
			else
			{
				_fsm.ChangeState( (byte)States.TitleScreen );
			}
		}

		/// <summary>
		/// Recolours only the TextSelectionItem entries of the main list. StateShowMainMenu uses it
		/// to show the items greyed while the header lights up.
		/// </summary>
		private void SetMainMenuTextSelectionColors( Color selected, Color unselected, Color disabled )
		{
			foreach( var item in _mainMenuSelection.Items )
			{
				if( item is TextSelectionItem )
				{
					var t = (TextSelectionItem)item;
					t.DisabledColor = disabled;
					t.SelectedColor = selected;
					t.UnselectedColor = unselected;
				}
			}
		}

		/// <summary>
		/// Rebuilds the list from the "Player" action set on every entry to the screen, one item
		/// per action, so the items show bindings as they are after any reset. Every item shares
		/// _buttonConfigAnimData.
		/// </summary>
		private void SetupButtonConfigSelection()
		{
			var actionSet = InputActionManager.Singleton.GetActionSet( "Player" );
			_buttonConfigSelection.Clear();
			foreach( var action in actionSet.Actions )
			{
				_buttonConfigSelection.Add( new InputActionSelectionItem(
					new InputActionID( action.Name ),
					MENU_FONT,
					152.0f,
					166.0f,
					_buttonConfigAnimData ) );
			}
		}

		/// <summary>
		/// Begins listening for a new binding. Focus is removed from the list and ActiveButtons is
		/// cleared so no prompts show; StateButtonConfig's Update then does the capture.
		/// </summary>
		private void StartButtonConfigCountdown()
		{
			_menu.Focus = null;
			this._buttonConfigCountdownTimer = BUTTON_CONFIG_COUNTDOWN_DURATION;
			this._buttonConfigCountdownActive = true;
			this._buttonConfigHeldButton = -1;
			this.ActiveButtons = MenuButtons.None;
		}

		/// <summary>
		/// Ends listening, whether a binding was made or time ran out. The item's countdown display
		/// is zeroed, focus returns to the list, and InputActionManager is reset before the Ok, Y
		/// and Cancel prompts come back. Expects the selected item to be an
		/// InputActionSelectionItem.
		/// </summary>
		private void StopButtonConfigCountdown()
		{
			((InputActionSelectionItem)this._buttonConfigSelection.SelectedItem).CountdownTimer = 0.0f;
			_menu.Focus = _buttonConfigSelection;
			this._buttonConfigCountdownTimer = 0.0f;
			this._buttonConfigCountdownActive = false;
			this._buttonConfigHeldButton = -1;
			InputActionManager.Singleton.Reset();
			this.ActiveButtons = MenuButtons.Ok | MenuButtons.Y | MenuButtons.Cancel;
		}

		/// <summary>
		/// Adds one binding for a raw button ID. On an MFi controller the source is always MFi;
		/// otherwise it is derived from the ParisButton value.
		/// </summary>
		private void AddInputBindingToList(List<InputData> inputs, int button, InputData.ComboGroup comboGroup)
		{
			inputs.Add( new InputData()
			{
				Source = Controller.GetControllerType() == ParisInputType.MFi ?
					InputSource.MFi :
					InputData.GetInputSourceFromParisButton( (ParisButton)button ),
				ComboGroupIndex = comboGroup,
				InputID = button
			} );
		}

		/// <summary>
		/// Handles Ok for the current state and then ends with base.Accept.
		/// _isMovingForwardInMenuTree is set first so that any state entered below resets its
		/// default selection. If the state machine has already changed this frame, only base.Accept
		/// runs.
		/// </summary>
		public override bool Accept( bool mouseClick )
		{
			_isMovingForwardInMenuTree = true;
			if( _fsm.HasChanged ) return base.Accept(mouseClick);
			
			var currentState = (States)_fsm.CurrentState;
			switch( currentState )
			{
				case States.SelectSlot:
					// With the delete popup open, Ok confirms the deletion: the save is flagged
					// RequestDelete and the slot is relabelled empty. In load mode the slot also
					// becomes disabled, since there is nothing left in it to load.
					if( _saveSlotDeleteConfirmPopup.Visible )
					{
						_saveSlotDeleteConfirmPopup.Visible = false;
						AudioManager.Singleton.PlaySound( MenuSounds.GAME_START_SOUND );
						var deleteSave = (SaveGame)_saveSlotSelection.SelectedItem.Tag;
						if( deleteSave != null )
						{
							deleteSave.RequestDelete = true;
						}

						TextSelectionItem chosenItem = _saveSlotSelection.SelectedItem as TextSelectionItem;
						chosenItem.Text = LocManager.Singleton.GetString("mnuEmpty");
						chosenItem.Disabled = _isSaveSlotForLoading;
						_menu.Focus = _saveSlotSelection;
						// If every slot is now disabled, Cancel is the only prompt left.
						if( !HaveSaveSlotAvailable() )
						{
							this.ActiveButtons = MenuButtons.Cancel;
						}
						else
						{
							this.UpdateSelectSlotPick();
						}
					}
					else
					{
						// Returns early without calling base.Accept.
						if( _saveSlotSelection.SelectedItem == null ) return false;

						var selectedSave = (SaveGame)_saveSlotSelection.SelectedItem.Tag;
						if( selectedSave != null )
						{
							if( _isSaveSlotForLoading )
							{
								// Loading: the save becomes the host player's, and
								// BlockUntilPendingLoadComplete waits for the requested load so
								// the remix flags read next come from the loaded data. The
								// inverted-tower level-select flag is cleared before any mode
								// starts.
								PlayerManager.Singleton.HostPlayer.Save = selectedSave;
								selectedSave.SaveDisabled = false;
								selectedSave.RequestLoad = true;
								SaveSystemBase.Singleton.BlockUntilPendingLoadComplete();
								GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = false;
								if( !selectedSave.HasViewedPopupUnlockedRemixed && selectedSave.IsRemixModeEnabled() )
								{
									this.StartRemixPopup( selectedSave, (byte)States.SelectGameMode );
								}
								else
								{
									AudioManager.Singleton.PlaySound( MenuSounds.CONFIRM_SOUND );
									_fsm.ChangeState( (byte)States.SelectGameMode );
								}
							}
							else if( selectedSave.Loaded )
							{
								AudioManager.Singleton.PlaySound( MenuSounds.DENIED_SOUND );
							}
							else
							{
								// A new game on an empty slot: the save is reset to fresh data and
								// given to the host player.
								AudioManager.Singleton.PlaySound( MenuSounds.CONFIRM_SOUND );
								PlayerManager.Singleton.HostPlayer.Save = selectedSave;
								selectedSave.Reset();
								_fsm.ChangeState( (byte)States.SelectGameMode );
							}
						}
					}
					break;

				case States.SelectGameMode:
					// The host player's save was set either when the slot was accepted or, after a
					// return from a mode, as the save SkipToGameModeSelection matched.
					var save = (SaveGame)PlayerManager.Singleton.HostPlayer.Save;
					// The selection index is read as a GameModeItems value, which holds because
					// the items were added in enum order.
					switch( (GameModeItems)_gameModeSelection.Selection )
					{
						case GameModeItems.Story:
							{
								GameInfo.Singleton.CurrentGameMode = GameMode.Story;
								// Story starts at the difficulty last used in this save; the story
								// screen still chooses between classic and remixed.
								GameInfo.Singleton.DifficultySetting = save.LastStoryDifficulty;
								_fsm.ChangeState((byte)States.SelectStory);
							}
							break;
						
						case GameModeItems.Blacksmith:
							{
								// Blacksmith runs under the Story mode with no speedrun stage.
								GameInfo.Singleton.CurrentGameMode = GameMode.Story;
								GameInfo.Singleton.CurrentSpeedrunStage = null;
								ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextBlacksmithMenu, 1.0f, Color.Black, false, true);
							}
							break;
						
						// Speedrun and Challenge both start the game mode on the save at Normal
						// difficulty and open the same speedrun menu context. Tournament switches
						// context without calling StartGameMode.
						case GameModeItems.Speedrun:
							{
								GameInfo.Singleton.CurrentGameMode = GameMode.Speedrun;
								GameInfo.Singleton.DifficultySetting = Difficulty.Normal;
								GameInfo.Singleton.CurrentSpeedrunStage = null;
								
								save.StartGameMode(GameInfo.Singleton.CurrentGameMode, GameInfo.Singleton.DifficultySetting);
								ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextSpeedrunMenu, 1.0f, Color.Black, true, true);
							}
							break;
						
						case GameModeItems.Tournament:
							{
								GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
								GameInfo.Singleton.DifficultySetting = Difficulty.Normal;
								ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextTournamentMenu, 1.0f, Color.Black, true, true);
							}
							break;
						
						case GameModeItems.Challenge:
							{
								GameInfo.Singleton.CurrentGameMode = GameMode.Challenge;
								GameInfo.Singleton.DifficultySetting = Difficulty.Normal;

								save.StartGameMode(GameInfo.Singleton.CurrentGameMode, GameInfo.Singleton.DifficultySetting);
								ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextSpeedrunMenu, 1.0f, Color.Black, true, true);
							}
							break;
					}
					break;

				case States.SelectStory:
					// A disabled carousel entry, such as remixed before it is unlocked, only plays
					// the denied sound.
					if( _storySelection.SelectedInfo.Disabled )
					{
						AudioManager.Singleton.PlaySound( MenuSounds.DENIED_SOUND );
					}
					else
					{
						GameInfo.Singleton.IsStoryModeRemixed = _storySelection.SelectedIndex == 1;

						var info = (SaveGame)PlayerManager.Singleton.HostPlayer.Save;
						// If the save already has info for the start stage, the story mode starts
						// and play goes to level select, skipping difficulty. Otherwise the player
						// picks a difficulty first. If the start stage is not found, startInfo
						// stays null and the difficulty screen is used.
						var startStage = StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart);
						SaveGameStageInfo startInfo = null;
						if( startStage != null )
						{
							startInfo = info.GetStageInfo(startStage.ID);
						}

						if( startInfo != null )
						{
							AudioManager.Singleton.PlaySound( MenuSounds.GAME_START_SOUND );
							info.StartGameMode(GameInfo.Singleton.CurrentGameMode, GameInfo.Singleton.DifficultySetting);
							info.LastStoryModeRemixed = GameInfo.Singleton.IsStoryModeRemixed;
							GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = StageManager.Singleton.HasStartedInvertedTower(info, GameInfo.Singleton.IsStoryModeRemixed);
							var gameContext = GameSettings.Singleton.GameContextLevelSelect;
							ContextManager.Singleton.SwitchToContext(gameContext, 1.0f, Color.Black, false, true);
						}
						else
						{
							AudioManager.Singleton.PlaySound( MenuSounds.CONFIRM_SOUND );
							_fsm.ChangeState( (byte)States.Difficulty );
						}
					}
					break;
				// The first Ok on an action starts the rebinding countdown. While the countdown
				// runs, Ok is handed straight to the base class, so it cannot restart the
				// countdown.
				case States.ButtonConfig:
					if( _buttonConfigCountdownActive )
						return base.Accept(mouseClick);
					this.StartButtonConfigCountdown();
					break;
			}
			
			return base.Accept(mouseClick);
		}

		/// <summary>
		/// Steps back one screen per state: slot to main menu, game mode to slot, story to game
		/// mode, difficulty to story, options to main menu, button config to options, and main menu
		/// to the title. _isMovingForwardInMenuTree is cleared so the previous screen keeps its
		/// selection.
		/// </summary>
		public override bool Cancel()
		{
			_isMovingForwardInMenuTree = false;
			if( _fsm.HasChanged ) return base.Cancel();

			switch( (States)_fsm.CurrentState )
			{
				case States.SelectSlot:
				{
					AudioManager.Singleton.PlaySound( MenuSounds.CANCEL_SOUND );
					// With the delete popup open, Cancel only closes it and restores the slot
					// list's focus and prompts.
					if( _saveSlotDeleteConfirmPopup.Visible )
					{
						_saveSlotDeleteConfirmPopup.Visible = false;
						_menu.Focus = _saveSlotSelection;
						this.UpdateSelectSlotPick();
					}
					else
					{
						_fsm.ChangeState( (byte)States.MainMenu );
					}
					break;
				}
				case States.SelectGameMode:
				{
					AudioManager.Singleton.PlaySound( MenuSounds.CANCEL_SOUND );
					_fsm.ChangeState( (byte)States.SelectSlot );
					break;
				}
				case States.SelectStory:
				{
					AudioManager.Singleton.PlaySound( MenuSounds.CANCEL_SOUND );
					_fsm.ChangeState( (byte)States.SelectGameMode );
					break;
				}
				case States.Difficulty:
				{
					AudioManager.Singleton.PlaySound( MenuSounds.CANCEL_SOUND );
					_fsm.ChangeState( (byte)States.SelectStory );
					break;
				}
				case States.Options:
				{
					AudioManager.Singleton.PlaySound( MenuSounds.CANCEL_SOUND );
					_fsm.ChangeState( (byte)States.MainMenu );
					break;
				}
				case States.ButtonConfig:
				{
					// Cancel does not leave the screen during a rebinding countdown; the countdown
					// ends only through a binding or a time-out.
					if( _buttonConfigCountdownActive )
						return base.Cancel();
					AudioManager.Singleton.PlaySound( MenuSounds.CANCEL_SOUND );
					_fsm.ChangeState( (byte)States.Options );
					break;
				}
				case States.MainMenu:
				{
					AudioManager.Singleton.PlaySound( MenuSounds.CANCEL_SOUND );
					_fsm.ChangeState( (byte)States.BackToTitleScreen );
					break;
				}			
			}
			
			return base.Cancel();
		}

		/// <summary>
		/// Y on the button-config screen asks to reset every control, but not while a countdown is
		/// capturing input.
		/// </summary>
		public override void MenuActionY()
		{
			base.MenuActionY();
			if( _fsm.HasChanged ) return;

			var currentState = (States)_fsm.CurrentState;
			if( currentState == States.ButtonConfig && !_buttonConfigCountdownActive )
				ResetAllControlsSelected();
		}

		/// <summary>
		/// X on the slot list opens the delete confirmation, but only for a slot whose save is
		/// loaded. The popup text counts slots from one, so index 0 reads as slot 1. Focus moves to
		/// the popup and only Ok and Cancel stay active; Accept and Cancel then close it.
		/// </summary>
		public override void MenuActionX()
		{
			base.MenuActionX();
			
			if( _fsm.HasChanged ) return;

			var currentState = (States)_fsm.CurrentState;
			if( currentState == States.SelectSlot && !_saveSlotDeleteConfirmPopup.Visible && _saveSlotSelection.SelectedItem != null )
			{
				var selectedSave = _saveSlotSelection.SelectedItem.Tag as SaveGame;
				if( selectedSave != null && selectedSave.Loaded )
				{
					_saveSlotDeleteConfirmPopup.Visible = true;
					_saveSlotDeleteConfirmPopupText.OverrideString = String.Format(
						LocManager.Singleton.GetString("mnuConfirmDeleteSaveSlot"),
						_saveSlotSelection.Selection + 1
					);
					AudioManager.Singleton.PlaySound( MenuSounds.DELETE_SAVE_WARNING_SOUND );
					_menu.Focus = _saveSlotDeleteConfirmPopup;
					this.ActiveButtons = MenuButtons.Ok | MenuButtons.Cancel;
				}
			}
		}
		
		/// <summary>
		/// Handlers are added in the same order as the States enum values that transitions cast to
		/// byte. A new state needs both an enum value and a handler added at the matching position.
		/// </summary>
		protected override void AddStates()
		{
			base.AddStates();
			
			_fsm.AddState( new FSM.State( StateTitleScreenIntro ) );
			_fsm.AddState( new FSM.State( StateTitleScreen ) );
			_fsm.AddState( new FSM.State( StateTitleDisappear ) );
			_fsm.AddState( new FSM.State( StateLoadingSaveData ) );
			_fsm.AddState( new FSM.State( StateShowMainMenu ) );
			_fsm.AddState( new FSM.State( StateMainMenu ) );
			_fsm.AddState( new FSM.State( StateSelectSlot ) );
			_fsm.AddState( new FSM.State( StateSelectGameMode ) );
			_fsm.AddState( new FSM.State( StateSelectStory ) );
			_fsm.AddState( new FSM.State( StateDifficulty ) );
			_fsm.AddState( new FSM.State( StateOptions ) );
			_fsm.AddState( new FSM.State( StateButtonConfig ) );
			_fsm.AddState( new FSM.State( StateBackToTitleScreen ) );
			_fsm.AddState( new FSM.State(StateWaitForPopup) );
		}

		/// <summary>
		/// Starts story mode from the start stage at the chosen difficulty. The start stage's file
		/// name, without extension, is stored as the last selected stage for classic or remixed
		/// story, depending on the flag. A save is requested before the switch, and the stage
		/// starts with no intro.
		/// </summary>
		private void DifficultySelected( SelectionItem selection )
		{
			// Valid only while the difficulty items keep the Enum.GetNames order set in Init.
			var difficulty = (Difficulty)_difficultySelection.Selection;
			SaveGame save = (SaveGame)PlayerManager.Singleton.HostPlayer.Save;
			String stageName = Path.GetFileNameWithoutExtension(GameSettings.Singleton.StageStart);
			if(GameInfo.Singleton.IsStoryModeRemixed)
			{
				save.LastSelectedStageRemixed = stageName;
			}
			else
			{
				save.LastSelectedStage = stageName;
			}
			save.SaveDisabled = false;
			save.RequestSave = true;
			GameInfo.Singleton.CurrentGameMode = GameMode.Story;
			GameInfo.Singleton.DifficultySetting = difficulty;
			save.StartGameMode(GameInfo.Singleton.CurrentGameMode, GameInfo.Singleton.DifficultySetting);

			GameInfo.Singleton.StageIntroType = StageIntroTypes.NoIntro;
			StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart), save, false, false);
		}
		
		/// <summary>
		/// New Game and Load Game both open the same slot screen; the flag set here decides whether
		/// it works as a load list or a new-game list.
		/// </summary>
		private void NewGameSelected( SelectionItem selection )
		{
			if( _fsm.HasChanged ) return;
			
			_isSaveSlotForLoading = false;
			_isMovingForwardInMenuTree = true;
			_fsm.ChangeState( (byte)States.SelectSlot );
		}
		
		private void LoadGameSelected( SelectionItem selection )
		{
			if( _fsm.HasChanged ) return;
			
			_isSaveSlotForLoading = true;
			_isMovingForwardInMenuTree = true;
			_fsm.ChangeState( (byte)States.SelectSlot );
		}

		private void AwardsSelected( SelectionItem selection )
		{
			if( _fsm.HasChanged ) return;

			ContextManager.Singleton.SwitchToContext( GameSettings.Singleton.GameContextAchievementsMenu, 1.0f, Color.Black, true, true );
		}
		
		/// <summary>
		/// Focus is cleared so the menu takes no further selection input during the exit fade.
		/// </summary>
		private void ExitSelected( SelectionItem selection )
		{
			if( _fsm.HasChanged ) return;

			_menu.Focus = null;
			ContextManager.Singleton.Exit( 1.0f, Color.Black );
			
		}
		
		private void OptionsSelected( SelectionItem selection )
		{
			if( _fsm.HasChanged ) return;
			
			_fsm.ChangeState( (byte)States.Options );
		}

		private void ButtonConfigSelected( SelectionItem selection )
		{
			if( _fsm.HasChanged ) return;

			_fsm.ChangeState( (byte)States.ButtonConfig );
		}

		/// <summary>
		/// Shows the remix-unlocked popup, styled like this menu's button display, then waits in
		/// WaitForPopup. The callback acts the same for any answer: it marks the popup as seen,
		/// makes remixed the save's last story choice, requests a save and changes to stateAfter.
		/// </summary>
		private void StartRemixPopup( SaveGame save, byte stateAfter )
		{
			if( _fsm.HasChanged ) return;

			ContextManager.Singleton.Popup.SetButtonDisplayOrigin( this.ButtonDisplay.Origin );
			ContextManager.Singleton.Popup.SetupButtonDisplayBackground( this.ButtonDisplay.Background, new Point( 0, 2 ), new Point( 0, -1 ) );
			ContextManager.Singleton.Popup.SetupButtonDisplayText( PanzerPaladinColors.TextDeselected, TextCase.UpperCase );
			ContextManager.Singleton.Popup.Show(
				PopupPriority.Menu,
				LocManager.Singleton.GetString( "popupRemixedUnlocked" ),
				PopupType.ConfirmSelectDeny,
				_menu.Controller,
				confim => {
					if( save != null )
					{
						save.HasViewedPopupUnlockedRemixed = true;
						save.LastStoryModeRemixed = true;
						save.SaveDisabled = false;
						save.RequestSave = true;
					}
					this._fsm.ChangeState( stateAfter );
				},
				true );
			AudioManager.Singleton.PlaySound(MenuSounds.WORKSHOP_CONFIRM_UPGRADE_SOUND);
			// Entered after Show; WaitForPopup lasts until the popup's callback changes state.
			this._fsm.ChangeState( (byte)States.WaitForPopup );
		}

		/// <summary>
		/// Asks before resetting the options. ConfirmResetToDefaults returns to Options either way,
		/// and Options' Start sees WaitForPopup as the previous state and skips the slide-in.
		/// </summary>
		private void ResetToDefaultsSelected( SelectionItem selection )
		{
			if( _fsm.HasChanged ) return;
			
			ContextManager.Singleton.Popup.SetButtonDisplayOrigin( this.ButtonDisplay.Origin );
			ContextManager.Singleton.Popup.SetupButtonDisplayBackground( this.ButtonDisplay.Background, new Point( 0, 2 ), new Point( 0, -1 ) );
			ContextManager.Singleton.Popup.SetupButtonDisplayText( PanzerPaladinColors.TextDeselected, TextCase.UpperCase );
			ContextManager.Singleton.Popup.Show(
				PopupPriority.Menu,
				LocManager.Singleton.GetString( "mnuConfirmResetToDefaults" ),
				PopupType.ConfirmDeny,
				_menu.Controller,
				this.ConfirmResetToDefaults,
				true );
			AudioManager.Singleton.PlaySound( MenuSounds.DELETE_SAVE_WARNING_SOUND );
			this._fsm.ChangeState( (byte)States.WaitForPopup );
		}

		/// <summary>
		/// Popup callback: resets the options only on confirm, then always goes back to Options.
		/// </summary>
		public void ConfirmResetToDefaults(bool confirm)
		{
			if( confirm )
			{
				_options.ResetToDefaults();
				AudioManager.Singleton.PlaySound( MenuSounds.GAME_START_SOUND );
			}
			this._fsm.ChangeState( (byte)States.Options );
		}

		/// <summary>
		/// Same popup pattern for clearing all custom bindings. ConfirmResetAllControls returns to
		/// ButtonConfig, whose Start rebuilds the list.
		/// </summary>
		private void ResetAllControlsSelected()
		{
			ContextManager.Singleton.Popup.SetButtonDisplayOrigin( this.ButtonDisplay.Origin );
			ContextManager.Singleton.Popup.SetupButtonDisplayBackground( this.ButtonDisplay.Background, new Point( 0, 2 ), new Point( 0, -1 ) );
			ContextManager.Singleton.Popup.SetupButtonDisplayText( PanzerPaladinColors.TextDeselected, TextCase.UpperCase );
			ContextManager.Singleton.Popup.Show(
				PopupPriority.Menu,
				LocManager.Singleton.GetString( "mnuConfirmControlsResetAll" ),
				PopupType.ConfirmDeny,
				_menu.Controller,
				this.ConfirmResetAllControls,
				true );
			AudioManager.Singleton.PlaySound( MenuSounds.DELETE_SAVE_WARNING_SOUND );
			this._fsm.ChangeState( (byte)States.WaitForPopup );
		}

		/// <summary>
		/// On confirm, clears every customisation in the "Player" action set and marks the controls
		/// as changed so a settings save is requested later. It always goes back to ButtonConfig.
		/// </summary>
		public void ConfirmResetAllControls(bool confirm)
		{
			if( confirm )
			{
				InputActionManager.Singleton.GetActionSet( "Player" ).ClearAllCustomizations();
				AudioManager.Singleton.PlaySound( MenuSounds.GAME_START_SOUND );
				this._buttonConfigChanged = true;
			}
			this._fsm.ChangeState( (byte)States.ButtonConfig );
		}

		/// <summary>
		/// Slides a group in from the left while _localTimer is positive, easing X from minus the
		/// game width to 0. Example: with 0.05 s left, t = (0.2 - 0.05) / 0.2 = 0.75. The list
		/// cursor stays hidden while the group moves. On the frame the timer reaches zero, the
		/// target takes focus and its cursor is reset. At or below zero the method does nothing, so
		/// the caller's Start must set the timer.
		/// </summary>
		private void UpdateMenuSlideIn( GroupControl ctrl, float deltaTime, MenuObject objToGainFocus )
		{
			if( _localTimer > 0.0f )
			{
				_localTimer -= deltaTime;
				var t = (float)Math.Max( 0.0f, (MENU_MOVE_DURATION - _localTimer) / MENU_MOVE_DURATION );
				ctrl.Position2D = new Vector2( (float)Easing.EaseInOut( -EngineSettings.Singleton.GameResolution.X, 0.0f, t, EasingType.Quad, EasingType.Quad ), 0.0f );
				
				if( objToGainFocus is SelectionMenuControl )
				{
					var menu = (SelectionMenuControl)objToGainFocus;
					if( menu.Cursor != null )
					{
						menu.Cursor.Visible = false;
					}
				}
				
				if( _localTimer <= 0.0f )
				{
					_menu.Focus = objToGainFocus;
					
					if( objToGainFocus is SelectionMenuControl )
					{
						var menu = (SelectionMenuControl)objToGainFocus;
						if( menu.Cursor != null )
						{
							menu.Cursor.Reset();
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves the heading linearly from startY to endY using the shared slide timer, without
		/// changing it. Example: with startY 10, endY -40 and t 0.5, Y is 0.5 * 10 + 0.5 * -40 =
		/// -15. t is clamped, so the heading rests at endY once the slide is over.
		/// </summary>
		private void ApplyHeadingSlide(float startY, float endY)
		{
			var t = ParisMath.Clamp((MENU_MOVE_DURATION - _localTimer) / MENU_MOVE_DURATION, 0, 1);
			_menuTitleHeader.Position = _menuTitleHeader.Position.WithY(((1 - t) * startY) + (t * endY));
		}
		
		/// <summary>
		/// Recomputes the prompts for the highlighted slot; Cancel is always on. A loaded save not
		/// pending deletion adds X, plus Ok in load mode, while in new-game mode such a slot cannot
		/// be accepted. An empty or deleted slot adds Ok only in new-game mode.
		/// </summary>
		private void UpdateSelectSlotPick()
		{
			// update pick arrows
			this.ActiveButtons = MenuButtons.Cancel;
			if( this._saveSlotSelection.SelectedItem != null )
			{
				this._saveSlotSelection.SelectedItem.CanAccept = true;
				var save = this._saveSlotSelection.SelectedItem.Tag as SaveGame;
				if( save != null )
				{
					// show X for delete-able saves
					if( save.Loaded && !save.RequestDelete )
					{
						this.ActiveButtons |= MenuButtons.X;
						if ( this._isSaveSlotForLoading ) 
							this.ActiveButtons |= MenuButtons.Ok;
						else
							this._saveSlotSelection.SelectedItem.CanAccept = false;
					}
					else if( !this._isSaveSlotForLoading )
					{
						this.ActiveButtons |= MenuButtons.Ok;
					}
				}
			}
		}

		/// <summary>
		/// The title music restarts whenever this menu regains focus.
		/// </summary>
		public override void RegainFocus()
		{
			base.RegainFocus();
			GameInfo.Singleton.PlayTitleScreenMusic();
		}
		
		/// <summary>
		/// A tribute code entered on the controller switches to another menu context. The early
		/// return skips the base tick for that frame.
		/// </summary>
		public override void Tick( float deltaTime )
		{
			if( this.Controller != null && this.Controller.DidTributeCode() )
			{
				ContextManager.Singleton.SwitchToContext( GameSettings.Singleton.GameContextGameGoblinMenu, 1.0f, Color.Black, true, true );
				return;
			}
			base.Tick(deltaTime);
		}
		
		public override void Render()
		{
			base.Render();
		}

		/// <summary>
		/// True when any slot item is not disabled; an empty list gives false.
		/// </summary>
		private bool HaveSaveSlotAvailable()
		{
			for( int i = 0; i < _saveSlotSelection.Items.Count; i++ )
			{
				if( !_saveSlotSelection.Items[i].Disabled ) return true;
			}
			return false;
		}

		/// <summary>
		/// Enables Load Game only when some slot holds a loaded save not flagged for deletion. It
		/// runs when entering ShowMainMenu and MainMenu, so a deletion made in the slot list shows
		/// on return.
		/// </summary>
		private void RefreshLoadGameMenuSelection()
		{
			bool loadGameEnabled = false;
			_mainMenuSelection.Items[(int)MainMenuItems.LoadGame].Disabled = true;
			for( int i = 0; i < _saveSlotSelection.Items.Count; i++ )
			{
				var save = (SaveGame)_saveSlotSelection.Items[i].Tag;
				if( save.Loaded && !save.RequestDelete )
				{
					loadGameEnabled = true;
					_mainMenuSelection.Items[(int)MainMenuItems.LoadGame].Disabled = false;
					break;
				}
			}
			// The default item is chosen only while _mainMenuOpenedBefore is false;
			// StateTitleScreen clears the flag on each Press Start.
			if( !_mainMenuOpenedBefore )
			{
				_mainMenuSelection.Selection = loadGameEnabled ? (int)MainMenuItems.LoadGame : (int)MainMenuItems.NewGame;
				_mainMenuOpenedBefore = true;
			}
		}

		/// <summary>
		/// Puts the screen straight into the open-door layout that the intro and door animation
		/// normally produce, with the main group shown and the title elements hidden. It selects
		/// the slot holding player 0's save, in load mode, so StateSelectGameMode reads that save.
		/// It also picks the game-mode item from CurrentGameMode.
		/// </summary>
		private void SkipToGameModeSelection()
		{
			this._pressStartPanel.Visible = false;
			this._titleScreenControl.Visible = false;
			this._backgroundControl.Visible = false;
			this._mainMenuLeftDoor.Visible = true;
			this._mainMenuRightDoor.Visible = true;
			this._mainMenuLeftDoor.Position = this._mainMenuLeftDoor.Position.WithX(FINAL_LEFT_DOOR_POS);
			this._mainMenuRightDoor.Position = this._mainMenuRightDoor.Position.WithX(FINAL_RIGHT_DOOR_POS);
			this._versionNumber.Visible = true;
			this._mainGroup.Visible = true;
			
			this._menu.Focus = null;
			// Load mode is set so that, if Cancel leads back to the slot list, the saves are shown
			// as loadable.
			this._isSaveSlotForLoading = true;
			if( PlayerManager.Singleton.Synched && PlayerManager.Singleton.Players.Count > 0 )
			{
				var player = PlayerManager.Singleton.Players[0];
				for( int i = 0; i < this._saveSlotSelection.Items.Count; i++ )
				{
					var save = this._saveSlotSelection.Items[i].Tag as SaveGame;
					if( player.Save != null && save != null && player.Save == save ) this._saveSlotSelection.Selection = i;
				}
			}
			// Blacksmith and Challenge are not mapped here; Reset sets those selections itself.
			switch( GameInfo.Singleton.CurrentGameMode )
			{
				case GameMode.Story:
					this._gameModeSelection.Selection = (int)GameModeItems.Story;
					break;
				case GameMode.Tournament:
					this._gameModeSelection.Selection = (int)GameModeItems.Tournament;
					break;
				case GameMode.Speedrun:
					this._gameModeSelection.Selection = (int)GameModeItems.Speedrun;
					break;
			}
			this._menuTitleHeader.SkipIntro( false );
		}

		/// <summary>
		/// Plays the title intro in order: the background appears, then the logo, then the star
		/// glint, then the Press Start panel slides up, then its text steps through four colours.
		/// Each Update advances only the first unfinished step, found by checking which controls
		/// are visible. Any press jumps to EnterTitleScreenOrPopup at any point.
		/// </summary>
		public void StateTitleScreenIntro( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
				{
					this._mainMenuLeftDoor.Position = _mainMenuLeftDoor.Position.WithX( START_LEFT_DOOR_POS );
					this._mainMenuRightDoor.Position = _mainMenuRightDoor.Position.WithX( START_RIGHT_DOOR_POS );
					this._versionNumber.Visible = true;
					
					_backgroundControl.PlayAnimation( "Backgroundappear" );
					_backgroundControl.Animator.Paused = false;
					_titleScreenControl.Visible = false;
					_mainGroup.Visible = false;
					_pressStartPanel.Visible = false;
					_pressStart.Visible = false;
					// The panel starts at the screen's bottom edge, out of view.
					_pressStartPanel.Position = _pressStartPanel.Position.WithY( Renderer.Singleton.ScreenSize.Y );
					var pressStartSize = _pressStart.GetSize();
					pressStartSize = _pressStart.GetSize();
					// The width is the text width plus 24, rounded up so the stretchable middle is
					// a whole number of center segments, and the panel is centred by a negative
					// left offset. Example: text 100, margins 8 and 8, segment 16: (124 - 16) / 16
					// = 6.75, ceiling 7, then 7 * 16 + 16 = 128, so Size has x -64 and width 128.
					float targetWidth = pressStartSize.X + 24.0f;
					float segmentWidth = _pressStartPanel.TextureCenterSize.X;
					float	correctedWidth = (float)(Math.Ceiling( (targetWidth - _pressStartPanel.MarginLeft - _pressStartPanel.MarginRight) / segmentWidth ) * segmentWidth)
						+ _pressStartPanel.MarginLeft + _pressStartPanel.MarginRight;
					_pressStartPanel.Size = new Rectangle(
						(int)(correctedWidth * -0.5f),
						0,
						(int)correctedWidth,
						_pressStartPanel.Size.Height );
					_titleScreenStarControl.Visible = false;
					this.ActiveButtons = MenuButtons.None;
					
					// Music that is already playing is not restarted.
					if( !AudioManager.Singleton.IsMusicPlaying )
					{
						GameInfo.Singleton.PlayTitleScreenMusic();
					}
					break;
				}
				
				case FSM.StateStep.Update:
				{
					if( _titleScreenControl.Visible )
					{
						// The logo is the last part of the title screen to appear
						if( _pressStart.Visible )
						{
							_localTimer += deltaTime;
							// t is split into quarters: below 0.25 the disabled colour, then
							// activating, then deselected, and finally selected. At 1 the intro
							// ends.
							var t = Math.Min( 1.0f, _localTimer / PRESS_START_FADE_DURATION );
							if( t < (0.25f) )
							{
								_pressStart.TextColor = PanzerPaladinColors.TextDisabled;
							} else if( t < (0.5f) )
							{
								_pressStart.TextColor = PanzerPaladinColors.TextActivating;
							} else if( t < (0.75f) )
							{
								_pressStart.TextColor = PanzerPaladinColors.TextDeselected;
							} else
							{
								_pressStart.TextColor = PanzerPaladinColors.TextSelected;
							}
							if( t >= 1.0f )
							{
								this.EnterTitleScreenOrPopup();
							}
						}
						else if( _pressStartPanel.Visible )
						{
							_localTimer += deltaTime;
							// Eases the panel from the bottom edge up by its own height.
							float t = Math.Min( 1.0f, _localTimer / PRESS_START_SLIDE_DURATION );
							float pos = Renderer.Singleton.ScreenSize.Y;
							var y = Easing.EaseInOut( pos, pos-_pressStartPanel.Size.Height, t, EasingType.Quad, EasingType.Quad );
							_pressStartPanel.Position = _pressStartPanel.Position.WithY( (float)y );
							if( _localTimer >= PRESS_START_SLIDE_DURATION )
							{
								// The text becomes visible with alpha 0 and the timer restarts for
								// the colour steps, which replace this colour from the next Update
								// on.
								_pressStart.TextColor = _pressStart.TextColor.WithAlpha( 0 );
								_pressStart.Visible = true;
								_localTimer = 0.0f;
							}
						}
						else if( _titleScreenStarControl.Visible )
						{
							//wait for star animation to finish
							if( _titleScreenStarControl.Finished )
							{
								_titleScreenStarControl.Visible = false;
								_localTimer = 0.0f;
								_pressStartPanel.Visible = true;
							}
						}
						else
						{
							if( _titleScreenControl.Finished )
							{
								_titleScreenControl.PlayAnimation( "Logoidle" );
								_titleScreenStarControl.Visible = true;
								_titleScreenStarControl.PlayAnimation( "Starglint" );
							}
						}
						
					}
					else
					{
						if( _backgroundControl.Finished )
						{
							_backgroundControl.PlayAnimation( "Backgroundidle" );
							_titleScreenControl.Visible = true;
							_titleScreenControl.PlayAnimation("Logoappear");
						}
					}
					// A press from anyone skips the rest of the intro.
					if( InputManager.Singleton.SomeonePressedSomething( false, false ) != ParisInputType.None )
					{
						this.EnterTitleScreenOrPopup();
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Shows the finished title with a blinking Press Start. The first accepted input makes its
		/// sender the only player, with that input type, and the menu leaves through
		/// TitleScreenDisappear. Without input, once the title music has played longer than
		/// TitleScreenMusicDuration, the opening cutscene plays and then returns to the main menu
		/// context.
		/// </summary>
		public void StateTitleScreen( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
				{
					this._pressStart.TextColor = PanzerPaladinColors.TextSelected;
					this._titleScreenControl.Visible = true;
					// The blink timer counts down from BLINK_TIMER.
					this._localTimer = BLINK_TIMER;
					var pos = Renderer.Singleton.ScreenSize.Y;
					this._pressStartPanel.Position = this._pressStartPanel.Position.WithY( pos - this._pressStartPanel.Size.Height );
					this._pressStartPanel.Visible = true;
					this._pressStart.Visible = true;
					this.ActiveButtons = MenuButtons.None;

					this._backgroundControl.PlayAnimation("Backgroundidle");
					this._titleScreenControl.PlayAnimation("Logoidle");
					this._titleScreenControl.Visible = true;
					this._titleScreenStarControl.Visible = false;
					this._pressStart.Visible = true;
					this._pressStartWaitForInputTimer = 0.0f;
					break;
				}
				
				case FSM.StateStep.Update:
				{
					this._localTimer -= deltaTime;
					if( this._localTimer < 0.0f )
					{
						this._pressStart.Visible = !this._pressStart.Visible;
						this._localTimer = BLINK_TIMER;
					}
					
					var singlePlayer = InputManager.Singleton.SomeonePressedSomething( false, false );
					if( !_pressStartIgnoreInputFrame && singlePlayer != ParisInputType.None ) // Press start
					{
						// Weapons are fetched only when the main menu has not been opened since
						// the flag was last cleared. Clearing the flag here makes
						// RefreshLoadGameMenuSelection pick a default item again.
						if( !_mainMenuOpenedBefore ) GameInfo.Singleton.FetchWeapons();
						_mainMenuOpenedBefore = false;
						
						// Players are cleared first, so the one who pressed becomes player 0, the
						// player that the save and remix checks read.
						PlayerManager.Singleton.Players.Clear();
						PlayerManager.Singleton.AddPlayer( singlePlayer );
						ResetController();
						AudioManager.Singleton.PlaySound( MenuSounds.ENTER_SOUND );
						
						this._fsm.ChangeState( (byte)States.TitleScreenDisappear );
					}
					else
					{
						this._pressStartWaitForInputTimer += deltaTime;
						if( AudioManager.Singleton.IsMusicPlaying && AudioManager.Singleton.MusicPlayTime > GameInfo.Singleton.TitleScreenMusicDuration )
						{
							AudioManager.Singleton.StopMusic( 0.2f );
							CutsceneContext.AllowAnyButtonToSkip = true;
							CutsceneContext.CutscenesToLoad = new string[] { GameSettings.Singleton.OpeningCutscenePath };
							CutsceneContext.NextContext = GameSettings.Singleton.GameContextMainMenu;
							CutsceneContext.SwitchTo( 1.0f, Color.Black, false, false );
							// Returns before the ignore flag below is cleared.
							return;
						}
					}
					// Cleared at the end of every Update, so the ignore lasts one frame.
					this._pressStartIgnoreInputFrame = false;
					break;
				}
			}
		}
		
		/// <summary>
		/// Slides the Press Start panel back below the screen, then plays the logo's disappear
		/// animation and waits for it to end before loading saves. End hides the logo.
		/// </summary>
		public void StateTitleDisappear( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
					this._pressStart.Visible = false;
					this._localTimer = 0.0f;
					break;
				
				case FSM.StateStep.Update:
					if( _pressStartPanel.Visible )
					{
						_localTimer += deltaTime;
						var t = Math.Min( 1.0f, _localTimer / PRESS_START_SLIDE_DURATION );
						float pos = Renderer.Singleton.ScreenSize.Y;
						// The reverse of the intro slide: from the raised position down to the
						// bottom edge.
						var y = Easing.EaseInOut( pos-_pressStartPanel.Size.Height, pos, t, EasingType.Quad, EasingType.Quad );
						_pressStartPanel.Position = _pressStartPanel.Position.WithY( (float)y );
						if( _localTimer >= PRESS_START_SLIDE_DURATION )
						{
							_pressStartPanel.Visible = false;
							_titleScreenControl.PlayAnimation( "Logodisappear" );
						}
					}
					else if( _titleScreenControl.Finished )
					{
						this._fsm.ChangeState( (byte)States.LoadingSaveData );
					}
					break;
				
				case FSM.StateStep.End:
					this._titleScreenControl.Visible = false;
					break;
			}
		}

		/// <summary>
		/// Waits, with no focus and no prompts, until every slot's save reports Ready; the Update
		/// returns at the first save that is not ready. End swaps the title background for the
		/// closed doors.
		/// </summary>
		public void StateLoadingSaveData( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
					this._menu.Focus = null;
					this.ActiveButtons = MenuButtons.None;
					break;

				case FSM.StateStep.Update:
					for( int i = 0; i < _saveSlotSelection.Items.Count; i++ )
					{
						var save = (SaveGame)_saveSlotSelection.Items[i].Tag;
						if( !save.Ready ) return;
					}
					this._fsm.ChangeState( (byte)States.ShowMainMenu );
					break;
				
				case FSM.StateStep.End:
					this._backgroundControl.Visible = false;
					this._mainMenuLeftDoor.Visible = true;
					this._mainMenuRightDoor.Visible = true;
					break;
			}
		}
		
		/// <summary>
		/// Opens the doors, then shows the main list greyed out. It switches to normal colours once
		/// the title header is halfway lit, and moves to MainMenu when the header has finished.
		/// </summary>
		public void StateShowMainMenu( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
					this._localTimer = 0.0f;
					this._mainGroup.Visible = true;
					
					this._menuTitleHeader.Play();
					this._mainMenuSelection.Visible = false;
					RefreshLoadGameMenuSelection();

					break;
				
				case FSM.StateStep.Update:
					// During the door opening the Update breaks early, so the header's finish is
					// checked only after the doors are fully open.
					if( _localTimer < DOOR_OPEN_DURATION )
					{
						_localTimer += deltaTime;
						// Example: at 0.35 s, t = 0.5 and the eased doors are halfway open, the
						// left at -60 and the right at 214.
						var t = ParisMath.Clamp( _localTimer / DOOR_OPEN_DURATION, 0, 1 );
						this._mainMenuLeftDoor.Position = _mainMenuLeftDoor.Position.WithX(
							(float)Easing.EaseInOut( START_LEFT_DOOR_POS, FINAL_LEFT_DOOR_POS, t, EasingType.Quad, EasingType.Quad ) );
						this._mainMenuRightDoor.Position = _mainMenuRightDoor.Position.WithX(
							(float)Easing.EaseInOut( START_RIGHT_DOOR_POS, FINAL_RIGHT_DOOR_POS, t, EasingType.Quad, EasingType.Quad ) );
						break;
					}
					else if( _mainMenuSelection.Visible == false )
					{
						_mainMenuSelection.Visible = true;
						SetMainMenuTextSelectionColors( PanzerPaladinColors.TextDisabled, PanzerPaladinColors.TextDisabled, PanzerPaladinColors.TextDisabled );
					}
					else if( this._menuTitleHeader.HalfwayLit )
					{
						SetMainMenuTextSelectionColors( PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled );
					}
					if( this._menuTitleHeader.IsDonePlaying )
					{
						this._fsm.ChangeState( (byte)States.MainMenu );
					}
					break;
			}
		}

		/// <summary>
		/// Shows the main list with focus and the Ok and Cancel prompts. _localTimer is set here,
		/// but this state has no slide-in, so the list appears in place. End hides the list and
		/// drops focus.
		/// </summary>
		public void StateMainMenu( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
					RefreshLoadGameMenuSelection();
					this._versionNumber.Visible = true;
					this._localTimer = MENU_MOVE_DURATION;
					this._mainGroup.Visible = true;
					this._mainMenuGroup.Visible = true;
					_menu.Focus = this._mainMenuSelection;
					this._mainMenuSelection.Visible = true;
					this._menuTitleHeader.Title = new LocID( "mnuMainMenu" );
					this.ActiveButtons = MenuButtons.Ok | MenuButtons.Cancel;
					break;
				
				case FSM.StateStep.Update:
					break;
				
				case FSM.StateStep.End:
					this._mainMenuSelection.Visible = false;
					_menu.Focus = null;
					break;
			}
		}

		/// <summary>
		/// Slides in the slot list and labels each slot: loaded saves show their play time, others
		/// the empty label. In load mode empty slots are disabled; in new-game mode occupied slots
		/// are disabled but stay selectable, so X can delete them. Moving forward selects the most
		/// recently saved slot for loading, or the first empty one for a new game.
		/// </summary>
		public void StateSelectSlot( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
				{
					this._localTimer = MENU_MOVE_DURATION;
					this._saveSlotGroup.Position = new Vector3( -EngineSettings.Singleton.GameResolution.X, 0.0f, 0.0f );
					this._saveSlotGroup.Visible = true;
					
					this._menuTitleHeader.Title = this._isSaveSlotForLoading ? new LocID( "mnuLoadGame" ) : new LocID( "mnuNewGame" );
					
					var firstEmptySlot = -1;
					var lastPlayedSlot = -1;
					this._saveSlotSelection.AllowSelectingDisabled = !this._isSaveSlotForLoading;
					for( int i = 0; i < _saveSlotSelection.Items.Count; i++ )
					{
						var item = _saveSlotSelection.Items[i] as TextSelectionItem;
						if( item != null )
						{
							var save = (SaveGame)_saveSlotSelection.Items[i].Tag;
							if( save.Loaded && !save.RequestDelete )
							{
								const string TIME_FORMAT_STRING = "{0}h {1}m {2}s";
								// Example: TimePlayed 3725 s gives hours 1, mins (3725 - 3600) /
								// 60 = 2 and secs 3725 - 3720 = 5, shown as "1h 2m 5s".
								int hours =	(int)Math.Floor( save.TimePlayed / (60 * 60));
								int mins = (int)Math.Floor( (save.TimePlayed - (hours * 3600) ) / 60 );
								int secs = (int)Math.Floor( save.TimePlayed - ( (hours*3600) + (mins*60) ) );
								item.Text = string.Format( TIME_FORMAT_STRING, hours, mins, secs );
								// Keeps the slot with the latest Timestamp; because of >=, a tie
								// goes to the later slot.
								if( lastPlayedSlot < 0 || save.Timestamp >= ((SaveGame)_saveSlotSelection.Items[lastPlayedSlot].Tag).Timestamp ) lastPlayedSlot = i;
								_saveSlotSelection.Items[i].Disabled = !this._isSaveSlotForLoading;
							}
							else
							{
								if( firstEmptySlot < 0 ) firstEmptySlot = i;
								item.Text = LocManager.Singleton.GetString( "mnuEmpty" );
								_saveSlotSelection.Items[i].Disabled = this._isSaveSlotForLoading;
							}
						}
					}

					if( this._isMovingForwardInMenuTree )
					{
						if( this._isSaveSlotForLoading )
						{
							this._saveSlotSelection.Selection = lastPlayedSlot;
						}
						else
						{
							this._saveSlotSelection.Selection = firstEmptySlot;
						}
					}

					// X is labelled as delete on this screen; UpdateSelectSlotPick decides whether
					// it shows.
					this._buttonDisplay.SetLocID( MenuButtons.X, new LocID( "mnuDelete" ) );
					UpdateSelectSlotPick();
					break;
				}

				case FSM.StateStep.Update:
				{
					this.UpdateMenuSlideIn( this._saveSlotGroup, deltaTime, this._saveSlotSelection );
					// The prompts are recomputed only when the highlighted slot changes.
					if( this._saveSlotSelection.HasChanged )
					{
						this.UpdateSelectSlotPick();
					}
					break;
				}

				case FSM.StateStep.End:
				{
					_menu.Focus = null;
					this._saveSlotGroup.Visible = false;
					break;
				}
			}
		}

		/// <summary>
		/// Slides in the game-mode list for the selected slot's save. Speedrun needs at least one
		/// stage entry in the save unless the unlock-all-speedruns cheat is on. Tournament shows
		/// the locked label and stays disabled until the save enables it. The short scroll bar
		/// appears after the slide if more items are visible than fit.
		/// </summary>
		public void StateSelectGameMode( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
				{
					// Clearing the mode here means that backing out of the story screen also
					// leaves no mode chosen.
					GameInfo.Singleton.CurrentGameMode = GameMode.None;
					GameInfo.Singleton.IsStoryModeRemixed = false;
					this._localTimer = MENU_MOVE_DURATION;
					this._gameModeGroup.Position = new Vector3( -EngineSettings.Singleton.GameResolution.X, 0.0f, 0.0f );
					this._gameModeGroup.Visible = true;
					this._menuTitleHeader.Title = new LocID( "mnuGameModes" );

					// Relies on a slot being selected; after a return from a mode,
					// SkipToGameModeSelection has set it.
					var save = (SaveGame)_saveSlotSelection.SelectedItem.Tag;
					this._gameModeSelection.Items[(int)GameModeItems.Story].Disabled = false;
					this._gameModeSelection.Items[(int)GameModeItems.Speedrun].Disabled = save.StagesInfo.Count == 0 && !CheatManager.Singleton.IsActive( (int)GameCheats.UnlockAllSpeedruns );
					var hasTournament = save.IsTournamentModeEnabled();
					(this._gameModeSelection.Items[(int)GameModeItems.Tournament] as TextSelectionItem).TextLocId = new LocID(hasTournament ? "mnu" + GameModeItems.Tournament.ToString() : "mnuLockedStage");
					this._gameModeSelection.Items[(int)GameModeItems.Tournament].Disabled = !hasTournament;

					this.ActiveButtons = MenuButtons.Ok | MenuButtons.Cancel;

					if( this._isMovingForwardInMenuTree )
						_gameModeSelection.ResetSelection();
					_gameModeSelection.ScrollVisible = false;

					if( !AudioManager.Singleton.IsMusicPlaying )
					{ 
						GameInfo.Singleton.PlayTitleScreenMusic();
					}

					break;
				}

				case FSM.StateStep.Update:
				{
					this.UpdateMenuSlideIn( this._gameModeGroup, deltaTime, this._gameModeSelection );
					if( this._localTimer <= 0.0f && this._gameModeSelection.TotalVisibleItems > this._gameModeSelection.MaxShownItems )
					{
						this._scrollBarShort.Visible = true;
						this._gameModeSelection.ScrollVisible = true;
					}
					break;
				}

				case FSM.StateStep.End:
				{
					this._scrollBarShort.Visible = false;
					this._gameModeGroup.Visible = false;
					_menu.Focus = null;
					break;
				}
			}
		}

		/// <summary>
		/// Slides in the carousel and raises the heading to -40. Remixed, at index 1, is enabled
		/// only if the save has remix mode, and moving forward selects it when it was the save's
		/// last choice and is available. While the carousel has focus, the name text follows the
		/// highlighted item, and Ok is offered only when that item is enabled and the carousel is
		/// not scrolling. End puts the heading back.
		/// </summary>
		public void StateSelectStory( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
				{
					this._localTimer = MENU_MOVE_DURATION;
					this._storyGroup.Position = new Vector3( -EngineSettings.Singleton.GameResolution.X, 0.0f, 0.0f );
					this._storyGroup.Visible = true;
					this._menuTitleHeaderTransitionStartY = this._menuTitleHeader.Position.Y;
					this._menuTitleHeader.Title = new LocID( "mnuStoryMode" );

					var save = (SaveGame)_saveSlotSelection.SelectedItem.Tag;
					var remixIsAvailable = save.IsRemixModeEnabled();
					this._storySelection.SetItemDisabled( 1, !remixIsAvailable );
					
					if( this._isMovingForwardInMenuTree )
					{
						this._storySelection.SelectedIndex = save.LastStoryModeRemixed && remixIsAvailable ? 1 : 0;
					}
					
					break;
				}
				
				case FSM.StateStep.Update:
					this.ApplyHeadingSlide( this._menuTitleHeaderTransitionStartY, -40.0f );
					this.UpdateMenuSlideIn( this._storyGroup, deltaTime, this._storySelection );
					if( _menu.Focus == this._storySelection )
					{
						this._storyCurrentSelectionName.Text = this._storySelection.SelectedInfo.Name;
						if( ( this._storySelection.IsScrolling && this._storySelection.IsCarousel ) ||
							this._storySelection.SelectedInfo.Disabled )
						{
							this.ActiveButtons = MenuButtons.Cancel;
						}
						else
						{
							this.ActiveButtons = MenuButtons.Ok | MenuButtons.Cancel;
						}
					}
					
					break;
				
				case FSM.StateStep.End:
					this._storyGroup.Visible = false;
					_menu.Focus = null;
					this._menuTitleHeader.Position = _menuTitleHeader.Position.WithY( this._menuTitleHeaderInitialY );
					break;
			}
		}

		/// <summary>
		/// Slides in the difficulty list; moving forward selects Normal. Choosing an item runs
		/// DifficultySelected through the item callback, since Accept has no case for this state.
		/// </summary>
		public void StateDifficulty( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
				{
					this._localTimer = MENU_MOVE_DURATION;
					this._difficultyGroup.Position = new Vector3( -EngineSettings.Singleton.GameResolution.X, 0.0f, 0.0f );
					this._mainMenuSelection.Visible = false;
					this._difficultySelection.Visible = true;
					this.ActiveButtons = MenuButtons.Ok | MenuButtons.Cancel;
					
					if( this._isMovingForwardInMenuTree )
						_difficultySelection.Selection = (int)Difficulty.Normal;
					break;
				}

				case FSM.StateStep.Update:
					UpdateMenuSlideIn( this._difficultyGroup, deltaTime, this._difficultySelection );
					break;
				
				case FSM.StateStep.End:
					this._difficultySelection.Visible = false;
					_menu.Focus = null;
					break;
			}
		}

		/// <summary>
		/// Coming back from a reset popup, the list stays in place and only regains focus.
		/// Otherwise it slides in, with the scroll bar hidden until the slide ends. Entering from
		/// the main menu also resets the selection and the change flag.
		/// </summary>
		public void StateOptions( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
				{
					this._menuTitleHeader.Title = new LocID( "mnuOptions" );
					this._menuTitleHeaderTransitionStartY = this._menuTitleHeader.Position.Y;
					this._mainMenuSelection.Visible = false;
					if( _fsm.PreviousState != (byte)States.WaitForPopup )
					{
						this._optionsGroup.Position = new Vector3( -EngineSettings.Singleton.GameResolution.X, 0.0f, 0.0f );
						this._optionsSelection.Visible = true;
						this._options.CurrentController = this.Controller;
						this._localTimer = MENU_MOVE_DURATION;
						this._scrollBarTall.Visible = false;
						this._optionsSelection.ScrollVisible = false;
					}
					else
					{
						_menu.Focus = this._optionsSelection;
					}

					if( _fsm.PreviousState == (byte)States.MainMenu )
					{
						this._optionsSelection.ResetSelection();
						this._options.HaveChanged = false;
					}
					
					this.ActiveButtons = MenuButtons.Cancel;

					break;
				}

				case FSM.StateStep.Update:
				{
					this.UpdateMenuSlideIn( this._optionsGroup, deltaTime, this._optionsSelection );
					this.ApplyHeadingSlide( this._menuTitleHeaderTransitionStartY, -40.0f );

					if( this._localTimer <= 0.0f && this._optionsSelection.TotalVisibleItems > this._optionsSelection.MaxShownItems )
					{
						this._scrollBarTall.Visible = true;
						this._optionsSelection.ScrollVisible = true;
					}
					// Options gets its per-frame tick only while this state is active.
					this._options.Tick(deltaTime);
					break;
				}

				case FSM.StateStep.End:
				{
					this._scrollBarTall.Visible = false;
					// On the way back to the main menu, a settings save is requested and weapons
					// are fetched again if options or bindings changed, and the heading is
					// restored.
					if( _fsm.NextState == (byte)States.MainMenu )
					{
						if( this._options.HaveChanged || this._buttonConfigChanged )
						{
							SaveSystemBase.Singleton.RequestSave( typeof( SettingsSaveGame ) );
							GameInfo.Singleton.FetchWeapons();
						}
						this._menuTitleHeader.Title = new LocID( "mnuMainMenu" );
						this._menuTitleHeader.Position = _menuTitleHeader.Position.WithY( _menuTitleHeaderInitialY );
					}
					// The list stays visible behind a popup, so returning to it needs no slide-in.
					if( _fsm.NextState != (byte)States.WaitForPopup )
						this._optionsSelection.Visible = false;
					_menu.Focus = null;
					break;
				}
			}
		}

		/// <summary>
		/// Slides in a freshly built action list. While a countdown runs, each Update shows the
		/// remaining time on the highlighted item and looks for a newly pressed input, first among
		/// the ParisButton values and then among keyboard keys from 1 to below KeyboardLast. The
		/// first input found is recorded and, once released, saved as that action's only custom
		/// input. Leaving the screen stops a running countdown.
		/// </summary>
		public void StateButtonConfig( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
				{
					this._menuTitleHeader.Title = new LocID( "mnuCustomizeControls" );
					this._buttonConfigGroup.Position = new Vector3( -EngineSettings.Singleton.GameResolution.X, 0.0f, 0.0f );
					this.SetupButtonConfigSelection();
					this._buttonConfigSelection.Visible = true;
					this._localTimer = MENU_MOVE_DURATION;
					this.ActiveButtons = MenuButtons.Ok | MenuButtons.Y | MenuButtons.Cancel;
					break;
				}

				case FSM.StateStep.Update:
				{
					this.UpdateMenuSlideIn( this._buttonConfigGroup, deltaTime, this._buttonConfigSelection );
					if( !this._buttonConfigCountdownActive )
						break;

					var item = (InputActionSelectionItem)this._buttonConfigSelection.SelectedItem;
					this._buttonConfigCountdownTimer -= deltaTime;
					item.CountdownTimer = this._buttonConfigCountdownTimer;
					var type = Controller.GetControllerType();
					if( this._buttonConfigHeldButton < 0 )
					{
						// The first input pressed during the countdown (the Ok press that started it is
						// still held, so it is not new) becomes the binding once it is released.
						foreach( int button in Enum.GetValues( typeof( ParisButton ) ) )
						{
							if( button != (int)ParisButton.KeyboardFirst && button != (int)ParisButton.KeyboardLast &&
								InputManager.Singleton.IsDown( type, button, 0.5f, false ) && !InputManager.Singleton.IsDown( type, button, 0.5f, true ) )
							{
								this._buttonConfigHeldButton = button;
								break;
							}
						}
						// Keyboard keys are scanned only if no ParisButton matched, and the loop
						// stops at the first key found.
						for( int key = 1; key < (int)ParisButton.KeyboardLast && this._buttonConfigHeldButton < 0; key++ )
						{
							if( InputManager.Singleton.IsDown( type, key, 0.5f, false ) && !InputManager.Singleton.IsDown( type, key, 0.5f, true ) )
								this._buttonConfigHeldButton = key;
						}
					}
					else if( !InputManager.Singleton.IsDown( type, this._buttonConfigHeldButton, 0.5f, false ) )
					{
						// Reached on the first Update where the recorded input is no longer down;
						// the action's custom inputs are replaced by this single binding.
						var inputs = new List<InputData>();
						this.AddInputBindingToList( inputs, this._buttonConfigHeldButton, InputData.ComboGroup.None );
						item.Action.CustomInputs = inputs;
						this._buttonConfigChanged = true;
						AudioManager.Singleton.PlaySound( MenuSounds.CONFIRM_SOUND );
						this.StopButtonConfigCountdown();
						break;
					}
					// Nothing bound before the countdown ran out: the old binding stays.
					if( this._buttonConfigCountdownTimer <= 0.0f )
						this.StopButtonConfigCountdown();
					break;
				}

				case FSM.StateStep.End:
				{
					if( this._buttonConfigCountdownActive )
						this.StopButtonConfigCountdown();
					if( _fsm.NextState != (byte)States.WaitForPopup )
						this._buttonConfigSelection.Visible = false;
					_menu.Focus = null;
					break;
				}
			}
		}

		/// <summary>
		/// Fades to black, hides the menu while the screen is dark, fades back in and restarts the
		/// intro. The background is set to its appear animation but kept paused until
		/// StateTitleScreenIntro's Start unpauses it.
		/// </summary>
		public void StateBackToTitleScreen( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
					this._mainMenuSelection.Visible = true;
					ContextManager.Singleton.RequestFadeOut( 0.5f, Color.Black, true );
					this._backgroundControl.PlayAnimation( "Backgroundappear" );
					this._backgroundControl.Visible = true;
					this._backgroundControl.Animator.Paused = true;
					this.ActiveButtons = MenuButtons.None;
					break;
				
				case FSM.StateStep.Update:
					if( ContextManager.Singleton.Fadestate == FadeState.FadedOut )
					{
						this._titleScreenControl.Visible = false;
						this._versionNumber.Visible = false;
						this._mainGroup.Visible = false;
						ContextManager.Singleton.RequestFadeIn( 0.5f );
					}
					else if( ContextManager.Singleton.Fadestate == FadeState.FadedIn )
					{
						this._fsm.ChangeState( (byte)States.TitleScreenIntro );
					}
					break;
				
				case FSM.StateStep.End:
					break;
			}
		}

		/// <summary>
		/// Idle state while a popup is up. The options text is forced to the disabled colour, focus
		/// and prompts are removed, and the popup's button text style is applied again every frame.
		/// End leaves only Cancel active until the next state's Start sets its own prompts.
		/// </summary>
		public void StateWaitForPopup( FSM.StateStep stateStep, float deltaTime )
		{
			switch( stateStep )
			{
				case FSM.StateStep.Start:
					this._optionsGroup.ForcedTextColor = PanzerPaladinColors.TextDisabled;
					this._menu.Focus = null;
					this.ActiveButtons = MenuButtons.None;
					this.ButtonDisplay.RefreshLayout();
					ContextManager.Singleton.Popup.SetupButtonDisplayText( PanzerPaladinColors.TextDeselected, TextCase.UpperCase );
					break;
				case FSM.StateStep.Update:
					ContextManager.Singleton.Popup.SetupButtonDisplayText( PanzerPaladinColors.TextDeselected, TextCase.UpperCase );
					break;
				case FSM.StateStep.End:
					this._optionsGroup.ForcedTextColor = null;
					this.ActiveButtons = MenuButtons.Cancel;
					this.ButtonDisplay.RefreshLayout();
					break;
			}
		}
    }
}
