using Microsoft.Xna.Framework;
using NLog;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Data;
using Paris.Engine.Game.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Shaders;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Engine.System.Popup;
using Paris.Engine.System.RichPrescence;
using Paris.Game.Levels;
using Paris.Game.Menu.Control;
using Paris.Game.System;
using Paris.System.FSM;
using Paris.System.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paris.Game.HUD;
using Paris.Game.Data;

namespace Paris.Game.Menu
{
	/// <summary>
	/// The level selection menu.
	/// </summary>
	public class LevelSelectMenu : MenuBase
	{
		private static Logger log = LogManager.GetCurrentClassLogger();

		/// <summary>States of the menu.</summary>
		private enum States
		{
			Initializing,
			Appearing,
			/// <summary>
			/// The scanning animation plays, allowing the levels to be seen
			/// </summary>
			ScanAndShowPortraits,
			/// <summary>
			/// The portrait changes
			/// </summary>
			ChangeSelectedPortrait,
			/// <summary>
			/// The cross wire changes position on the selected level
			/// </summary>
			ChangeSelectedLevel,
			/// <summary>
			/// The map moves to the correct level
			/// </summary>
			ChangeWorldMapPosition,
			/// <summary>
			/// The name and flag of the country changes
			/// </summary>
			ChangeSelectedLevelInfo,
			/// <summary>
			/// The stage/boss title and name changes
			/// </summary>
			ChangeSelectedLevelBossInfo,
			/// <summary>
			/// The portraits can be scrolled, and the level selected
			/// </summary>
			SelectLevel,
			/// <summary>
			/// The portrait carousel is scrolling
			/// </summary>
			ScrollPortraits,
			/// <summary>
			/// The selector flies over to the selection
			/// </summary>
			FlyOverToSelection,
			/// <summary>
			/// The menu for the inverted tower backdrop ...
			/// </summary>
			InvertedTowerAppearing,
			/// <summary>
			/// ... then branches out into the paths to the inverted towers
			/// </summary>
			InvertedTowerShowPath,
			/// <summary>
			/// Showing a warning popup
			/// </summary>
			WaitForPopup,
		}

		/// <summary>Speed the scan moves horizontally at on the map</summary>
		private static readonly float SCAN_SPEED = 900f;
		/// <summary>Time for a portrait to "snap" in place as the enemy is "detected" by the scan</summary>
		private static readonly float PORTRAIT_PLACEMENT_DURATION = 0.25f;
		/// <summary>Initial vertical offset when a portrait is placed</summary>
		private static readonly float PORTRAIT_PLACEMENT_INITIAL_OFFSET_Y = -16f;
		/// <summary>Amount the line under the selected country name is offset compared to the bottom left of the country text</summary>
		private static readonly Vector2 SELECTED_LEVEL_LINE_OFFSET = new Vector2(4f, 4f);
		/// <summary>Duration of sliding for name and title changes</summary>
		private static readonly float PORTRAIT_NAME_TITLE_SLIDE_IN_DURATION = 0.14f;
		/// <summary>Duration for moving the world map</summary>
		private static readonly float WORLD_MAP_SLIDE_NORMAL_DURATION = 0.8f;
		/// <summary>Duration for moving the world map when having to move twice</summary>
		private static readonly float WORLD_MAP_SLIDE_QUICK_DURATION = 0.2f;
		/// <summary>Real Y position of the world map, when viewing levels</summary>
		private static readonly float WORLD_MAP_POSITION_NORMAL_Y = 0f;
		/// <summary>Real Y position of the world map, when viewing inverted tower</summary>
		private static readonly float WORLD_MAP_POSITION_INVERTED_TOWER_Y = 64f;
		/// <summary>Wait after the inverted tower path is done, before going to the stage</summary>
		private static readonly float INVERTED_TOWER_PATH_DONE_WAIT = 1f;
		/// <summary>Speed the title header scrolls</summary>
		private const float HEADING_SCROLL_SPEED = 30f;
		/// <summary>Offset for the inverted tower icon on the map</summary>
		private static readonly float INVERTED_TOWER_SCHEMATIC_OFFSET = -96f;
		/// <summary>Duration of the fly from the level icon to the portrait</summary>
		private static readonly float FLY_DURATION = 1.2f;
		/// <summary>Position on the X axis where the fly starts</summary>
		private static readonly float FLY_INITIAL_POSITION_X = 400f;

		/// <summary>The current player info </summary>
		private PlayerInfo _playerInfo;
		/// <summary>The game object containing the world map</summary>
		private GroupControl _stageSelectGroup;
		/// <summary>The list of game objects of stages</summary>
		private List<StageSelectControl> _stageSelectControls = new List<StageSelectControl>();
		/// <summary>The map</summary>
		private AnimatedObjectControl _worldMap;
		/// <summary>World map borders</summary>
		private AnimatedObjectControl _worldMapBorders;
		/// <summary>Arrows on each side of the portrait</summary>
		private AnimatedObjectControl _portraitSelectionArrows;
		/// <summary>Portrait that is selecting a country/boss</summary>
		private AnimatedObjectControl _portraitSelector;
		/// <summary>Carousel of portraits</summary>
		private CarouselControl _portraitsCarousel;
		/// <summary>Title over the name of the currently selected portrait</summary>
		private MenuTextControl _portraitSelectionTitle;
		/// <summary>Name of the currently selected portrait</summary>
		private MenuTextControl _portraitSelectionName;
		/// <summary>Frame around the selected portrait</summary>
		private AnimatedObjectControl _portraitSelectionFrame;
		/// <summary>Group of <code>StageAppearControl</code></summary>
		private GroupControl _stageGroup;
		/// <summary>Previous world map position before moving to the next</summary>
		private Vector3 _previousWorldMapPosition = Vector3.Zero;
		/// <summary>Inverted tower schematic offset from the world map position</summary>
		private float _previousInvertedTowerSchematicOffsetY;
		/// <summary>Target duration for moving world map</summary>
		private float _worldMapScrollDuration;
		/// <summary>Initial position of the inverted tower control icon</summary>
		private Vector2 _invertedTowerStageControlInitialPos = Vector2.Zero;
		/// <summary>True when the displayed world map position should be in inverted tower mode, false for normal levels. Used when the world map is moving</summary>
		private bool _isWorldMapViewingInvertedTower;
		/// <summary>True when moving the world map</summary>
		private bool _isWorldMapMoving;
		/// <summary>Initial position of the scanline</summary>
		private Vector2 _scanlineInitialPos = Vector2.Zero;
		/// <summary>Title box over the name of the currently selected portrait (initial position)</summary>
		private Vector2 _portraitSelectionTitleInitialPosition = Vector2.Zero;
		/// <summary>Title box over the name of the currently selected portrait (final position when not sliding)</summary>
		private Vector2 _portraitSelectionTitleFinalPosition = Vector2.Zero;
		/// <summary>Name box over the name of the currently selected portrait (initial position)</summary>
		private Vector2 _portraitSelectionNameInitialPosition = Vector2.Zero;
		/// <summary>Name box over the name of the currently selected portrait (final position when not sliding)</summary>
		private Vector2 _portraitSelectionNameFinalPosition = Vector2.Zero;
		/// <summary>Name of the currently selected country</summary>
		private MenuTextControl _selectedLevelName;
		/// <summary>Flag of the currently selected country</summary>
		private AnimatedObjectControl _selectedLevelFlag;
		/// <summary>Line below the name of the currently selected country</summary>
		private AnimatedObjectControl _selectedLevelLine;
		/// <summary>Scan line</summary>
		private AnimatedObjectControl _scanline;
		/// <summary>Gradient shader for the selected level name</summary>
		private GradientFontShaderData _gradientFontShaderData = null;
		/// <summary>Is the selected level name visible</summary>
		private bool _isSelectedLevelNameVisible = false;
		/// <summary>Line below the name of the currently selected country</summary>
		private AnimatedGaugeBar _selectedLevelLineGauge;
		/// <summary>Group of the menu buttons</summary>
		private GroupControl _buttonsGroup;
		/// <summary>Text from the current difficulty</summary>
		private MenuTextControl _currentDifficultyText;
		private ButtonControl _buttonDifficulty;
		/// <summary>The next portrait index being displayed</summary>
		private int _movingPortraitIndex = 0;
		/// <summary>Timer for usage in different states</summary>
		private float _stateTimer = 0;
		/// <summary>Cross wire</summary>
		private AnimatedObjectControl _reticle;
		/// <summary>Current menu difficulty selected</summary>
		private Difficulty _currentDifficulty = Difficulty.Normal;
		/// <summary>Title header</summary>
		private MenuTitleHeader _headingText;
		/// <summary>Heading text width</summary>
		private float _headingTextWidth;
		/// <summary>The first stage selected to play</summary>
		private StageInfo _levelIntroStage;
		/// <summary>Inverted tower group</summary>
		private GroupControl _invertedTowerGroup;
		/// <summary>Inverted tower background (locked area)</summary>
		private AnimatedObjectControl _invertedTowerBackground;
		/// <summary>Inverted tower control icon (on map)</summary>
		private StageSelectControl _invertedTowerStageControl;
		/// <summary>Inverted tower schematic (on map)</summary>
		private AnimatedObjectControl _invertedTowerSchematic;
		/// <summary>Inverted tower progression path</summary>
		private AnimatedObjectControl _invertedTowerPath;
		/// <summary>True when the inverted tower path is being moved onscreen</summary>
		private bool _playInvertedTowerPathMoveSound;

