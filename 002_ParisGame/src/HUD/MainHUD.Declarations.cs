/*
 * Declares MainHUD's constants, state enums, localisation ids and working fields, plus the handler
 * for the status icon's blinking state. Separate state machines run the weapon panel, the
 * tutorial, the status icon and the tournament tally, each with its own enum of states. The
 * blinking handler takes the first player's save, picks the status effect at
 * _statusEffectCurrentIndex and plays its icon. It then flips _statusEffectIcon on a timer that
 * its Entry and Tick steps share. Weapon-added icons go through a list of small records, kept next
 * to a second list of records.
 */
#region Using Statements

using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Paris.Game.Progression;
using Paris.Game.Effects;
using Paris.Game.Menu;
using EnumVibrationType = Paris.Engine.System.VibrationSystem.VibrationType;

using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Controller;
using Paris.Engine.Context;
using Paris.Engine.Effects;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Menu.Control;
using Paris.Engine.Scene.HUD;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;

using Paris.System.FSM;
using NLog;

#endregion

namespace Paris.Game.HUD
{
    public partial class MainHUD : GameHUD
    {
        /// <summary>
        /// GetCurrentClassLogger names the logger after MainHUD. Because it is static, one logger
        /// serves every instance.
        /// </summary>
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static readonly rather than const, so these values are read at run time instead of being
        /// copied into callers.
        /// </summary>
        private static readonly float HEALTH_GAUGE_UPDATE_ANIMATION_DURATION = 0.15f;

        private static readonly float BOSS_GAUGE_INITIAL_ANIMATION_DURATION = 0.8f;
        private static readonly float BOSS_GAUGE_UPDATE_ANIMATION_DURATION = 0.15f;
        private static readonly float BOSS_GAUGE_HIDING_ANIMATION_DURATION = 0.7f;
        private static readonly float WEAPON_DURABILITY_GAUGE_APPEAR_ANIMATION_DURATION = 0.4f;
        private static readonly float WEAPON_DURABILITY_GAUGE_UPDATE_ANIMATION_DURATION = 0.15f;

        private static readonly float WEAPON_SLOT_DOT_DELAY = 0.02f;

        private static readonly float WEAPON_NAME_FLASH_TIME = 0.02f;
        private static readonly int WEAPON_NAME_FLASH_COUNT = 2;

        private static readonly float PAUSEMENU_MOVE_DURATION = 0.2f;

        private static readonly float TUTORIAL_OUTRO_START_DELAY = 2.0f;

        private static readonly float STATUS_ICON_CYCLE_DELAY = 1.0f;
        private static readonly float STATUS_ICON_BLINK_ON_DURATION = 0.35f;
        private static readonly float STATUS_ICON_BLINK_OFF_DURATION = 0.15f;

        private static readonly float PLAYER_NAME_SWAP_SPEED = 180.0f;
        private static readonly float PLAYER_NAME_SWAP_DELAY = 0.16f;

        /// <summary>
        /// The equipped and storage burden offsets hold the same value, (130, 0).
        /// </summary>
        private static readonly Vector2 EQUIPPED_BURDEN_OFFSET = new Vector2(130.0f, 0.0f);
        private static readonly Vector2 STORAGE_BURDEN_OFFSET = new Vector2(130.0f, 0.0f);

        /// <summary>
        /// The Y parts add up to 28, so the point is (296, 28).
        /// </summary>
        private static readonly Vector2 INVENTORY_WEAPON_INDICATOR_POS = new Vector2(296.0f,
                                                                                     14.0f + 14.0f);

        /// <summary>
        /// The only public enum here, so code outside the class can name these boss HUD states.
        /// </summary>
        public enum BossHUDStates
        {
            Hidden,
            IntroWarning,
            IntroGaugeBackgroundAppear,
            IntroGaugeFill,
            Visible,
            Hiding
        }

        private enum ControllingPlayerState
        {
            NoChange,
            MovingOldPlayerOut,
            MovingNewPlayerIn
        }

        private enum GameOverItems
        {
            Continue,
            ReturnToTitleScreen
        }

        /// <summary>
        /// Also the type of _popupReason below.
        /// </summary>
        private enum PauseMenuSelection
        {
            Resume,
            Restart,
            Options,
            BackWorldMap,
            Exit
        }

        private enum States
        {
            Idle,
            Paused,
            Inventory,
            SlidePauseMenu,
            GameOver,
            Options,
            Popup,
            WeaponOutro,
            TournamentTally,

