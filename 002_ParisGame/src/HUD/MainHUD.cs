/*
 * Holds the state of the in-game HUD: the player gauges and portraits, the weapon panel, the boss
 * intro, the status icons, the tournament tally, the challenge counters, and the pause, inventory,
 * options and game-over menus. The properties here connect that state to pausing. Setting Paused
 * moves the shared state machine _fsm between numbered states and prepares the pause and inventory
 * controls, and CanBePaused reads the same machine back. Assigning a new Status runs Tick with
 * zero elapsed time, so the HUD reflects the new status at once without advancing any timers.
 */
using System;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Shaders;
using Paris.Engine.Scene;
using Paris.Engine.Scene.HUD;
using Paris.Engine.Context;
using Paris.Game.Menu;
using Paris.Engine.Controller;
using Paris.Engine.Menu.Control;
using Microsoft.Xna.Framework;
using Paris.Engine.System;
using Paris.Engine.Data;
using Paris.Game.Menu.Control;
using Paris.Game.Data;
using Paris.Game.Levels;
using Microsoft.Xna.Framework.Graphics;
using Paris.Game.Combat;
using Paris.Game.Triggers;
using Paris.Game.Recorder;
using Paris.Game.System;
using Microsoft.Xna.Framework.Content;
using Paris.Game.Progression;
using Paris.Engine.Audio;

namespace Paris.Game.HUD
{
	public partial class MainHUD : GameHUD
	{
		private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

		private const int INVENTORY_WEAPON_INDICATOR_SPACING = 5;

		/// <summary>
		/// Boss intro timings in seconds. The full intro is 4.5 s, of which the warning part takes
		/// 4.3 s. The warning sound starts 0.8 s in and lasts about 3.9 s. Only the full duration
		/// is public, so it can be read outside this class.
		/// </summary>
		public const float BOSS_HUD_INTRO_FULL_DURATION = 4.5f;
		private const float BOSS_HUD_INTRO_WARNING_PART_DURATION = 4.3f;
		private const float BOSS_HUD_INTRO_WARNING_SOUND_DELAY = 0.8f;
		private const float BOSS_HUD_INTRO_WARNING_SOUND_DURATION = 3.8999999f;

		private const float WEAPON_OUTRO_SHINE_HOLD_DURATION = 2.8f;
		/// <summary>
		/// Asset paths use backslash separators and are relative to the content root.
		/// </summary>
		private const string WEAPON_OUTRO_ANIMATION_PATH = "2d\\Animations\\Menu\\LevelOutro\\LevelOutro";

		private const float WEAPON_ADDED_EQUIPPED_MOVE_DURATION = 0.3f;
		private const string WEAPON_ADDED_EQUIPPED_MOVE_ANIMATION_PATH = "2d\\Animations\\Menu\\HUD\\Equipped\\Equipped";
		private const string WEAPON_ADDED_EQUIPPED_MOVE_ANIMATION_ID = "Move";

		/// <summary>
		/// The HUD menu; the PauseOwner setter assigns its Controller alongside the pause menu's.
		/// </summary>
		private GameMenu _hud;

		private GameMenu _pauseMenu;
		private GameMenu _gameOverMenu;
		/// <summary>
		/// Set when pausing to whether pause was already held at that moment, so the same press can
		/// be told apart from a new one.
		/// </summary>
		private bool _previouslyPressingPaused;

		private PlayerStatus _status;
		private PlayerInventory _inventory;

		private bool _controllingSquire;

		private Texture2D _weaponHUDSelected;
		private Texture2D _weaponHUDUnselected;
		private GroupControl _weaponGroup;
		private AnimatedObjectControl _weaponBackground;
		private AnimatedObjectControl _weaponType;
		private ColoredBoxControl _weaponSpellTopBar;
		private MenuTextControl _weaponSpell;
		private MenuTextControl _weaponSpellTitle;
		private GroupControl _weaponDurabilityGroup;
		private AnimatedGaugeBar _weaponDurability;
		private AnimatedObjectControl _weaponDurabilityBracketLeft;
		private AnimatedObjectControl _weaponDurabilityBracketRight;
		private AnimatedObjectControl _weaponDurabilityFlash;
		private AnimatedObjectControl _weaponSlotDot;
		private AnimatedObjectControl _weaponAddedEquipped;
		private int _weaponInfoSlotRenderCount;
		private float _weaponInfoSlotAppearTimer;
		private GradientFontShaderData _gradientFontShaderData;
		private GradientFontShaderData _gradientFontShaderDataOrange;
		private InnerOutlineFontShaderData _innerOutlineFontShaderData;
		private int _weaponNameFlashCount;
		private float _weaponNameFlashTimer;

