/*
 * Runs a player-controlled character. It turns controller input into short buffered action
 * windows, sets body acceleration and speed caps from them, and drives a state machine for
 * walking, jumping, falling, hurt, cutscene, boss intro, grappled, pit death, game over and fly
 * states on top of the base Character states. Each Tick clears per-frame flags, refreshes the
 * input windows, counts down camera, shake and pickup timers, runs the base tick, then updates
 * quicksand, spells, energy drain and the activation prompt; PostTick records the last safe
 * standing spot used after pit falls. After Reset the player waits in WaitForGameLoad until the
 * player manager and save are ready, then binds PlayerInfo, camera and HUD. ProcessMessage handles
 * triggers, cutscenes, camera overrides and cheats, and nine stats fed by spell modifiers scale
 * damage, energy, movement speed and input mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;

using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Data;
using Paris.Engine.Effects;
using Paris.Engine.Gameplay;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Menu.Control;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Save;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Engine.System.Helper;
using Paris.Game;
using Paris.Game.Actor.Objects;
using Paris.Game.Combat;
using Paris.Game.Controller;
using Paris.Game.Data;
using Paris.Game.Effects;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.Progression;
using Paris.Game.Recorder;
using Paris.Game.Spells;
using Paris.Game.System;
using Paris.Game.Triggers;
using Paris.System;
using Paris.System.FSM;
using Paris.System.Helper;
using Paris.System.Input;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Base for the concrete player types such as Paladin and Squire. Movement tuning
    /// (acceleration, deceleration, max walk speed, wall pushback) is 0 here and must come from
    /// overrides, as must PlayerType, Weapon and RecordableActorTemplate. GetMultiLevelChildren
    /// returns nothing, and recording support comes from WriteRecorder and CreateRecordableActor.
    /// </summary>
    [TypeConverter(typeof(GameObject2dConverter))]
    public class Player : Character, IMultiLevelObject, IAnimatedRecordable
    {
        /// <summary>
        /// Used only by ControllingPlayerChanged to log which player type is now being played.
        /// </summary>
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Custom equals Count, so a derived player can number its own animations starting right
        /// after Idle and Walk.
        /// </summary>
        protected enum PlayerAnimations
        {
            Idle,
            Walk,
            Count,

            Custom = Count
        }

        /// <summary>
        /// Numbering starts at Character.CharacterStates.Count so these byte IDs follow the base
        /// states in the same FSM. Custom equals Count so derived players can append their own
        /// states after these.
        /// </summary>
        protected enum PlayerStates
        {
            WaitForGameLoad = Character.CharacterStates.Count,
            Walk,
            Jump,
            Fall,
            Inactive,
            Hurt,
            Cutscene,
            BossIntro,
            DeadFromPit,
            GameOver,
            Grappled,
            FlyMode,
            Count,

            Custom = Count
        }


        /// <summary>
        /// Extra distance, in world units, below the bottom of the collision bounds that a player
        /// may fall before OnMovedOutsideScene treats it as a pit death. While wading in quicksand
        /// this margin is 0 instead.
        /// </summary>
        const int COLLISION_LAYER_BOUNDS_EXTRA_PADDING = 48;

        // Attack
        protected enum AttackStates
        {
            /// <summary>
            /// Attack cycle: StartAttack sets Anticipation, the "EndAttack" animation message moves
            /// Anticipation to Attack (or ThrowAnticipation to ThrowAttack), and DoneAttack returns
            /// to Idle. CanInterruptAttack is false only during the two active phases, Attack and
            /// ThrowAttack.
            /// </summary>
            Idle,
            Anticipation,
            Attack,
            ThrowAnticipation,
            ThrowAttack
        }

        /// <summary>
        /// Each value indexes _actionBackBuffers, and Count sizes that array. Keep Count last when
        /// adding an action.
        /// </summary>
        protected enum ActionBackBuffers
        {
            Attack,
            Throw,
            Jump,
            Eject,
            Backstep,
            Count
        }

        /// <summary>
        /// Null until SetPlayerInfo runs from the WaitForGameLoad state; Reset clears it again.
        /// Controller, CurrentSave, Inventory and Status all derive from it and are null while it
        /// is.
        /// </summary>
        PlayerInfo _playerInfo;
        GameCamera2d _camera;
        /// <summary>
        /// Seconds left before a camera override ends on its own. Tick counts it down only while it
        /// is above 0, so an override sent with a duration of 0 lasts until a CameraRestore message
        /// or fly mode ends it.
        /// </summary>
        private float _cameraRestrictTimer;
        /// <summary>
        /// True while a CameraOverride message has handed the camera to another target. SetCamera
        /// leaves the camera target alone while this is set.
        /// </summary>
        private bool _cameraRestricted;
        protected MainHUD _hud;
        /// <summary>
        /// Focus the action indicator was last updated for. Tick compares it with _activationFocus
        /// to show or hide the prompt only when the focus changes.
        /// </summary>
        protected IPlayerActivationTarget _hudActivationFocus;
        /// <summary>
        /// Focus chosen during the current frame; Tick copies it to the HUD focus and then sets it
        /// back to null, so it must be set again every frame to stay.
        /// </summary>
        protected IPlayerActivationTarget _activationFocus;
        protected AttackStates _attackState;
        protected bool _justFinishedAttack;
        protected bool _attackPushedBackOnWall;
        protected bool _isInQuicksand;
        protected float _quicksandDepth;
        protected bool _isOnSlipperySurface;
        protected bool HasBeenHurt { get; set; }
        private bool _isCutsceneActive;
        private string _cutsceneAnimationName = "";
        private bool _cutsceneAnimationLooping;
        private float _cutsceneAnimationLoopDuration;
        protected bool _activatedAfterGameLoad;
        /// <summary>
        /// State to enter once loading finishes. A BossIntroStart message received while still
        /// waiting for the game load stores BossIntro here, and the WaitForGameLoad end step sets
        /// it back to 0.
        /// </summary>
        protected byte _stateAfterLoad;
        /// <summary>
        /// Fractional energy gained or lost by the EnergyModPerSec stat. UpdateSpells applies it
        /// only in whole hit points and keeps the remainder here.
        /// </summary>
        protected float _accumulatedEnergyModPerSec;
        protected bool _fellOutsideScene;
        protected float _shakeTimer;
        /// <summary>
        /// Cooldown before PostTick tries to record a new safe spot. It is set to 0.5 seconds only
        /// after a successful check, so failed checks are retried every PostTick.
        /// </summary>
        private float _detectSafeSpotTimer;

        /// <summary>
        /// Seconds left for the floating "1UP" text; IncreaseLifeCount sets it to 1 and
        /// RenderOverlay uses it to animate the text upward.
        /// </summary>
        private float _healthPickupDisplayTimer;        
        /// <summary>
        /// Reused for every FindFallthruFloor cast; that method sets its start, end, masks and
        /// filters before each cast.
        /// </summary>
        private RayCastInfo _floorRayCast = new RayCastInfo(Vector2.Zero, Vector2.Zero,
                                                         PlayfieldFlag.LayerNone, CollisionFlag.None);

        private FontID _actionIndicatorFontID = new FontID("DataMindStrong");

        /// <summary>
        /// Seconds each buffered action stays available after its button was pressed. Values at or
        /// below 0 mean the action is not buffered; IsActionBackBufferActive consumes an entry by
        /// zeroing it.
        /// </summary>
        protected float[] _actionBackBuffers = new float[(int)ActionBackBuffers.Count];

        protected ActionIndicator _actionIndicator = new ActionIndicator();

        [ParticlePath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Design)]
        [Category("Class"), Description("Path for the particle system project to be played when a weapon hits a wall")]
        public string WeaponWallHitParticlePath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Design)]
        [Category("Sounds"), Description("Jump sound to play")]
        public SoundID JumpSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Design)]
        [Category("Sounds"), Description("Land sound")]
        public SoundID LandSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Design)]
        [Category("Sounds"), Description("")]
        public SoundID DeathOutOfBoundsSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Design)]
        [Category("Sounds"), Description("")]
        public SoundID GrappledStartSound { get; set; } = new SoundID("FoeBirdAttack");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Design)]
        [Category("Sounds"), Description("")]
        public SoundID GrappledMashSound { get; set; } = new SoundID("FistHit");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Design)]
        [Category("Sounds"), Description("")]
        public SoundID GrappledBreakFreeSound { get; set; } = new SoundID("CrumblingWall");

        /// <summary>
        /// When true, the end of the attack animation ends the attack, and ground movement waits
        /// for the attack to finish. When false, UpdateMovement keeps allowing movement during the
        /// attack and Land or OnEnterQuicksand ends it instead. StartAttack sets it to true and
        /// Reset to false.
        /// </summary>
        protected bool _stopAttackOnAnimationDone = true;
        protected bool CanEnterHurtState { get; set; } = true;

        /// <summary>
        /// One entry per PlayerStat, filled in the constructor. The size 9 must match the number of
        /// stats initialised there, or GetStatValue will index a null or missing entry.
        /// </summary>
        protected CharacterStat[] _stats = new CharacterStat[9];

        /// <summary>
        /// Spells currently affecting this player. Removal goes through _removedSpells so a spell
        /// can remove itself while this list is being iterated.
        /// </summary>
        protected List<Spell> _activeSpells = new List<Spell>();
        /// <summary>
        /// Spells queued for removal. Tick, Render and stat lookups skip them, and UpdateSpells
        /// takes them out of _activeSpells after the tick loop.
        /// </summary>
        protected List<Spell> _removedSpells = new List<Spell>();

        protected ParticleFX _weaponWallHitFX = new ParticleFX();

        /// <summary>
        /// Rebuilt every frame: objects call AddActivationTarget during the frame and Tick clears
        /// the list after using it.
        /// </summary>
        protected List<IPlayerActivationTarget> _activationTargets = new List<IPlayerActivationTarget>();

        /// <summary>
        /// Objects currently slowing this player. Duplicates are ignored, and IsMovementHindered
        /// stays true while the list is not empty.
        /// </summary>
        protected List<GameObject2d> _entitiesHinderingMovement = new List<GameObject2d>();

        protected Vector3 _shakeOffset = Vector3.Zero;

        /// <summary>
        /// True only during the tick in which Land ran; Tick sets it back to false at its start.
        /// </summary>
        protected bool _justLanded;
        public bool JustLanded { get { return _justLanded;  } }

        public object CollisionMask { get; private set; }

        // Fall through
        protected float _fallthroughTimer;

        /// <summary>
        /// Name of the template under 2d\Actor2d used for recorded playback; Init also creates a
        /// pool of 1 for it.
        /// </summary>
        public virtual string RecordableActorTemplate { get; } = "";

        /// <summary>
        /// Path of the playfield last written by WriteRecorder. The level path is written again
        /// only when the active playfield differs from this.
        /// </summary>
        public string CurrentLevelPath { get; private set; } = "";

        // Death
        protected float _deathFadeOutTimer;

        // Collision attack time.
        public bool HasStartedMeleeAttack { get; protected set; }
        public bool HasStartedJump { get; protected set; }
        public ShieldHeight MeleeAttackHeight { get; protected set; }
        public float? MeleeAttackActiveTime { get; protected set; }

        // Damage
        protected CollisionFlag _attackBoxDefaultType;
        /// <summary>
        /// Collision types used for attack and vulnerability boxes. Reset sets both to None when
        /// GameGoblin has the Ghost key true.
        /// </summary>
        protected CollisionFlag _vulnerabilityBoxDefaultType;

        /// <summary>
        /// Character holding this player. StateGrappled ends the grapple when this object becomes
        /// inactive.
        /// </summary>
        protected Character _grappleSource;
        /// <summary>
        /// Grapple escape counters and timers set by StartGrappledState. The counter climbs on each
        /// new input until it reaches the limit, and damage is dealt every interval until the time
        /// limit runs out.
        /// </summary>
        protected int _grappleMashCounter;
        protected int _grappleMashLimit;
        protected float _grappleDamageInterval;
        protected int _grappleDamagePerHit;
        protected float _grappleDamageTimer;
        protected float _grappleTimeLimit;
        protected float _grappleShakeTimer;

        /// <summary>
        /// Direction input from the previous grapple frame. A stick axis counts as a press only
        /// when it moves off zero, so holding a direction counts once.
        /// </summary>
        protected Vector2 _grapplePreviousControllerDir = Vector2.Zero;
        /// <summary>
        /// Last position where UpdateSafePosition found solid, unobstructed ground under the
        /// player. The Invincible cheat puts the player back here after a pit fall.
        /// </summary>
        protected Vector3 _lastSafePosition = Vector3.Zero;

        /// <summary>
        /// Tile-only downward casts from the left edge, centre and right edge of the collision box;
        /// Init sets them to ignore bodies and to test a start point inside a body.
        /// </summary>
        private RayCastInfo _safeCheckRaycastTilesLeft = new RayCastInfo(Vector2.Zero, Vector2.Zero,
                                                                         PlayfieldFlag.LayerSolidAll,
                                                                         CollisionFlag.Physical);
        private RayCastInfo _safeCheckRaycastTilesCenter = new RayCastInfo(Vector2.Zero, Vector2.Zero,
                                                                           PlayfieldFlag.LayerSolidAll,
                                                                           CollisionFlag.Physical);
        private RayCastInfo _safeCheckRaycastTilesRight = new RayCastInfo(Vector2.Zero, Vector2.Zero,
                                                                          PlayfieldFlag.LayerSolidAll,
                                                                          CollisionFlag.Physical);
        /// <summary>
        /// Body-only casts from the same left and right start points, used to check that no
        /// physical body lies between the player and the ground found by the tile casts.
        /// </summary>
        private RayCastInfo _safeCheckRaycastBodiesLeft = new RayCastInfo(Vector2.Zero, Vector2.Zero,
                                                                          PlayfieldFlag.LayerSolidAll,
                                                                          CollisionFlag.Physical);
        private RayCastInfo _safeCheckRaycastBodiesRight = new RayCastInfo(Vector2.Zero, Vector2.Zero,
                                                                           PlayfieldFlag.LayerSolidAll,
                                                                           CollisionFlag.Physical);
        /// <summary>
        /// Cast against Friendly hit boxes, used to check whether something hittable stands under
        /// the player's safe spot.
        /// </summary>
        private RayCastInfo _safeCheckRaycastEnemies = new RayCastInfo(Vector2.Zero, Vector2.Zero,
                                                                       PlayfieldFlag.LayerNone,
                                                                       CollisionFlag.Friendly);
        /// <summary>
        /// Factor stats start at 1 so they leave values unchanged until a modifier applies; toggle
        /// stats start at 0 (off). Slowdown starts at 1 because Tick multiplies all displacement by
        /// it.
        /// </summary>
        public Player()
        {
            _stats[(int)PlayerStat.AttackDamageFactor] = new CharacterStat(1);
            _stats[(int)PlayerStat.DefenseDamageFactor] = new CharacterStat(1);
            _stats[(int)PlayerStat.DurabilityLossFactor] = new CharacterStat(1);
            _stats[(int)PlayerStat.Beam] = new CharacterStat(0);
            _stats[(int)PlayerStat.DeflectProjectiles] = new CharacterStat(0);
            _stats[(int)PlayerStat.EnergyModPerSec] = new CharacterStat(0);
            _stats[(int)PlayerStat.MindControl] = new CharacterStat(0);
            _stats[(int)PlayerStat.Wings] = new CharacterStat(0);
            _stats[(int)PlayerStat.Slowdown] = new CharacterStat(1);
        }

        /// <summary>
        /// Players span levels without child objects, so an empty sequence is returned.
        /// </summary>
        public virtual IEnumerable<IMultiLevelObject> GetMultiLevelChildren()
        {
            return Enumerable.Empty<IMultiLevelObject>();
        }
        
        /// <summary>
        /// Both hooks drop the collision manager's cached data for this body and object whenever
        /// the player is added to or removed from a level.
        /// </summary>
        public void OnAdded()
        {
            Scene.CollisionManager.InvalidateRigidBody(BodyComponent);
            Scene.CollisionManager.InvalidateGameObject(this);
        }
        public void OnRemoved()
        {
            Scene.CollisionManager.InvalidateRigidBody(BodyComponent);
            Scene.CollisionManager.InvalidateGameObject(this);
        }

        // Container
        public PlayerInfo PlayerInfo { get { return _playerInfo; } }
        /// <summary>
        /// Both properties return null while PlayerInfo is unset, so callers must check for null
        /// until the WaitForGameLoad state has bound a player.
        /// </summary>
        public SaveGame CurrentSave
        {
            get
            {
                if (PlayerInfo == null)
                {
                    return null;
                }

                return (SaveGame)PlayerInfo.Save;
            }
        }
        public Game.Controller.GamePlayerController Controller
        {
            get
            {
                if (PlayerInfo == null)
                {
                    return null;
                }

                return (Game.Controller.GamePlayerController)PlayerInfo.Controller;
            }
        }

        public Engine.Scene.GameCamera2d Camera { get { return _camera; } }

        // Sub-systems
        public PlayerInventory Inventory
        {
            // Null until a save is bound; Hurt checks Inventory for null before reading the spirit
            // burden level.
            get
            {
                if (CurrentSave == null)
                {
                    return null;
                }

                return CurrentSave.Inventory;
            }
        }
        public PlayerStatus Status
        {
            get
            {
                if (CurrentSave == null)
                {
                    return null;
                }

                return CurrentSave.Status;
            }
        }

        /// <summary>
        /// Uses the bound player's ID once PlayerInfo is set, and the base value before that.
        /// </summary>
        public override byte ObjectPlayerID
        {
            get
            {
                return PlayerInfo != null ? PlayerInfo.PlayerID : base.ObjectPlayerID;
            }
        }

        public virtual Vector2 LifeUpFXStartPos { get { return new Vector2(0.0f, -12); } }
        public virtual PlayerType PlayerType { get { return PlayerType.None; } }
        /// <summary>
        /// False when HP is 0 or below, while Inactive, or while still waiting for the game load.
        /// </summary>
        public virtual bool IsActivePlayerObject
        {
            get
            {
                return HP > 0 && !_fsm.IsInState((byte)PlayerStates.Inactive) && !_fsm.IsInState((byte)PlayerStates.WaitForGameLoad);
            }
        }

        /// <summary>
        /// Active and not held by a cutscene or boss intro. Most input checks, pausing, level
        /// switching and energy drain depend on this.
        /// </summary>
        public virtual bool HasControl
        {
            get
            {
                return IsActivePlayerObject && !_fsm.IsInState((byte)PlayerStates.Cutscene) && 
                       !_fsm.IsInState((byte)PlayerStates.BossIntro);
            }
        }
        /// <summary>
        /// Also requires HasKeyFalse for the EnemyDetect key to return false. Lava damage in
        /// UpdateQuicksand is applied only when this is true.
        /// </summary>
        public virtual bool CanBeTargetted
        {
            get
            {
                return HasControl && !GameGoblin.Singleton.HasKeyFalse(GameGoblin.CodeKey.EnemyDetect);
            }
        }

        /// <summary>
        /// False only during the Attack and ThrowAttack phases, so anticipation and idle can be
        /// cancelled by a jump or a turn.
        /// </summary>
        protected virtual bool CanInterruptAttack
        {
            get
            {
                return _attackState != AttackStates.Attack && _attackState != AttackStates.ThrowAttack;
            }
        }

        /// <summary>
        /// The player counts as grounded for 0.05 seconds after leaving the ground. StartJump and
        /// StartFallthrough set the timer to exactly 0.05 so this becomes false at once.
        /// </summary>
        public override bool IsOnGround { get { return _timeOffGround < 0.05f; } }

        protected virtual bool CanActivateTrigger { get { return IsActivePlayerObject; } }
        protected virtual bool CanSwitchLevel { get { return HasControl; } }

        /// <summary>
        /// The player is wading once the liquid surface is more than 6 units above the feet. Wading
        /// cuts the max walk speed and the jump impulse, and removes the pit margin.
        /// </summary>
        protected virtual bool IsWadingInQuicksand
        {
            get
            {
                return _isInQuicksand && _quicksandDepth > 6f;
            }
        }

        /// <summary>
        /// Reads and consumes the buffered jump, so call it once per decision. With MindControl
        /// above 0 the attack buffer is read instead, swapping the two buttons.
        /// </summary>
        protected bool ShouldJump
        {
            get
            {
                if (!HasControl || !CanInterruptAttack)
                {
                    return false;
                }
                if (GetStatValue(PlayerStat.MindControl) > 0)
                {
                    return IsActionBackBufferActive(ActionBackBuffers.Attack);
                }
                return IsActionBackBufferActive(ActionBackBuffers.Jump);
            }
        }

        /// <summary>
        /// Only possible while the attack state is Idle. It consumes the buffered attack, or the
        /// jump buffer under MindControl.
        /// </summary>
        protected bool ShouldAttack
        {
            get
            {
                if (!HasControl || _attackState != AttackStates.Idle)
                {
                    return false;
                }
                if (GetStatValue(PlayerStat.MindControl) > 0)
                {
                    return IsActionBackBufferActive(ActionBackBuffers.Jump);
                }
                return IsActionBackBufferActive(ActionBackBuffers.Attack);
            }
        }

        protected virtual bool IsIdleOverriden { get { return false; } }

        public virtual bool CanBeGivenModifiers { get { return true; } }

        /// <summary>
        /// Pausing is blocked during anticipation phases unless the recorder has authority, and
        /// also when the HUD says it cannot be paused.
        /// </summary>
        protected virtual bool CanPause
        {
            get
            {
                return HasControl && (_attackState == AttackStates.Idle || _attackState == AttackStates.ThrowAttack ||
                        RecorderManager.Singleton.HasAuthority) && (_hud == null || _hud.CanBePaused);
            }
        }

        public virtual Weapon Weapon { get { return null; } }

        /// <summary>
        /// All 0 in the base class, which leaves the player without horizontal acceleration or
        /// speed until a subclass supplies values.
        /// </summary>
        protected virtual float GroundAccelerationX { get { return 0f; } }
        protected virtual float GroundDeclerationX { get { return 0f; } }
        protected virtual float InAirAccelerationX { get { return 0f; } }
        protected virtual float InAirDecelerationX { get { return 0f; } }
        protected virtual float MaxWalkSpeedX { get { return 0f; } }
        protected virtual float HitWallPushback { get { return 0f; } }

        /// <summary>
        /// Example: with PlayerSpeedUp active at value 1.5 the multiplier is 3, so acceleration and
        /// max walk speed triple in UpdateMovement.
        /// </summary>
        protected float SpeedCheatMultiplier
        {
            get {
                if (!CheatManager.Singleton.IsActive((int)GameCheats.PlayerSpeedUp))
                    return 1.0f;
                else
                    return 2f * CheatManager.Singleton.GetValue((int)GameCheats.PlayerSpeedUp);
            }
        }

        public override bool CanDeflectProjectiles { get { return GetStatValue(PlayerStat.DeflectProjectiles) > 0.0f; } }

        public bool HasWings { get { return GetStatValue(PlayerStat.Wings) > 0.0f;  } }

        public bool HasBeam { get { return GetStatValue(PlayerStat.Beam) > 0.0f;  } }

        public override bool DisapearOnDeath { get { return false; } }

        /// <summary>
        /// Uses IsTriggered (held) rather than IsJustTriggered, so StateJump can tell whether the
        /// button is still held and cut the jump short when it is released.
        /// </summary>
        protected virtual bool IsJumpingTriggered
        {
            get
            {
                if (GetStatValue(PlayerStat.MindControl) > 0)
                {
                    return Controller.AttackAction.IsTriggered;
                }
                return Controller.JumpAction.IsTriggered;
            }
        }
        protected override bool AllowRedirectingVerticalPushback { get { return true;  } }
        public bool IsMovementHindered { get; protected set; }
        /// <summary>
        /// The shake offset is reported as the animation offset, so shaking moves only the drawn
        /// sprite and not the body.
        /// </summary>
        public override Vector3 AnimationOffset { get { return _shakeOffset;  } }

        public bool IsGrappled { get { return _fsm.IsInState((byte)PlayerStates.Grappled);  } }

        /// <summary>
        /// Configures the raycasts, effects and object pools; it runs before Reset, which sets the
        /// per-session state.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // The three tile casts look only at tiles and also count a start point that is already
            // inside a solid body.
            _safeCheckRaycastTilesLeft.TestStartContainedByBody = true;
            _safeCheckRaycastTilesLeft.IgnorePlayfieldBodies = true;
            _safeCheckRaycastTilesLeft.IgnorePlayfieldTiles = false;

            _safeCheckRaycastTilesCenter.TestStartContainedByBody = true;
            _safeCheckRaycastTilesCenter.IgnorePlayfieldBodies = true;
            _safeCheckRaycastTilesCenter.IgnorePlayfieldTiles = false;

            _safeCheckRaycastTilesRight.TestStartContainedByBody = true;
            _safeCheckRaycastTilesRight.IgnorePlayfieldBodies = true;
            _safeCheckRaycastTilesRight.IgnorePlayfieldTiles = false;

            // The two body casts look only at physical bodies and do not count a start point
            // inside a body.
            _safeCheckRaycastBodiesLeft.TestStartContainedByBody = false;
            _safeCheckRaycastBodiesLeft.IgnorePlayfieldBodies = false;
            _safeCheckRaycastBodiesLeft.IgnorePlayfieldTiles = true;

            _safeCheckRaycastBodiesRight.TestStartContainedByBody = false;
            _safeCheckRaycastBodiesRight.IgnorePlayfieldBodies = false;
            _safeCheckRaycastBodiesRight.IgnorePlayfieldTiles = true;

            // The enemy cast looks at bodies and hit boxes but ignores tiles.
            _safeCheckRaycastEnemies.TestStartContainedByBody = true;
            _safeCheckRaycastEnemies.IgnorePlayfieldBodies = false;
            _safeCheckRaycastEnemies.IgnorePlayfieldTiles = true;

            _actionIndicator.Init();

            // The project path must be assigned before Init. The emitters are stopped right away
            // so the wall-hit effect does not play until something starts it.
            _weaponWallHitFX.ParticleSystemProjectPath = WeaponWallHitParticlePath;
            _weaponWallHitFX.Init();
            _weaponWallHitFX.StopEmitters();

            // Pools up to 10 grapple break effects spawned while mashing out of a grapple, and 1
            // recordable actor built from RecordableActorTemplate.
            GameObjectPoolManager.Singleton.AddPool("FX\\GrappleBreakFX", 10);
            GameObjectPoolManager.Singleton.AddPool(RecordableActorTemplate, 1);

            HasBeenHurt = false;
        }

        /// <summary>
        /// Removes each active spell from the player; the list itself is cleared by Reset.
        /// </summary>
        public override void Uninit()
        {
            base.Uninit();

            _weaponWallHitFX.Uninit();

            _grappleSource = null;

            foreach (Spell spell in _activeSpells)
            {
                spell.Remove();
            }
        }

        /// <summary>
        /// Empty and does not call the base, so losing focus changes nothing for a player.
        /// </summary>
        public override void LoseFocus()
        {
        }

        /// <summary>
        /// The player states are added after the Character states, in the same order as the
        /// PlayerStates values.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(StateWaitForGameLoad);
            _fsm.AddState(StateWalk);
            _fsm.AddState(StateJump);
            _fsm.AddState(StateFall);
            _fsm.AddState(StateInactive);
            _fsm.AddState(StateHurt);
            _fsm.AddState(StateCutscene);
            _fsm.AddState(StateBossIntro);
            _fsm.AddState(StateDeadFromPit);
            _fsm.AddState(StateGameOver);
            _fsm.AddState(StateGrappled);
            _fsm.AddState(StateFlyMode);
        }

        /// <summary>
        /// Subscribes to the message types handled in ProcessMessage; a message type missing from
        /// this list will never reach that switch.
        /// </summary>
        protected override void AddMessageLinks()
        {
            base.AddMessageLinks();
            LinkMessage((int)PGMessageType.Trigger);
            LinkMessage((int)GameMessageType.PlayerHealed);
            LinkMessage((int)GameMessageType.CutsceneStart);
            LinkMessage((int)GameMessageType.CutsceneStop);
            LinkMessage((int)GameMessageType.BossIntroStart);
            LinkMessage((int)GameMessageType.BossIntroEnd);
            LinkMessage((int)GameMessageType.CameraOverride);
            LinkMessage((int)GameMessageType.CameraSetMovementSettings);
            LinkMessage((int)GameMessageType.CameraRestore);
            LinkMessage((int)GameMessageType.CutscenePlayerAnimationRequested);
            LinkMessage((int)GameMessageType.CutscenePlayerSetFlipRequested);
            LinkMessage((int)GameMessageType.CheatChanged);
        }

        /// <summary>
        /// Returns the player to an unbound state. PlayerInfo, camera and level path are cleared,
        /// so outside the editor the player starts again in WaitForGameLoad and binds everything
        /// from scratch.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            _actionIndicator.Reset();

            ClearActionBackBuffers();

            if (BodyComponent != null)
            {
                BodyComponent.Enabled = true;
                BodyComponent.CollisionType = CollisionFlag.Friendly;
                BodyComponent.CollisionMask = CollisionFlag.Physical;
                // Collides with every solid tile layer except the plain LayerSolid bit; gravity
                // acceleration and max speed are restored from PlayerSettings.
                BodyComponent.CollideWithTiles = PlayfieldFlag.LayerSolidAll & ~(PlayfieldFlag.LayerSolid);
                BodyComponent.Displacement.Enabled = true;
                BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                BodyComponent.Displacement.Speed = Vector3.Zero;
                BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
            }
            _attackBoxDefaultType = CollisionFlag.Enemy | CollisionFlag.Special;
            _vulnerabilityBoxDefaultType = CollisionFlag.Friendly;

            // With the Ghost key true, the attack and vulnerability boxes collide with nothing, so
            // the player neither deals nor takes box damage.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.Ghost))
            {
                _attackBoxDefaultType = CollisionFlag.None;
                _vulnerabilityBoxDefaultType = CollisionFlag.None;
            }

            // Removes and drops all spells, including permanent ones applied by SetPlayerInfo,
            // which reapplies them the next time it runs.
            foreach (Spell spell in _activeSpells)
            {
                spell.Remove();
            }
            _activeSpells.Clear();
            _accumulatedEnergyModPerSec = 0.0f;
            
            _activationTargets.Clear();
            _hudActivationFocus = _activationFocus = null;
            _attackState = AttackStates.Idle;
            _justFinishedAttack = false;
            _fallthroughTimer = 0f;
            _justLanded = false;
            _stopAttackOnAnimationDone = false;
            _attackPushedBackOnWall = false;
            _isInQuicksand = false;
            _quicksandDepth = 0f;
            _playerInfo = null;
            _camera = null;
            _cameraRestrictTimer = 0f;
            _cameraRestricted = false;
            _isCutsceneActive = false;
            _cutsceneAnimationName = "";
            _cutsceneAnimationLooping = false;
            _cutsceneAnimationLoopDuration = 0f;
            _fellOutsideScene = false;

            _weaponWallHitFX.Reset();
            _weaponWallHitFX.StopEmitters();

            _healthPickupDisplayTimer = 0f;

            _entitiesHinderingMovement.Clear();
            IsMovementHindered = false;

            _shakeOffset = Vector3.Zero;
            _shakeTimer = 0f;

            // The spawn position counts as safe until UpdateSafePosition finds a better one.
            _lastSafePosition = Position;
            _detectSafeSpotTimer = 0.0f;

            CurrentLevelPath = "";

            // Editor mode starts directly in Idle because no game load will happen to release the
            // WaitForGameLoad state.
            if (ContextManager.Singleton.EditorMode)
            {
                _fsm.SetState((byte)CharacterStates.Idle);
            }
            else
            {
                _fsm.SetState((byte)PlayerStates.WaitForGameLoad);
            }
        }

        /// <summary>
        /// Packet layout: a bool saying whether a level path follows, then the path if so, then the
        /// 2D position, the visibility flag and the animator packet. A reader must read the fields
        /// in this order.
        /// </summary>
        public virtual void WriteRecorder(BinaryWriter writer)
        {
            // Example: the first packet after entering a level writes true and the path; later
            // packets in the same level write only false.
            if (CurrentLevelPath != Scene2d.Active.PlayfieldPath)
            {
                writer.Write(true);
                writer.Write(Scene2d.Active.PlayfieldPath);
                CurrentLevelPath = Scene2d.Active.PlayfieldPath;
            }
            else
            {
                writer.Write(false);
            }

            Helpers.Write(writer, Position2D);
            writer.Write(MasterVisibility);
            Animator.WritePacket(writer);
        }

        /// <summary>
        /// Clears frame-to-frame interaction state so no prompt or fall-through carries over while
        /// the scene is suspended.
        /// </summary>
        public override void OnSuspendScene()
        {
            base.OnSuspendScene();
            _fallthroughTimer = 0f;
            _actionIndicator.Reset();
            _activationTargets.Clear();
            _hudActivationFocus = _activationFocus = null;
        }

        /// <summary>
        /// Runs only when the player was activated by the load state and a scene is active. The
        /// body was disabled while loading, so it is re-enabled here once the loaded position is
        /// final, and cached collision data is refreshed.
        /// </summary>
        protected virtual void GameLoaded()
        {
            if (_activatedAfterGameLoad && Scene2d.Active != null)
            {
                // reenable the body, this time we are for sure to be separated from anything during load
                BodyComponent.Enabled = true;
                if (Camera != null)
                {
                    Camera.Fader.StopFade(0.5f, Color.Transparent);
                }
                
                // restore full health on first game load.. 
                Status.RestoreFullHealth();

                Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
                Scene2d.Active.CollisionManager.InvalidateGameObject(this);
            }
        }

        /// <summary>
        /// Does nothing before a save is bound. Otherwise it shows the "1UP" text for one second.
        /// </summary>
        public void IncreaseLifeCount(int amount)
        {
            if (Status != null)
            {
                Status.IncreaseLifeCount(amount);
                _healthPickupDisplayTimer = 1.0f;
            }
        }

        /// <summary>
        /// Binds the player slot, gets or creates its save, sets rumble, and applies keyed
        /// permanent modifiers. WaitForGameLoad calls it once when PlayerInfo is null and the
        /// player manager has synched.
        /// </summary>
        void SetPlayerInfo(PlayerInfo playerInfo)
        {
            _playerInfo = playerInfo;

            Controller.Reset();

            // Create a save 
            if (playerInfo.Save == null)
            {
                // A new save is marked for loading; WaitForGameLoad keeps waiting while
                // RequestLoad is still set.
                playerInfo.Save = SaveSystemBase.Singleton.GetSaveOfType<PlayerSave>((int)playerInfo.PlayerID);
                playerInfo.Save.RequestLoad = true;
                playerInfo.Save.SaveDisabled = false;
                playerInfo.Save.Used = true;
            }

            // Rumble is set only for controller types 0 to 3, the range used to index AllowRumble.
            // It is switched off while replaying a ghost.
            if ((int)Controller.GetControllerType() >= 0 && (int)Controller.GetControllerType() <= 3)
            {
                InputManager.Singleton.AllowRumble[(int)Controller.GetControllerType()] =
                    SettingsSaveGame.StaticVibration && (RecorderManager.Singleton.GhostType != RecorderManager.GhostInteractionType.ReplayGhost);
            }

            // Each key below loads a spell config and applies it with Duration 0 and IsPermanent
            // true. For keys with two outcomes, the bool filled by HasKey picks the up or down
            // config.
            if (CanBeGivenModifiers)
            {
                bool isCurse = false;

                //Gamegoblin stuff for testing spells
                if (GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.CursedBlessed, ref isCurse))
                {
                    string configPath;

                    if (isCurse)
                    {
                        configPath = "2d\\Actor2d\\Spells\\Curse";
                    }
                    else
                    {
                        configPath = "2d\\Actor2d\\Spells\\Blessing";
                    }

                    PlayerMod spell = (PlayerMod)ContextManager.Singleton.LoadContent<PlayerMod>(configPath).Clone();
                    spell.Init();
                    spell.Duration = 0;
                    spell.IsPermanent = true;
                    spell.Apply(this);
                }

                bool attackIsUp = false;
                if (GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.AttackUpDown, ref attackIsUp))
                {
                    string configPath;

                    if (attackIsUp)
                    {
                        configPath = "2d\\Actor2d\\Spells\\AttackUp";
                    }
                    else
                    {
                        configPath = "2d\\Actor2d\\Spells\\AttackDown";
                    }

                    AttackMod spell = (AttackMod)ContextManager.Singleton.LoadContent<AttackMod>(configPath).Clone();
                    spell.Init();
                    spell.Duration = 0;
                    spell.IsPermanent = true;
                    spell.Apply(this);
                }

                bool defIsUp = false;
                if (GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.DefUpDown, ref defIsUp))
                {
                    string configPath;

                    if (defIsUp)
                    {
                        configPath = "2d\\Actor2d\\Spells\\DefenseUp";
                    }
                    else
                    {
                        configPath = "2d\\Actor2d\\Spells\\DefenseDown";
                    }

                    DefenseMod spell = (DefenseMod)ContextManager.Singleton.LoadContent<DefenseMod>(configPath).Clone();
                    spell.Init();
                    spell.Duration = 0;
                    spell.IsPermanent = true;
                    spell.Apply(this);
                }

                bool durabilityIsUp = false;
                if (GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.DurabilityUpDown, ref durabilityIsUp))
                {
                    string configPath;

                    if (durabilityIsUp)
                    {
                        configPath = "2d\\Actor2d\\Spells\\DurabilityUp";
                    }
                    else
                    {
                        configPath = "2d\\Actor2d\\Spells\\DurabilityDown";
                    }

                    DurabilityMod spell = (DurabilityMod)ContextManager.Singleton.LoadContent<DurabilityMod>(configPath).Clone();
                    spell.Init();
                    spell.Duration = 0;
                    spell.IsPermanent = true;
                    spell.Apply(this);
                }
                if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.Beam))
                {
                    Beam spell = (Beam)ContextManager.Singleton.LoadContent<Beam>("2d\\Actor2d\\Spells\\Beam").Clone();
                    spell.Init();
                    spell.Duration = 0;
                    spell.IsPermanent = true;
                    spell.Apply(this);
                }
                if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.Reflect))
                {
                    Deflect spell = (Deflect)ContextManager.Singleton.LoadContent<Deflect>("2d\\Actor2d\\Spells\\Deflect").Clone();
                    spell.Init();
                    spell.Duration = 0;
                    spell.IsPermanent = true;
                    spell.Apply(this);
                }
                if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.Wings))
                {
                    Wings spell = (Wings)ContextManager.Singleton.LoadContent<Wings>("2d\\Actor2d\\Spells\\Wings").Clone();
                    spell.Init();
                    spell.Duration = 0;
                    spell.IsPermanent = true;
                    spell.Apply(this);
                }
            }

            // The weapons message is queued rather than handled at once, and the flag is cleared
            // so it is sent only once.
            if (GameGoblin.Singleton.ShouldGiveAllWeapons)
            {
                // Delivered in the next message step, once every player (the Paladin with his save) is set up.
                MessageSystem.Singleton.SendMessage(null, (int)GameMessageType.CheatChanged, new CheatMessageExtraInfo((int)GameCheats.GiveAllWeapons, 0), true, false);
                GameGoblin.Singleton.ShouldGiveAllWeapons = false;
            }
        }

        /// <summary>
        /// Attaches the player to a camera. It also hides tile layers when GameGoblin has the
        /// HideLayers key true.
        /// </summary>
        public void SetCamera(GameCamera2d newCamera, GameCamera2d prevCamera = null, bool isStageTransition = false)
        {
            _camera = newCamera;

            // While a camera override is active, the new camera keeps its current target;
            // CameraRestore switches it back later.
            if (!_cameraRestricted)
            { 
                newCamera.SwitchTarget(this);
                newCamera.FollowOffset = Vector2.Zero;
                newCamera.ForceReset = true;
            }

            newCamera.MustFrameActor = this; // Never change this since this is the main player that needs controlling

            // On a stage transition the new camera continues the previous camera's vertical delta
            // so framing does not jump.
            if (isStageTransition && prevCamera != null)
            {
                newCamera.UseLastVerticalDelta = true;
                newCamera.LastVerticalDelta = prevCamera.LastVerticalDelta;
            }

            // If cheat for layer hide activated, and there are tile layers in the context, hide upper layers until hitting a tile layer with collisions
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.HideLayers) && Scene != null && Scene.Playfield != null)
            {
                // The size of the first tile layer that generates collisions is used as the
                // reference. It stays zero when no such layer exists.
                Vector2 mainLayerSize = Vector2.Zero;

                // Find size per the layers with collisions
                foreach (Layer layer in Scene.Playfield.LayerList)
                {
                    if (layer is TileLayer && (layer as TileLayer).AutoGenerateCollisions)
                    {
                        mainLayerSize = (layer as TileLayer).Size;
                        break;
                    }
                }

                // Check to see if any other layers have a different size
                bool foundFrontLayersOfDifferentSize = false;
                // Looks for any tile layer whose size differs from that reference layer.
                foreach (Layer layer in Scene.Playfield.LayerList)
                {
                    if (layer is TileLayer && (layer as TileLayer).Size != mainLayerSize)
                    {
                        foundFrontLayersOfDifferentSize = true;
                        break;
                    }
                }

                // When sizes differ, only layers with the reference size are hidden, which
                // includes the collision layer itself.
                if (foundFrontLayersOfDifferentSize) // Front Layers are a different size than the collision layer, ONLY hide layers with the same size as their layer size
                {
                    foreach (Layer layer in Scene.Playfield.LayerList)
                    {
                        if (layer is TileLayer && (layer as TileLayer).Size == mainLayerSize)
                        {
                            layer.Hidden = true;
                        }
                    }
                }
                else
                {
                    // Reverse layer order so we can start hiding front layers
                    List<Layer> layerList = new List<Layer>(Scene.Playfield.LayerList);
                    // Otherwise layers are walked from front to back, hiding each tile layer up to
                    // and including the first collision layer, which leaves the layers behind it
                    // visible.
                    layerList.Reverse();

                    foreach (Layer layer in layerList)
                    {
                        if (layer is TileLayer)
                        {
                            layer.Hidden = true;

                            if ((layer as TileLayer).AutoGenerateCollisions)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless an override is active. Otherwise it returns the camera to the player
        /// and drops the custom dead zone and movement settings set by the override messages.
        /// </summary>
        void CameraRestore()
        {
            if (_cameraRestricted)
            {
                _cameraRestrictTimer = 0f;
                _cameraRestricted = false;

                if (Camera != null)
                {
                    Camera.SwitchTarget(this);
                    Camera.RestoreMovementSettings();
                    Camera.CustomDeadZone = null;
                }
            }
        }

        /// <summary>
        /// Order matters here: per-frame flags are cleared and input windows refreshed before
        /// base.Tick, and the activation focus is read after it and then cleared for the next
        /// frame.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            _actionIndicator.Tick(deltaTime);
            
            // These flags describe events of a single tick, so they are cleared before anything
            // this tick can set them again.
            _justLanded = false;
            _justFinishedAttack = false;
            HasStartedMeleeAttack = false;
            HasStartedJump = false;

            if (_healthPickupDisplayTimer > 0)
            {
                _healthPickupDisplayTimer -= deltaTime;
            }

            // The save ticks with the player, so save timers stop whenever the player is not
            // ticked.
            if (CurrentSave != null)
            {
                CurrentSave.Tick(deltaTime);
            }
            UpdateActionBackBuffers(deltaTime);

            // Camera
            if (Camera != null && _cameraRestricted && _cameraRestrictTimer > 0f)
            {
                _cameraRestrictTimer -= deltaTime;
                if (_cameraRestrictTimer < 0f)
                {
                    CameraRestore();
                }
            }

            // Screenshake
            if (_shakeTimer > 0f)
            {
                // When the timer runs out the offset returns to zero; ApplyShakeOffset sets both
                // values again each time.
                _shakeTimer -= deltaTime;
                if (_shakeTimer <= 0f)
                {
                    _shakeOffset = Vector3.Zero;
                }
            }
            base.Tick(deltaTime);

            // Turning on the fly cheat moves any active player into FlyMode; leaving it is handled
            // inside StateFlyMode.
            if (CheatManager.Singleton.IsActive((int)GameCheats.FlyMode) && IsActivePlayerObject && !_fsm.IsInState((byte)PlayerStates.FlyMode))
            {
                _fsm.ChangeState((byte)PlayerStates.FlyMode);
            }

            // The Slowdown stat (the speed factor) scales all displacement. It defaults to 1.
            BodyComponent.Displacement.Factor = _stats[(int)PlayerStat.Slowdown].Current;

            // Liquid state is recomputed every tick from the collision layer, so entering and
            // leaving quicksand or lava is detected here.
            UpdateQuicksand();

            //Start pause menu if enabled. ContextManager.PauseCurrentContext() automatically checks that the context we are currently in is pausable
            if (Controller != null && Controller.PressedPause() && CanPause)
            {
                // The pause request is made only when CanPause allows it.
                ContextManager.PauseCurrentContext();
            }

            UpdateSpells(deltaTime);

            _weaponWallHitFX.Tick(deltaTime);

            // Targets are cleared after use; objects must add themselves again during the next
            // frame.
            _activationTargets.Clear();

            // The prompt is shown or hidden only when the focus changes. A focus that stays the
            // same but stops being activatable keeps its current prompt state until the check
            // below.
            if (_hudActivationFocus != _activationFocus)
            {
                _hudActivationFocus = _activationFocus;
                if (_hudActivationFocus != null && _hudActivationFocus.CanActivate(this))
                {
                    _actionIndicator.Show();
                    
                }
                else
                {
                    _actionIndicator.Hide();
                }

            }

            // Fills the prompt text and position from the focus, then flips it if the text would
            // run past the camera view.
            if (_hudActivationFocus != null && _hudActivationFocus.CanActivate(this))
            {
                _actionIndicator.ActionText = _hudActivationFocus.GetActionText(this);
                _actionIndicator.HorizontalFlipped = _hudActivationFocus.IsActionIndicatorFlippedToLeft(this);
                _actionIndicator.Position = _hudActivationFocus.GetActionPosition(this, _actionIndicator.HorizontalFlipped);

                // Margin, in world units, kept between the prompt text and the screen edge.
                int horzcheck = 16;
                // The width of the upper-case text is what gets compared against the view edges.
                Vector2 fontMeasurement = Renderer.Singleton.MeasureString(0, _actionIndicator.ActionText.GetString().ToUpper());

                if (Camera != null)
                {
                    // Example: a left-flipped prompt at X 110 with text 100 wide, and the camera
                    // at X 0, gives 10 < 16, so it flips to the right.
                    if (_actionIndicator.HorizontalFlipped)
                    {
                        if (_actionIndicator.Position.X - fontMeasurement.X < (Camera.Position.X + horzcheck))
                        {
                            _actionIndicator.HorizontalFlipped = !_actionIndicator.HorizontalFlipped;
                        }
                    }
                    else
                    {
                        if (_actionIndicator.Position.X + fontMeasurement.X > Camera.Position.X + EngineSettings.Singleton.GameResolution.X - horzcheck)
                        {
                            _actionIndicator.HorizontalFlipped = !_actionIndicator.HorizontalFlipped;
                        }
                    }
                }

                // The position is fetched again because it depends on the flip direction that may
                // have just changed.
                _actionIndicator.Position = _hudActivationFocus.GetActionPosition(this, _actionIndicator.HorizontalFlipped);
            }

            // Cleared so the focus must be chosen again next frame.
            _activationFocus = null;
        }

        /// <summary>
        /// Looks for a safe spot only while the player has control. After a success it waits half a
        /// second before checking again.
        /// </summary>
        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);

            if (HasControl)
            {
                _detectSafeSpotTimer -= deltaTime;
                if (_detectSafeSpotTimer <= 0.0f && UpdateSafePosition())
                {
                    _detectSafeSpotTimer = 0.5f;
                }
            }
        }

        /// <summary>
        /// Spells queued for removal this frame are not drawn.
        /// </summary>
        public override void Render()
        {
            base.Render();

            foreach (Spell spell in _activeSpells)
            {
                if (!_removedSpells.Contains(spell))
                { 
                    spell.Render();
                }
            }

            _weaponWallHitFX.Render();
        }
        public override void RenderOverlay()
        {
            base.RenderOverlay();

            Renderer renderer = Renderer.Singleton;

            _actionIndicator.Render(_actionIndicatorFontID.GetFontIndex());

            if (_healthPickupDisplayTimer > 0)
            {
                // t runs from 0 to 1 over the one-second timer. Example: 0.25 seconds left gives t
                // 0.75, so the text is drawn 9 units above its start position.
                float t = 1.0f - _healthPickupDisplayTimer / 1.0f;

                Vector2 pos = Position2D + LifeUpFXStartPos + new Vector2(0.0f, -t * 12f);

                renderer.DrawTextAligned(
                        0,
                        pos,
                        "1UP",
                        Color.White,
                        Color.Black,
                        Renderer.Alignment.BottomCenter
                );
            }
        }
        /// <summary>
        /// Runs the base handling first, then the player-specific reactions. Only message types
        /// linked in AddMessageLinks arrive here.
        /// </summary>
        public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
        {
            base.ProcessMessage(sender, messageType, param);

            switch (messageType)
            {
                // Trigger messages are ignored while the player cannot activate triggers.
                // Otherwise camera and level-switch triggers get extra handling here, and every
                // trigger is then activated by this player.
                case ((int)PGMessageType.Trigger):
                    {
                        if (!CanActivateTrigger)
                        {
                            break;
                        }

                        if (sender is Trigger)
                        {
                            Trigger trigger = (Trigger)sender;

                            // The camera's locked zone is reassigned only when it differs from the
                            // trigger's zone.
                            if (trigger is CameraZoneTrigger)
                            {
                                Rectangle zone = ((CameraZoneTrigger)trigger).CameraZoneAtWorldPos;
                                if (Camera != null && Camera.LockedZone != zone)
                                {
                                    Camera.LockedZone = zone;
                                }
                            }
                            else if (trigger is CameraOffsetTrigger)
                            {
                                Vector2 offset = ((CameraOffsetTrigger)trigger).GetCameraOffset();

                                // Offset triggers apply only before the scene has started, setting
                                // the first camera framing with a forced reset.
                                if (!Scene2d.Active.Started && Camera != null)
                                {
                                    Camera.FollowOffset = offset;
                                    Camera.ForceReset = true;
                                }
                            }
                            else if (trigger is LevelSwitchTrigger)
                            {
                                // Level switching requires HasControl, so a cutscene or boss intro
                                // cannot send the player through an exit.
                                if (CanSwitchLevel)
                                {
                                    LevelSwitchTrigger levelSwitchTrigger = (LevelSwitchTrigger)trigger;

                                    // try change stage
                                    Vector2 target = levelSwitchTrigger.GetExitDirectionVector();
                                
                                    // The switch happens only when the player is moving in the
                                    // exit direction on an axis the exit uses. Example: an exit
                                    // vector (1, 0) needs positive X speed, so backing into a
                                    // right-hand exit while moving left does nothing.
                                    if ((target.X != 0.0f && Math.Sign(BodyComponent.Displacement.Speed.X) == Math.Sign(target.X)) ||
                                        (target.Y != 0.0f && Math.Sign(BodyComponent.Displacement.Speed.Y) == Math.Sign(target.Y)))
                                    {
                                        // Any boss object that is active and not finished dying
                                        // blocks the exit.
                                        bool bossIsPresentAndAlive = false;
                                        IEnumerable<IBoss> bosses = 
                                            Scene2d.Active.GetGameObjectsOfType<IBoss>();
                                        foreach (IBoss boss in bosses)
                                        {
                                            if (boss.GameObject.Active && !boss.IsDeathComplete)
                                            {
                                                bossIsPresentAndAlive = true;
                                            }
                                        }

                                        if (!bossIsPresentAndAlive && ContextManager.Singleton.CurrentContext is Stage)
                                        {
                                            Stage currentStage = (Stage)ContextManager.Singleton.CurrentContext;

                                            //Calculate the player transition. We want to clamp within the level bounds so the elevator knows where the player will spawn.
                                            Vector3 transitionPosition = Position.Clamp(Scene2d.Active.Playfield.CollisionLayer.GetLayerRect());

                                            // The spawn offset is the clamped player position
                                            // minus the trigger position, so the next level can
                                            // place the player at the same spot relative to its
                                            // entrance.
                                            currentStage.RequestLevelSwitch(
                                                levelSwitchTrigger.TargetScenePath,
                                                levelSwitchTrigger.TargetEntrance,
                                                transitionPosition - levelSwitchTrigger.Position,
                                                target.ToVector3());

                                            // Reaching the stage's last level without the recorder
                                            // having authority unlocks the achievement, but only
                                            // if both Paladin and Squire exist and neither has
                                            // HasBeenHurt set.
                                            if (!RecorderManager.Singleton.HasAuthority &&
                                                IsActivePlayerObject &&
                                                levelSwitchTrigger.TargetScenePath == currentStage.Info.LevelsToLoad.Last().Path)
                                            {
                                                if (currentStage.Paladin != null && currentStage.Squire != null &&
                                                    !currentStage.Paladin.HasBeenHurt &&
                                                    !currentStage.Squire.HasBeenHurt)
                                                {
                                                    AchievementData.Unlock(AchievementID.InTheZone);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            trigger.Activate(this);
                        }
                    }
                    break;
                // Only living, non-inactive players enter the cutscene state; CutsceneStop just
                // clears the flag and StateCutscene leaves on its next update.
                case ((int)GameMessageType.CutsceneStart):
                    if (HP > 0 && !_fsm.IsInState((byte)PlayerStates.Inactive))
                    {
                        _fsm.ChangeState((byte)PlayerStates.Cutscene);
                        _isCutsceneActive = true;
                    }
                    break;
                case ((int)GameMessageType.CutsceneStop):
                    _isCutsceneActive = false;
                    break;
                // Ignored for dead, inactive or already introduced players. A player still loading
                // stores the request so WaitForGameLoad enters BossIntro when loading ends.
                case ((int)GameMessageType.BossIntroStart):
                    if (HP > 0 && 
                        !_fsm.IsInState((byte)PlayerStates.Inactive) && !_fsm.IsInState((byte)PlayerStates.BossIntro))
                    {
                        if (_fsm.IsInState((byte)PlayerStates.WaitForGameLoad))
                        {
                            _stateAfterLoad = (int)PlayerStates.BossIntro;
                        }
                        else
                        {

                            _fsm.ChangeState((byte)PlayerStates.BossIntro);
                        }
                    }
                    break;
                case ((int)GameMessageType.BossIntroEnd):
                    if (_fsm.IsInState((byte)PlayerStates.BossIntro))
                    {
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                    }
                    break;
                // The camera follows the override target with the given dead zone and offset. The
                // duration becomes the auto-restore timer, and a duration of 0 holds the override
                // until a CameraRestore.
                case ((int)GameMessageType.CameraOverride):
                    CameraOverrideMessageInfo camoverinfo = (CameraOverrideMessageInfo)param;
                    if (Camera != null)
                    {
                        Camera.SwitchTarget(camoverinfo.Target);
                        Camera.CustomDeadZone = camoverinfo.DeadZone;
                        Camera.FollowOffset = camoverinfo.CameraOffset;
                    }
                    // These are set even when no camera is bound yet, so SetCamera will not take
                    // the camera back while the override is active.
                    _cameraRestrictTimer = camoverinfo.OverrideDuration;
                    _cameraRestricted = true;
                    break;

                case ((int)GameMessageType.CameraSetMovementSettings):
                    if (Camera != null)
                    {
                        CameraSetMovementSettingsMessageInfo camsetvalinfo = (CameraSetMovementSettingsMessageInfo)param;
                        Camera.MinSpeed = camsetvalinfo.MinSpeed;
                        Camera.MaxSpeed = camsetvalinfo.MaxSpeed;
                        Camera.Accel = camsetvalinfo.Accel;
                    }
                    break;

                case ((int)GameMessageType.CameraRestore):
                    CameraRestore();
                    break;

                // Only the player whose PlayerType matches reacts, and with OnlyIfActive an
                // inactive player also ignores it. StateCutscene and StateBossIntro fall back to
                // Idle or Jumpdown once the requested animation is done.
                case ((int)GameMessageType.CutscenePlayerAnimationRequested):
                    {
                        CutscenePlayerAnimationRequestedMessageInfo animInfo = (CutscenePlayerAnimationRequestedMessageInfo)param;
                        if (animInfo.PlayerType != PlayerType)
                        {
                            break;
                        }

                        if (animInfo.OnlyIfActive && !IsActivePlayerObject)
                        {
                            break;
                        }
                        
                        _cutsceneAnimationName = animInfo.AnimationName;
                        _cutsceneAnimationLooping = animInfo.ShouldLoop;
                        _cutsceneAnimationLoopDuration = animInfo.LoopDuration;
                        PlayAnimation(_cutsceneAnimationName, false, 1f);

                        // The flip is changed only when the message carries a value; otherwise the
                        // current facing is kept.
                        if (animInfo.HorizontalFlipped.HasValue)
                        {
                            HorizontalFlipped = animInfo.HorizontalFlipped.Value;
                        }
                    }
                    break;

                case ((int)GameMessageType.CutscenePlayerSetFlipRequested):
                    {
                        CutscenePlayerSetFlipRequestedMessageInfo flipInfo = (CutscenePlayerSetFlipRequestedMessageInfo)param;
                        if (flipInfo.PlayerType != PlayerType)
                        { 
                            break;
                        }

                        if (flipInfo.OnlyIfActive && !IsActivePlayerObject)
                        {
                            break;
                        }
                        
                        if (flipInfo.HorizontalFlipped.HasValue)
                        {
                            HorizontalFlipped = flipInfo.HorizontalFlipped.Value;
                        }
                        // A target is applied after the explicit flag and overrides it, turning
                        // the player to face left when the target is to the left.
                        if (flipInfo.Target != null)
                        {
                            HorizontalFlipped = flipInfo.Target.Position.X < Position.X;
                        }
                    }
                    break;

                // Only the healed player type flashes, with a palette animation chosen by heal
                // type; other heal types show nothing.
                case ((int)GameMessageType.PlayerHealed):
                    {
                        PlayerHealedMessageInfo healInfo = (PlayerHealedMessageInfo)param;
                        if (healInfo.PlayerType != PlayerType)
                        {
                            break;
                        }

                        switch (healInfo.HealType)
                        {
                            case HealType.ChargingStation: PaletteFlashEffect.Start(PaletteFlashAnimation.HEAL_CHARGING_STATION); break; 
                            case HealType.Absorb: PaletteFlashEffect.Start(PaletteFlashAnimation.HEAL_ABSORB); break;
                        }
                    }
                    break;

                case (int)GameMessageType.CheatChanged:
                    CheatMessageExtraInfo cheatparam = param as CheatMessageExtraInfo;
                    // Cheat messages are handled only by players in the active scene, so suspended
                    // scenes ignore them.
                    if (Scene != Scene2d.Active)
                    {
                        break;
                    }
                    if (cheatparam != null)
                    {
                        switch (cheatparam.ID)
                        {
                            // Kills the player only when it has control and is not already dead.
                            case ((int)GameCheats.PlayerKill):
                            {
                                if (HasControl && !IsDead)
                                {
                                    HP = 0;
                                    Kill();
                                }
                                break;
                            }
                            case ((int)GameCheats.EnemyKillAll):
                            {
                                // Defeat ALL enemies
                                IEnumerable<Enemy> enemies = Scene2d.Active.GetGameObjectsOfType<Enemy>();
                                // Enemies with a MinHP above 0 are not killed but set to that
                                // minimum, since their HP cannot go lower.
                                foreach (Enemy enemy in enemies)
                                {
                                    if (enemy.Active && !enemy.IsDead && enemy.HP > 0)
                                    {
                                        if (enemy.MinHP == 0)
                                        {
                                            enemy.Kill();
                                        }
                                        else
                                        {
                                            enemy.HP = enemy.MinHP;
                                        }
                                    }
                                }
                                break;
                            }

                            case ((int)GameCheats.EnemyParryAll):
                            {
                                // One shared parry info with AttackID int.MinValue is sent to
                                // every living active enemy.
                                DamageInfo damageInfo =
                                    new DamageInfo(this, 0.0f, DamageFlag.Parried) { AttackID = int.MinValue };

                                IEnumerable<Enemy> enemies = Scene2d.Active.GetGameObjectsOfType<Enemy>();
                                foreach (Enemy enemy in enemies)
                                {
                                    if (enemy.Active && !enemy.IsDead)
                                    {
                                        enemy.OnParried(damageInfo);
                                    }
                                 }
                            }

                            break;
                        }
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Both return the defaults chosen in Reset, which the Ghost key sets to None.
        /// </summary>
        public override CollisionFlag GetAttackBoxDefaultType()
        {
            return _attackBoxDefaultType;
        }
        public override CollisionFlag GetVulnerabilityBoxDefaultType()
        {
            return _vulnerabilityBoxDefaultType;
        }

        /// <summary>
        /// Spawns a pooled puff effect at the player's position. When the player stands on a moving
        /// parent, or is pushed against a body, the puff is linked to that object so it moves with
        /// it.
        /// </summary>
        protected void SpawnPuff(string anim, bool affectFlip)
        {
            FX puff = (FX)GameObjectPoolManager.Singleton.SpawnObject("FX\\PuffVFX", Position, true, true);
            puff.PlayAnimation(anim);
            if (affectFlip)
            {
                puff.HorizontalFlipped = HorizontalFlipped;
            }
            if (BodyComponent.LinkParent != null)
            {
                puff.Link = BodyComponent.LinkParent.Owner;
            }
            else if (BodyComponent.PushedAgainst != null)
            {
                puff.Link = BodyComponent.PushedAgainst.Owner;
            }
        }

        /// <summary>
        /// The "EndAttack" animation message advances an anticipation phase to its active phase; in
        /// any other attack state it changes nothing.
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if (messageName == "EndAttack")
            {
                if (_attackState == AttackStates.Anticipation)
                {
                    _attackState = AttackStates.Attack;
                }
                else if (_attackState == AttackStates.ThrowAnticipation)
                {
                    _attackState = AttackStates.ThrowAttack;
                }
            }
        }
        /// <summary>
        /// A finished "Jumppeak" always continues into "Jumpdown". Any other finished animation
        /// ends a running attack when _stopAttackOnAnimationDone is set.
        /// </summary>
        public override void AnimationFinished()
        {
            base.AnimationFinished();

            if (Animator.CurrentAnimationName == "Jumppeak")
            {
                PlayAnimation("Jumpdown");
            }
            else
            {
                if (_attackState != AttackStates.Idle && _stopAttackOnAnimationDone)
                {
                    DoneAttack(false);
                }
            }
        }

        /// <summary>
        /// Scans the collision tile rows from the player's feet upward over the columns the body
        /// covers. It sets the liquid depth, detects entering and leaving quicksand, and applies
        /// lava damage.
        /// </summary>
        void UpdateQuicksand()
        {
            if (Scene2d.Active != null && Scene2d.Active.Playfield != null)
            {
                // Depth is rebuilt from zero every tick, so it drops at once when the player
                // leaves the liquid.
                _quicksandDepth = 0f;

                bool isInQuicksand = false;
                bool isInLava = false;

                TileLayer layer = Scene2d.Active.Playfield.CollisionLayer;

                Rectangle bounds = BodyComponent.GetCollisionAtWorldPos();

                // The bottom-left tile of the collision box is the start of the scan; diff between
                // it and the top-right tile gives the column span.
                Vector2 collTileXZero = layer.ConvertCoordToTile(new Vector2(bounds.Left, bounds.Bottom));
                Vector2 diff = collTileXZero - layer.ConvertCoordToTile(new Vector2(bounds.Right, bounds.Top));
                // Example: a box whose left and right edges fall in tile columns 4 and 6 gives a
                // diff of -2 and scans 3 columns.
                int lenghth = (int)(1 + Math.Abs(diff.X));
                // Number of tile rows the body covers. Example: a height of 20 with TileScale 16
                // rounds up to 2 rows.
                int heightRange = (int)Math.Ceiling((float)bounds.Height / layer.TileScale);

                // y decreases, so the scan moves upward row by row. Columns and rows outside the
                // layer end the loops instead of being read.
                for (int y = (int)collTileXZero.Y; y >= 0 && y < layer.Height; y--)
                {
                    bool hitLiquid = false;

                    for (int x = (int)collTileXZero.X; x < collTileXZero.X + lenghth && x >= 0 && x < layer.Width; x++)
                    {
                        PlayfieldFlag tile = layer.TileMap[y][x].Mask;

                        if ((tile & PlayfieldFlag.Quicksand) == PlayfieldFlag.Quicksand)
                        {
                            isInQuicksand = true;
                            // Depth is the distance from the top of liquid row y to the feet, kept
                            // as the maximum. Example: TileScale 16, liquid top row 5 and feet at
                            // 100 gives 100 - 80 = 20, which is above the wading threshold of 6.
                            _quicksandDepth = Math.Max(_quicksandDepth, bounds.Bottom - (y * layer.TileScale));
                            hitLiquid = true;
                        }

                        // Lava counts as quicksand for movement as well as marking lava.
                        if ((tile & PlayfieldFlag.Lava) == PlayfieldFlag.Lava)
                        {
                            isInQuicksand = true;
                            isInLava = true;
                            _quicksandDepth = Math.Max(_quicksandDepth, bounds.Bottom - (y * layer.TileScale));
                            hitLiquid = true;
                        }
                    }

                    // Before any liquid is found, the scan stops after covering the body's height.
                    // Once liquid is found, it stops at the first row above without liquid, so
                    // depth measures the continuous liquid column.
                    if ((!isInQuicksand && y <= (collTileXZero.Y - heightRange)) || (isInQuicksand && !hitLiquid))
                    {
                        break;
                    }
                }

                // Enter and exit callbacks fire only on a change compared with the previous tick.
                if (!_isInQuicksand & isInQuicksand)
                {
                    OnEnterQuicksand();
                }
                else if (_isInQuicksand && !isInQuicksand)
                {
                    OnExitQuicksand();
                }

                // Lava hurts only past the configured tolerance depth and only while the player
                // can be targeted; the damage repeats each tick this holds.
                if (isInLava && CanBeTargetted && _quicksandDepth > GameSettings.Singleton.LavaToleranceDepth)
                {
                    ApplyAttackDirect(Position, PlayerSettings.LAVA_DAMAGE);
                }
            }
        }

        /// <summary>
        /// Sets _isOnSlipperySurface from the tiles in the row under the player's feet, across the
        /// width of the collision box.
        /// </summary>
        void UpdateSlipperySurface()
        {
            _isOnSlipperySurface = false;

            if (Scene2d.Active != null && Scene2d.Active.Playfield != null)
            {
                TileLayer layer = Scene2d.Active.Playfield.CollisionLayer;

                Rectangle bounds = BodyComponent.GetCollisionAtWorldPos();

                // Both corners use the bottom edge, so only the single tile row at the feet is
                // checked.
                Vector2 collTileMin = layer.ConvertCoordToTile(new Vector2(bounds.X, bounds.Bottom));
                Vector2 collTileMax = layer.ConvertCoordToTile(new Vector2(bounds.X + bounds.Width, bounds.Bottom));
                Point minPoint = collTileMin.ToPoint();
                Point maxPoint = collTileMax.ToPoint();
                int tilesWide = maxPoint.X - minPoint.X + 1;

                for (int x = minPoint.X; x < minPoint.X + tilesWide && x >= 0 && x < layer.Width; x++)
                {
                    PlayfieldFlag tile = layer.TileMap[minPoint.Y][x].Mask;

                    if ((tile & PlayfieldFlag.Slippery) == PlayfieldFlag.Slippery)
                    {
                        _isOnSlipperySurface = true;
                        break;
                    }
                }
            }

            // The GameGoblin Slippery key is passed by ref after the tile scan, so the call can
            // overwrite the scanned value.
            GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.Slippery, ref _isOnSlipperySurface);

            // trap player in movement since they can stick in tiles even when blocked since we offset the collision rect for fallthrough tiles
            if (_isOnSlipperySurface && BodyComponent.PlayfieldCollision.X != 0.0f)
            {                
                // On a slippery surface, horizontal speed is dropped while pushing against a wall
                // tile, which stops the player from sliding into the wall.
                BodyComponent.Displacement.Speed *= Vector3.UnitY;
            }
        }

        /// <summary>
        /// Ticks live spells, drops the ones queued for removal, then applies EnergyModPerSec in
        /// whole hit points.
        /// </summary>
        void UpdateSpells(float deltaTime)
        {
            foreach (Spell spell in _activeSpells)
            {
                if (!_removedSpells.Contains(spell))
                {
                    spell.Tick(deltaTime);
                }
            }

            // Removal runs after the tick loop so a spell's Tick can call RemoveActiveSpell
            // without changing the list being enumerated.
            foreach (Spell spell in _removedSpells)
            {
                _activeSpells.Remove(spell);
            }
            _removedSpells.Clear();

            // Would like to do this with a message instead, but I guess modifying status directly isn't really hacky
            if (HasControl)
            {
                // Example: a rate of -2 per second at 60 ticks per second adds about -0.033 per
                // tick, so after about 30 ticks the total passes -1 and one point is applied.
                _accumulatedEnergyModPerSec += GetEnergyModPerSec() * deltaTime;

                // Only the whole part is applied; the fraction stays in the accumulator, and the
                // sign decides between healing and harm.
                if (Math.Abs(_accumulatedEnergyModPerSec) >= 1.0f)
                {
                    int mod = (int)_accumulatedEnergyModPerSec;
                    _accumulatedEnergyModPerSec -= mod;

                    if (mod > 0)
                    {
                        Heal(mod);
                    }
                    else
                    {
                        // Energy drain never kills: it is clamped to leave 1 HP. Example: HP 3 and
                        // a drain of -5 becomes -2, leaving 1 HP, and at HP 1 the drain becomes 0.
                        if (HP > 1)
                        {
                            if (mod < -(HP - 1))
                            {
                                mod = -(HP - 1);
                            }
                        }
                        else
                        {
                            mod = 0;
                        }

                        if (mod < 0)
                        {
                            HurtDirect(-mod);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops every buffered press, used when leaving fly mode so a button pressed there does
        /// not act on return.
        /// </summary>
        public void ClearActionBackBuffers()
        {
            for (int i = 0; i < _actionBackBuffers.Length; ++i)
            {
                _actionBackBuffers[i] = 0.0f;
            }
        }

        /// <summary>
        /// Every buffer counts down each tick, then each button pressed this tick reopens its
        /// window: 0.15 seconds for most actions, 0.2 seconds for backstep.
        /// </summary>
        void UpdateActionBackBuffers(float deltaTime)
        {
            for (int i = 0; i < _actionBackBuffers.Length; ++i)
            {
                _actionBackBuffers[i] -= deltaTime;
            }

            if (Controller != null)
            {
                if (Controller.AttackAction.IsJustTriggered)
                {
                    _actionBackBuffers[(int)ActionBackBuffers.Attack] = 0.15f;
                }

                if (Controller.ThrowAction.IsJustTriggered)
                {
                    _actionBackBuffers[(int)ActionBackBuffers.Throw] = 0.15f;
                    // With the InputLinked key true, throw and backstep share a press. Backstep
                    // gets the longer 0.2-second window so the attack mechanic is tried first.
                    if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.InputLinked))
                    {
                        _actionBackBuffers[(int)ActionBackBuffers.Backstep] = 0.2f; //bias the backstep in input linked mode by a tiny amount to give precedence to the attack mechanic
                    }
                }

                if (Controller.JumpAction.IsJustTriggered)
                {
                    _actionBackBuffers[(int)ActionBackBuffers.Jump] = 0.15f;
                }

                if (Controller.EjectAction.IsJustTriggered)
                {
                    _actionBackBuffers[(int)ActionBackBuffers.Eject] = 0.15f;
                }

                if (Controller.BackstepAction.IsJustTriggered)
                {
                    _actionBackBuffers[(int)ActionBackBuffers.Backstep] = 0.2f;
                    // The reverse link: a backstep press under InputLinked also buffers a throw.
                    if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.InputLinked))
                    {
                        _actionBackBuffers[(int)ActionBackBuffers.Throw] = 0.15f;
                    }
                }

            }
        }

        /// <summary>
        /// Returns true at most once per press: the window is zeroed as soon as it is read, so two
        /// checks in one tick see only one press.
        /// </summary>
        protected bool IsActionBackBufferActive(ActionBackBuffers action)
        {
            if (_actionBackBuffers[(int)action] > 0.0f)
            {
                _actionBackBuffers[(int)action] = 0.0f;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets horizontal acceleration and a signed max speed on the body from the stick. It
        /// returns the movement direction, -1, 0 or 1, which callers use to choose between Walk and
        /// Idle.
        /// </summary>
        protected float UpdateMovement()
        {
            if (Controller == null)
            {
                return 0;
            }

            Vector2 dir = Controller.GetDirection();

            // MindControl mirrors horizontal input, matching the swapped jump and attack buttons.
            if (GetStatValue(PlayerStat.MindControl) > 0)
            {
                dir.X *= -1;
            }

            int movementDirection = 0;
            // Ground acceleration by default, or the slippery value when standing on ice; both are
            // scaled by the speed cheat.
            float accel = ((IsOnGround && _isOnSlipperySurface) ? GameSettings.Singleton.SlipperySurfaceAcceleration : GroundAccelerationX) * SpeedCheatMultiplier;
            float max = MaxWalkSpeedX * SpeedCheatMultiplier;

            // Input moves the player only with control and either no attack, an attack that ends
            // on landing rather than on its animation, or while airborne.
            if (HasControl && (_attackState == AttackStates.Idle || !_stopAttackOnAnimationDone || !IsOnGround))
            {
                if (dir.X != 0)
                {
                    movementDirection = Math.Sign(dir.X);
                    if (CanInterruptAttack || !_stopAttackOnAnimationDone)
                    {
                        // When the player may not turn toward the input, the walk animation plays
                        // in reverse to show walking backward; it plays forward again when input
                        // matches the facing.
                        if (CanFlipToMovement(movementDirection))
                        {
                            if (IsOnGround && Animator.CurrentAnimationName == "Walk" && Animator.IsPlayingReversed)
                            {
                                Animator.Reset();
                            }
                            
                            // Update Transform
                            HorizontalFlipped = movementDirection < 0;
                        }
                        else if (IsOnGround && Animator.CurrentAnimationName == "Walk")
                        {
                            if (movementDirection != Math.Sign(ParisMath.InvertFacing(Vector3.UnitX, IsFacingRight).X))
                            {
                                if (!Animator.IsPlayingReversed)
                                {
                                    Animator.PlayReversed();
                                }
                            }
                            else if (Animator.IsPlayingReversed)
                            {

                                Animator.Reset();
                            }
                        }
                    }
                    //reset the slippery surface trapping - this happens when you jump rigt before you land and then immediately switch direction
                    if (!IsOnGround)
                    {
                        if (_isOnSlipperySurface)
                        {
                            _isOnSlipperySurface = false;
                        }
                    }
                }
            }

            // On the ground, releasing the stick or pushing against the current speed switches to
            // deceleration. Example: moving right while pressing left uses GroundDeclerationX.
            if (IsOnGround)
            {
                if (movementDirection == 0 || (movementDirection > 0) != (BodyComponent.Displacement.Speed.X > 0))
                {
                    accel = (_isOnSlipperySurface ? GameSettings.Singleton.SlipperySurfaceDeceleration : GroundDeclerationX) * SpeedCheatMultiplier;
                }
            } 
            else if (_isOnSlipperySurface)
            {
                // trap player in movement   
                accel = 0.0f;
                // Airborne over a slippery surface, the player keeps its current horizontal speed
                // with no acceleration, so the slide continues until landing.
                movementDirection = Math.Sign(BodyComponent.Displacement.Speed.X);
                max = Math.Abs(BodyComponent.Displacement.Speed.X);
            }
            else
            {
                // In air, acceleration applies while there is input and speed is within the max;
                // otherwise air deceleration applies.
                if (movementDirection != 0 && Math.Abs(BodyComponent.Displacement.Speed.X) <= Math.Abs(max))
                {
                    accel = InAirAccelerationX * SpeedCheatMultiplier;
                }
                else
                {
                    accel = InAirDecelerationX * SpeedCheatMultiplier;
                }
            }

            BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithX(accel);

            // Wading or being hindered cuts top speed to 12%. Example: a max of 100 becomes 12.
            if (IsWadingInQuicksand || IsMovementHindered)
            {
                max *= 0.12f;
            }

            // The sign of MaxSpeed.X carries the direction; with no input it becomes 0, so the
            // body decelerates toward a stop.
            BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithX(movementDirection * max);

            return movementDirection;
        }

        /// <summary>
        /// Subclasses return false to keep facing while moving, which makes UpdateMovement play the
        /// walk animation in reverse.
        /// </summary>
        protected virtual bool CanFlipToMovement(int direction)
        {
            return true;
        }

        /// <summary>
        /// Scales incoming damage before the base class applies it, then chooses between dying and
        /// the hurt state. It returns false at once under the Invincible cheat.
        /// </summary>
        public override bool Hurt(DamageInfo damageInfo)
        {
            if (CheatManager.Singleton.IsActive((int)GameCheats.Invincible))
            {
                return false;
            }

            // Example: 10 damage with a defense factor of 0.5 becomes 5; with a High spirit burden
            // and a bonus of 0.25 it becomes (int)(5 * 1.25) = 6; the difficulty factor then
            // scales that result.
            DamageInfoEx tweaked = new DamageInfoEx(damageInfo as DamageInfoEx);
            tweaked.Damage *= GetDefenseDamageFactor();

            Enemy isEnemy = tweaked.Owner as Enemy;
            if (isEnemy != null && Inventory != null && Inventory.CurrentSpiritBurdenLevel == SpiritBurdenLevel.High)
            {
                tweaked.Damage = (int)(tweaked.Damage * (1.0 + GameSettings.Singleton.SpiritBurdenEnemyAttackBonus));
            }

            if (CurrentSave != null && isEnemy != null)
            {
                // Enemy damage is scaled by difficulty only when a save is bound.
                tweaked.Damage *= GameSettings.Singleton.EnemyDamageFactor.Get(GameInfo.Singleton.DifficultySetting);
            }

            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.Invulnerability))
            {
                tweaked.Damage = 0;
            }

            // The state changes below happen only when the base class reports that the hit landed.
            bool wasHurt = base.Hurt(tweaked);
            if (wasHurt)
            {
                HasBeenHurt = true;
                SendMessageAll((int)BasicMessage.OnPlayerHurt);

                // Death or the DeathOneHit key sends the player into Dying, but only when it has
                // authority on damage. Keeping only the vertical max speed stops horizontal
                // movement.
                if ((IsDead || GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.DeathOneHit)) && HasAuthorityOnDamage)
                {
                    BodyComponent.Displacement.MaxSpeed *= Vector3.Up;
                    _fsm.ChangeState((byte)CharacterStates.Dying);
                }
                else if (CanEnterHurtState && (tweaked.DamageProperties & DamageFlag.NoHurtState) != DamageFlag.NoHurtState)
                {
                    // Hits flagged NoHurtState, or players with CanEnterHurtState false, take
                    // damage without entering the hurt state.
                    StartHurtPaletteFlash();
                    _hurtDuration = tweaked.HurtDuration;
                    _fsm.ChangeState((byte)PlayerStates.Hurt);
                }
                if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
                {
                    TournamentManager.Singleton.OnPlayerHit();
                }
            }
            return wasHurt;
        }

        /// <summary>
        /// Enters the hurt state for the given duration without changing HP.
        /// </summary>
        public void HurtWithoutDamage(float duration)
        {
                _hurtDuration = duration;
                _fsm.ChangeState((byte)PlayerStates.Hurt);
        }

        /// <summary>
        /// Same bookkeeping as Hurt for damage applied without scaling, such as energy drain, lava
        /// and grapple ticks; it does nothing under the Invincible cheat.
        /// </summary>
        public override void HurtDirect(int damage)
        {
            if (CheatManager.Singleton.IsActive((int)GameCheats.Invincible))
            {
                return;
            }

            base.HurtDirect(damage);
            SendMessageAll((int)BasicMessage.OnPlayerHurt);

            if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
            {
                TournamentManager.Singleton.OnPlayerHit();
            }

            HasBeenHurt = true;
        }

        /// <summary>
        /// Starts the anticipation phase. The attack ends when its animation finishes because this
        /// sets _stopAttackOnAnimationDone to true.
        /// </summary>
        protected virtual void StartAttack(bool playSounds = true)
        {
            _stopAttackOnAnimationDone = true;
            _attackPushedBackOnWall = false;
            _attackState = AttackStates.Anticipation;

            // Pushback mirroring is cleared so pushback from this attack starts fresh.
            _pushback.ResetMirroredPushback();

            // The HUD is told the attack tutorial is complete.
            SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.Attack));
        }

        /// <summary>
        /// No effect when already idle. Otherwise it sets _justFinishedAttack for this tick, which
        /// the jump and fall states use to restart their animations.
        /// </summary>
        protected virtual void DoneAttack(bool cancelVFX=true)
        {
            if (_attackState != AttackStates.Idle)
            {
                _stopAttackOnAnimationDone = true;
                _attackState = AttackStates.Idle;
                _justFinishedAttack = true;
                _attackPushedBackOnWall = false;
            }
        }
        /// <summary>
        /// Returns true when the attack box overlaps a solid non-fall-through or attack-bakeable
        /// tile while no spatial object is in contact with it. The first such hit in an attack
        /// pushes the player back, opposite to its facing, by HitWallPushback.
        /// </summary>
        protected bool DetectAttackBoxWallBounce(Rectangle attackBox, DamageInfo damageInfo)
        {
            Vector2 contactPoint;

            if (Scene2d.Active != null &&
                attackBox != Rectangle.Empty && damageInfo != null &&
                Scene2d.Active.CollisionManager.IsRectCollidingWithPlayfield(attackBox,
                    PlayfieldFlag.LayerSolidNonFallThru | PlayfieldFlag.AttackTileBakable,
                    true, true, out contactPoint) &&
                Scene2d.Active.CollisionManager.FindContactingObject(attackBox, CollisionFlag.SpatialObject, CollisionFlag.None, 0) == null &&
                damageInfo != null)
            {
                // Pushback is applied once per attack; StartAttack and DoneAttack clear the flag.
                if (!_attackPushedBackOnWall)
                {
                    damageInfo.PushbackImpulse = HitWallPushback;
                    InitializePushback(damageInfo, -ParisMath.InvertFacing(Vector3.UnitX, IsFacingRight));
                    ApplyAttackPushback();
                    _attackPushedBackOnWall = true;
                }
                return true;
            }
            return false;

        }

        protected virtual void PlayJumpSound()
        {
            AudioManager.Singleton.PlaySound(JumpSound);
        }
        protected virtual void PlayLandSound()
        {
            AudioManager.Singleton.PlaySound(LandSound);
        }

        /// <summary>
        /// Subclasses can land into another state; the base lands into Idle.
        /// </summary>
        protected virtual byte GetLandingState() { return (byte)CharacterStates.Idle; }

        /// <summary>
        /// Ends a jump or fall: restores normal gravity, plays the land sound and enters the
        /// landing state.
        /// </summary>
        protected virtual void Land()
        {
            BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithY(PlayerSettings.GRAVITY_ACCEL.Y);

            // In quicksand the player keeps sinking at a fixed 7.5; otherwise vertical speed is
            // dropped and the normal fall cap is restored.
            if (_isInQuicksand)
            {
                BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithY(7.5f);
                BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithY(7.5f);
            }
            else
            {
                BodyComponent.Displacement.Speed *= Vector3.UnitX;
                BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithY(PlayerSettings.GRAVITY_MAX.Y);
            }

            PlayLandSound();

            // An attack that only ends on landing ends here.
            if (!_stopAttackOnAnimationDone && _attackState != AttackStates.Idle)
            {
                DoneAttack();
            }

            _justLanded = true;
            _fsm.ChangeState(GetLandingState());
        }

        /// <summary>
        /// Entering quicksand fixes the sink speed at 7.5. A jump or fall ends immediately in Idle,
        /// along with any attack that only ends on landing.
        /// </summary>
        public virtual void OnEnterQuicksand()
        {
            _isInQuicksand = true;

            BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithY(7.5f);
            BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithY(7.5f);

            if (_fsm.IsInState((byte)PlayerStates.Jump) || _fsm.IsInState((byte)PlayerStates.Fall))
            {
                if (_attackState != AttackStates.Idle && !_stopAttackOnAnimationDone)
                {
                    DoneAttack();
                }
                _fsm.ChangeState((byte)CharacterStates.Idle);
            }
        }

        /// <summary>
        /// Leaving restores the normal max fall speed; the current speed is left as it is.
        /// </summary>
        public void OnExitQuicksand()
        {
            _isInQuicksand = false;

            BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
        }

        /// <summary>
        /// The base player takes no weapons; subclasses with weapons override both.
        /// </summary>
        public virtual bool CanAddWeapon(Weapon weapon) { return false; }

        public virtual void AddWeapon(Weapon weapon, bool forceEquip = false)
        {
        }

        /// <summary>
        /// Adding is immediate, while removal is only queued until the end of the next
        /// UpdateSpells.
        /// </summary>
        public void AddActiveSpell(Spell spell)
        {
            _activeSpells.Add(spell);
        }

        public void RemoveActiveSpell(Spell spell)
        {
            _removedSpells.Add(spell);
        }

        /// <summary>
        /// Lists PlayerMod spells that change the given stat, skipping those queued for removal.
        /// </summary>
        public List<PlayerMod> GetActiveSpellsWithStatMod(PlayerStat stat)
        {
            List<PlayerMod> list = new List<PlayerMod>();

            foreach (Spell spell in _activeSpells)
            {
                if (!_removedSpells.Contains(spell))
                {
                    PlayerMod mod = spell as PlayerMod;

                    if (mod != null && mod.GetPlayerStat() == stat)
                    {
                        list.Add(mod);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the nearest activatable target by horizontal distance only, or null when none
        /// can be activated. On equal distance the first one added wins.
        /// </summary>
        protected IPlayerActivationTarget FindClosestActivationTarget()
        {
            IPlayerActivationTarget closest = null;
            float closestDist = 0f;
            foreach (IPlayerActivationTarget target in _activationTargets)
            {
                float dist = Math.Abs(target.GameObject.Position.X - Position.X);
                if (target.CanActivate(this))
                {
                    if (closest == null || dist < closestDist)
                    {
                        closest = target;
                        closestDist = dist;
                    }
                }
            }
            return closest;
        }

        public void AddActivationTarget(IPlayerActivationTarget activationTarget)
        {
            _activationTargets.Add(activationTarget);
        }

        // Stat access
        public float GetStatValue(PlayerStat stat)
        {
            // Returns the stat with all modifiers applied; the stat must have been created in the
            // constructor.
            return _stats[(int)stat].Current;
        }
        public float GetAttackDamageFactor()
        {
            return GetStatValue(PlayerStat.AttackDamageFactor);
        }
        public float GetDefenseDamageFactor()
        {
            return GetStatValue(PlayerStat.DefenseDamageFactor);
        }
        public float GetDurabilityLossFactor()
        {
            return GetStatValue(PlayerStat.DurabilityLossFactor);
        }
        public float GetEnergyModPerSec()
        {
            return GetStatValue(PlayerStat.EnergyModPerSec);
        }
        /// <summary>
        /// Modifiers go to the stat entry directly, so GetStatValue reflects them at once.
        /// </summary>
        public void AddModifier(PlayerStat stat, CharacterStatModifier mod)
        {
            _stats[(int)stat].AddModifier(mod);
        }
        public void RemoveModifier(PlayerStat stat, CharacterStatModifier mod)
        {
            _stats[(int)stat].RemoveModifier(mod);
        }

        /// <summary>
        /// Stores the current position as safe only when the player stands flush on solid tiles
        /// with no body between, and no hittable Friendly object right under it. Returns whether a
        /// spot was stored.
        /// </summary>
        bool UpdateSafePosition()
        {
            // only use safe spot when on solid ground
            if (BodyComponent.PlayfieldCollision.Y < 0)
            {

                Vector2 contact;
                Vector2 contactLeft = Vector2.Zero;
                Vector2 contactRight = Vector2.Zero;

                // Each tile cast starts 16 units above the position, at the left edge, centre or
                // right edge of the collision box, and reaches 300 units down.
                _safeCheckRaycastTilesLeft.Start = Position2D + new Vector2(BodyComponent.CollisionRect.X, -16);
                _safeCheckRaycastTilesLeft.End = _safeCheckRaycastTilesLeft.Start + new Vector2(0, 300);

                _safeCheckRaycastTilesCenter.Start = Position2D + new Vector2(0, -16);
                _safeCheckRaycastTilesCenter.End = _safeCheckRaycastTilesCenter.Start + new Vector2(0, 300);

                _safeCheckRaycastTilesRight.Start = Position2D + new Vector2(BodyComponent.CollisionRect.X + BodyComponent.CollisionRect.Width, -16);
                _safeCheckRaycastTilesRight.End = _safeCheckRaycastTilesRight.Start + new Vector2(0, 300);


                // The centre must hit ground first. The edge casts then find where each side of
                // the box lands.
                if (Scene2d.Active.CollisionManager.RayCast(_safeCheckRaycastTilesCenter, out contact))
                {
                    // if the player is standing on the very edge of a platform the raycast from the player cente rmight hit first but is missing the player - adjust the position we check against then
                    bool isTouchingLeft = Scene2d.Active.CollisionManager.RayCast(_safeCheckRaycastTilesLeft, out contactLeft);
                    bool isTouchingRight = Scene2d.Active.CollisionManager.RayCast(_safeCheckRaycastTilesRight, out contactRight);

                    // When both edges hit, the higher ground (smaller Y) counts; otherwise
                    // whichever edge hit.
                    if (isTouchingLeft || isTouchingRight)
                    {
                        float collisionY = 0;
                        if (isTouchingLeft && isTouchingRight)
                        {
                            collisionY = Math.Min(contactLeft.Y, contactRight.Y);
                        }
                        else if (isTouchingLeft)
                        { 
                            collisionY = contactLeft.Y;
                        }
                        else if (isTouchingRight)
                        {
                            collisionY = contactRight.Y;       
                        }

                        // check that we are actually standing at the iming edge of the platform we hit
                        if (contact.Y == collisionY)
                        { 
                            // Reached only when the centre contact is at the same height as the
                            // edge ground, meaning the player is not hanging off a lower ledge.
                            Vector2 contactBody;
                            RigidBody contactRigid = null;

                            // The body casts reuse the edge start points and stop at the tile
                            // contact, so only bodies above that ground count.
                            _safeCheckRaycastBodiesLeft.Start = _safeCheckRaycastTilesLeft.Start;
                            _safeCheckRaycastBodiesLeft.End = contactLeft.WithX(_safeCheckRaycastBodiesLeft.Start.X);

                            _safeCheckRaycastBodiesRight.Start = _safeCheckRaycastTilesRight.Start;
                            _safeCheckRaycastBodiesRight.End = contactRight.WithX(_safeCheckRaycastBodiesRight.Start.X);

                            // Any physical body under either edge, such as a platform, rejects the
                            // spot.
                            if (!Scene2d.Active.CollisionManager.RayCast(_safeCheckRaycastBodiesLeft, out contactBody, out contactRigid)
                                && !Scene2d.Active.CollisionManager.RayCast(_safeCheckRaycastBodiesRight, out contactBody, out contactRigid))
                            {
                                Vector2 contactEnemy;
                                // A cast from the centre down to the ground height, against
                                // Friendly hit boxes.
                                _safeCheckRaycastEnemies.Start = Position2D + new Vector2(0, -16);
                                _safeCheckRaycastEnemies.End = _safeCheckRaycastEnemies.Start.WithY(collisionY);

                                KeyValuePair<GameObject2d, int> hitObj;
                                if (!Scene2d.Active.CollisionManager.RayCastHitBox(_safeCheckRaycastEnemies, true, out contactEnemy, out hitObj))
                                {
                                    _lastSafePosition = Position;
                                    return true;
                                }
                                else
                                { 
                                    // make sure enemy on the ground is right behind us
                                    if (contactEnemy.Y > collisionY)
                                    {
                                        // A hit below the ground height does not count, so the
                                        // spot is still accepted.
                                        _lastSafePosition = Position;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handles falling below the level. Only the side with damage authority acts, and only once
        /// until _fellOutsideScene is reset.
        /// </summary>
        public override void OnMovedOutsideScene()
        {
            if (!HasAuthorityOnDamage)
            {
                return;
            }

            // Die after falling
            if (!_fellOutsideScene)
            {
                // Paladin is checked even when it is not the active player.
                if (IsActivePlayerObject || this is Paladin)
                {
                    // Example: collision bounds ending at 480 put the death line at 528, or at 480
                    // while wading.
                    int deathImmunityHeight = IsWadingInQuicksand ? 0 : COLLISION_LAYER_BOUNDS_EXTRA_PADDING;

                    GameObjectLayer gameObjectLayer = Scene2d.Active.Playfield.GOLayer;
                    Rectangle collisionLayerBounds = gameObjectLayer.CollisionLayerBounds;

                    // An override on the object layer replaces the collision layer bounds.
                    if (gameObjectLayer.OverrideCollisionBounds.HasValue)
                    {
                        collisionLayerBounds = gameObjectLayer.OverrideCollisionBounds.Value;
                    }

                    int triggerHeight = collisionLayerBounds.Bottom + deathImmunityHeight;

                    if (Position.Y > triggerHeight && !_fsm.IsInState((byte)PlayerStates.FlyMode))
                    {
                        _fellOutsideScene = true;
                        if (!IsDead && !IsInStateDyingOrDead)
                        {
                            HasBeenHurt = true;
                            if (HasControl)
                            {
                                // Under the Invincible cheat the fall is undone by moving back to
                                // the last safe spot and clearing the flag.
                                if (CheatManager.Singleton.IsActive((int)GameCheats.Invincible))
                                {
                                    _fellOutsideScene = false;
                                    Position = _lastSafePosition;
                                }
                                else 
                                {
                                    _fsm.ChangeState((byte)PlayerStates.DeadFromPit);
                                }
                            }
                            else
                            {
                                // A player without control is killed outright instead of entering
                                // DeadFromPit.
                                Kill();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the player should respawn. Speedrun, Tournament and Challenge modes
        /// always return false (game over); otherwise any remaining life allows a respawn.
        /// </summary>
        protected bool ProcessDeath()
        {
            if (GameInfo.Singleton.CurrentGameMode == GameMode.Speedrun ||
                GameInfo.Singleton.CurrentGameMode == GameMode.Tournament ||
                GameInfo.Singleton.CurrentGameMode == GameMode.Challenge)
            {
                return false;
            }
            return Status.LifeCount > 0;
        }

        /// <summary>
        /// Uses up a life and resets to the stage checkpoint, or marks the scene for reset outside
        /// a stage, then tells all objects that the player respawned.
        /// </summary>
        protected void DeathAndRespawn()
        {
            Status.DecreaseLifeCount();

            // Pit deaths revert the checkpoint
            if (ContextManager.Singleton.CurrentContext is Stage)
            {
                ((Stage)ContextManager.Singleton.CurrentContext).ResetCheckpoint();
            }
            else
            {
                Scene2d.Active.ShouldReset = true;
            }
            SendMessageAll((int)BasicMessage.OnPlayerRespawned);
        }

        /// <summary>
        /// Binds the HUD to this player's status and pause controller; it does nothing unless the
        /// active scene's HUD is a MainHUD.
        /// </summary>
        public void SetupHUD()
        {
            if (Scene2d.Active != null && Scene2d.Active.HUD is MainHUD)
            {
                _hud = (MainHUD)Scene2d.Active.HUD;
                _hud.Status = Status;

                _hud.PauseOwner = (MenuController)Controller;
            }
        }

        public virtual void OnCurrentWeaponHealed() { }

        /// <summary>
        /// Returns true when a cast 1.5 tiles down from pos, against LayerSolid with fall-through
        /// tiles ignored, hits nothing, meaning only fall-through floor lies below that point.
        /// </summary>
        bool FindFallthruFloor(Vector2 pos)
        {
            RayCastInfo rayInfo = _floorRayCast;
            rayInfo.Start = pos;
            rayInfo.End = pos + new Vector2(0, Scene2d.Active.Playfield.CollisionLayer.TileScale * 1.5f);
            rayInfo.TileMask = PlayfieldFlag.LayerSolid;
            rayInfo.IgnoreFallThru = true;
            rayInfo.CollisionMask = CollisionFlag.Physical;
            rayInfo.BodyFilter = null;
            rayInfo.Userdata = null;
            
            Vector2 contact;

            return !Scene2d.Active.CollisionManager.RayCast(rayInfo, out contact);
        }

        /// <summary>
        /// Clears the resting flag and sets the off-ground timer to the threshold so IsOnGround
        /// becomes false before StateJump starts.
        /// </summary>
        protected void StartJump()
        {
            if (BodyComponent.PlayfieldCollision.Y < 0)
            {
                BodyComponent.PlayfieldCollision = BodyComponent.PlayfieldCollision.WithY(0);
            }

            _timeOffGround = 0.05f;
            _fsm.ChangeState((byte)PlayerStates.Jump);
        }

        /// <summary>
        /// Both bottom corners, 2 units above the feet, must have no solid floor beneath, so a
        /// player half on solid ground cannot drop.
        /// </summary>
        protected virtual bool CanStartFallthrough()
        {
            return FindFallthruFloor(Position2D + new Vector2(CollisionBox.X, -2)) &&
                FindFallthruFloor(Position2D + new Vector2(CollisionBox.X + CollisionBox.Width - 1, -2));
        }

        /// <summary>
        /// Drops through the platform: FallThru is kept on for 0.07 seconds in StateFall so the
        /// body clears the tile.
        /// </summary>
        protected bool StartFallthrough()
        {
            if (CanStartFallthrough())
            {
                BodyComponent.FallThru = true;
                if (BodyComponent.PlayfieldCollision.Y < 0)
                {
                    BodyComponent.PlayfieldCollision = BodyComponent.PlayfieldCollision.WithY(0);
                }
                _timeOffGround = 0.05f;
                _fallthroughTimer = 0.07f;
                _fsm.ChangeState((byte)PlayerStates.Fall);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a playback actor from the template at pos; Init and Reset run only when the
        /// template produced an object.
        /// </summary>
        public GameObjectData CreateRecordableActor(Vector2 pos)
        {
            GameObjectData gameObjectData = new GameObjectData("2d\\Actor2d\\" + RecordableActorTemplate);
            if (gameObjectData.GameObject != null)
            {
                gameObjectData.GameObject.Position2D = pos;
                gameObjectData.GameObject.Init();
                gameObjectData.GameObject.Reset();
            }
            return gameObjectData;
        }

        /// <summary>
        /// Logs the change and sends it to all objects.
        /// </summary>
        protected void ControllingPlayerChanged(PlayerType playerType, bool immediate)
        {
            _log.Info("Playing as the {0}", playerType);
            SendMessageAll((int)GameMessageType.ControllingPlayerChanged, new ControllingPlayerChangedMessageInfo(playerType, immediate));
        }

        /// <summary>
        /// Any hindering object also disables pushback; removing the last one turns pushback back
        /// on.
        /// </summary>
        public void AddEntityHinderingMovement(GameObject2d entity)
        {
            if (!_entitiesHinderingMovement.Contains(entity))
            {
                _entitiesHinderingMovement.Add(entity);
            }
            IsMovementHindered = true;
            _pushback.CanBePushedBack = false;
        }
        public void RemoveEntityHinderingMovement(GameObject2d entity)
        {
            _entitiesHinderingMovement.Remove(entity);
            IsMovementHindered = _entitiesHinderingMovement.Count > 0;
            _pushback.CanBePushedBack = !IsMovementHindered;
        }

        /// <summary>
        /// Sets an offset applied to the animation only, cleared by Tick after the duration. A new
        /// call replaces the old shake.
        /// </summary>
        public void ApplyShakeOffset(Vector3 offset, float duration)
        {
            _shakeOffset = offset;
            _shakeTimer = duration;
        }

        /// <summary>
        /// Ends any attack and, unless already grappled, teleports the player to the centre of the
        /// source's first attack box and enters Grappled.
        /// </summary>
        public void StartGrappledState(Character grappleSource, int damagePerHit, float damageInterval, int mashLimit, float timeLimit)
        {
            DoneAttack();

            if (!IsGrappled)
            {
                TeleportTo(((GameObject2d)grappleSource).GetAttackBox(0).Center.ToVector3());

                // StateGrappled zeroes these fields when it starts, so they are set after
                // ChangeState; moving them before this call would let that start step wipe them.
                _fsm.ChangeState((byte)PlayerStates.Grappled);

                _grappleSource = grappleSource;
                _grapplePreviousControllerDir = Vector2.Zero;
                _grappleMashCounter = 0;
                _grappleMashLimit = mashLimit;
                _grappleTimeLimit = timeLimit;
                _grappleDamagePerHit = damagePerHit;
                _grappleDamageInterval = damageInterval;
                _grappleDamageTimer = 0.0f;
                _localTimer = 0.0f;
            }
        }
        /// <summary>
        /// Releases the grapple into Idle; the Grappled end step then grants invulnerability.
        /// </summary>
        public void StopGrappledState()
        {
            if (IsGrappled)
            {
                _fsm.ChangeState((byte)CharacterStates.Idle);
            }
        }

        /// <summary>
        /// Returns the first Paladin in the active scene, otherwise the first Squire, or null.
        /// </summary>
        public static Player GetScenePlayer()
        {
            Player player = null;

            if (Scene2d.Active != null)
            {
                // Follow current playable character if active, paladin first (or squire if nobody active)
                player = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();

                if (player == null)
                {
                    player = Scene2d.Active.GetGameObjectsOfType<Squire>().FirstOrDefault();
                }
            }

            return player;
        }

        /// <summary>
        /// Holds the player, with its body disabled, until the player manager and save system are
        /// ready, then moves on to the stored state or Inactive.
        /// </summary>
        public virtual void StateWaitForGameLoad(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                {
                    // Marks this player as activated by loading so GameLoaded re-enables the body
                    // and the next state is _stateAfterLoad.
                    _activatedAfterGameLoad = true;
                    BodyComponent.Enabled = false;
                    PlayAnimation("Idle");
                    break;
                }
                case FSM.StateStep.StateUpdate:
                {
                    // Binding happens once, as soon as the manager has synched and at least one
                    // player exists; it always takes the first player slot.
                    if (PlayerManager.Singleton.Synched && PlayerManager.Singleton.Players.Count != 0 && PlayerInfo == null)
                    {
                        SetPlayerInfo(PlayerManager.Singleton.Players[0]);
                        if (_activatedAfterGameLoad && Scene2d.Active != null && Scene2d.Active.GameCameras.Count > 0)
                        {
                            SetCamera(Scene2d.Active.GameCameras[0]);
                        }
                        SetupHUD();
                    }

                    // Since the save system is not synched, don't do things to the save at all
                    if (PlayerInfo == null || PlayerInfo.PlayerNetID == 255 ||
                            (!SaveSystemBase.Singleton.Disabled &&
                             (CurrentSave == null || CurrentSave.RequestLoad || !SaveSystemBase.Singleton.Ready)))
                    {
                        // Waits while no player is bound, while PlayerNetID is 255, or while an
                        // enabled save system is not ready or the save is still loading.
                        break;
                    }

                    // GameLoaded runs before the state change so the body and health are restored
                    // before the next state starts.
                    GameLoaded();
                    _fsm.ChangeState(_activatedAfterGameLoad ? _stateAfterLoad : (byte)PlayerStates.Inactive);
                    break;
                }
                case FSM.StateStep.StateEnd:
                    // A fade-in is requested when leaving into Idle or BossIntro; the
                    // SuperJumpTest cheat makes it instant.
                    if (_stateAfterLoad == (int)CharacterStates.Idle || _stateAfterLoad == (int)PlayerStates.BossIntro)
                    {
                        if (CheatManager.Singleton.IsActive((int)GameCheats.SuperJumpTest))
                        {
                            ContextManager.Singleton.RequestFadeIn(0.0f);
                        }
                        else
                        {

                            ContextManager.Singleton.RequestFadeIn();
                        }
                    }
                    // Grounded at once, and the stored target state cleared for the next load.
                    _timeOffGround = 0f;
                    _stateAfterLoad = 0;
                    break;
            }
        }

        /// <summary>
        /// The base call runs first and handles hurt and similar transitions before the movement
        /// checks here.
        /// </summary>
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            // Hurt etc
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        if (_attackState == AttackStates.Idle && !IsIdleOverriden)
                        {
                            PlayAnimation("Idle");
                        }
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        // Animate
                        if (_attackState == AttackStates.Idle && !IsIdleOverriden)
                        {
                            if (Animator.CurrentAnimationName != "Idle")
                            { 
                                PlayAnimation("Idle");
                            }
                        }

                        // Slippery tiles are read before UpdateMovement, which uses the flag.
                        UpdateSlipperySurface();

                        // Process movement
                        Vector2 dir = Controller.GetDirection();
                        // UpdateMovement also runs while attacking, so deceleration still applies.
                        float movementDirection = UpdateMovement();

                        bool canInterruptAttack = HasControl && CanInterruptAttack;

                        // Priority: falling off a ledge, then jump, then attack, then walk. In
                        // quicksand the player stays grounded.
                        if (!IsOnGround && !_isInQuicksand)
                        {
                            _fsm.ChangeState((byte)PlayerStates.Fall);
                        }
                        else if (ShouldJump)
                        {
                            // Jump with down held drops through a platform when possible;
                            // otherwise it is a normal jump.
                            if (dir.Y < 0 && StartFallthrough())
                            {
                            }
                            else
                            {
                                StartJump();
                            }
                        }
                        else if (ShouldAttack)
                        {
                            StartAttack();
                        }
                        else if (movementDirection != 0 && canInterruptAttack && _attackState == AttackStates.Idle)
                        {
                            // Walking starts only with input, control and no attack running.
                            _fsm.ChangeState((byte)PlayerStates.Walk);
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Ends any attack and rumbles the controller when dying starts.
        /// </summary>
        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDying(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        DoneAttack();
                        InputManager.Singleton.SetRumble(Controller.GetControllerType(), 0.5f, 0.5f, 0.4f); 
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Same order of checks as StateIdle; Walk returns to Idle when input stops.
        /// </summary>
        protected virtual void StateWalk(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        if (_attackState == AttackStates.Idle && !IsIdleOverriden)
                        {
                            PlayAnimation("Walk");
                        }
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        // Animate
                        if (_attackState == AttackStates.Idle && !IsIdleOverriden)
                        {
                            if (Animator.CurrentAnimationName != "Walk")
                            {
                                PlayAnimation("Walk");
                            }
                        }

                        UpdateSlipperySurface();

                        // Process movement
                        Vector2 dir = Controller.GetDirection();
                        float movementDirection = UpdateMovement();

                        // State transitions
                        if (!IsOnGround && !_isInQuicksand)
                        {
                            _fsm.ChangeState((byte)PlayerStates.Fall);
                        }
                        else if (ShouldJump)
                        {
                            if (dir.Y < 0 && StartFallthrough())
                            {
                            }
                            else
                            {
                                StartJump();
                            }
                        }
                        else if (ShouldAttack)
                        {
                            StartAttack();
                            // Attacks play from Idle, so starting one leaves Walk.
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                        else if (movementDirection == 0)
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                    }
                    break;
            }
        }
        /// <summary>
        /// Upward speed is negative. The jump rises under jump gravity and is cut short when the
        /// button is released or a ceiling is hit.
        /// </summary>
        protected virtual void StateJump(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        if (_attackState == AttackStates.Idle)
                        {
                            PlayAnimation("Jumpup");
                        }
                        BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithY(PlayerSettings.JUMP_GRAVITY_ACCEL);
                        // Example: wading or hindered gives 45% of the jump impulse.
                        BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithY(PlayerSettings.JUMP_IMPULSE * ((IsWadingInQuicksand || IsMovementHindered) ? 0.45f : 1.0f));

                        // If the player is moving left or right, cap the jump to a fixed movement speed in anticipation to ensure quick maneuvering left or right
                        Vector2 dir = Controller.GetDirection();
                        if (dir.X != 0 && !_isOnSlipperySurface)
                        {
                            if (GetStatValue(PlayerStat.MindControl) > 0)
                            {
                                dir.X *= -1;
                            }
                            // With a direction held, horizontal speed jumps straight to the fixed
                            // walk max in that direction (mirrored under MindControl); on slippery
                            // ground the slide speed is kept.
                            BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(PlayerSettings.PALADIN_WALK_MAX_SPEED_X * Math.Sign(dir.X));
                        }

                        // Jumping complete tutorial
                        SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.Jump));

                        PlayJumpSound();

                        HasStartedJump = true;
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        // Process movement
                        UpdateMovement();

                        // Flap wings in the air to raise up again
                        if (ShouldJump && HasWings && IsVisibleOnScreen && !_isInQuicksand)
                        {
                            // With wings, a new jump press while on screen and out of quicksand
                            // restarts the jump in mid-air.
                            StartJump();
                            return;
                        }

                        // anticipation end (slowdown) causes jump/fall anim to restart.. let's prevent that from happening atm
                        if (_justFinishedAttack && _stopAttackOnAnimationDone)
                        {
                            // Restores the rising animation after an attack ends in the air.
                            PlayAnimation("Jumpup");
                        }

                        // The button is read as held; releasing it caps upward speed at 100 so
                        // short presses give low jumps.
                        bool isHoldingJumpButton = IsJumpingTriggered;

                        // Go into falling state earlier if hitting a ceiling
                        if (BodyComponent.PlayfieldCollision.Y > 0 && BodyComponent.Displacement.Speed.Y < 0)
                        {
                            // Hitting a ceiling while rising counts as releasing the button.
                            isHoldingJumpButton = false;
                        }

                        // Max fall speed when not trying to jump or no control
                        if (!HasControl || !isHoldingJumpButton)
                        {
                            BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithY(Math.Max(BodyComponent.Displacement.Speed.Y, -100f));
                        }

                        // Gravity applies when falling
                        if (BodyComponent.Displacement.Speed.Y > 0)
                        {
                            // Normal gravity applies once the player starts descending.
                            BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithY(PlayerSettings.GRAVITY_ACCEL.Y);
                        }

                        // Top of arc sprite
                        if (_attackState == AttackStates.Idle && BodyComponent.Displacement.Speed.Y > -60 && Animator.CurrentAnimationName == "Jumpup")
                        {
                            // Switches to the peak animation once upward speed drops below 60;
                            // AnimationFinished then moves to Jumpdown.
                            PlayAnimation("Jumppeak");
                        }

                        // Process attack input
                        if (ShouldAttack)
                        {
                            // An attack press is handled before falling or landing, so the state
                            // change waits for the next tick.
                            StartAttack();
                        }
                        else if (BodyComponent.Displacement.Speed.Y > 0)
                        {
                            _fsm.ChangeState((byte)PlayerStates.Fall);
                        }
                        else if (BodyComponent.PlayfieldCollision.Y < 0)
                        {
                            Land();
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                        BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithY(PlayerSettings.GRAVITY_ACCEL.Y);
                    }
                    break;
            }
        }
        protected virtual void StateFall(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        // Start fall anim unless the jump peak is still playing
                        if (_attackState == AttackStates.Idle && (Animator.CurrentAnimationName != "Jumppeak" || Animator.Finished))
                        {
                            // A running peak animation is left to finish on its own.
                            PlayAnimation("Jumpdown");
                        }
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        // Process movement
                        UpdateMovement();

                        // Flap wings in the air to rise up or at least eliminate downward speed if close to the ground
                        if (HasWings && IsVisibleOnScreen && !_isInQuicksand && ShouldJump)
                        {
                            // With wings, a jump press while falling starts a new jump.
                            StartJump();
                            return;
                        }

                        // anticipation end (slowdown) causes jump/fall anim to restart.. let's prevent that from happening atm
                        if (_justFinishedAttack && _stopAttackOnAnimationDone)
                        {
                            PlayAnimation("Jumpdown");
                        }

                        // Keeps FallThru on until the timer from StartFallthrough drops below 0;
                        // the end step resets it.
                        if (_fallthroughTimer >= 0)
                        {
                            _fallthroughTimer -= deltaTime;
                            BodyComponent.FallThru = true;
                        }

                        // Land
                        if (IsOnGround || _isInQuicksand)
                        {
                            // Quicksand also counts as landing.
                            Land();
                        }
                        else if (ShouldAttack)
                        {
                            // Fall - let player under input attack
                            StartAttack();
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                        _fallthroughTimer = 0;
                    }
                    break;
            }
        }
        /// <summary>
        /// Disabling the body removes an inactive player from collisions; leaving this state does
        /// not re-enable it.
        /// </summary>
        protected virtual void StateInactive(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        BodyComponent.Enabled = false;
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                    }
                    break;
            }
        }
        /// <summary>
        /// Rumbles, ends the attack, blocks dealing damage and horizontal movement for the hurt
        /// duration, then returns to Idle once grounded.
        /// </summary>
        protected virtual void StateHurt(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        InputManager.Singleton.SetRumble(Controller.GetControllerType(), 0.25f, 0.25f, 0.15f);
                        DoneAttack();
                        PlayAnimation("Hurt");
                        CanDoDamage = false;
                        // Keeps only the vertical max speed, so the player cannot move sideways
                        // while hurt.
                        BodyComponent.Displacement.MaxSpeed *= Vector3.Up;
                        _localTimer = _hurtDuration;
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        UpdateHit(deltaTime, false);

                        _localTimer -= deltaTime;
                        // The hurt state lasts past its timer while airborne or not in quicksand.
                        if (_localTimer <= 0 && (IsOnGround || _isInQuicksand))
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                        CanDoDamage = true;
                        StopHit();
                    }
                    break;
            }
        }
        /// <summary>
        /// The player cannot hurt or be hurt and falls under normal gravity. A requested animation
        /// plays until it finishes, or until its loop duration ends, before falling back to Idle or
        /// Jumpdown.
        /// </summary>
        protected virtual void StateCutscene(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        DoneAttack();
                        CanDoDamage = false;
                        CanBeHurt = false;
                        BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
                        BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                        // Speed starts at the full fall cap.
                        BodyComponent.Displacement.Speed = PlayerSettings.GRAVITY_MAX;
                        _localTimer = 0.0f;
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        UpdateMovement();

                        _localTimer += deltaTime;

                        // Looping animations with a loop duration of 0 keep looping until the
                        // cutscene ends.
                        if (String.IsNullOrEmpty(_cutsceneAnimationName) ||
                            (!_cutsceneAnimationLooping && Animator.Finished) ||
                            (_cutsceneAnimationLooping && _cutsceneAnimationLoopDuration > 0 && _localTimer > _cutsceneAnimationLoopDuration))
                        {
                            string check = IsOnGround ? "Idle" : "Jumpdown";

                            if (Animator.CurrentAnimationName != check)
                            {
                                if (Animator.CurrentAnimationName == "Jumpdown" && check == "Idle")
                                {
                                    PlayLandSound();
                                }

                                PlayAnimation(check);
                            }
                        }

                        // Leaves only once CutsceneStop clears the flag.
                        if (!_isCutsceneActive)
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                        _isCutsceneActive = false;
                        _cutsceneAnimationName = "";
                        _cutsceneAnimationLooping = false;
                        _cutsceneAnimationLoopDuration = 0.0f;
                        // Leaving the cutscene makes the HUD visible again.
                        _hud.HUDVisible = true;
                        CanDoDamage = true;
                        CanBeHurt = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same handling as StateCutscene, except it ends only on BossIntroEnd, plays no land
        /// sound, and leaves the HUD visibility unchanged.
        /// </summary>
        protected virtual void StateBossIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        DoneAttack();
                        CanDoDamage = false;
                        CanBeHurt = false;
                        BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
                        BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                        BodyComponent.Displacement.Speed = PlayerSettings.GRAVITY_MAX;
                        _localTimer = 0.0f;
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        UpdateMovement();

                        _localTimer += deltaTime;

                        if (String.IsNullOrEmpty(_cutsceneAnimationName) ||
                            (!_cutsceneAnimationLooping && Animator.Finished) ||
                            (_cutsceneAnimationLooping && _cutsceneAnimationLoopDuration > 0 && _localTimer > _cutsceneAnimationLoopDuration))
                        {
                            string check = IsOnGround ? "Idle" : "Jumpdown";

                            if (Animator.CurrentAnimationName != check)
                            {
                                PlayAnimation(check);
                            }
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                        _isCutsceneActive = false;
                        _cutsceneAnimationName = "";
                        _cutsceneAnimationLooping = false;
                        _cutsceneAnimationLoopDuration = 0.0f;
                        CanDoDamage = true;
                        CanBeHurt = true;
                    }
                    break;
            }
        }
        /// <summary>
        /// Plays the death from a pit fall, waits 1.5 seconds, then respawns through Dead or ends
        /// in GameOver.
        /// </summary>
        protected virtual void StateDeadFromPit(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
                        { 
                            TournamentManager.Singleton.OnPlayerDeath();
                        }

                        InputManager.Singleton.SetRumble(Controller.GetControllerType(), 0.5f, 0.5f, 0.4f);
                        DoneAttack();
                        CanDoDamage = false;
                        CanBeHurt = false;
                        BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
                        BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                        BodyComponent.Displacement.Speed = PlayerSettings.GRAVITY_MAX;
                        _hud.CancelTutorial();
                        AudioManager.Singleton.PlaySound(DeathOutOfBoundsSound);
                        Die();
                        _localTimer = 1.5f;
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        _localTimer -= deltaTime;
                        if (_localTimer <= 0)
                        {
                            // ProcessDeath decides between respawning and game over.
                            if (ProcessDeath())
                            {
                                _fsm.ChangeState((byte)CharacterStates.Dead);
                            }
                            else
                            {
                                _fsm.ChangeState((byte)PlayerStates.GameOver);
                            }
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Fades to black over 0.5 seconds and respawns once when the timer crosses 0.5.
        /// </summary>
        protected override void StateDead(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDead(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        _deathFadeOutTimer = 0;
                        ContextManager.Singleton.RequestFadeOut(0.5f, Color.Black, true);
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        // Died inside and not from pit
                        float old = _deathFadeOutTimer;
                        _deathFadeOutTimer += deltaTime;

                        // Twas here that we passed the halfway point
                        if (_deathFadeOutTimer >= 0.5f && old < 0.5f)
                        {
                            // extra precaution in case a weird frame time caused us to miss the halfway point
                            ContextManager.Singleton.StartImmediatelyFadedOut(Color.Black);

                            // The crossing check using old and new timer values makes this run
                            // exactly once, even on a long frame.
                            DeathAndRespawn();
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts the game-over music, then after 3.6 seconds shows the HUD game-over screen, or
        /// returns to the main menu when no MainHUD exists.
        /// </summary>
        protected virtual void StateGameOver(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        GameInfo.Singleton.PlayMusic("Panzer_Gameover_Punch",false, false, 1.0f);
                        _localTimer = 3.6f; //3600ms in of silence before gameover jingle begins
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        _localTimer -= deltaTime;
                        // This check runs every tick once the timer expires, until the screen or
                        // context switch takes over.
                        if (_localTimer <= 0)
                        {
                            if (Scene2d.Active.HUD is MainHUD)
                            {
                                ((MainHUD)Scene2d.Active.HUD).ShowGameOver();
                            }
                            else
                            {
                                ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextMainMenu, 1.0f, Color.Black);
                            }
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                    }
                    break;
            }
        }
        /// <summary>
        /// Holds the player in place until it mashes free, the time limit runs out, or the source
        /// becomes inactive; it takes periodic damage meanwhile.
        /// </summary>
        protected virtual void StateGrappled(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        AudioManager.Singleton.PlaySound(GrappledStartSound);

                        PlayAnimation("Jumpup");
                        BodyComponent.Displacement.Enabled = false;
                        BodyComponent.Displacement.ResetSpeed();

                        // These are zeroed here on entry; StartGrappledState sets the real limits
                        // after its ChangeState call.
                        _grapplePreviousControllerDir = Vector2.Zero;
                        _grappleMashCounter = 0;
                        _grappleMashLimit = 0;
                        _grappleTimeLimit = 0;
                        _grappleDamagePerHit = 0;
                        _grappleDamageInterval = 0;
                        _grappleDamageTimer = 0;
                        _grappleShakeTimer = 0;
                        _localTimer = 0.0f;
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        _localTimer += deltaTime;

                        // Escape uses StartJump, which leaves this state and so triggers the
                        // invulnerability in the end step.
                        if (_localTimer >= _grappleTimeLimit ||
                            _grappleMashCounter >= _grappleMashLimit ||
                            (_grappleSource != null && !((GameObject2d)_grappleSource).Active))
                        {
                            StartJump();
                            return;
                        }

                        // Count presses
                        Vector2 dir = Controller.GetDirection();
                        // Any action press or a stick axis newly leaving zero counts as one mash.
                        if (Controller.AttackAction.IsJustTriggered || Controller.BackstepAction.IsJustTriggered ||
                            Controller.JumpAction.IsJustTriggered || Controller.ThrowAction.IsJustTriggered ||
                            (Math.Abs(dir.X) > 0.0f && Math.Abs(_grapplePreviousControllerDir.X) == 0.0f) ||
                            (Math.Abs(dir.Y) > 0.0f && Math.Abs(_grapplePreviousControllerDir.Y) == 0.0f))
                        {
                            AudioManager.Singleton.PlaySound(GrappledMashSound);

                            // Break free fx
                            if (_grappleShakeTimer <= 0.0f)
                            {
                                // A break effect spawns at most once per 0.1 seconds of shaking.
                                GameObjectPoolManager.Singleton.SpawnObject(
                                        "FX\\GrappleBreakFX", BodyComponent.GetCollisionAtWorldPos().Center.ToVector3());

                                _grappleShakeTimer = 0.1f;
                            }
                            _grappleMashCounter++;
                        }

                        // Shake
                        if (_grappleShakeTimer > 0.0f)
                        {
                            // Each tick of shaking picks a random sprite offset up to 3 units on X
                            // and Y.
                            ApplyShakeOffset(ParisMath.GetRandom(new Vector3(-3, -3, 0), new Vector3(3, 3, 0)), 0.02f);
                            _grappleShakeTimer -= deltaTime;
                        }

                        // Apply damage
                        _grappleDamageTimer += deltaTime;
                        // The interval is subtracted rather than reset, so leftover time carries
                        // over. Example: interval 1 and timer 1.02 leaves 0.02.
                        if (_grappleDamageTimer >= _grappleDamageInterval)
                        {
                            HurtDirect(_grappleDamagePerHit);
                            StartHurtPaletteFlash();
                            AudioManager.Singleton.PlaySound(HurtSound);
                            _grappleDamageTimer -= _grappleDamageInterval;
                        }

                        _grapplePreviousControllerDir = dir;
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                        // Leaving the grapple always starts invulnerability and restores
                        // displacement.
                        _damageTaker.StartInvulnerability();

                        BodyComponent.Displacement.Enabled = true;
                        BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
                        BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;

                        AudioManager.Singleton.PlaySound(GrappledBreakFreeSound);
                    }
                    break;
            }
        }

        /// <summary>
        /// Debug flight: the body is disabled and the player moves freely at 300 units per second,
        /// blinking, until menu cancel is pressed or the cheat turns off.
        /// </summary>
        protected void StateFlyMode(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.StateStart:
                    {
                        InvisibleFromBlinking = false;
                        PlayAnimation("Jumpdown");

                        // With collisions off and damage blocked both ways, the player can move
                        // through anything.
                        BodyComponent.Enabled = false;
                        CanBeHurt = false;
                        CanDoDamage = false;

                        _cameraRestrictTimer = 0.0f;
                        _isCutsceneActive = false;

                        _localTimer = 0f;

                        // Any camera override ends so the camera follows the flying player.
                        CameraRestore();
                    }
                    break;
                case FSM.StateStep.StateUpdate:
                    {
                        _localTimer += deltaTime;
                        
                        // Blink like a collision object
                        InvisibleFromBlinking = _localTimer % 0.1f < 0.05f;

                        // Example: a full stick to the right moves 5 units per tick at 60 ticks
                        // per second.
                        if (Controller != null)
                        {
                            Vector2 freeroamvelocity = Controller.GetDirection();
                            freeroamvelocity.Y = -freeroamvelocity.Y; // a little dirty hack since left stick on controller has inverted y
                            Position2D += freeroamvelocity * deltaTime * 300f;

                            // Cancel turns the cheat off and clears buffered and global input so
                            // the press does not carry into normal play.
                            if (((MenuController)Controller).MenuCancel.IsJustTriggered)
                            {
                                CheatManager.Singleton.SetValue((int)GameCheats.FlyMode, 0);
                                ClearActionBackBuffers();
                                InputManager.Singleton.Reset();
                                _fsm.ChangeState((byte)CharacterStates.Idle);
                            }
                        }
                        // Also leaves when the cheat is turned off from elsewhere.
                        if (!CheatManager.Singleton.IsActive((int)GameCheats.FlyMode))
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                    }
                    break;
                case FSM.StateStep.StateEnd:
                    {
                        InvisibleFromBlinking = false;
                        CanBeHurt = true;
                        CanDoDamage = true;
                        // Restores body, gravity and damage settings and zeroes speed on exit.
                        BodyComponent.Enabled = true;
                        BodyComponent.Displacement.ResetSpeed();
                        BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
                        BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                    }
                    break;
            }
        }
    }
}
