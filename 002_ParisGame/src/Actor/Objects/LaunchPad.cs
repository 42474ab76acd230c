/*
 * A floor pad that summons the Paladin for a Squire standing on it. A detection component mirrors
 * the pad's activity, position and box and reports a Squire each frame through OnCollision. While
 * Idle, the pad offers itself as an activation target to that Squire, or switches to Disabled if
 * no player has Paladin HP or a living Paladin is controlled or within PaladinDetectionRadius. On
 * activation it waits briefly, then either teleports the existing Paladin out and back in at the
 * summon point or asks the Stage to summon one, and the Squire jumps in. Once the teleport ends,
 * it goes Disabled until the enabling check passes again.
 */
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor.Obstacle;
using Paris.Game.Effects;
using Paris.Game.Levels;
using Paris.System.FSM;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using System.Linq;

namespace Paris.Game.Actor.Objects
{
    public class LaunchPad : Actor2d, IPlayerActivationTarget
    {
        /// <summary>
        /// Seconds after activation before the Paladin is looked up or summoned.
        /// </summary>
        public const float ACTIVATION_SUMMON_WAIT = 0.28f;
        /// <summary>
        /// Seconds after activation before the activation particles stop emitting.
        /// </summary>
        public const float ACTIVATION_STOP_PARTICLE_WAIT = 0.32f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Prefab)]
        [Category("Class")]
        [Description("Action text to display when near.")]
        public LocID ActionText { get; set; } = new LocID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Prefab)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ActivateSound { get; set; } = new SoundID();

        [ParticlePath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Prefab)]
        [Category("Class")]
        [Description("Path for the particle system project (when Idle)")]
        public string IdleParticlePath { get; set; } = "";
        [ParticlePath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Prefab)]
        [Category("Class")]
        [Description("Path for the particle system project (when Activated)")]
        public string ActivateParticlePath { get; set; } = "";


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Prefab)]
        [Category("Class")]
        [Description("Detection radius for paladin")]
        public float PaladinDetectionRadius { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Prefab)]
        [Category("Class")]
        [Description("Detection radius for paladin")]
        public Vector3 PaladinSummonOffset { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Prefab)]
        [Category("Class")]
        [Description("Offset to display action indicator when near.")]
        public Vector2 ActionOffset { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Is the action indicator flipped to the left for this instance?")]
        public bool ActionIndicatorFlippedToLeft { get; set; }

        private enum States
        {
            Idle,
            Activated,
            Disabled
        }

        private PaletteFlashFX _paletteFlashFX = new PaletteFlashFX();

        /// <summary>
        /// Paladin being moved by the current activation; cleared on entering Activated.
        /// </summary>
        private Paladin _paladin;
        /// <summary>
        /// Squire seen on the pad during the last collision pass; consumed and cleared by each Idle
        /// tick.
        /// </summary>
        private Squire _detectedSquire;
        /// <summary>
        /// Squire that activated the pad; TeleportPaladinToLaunchPad needs it set.
        /// </summary>
        private Squire _squire;

        private DetectionComponent _detectionComponent;

        private ParticleFX _idleParticleFX = new ParticleFX();
        private ParticleFX _activatedParticleFX = new ParticleFX();

        public LaunchPad()
        {
            // Built in the constructor because the Active, Position and CollisionBox setters
            // forward to it without a null check and can run before Init.
            _detectionComponent = new DetectionComponent(this);
        }

        public override bool Active
        {
            get => base.Active;
            set
            {
                base.Active = value;
                _detectionComponent.Active = value;
            }
        }


        public override Vector3 Position
        {
            get => base.Position;
            set
            {
                base.Position = value;
                _detectionComponent.Position = Position;
            }
        }

        public override Rectangle CollisionBox
        {
            get => base.CollisionBox;
            set
            {
                base.CollisionBox = value;
                _detectionComponent.DetectionZone = CollisionBox;
            }
        }

        public LocID GetActionText(Player player)
        {
            return ActionText;
        }

        public Vector2 GetActionPosition(Player player, bool flippedToLeft)
        {
            // ActionOffset has its facing inverted depending on the flippedToLeft flag before it
            // is added to the pad's position.
            return this.Position.ToVector2() + ActionOffset.InvertFacing(!flippedToLeft);
        }

        public bool IsActionIndicatorFlippedToLeft(Player player)
        {
            return ActionIndicatorFlippedToLeft;
        }

        public bool CanActivate(Player player)
        {
            // Requires a Squire that has control and Paladin HP above zero, with the pad in Idle.
            return player is Squire && player is Squire squire && squire.HasControl && squire.Status.PaladinHP > 0 && _fsm.IsInState((byte)States.Idle);
        }

        public void Activate(Player player)
        {
            if (CanActivate(player))
            {
                AudioManager.Singleton.PlaySound(ActivateSound);
                // Remembered so the summon sequence knows whose facing to copy and who jumps into
                // the Paladin.
                _squire = ((Squire)player);
                _fsm.ChangeState((byte)States.Activated);
            }
        }

        public override void Init()
        {
            base.Init();
            _paletteFlashFX.Init();

            _detectionComponent.Init();

            // The path must be set before Init. Emitters are stopped right away so that only the
            // state machine starts them.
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

        public override void CreateBody()
        {
            base.CreateBody();
            if (BodyComponent != null)
            {
                BodyComponent.CollisionType = CollisionFlag.Scenery;
                BodyComponent.CollisionMask = CollisionFlag.None;
                BodyComponent.PlayfieldType = PlayfieldFlag.Actor;
                // Keeps the detection zone equal to the pad's collision box once the body exists.
                _detectionComponent.DetectionZone = CollisionBox;

            }
        }

        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateIdle));
            _fsm.AddState(new FSM.State(StateActivated));
            _fsm.AddState(new FSM.State(StateDisabled));
        }

        public override void Reset()
        {
            base.Reset();
            _paletteFlashFX.Reset();
            _detectionComponent.Reset();
            _detectedSquire = null;
            _squire = null;
            _paladin = null;

            _idleParticleFX.Reset();
            _idleParticleFX.StopEmitters();

            _activatedParticleFX.Reset();
            _activatedParticleFX.StopEmitters();

            // Stopping both emitters above and setting Idle afterwards means Idle's Enter restarts
            // only the idle particles.
            _fsm.SetState((byte)States.Idle);
        }

        public bool CheckIfLaunchPadEnabled()
        {
            // Stays true when there are no players at all, so an empty scene also disables the
            // pad.
            bool allPlayersDead = true;
            foreach(var player in Scene2d.Active.GetGameObjectsOfType<Player>())
            {
                if(player.Status != null && player.Status.PaladinHP > 0)
                {
                    allPlayersDead = false;
                }
            }

            if(allPlayersDead)
            {
                return false;
            }

            //if this launchpad detects a paladin that is alive and controlling (by Squire or via AI), then disable activation
            foreach (var paladin in Scene2d.Active.GetGameObjectsOfType<Paladin>())
            {
                if(paladin.HP > 0)
                {
                    // A living Paladin blocks the pad if it has control or its world collision box
                    // touches the circle of PaladinDetectionRadius around the pad.
                    if (paladin.HasControl || paladin.BodyComponent.GetCollisionAtWorldPos().IntersectsCircle(Position2D, PaladinDetectionRadius))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public override void Render()
        {
            base.Render();

            _idleParticleFX.Render();
            _activatedParticleFX.Render();

            _paletteFlashFX.Render(Animator, 1, 0);
        }


        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _paletteFlashFX.Tick(deltaTime);

            // Both particle systems follow the summon point on every tick, whether or not they are
            // emitting.
            _idleParticleFX.Position = this.Position + PaladinSummonOffset;
            _idleParticleFX.Tick(deltaTime);

            _activatedParticleFX.Position = this.Position + PaladinSummonOffset;
            _activatedParticleFX.Tick(deltaTime);
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            if (Selected)
            {
                // Editor aid: the detection circle and the summon point are drawn in red when the
                // pad is selected.
                Renderer.Singleton.DrawCircle(Position2D, PaladinDetectionRadius, Color.Red);
                Renderer.Singleton.DrawDot((this.Position + PaladinSummonOffset).ToVector2(), Color.Red);
            }
        }

        public override bool OnCollision(RigidBody childBody, RigidBody otherBody)
        {
            if (childBody == _detectionComponent.BodyComponent)
            {
                if (otherBody.Owner is Squire squire)
                {
                    Rectangle box = childBody.GetCollisionAtWorldPos();
                    // The Squire only counts if its Y is at most 2 units below the top edge of the
                    // detection box.
                    if (squire.Position.Y <= box.Y + 2)
                    {
                        _detectedSquire = squire;
                    }
                }
            }
        

            return true;
        }

        private void TeleportPaladinToLaunchPad()
        {
            // The Paladin appears at the summon point facing the same way as the activating
            // Squire.
            _paladin.TeleportTo(Position + PaladinSummonOffset);
            _paladin.TeleportIn();
            _paladin.HorizontalFlipped = _squire.HorizontalFlipped;

            // The Squire mounts only if both are alive after the teleport.
            if(!_paladin.IsDead && !_squire.IsDead)
            {
                _squire.JumpInPaladin(_paladin);
            }
        }

        public void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _idleParticleFX.StartEmitters();

                    PlayAnimation("Enabled");
                    break;

                case FSM.StateStep.Tick:
                    // The enabling check runs before the Squire check, so a blocked pad never
                    // offers activation.
                    if(!CheckIfLaunchPadEnabled())
                    {
                        _fsm.ChangeState((byte)States.Disabled);
                    }
                    else if(_detectedSquire != null && CanActivate(_detectedSquire))
                    {
                        _detectedSquire.AddActivationTarget(this);
                    }
                    // Cleared every tick, so the Squire must be detected again on the next
                    // collision pass to stay a target.
                    _detectedSquire = null;
                    break;

                case FSM.StateStep.Exit:
                    _idleParticleFX.StopEmitters();
                    break;
            }
        }

        public void StateActivated(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayAnimation("Enabled");
                    _paletteFlashFX.Start(PaletteFlashAnimation.ACTIVATION);

                    _paladin = null;

                    // The timer counts from activation for both the particle stop and the summon
                    // wait.
                    _localTimer = 0;
                    _activatedParticleFX.StartEmitters();

                    SendMessage(Scene2d.Active.HUD, GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(Data.TutorialType.LaunchPad));

                    break;

                case FSM.StateStep.Tick:
                    _localTimer += deltaTime;
                    if (_localTimer >= ACTIVATION_STOP_PARTICLE_WAIT)
                    {
                        // Called on every tick once the stop time has passed.
                        _activatedParticleFX.StopEmitters();
                    }


                    if (_paladin == null)
                    {
                        //wait for the summon time to proceed
                        if (_localTimer < ACTIVATION_SUMMON_WAIT)
                        {
                            // Until 0.28 s have passed nothing is looked up; the particle stop
                            // above still runs.
                            break;
                        }

                        //find paladin that exists in the Scene2d (may already be summoned)
                        var paladins = Scene2d.Active.GetGameObjectsOfType<Paladin>();
                        // Only the first Paladin in the scene is used.
                        var paladinCurrent = paladins.FirstOrDefault();

                        if (paladinCurrent != null)
                        {
                            _paladin = paladinCurrent;
                            // The existing Paladin first teleports out; the teleport-in happens on
                            // a later tick, once its animation finishes.
                            _paladin.TeleportOut();
                        }
                        else if (ContextManager.Singleton.CurrentContext is Stage stage)
                        {
                            // Without a Paladin in the scene, the Stage summons one at the summon
                            // point and it is brought in right away.
                            stage.SummonPaladin(Position + PaladinSummonOffset);
                            _paladin = stage.Paladin;
                            TeleportPaladinToLaunchPad();
                        }


                        if (_paladin == null)
                        {
                            // Neither lookup nor summon produced a Paladin, so activation ends.
                            _fsm.ChangeState((byte)States.Disabled);
                        }
                    }
                    else if(_paladin.IsTeleporting)
                    {
                        // Waits for the teleport-out animation to finish. Example: an existing
                        // Paladin is found at 0.28 s, plays its teleport-out animation, and on the
                        // tick it finishes it is moved to the pad and teleported in.
                        if(_paladin.IsTeleportingOut)
                        {
                            if(_paladin.Animator.Finished)
                            {
                                TeleportPaladinToLaunchPad();
                            }
                        }
                    }
                    else
                    {
                        // The Paladin is no longer teleporting, so the sequence is over. Disabled
                        // holds until the enabling check passes again, for example once the
                        // Paladin dies or leaves the radius without control.
                        _fsm.ChangeState((byte)States.Disabled);
                    }

                    break;

                case FSM.StateStep.Exit:
                    _activatedParticleFX.StopEmitters();
                    break;
            }
        }

        public void StateDisabled(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayAnimation("Disabled");
                    break;

                case FSM.StateStep.Tick:
                    if (CheckIfLaunchPadEnabled())
                    {
                        _fsm.ChangeState((byte)States.Idle);
                    }
                    break;
            }
        }
    }
}