		private GroupControl _playerGroup;
		private AnimatedGaugeBar _squireEnergy;
		private AnimatedGaugeBar _paladinEnergy;
		private bool _paladinEnergyUpdated;
		private int _paladinEnergyInitialWidth;
		private AnimatedObjectControl _playerPortrait;
		private AnimatedObjectControl _squireName;
		private AnimatedObjectControl _paladinName;
		private float _bracketMovementTimer;
		private FloatTextControl _squireLives;
		private FloatTextControl _paladinLives;

		private ControllingPlayerState _controllingPlayerState;
		private float _toArmsDelayTimer;
		private AnimatedObjectControl _toArms;

		private CheckpointHUDMessageControl _checkPointActivateMessage;
		private CheckpointHUDMessageControl _checkPointDeactivateMessage;
		private CheckpointHUDMessageControl _spiritMessage;
		private CheckpointHUDMessageControl _endgameChoiceMessage;

		private AnimatedObjectControl _gameGoblinIcon;

		private NinePatchControl _pauseMenuChoices;
		private NinePatchControl _pauseMenuChoicesLong;
		/// <summary>
		/// Points at whichever pause choice panel is in use, long or short; the Paused setter
		/// searches _activePauseMenuSelection for the world-map item.
		/// </summary>
		private NinePatchControl _activePauseMenuChoices;
		private SelectionMenuControl _pauseMenuSelection;
		private SelectionMenuControl _pauseMenuSelectionLong;
		private SelectionMenuControl _activePauseMenuSelection;

		private MenuTextureControl _pauseInventory;
		private SelectionMenuControl _inventoryEquippedSelection;
		private SelectionMenuControl _inventoryStorageSelection;
		private MenuTextControl _inventoryWeaponTypeValue;
		private AnimatedObjectControl _inventoryWeaponTypeIcon;
		private FloatTextControl _inventoryDurabilityValue;
		private FloatTextControl _inventoryBurdenValue;
		private FloatTextControl _inventoryDmgValue;
		private MenuTextControl _inventorySpellValue;
		private WeaponRendererControl _inventoryWeaponRenderer;
		private Weapon _inventoryWeapon;

		private FloatTextControl _inventoryTotalSpiritBurden;
		private MenuTextControl _inventorySpiritBurdenLevel;
		private AnimatedObjectControl _inventorySpiritBurdenLevelTip;

		private MenuTextControl _inventoryDangerLevel;

		private GroupControl _pauseMenuGroup;
		private MenuTitleHeader _pauseTitle;
		private GroupControl _inventoryMenuGroup;

		private MenuObject _inventorySelectedWeaponContainer;
		private NinePatchControl _pauseInventoryHeader;
		private MenuTextControl _pauseText;
		private MenuTextControl _inventoryText;

		private NinePatchControl _popup;
		private DialogControl _popupDialog;

		private bool _shouldResetPauseMenuSelection;

		private NinePatchControl _optionsMenu;
		private SelectionMenuControl _optionsMenuSelection;

		private SelectionMenuControl _gameOverSelection;
		private MenuTextControl _gameOvertTournamentPointsDeduction;

		private float _weaponOutroTimer;
		private bool _weaponOutroAnimCompleted;
		private TutorialType? CurrentTutorial;
		private TutorialTrigger CurrentTutorialInstigator;
		private GroupControl _tutorialGroup;
		private TextWithCursor _tutorialText;
		private GroupControl _bossGroup;
		private MenuTextControl _bossName;
		private AnimatedGaugeBar _bossEnergy;
		private float _bossHUDTimer;
		private SoundID _bossWarningSound;
		/// <summary>
		/// Nullable, so having no value can be told apart from a running sound delay.
		/// </summary>
		private float? _bossWarningSoundTimer;

		private BossHUDStates _bossHUDState;
		private AnimatedObjectControl _bossWarning;
		private bool _bossManualEndIntro;
		private bool _bossIntroPlaying;

