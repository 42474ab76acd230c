namespace Paris.Game.Actor
{
    using Engine;
    using Engine.Scene;
    using Engine.Context;
    using Engine.Data;
    using Microsoft.Xna.Framework;
    using Engine.Physic;
    using Engine.Graphics;
    using Damage;
    using global::System;
    using global::System.ComponentModel;

    /// <summary>
    /// Spider
    /// </summary>
    public class Spider : Crawler
    {
        /// <summary>
        /// Maximum duration of the fall
        /// </summary>
        private const float FALL_MAX_DURATION = .2f;

        /// <summary>
        /// Attack timer
        /// </summary>
        private float _attackTimer;

        /// <summary>
        /// Y value when starting to dive
        /// </summary>
        private float _diveStartY;

        /// <summary>
        /// Whether the spider has stopped diving
        /// </summary>
        private bool _diveStopped;

        /// <summary>
        /// Whether the return is a fast one
        /// </summary>
        private bool _fastReturn;

        /// <summary>
        /// Cooldown timer for the post-hit evasion
        /// </summary>
        private float _postHitEvasionTimer;

        /// <summary>
        /// Whether the spider should evade after being hit
        /// </summary>
        private bool _postHitEvade;

        /// <summary>
        /// Whether the evasion goes toward the right
        /// </summary>
        private bool _postHitEvadeTowardRight;

        /// <summary>
        /// Timer for the walk speed-up
        /// </summary>
        private float _walkSpeedUpTimer;


        /// <summary>
        /// States of the spider
        /// </summary>
        private enum SpiderStates
        {
            /// <summary>
            /// Diving
            /// </summary>
            Dive = 11,

            /// <summary>
            /// Returning to ceiling
            /// </summary>
            Return = 12,

            /// <summary>
            /// End
            /// </summary>
            Count = 13
        }

        /// <summary>
        /// Initializes the actor
        /// </summary>
        public Spider()
            : base()
        {
            // The zone is relative to the spider: X from -20 to +20 around it, and 96 units deep,
            // matching the default ClassDiveRange.
            ClassDetectionZone = new Rectangle(-20, 0, 40, 96);
            InstanceDetectionZone = Rectangle.Empty;

            InitialDiveDelay = 1.5f;
            DiveCooldown = 1f;
            DiveAccel = 400f;
            DiveMaxSpeed = 160f;
            ClassDiveRange = 96;
            InstanceDiveRange = 0;

            ReturnDelay = .5f;
            ReturnAccel = 80f;
            ReturnMaxSpeed = 80f;
            
            FastReturnAccel = 1500f;
            FastReturnMaxSpeed = 180f;

            PostHitWalkSpeedUpDuration = 3f;
            PostHitWalkSpeedUpMultiplier = 2.5f;

            WebOffsetY = -8;
        }

        #region Attributes
        /// <summary>
        /// Detection zone
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Zone to detect the player")]
        public Rectangle ClassDetectionZone
        {
            get;
            set;
        }

        /// <summary>
        /// Detection zone
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Zone to detect the player (used if non-empty)")]
        public Rectangle InstanceDetectionZone
        {
            get;
            set;
        }

        /// <summary>
        /// Dive attack delay for the first attack.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Dive attack delay for the first attack.")]
        public float InitialDiveDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Dive attack cooldown (in seconds).
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Cooldown between the last dive attack and being able to do another one.")]
        public float DiveCooldown
        {
            get;
            set;
        }

        /// <summary>
        /// Acceleration of the dive attack
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Acceleration of the dive attack")]
        public float DiveAccel
        {
            get;
            set;
        }

        /// <summary>
        /// Max Speed of the dive attack
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Speed of the dive attack")]
        public float DiveMaxSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// Dive range
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Range of the dive attack")]
        public float ClassDiveRange
        {
            get;
            set;
        }

        /// <summary>
        /// Dive range
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Range of the dive attack (used if non-zero)")]
        public float InstanceDiveRange
        {
            get;
            set;
        }

        /// <summary>
        /// Delay before returning
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Delay before returning after attack reaches its range")]
        public float ReturnDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Return Acceleration
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Acceleration when returning from attack")]
        public float ReturnAccel
        {
            get;
            set;
        }

        /// <summary>
        /// Return Max Speed
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Speed when returning from attack")]
        public float ReturnMaxSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// Fast Return Acceleration
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Acceleration when fast-returning from attack (eg. when hit)")]
        public float FastReturnAccel
        {
            get;
            set;
        }

        /// <summary>
        /// Fast Return Max Speed
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Speed when fast-returning from attack (eg. when hit)")]
        public float FastReturnMaxSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// Vertical offset when creating a new web
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Offset to place the web from the spider")]
        public int WebOffsetY
        {
            get;
            set;
        }

        /// <summary>
        /// Cooldown before next evasion
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Cooldown before next post-hit evasion")]
        public float PostHitEvasionCooldown
        {
            get;
            set;
        }

        /// <summary>
        /// Durartion of the walk speed-up
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Walk speed multiplier during post-hit evasion")]
        public float PostHitWalkSpeedUpDuration
        {
            get;
            set;
        }

        /// <summary>
        /// Walk speed multiplier during post-hit evasion
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Walk speed multiplier during post-hit evasion")]
        public float PostHitWalkSpeedUpMultiplier
        {
            get;
            set;
        }
        #endregion Attributes

        #region Computed Properties
        /// <summary>
        /// Detection zone
        /// </summary>
        public Rectangle DetectionZone
        {
            get
            {
                // An empty instance zone means "use the class zone"; any non-empty one overrides
                // it.
                if (InstanceDetectionZone.IsEmpty)
                {
                    return ClassDetectionZone;
                }
                else
                {
                    return InstanceDetectionZone;
                }
            }
        }

        /// <summary>
        /// Actual dive range
        /// </summary>
        public float DiveRange
        {
            get
            {
                // Zero means "use the class range"; any other value, including a negative one,
                // overrides it.
                if (InstanceDiveRange == 0)
                {
                    return ClassDiveRange;
                }
                else
                {
                    return InstanceDiveRange;
                }
            }
        }

        /// <summary>
        /// Detection zone in position relative to the spider's position
        /// </summary>
        public Rectangle DetectionZoneAtWorldPos
        {
            get
            {
                // The zone is anchored at the spawn Y rather than the current Y, so it stays put
                // while the spider dives or falls.
                return DetectionZone.OffsetExt(new Vector2(Position.X, this.InitialPosition.Y));
            }
        }
        #endregion Computed Properties

        /// <summary>
        /// Initalizes the object
        /// </summary>
        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Add states to its FSM
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new Paris.System.FSM.FSM.State(this.StateDive));
            _fsm.AddState(new Paris.System.FSM.FSM.State(this.StateReturn));
        }

        /// <summary>
        /// Resets the state
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            _timeOffCeiling = 0f;
            _attackTimer = InitialDiveDelay;

            _postHitEvasionTimer = 0f;
            _postHitEvade = false;

            // Vertically flipped means hanging from the ceiling; the dive and return states clear
            // this flag, and leaving the return state sets it again.
            VerticalFlipped = true; // we assume it's spawning on its "ceiling"

            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                // This overwrites the property, so every later dive starts its return as soon as
                // it stops.
                ReturnDelay = 0f;
            }
        }

        /// <summary>
        /// Render method.
        /// </summary>
        public override void Render()
        {
            // The thread is a 1-pixel-wide box from the Y where the dive started down to the
            // spider. Its height is clamped at 0, so nothing is drawn when the spider is above
            // that Y.
            if (_fsm.IsInState((byte)SpiderStates.Dive) ||
                _fsm.IsInState((byte)SpiderStates.Return))
            {
                int yCrankUp = 0;

                Renderer.Singleton.DrawBox(
                    new Rectangle((int)Position.X, (int)_diveStartY + yCrankUp, 1,
                    (int)Math.Ceiling(Math.Max(Position.Y - _diveStartY, 0))),
                    Color.White, GetRenderPriority());
            }

            base.Render();
        }

        /// <summary>
        /// Render debug elements
        /// </summary>
        public override void RenderDebug()
        {
            base.RenderDebug();

            RenderBoxes();
        }

        /// <summary>
        /// Renders the actor in the editor
        /// </summary>
        public override void RenderEditor()
        {
            base.RenderEditor();

            if (Selected)
            {
                RenderBoxes();
            }
        }

        /// <summary>
        /// Renders the Spider's collision boxes.
        /// </summary>
        private void RenderBoxes()
        {
            // In the editor the zone follows the current position. In game it uses the spawn Y, as
            // the detection does.
            Rectangle detectionZone = !ContextManager.Singleton.EditorMode ?
                DetectionZoneAtWorldPos : DetectionZone.OffsetExt(Position);
            // Cyan marks an instance override and red marks the class zone.
            Color color = !InstanceDetectionZone.IsEmpty ? Color.Cyan : Color.Red;

            Renderer.Singleton.DrawRectangle(detectionZone, color);
        }

        /// <summary>
        /// Tick method.
        /// </summary>
        /// <param name="deltaTime">Time elapsed since last frame, in seconds</param>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // The timer keeps running down with no floor, and the evade request expires once it
            // goes negative.
            _postHitEvasionTimer -= deltaTime;

            if (_postHitEvasionTimer < 0f)
            {
                _postHitEvade = false;
            }
        }

        /// <summary>
        /// Hurt callback
        /// </summary>
        /// <param name="damageInfo">Damage info</param>
        /// <returns>wether the monster was hurt by the attack or not</returns>
        public override bool Hurt(DamageInfo damageInfo)
        {
            bool r = base.Hurt(damageInfo);

            if (r)
            {
                var di2 = damageInfo as DamageInfoEx;

                // Evasion only triggers on down attacks, and only after the previous evasion's
                // cooldown has run out.
                if (_postHitEvasionTimer <= 0f &&
                    (di2 != null) && di2.IsDownAttack)
                {
                    _postHitEvade = true;
                    // If the attacker is at least 5 units away horizontally, there is a 70% chance
                    // to flee away from it. Otherwise the spider keeps its current facing.
                    _postHitEvadeTowardRight =
                        (damageInfo.Owner != null && Math.Abs(damageInfo.Owner.Position.X - Position.X) >= 5f && ParisMath.GetRandom(BehaviorRandomizer) < .7)
                        ? damageInfo.Owner.Position.X < Position.X : IsFacingRight;
                    _postHitEvasionTimer = PostHitEvasionCooldown;
                    // This restarts the walk speed-up, which StateCrawl applies once the spider is
                    // crawling again.
                    _walkSpeedUpTimer = PostHitWalkSpeedUpDuration;

                    // Facing is flipped so the crawl after the return heads in the evasion
                    // direction.
                    HorizontalFlipped = !_postHitEvadeTowardRight;
                }
            }

            return r;
        }

        /// <summary>
        /// Checks the playfield to detect the ceiling's location
        /// </summary>
        /// <returns>The RayCast, or a default one if none found</returns>
        private Vector3 DetectCeilingPosition(Vector3 pos)
        {
            // The ray is cast from the position up to one screen height above it and only tests
            // ceiling-flagged solid collision.
            var setup = new RayCastInfo(pos.ToVector2(), pos.ToVector2() - Vector2.UnitY * 
                EngineSettings.Singleton.GameResolution.Y, DirectionTests.All, PlayfieldFlag.Ceiling, CollisionFlag.Solid)
            {
                IgnoreFallThru = true // otherwise the spider will try to dive deep down because of hitting ceiling after a deep drop
            };
            Vector2 ceilAchieved;

            if (Scene2d.Active.CollisionManager.RayCast(setup, out ceilAchieved))
            {
                return ceilAchieved.ToVector3();
            }
            else
            {
                // When no ceiling is found, a point 128 units above the top of the playfield is
                // returned, so the drawn thread still reaches off-screen.
                return new Vector3(pos.X, -128f, 0);
            }
        }

        /// <summary>
        /// Timer with way too much code to indicate how many seconds has elapsed while we were
        /// not on a "ceiling", so we can start a dive later.
        /// </summary>
        private float _timeOffCeiling;

        /// <summary>
        /// Updates the brain's "how much I am off the ground" so we can trigger
        /// leapfrog-call dives (the spider is off its ceiling, but directly above the player.)
        /// </summary>
        /// <param name="deltaTime">Time elapsed since last frame, in seconds.</param>
        private void UpdateCeilingDetection(float deltaTime)
        {
            // The timer only changes while displacement is enabled, so a disabled body freezes it.
            if (BodyComponent != null && BodyComponent.Displacement.Enabled)
            {
                // A positive Y collision is the same test StateReturn uses to detect reaching the
                // ceiling.
                if (BodyComponent.PlayfieldCollision.Y > 0f)
                {
                    _timeOffCeiling = 0f;
                }
                else
                {
                    _timeOffCeiling += deltaTime;
                }
            }
        }

        /// <summary>
        /// Evaluate state
        /// </summary>
        /// <param name="stateStep">Indicated whether the state was just entered, just left, or is being updated</param>
        public override void StateCrawl(Paris.System.FSM.FSM.StateStep stateStep, float deltaTime)
        {
            base.StateCrawl(stateStep, deltaTime);

            switch (stateStep)
            {
                case Paris.System.FSM.FSM.StateStep.Enter:
                    // The Y speed cap is negative, so the spider is constantly pulled up against
                    // the ceiling while crawling.
                    BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, ReturnAccel, 0f);
                    BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(
                        new Vector3(WalkSpeed, -ReturnMaxSpeed, 0f), IsFacingRight);
                    // Entering the crawl cancels any pending speed-up or evade left over from the
                    // last dive.
                    _walkSpeedUpTimer = 0f;
                    _postHitEvade = false;
                    break;

                case Paris.System.FSM.FSM.StateStep.Tick: // Detection to see if we can attack
                    _attackTimer -= deltaTime;
                    _walkSpeedUpTimer -= deltaTime;
                    // During the speed-up the walk cap is multiplied, e.g. WalkSpeed 40 × 2.5
                    // gives 100, for PostHitWalkSpeedUpDuration seconds (3 by default).
                    BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(
                        new Vector3(WalkSpeed * (_walkSpeedUpTimer > 0f ? PostHitWalkSpeedUpMultiplier : 1f),
                                    -ReturnMaxSpeed, 0f), IsFacingRight);
                    UpdateCeilingDetection(deltaTime);

                    // The spider has been off the ceiling for more than 0.2 s while moving upward
                    // faster than 10 units per second. It is treated as climbing back, and the
                    // thread is anchored at the ceiling found above it.
                    if (_timeOffCeiling > FALL_MAX_DURATION &&
                        BodyComponent.Displacement.Speed.Y < -10f)
                    {
                        Vector3 ceilAchievedPos = DetectCeilingPosition(this.Position);

                        this._diveStartY = ceilAchievedPos.Y;
                        _fsm.ChangeState((byte)SpiderStates.Return);
                    }

                    _target = GetTarget();

                    if (_target != null && _attackTimer <= 0f)
                    {
                        if (DetectionZoneAtWorldPos.Intersects(_target.BodyComponent.GetCollisionAtWorldPos()))
                        {
                            // Off-screen spiders do not dive; they wait another cooldown before
                            // checking again.
                            if (IsVisibleOnScreen)
                            {
                                _fsm.ChangeState((byte)SpiderStates.Dive);
                            }
                            else
                            {
                                _attackTimer = DiveCooldown;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Evaluate state dive
        /// </summary>
        /// <param name="stateStep">Indicated whether the state was just entered, just left, or is being updated</param>
        public void StateDive(Paris.System.FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case Paris.System.FSM.FSM.StateStep.Enter:
                    // The thread is anchored at the current Y, and dive depth is measured from
                    // here.
                    _diveStartY = Position.Y;
                    _diveStopped = false;

                    PlayAnimation("Attack", false);
                    BodyComponent.Displacement.Acceleration = Vector3.UnitY * DiveAccel;
                    BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * DiveMaxSpeed;
                    // Fall-through is set again every tick, as the dive and return only work when
                    // platforms do not stop the spider.
                    BodyComponent.FallThru = true;

                    _localTimer = 0f;
                    _fastReturn = false;
                    _postHitEvade = false;

                    VerticalFlipped = false;
                    break;

                case Paris.System.FSM.FSM.StateStep.Tick:
                    BodyComponent.FallThru = true;
                    // Example: a dive started at Y 100 with range 96 ends at Y 196. Any overshoot
                    // from the last frame is snapped back to that line.
                    var diveEnded = Position.Y >= _diveStartY + this.DiveRange;
                    // A negative Y collision means the spider hit something below it before
                    // reaching its range.
                    var blocked = BodyComponent.PlayfieldCollision.Y < 0f;

                    if (blocked || diveEnded || _postHitEvade)
                    {
                        if (diveEnded)
                        {
                            // force dive to end at range
                            Position = new Vector3(Position.X, _diveStartY + this.DiveRange, 0f);
                        }

                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        _diveStopped = true;
                    }

                    if (_diveStopped)
                    {
                        // The return delay is counted only from the moment the dive stopped, not
                        // from when it started.
                        _localTimer += deltaTime;
                    }

                    // A hit during the dive skips the return delay and climbs back at fast-return
                    // speed.
                    if (_postHitEvade)
                    {
                        _fastReturn = true;
                        _fsm.ChangeState((byte)SpiderStates.Return);
                    }
                    else if (_diveStopped && _localTimer >= ReturnDelay)
                    {
                        _fastReturn = false;
                        _fsm.ChangeState((byte)SpiderStates.Return);
                    }
                    break;
            }
        }

        /// <summary>
        /// State to return to its original post
        /// </summary>
        /// <param name="stateStep">State step</param>
        public void StateReturn(Paris.System.FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case Paris.System.FSM.FSM.StateStep.Enter:
                    if (_fastReturn)
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.UnitY * FastReturnAccel;
                        // Acceleration is positive but the cap is negative; the cap's sign sets
                        // the upward direction, so only its magnitude changes between fast and
                        // normal returns.
                        BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * -FastReturnMaxSpeed;
                    }
                    else
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.UnitY * ReturnAccel;
                        BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * -ReturnMaxSpeed;
                    }
                    PlayAnimation("Attack", false);
                    BodyComponent.FallThru = true;

                    _postHitEvade = false;

                    VerticalFlipped = false;
                    break;

                case Paris.System.FSM.FSM.StateStep.Tick:
                    BodyComponent.FallThru = true;

                    // A hit during a normal return upgrades it to a fast one on the spot.
                    if (_postHitEvade)
                    {
                        _fastReturn = true;
                        BodyComponent.Displacement.Acceleration = Vector3.UnitY * FastReturnAccel;
                        BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * -FastReturnMaxSpeed;
                    }

                    // Touching the ceiling ends the return.
                    if (BodyComponent.PlayfieldCollision.Y > 0f)
                    {
                        _fsm.ChangeState((byte)10);
                    }
                    break;

                case Paris.System.FSM.FSM.StateStep.Exit:
                    VerticalFlipped = true;
                    // The cooldown starts when the spider is back on the ceiling, not when the
                    // dive began.
                    _attackTimer = DiveCooldown;
                    break;
            }
        }
    }
}
