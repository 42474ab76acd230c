/*
 * Ends a challenge level. It sits lit in Idle while enough challenge pickups are collected, going
 * by the MainHUD counters, and dark in Disabled otherwise, and polls every tick to move between
 * the two. A child detection body reports overlapping players through OnCollision, and Idle then
 * registers this object as that player's activation target. Activate starts the Activated state,
 * which plays a sound, flashes the palette and broadcasts cutscene and cheer or victory animation
 * messages. After the flash ends and at least two seconds have passed, it sends LevelCompleted and
 * either resets the scene or leaves the stage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor.Obstacle;
using Paris.Game.Controller;
using Paris.Game.Data;
using Paris.Game.Effects;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.System;
using Paris.System.FSM;
using Paris.System.Input;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Paris.Game.Actor.Objects;

public class ChallengeEnd : Actor2d, IPlayerActivationTarget
{
    private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

    public const float ACTIVATION_SUMMON_WAIT = 0.28f;

    public const float ACTIVATION_STOP_PARTICLE_WAIT = 0.32f;

    /// <summary>
    /// Player seen by the detection body since the last Idle tick. OnCollision sets it and
    /// StateIdle clears it on every tick, so it never holds more than one frame's detection.
    /// </summary>
    private Player _detectedPlayer;

    /// <summary>
    /// Player that triggered activation, kept so the Activated state can log its type. Reset clears
    /// it.
    /// </summary>
    private Player _player;

    /// <summary>
    /// Separate body that overlaps players. The overridden Active, Position and CollisionBox
    /// setters below keep it in step with this actor.
    /// </summary>
    private DetectionComponent _detectionComponent;

    private PaletteFlashFX _paletteFlashFX = new PaletteFlashFX();

    private ParticleFX _idleParticleFX = new ParticleFX();

    private ParticleFX _activatedParticleFX = new ParticleFX();

    [Category("Class")]
    [Description("Action text to display when near as Squire.")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Static)]
    public LocID ActionTextSquire { get; set; } = new LocID();


    [Category("Class")]
    [Description("Action text to display when near as Paladin.")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Static)]
    public LocID ActionTextPaladin { get; set; } = new LocID();


    [Category("Sounds")]
    [Description("")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Static)]
    public SoundID ActivateSound { get; set; } = new SoundID();


    [Category("Class")]
    [Description("Offset to spawn the particle effects")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Static)]
    public Vector3 ParticleSummonOffset { get; set; }

    [ParticlePath]
    [Category("Class")]
    [Description("Path for the particle system project (when Idle)")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Static)]
    public string IdleParticlePath { get; set; } = "";


    [ParticlePath]
    [Category("Class")]
    [Description("Path for the particle system project (when Activated)")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Static)]
    public string ActivateParticlePath { get; set; } = "";


    [Category("Class")]
    [Description("Offset to display action indicator when near.")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Static)]
    public Vector2 ActionOffset { get; set; }


    [Category("Instance")]
    [Description("Is the action indicator flipped to the left for this instance?")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
    public bool ActionIndicatorFlippedToLeft { get; set; }


    /// <summary>
    /// Switching the object off also switches off the detection body.
    /// </summary>
    public override bool Active {
        get {
            return base.Active;
        }
        set {
            base.Active = value;
            _detectionComponent.Active = value;
        }
    }


    public override Vector3 Position {
        get {
            return base.Position;
        }
        set {
            base.Position = value;
            _detectionComponent.Position = Position;
        }
    }


    /// <summary>
    /// The collision box doubles as the detection zone, so resizing one resizes the other.
    /// </summary>
    public override Rectangle CollisionBox {
        get {
            return base.CollisionBox;
        }
        set {
            base.CollisionBox = value;
            _detectionComponent.DetectionZone = CollisionBox;
        }
    }


    public ChallengeEnd()
    {
        _detectionComponent = new DetectionComponent(this);
    }


    /// <summary>
    /// Squire gets the Squire text, and any other player type gets the Paladin text.
    /// </summary>
    public LocID GetActionText(Player player)
    {
        if (!(player is Squire)) {
            return ActionTextPaladin;
        }
        return ActionTextSquire;
    }


    public Vector2 GetActionPosition(Player player, bool flippedToLeft)
    {
        return Position.ToVector2() + ActionOffset.InvertFacing(!flippedToLeft);
    }


    public bool IsActionIndicatorFlippedToLeft(Player player)
    {
        return ActionIndicatorFlippedToLeft;
    }


    /// <summary>
    /// Only a non-null player with control may activate, and only while the FSM is in Idle (index
    /// 0). In Disabled, Activated or ActivationFinished this returns false.
    /// </summary>
    public bool CanActivate(Player player)
    {
        if (player != null && player.HasControl) {
            return _fsm.IsInState(0);
        }
        return false;
    }


    /// <summary>
    /// CanActivate is checked again here, so a second call after the switch to Activated does
    /// nothing.
    /// </summary>
    public void Activate(Player player)
    {
        if (CanActivate(player)) {
            AudioManager.Singleton.PlaySound(ActivateSound);
            _player = player;
            _fsm.ChangeState(1);
        }
    }


    /// <summary>
    /// Each particle effect gets its project path before its own Init, and its emitters are stopped
    /// right after, so nothing emits until Idle's Enter step starts the idle effect.
    /// </summary>
    public override void Init()
    {
        base.Init();
        _paletteFlashFX.Init();
        _detectionComponent.Init();
        _idleParticleFX.ParticleSystemProjectPath = IdleParticlePath;
        _idleParticleFX.Init();
        _idleParticleFX.StopEmitters();
        _activatedParticleFX.ParticleSystemProjectPath = ActivateParticlePath;
        _activatedParticleFX.Init();
        _activatedParticleFX.StopEmitters();
    }


    public override void Uninit()
    {
        base.Uninit();
        _detectionComponent.Uninit();
        _idleParticleFX.Uninit();
        _activatedParticleFX.Uninit();
    }


    /// <summary>
    /// The main body is static and tests against no collision flags, which leaves detection to the
    /// child body. The detection zone is copied from the collision box again once the body exists.
    /// </summary>
    public override void CreateBody()
    {
        base.CreateBody();
        if (BodyComponent != null) {
            BodyComponent.CollisionType = CollisionFlag.Static;
            BodyComponent.CollisionMask = CollisionFlag.None;
            BodyComponent.PlayfieldType = PlayfieldFlag.Player | PlayfieldFlag.HunterFoe | PlayfieldFlag.AlwaysSnapToLane01;
            _detectionComponent.DetectionZone = CollisionBox;
        }
    }


    /// <summary>
    /// The indices 0 to 3 used with _fsm in this class line up with the States enum, which lists
    /// the states in the same order they are added here.
    /// </summary>
    protected override void AddStates()
    {
        base.AddStates();
        _fsm.AddState(StateIdle);
        _fsm.AddState(StateActivated);
        _fsm.AddState(StateActivationFinished);
        _fsm.AddState(StateDisabled);
    }


    /// <summary>
    /// Clears both player references and silences both effects, then forces the FSM back to Idle.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        _paletteFlashFX.Reset();
        _detectionComponent.Reset();
        _detectedPlayer = null;
        _player = null;
        _idleParticleFX.Reset();
        _idleParticleFX.StopEmitters();
        _activatedParticleFX.Reset();
        _activatedParticleFX.StopEmitters();
        _fsm.SetState(0);
    }


    /// <summary>
    /// True only when a MainHUD is active and the collected pickups have reached the required
    /// count. For example, 5 of 5 or 6 of 5 enables the pad, while 4 of 5 or having no MainHUD
    /// disables it.
    /// </summary>
    public bool CheckIfLaunchPadEnabled()
    {
        MainHUD hud = Scene2d.Active?.HUD as MainHUD;
        return hud != null && !(hud.ChallengeOverallPickupsCollected < hud.ChallengeOverallPickupsRequired);
    }


    public override void Render()
    {
        base.Render();
        _idleParticleFX.Render();
        _activatedParticleFX.Render();
        _paletteFlashFX.Render(base.Animator, 1, GetRenderPriority());
    }


    /// <summary>
    /// Both effects follow the actor on every tick and sit at Position plus ParticleSummonOffset.
    /// </summary>
    public override void Tick(float deltaTime)
    {
        base.Tick(deltaTime);
        _paletteFlashFX.Tick(deltaTime);
        _idleParticleFX.Position = Position + ParticleSummonOffset;
        _idleParticleFX.Tick(deltaTime);
        _activatedParticleFX.Position = Position + ParticleSummonOffset;
        _activatedParticleFX.Tick(deltaTime);
    }


    public override void RenderEditor()
    {
        base.RenderEditor();
        if (base.Selected) {
            Renderer.Singleton.DrawDot((Position + ParticleSummonOffset).ToVector2(), Color.Red);
        }
    }


    /// <summary>
    /// A contact counts only if it is between the detection body and a Player, and only if the
    /// player's Y is at most the zone's world top Y plus 2. With the top at 100, a player at Y 102
    /// is detected and one at Y 103 is not. Every collision returns true.
    /// </summary>
    public override bool OnCollision(RigidBody childBody, RigidBody otherBody)
    {
        if (childBody == _detectionComponent.BodyComponent && otherBody.Owner is Player) {
            Player player = (Player)otherBody.Owner;
            Rectangle collisionAtWorldPos = childBody.GetCollisionAtWorldPos();
            if (player.Position.Y <= collisionAtWorldPos.Y + 2) {
                _detectedPlayer = player;
            }
        }
        return true;
    }


    public void StateIdle(FSM.StateStep stateStep, float deltaTime)
    {
        switch (stateStep)
        {
            case FSM.StateStep.Enter:
                _idleParticleFX.StartEmitters();
                this.PlayAnimation("Enabled");
                _log.Info("Challenge end {0} lit", Name);
                break;
            case FSM.StateStep.Tick:
                // Losing the pickup requirement darkens the end point (Disabled, index 3) before
                // any player is considered.
                if (!CheckIfLaunchPadEnabled()) {
                    _fsm.ChangeState(3);
                    break;
                }
                // The player is registered again on every tick it stays detected. The detection is
                // then dropped, so the next collision pass must report it again.
                if (_detectedPlayer != null && CanActivate(_detectedPlayer)) {
                    _detectedPlayer.AddActivationTarget(this);
                }
                _detectedPlayer = null;
                break;
            case FSM.StateStep.Exit:
                _idleParticleFX.StopEmitters();
                break;
            case FSM.StateStep.Init:
            case FSM.StateStep.Uninit:
                break;
        }
    }


    public void StateActivated(FSM.StateStep stateStep, float deltaTime)
    {
        switch (stateStep)
        {
            case FSM.StateStep.Enter:
                this.PlayAnimation("Enabled");
                _log.Info("Challenge end {0} activated by the {1}", Name, _player.GetType().Name);
                _paletteFlashFX.Start(PaletteFlashAnimation.ACTIVATION);
                // Every object is told a cutscene is starting. Then the Squire is asked to loop
                // Cheer and the Paladin to loop Victory, each only if that player is active.
                SendMessageAll(GameMessageType.CutsceneStart);
                SendMessageAll(GameMessageType.CutscenePlayerAnimationRequested, new CutscenePlayerAnimationRequestedMessageInfo {
                    PlayerType = PlayerType.Squire,
                    OnlyIfActive = true,
                    AnimationName = "Cheer",
                    ShouldLoop = true
                });
                SendMessageAll(GameMessageType.CutscenePlayerAnimationRequested, new CutscenePlayerAnimationRequestedMessageInfo {
                    PlayerType = PlayerType.Paladin,
                    OnlyIfActive = true,
                    AnimationName = "Victory",
                    ShouldLoop = true
                });
                _localTimer = 0f;
                break;
            case FSM.StateStep.Tick:
                _localTimer += deltaTime;
                // Moves on to ActivationFinished (index 2) once the palette flash is over and at
                // least 2 seconds have passed. A 1.5 second flash still waits until 2 seconds,
                // while a 3 second flash waits until the flash ends.
                if (!_paletteFlashFX.Active && _localTimer >= 2f) {
                    _fsm.ChangeState(2);
                }
                break;
            case FSM.StateStep.Init:
            case FSM.StateStep.Exit:
            case FSM.StateStep.Uninit:
                break;
        }
    }


    public void StateActivationFinished(FSM.StateStep stateStep, float deltaTime)
    {
        switch (stateStep)
        {
            case FSM.StateStep.Enter:
                // After LevelCompleted is broadcast, a Scene2d context is flagged to reset. A
                // Stage context goes back to the main menu only outside Challenge mode; in
                // Challenge mode nothing more happens here.
                SendMessageAll(GameMessageType.LevelCompleted);
                if (ContextManager.Singleton.CurrentContext is Scene2d) {
                    Scene2d.Active.ShouldReset = true;
                }
                else if (ContextManager.Singleton.CurrentContext is Stage && GameInfo.Singleton.CurrentGameMode != GameMode.Challenge) {
                    ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextMainMenu);
                }
                break;
            case FSM.StateStep.Init:
            case FSM.StateStep.Tick:
            case FSM.StateStep.Exit:
            case FSM.StateStep.Uninit:
                break;
        }
    }


    public void StateDisabled(FSM.StateStep stateStep, float deltaTime)
    {
        switch (stateStep)
        {
            case FSM.StateStep.Enter:
                this.PlayAnimation("Disabled");
                _log.Info("Challenge end {0} dark", Name);
                break;
            case FSM.StateStep.Tick:
                // Goes back to Idle (index 0) as soon as the pickup requirement is met again.
                if (CheckIfLaunchPadEnabled()) {
                    _fsm.ChangeState(0);
                }
                break;
            case FSM.StateStep.Init:
            case FSM.StateStep.Exit:
            case FSM.StateStep.Uninit:
                break;
        }
    }


    private enum States
    {
        Idle,
        Activated,
        ActivationFinished,
        Disabled
    }
}