		private AnimatedObjectControl _statusEffectIcon;
		private float _statusIconCycleTimer;
		private float _statusIconBlinkTimer;
		private int _statusEffectCurrentIndex;
		private PlayerStatus.StatusEffect? _statusEffectCurrent;

		private GroupControl _tournamentGroup;
		private MenuTextControl _tournamentTime0;
		private MenuTextControl _tournamentTime1;
		private MenuTextControl _tournamentScoreHeader;
		private MenuTextControl _tournamentScore;
		private GroupControl _tournamentTallyGroup;
		private MenuTextControl _tournamentTallyEnergyValue;
		private MenuTextControl _tournamentTallyTimeValue;
		private MenuTextControl _tournamentTallyPerfectValue;
		private MenuTextControl _tournamentTallyBonusHeader;
		private MenuTextControl _tournamentTallyBonusValue;
		private AnimatedGaugeBar _tournamentTallySeparator;

		private float _stateTimer;
		private int _bonusPoints;
		private int _bonusPointsAccumulated;

		private GroupControl _challengeGroup;
		private AnimatedObjectControl _challengeIcon;
		private MenuTextControl _challengeProgress;
		private bool _challengeProgressNeedsRefresh;

		private States _nextState;

		private float _slideTimer;
		private float _slideMenuStartX;
		private float _slidePauseHeaderStartY;

		private bool _hudVisible;


		/// <summary>
		/// The setter acts only when the reference changes; assigning the same object again does
		/// not trigger the zero-time Tick.
		/// </summary>
		public PlayerStatus Status
		{
			get
			{
				return this._status;
			}
			set
			{
				if (this._status != value)
				{
					this._status = value;
					this.Tick(0.0f);
				}
			}
		}

		public bool LevelStarted
		{
			get;
			private set;
		}

		/// <summary>
		/// Only a setter is overridden; the same controller is passed to the base class, the HUD
		/// menu and the pause menu, so all three take input from one player.
		/// </summary>
		public override MenuController PauseOwner
		{
			set
			{
				base.PauseOwner = value;
				this._hud.Controller = value;
				this._pauseMenu.Controller = value;
			}
		}

		public bool IsPauseFromGameLostFocus { get; set; }

		/// <summary>
		/// The inventory cannot be opened when the pause came from losing focus or when the
		/// recorder holds authority; in both cases pausing shows only the pause menu.
		/// </summary>
		private bool IsInventoryBlocked
		{
			get
			{
				return this.IsPauseFromGameLostFocus || RecorderManager.Singleton.HasAuthority;
			}
		}