            /// <summary>
            /// Count is 9, with the nine states above it numbered 0 to 8. Custom shares that 9, so
            /// further states can be numbered from it without clashing.
            /// </summary>
            Count,

            Custom = Count
        }

        private enum StatusEffectIconState
        {
            Hidden,
            Shown,
            Flipping,
            Blinking
        }

        private enum TournamentTallyState
        {
            Hidden,
            WaitToStart,
            ShowPoints,
            ShowBonus,
            CalculateBonus,
            WaitToEnd,
            Done
        }

        private enum TutorialStates
        {
            Hidden,
            Intro,
            Display,
            Outro,

            /// <summary>
            /// Count is 4, the number of tutorial states above it.
            /// </summary>
            Count
        }

        private enum WeaponInfoState
        {
            Hidden,
            AppearingIntro,
            AppearingFillBar,
            AppearingShowSlotDots,
            Shown,
            Disappearing
        }

        /// <summary>
        /// Instance fields, so each HUD builds its own LocID objects from these keys.
        /// </summary>
        private LocID LOC_SPIRIT_BURDEN_LEVEL_LOW = new LocID("mnuSpiritBurdenRankLow");
        private LocID LOC_SPIRIT_BURDEN_LEVEL_NORMAL = new LocID("mnuSpiritBurdenRankNormal");
        private LocID LOC_SPIRIT_BURDEN_LEVEL_HIGH = new LocID("mnuSpiritBurdenRankHigh");

        private LocID LOC_DANGER_LEVEL_NORMAL = new LocID("mnuDangerLevelNormal");
        private LocID LOC_DANGER_LEVEL_HIGH = new LocID("mnuDangerLevelHigh");

        private LocID LOC_ACTION_EQUIP = new LocID("mnuEquip");
        private LocID LOC_ACTION_UNEQUIP = new LocID("mnuUnequip");
        private LocID LOC_ACTION_SELECT = new LocID("mnuSelect");
        private LocID LOC_ACTION_SWAP = new LocID("mnuSwap");
        private LocID LOC_ACTION_TAKE = new LocID("mnuTake");
        private LocID LOC_ACTION_STORE = new LocID("mnuStore");
        private LocID LOC_ACTION_CONFIRM = new LocID("mnuConfirm");

        private FSM _fsmWeaponHUD = new FSM();

        /// <summary>
        /// Nullable, so it can hold null as well as true and false; it starts false.
        /// </summary>
        private bool? _isWeaponNameVisible = false;

        /// <summary>
        /// Both are zero until assigned.
        /// </summary>
        private Vector2 _squireNameInitialPosition = Vector2.Zero;
        private Vector2 _paladinNameInitialPosition = Vector2.Zero;

        /// <summary>
        /// Two brackets per bar, each with a stored start position at the same index in the array
        /// below.
        /// </summary>
        private AnimatedObjectControl[] _squireHealthBarBrackets = new AnimatedObjectControl[2];
        private Vector2[] _squireHealthBarBracketsInitialPosition = new Vector2[2];

        private AnimatedObjectControl[] _paladinHealthBarBrackets = new AnimatedObjectControl[2];
        private Vector2[] _paladinHealthBarBracketsInitialPosition = new Vector2[2];
        /// <summary>
        /// Only the paladin has a second position for each bracket, the upgraded one.
        /// </summary>
        private Vector2[] _paladinHealthBarBracketsUpgradedPosition = new Vector2[2];

        private Vector2 _squireLivesInitialPosition = Vector2.Zero;
        private Vector2 _paladinLivesInitialPosition = Vector2.Zero;

        private Vector2 _popupDialogOffsetFromWindow = Vector2.Zero;
        /// <summary>
        /// Starts as BackWorldMap and can only hold PauseMenuSelection values.
        /// </summary>
        private PauseMenuSelection _popupReason = PauseMenuSelection.BackWorldMap;

        private Options _options = new Options();

        private AnimatedObject2d _weaponOutroAnim = new AnimatedObject2d();

        private FSM _fsmTutorial = new FSM();
        private FSM _fsmStatusEffectIcon = new FSM();
        private FSM _fsmTournamentTally = new FSM();

        private AnimatedObject2d _weaponAddedEquippedMoveIcon = new AnimatedObject2d();