		/// <summary>
		/// Constructor
		/// </summary>
		public LevelSelectMenu() : base(0, "Menu\\Project\\LevelSelectHUD") { }

		/// <summary>
		/// Player info
		/// </summary>
		public PlayerInfo PlayerInfo
		{
			get { return _playerInfo; }
		}

		/// <summary>
		/// Save of the current player
		/// </summary>
		public SaveGame CurrentSave
		{
			get { return (PlayerInfo != null) ? (SaveGame)PlayerInfo.Save : null; }
		}

		/// <summary>True when the menu input works, false otherwise</summary>
		private bool IsInputActive { get; set; }
		/// <summary>True while the current state involves changing of the selection</summary>
		private bool IsChangingSelection
		{
			get { return _fsm.IsInState((byte)States.ChangeSelectedPortrait) || _fsm.IsInState((byte)States.ChangeSelectedLevel) || _fsm.IsInState((byte)States.ChangeSelectedLevelInfo) || _fsm.IsInState((byte)States.ChangeSelectedLevelBossInfo) || _fsm.IsInState((byte)States.ChangeWorldMapPosition); }
		}

		/// <summary>
		/// Init and preload resources that will be used
		/// </summary>
		public override void Init()
		{
			base.Init();
			_stageSelectGroup = (GroupControl)_menu.GetGameObjectByName("StageSelectGroup");
			_worldMap = (AnimatedObjectControl)_menu.GetGameObjectByName("WorldMap");
			_worldMap.Animator.AnimMessageTriggered += WorldMapAnimMessageTriggered;
			_worldMapBorders = (AnimatedObjectControl)_menu.GetGameObjectByName("WorldMapBorders");
			_worldMapBorders.Visible = false;
			_portraitSelectionArrows = (AnimatedObjectControl)_menu.GetGameObjectByName("PortraitSelectionArrows");
			_portraitSelector = (AnimatedObjectControl)_menu.GetGameObjectByName("Selector");
			_portraitsCarousel = (CarouselControl)_menu.GetGameObjectByName("PortraitsCarousel");
			_portraitSelectionTitle = (MenuTextControl)_menu.GetGameObjectByName("PortraitSelectionTitle");
			_portraitSelectionName = (MenuTextControl)_menu.GetGameObjectByName("PortraitSelectionName");
			_portraitSelectionTitleFinalPosition = _portraitSelectionTitle.Position2D;
			_portraitSelectionNameFinalPosition = _portraitSelectionName.Position2D;
			_portraitSelectionFrame = (AnimatedObjectControl)_menu.GetGameObjectByName("PortraitSelectionFrame");
			_reticle = (AnimatedObjectControl)_menu.GetGameObjectByName("Reticle");
			_selectedLevelFlag = (AnimatedObjectControl)_menu.GetGameObjectByName("SelectedCountryFlag");
			_selectedLevelLine = (AnimatedObjectControl)_menu.GetGameObjectByName("SelectedCountryLine");
			_selectedLevelLineGauge = (AnimatedGaugeBar)_menu.GetGameObjectByName("SelectedCountryLineGauge");
			_selectedLevelLineGauge.SetRatio(1, 0, AnimatedGaugeBar.AnimationMethod.Linear);
			_selectedLevelName = (MenuTextControl)_menu.GetGameObjectByName("SelectedCountryName");
			_selectedLevelName.Visible = false;
			if (!ContextManager.Singleton.EditorMode)
			{
				_gradientFontShaderData = (GradientFontShaderData)Renderer.Singleton.GradientFontShader.CreateData();
				_gradientFontShaderData.TextColor = PanzerPaladinColors.TextSelected;
				_gradientFontShaderData.TextColor2 = Color.White;
				_gradientFontShaderData.GradientY = 4;
			}
			_scanline = (AnimatedObjectControl)_menu.GetGameObjectByName("Scanline");
			_scanlineInitialPos = _scanline.Position2D;
			_invertedTowerStageControl = (StageSelectControl)_menu.GetGameObjectByName("InvertedTower");
			_invertedTowerStageControlInitialPos = _invertedTowerStageControl.Position2D;
			_invertedTowerSchematic = (AnimatedObjectControl)_menu.GetGameObjectByName("InvertedTowerSchematic");
			_headingText = (MenuTitleHeader)_menu.GetGameObjectByName("HeadingText");
			_headingText.Visible = false;
			_buttonsGroup = (GroupControl)_menu.GetGameObjectByName("ButtonsGroup");
			_currentDifficultyText = (MenuTextControl)_menu.GetGameObjectByName("CurrentDifficulty");
			_buttonDifficulty = (ButtonControl)_menu.GetGameObjectByName("ButtonDifficulty");
			_stageGroup = (GroupControl)_menu.GetGameObjectByName("StageGroup");
			_invertedTowerGroup = (GroupControl)_menu.GetGameObjectByName("InvertedTowerGroup");
			_invertedTowerBackground = (AnimatedObjectControl)_menu.GetGameObjectByName("InvertedTowerBackground");
			_invertedTowerPath = (AnimatedObjectControl)_menu.GetGameObjectByName("InvertedTowerPath");
			_invertedTowerPath.Animator.AnimMessageTriggered += InvertedTowerPathAnimMessageTriggered;
		}

		/// <summary>
		/// Add the different FSM states contained in this menu.
		/// </summary>
		protected override void AddStates()
		{
			base.AddStates();

			// New states
			_fsm.AddState(new FSM.State(StateInitializing));
			_fsm.AddState(new FSM.State(StateAppearing));
			_fsm.AddState(new FSM.State(StateScanAndShowPortraits));
			_fsm.AddState(new FSM.State(StateChangeSelectedPortrait));
			_fsm.AddState(new FSM.State(StateChangeSelectedLevel));
			_fsm.AddState(new FSM.State(StateChangeWorldMapPosition));
			_fsm.AddState(new FSM.State(StateChangeSelectedLevelInfo));
			_fsm.AddState(new FSM.State(StateChangeSelectedLevelBossInfo));
			_fsm.AddState(new FSM.State(StateSelectLevel));
			_fsm.AddState(new FSM.State(StateScrollPortraits));
			_fsm.AddState(new FSM.State(StateFlyOverToSelection));
			_fsm.AddState(new FSM.State(StateInvertedTowerAppearing));
			_fsm.AddState(new FSM.State(StateInvertedTowerShowPath));
			_fsm.AddState(new FSM.State(StateWaitForPopup));
		}

		/// <summary>
		/// Re-init the menu
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			_menu.Reset();

			// Compute the width of the title header
			string headingText = _headingText.Title.GetString().ToUpper() + "  ";
			_headingTextWidth = Renderer.Singleton.MeasureString(_headingText.OutlineFont.GetFontIndex(), headingText).X;
			
			// Generate title text
			float copyBoundsX = EngineSettings.Singleton.GameResolution.X / Math.Max(_headingTextWidth, 1) + 2;
			StringBuilder generatedTitle = new StringBuilder();
			for (int ch = 0; ch < copyBoundsX; ch++) { generatedTitle.Append(headingText); }
			_headingText.TitleOverride = generatedTitle.ToString();
			// Start half a copy to the left so the first wrap comes after half a heading width of
			// scrolling.
			_headingText.TitleOffset = _headingText.TitleOffset.WithX(-_headingTextWidth / 2);

			// Inverted tower schematic
			_invertedTowerStageControl.Position = (_invertedTowerStageControl.Position.WithY(_invertedTowerStageControl.Position.Y + INVERTED_TOWER_SCHEMATIC_OFFSET)) + _worldMap.Position;
			_invertedTowerSchematic.Position = _invertedTowerStageControl.Position;