		public override bool Paused
		{
			set
			{
				// Returns early when the value is unchanged, so setting true twice does not replay
				// the pause sound or reset the menus.
				if (this.Paused != value)
				{
					base.Paused = value;
					// The base flag is already updated before this check, so in state 4 the pause
					// flag changes but no sound, menu setup or state change follows.
					if (this._fsm.IsInState((byte)4))
						return;
					if (value)
					{
						AudioManager.Singleton.PlaySound(MenuSounds.PAUSE_SOUND);
						// The pause group returns to the origin. The inventory group is placed at
						// x = GameResolution.X, y = 16, so on a 1920-wide resolution its left edge
						// sits at 1920, the right border.
						this._pauseMenuGroup.Position = Vector3.Zero;
						this._inventoryMenuGroup.Position2D = new Vector2(EngineSettings.Singleton.GameResolution.X, 16f);
						// The first player's controller becomes the pause owner, which also routes
						// the HUD and pause menus to it through the PauseOwner setter.
						this.PauseOwner = (MenuController)PlayerManager.Singleton.Players.FirstOrDefault<PlayerInfo>().Controller;
						this._previouslyPressingPaused = ((PlayerController)this._controller).PressedPause();
						this._pauseInventoryHeader.Visible = true;
						// Blocked path: the title stays at its initial position, the inventory
						// header is hidden, and the machine goes to state 1 instead of state 2.
						if (this.IsInventoryBlocked)
						{
							this._pauseTitle.Position = this._pauseTitle.InitialPosition;
							this._pauseInventoryHeader.Visible = false;
							this._fsm.ChangeState((byte)1);
						}
						else
						{
							if (ContextManager.Singleton.CurrentContext is Paris.Game.Levels.Stage)
							{
								Paris.Game.Levels.Stage currentContext = (Paris.Game.Levels.Stage)ContextManager.Singleton.CurrentContext;
								StageInfo stageByName = StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart);
								SaveGame save = (SaveGame)PlayerManager.Singleton.Players.FirstOrDefault<PlayerInfo>()?.Save;
								// The item whose callback is OnPauseBackWorldMapOrMenu is disabled
								// only if four things hold: the current stage is the configured
								// start stage, the first player's save has no record for it, both
								// lookups returned values, and the UnlockLockedStages cheat is
								// off. Delegate equality matches on target and method, so Find
								// locates the item bound to this instance's handler.
								if (stageByName != null && save != null && (save.GetStageInfo(stageByName.ID) == null && stageByName.ID == currentContext.Info.ID) && !CheatManager.Singleton.IsActive((int)GameCheats.UnlockLockedStages))
									this._activePauseMenuSelection.Items.Find((Predicate<SelectionItem>)(x =>
									{
										return x.SelectCallback == new SelectionItem.SelectionCallback(this.OnPauseBackWorldMapOrMenu);
									})).Disabled = true;
							}
							// The title is offset by half the resolution height along -Y; with a
							// 1080-high resolution it starts 540 units from its initial position.
							this._pauseTitle.Position = this._pauseTitle.InitialPosition - EngineSettings.Singleton.GameResolution.Y / 2f * Vector3.UnitY;
							this.SetupInventory();
							this._fsm.ChangeState((byte)2);
						}
					}
					else
					{
						// Unpausing clears the lost-focus flag, so a later manual pause is not
						// treated as blocked and the inventory becomes reachable again.
						this.IsPauseFromGameLostFocus = false;
						this._fsm.ChangeState((byte)0);
					}
				}
			}
		}

		/// <summary>
		/// False only while the state machine is in state 7; any other state allows pausing.
		/// </summary>
		public bool CanBePaused
		{
			get
			{
				return !this._fsm.IsInState((byte)7);
			}
		}

		/// <summary>
		/// Defers to the HUD of the single game camera, but only with exactly one player and
		/// exactly one camera that has a HUD; any other setup, including split cameras or two
		/// players, yields false.
		/// </summary>
		public override bool ShouldUpdateGameTime
		{
			get
			{
				if (PlayerManager.Singleton.Players.Count == 1 && Paris.Engine.Scene.Scene2d.Active.GameCameras.Count == 1 && Paris.Engine.Scene.Scene2d.Active.GameCameras[0].HUD != null)
					return Paris.Engine.Scene.Scene2d.Active.GameCameras[0].HUD.ShouldUpdateGameTime;
				return false;
			}
		}

		public bool HUDVisible
		{
			get
			{
				return this._hudVisible;
			}
			set
			{
				this._hudVisible = value;
			}
		}

		public MainHUD.BossHUDStates BossHUDState
		{
			get
			{
				return this._bossHUDState;
			}
		}

		public int ChallengeLocalScenePickupsCollected { get; private set; }

		public int ChallengeLocalScenePickupsRequired { get; private set; }

		public int ChallengeOverallPickupsCollected
		{
			get
			{
				// Inside a Stage the overall count comes from the stage; in any other context it
				// falls back to the count kept for the local scene.
				return (ContextManager.Singleton.CurrentContext is Paris.Game.Levels.Stage currentContext ? currentContext.ChallengePickupsCollected : this.ChallengeLocalScenePickupsCollected);
			}
		}

		public int ChallengeOverallPickupsRequired
		{
			get
			{
				// Resolved the same way as the collected count, so both overall values always come
				// from the same source.
				return (ContextManager.Singleton.CurrentContext is Paris.Game.Levels.Stage currentContext ? currentContext.ChallengePickupsRequired : this.ChallengeLocalScenePickupsRequired);
			}
		}

		public bool IsEnergyAnimationDone
		{
			get
			{
				// Uses exact float equality, so it becomes true only once both gauges have reached
				// their targets exactly, not merely come close.
				return this._paladinEnergy.CurrentRatio == this._paladinEnergy.TargetRatio && this._squireEnergy.CurrentRatio == this._squireEnergy.TargetRatio;
			}
		}
	}
}
