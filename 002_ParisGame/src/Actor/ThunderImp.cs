/*
 * Implements a flying enemy that patrols sideways from its initial X and strikes straight down
 * with lightning when the target is horizontally beneath it. PostTick turns the patrol at its
 * limits and arms an attack by stopping and setting the cooldown _attackTimer and the wind-up
 * _pauseTimer. Tick counts these down and starts the Attack animation, whose "Shoot" message
 * builds a lightning column from pooled FX and raycasts it against players; AnimationFinished then
 * resumes the patrol. StartingPositionOffset moves the spawn at run time but only the drawing and
 * selection box in the editor.
 */
using Paris.Damage;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Effects;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Microsoft.Xna.Framework;
using System;
using System.ComponentModel;
using Paris;
using Paris.Engine;

namespace Paris.Game.Actor
{
    public class ThunderImp : Enemy
    {
        static readonly Vector3 ThunderSpawnOffset = new Vector3(0f, 8f, 0f);

        #region Consts
        /// <summary>
        /// Heights of the big and small FX segments used to fill the column from the impact point
        /// up to the imp.
        /// </summary>
        const int LIGHTNING_BIG_HEIGHT = 32;
        const int LIGHTNING_SMALL_HEIGHT = 16;
        const string LIGHTNING_FX_PROJECT_TEMPLATE = @"FX\ThunderImpFX";
        #endregion

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("LightningStrike");

        protected float _attackTimer;
        protected ThunderImp.TargetLocation _previousTargetLocation;
        
        protected int _movementRange;
        protected Rectangle _movementRect;
        /// <summary>
        /// Null means no wind-up is pending; a value is the time left before Attack starts.
        /// </summary>
        protected float? _pauseTimer = 0f;