        /// <summary>
        /// One pending weapon-added icon: its start in world space, its end on the HUD and a timer.
        /// </summary>
        private class WeaponAddedEquippedData
        {
            public Vector2 StartWorldPosition;
            public Vector2 EndHUDPosition;
            public float  Timer;

            public WeaponAddedEquippedData()
            {
            }

            /// <summary>
            /// Overwrites all three fields, so a record filled through it carries nothing over from
            /// an earlier use.
            /// </summary>
            public void Reset(Vector2 startWorldPosition, Vector2 targetHUDPosition, float timer)
            {
                this.StartWorldPosition = startWorldPosition;
                this.EndHUDPosition = targetHUDPosition;
                this.Timer = timer;
            }
        }

        /// <summary>
        /// Starts empty; its items are WeaponAddedEquippedData records filled through Reset.
        /// </summary>
        private List<WeaponAddedEquippedData> _weaponAddedEquippedQueue = new List<WeaponAddedEquippedData>();
        private List<WeaponAddedEquippedData> _weaponAddedEquippedDataFreeList = new List<WeaponAddedEquippedData>();

        /// <summary>
        /// These sound ids have default names but public setters, so they can be changed per
        /// instance.
        /// </summary>
        public SoundID TournamentTallyScoreAppear { get; set; } = new SoundID("TourneyScoreAppear");
        public SoundID TournamentTallyScoreTallyLoop { get; set; } = new SoundID("TourneyScoreTally");
        public SoundID TournamentTallyScoreDone { get; set; } = new SoundID("CheckpointActivate");

        #region Public Methods

        /// <summary>
        /// Blinks the status-effect icon for the first player. It stays visible for
        /// STATUS_ICON_BLINK_ON_DURATION and hidden for STATUS_ICON_BLINK_OFF_DURATION, giving a
        /// 0.5 second cycle, until the state machine leaves this state.
        /// </summary>
        public void StatusEffectIconStateBlinking(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Entry:
                    {
                        // An explicit cast: a Save of another type throws InvalidCastException,
                        // while a null Save comes through as null.
                        SaveGame saveGame = (SaveGame)PlayerManager.Singleton.Players[0].Save;
                        if (saveGame != null)
                        {
                            // With no effects, or with an index that no longer points into the
                            // list because effects expired, entry stops here. The icon is left as
                            // it was, and the blink timer keeps its old value for Tick.
                            if ((saveGame.Status.CurrentStatusEffects.Count == 0) || (_statusEffectCurrentIndex >= saveGame.Status.CurrentStatusEffects.Count))
                            {
                                break;
                            }

                            // The index is only read here and must stay below the list count,
                            // which the guard above checks.
                            _statusEffectCurrent = saveGame.Status.CurrentStatusEffects[_statusEffectCurrentIndex];
                        }

                        // When the save is null, this still plays the animation for whatever
                        // _statusEffectCurrent held before.
                        PlayStatusEffectIconAnimation();

                        // The first phase is always "on", so the icon shows at once on entry.
                        _statusIconBlinkTimer = STATUS_ICON_BLINK_ON_DURATION;

                        _statusEffectIcon.Visible = true;
                    }
                    break;

                case FSM.StateStep.Tick:
                    {
                        // The timer counts down by frame time, and any overshoot below zero is
                        // dropped rather than carried into the next phase.
                        _statusIconBlinkTimer += -deltaTime;
                        // Example: with ticks of 0.1, the on phase of 0.35 ends on the fourth tick
                        // at -0.05. The icon then hides and the timer becomes 0.15, so the hidden
                        // phase lasts two ticks.
                        if (_statusIconBlinkTimer <= 0.0f)
                        {
                            // The next duration is picked from the visibility before the toggle. A
                            // visible icon is about to hide, so it gets the short off phase.
                            if (_statusEffectIcon.Visible)
                            {
                                _statusIconBlinkTimer = STATUS_ICON_BLINK_OFF_DURATION;
                            }
                            else
                            {
                                _statusIconBlinkTimer = STATUS_ICON_BLINK_ON_DURATION;
                            }

                            _statusEffectIcon.Visible = !_statusEffectIcon.Visible;
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    {
                        // The icon is forced visible on exit so the next state never inherits a
                        // hidden icon from the middle of a blink.
                        _statusEffectIcon.Visible = true;
                    }
                    break;
            }
        }

        #endregion // Publics Methods
    }
}