			// Rich presence
			RichPresenceManager.Singleton.SetStatus(new LocID("rpStageSelect"));

			// The player is assigned while initializing
			_playerInfo = null;

			_fsm.SetState((byte)States.Initializing);
		}

		/// <summary>
		/// Run the menu.
		/// </summary>
		/// <param name="deltaTime">The amount of time that has passed since the last call in seconds.</param>
		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);

			if (_headingText.Visible)
			{
				// Scroll the title text
				_headingText.TitleOffset -= Vector2.UnitX * deltaTime * HEADING_SCROLL_SPEED;
				// Wrap the offset back by whole heading widths so the repeated text looks endless.
				// The width > 0 check stops this from looping forever when the heading measures as
				// empty.
				while (_headingText.TitleOffset.X <= -_headingTextWidth && _headingTextWidth > 0)
				{
					_headingText.TitleOffset += _headingTextWidth * Vector2.UnitX;
				}
			}

			// Menu buttons are shown only while input is active.
			_buttonsGroup.Visible = IsInputActive;
		}

		/// <summary>
		/// Sets the player info the menu listens to
		/// </summary>
		/// <param name="playerInfo">Player info linked to this menu</param>
		private void SetPlayerInfo(PlayerInfo playerInfo)
		{
			_playerInfo = playerInfo;
			// Reset the controller for the newly assigned player.
			Controller.Reset();
		}

		/// <summary>
		/// Start either an upgrade popup or the scan animation 
		/// </summary>
		private void StartScanOrPopup()
		{
			// Double warning! Should not be needed at all, but just to make sure the First Stage is totally fine, on top of the check in StageSelectMenu
			bool isExitingWorkshop = GameInfo.Singleton.ExitWorkshopToLevelSelect;
			// The workshop-exit flag is read and then cleared, so it applies to this one entry
			// only.
			GameInfo.Singleton.ExitWorkshopToLevelSelect = false;
			// The workshop popup is shown once per save, only when an upgrade is possible, not
			// right after the first stage is cleared for the first time, and not when returning
			// from the workshop.
			if (!GameInfo.Singleton.JustClearedFirstStageFirstTime && !CurrentSave.HasViewedPopupWorkshop && CurrentSave.CanPaladinUpgrade() && !isExitingWorkshop)
			{
				StartWorkshopPopup();
			}
			else if (StageManager.Singleton.HasClearedAllWorldStages(CurrentSave) && !CurrentSave.HasViewedPopupInvertedTowerWarning)
			{
				StartInvertedTowerPopup();
			}
			else
			{
				// The first-clear flag is cleared only when the scan actually starts, so it still
				// suppresses the workshop popup until then.
				GameInfo.Singleton.JustClearedFirstStageFirstTime = false;
				_fsm.ChangeState((byte)States.ScanAndShowPortraits);
			}
		}

		/// <summary>
		/// World animation message handler
		/// </summary>
		private void WorldMapAnimMessageTriggered(object sender, AnimMessageEventArgs e)
		{
			if (e.Message == "StartScan")
			{
				StartScanOrPopup();
			}
		}

		//! Needed because the animation goes at least by a step backward after the end
		private void InvertedTowerPathAnimMessageTriggered(object sender, AnimMessageEventArgs e)
		{
			if (e.Message == "PathStart")
			{
				_playInvertedTowerPathMoveSound = true;
			}
			else if (e.Message == "PathEnd")
			{
				_playInvertedTowerPathMoveSound = false;
			}
		}

		//! Specific rendering for the gradient value
		public void RenderSelectedLevelName()
		{
			// This is drawn only outside editor mode, where the shader data exists, and only once
			// the name has been set.
			if (_gradientFontShaderData != null && _isSelectedLevelNameVisible)
			{
				Renderer renderer = Renderer.Singleton;
				IFontShader currentFontShader = renderer.CurrentFontShader;
				IFontShaderData currentFontShaderData = renderer.CurrentFontShaderData;

				// Swap in the gradient font shader only for this draw, then restore the previous
				// shader and data so later text is not affected.
				renderer.CurrentFontShader = Renderer.Singleton.GradientFontShader;
				renderer.CurrentFontShaderData = _gradientFontShaderData;
				Vector2 textSize = Renderer.Singleton.MeasureString(_selectedLevelName.TextFont.GetFontIndex(), _selectedLevelName.Text.GetString());
				// Shift the text down by how much taller it is than 9. For example, a height of 12
				// gives an offset of 3. A height of 9 or less gives no shift.
				Vector2 offsetFromBottomLeft = new Vector2(0, Math.Max(0, textSize.Y - 9));
				Renderer.Singleton.DrawTextAligned(_selectedLevelName.TextFont.GetFontIndex(), _selectedLevelName.Position2D + offsetFromBottomLeft, _selectedLevelName.Text.GetString().ToUpper(), _gradientFontShaderData.TextColor, Color.Black, _selectedLevelName.TextAlignement);

				renderer.CurrentFontShader = currentFontShader;
				renderer.CurrentFontShaderData = currentFontShaderData;
			}
		}

		/// <summary>
		/// Pressed up, menu commands
		/// </summary>
		public override void PressedUp()
		{
			if (IsInputActive)
			{
				_portraitsCarousel.PressedUp();
				if (IsChangingSelection)
				{
					//! Skip animations to get to the desired destination now
					StartChangeSelectedPortrait();
					FinishChangeSelectedPortrait();
					StartChangeSelectedLevel();
					FinishChangeSelectedLevel();
					StartChangeSelectedLevelInfo();
					FinishChangeSelectedLevelInfo();
					StartChangeSelectedLevelBossInfo();
					FinishChangeSelectedLevelBossInfo();
				}
				_fsm.ChangeState((byte)States.ScrollPortraits);
			}
		}

		/// <summary>
		/// Pressed down, menu commands
		/// </summary>
		public override void PressedDown()
		{
			if (IsInputActive)
			{
				_portraitsCarousel.PressedDown();
				if (IsChangingSelection)
				{
					//! Skip animations to get to the desired destination now
					StartChangeSelectedPortrait();
					FinishChangeSelectedPortrait();
					StartChangeSelectedLevel();
					FinishChangeSelectedLevel();
					StartChangeSelectedLevelInfo();
					FinishChangeSelectedLevelInfo();
					StartChangeSelectedLevelBossInfo();
					FinishChangeSelectedLevelBossInfo();
				}
				_fsm.ChangeState((byte)States.ScrollPortraits);
			}
		}

		/// <summary>
		/// Play FLY sound and go to selection
		/// </summary>
		public override bool Accept(bool mouseClick)
		{
			// Confirming is ignored while the carousel is still scrolling.
			if (IsInputActive && !_portraitsCarousel.IsScrolling)
			{
				AudioManager.Singleton.PlaySound(MenuSounds.FLY_SOUND);
				_fsm.ChangeState((byte)States.FlyOverToSelection);
			}
			return base.Accept(mouseClick);
		}

		/// <summary>
		/// Back to the main menu
		/// </summary>
		public override bool Cancel()
		{
			if (IsInputActive)
			{
				AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND);
				GameInfo.Singleton.ExitToMainMenuGameModeSelection = true;
				ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextMainMenu);
			}
			return base.Cancel();
		}

		/// <summary>
		/// Open the paladin workshop menu
		/// </summary>
		public override void MenuActionX()
		{
			if (IsInputActive)
			{
				// Remember the selected stage, so that coming back from the workshop selects it
				// again.
				GameInfo.Singleton.NextSelectedLevelSelectStage = GetStageName(_stageSelectControls[_portraitsCarousel.SelectedIndex]);
				AudioManager.Singleton.PlaySound(MenuSounds.CONFIRM_SOUND);
				ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextWorkshopMenu);
			}
		}

		/// <summary>
		/// Going to selected stage
		/// </summary>
		private void GoToSelectedStage()
		{
			bool startMusic = true;
			// The tower branch is taken when the tower backdrop is shown or the tower is selected.
			// It starts the stage for the current progress and leaves the music to be started
			// there.
			if (_invertedTowerGroup.Visible || _stageSelectControls[_portraitsCarousel.SelectedIndex].IsInvertedTower) // Inverted tower: go to the current stage of its sequence of levels
			{
				startMusic = false;
				if (GameInfo.Singleton.IsStoryModeRemixed)
				{
					_levelIntroStage = StageManager.Singleton.GetInvertedTowerStage(CurrentSave.InvertedTowerProgressRemixed, isRemixed: true);
				}
				else 
				{
					_levelIntroStage = StageManager.Singleton.GetInvertedTowerStage(CurrentSave.InvertedTowerProgress, isRemixed: false);
				}
			}
			else // Get standard level instead
			{
				_levelIntroStage = GetStageInfo(_stageSelectControls[_portraitsCarousel.SelectedIndex], ignoreRemixed: false);
			}
			// The remix and normal modes keep separate last selected stages.
			if (GameInfo.Singleton.IsStoryModeRemixed)
			{
				CurrentSave.LastSelectedStageRemixed = _levelIntroStage.ID;
			}
			else
			{
				CurrentSave.LastSelectedStage = _levelIntroStage.ID;
			}
			GameInfo.Singleton.DifficultySetting = _currentDifficulty; // Will be saved in SaveStageProfile
			CurrentSave.SaveDisabled = false;
			CurrentSave.RequestSave = true;
			RichPresenceManager.Singleton.SetStatus(_levelIntroStage.RichPresence);
			StageManager.Singleton.SwitchToStage(_levelIntroStage, CurrentSave, true, startMusic);
		}

		/// <summary>
		/// Cycle through the difficulties
		/// </summary>
		public override void MenuActionBack() 
		{
			if (IsInputActive)
			{
				_currentDifficulty ++;
				// Cycling past Hard wraps back to the difficulty with value 0.
				if (_currentDifficulty > Difficulty.Hard) _currentDifficulty = 0;
				AudioManager.Singleton.PlaySound(MenuSounds.EQUIP_SOUND);
				UpdateCurrentDifficulty();
			}
		}

		/// <summary>
		/// Update the HUD for current difficulty
		/// </summary>
		private void UpdateCurrentDifficulty()
		{
			switch (_currentDifficulty)
			{
				case Difficulty.Easy:
					_currentDifficultyText.Text = new LocID("mnuEasyIcon");
					_currentDifficultyText.TextColor = new Color(174, 254, 150);
					break;
				case Difficulty.Normal:
					_currentDifficultyText.Text = new LocID("mnuNormalIcon");
					_currentDifficultyText.TextColor = PanzerPaladinColors.Yellow;
					break;
				case Difficulty.Hard:
					_currentDifficultyText.Text = new LocID("mnuHardIcon");
					_currentDifficultyText.TextColor = PanzerPaladinColors.Orange;
					break;
			}
		}

		/// <summary>
		/// Returns the name of the country of the level at the specified index.
		/// </summary>
		/// <param name="levelIndex">Index of a level</param>
		/// <returns>Country name</returns>
		private string GetCountry(int levelIndex)
		{
			StageInfo stage = _stageSelectControls[levelIndex].Stage.GetStage();
			if (stage != null) return stage.ID;
			// The inverted tower control has no stage, so it falls back to the tower name. Any
			// other control without a stage gives an empty string.
			if (_stageSelectControls[levelIndex].IsInvertedTower) return StageManager.INVERTED_TOWER_STAGE_NAME;
			return "";
		}

		/// <summary>
		/// Start changing selected portrait
		/// </summary>
		private void StartChangeSelectedPortrait()
		{
			// Portrait frame
			_portraitSelectionFrame.Visible = true;
			_portraitSelectionFrame.PlayAnimation("Framecursorappear");
		}

		/// <summary>
		/// Finish changing selected portrait
		/// </summary>
		private void FinishChangeSelectedPortrait()
		{
			_portraitSelectionFrame.PlayAnimation("Framecursoridle");
		}

		/// <summary>
		/// Start changing the selected level
		/// </summary>
		private void StartChangeSelectedLevel()
		{
			_reticle.Position = _stageSelectControls[_portraitsCarousel.SelectedIndex].Position;
			_reticle.Visible = true;
			_reticle.PlayAnimation("Reticleappear");
		}

		/// <summary>
		/// Finish changing the selected level
		/// </summary>
		private void FinishChangeSelectedLevel()
		{
			_reticle.PlayAnimation("Reticleidle");
		}

		/// <summary>
		/// Finish changing the map position
		/// </summary>
		private void FinishChangeWorldMapPosition()
		{
			float worldMapPositionY = _isWorldMapViewingInvertedTower ? WORLD_MAP_POSITION_INVERTED_TOWER_Y : WORLD_MAP_POSITION_NORMAL_Y;
			_worldMap.Position = _worldMap.Position.WithY(worldMapPositionY);
			// The tower icon sits at its initial Y when viewing the tower, and is raised by the
			// schematic offset in the normal view. It is always placed relative to the map.
			float schematicOffsetY = _isWorldMapViewingInvertedTower ? _invertedTowerStageControlInitialPos.Y : _invertedTowerStageControlInitialPos.Y + INVERTED_TOWER_SCHEMATIC_OFFSET;
			_invertedTowerStageControl.Position = _invertedTowerStageControl.Position.WithY(schematicOffsetY) + _worldMap.Position;
			_invertedTowerSchematic.Position = _invertedTowerStageControl.Position;
			_isWorldMapMoving = false;
		}

		/// <summary>
		/// Start changing the name and flag of the selected country
		/// </summary>
		private void StartChangeSelectedLevelInfo()
		{
			_selectedLevelLine.Position2D = _stageSelectControls[_portraitsCarousel.SelectedIndex].Position2D.Offset(SELECTED_LEVEL_LINE_OFFSET);

			_selectedLevelLine.Visible = true;
			_selectedLevelLine.PlayAnimation("Lineappearcountryname");
		}

		/// <summary>
		/// Finish changing the name and flag of the selected country
		/// </summary>
		private void FinishChangeSelectedLevelInfo()
		{
			string country = GetCountry(_portraitsCarousel.SelectedIndex);
			string animName = "Flag" + country.ToLower();
			// A missing flag animation is logged instead of played, and the flag is shown anyway.
			if (_selectedLevelFlag.Animator.TryGetAnimationByName(animName, out _)) _selectedLevelFlag.PlayAnimation(animName);
			else log.Error("LevelSelectHUD could not find animation \"{0}\" for country \"{1}\"", animName, country);
			_selectedLevelFlag.Visible = true;

			StageInfo stage = GetStageInfo(_stageSelectControls[_portraitsCarousel.SelectedIndex], ignoreRemixed: true);
			if (stage != null)
			{
				_selectedLevelName.Text = stage.CountryName;
			}
			else if (_stageSelectControls[_portraitsCarousel.SelectedIndex].IsInvertedTower)
			{
				_selectedLevelName.Text = new LocID("lvlInvertedTower");
			}
			_isSelectedLevelNameVisible = true;

			// Jump the line animation to its last frame so it appears complete even when the step
			// is skipped.
			_selectedLevelLine.Animator.CurrentFrameID = _selectedLevelLine.Animator.CurrentAnimationFrameCount - 1;
			Vector2 textSize = _selectedLevelName.GetSize();
			// The gauge spans the name's width plus one pixel.
			_selectedLevelLineGauge.Width = (int)textSize.X + 1;
			_selectedLevelLineGauge.Visible = true;
		}


		/// <summary>
		/// Start changing the title and name of the selected level boss
		/// </summary>
		private void StartChangeSelectedLevelBossInfo()
		{
			StageInfo stage = GetStageInfo(_stageSelectControls[_portraitsCarousel.SelectedIndex]);
			if (stage != null)
			{
				_portraitSelectionTitle.Text = stage.BossTitle;
				_portraitSelectionName.Text = stage.BossName;
			}
			else if (_stageSelectControls[_portraitsCarousel.SelectedIndex].IsInvertedTower)
			{
				_portraitSelectionTitle.Text = new LocID("mnuDestination");
				_portraitSelectionName.Text = new LocID("lvlInvertedTower");
			}
			else
			{
				// A control with no stage that is not the tower shows an empty title and name.
				_portraitSelectionTitle.Text = new LocID();
				_portraitSelectionName.Text = new LocID();
			}
			_portraitSelectionTitle.Visible = true;
			_portraitSelectionName.Visible = true;
			
			// The slide starts one carousel slot to the left. This requires the carousel to have
			// at least one element.
			Vector2 singleCarouselSpace = _portraitsCarousel.AnimatedElements[0].Size;
			_portraitSelectionNameInitialPosition = _portraitSelectionName.Position2D - Vector2.UnitX * singleCarouselSpace.X;
			_portraitSelectionTitleInitialPosition = _portraitSelectionTitle.Position2D - Vector2.UnitX * singleCarouselSpace.X;
			float nameHeight = Renderer.Singleton.MeasureString(_portraitSelectionName.TextFont.GetFontIndex(), _portraitSelectionName.DisplayedText).Y;
			// The title sits above the name, separated by the name's height plus one pixel. The
			// final position uses the same Y value, so the title slides only horizontally.
			_portraitSelectionTitleInitialPosition.Y = _portraitSelectionNameInitialPosition.Y - (nameHeight + 1);
			_portraitSelectionTitleFinalPosition.Y = _portraitSelectionTitleInitialPosition.Y;

			// First position: on the left of the final position
			_portraitSelectionTitle.Position2D = _portraitSelectionTitleInitialPosition;
			_portraitSelectionName.Position2D = _portraitSelectionNameInitialPosition;
		}

		/// <summary>
		/// Finish changing the title and name of the selected level boss
		/// </summary>
		private void FinishChangeSelectedLevelBossInfo()
		{
			_portraitSelectionTitle.Position2D = _portraitSelectionTitleFinalPosition;
			_portraitSelectionName.Position2D = _portraitSelectionNameFinalPosition;
		}

		/// <summary>
		/// Returns the Level Information based on the menu control for the country.
		/// </summary>
		/// <param name="control">The menu control for the country.</param>
		/// <param name="ignoreRemixed">true if remix should be ignored.</param>
		/// <returns>The level information for the country.</returns>
		private StageInfo GetStageInfo(StageSelectControl control, bool ignoreRemixed = false)
		{
			StageID stageId = control.Stage;
			if (!ignoreRemixed && GameInfo.Singleton.IsStoryModeRemixed)
			{
				// Remix stages are looked up by adding "Remix" to the stage ID.
				stageId = new StageID(stageId.ID + "Remix");
			}
			return stageId.GetStage();
		}

		/// <summary>
		/// Returns the name of the level, can return "" if the id is the inverted tower.
		/// </summary>
		/// <param name="control">The menu control for the level.</param>
		/// <param name="ignoreRemixed">true if remix should be ignored.</param>
		/// <returns>The name of the level, can return "" if the id is the inverted tower.</returns>
		private string GetStageName(StageSelectControl control, bool ignoreRemixed = false)
		{
			StageInfo stage = GetStageInfo(control, ignoreRemixed);
			if (stage != null) return stage.ID;
			// The inverted tower has no stage of its own, so its name is built from the tower name
			// constant, with the remix suffix in remix mode.
			if (control.IsInvertedTower) return StageManager.INVERTED_TOWER_STAGE_NAME + ((ignoreRemixed || !GameInfo.Singleton.IsStoryModeRemixed) ? "" : "Remix");
			return "";
		}

		/// <summary>
		/// Start the upgrade pop-up
		/// </summary>
		private void StartWorkshopPopup()
		{
			ContextManager.Singleton.Popup.SetButtonDisplayOrigin(ButtonDisplay.Origin);
			ContextManager.Singleton.Popup.SetupButtonDisplayBackground(ButtonDisplay.Background, new Point(0, 2), new Point(0, -1));
			ContextManager.Singleton.Popup.SetupButtonDisplayText(PanzerPaladinColors.TextDeselected, TextCase.UPPER);
			ContextManager.Singleton.Popup.Show(
				Paris.Engine.System.Popup.PopupPriority.STANDARD, LocManager.Singleton.GetString("popupWorkshop"),
				Paris.Engine.System.Popup.PopupType.YES_NO, _menu.Controller, ConfirmedWorkshopPopup, true);
			AudioManager.Singleton.PlaySound(MenuSounds.WORKSHOP_CONFIRM_UPGRADE_SOUND);
			_fsm.ChangeState((byte)States.WaitForPopup);
		}

		/// <summary>
		/// Handler for the confirm on popup
		/// </summary>
		/// <param name="confirm">True if the player confirmed, false if the player cancelled</param>
		private void ConfirmedWorkshopPopup(bool confirm)
		{
			CurrentSave.HasViewedPopupWorkshop = true;
			CurrentSave.SaveDisabled = false;
			CurrentSave.RequestSave = true;
			// Each popup handler calls StartScanOrPopup again, so the popups chain one after
			// another until none remain. Both answers mark the popup as viewed.
			StartScanOrPopup();
		}

		/// <summary>
		/// Start the Inverted Tower pop-up
		/// </summary>
		private void StartInvertedTowerPopup()
		{
			ContextManager.Singleton.Popup.SetButtonDisplayOrigin(ButtonDisplay.Origin);
			ContextManager.Singleton.Popup.SetupButtonDisplayBackground(ButtonDisplay.Background, new Point(0, 2), new Point(0, -1));
			ContextManager.Singleton.Popup.SetupButtonDisplayText(PanzerPaladinColors.TextDeselected, TextCase.UPPER);
			ContextManager.Singleton.Popup.Show(
				Paris.Engine.System.Popup.PopupPriority.STANDARD, 
				LocManager.Singleton.GetString("messageInvertedTower"),
				Paris.Engine.System.Popup.PopupType.YES_NO, 
				_menu.Controller, ConfirmedInvertedTowerPopup, true);
			AudioManager.Singleton.PlaySound(MenuSounds.INVERTED_TOWER_MAP_MOVE_END_SOUND);
			_fsm.ChangeState((byte)States.WaitForPopup);
		}

		/// <summary>
		/// Handler for the confirm on popup
		/// </summary>
		/// <param name="confirm">True if the player confirmed, false if the player cancelled</param>
		private void ConfirmedInvertedTowerPopup(bool confirm)
		{
			CurrentSave.HasViewedPopupInvertedTowerWarning = true;
			CurrentSave.SaveDisabled = false;
			CurrentSave.RequestSave = true;
			StartScanOrPopup();
		}

		#region State functions

		#region States
		/// <summary>
		/// State of the menu while initializing
		/// </summary>
		public void StateInitializing(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					// Hide sub menus
					_stageSelectGroup.Visible = false;
					_invertedTowerGroup.Visible = false;
					// Input deactivated for all states that haven't yet an explicit function for it.
					IsInputActive = false;
					break;
				case FSM.StateStep.TICK:
					// Set player
					if (PlayerManager.Singleton.Synched && PlayerManager.Singleton.Players.Count > 0 && PlayerInfo == null)
					{
						// Let's just hope there's only one player....
						SetPlayerInfo(PlayerManager.Singleton.Players[0]);
					}
					if (
						PlayerInfo != null &&
						CurrentSave != null && !CurrentSave.RequestLoad && SaveSystemBase.Singleton.Ready && PlayerInfo.PlayerNetID != 255
					)
					{
						// Restore past difficulty
						_currentDifficulty = GameInfo.Singleton.DifficultySetting;
						UpdateCurrentDifficulty();
						// If opening up menu to upgrade diff, shortcut to inverted tower
						if (GameInfo.Singleton.TryOpenLevelSelectInInvertedTower && StageManager.Singleton.HasStartedInvertedTower(CurrentSave, GameInfo.Singleton.IsStoryModeRemixed) && !StageManager.Singleton.InvertedTowerProgressionDone(CurrentSave, GameInfo.Singleton.IsStoryModeRemixed))
						{
							_fsm.ChangeState((byte)States.InvertedTowerAppearing);
						}
						else
						{
							_fsm.ChangeState((byte)States.Appearing);
						}
						// The inverted tower shortcut request is cleared whether or not it was
						// used.
						GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = false;
					}
					break;
			}
		}

		/// <summary>
		/// State of the menu while appearing
		/// </summary>
		public void StateAppearing(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					// Show sub menus
					_stageSelectGroup.Visible = true;
					// Background music
					if (!GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_StageSelect") && !AudioManager.NoSound) GameInfo.Singleton.PlayMusic("Panzer_StageSelect", true, false);
					// Initialize stages
					bool canSelectInvertedTower = StageManager.Singleton.HasClearedAllWorldStages(CurrentSave);
					// The carousel and the list of controls are filled only while the carousel is
					// empty, so items are not added twice when this state starts again.
					if (_portraitsCarousel.AnimatedElements.Count == 0)
					{
						foreach (GameObject2d go in _stageGroup.Children)
						{
							if (go is StageSelectControl)
							{
								StageSelectControl sgo = (StageSelectControl)go;
								StageInfo stage = GetStageInfo(sgo);
								// && binds tighter than ||. A control is hidden when it is the
								// inverted tower before all world stages are cleared, when it is a
								// normal control with no stage, or when its stage is locked and
								// the cheat checked here is not active.
								if (sgo.IsInvertedTower && !canSelectInvertedTower || ((stage == null && !sgo.IsInvertedTower) || (stage != null && stage.Locked && !CheatManager.Singleton.IsActive((int)GameCheats.UnlockLockedStages))))
								{
									sgo.Visible = false;
								}
								else
								{
									_stageSelectControls.Add(sgo);
									string stageName = GetStageName(sgo, true);
									CarouselControl.CarouselItemInfo item = new CarouselControl.CarouselItemInfo()
									{
										SelectedAnim    = "Bossimageselected-" + stageName,
										UnselectedAnim  = "Bossimagedimmed-"   + stageName,
										UnselectedFarAnim = "Bossimagedarkest-" + stageName
									};
									// The Canada stage in remix uses separate portrait animations
									// with a "Remixed" suffix.
									if (stageName == "Canada" && stage.IsRemix)
									{
										item.SelectedAnim += "Remixed";
										item.UnselectedAnim += "Remixed";
										item.UnselectedFarAnim += "Remixed";
									}
									_portraitsCarousel.Add(item);
								}
							}
						}
					}
					for (int i = 0; i < _stageSelectControls.Count; i++)
					{
						string stageName = GetStageName(_stageSelectControls[i]);
						StageInfo stageInfo = GetStageInfo(_stageSelectControls[i]);
						bool stageClear = StageManager.Singleton.IsStageCleared(CurrentSave, stageInfo);
						SaveGameStageInfo savedSaveInfo = CurrentSave.GetStageInfo(stageName);
						if (!stageClear)
						{
							// A stage also counts as cleared when the save holds any record for
							// it.
							stageClear = savedSaveInfo != null;
						}
						_stageSelectControls[i].IsCleared = stageClear;
						// Cleared stages are shown in the carousel's disabled style. They can
						// still be selected, because input never checks this flag.
						_portraitsCarousel.SetItemDisabled(i, stageClear);
						if (stageClear)
						{
							
							if (savedSaveInfo != null)
							{
								// Cleared stages show an icon for the highest difficulty saved for
								// them.
								_portraitsCarousel.ItemsInfo[i].OverlayOverride1 = $"[icon=Menu/{savedSaveInfo.HighestDifficulty.ToString()}Icon]";
								_portraitsCarousel.ItemsInfo[i].DisabledOverlayOverride1 = $"[icon=Menu/{savedSaveInfo.HighestDifficulty.ToString()}IconInactive]";
							}
						}
						else
						{
							_portraitsCarousel.ItemsInfo[i].OverlayOverride1 = "";
							_portraitsCarousel.ItemsInfo[i].DisabledOverlayOverride1 = "";
						}
					}
					int? desiredSelectedIndex = null;
					bool hasCompletedInvertedTower = StageManager.Singleton.HasCompletedInvertedTower(CurrentSave, GameInfo.Singleton.IsStoryModeRemixed);
					string lastSelectedStage = GameInfo.Singleton.IsStoryModeRemixed ? CurrentSave.LastSelectedStageRemixed : CurrentSave.LastSelectedStage;
					// An explicitly requested stage, such as the one set before opening the
					// workshop, takes priority over the last selected stage.
					if (!string.IsNullOrEmpty(GameInfo.Singleton.NextSelectedLevelSelectStage))
					{
						lastSelectedStage = GameInfo.Singleton.NextSelectedLevelSelectStage;
					}
					for (int i = 0; i < _stageSelectControls.Count; i++)
					{
						bool isLastSelected = string.Compare(GetStageName(_stageSelectControls[i]), lastSelectedStage, true) == 0;
						// A requested stage is consumed when it is matched: the request is cleared
						// so that it applies only once. The loop then continues, so an inverted
						// tower that is not yet completed can still override it.
						if (!string.IsNullOrEmpty(GameInfo.Singleton.NextSelectedLevelSelectStage) & isLastSelected)
						{
							GameInfo.Singleton.NextSelectedLevelSelectStage = "";
							desiredSelectedIndex = i;
							continue;
						}
						// We want to select either the inverted tower if accessible, or the first unselected level 
						if (_stageSelectControls[i].IsInvertedTower && canSelectInvertedTower)
						{
							// If this is the inverted tower and we have cleared it
							if (hasCompletedInvertedTower)
							{
								// Select the first uncleared level
								if (desiredSelectedIndex == null)
									desiredSelectedIndex = i;
							}
							else
							{
								// Else, select the inverted tower
								desiredSelectedIndex = i;
								break;
							}
						}
						else if (isLastSelected)
						{
							// If the inverted tower has been completed, keep the last selected level
							if (hasCompletedInvertedTower)
							{
								desiredSelectedIndex = i;
								break;
							}

							// Search forward in a circle from the last selected stage for the
							// first stage that is not cleared and is not the tower. If every stage
							// is cleared, no index is set by this search.
							int j = i;
							// Look for the next uncleared level, starting with the last selected one
							do
							{
								if (_stageSelectControls[j].IsCleared || _stageSelectControls[j].IsInvertedTower)
								{
									// Wrap to the start of the list. The do-while stops after
									// returning to i, so the search covers the list exactly once.
									if (++j >= _stageSelectControls.Count)
										j = 0;
								}
								else
								{
									// If the level is not cleared, select it
									desiredSelectedIndex = j;
									break;
								}
							}
							// Went through the whole list: stop looking
							while (j != i);
						}
					}
					// Fall back to the first carousel item when no rule picked an index.
					_portraitsCarousel.SelectedIndex = desiredSelectedIndex.HasValue ? desiredSelectedIndex.Value : 0;

					// The player's health is refilled every time the stage select appears.
					CurrentSave.Status.RestoreFullHealth();

					// The "StartScan" message from this animation, or its end as detected in TICK,
					// starts the scan or a popup.
					_worldMap.PlayAnimation("Backgroundappear");
					_scanline.Visible = false;
					for (int i = 0; i < _portraitsCarousel.AnimatedElements.Count; i++)
					{
						_portraitsCarousel.AnimatedElements[i].Visible = false;
					}
					foreach (StageSelectControl sgo in _stageSelectControls)
					{
						sgo.Visible = false;
					}
					_portraitSelectionFrame.Visible = false;
					_portraitSelectionTitle.Visible = false;
					_portraitSelectionName.Visible = false;
					_portraitSelectionArrows.Visible = false;
					_selectedLevelFlag.Visible = false;
					_selectedLevelLine.Visible = false;
					_selectedLevelLineGauge.Visible = false;
					_isSelectedLevelNameVisible = false;
					_reticle.Visible = false;
					_headingText.Visible = false;
					IsInputActive = false;
					break;
				case FSM.StateStep.TICK:
					if (_worldMap.Finished)
					{
						StartScanOrPopup();
					}
					break;
			}
		}

		/// <summary>
		/// State of the menu while scanning and showing portraits
		/// </summary>
		public void StateScanAndShowPortraits(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					// Move scanline to start
					_scanline.Position2D = _scanlineInitialPos;
					_scanline.Visible = true;
					// Prepare for the state
					_movingPortraitIndex = -1;
					_stateTimer = 0;
					break;
				case FSM.StateStep.TICK:
					if (_worldMap.Finished)
					{
						_worldMap.PlayAnimation("Backgroundidlenoborder");
						_worldMapBorders.PlayAnimation("Borders");
						_worldMapBorders.Visible = true;
					}

					// Show the portraits one after the other
					if (_movingPortraitIndex < _portraitsCarousel.AnimatedElements.Count)
					{
						// Move next portrait to its final position
						_stateTimer -= deltaTime;
						if (_stateTimer <= 0)
						{
							if (_movingPortraitIndex >= 0)
							{
								_portraitsCarousel.AnimatedElements[_movingPortraitIndex].Position2D = _portraitsCarousel.DesiredPartPositions[_movingPortraitIndex];
							}
							// Each portrait gets an equal share of the placement time. For
							// example, 0.25 s over 5 portraits gives 0.05 s per portrait. Adding
							// to the timer instead of assigning to it carries any overshoot into
							// the next portrait.
							_stateTimer += PORTRAIT_PLACEMENT_DURATION / _portraitsCarousel.AnimatedElements.Count;
							_movingPortraitIndex ++;
							if (_movingPortraitIndex < _portraitsCarousel.AnimatedElements.Count)
							{
								_portraitsCarousel.AnimatedElements[_movingPortraitIndex].Visible = true;
								_portraitsCarousel.AnimatedElements[_movingPortraitIndex].Position2D = _portraitsCarousel.DesiredPartPositions[_movingPortraitIndex].Offset(0, PORTRAIT_PLACEMENT_INITIAL_OFFSET_Y);
							}
						}
						else
						{
							// Move current portrait closer to final position
							float offsetY = PORTRAIT_PLACEMENT_INITIAL_OFFSET_Y * (_stateTimer / (PORTRAIT_PLACEMENT_DURATION / _portraitsCarousel.AnimatedElements.Count));
							_portraitsCarousel.AnimatedElements[_movingPortraitIndex].Position2D = _portraitsCarousel.DesiredPartPositions[_movingPortraitIndex].Offset(0, offsetY);
						}
					}
					
					// Move scan line
					Vector2 previousScanlinePosition = _scanline.Position2D;
					_scanline.Position2D += Vector2.UnitX * SCAN_SPEED * deltaTime;
					// Reveal the stages the scan line went over
					foreach (StageSelectControl stage in _stageSelectControls)
					{
						// The half-open range makes each stage appear exactly once as the scan
						// line passes over it, even across frames.
						if (stage.Position2D.X >= previousScanlinePosition.X && stage.Position2D.X < _scanline.Position2D.X)
						{
							stage.Visible = true;
							stage.PlayAnimation(stage.IsCleared ? "Dotflagappear" : "Dotskullappear");
						}
					}
					// End scanning
					if (_scanline.Position2D.X >= 320f && 
						_movingPortraitIndex >= _portraitsCarousel.AnimatedElements.Count)
					{
						_fsm.ChangeState((byte)States.ChangeSelectedPortrait);
					}
					break;
				case FSM.StateStep.END:
					// Snap every portrait to its final position in case the state ends partway
					// through an animation.
					for (int i = 0; i < _portraitsCarousel.AnimatedElements.Count; i++)
					{
						_portraitsCarousel.AnimatedElements[i].Position2D = _portraitsCarousel.DesiredPartPositions[i];
					}
					_scanline.Visible = false;
					break;
			}
		}

		/// <summary>
		/// State of the menu while changing selected character
		/// </summary>
		public void StateChangeSelectedPortrait(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					_headingText.Visible = true;
					StartChangeSelectedPortrait();
					break;
				case FSM.StateStep.TICK:
					if (_portraitSelectionFrame.Finished)
					{
						_fsm.ChangeState((byte)States.ChangeWorldMapPosition);
					}
					break;
				case FSM.StateStep.END:
					FinishChangeSelectedPortrait();
					break;
			}
		}

		/// <summary>
		/// State of the menu while moving the world map
		/// </summary>
		public void StateChangeWorldMapPosition(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					_headingText.Visible = true;
					_stateTimer = 0.0f;
					if (_isWorldMapMoving)
					{
						// We were already moving, so we just reverse the direction and move to a new target
						_isWorldMapViewingInvertedTower = !_stageSelectControls[_portraitsCarousel.SelectedIndex].IsInvertedTower;
						// A reversed move only covers part of the distance, so it uses the shorter
						// duration.
						_worldMapScrollDuration = WORLD_MAP_SLIDE_QUICK_DURATION;
					}
					else
					{
						_worldMapScrollDuration = WORLD_MAP_SLIDE_NORMAL_DURATION;
					}
					if (_stageSelectControls[_portraitsCarousel.SelectedIndex].IsInvertedTower && !_isWorldMapViewingInvertedTower)
					{
						// Toggle up
						_isWorldMapMoving = true;
					}
					else if (!_stageSelectControls[_portraitsCarousel.SelectedIndex].IsInvertedTower && _isWorldMapViewingInvertedTower)
					{
						// Toggle down
						_isWorldMapMoving = true;
					}
					_previousWorldMapPosition = _worldMap.Position;
					// Keep the schematic's offset from its initial position relative to the map,
					// so an interrupted move resumes from where the icon currently is.
					_previousInvertedTowerSchematicOffsetY = (_invertedTowerStageControl.Position.Y - _worldMap.Position.Y) - _invertedTowerStageControlInitialPos.Y;
					break;
				case FSM.StateStep.TICK:
					if (_isWorldMapMoving)
					{
						_stateTimer += deltaTime;
						// The divisor is never below the quick duration, so a zero or unset
						// duration cannot divide by zero.
						float weight = _stateTimer / Math.Max(_worldMapScrollDuration, WORLD_MAP_SLIDE_QUICK_DURATION);
						
						float worldMapY = _previousWorldMapPosition.Y;
						// While moving, the target is the opposite of the view held by the flag,
						// because the flag only changes once weight reaches 1.
						float worldMapTargetPositionY = _isWorldMapViewingInvertedTower ? WORLD_MAP_POSITION_NORMAL_Y : WORLD_MAP_POSITION_INVERTED_TOWER_Y;
						float worldMapPositionY = Easing.EaseInOut(worldMapY, worldMapTargetPositionY, ParisMath.Clamp(weight, 0, 1), EasingType.QUADRATIC, EasingType.QUADRATIC);
						_worldMap.Position = _worldMap.Position.WithY(worldMapPositionY);

						float inverteTowerSchematicY = _previousInvertedTowerSchematicOffsetY;
						float inverteTowerSchematicTargetPositionY = _isWorldMapViewingInvertedTower ? INVERTED_TOWER_SCHEMATIC_OFFSET : 0;
						float inverteTowerSchematicOffsetY = Easing.EaseInOut(inverteTowerSchematicY, inverteTowerSchematicTargetPositionY, ParisMath.Clamp(weight, 0, 1), EasingType.QUADRATIC, EasingType.QUADRATIC);
						_invertedTowerStageControl.Position = _invertedTowerStageControl.Position.WithY(inverteTowerSchematicOffsetY + _invertedTowerStageControlInitialPos.Y) + _worldMap.Position;
						_invertedTowerSchematic.Position = _invertedTowerStageControl.Position;

						if (weight >= 1)
						{
							// Flip the view before calling FinishChangeWorldMapPosition, which
							// snaps the map and schematic to the final positions for the new view.
							_isWorldMapViewingInvertedTower = !_isWorldMapViewingInvertedTower;
							FinishChangeWorldMapPosition();
							_fsm.ChangeState((byte)States.ChangeSelectedLevel);
						}
					}
					else
					{
						_fsm.ChangeState((byte)States.ChangeSelectedLevel);
					}
					break;
			}
		}

		/// <summary>
		/// State of the menu while changing selected level
		/// </summary>
		public void StateChangeSelectedLevel(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					StartChangeSelectedLevel();
					// Input is allowed from here on, so later selection steps can be skipped.
					IsInputActive = true;
					break;
				case FSM.StateStep.TICK:
					if (_reticle.Finished)
					{
						_fsm.ChangeState((byte)States.ChangeSelectedLevelInfo);
					}
					break;
				case FSM.StateStep.END:
					FinishChangeSelectedLevel();
					break;
			}
		}

		/// <summary>
		/// State of the menu while changing the name and flag of the selected country
		/// </summary>
		public void StateChangeSelectedLevelInfo(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					StartChangeSelectedLevelInfo();
					break;
				case FSM.StateStep.TICK:
					if (_selectedLevelLine.Finished)
					{
						_fsm.ChangeState((byte)States.ChangeSelectedLevelBossInfo);
					}
					break;
				case FSM.StateStep.END:
					FinishChangeSelectedLevelInfo();
					break;
			}
		}

		/// <summary>
		/// State of the menu while changing the title and name of the selected level boss
		/// </summary>
		public void StateChangeSelectedLevelBossInfo(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					StartChangeSelectedLevelBossInfo();
					_stateTimer = 0;
					break;
				case FSM.StateStep.TICK:
					_stateTimer += deltaTime;
					float weight = ParisMath.Clamp(_stateTimer / PORTRAIT_NAME_TITLE_SLIDE_IN_DURATION, 0, 1);
					if (weight >= 1)
					{
						_fsm.ChangeState((byte)States.SelectLevel);
					}
					else
					{
						_portraitSelectionTitle.Position2D = ParisMath.Lerp(_portraitSelectionTitleInitialPosition, _portraitSelectionTitleFinalPosition, weight);
						_portraitSelectionName.Position2D = ParisMath.Lerp(_portraitSelectionNameInitialPosition, _portraitSelectionNameFinalPosition, weight);
					}
					break;
				case FSM.StateStep.RENDER:
					RenderSelectedLevelName();
					break;
				case FSM.StateStep.END:
					FinishChangeSelectedLevelBossInfo();
					break;
			}
		}

		/// <summary>
		/// State of the menu while selecting a level, where you start the stage
		/// </summary>
		public void StateSelectLevel(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					_portraitSelectionArrows.Visible = true;
					IsInputActive = true;
					break;
				case FSM.StateStep.RENDER:
					RenderSelectedLevelName();
					break;
			}
		}

		/// <summary>
		/// State of the menu while scrolling portraits
		/// </summary>
		public void StateScrollPortraits(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					_portraitSelectionArrows.Visible = false;
					_portraitSelectionFrame.Visible = false;
					_portraitSelectionName.Visible = false;
					_portraitSelectionTitle.Visible = false;
					_selectedLevelFlag.Visible = false;
					_selectedLevelLine.Visible = false;
					// The name hidden here is the text control. The gradient draw is controlled by
					// its own flag and the state's RENDER step.
					_selectedLevelName.Visible = false;
					_reticle.Visible = false;
					break;
				case FSM.StateStep.TICK:
					if (!_portraitsCarousel.IsScrolling)
					{
						_fsm.ChangeState((byte)States.ChangeSelectedPortrait);
					}
					break;
			}
		}

		/// <summary>
		/// State of the menu while flying over to the selection
		/// </summary>
		public void StateFlyOverToSelection(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					// Check if world map has to move before changing selection
					_isWorldMapMoving = false;
					// Settle the map view for the confirmed selection at once, without the slide.
					if (_stageSelectControls[_portraitsCarousel.SelectedIndex].IsInvertedTower && !_isWorldMapViewingInvertedTower)
					{
						// Toggle up
						_isWorldMapMoving = true;
					}
					else if (!_stageSelectControls[_portraitsCarousel.SelectedIndex].IsInvertedTower && _isWorldMapViewingInvertedTower)
					{
						// Toggle down
						_isWorldMapMoving = true;
					}
					if (_isWorldMapMoving)
					{
						_isWorldMapViewingInvertedTower = !_isWorldMapViewingInvertedTower;
					}
					// Change current selection
					FinishChangeWorldMapPosition();
					StartChangeSelectedPortrait();
					FinishChangeSelectedPortrait();
					StartChangeSelectedLevel();
					FinishChangeSelectedLevel();
					StartChangeSelectedLevelInfo();
					FinishChangeSelectedLevelInfo();
					StartChangeSelectedLevelBossInfo();
					FinishChangeSelectedLevelBossInfo();
					// Flight of the selector portrait
					_portraitSelector.Position2D = new Vector2(FLY_INITIAL_POSITION_X, _stageSelectControls[_portraitsCarousel.SelectedIndex].Position.Y);
					_portraitSelector.Visible = true;
					_stateTimer = 0.0f;
					// SFX
					AudioManager.Singleton.PlaySound(MenuSounds.GAME_START_SOUND);
					IsInputActive = false;
					break;
				case FSM.StateStep.TICK:
					// Flying over
					_stateTimer += deltaTime;
					// The weight is not clamped at 1, and the stage or tower scene starts on the
					// first tick it reaches 1.
					float weight = Math.Max(0, _stateTimer / FLY_DURATION);
					float newX = _stageSelectControls[_portraitsCarousel.SelectedIndex].Position.X;
					float newPosX = Easing.EaseInOut(FLY_INITIAL_POSITION_X, newX, weight, EasingType.QUADRATIC, EasingType.QUADRATIC);
					_portraitSelector.Position2D = new Vector2(newPosX, _portraitSelector.Position2D.Y);
					// If arrived above selection, confirm it
					if (weight >= 1)
					{
						// Confirm
						if (_stageSelectControls[_portraitsCarousel.SelectedIndex].IsInvertedTower)
						{
							_fsm.ChangeState((byte)States.InvertedTowerAppearing); // Move to inverted tower subscene
						}
						else
						{
							GoToSelectedStage();
						}
					}
					break;
				case FSM.StateStep.RENDER:
					RenderSelectedLevelName();
					break;
				case FSM.StateStep.END:
					// Restore portrait position
					_portraitSelector.Position = _stageSelectControls[_portraitsCarousel.SelectedIndex].Position;
					break;
			}
		}

		/// <summary>
		/// First state of the inverted tower subscene, the menu backdrop appears above the world map
		/// </summary>
		public void StateInvertedTowerAppearing(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					AudioManager.Singleton.StopMusic(0.2f);
					// Starting the tower anew: fade out and reset the progression
					if (!StageManager.Singleton.HasStartedInvertedTower(CurrentSave, GameInfo.Singleton.IsStoryModeRemixed) ||
						StageManager.Singleton.InvertedTowerProgressionDone(CurrentSave, GameInfo.Singleton.IsStoryModeRemixed))
					{
						ContextManager.Singleton.RequestFadeOut(0.5f);
						if (GameInfo.Singleton.IsStoryModeRemixed)
						{
							CurrentSave.InvertedTowerProgressRemixed = 0;
						} 
						else
						{
							CurrentSave.InvertedTowerProgress = 0;
						}
						CurrentSave.SaveDisabled = false;
						CurrentSave.RequestSave = true;
					}
					else
					{
						_invertedTowerGroup.Visible = true;
						_invertedTowerBackground.PlayAnimation("Tower");
						_invertedTowerPath.Visible = false;
					}
					IsInputActive = false;
					break;
				case FSM.StateStep.TICK:
					// After the fade out, swap the map for the tower backdrop and fade back in.
					// The path starts only once the fade in and the backdrop animation have both
					// finished.
					if (ContextManager.Singleton.Fadestate == FadeState.FADED_OUT)
					{
						_stageSelectGroup.Visible = false;
						_invertedTowerGroup.Visible = true;
						_invertedTowerBackground.PlayAnimation("Tower");
						_invertedTowerPath.Visible = false;
						ContextManager.Singleton.RequestFadeIn(0.5f);
					}
					else if (ContextManager.Singleton.Fadestate == FadeState.FADED_IN && _invertedTowerBackground.Finished)
					{
						_fsm.ChangeState((byte)States.InvertedTowerShowPath);
					}
					break;
			}
		}

		/// <summary>
		/// Second state of the inverted tower subscene, the progression branches out from the selected brick
		/// </summary>
		public void StateInvertedTowerShowPath(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					_playInvertedTowerPathMoveSound = false;
					string pathAnim = "Dotsstart";
					int towerIndex = (GameInfo.Singleton.IsStoryModeRemixed) ? CurrentSave.InvertedTowerProgressRemixed : CurrentSave.InvertedTowerProgress;
					// Progress 0 plays the start animation. Any other progress plays the matching
					// "Dotspath" animation.
					if (towerIndex > 0)
					{
						pathAnim = "Dotspath" + towerIndex.ToString();
					}
					_invertedTowerPath.PlayAnimation(pathAnim);
					_invertedTowerPath.Visible = true;
					// -1 means the path animation is still playing. A value of 0 or more is the
					// countdown after the path finishes, and the stage starts when it reaches 0.
					_stateTimer = -1.0f; //! Needed because the animation goes at least by a step backward after the end
					IsInputActive = false;
					break;
				case FSM.StateStep.TICK:
					if (_stateTimer >= 0)
					{
						_stateTimer -= deltaTime;
						if (_stateTimer <= 0)
						{
							GoToSelectedStage();
						}
					}
					else
					{
						if (_invertedTowerPath.Finished)
						{
							_playInvertedTowerPathMoveSound = false;
							_stateTimer = INVERTED_TOWER_PATH_DONE_WAIT;
						}
					}
					// The loop sound is requested every tick between the PathStart and PathEnd
					// messages, and never again once the path has finished.
					if (_playInvertedTowerPathMoveSound)
					{
						AudioManager.Singleton.PlaySound(MenuSounds.INVERTED_TOWER_MAP_MOVE_SOUND_LOOP);
					}
					break;
			}
		}

		/// <summary>
		/// State while waiting for an answer to a pop-up
		/// </summary>
		public void StateWaitForPopup(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.START:
					// Clear the menu focus so the menu does not react while the popup is open.
					_menu.Focus = null;
					IsInputActive = false;
					ContextManager.Singleton.Popup.SetupButtonDisplayText(PanzerPaladinColors.TextDeselected, TextCase.UPPER);
					break;
				case FSM.StateStep.TICK:
					// The popup button text style is reapplied every tick while waiting.
					ContextManager.Singleton.Popup.SetupButtonDisplayText(PanzerPaladinColors.TextDeselected, TextCase.UPPER);
					break;
			}
		}

		#endregion

		#endregion
	}
}