        public ThunderImp()
        {
            DetectionWidth = 16f;
            ShootDelay = 2f;
            AttackPauseDuration = 0.25f;
            MovementRange = 64;
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.INSTANCE)]
        [Category("Instance")]
        [Description("Shoot Delay")]
        public float ShootDelay { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Class")]
        [Description("Pause duration before attacking")]
        public float AttackPauseDuration { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Class")]
        [Description("Width of the attack detection zone")]
        public float DetectionWidth { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.INSTANCE)]
        [Category("Instance")]
        [Description("Movement range")]
        public int MovementRange { 
            get 
            {
                return _movementRange;
            } 
            set 
            {
                // The movement rectangle depends on the range, so it is rebuilt on every change.
                _movementRange = value;
                ComputeMovementRect();
            } 
        }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.INSTANCE)]
        [Category("Instance")]
        [Description("Starting position offset")]
        public int StartingPositionOffset { get; set; }

        public override void Init()
        {
            base.Init();

            _canThink = false;
            _pushback.CanPushbackBeMirrored = false;
            // The lightning's damage cannot be blocked.
            _weaponDamageInfo.CanBeBlocked = false;

            // Prepares a pool of 3 objects of the lightning FX template, which each strike draws
            // from.
            GameObjectPoolManager.Singleton.AddPool(LIGHTNING_FX_PROJECT_TEMPLATE, 3);
        }
        
        public override void Reset()
        {
            base.Reset();

            // Shifts the spawn only in play; in the editor, Render and GetSelectionZone apply the
            // offset for display alone.
            if(!ContextManager.Singleton.EditorMode)
                Position += Vector3.Right * StartingPositionOffset;

            _attackTimer = 0f;
            _pauseTimer = null;

            if (BodyComponent != null)
            {
                BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, 0f, 0f);
                BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, 0, 0f), IsFacingRight);
            }

            ComputeMovementRect();

            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                ShootDelay = 0f;
                AttackPauseDuration = 0f;
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // The cooldown does not run during the wind-up or the Attack animation. Example: with
            // ShootDelay 2 and pause .25, Attack starts .25 s after arming, and the next strike
            // can come only after 2 more seconds counted once Attack has ended.
            if (!(IsDead || IsFrozen))
            {
                if (_pauseTimer != null)
                {
                    _pauseTimer -= deltaTime;
                    if (_pauseTimer <= 0f)
                    {
                        PlayAnimation("Attack", false);
                        _pauseTimer = null;
                    }
                }
                else if (Animator.CurrentAnimationName != "Attack")
                    _attackTimer -= deltaTime;
            }
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);

            if (BodyComponent != null && CanDoBehavior())
            {
                if (_pauseTimer == null)
                {
                    // Patrols X from InitialPosition.X to InitialPosition.X + MovementRange.
                    // Example: start 100 and range 64 turn it at above 164 facing right and below
                    // 100 facing left. This is skipped during the wind-up so the stop below holds.
                    if ((IsFacingRight && Position.X > InitialPosition.X + MovementRange) || (!IsFacingRight && Position.X < InitialPosition.X))
                    {
                        HorizontalFlipped = !HorizontalFlipped;
                        BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, 0f, 0f), IsFacingRight);
                    }
                }
                
                _target = GetTarget();

                // Arms the attack only when the cooldown is spent and a target is within
                // DetectionWidth/2 horizontally.
                if (_attackTimer <= 0f && _target != null && GetTargetLocation() == TargetLocation.IsUnder)
                {
                    _attackTimer = ShootDelay;
                    _pauseTimer = AttackPauseDuration;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                }
            }
        }

        public override void Render()
        {
            if (ContextManager.Singleton.EditorMode)
            {
                // Draws at the future start position and moves back; each assignment also rebuilds
                // the movement rectangle through the Position setter.
                Position += Vector3.Right * StartingPositionOffset;
                Animator.Render(GetRenderPriority());
                Position -= Vector3.Right * StartingPositionOffset;
            }
            else
                base.Render();
        }

        protected enum TargetLocation { None, IsLeft, IsRight, IsUnder }

        /// <summary>
        /// Compares X only. Example: imp at 200 and width 16 give IsUnder for targets from 192 to
        /// 208; 209 gives IsRight.
        /// </summary>
        TargetLocation GetTargetLocation()
        {
            if (_target == null)
                return TargetLocation.None;

            if (_target.Position.X > Position.X + DetectionWidth * .5f)
                return TargetLocation.IsRight;
            if (_target.Position.X < Position.X - DetectionWidth * .5f)
                return TargetLocation.IsLeft;

            return TargetLocation.IsUnder;
        }

        public override Rectangle GetSelectionZone()
        {
            if (ContextManager.Singleton.EditorMode)
            {
                var zone = base.GetSelectionZone();
                // Moves the editor selection box by the same offset as the drawn sprite.
                zone.Offset(StartingPositionOffset, 0);
                return zone;
            }

            return base.GetSelectionZone();
        }

        public override void RenderEditor()
        {
            base.RenderEditor();
        }

        void ComputeMovementRect()
        {
            Rectangle sprRect = Animator.GetCurrentFrameRect();
            // Spans the range plus one sprite width, with the sprite's bottom at the position.
            // Example: sprite 16x24, range 64, position (100,50) give X 92, Y 26, width 80, height
            // 24.
            _movementRect = new Rectangle(-sprRect.Width / 2, -sprRect.Height, MovementRange + sprRect.Width, sprRect.Height);
            _movementRect.Offset(Position2D.ToPoint());
        }

        public override Vector3 Position
        {
            get 
            {
                return base.Position;
            }
            set 
            {
                base.Position = value;
                ComputeMovementRect();
            }
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if (messageName == "Shoot")
            {
                // Strikes, with sound, FX and damage, only when the imp is visible on screen.
                if (IsVisibleOnScreen)
                {
                    AudioManager.Singleton.PlaySound(ShootSound);
                    // Casts 666 units straight down against LAYER3 and half-height terrain tiles
                    // with the TERRAIN mask to find the ground.
                    var lightningraycast = new RayCastInfo(Position2D, Position2D.Offset(0f, 666f), PlayfieldFlag.LAYER3 | PlayfieldFlag.TERRAIN_HALF, CollisionFlag.TERRAIN);
                    Vector2 impactPosition;
                    if (!Scene2d.Active.CollisionManager.RayCast(lightningraycast, out impactPosition))
                    {
                        // With no hit, the bolt ends below the imp at the bottom of the collision
                        // layer bounds.
                        impactPosition.X = Position2D.X;
                        impactPosition.Y = Scene2d.Active.Playfield.GOLayer.CollisionLayerBounds.Bottom;
                    }

                    var distance = impactPosition.Y - Position2D.Y;
                    // Whole big segments first, then small ones rounded up to cover the rest.
                    // Example: distance 90 gives 2 big (64) and ceil(26 / 16) = 2 small, covering
                    // 96.
                    int bigHeightCount = (int)Math.Floor(distance / LIGHTNING_BIG_HEIGHT);
                    int smallHeightCount = (int)Math.Ceiling((distance - bigHeightCount * LIGHTNING_BIG_HEIGHT) / LIGHTNING_SMALL_HEIGHT);

                    var impactVectPosition = impactPosition.ToVector3();

                    // Stacks small segments from the impact point upward, then the big ones above
                    // them.
                    for (int i = 0; i < smallHeightCount; ++i)
                    {
                        ((FX)GameObjectPoolManager.Singleton.SpawnObject(LIGHTNING_FX_PROJECT_TEMPLATE, impactVectPosition)).Animator.CurrentAnimationName = "Lightningsmall";
                        impactVectPosition -= Vector3.Up * LIGHTNING_SMALL_HEIGHT;
                    }

                    for (int i = 0; i < bigHeightCount; ++i)
                    {
                        ((FX)GameObjectPoolManager.Singleton.SpawnObject(LIGHTNING_FX_PROJECT_TEMPLATE, impactVectPosition)).Animator.CurrentAnimationName = "Lightningbig";
                        impactVectPosition -= Vector3.Up * LIGHTNING_BIG_HEIGHT;
                    }

                    // Casts an actor-only ray along the bolt; impactPosition is overwritten with
                    // the actor hit point.
                    var actorRaycast = new RayCastInfo(Position2D, impactPosition, PlayfieldFlag.NONE, CollisionFlag.ACTOR);
                    RigidBody rb;
                    if (Scene2d.Active.CollisionManager.RayCast(actorRaycast, out impactPosition, out rb))
                        if (rb?.Owner is Player player)
                        {
                            // Only a body owned by a Player takes damage, from the single body the
                            // ray reports; the attack is then refreshed for the next strike.
                            player.ApplyAttackDirect(this.Position, _weaponDamageInfo);
                            _weaponDamageInfo.RefreshAttack(false);
                        }
                }
            }
        }

        public override void AnimationFinished()
        {
            if (Animator.CurrentAnimationName == "Attack")
            {
                // Ends the attack by going back to idle and restoring the walking limit for the
                // current facing.
                PlayAnimation(GetIdleAnimName(), false);
                BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, 0f, 0f), IsFacingRight);
            }
        }

        public override string GetIdleAnimName()
        {
            return "Fly";
        }

        public override string GetDeathAnimName()
        {
            return GetIdleAnimName();
        }
    }
}
