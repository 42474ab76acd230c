/*
 * Drives a flame trap through a repeating four-state cycle (Inactive, Deploying, Active,
 * Retracting) held in an FSM. Tick advances that FSM each frame, after ticking three helper
 * animators for the origin, the tip and the tip particles. Length is counted in 16-pixel segments.
 * _deployedSize is what the states set through SetDeployedSize, and _currentSize is what the
 * attack box and visuals use; UpdateDynamicSize may cut _currentSize shorter from a raycast when
 * DynamicSize is on. While a segment is being added or removed, FractionalSize gives that
 * segment's progress, which Render uses to draw a cropped partial segment and RecomputeVisuals
 * uses to place the tip.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.System.FSM;

using System.ComponentModel;
using Paris.Game.Data;

namespace Paris.Game.Actor.Obstacle {
    /// <summary>
    /// It has an initial delay before starting to turn on.
    /// It does an initial deployment phase, going from minimal size to full size.
    /// After the deployment phase, it activates and damages anything in its way.
    /// After an active duration, it then undergoes a retraction phase, deflating back into its minimal size.
    /// After the retraction phase, it waits for the inactive duration to pass, then it starts its deployment phase.
    /// </summary>
    public class Flamethrower : ExpandableObstacle {
        #region Instance variables
        /// <summary>
        /// State machine whose handlers are the four State methods; they are registered by
        /// AddStates and selected by casting States values to byte.
        /// </summary>
        protected FSM _fsm = new FSM();
        /// <summary>
        /// Shared by the states: it counts down the wait in Inactive and Active, and counts up
        /// elapsed time in Deploying to delay the shooting sound.
        /// </summary>
        private float _timer;
        /// <summary>
        /// Segment count set by the states; FractionalSize compares it against MIN_SIZE and Size to
        /// decide whether a partial segment is in progress.
        /// </summary>
        private int _deployedSize;
        /// <summary>
        /// Segment count used outside the editor through CurrentSize; equals _deployedSize unless
        /// UpdateDynamicSize has shortened it.
        /// </summary>
        private int _currentSize;
        /// <summary>
        /// Countdown to adding or removing the next segment, reloaded with FlameDeploymentDelay or
        /// FlameRetractionDelay each time it expires.
        /// </summary>
        private float _deploymentTimer;
        /// <summary>
        /// Built in Init only when DynamicSize is true; UpdateDynamicSize casts it on every visible
        /// frame.
        /// </summary>
        private RayCastInfo _ray;
        /// <summary>
        /// Drawn at Position, and only while CurrentSize is above 1.
        /// </summary>
        private AnimatedObject2d _originAnimator = new AnimatedObject2d();
        /// <summary>
        /// Placed at the end of the flame; plays OriginStart, TipIdle and OriginEnd, and its
        /// animation messages are forwarded to AnimationMessageReceived.
        /// </summary>
        private AnimatedObject2d _tipAnimator = new AnimatedObject2d();
        /// <summary>
        /// Follows the tip; plays ParticlesStart, ParticlesIdle and ParticlesEnd, and is hidden by
        /// Tick when ParticlesEnd finishes.
        /// </summary>
        private AnimatedObject2d _tipParticleAnimator = new AnimatedObject2d();
        #endregion
        #region Editor properties
        /// <summary>
        /// Delay before the flamethrower starts up at the beginning of the scene
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Initial Delay")]
        public float InitialDelay { get; set; }
        /// <summary>
        /// Time the flamethrower stays active after it has fully deployed itself.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Active duration (time it stays active after deployment is fully done)")]
        public float ActiveDuration { get; set; }
        /// <summary>
        /// Seconds between each added segment during Deploying, and also the divisor FractionalSize
        /// uses while deploying.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Delay between additional flames being added")]
        public float FlameDeploymentDelay { get; set; }
        /// <summary>
        /// Seconds between each removed segment during Retracting, and also the divisor
        /// FractionalSize uses while retracting.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Delay between additional flames being removed")]
        public float FlameRetractionDelay { get; set; }
        /// <summary>
        /// Time the flamethrower stays inactive after it has fully retracted itself.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Inactive duration (time it stays inactive after retraction is fully done)")]
        public float InactiveDuration { get; set; }
        /// <summary>
        /// Controls if while the trap is active, this flamethrower will change its size via raycasting, colliding against platforms, static objects and map walls.
        /// Once this flamethrower is retracted, it will go back into its idealsize.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("If this flamethrower will change its size via raycast colliding with platforms & obstacles.")]
        public bool DynamicSize { get; set; }
        #region Sounds
        /// <summary>
        /// Played once on entering Deploying, if the trap is on screen.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID FlameWarningSound { get; set; } = new SoundID("StageEndFadeToBlack");
        /// <summary>
        /// Requested every frame while on screen: late in Deploying, throughout Active, and in
        /// Retracting until OriginEnd plays.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID FlameShootSound { get; set; } = new SoundID("FireWallActive");
        #endregion
        #endregion
        #region States
        /// <summary>
        /// Values are cast to byte for the FSM, so their order has to match the order in which
        /// AddStates registers the handlers.
        /// </summary>
        private enum States {
            Inactive,
            Deploying,
            Active,
            Retracting,
        }
        #endregion
        /// <summary>
        /// Segment count the flame jumps to when OriginStart finishes; retraction never steps below
        /// it before switching to the end animation.
        /// </summary>
        private static readonly int MIN_SIZE = 2;
        /// <summary>
        /// Ray length in segments, which is 128 * 16 = 2048 pixels along the orientation.
        /// </summary>
        private static readonly int MAX_DYNAMIC_SIZE = 128;
        #region Properties
        public override bool HasDynamicBoxes => true;
        /// <summary>
        /// In the editor the full configured Size is shown; in play, the live _currentSize drives
        /// the attack box and visuals.
        /// </summary>
        protected override int CurrentSize => ContextManager.Singleton.EditorMode ? this.Size : _currentSize;
        protected override int RenderStartIndex => 1;
        /// <summary>
        /// With RenderStartIndex 1, a CurrentSize of 4 gives items 1 to 3.
        /// </summary>
        protected override int RenderItemCount => CurrentSize - 1;
        /// <summary>
        /// Pixel length of one segment; every conversion between sizes and pixels in this class
        /// multiplies or divides by it.
        /// </summary>
        protected override int RenderWidth => 16;
        public override Vector3 Position {
            get { return base.Position; }
            set {
                base.Position = value;
                // Only in the editor, so that dragging the trap moves the origin, tip and particle
                // animators along with it.
                if (ContextManager.Singleton.EditorMode) {
                    RecomputeVisuals();
                }
            }
        }
        /// <summary>
        /// Progress from 0 to 1 of the segment being added or removed. Deploying gives 1 -
        /// timer/delay, so with a delay of 0.5 and 0.2 s left it is 0.6; this applies only while
        /// _deployedSize is from MIN_SIZE to Size - 1. Retracting gives timer/delay, which falls
        /// toward 0, only while _deployedSize is at least MIN_SIZE + 1. Other states give 0.
        /// </summary>
        public float FractionalSize {
            get {
                switch ((States)_fsm.CurrentState) {
                    case States.Deploying:
                        return (_deployedSize >= MIN_SIZE && _deployedSize < this.Size) ? 1 - ParisMath.Clamp(_deploymentTimer / FlameDeploymentDelay, 0, 1) : 0;
                    case States.Retracting:
                        return (_deployedSize - 1 >= MIN_SIZE) ? ParisMath.Clamp(_deploymentTimer / FlameRetractionDelay, 0, 1) : 0;
                    default:
                        return 0;
                }

            }
        }
        #endregion
        #region Lifecycle
        /// <summary>
        /// Defaults: no start delay, one second active, one new segment every half second, one
        /// removed segment every tenth of a second, one second idle, and a fixed size.
        /// </summary>
        public Flamethrower() {
            this.InitialDelay = 0;
            this.ActiveDuration = 1;
            this.FlameDeploymentDelay = 0.5f;
            this.FlameRetractionDelay = 0.1f;
            this.InactiveDuration = 1;
            this.DynamicSize = false;
        }

        public override void Init() {
            _fsm.Init();
            // States are added only while Initialized is still false. This is checked before
            // base.Init runs, so a later Init does not register them again.
            if (!Initialized) {
                AddStates();
            }
            base.Init();
            // All three helpers share the main animation set and pick their own animations by
            // name.
            _originAnimator.AnimationSetPath = AnimationSet;
            _originAnimator.Init();
            _tipAnimator.AnimationSetPath = AnimationSet;
            _tipAnimator.Init();
            // Lets animation messages on the tip reach AnimationMessageReceived, where
            // ParticleStart launches the particles.
            _tipAnimator.AnimMessageTriggered += TipAnimator_AnimMessageTriggered;
            _tipParticleAnimator.AnimationSetPath = AnimationSet;
            _tipParticleAnimator.Init();
            if (DynamicSize) {
                // Orientations other than the four listed keep testing all directions.
                DirectionTests testDirection = DirectionTests.All;
                switch (Orientation) {
                    case Direction.Up:
                        testDirection = DirectionTests.Up;
                        break;
                    case Direction.Down:
                        testDirection = DirectionTests.Down;
                        break;
                    case Direction.Left:
                        testDirection = DirectionTests.Left;
                        break;
                    case Direction.Right:
                        testDirection = DirectionTests.Right;
                        break;
                }
                // The ray runs from the position along the facing for 2048 pixels, ignores the
                // player and dynamic layers, and stops only at solid collision.
                _ray = new RayCastInfo(this.Position2D, this.Position2D + ParisMath.ToVector2(Orientation2Normal()) * MAX_DYNAMIC_SIZE * RenderWidth,
                    testDirection, PlayfieldFlag.Everything & ~PlayfieldFlag.Player & ~PlayfieldFlag.Dynamic,
                    CollisionFlag.Solid);

            }
        }
        public override void Uninit() {
            base.Uninit();
            // The helpers are released and nulled after base.Uninit, and the FSM is uninitialised
            // last.
            if (_originAnimator   != null) { _originAnimator  .Uninit(); _originAnimator   = null; }
            if (_tipAnimator      != null) { _tipAnimator     .Uninit(); _tipAnimator      = null; }
            if (_tipParticleAnimator != null) { _tipParticleAnimator.Uninit(); _tipParticleAnimator = null; }
            _fsm.Uninit();
        }
        public override void Reset() {
            base.Reset();
            // Clears both sizes and the segment timer and hides every helper, so the trap restarts
            // fully retracted.
            _deployedSize = 0;
            _currentSize = 0;
            _deploymentTimer = 0;
            PlayAnimation("MainIdle", false, 1);
            _originAnimator.Reset();
            _originAnimator.Visible = false;
            _originAnimator.CurrentAnimationName = "OriginIdle";
            _tipAnimator.Reset();
            _tipAnimator.Visible = false;
            _tipParticleAnimator.Reset();
            _tipParticleAnimator.Visible = false;
            // In the editor the FSM is not started, so the trap stays still and CurrentSize shows
            // the full Size.
            if (!ContextManager.Singleton.EditorMode) {
                _fsm.SetState((byte)States.Inactive);
                // Assigned after SetState so the first wait is InitialDelay; later Inactive waits
                // use the InactiveDuration set on entering.
                _timer = InitialDelay;
            }
        }
        private void TipAnimator_AnimMessageTriggered(object sender, AnimMessageEventArgs e) {
            this.AnimationMessageReceived(e.Message);
        }
        public override void Tick(float deltaTime) {
            _originAnimator.Tick(deltaTime);
            _tipAnimator.Tick(deltaTime);
            _tipParticleAnimator.Tick(deltaTime);
            // Chains the particle animations. When ParticlesStart ends, ParticlesIdle plays and
            // the tip is replayed with it so both stay in step. When ParticlesEnd ends, the
            // particles are hidden, which lets StateRetracting start removing segments.
            if (_tipParticleAnimator.Finished) {
                if (_tipParticleAnimator.CurrentAnimationName == "ParticlesStart") {
                    _tipParticleAnimator.CurrentAnimationName = "ParticlesIdle";
                    _tipAnimator.Replay();
                    _tipParticleAnimator.Replay();
                }
                else if (_tipParticleAnimator.CurrentAnimationName == "ParticlesEnd") {
                    _tipParticleAnimator.Visible = false;
                }
            }
            // Helpers tick first, then the base, then the state machine. UpdateDynamicSize runs
            // last, so a raycast limit overrides the size the state set in the same frame.
            base.Tick(deltaTime);
            _fsm.Tick(deltaTime);
            UpdateDynamicSize();
        }
        #endregion
        #region Rendering
        public override void Render() {
            base.Render();
            if (_originAnimator.Visible) {
                _originAnimator.Render(this.GetRenderPriority());
            }
            float fractionalSize = FractionalSize;
            if (fractionalSize > 0) {
                //Copies the texture from the original max size animation instead of generating a new animation. And render it at the proper size
                AnimatedObject2dData animationData = this.Animator.AnimationData;
                float rotation = this.Animator.Rotation;
                if (animationData.GetDrawArguments(this.Animator.CurrentAnimationID,
                    this.Animator.CurrentFrameID,
                    this.Animator.CurrentAnimationTextureID,
                    this.HorizontalFlipped,
                    false, //The actors that use this flamethrower, don't (yet) flip their frames. This boolean is not used.
                    ref rotation,
                    out Texture2D texture,
                    out Rectangle sourceRect,
                    out Vector2 origin,
                    out SpriteEffects drawEffects)) {
                    // Crops the main animator's current frame so that resizeRectHeight pixels are
                    // kept past origin.Y. Example: fraction 0.6, frame height 24 and origin.Y 16
                    // give resizeRectHeight = ceil(9.6) = 10 and oldTop = 8; the source starts 6
                    // rows down and is 18 rows tall.
                    int resizeRectHeight = (int)Math.Ceiling(fractionalSize * this.RenderWidth);
                    int oldTop = sourceRect.Height - (int)origin.Y;
                    int resizeTop = oldTop + resizeRectHeight;
                    int newSourceY = sourceRect.Y + (int)origin.Y - resizeRectHeight;
                    Rectangle resizedSourceRect = new Rectangle(sourceRect.X, newSourceY, sourceRect.Width, resizeTop);
                    // Shifts the crop along the facing by (CurrentSize - 2) * 16 +
                    // resizeRectHeight - oldTop. With CurrentSize 4 and the numbers above, that is
                    // 32 + 10 - 8 = 34 pixels.
                    Vector2 drawOffset = Position2D + ParisMath.ToVector2(Orientation2Normal()) * ((CurrentSize - 2) * RenderWidth + resizeRectHeight - oldTop);
                    Renderer.Singleton.DrawTexture(texture, resizedSourceRect, drawOffset, origin, rotation, 1, drawEffects, Color.White, this.GetRenderPriority());

                }
            }
            // The tip and particles are drawn after the body and the partial segment, at the same
            // render priority.
            if (_tipAnimator.Visible) {
                _tipAnimator.Render(this.GetRenderPriority());
            }
            if (_tipParticleAnimator.Visible) {
                _tipParticleAnimator.Render(this.GetRenderPriority());
            }
        }
        protected override void RecomputeVisuals() {
            base.RecomputeVisuals();
            // The origin sprite shows only once at least two segments exist.
            if (this.CurrentSize <= 1) {
                _originAnimator.Visible = false;
            }
            else {
                _originAnimator.Visible = true;
            }
            if (_originAnimator != null) {
                this._originAnimator.SetPosition(this.Position);
                this._originAnimator.Rotation = this.Animator.Rotation;
                this._originAnimator.VerticalFlipped = this.VerticalFlipped;
                this._originAnimator.HorizontalFlipped = this.HorizontalFlipped;
            }
            if (_tipAnimator != null) {
                // The tip sits (CurrentSize - 1 + FractionalSize) segments along the facing;
                // CurrentSize 4 with a fraction of 0.5 puts it 3.5 * 16 = 56 pixels out. Max keeps
                // it at the position when the size is 0.
                this._tipAnimator.SetPosition(Position + (Orientation2Normal() * (float)Math.Max(this.CurrentSize - 1 + FractionalSize, 0)) * RenderWidth);
                this._tipAnimator.Rotation = this.Animator.Rotation;
                this._tipAnimator.HorizontalFlipped = this.HorizontalFlipped;
                this._tipAnimator.VerticalFlipped = this.VerticalFlipped;
            }
            if (_tipParticleAnimator != null) {
                // Copies the tip's position, so it has to run after the tip has been moved.
                this._tipParticleAnimator.SetPosition(_tipAnimator.Position2D);
                this._tipParticleAnimator.Rotation = this.Animator.Rotation;
                this._tipParticleAnimator.HorizontalFlipped = this.HorizontalFlipped;
                this._tipParticleAnimator.VerticalFlipped = this.VerticalFlipped;
            }
        }
        #endregion
        #region States
        /// <summary>
        /// Registration order matches the States enum values.
        /// </summary>
        private void AddStates() {
            _fsm.AddState(new FSM.State(StateInactive));
            _fsm.AddState(new FSM.State(StateDeploying));
            _fsm.AddState(new FSM.State(StateActive));
            _fsm.AddState(new FSM.State(StateRetracting));
        }
        public override Rectangle GetSelectionZone() {
            // Refreshes the raycast length first so the selection zone reflects it.
            UpdateDynamicSize();
            return base.GetSelectionZone();
        }
        private void UpdateDynamicSize() {
            // Runs only with DynamicSize on and while on screen; off screen, _currentSize keeps
            // its last value.
            if (DynamicSize && IsVisibleOnScreen) {
                Vector2 hitPoint = Vector2.Zero;
                int? newSize = null;
                if (Scene2d.Active.CollisionManager.RayCast(_ray, out hitPoint, out RigidBody hitBody)) {
                    switch (this.Orientation) {
                        case Direction.Left:
                        case Direction.Right:
                            // Pixel distance to the hit, divided by 16 with integer division; a
                            // hit 75 pixels away gives 4 segments.
                            newSize = (int)Math.Abs(Position2D.X - hitPoint.X) / RenderWidth;
                            break;
                        case Direction.Up:
                        case Direction.Down:
                            newSize = (int)Math.Abs(Position2D.Y - hitPoint.Y) / RenderWidth;
                            break;

                    }
                }
                else {
                    // Without a hit, the distance to the collision layer's bound on the facing
                    // side is used instead.
                    switch (this.Orientation) {
                        case Direction.Up:
                            newSize = (int)Math.Abs(this.Position2D.Y - Scene2d.Active.Playfield.GOLayer.CollisionLayerBounds.Top) / RenderWidth;
                            break;
                        case Direction.Down:
                            newSize = (int)Math.Abs(this.Position2D.Y - Scene2d.Active.Playfield.GOLayer.CollisionLayerBounds.Bottom) / RenderWidth;
                            break;
                        case Direction.Left:
                            newSize = (int)Math.Abs(this.Position2D.X - Scene2d.Active.Playfield.GOLayer.CollisionLayerBounds.Left) / RenderWidth;
                            break;
                        case Direction.Right:
                            newSize = (int)Math.Abs(this.Position2D.X - Scene2d.Active.Playfield.GOLayer.CollisionLayerBounds.Right) / RenderWidth;
                            break;
                        default:
                            break;
                    }
                }
                //If dynamic size has been set, the original size is reduced, the size coming from the raycast has changed from the current size and it is less than the deployed size :
                //Arises from deploying, colliding with an obstacle that recomputes a smaller dynamic size, then due to the time step, retracting before it recomputes the new smaller dynamic size.
                if (newSize != null && newSize.Value != _currentSize && newSize.Value < _deployedSize) {
                    _currentSize = (int)newSize;
                    this.ComputeAttackBox();
                    RecomputeVisuals();
                }
            }
        }
        /// <summary>
        /// Sets both counts together, which discards any raycast shortening until the next
        /// UpdateDynamicSize, then rebuilds the attack box and visuals.
        /// </summary>
        private void SetDeployedSize(int size) {
            _deployedSize = size;
            _currentSize = size;
            ComputeAttackBox();
            RecomputeVisuals();
        }

        public override void AnimationMessageReceived(string messageName) {
            base.AnimationMessageReceived(messageName);
            // The particles are started by this message rather than by a state; Tick later
            // switches ParticlesStart to ParticlesIdle.
            if (messageName == "ParticleStart") {
                this._tipParticleAnimator.CurrentAnimationName = "ParticlesStart";
                this._tipParticleAnimator.Replay();
            }
        }
        /// <summary>
        /// Flamethrower state that does nothing (doesn't animate). It only waits for a period of time and then transitions to StateDeploying.
        /// </summary>
        public void StateInactive(FSM.StateStep stateStep, float deltaTime) {
            switch (stateStep) {
                case FSM.StateStep.Exiting:
                    break;
                case FSM.StateStep.Entering:
                    // Collapses to zero segments and hides the tip and particles, then waits
                    // InactiveDuration before deploying.
                    SetDeployedSize(0);
                    _tipAnimator.Visible = false;
                    _tipParticleAnimator.Visible = false;
                    _timer = InactiveDuration;
                    break;
                case FSM.StateStep.Updating:
                    _timer -= deltaTime;
                    if (_timer <= 0) {
                        _fsm.ChangeState((byte)States.Deploying);
                    }
                    break;
            }
        }
        /// <summary>
        /// Flamethrower state where it plays its animation until fully deployed, the increasing its size by 1 unit over time
        /// and playing the associated animation for those units.
        /// When the whole size has been deployed, transition to StateActive.
        /// </summary>
        public void StateDeploying(FSM.StateStep stateStep, float deltaTime) {
            switch (stateStep) {
                case FSM.StateStep.Exiting:
                    break;
                case FSM.StateStep.Entering:
                    // Starts at zero segments while the tip plays OriginStart, and _timer restarts
                    // as an elapsed-time counter.
                    SetDeployedSize(0);
                    _deploymentTimer = FlameDeploymentDelay;
                    _tipAnimator.CurrentAnimationName = "OriginStart";
                    _tipAnimator.Replay();
                    if (IsVisibleOnScreen) { 
                    AudioManager.Singleton.PlaySound(FlameWarningSound, -1);
                    }
                    _timer = 0;
                    break;
                case FSM.StateStep.Updating:
                    _timer += deltaTime;
                    // After 0.8 s in this state, the shooting sound is requested every frame while
                    // the trap is on screen.
                    if (IsVisibleOnScreen && _timer > 0.8f) {
                        AudioManager.Singleton.PlaySound(FlameShootSound, -1);
                    }
                    bool bypassDeployment = true;
                    // Growth waits for OriginStart. When it finishes, the tip switches to TipIdle,
                    // the origin and main animators restart together, and the flame jumps to
                    // MIN_SIZE. bypassDeployment stays false in that frame, so growth starts on
                    // the next update.
                    if(_tipAnimator.CurrentAnimationName == "OriginStart") {
                        bypassDeployment = false;
                        if(_tipAnimator.Finished) {
                            _tipAnimator.CurrentAnimationName = "TipIdle";
                            _tipAnimator.Replay();
                            _originAnimator.Replay();
                            this.Animator.Replay();
                            SetDeployedSize(MIN_SIZE);
                        }
                    }
                    //Disable flamethrowing until the initial deployment phase is complete
                    if (bypassDeployment) {
                        _deploymentTimer -= deltaTime;
                        // While the countdown runs, the box and visuals are rebuilt every frame so
                        // the tip follows FractionalSize.
                        if (_deploymentTimer > 0) {
                            ComputeAttackBox();
                            RecomputeVisuals();
                        }
                        if (_deploymentTimer <= 0) {

                            _deploymentTimer = FlameDeploymentDelay;
                            // Grows by one segment, capped at Size. With Size 5 and a delay of 0.5
                            // it goes 2, 3, 4, 5 and enters Active 1.5 s after OriginStart ends;
                            // with Size 2 or less it enters Active after one delay.
                            SetDeployedSize(Math.Min(_deployedSize + 1, this.Size));
                            if (_deployedSize >= this.Size) {
                                this._fsm.ChangeState((byte)States.Active);
                            }
                        }
                        
                    }
                    break;
            }
        }
        /// <summary>
        /// Flamethrower state where it waits in its deployed form for a period of time, damaging anything touching its attack boxes.
        /// When the time limit has been reached, transition to StateRetracting
        /// </summary>
        public void StateActive(FSM.StateStep stateStep, float deltaTime) {
            switch (stateStep) {
                case FSM.StateStep.Exiting:
                    break;
                case FSM.StateStep.Entering:
                    // Forces the full Size.
                    SetDeployedSize(this.Size);
                    // ParticlesEnd's duration is subtracted because Retracting waits for that
                    // animation before removing segments. ActiveDuration 1 with a 0.3 s
                    // ParticlesEnd gives 0.7 s here; a negative result leaves the state on the
                    // first update.
                    _timer = ActiveDuration - _tipParticleAnimator.GetAnimationDuration(_tipParticleAnimator.GetAnimationByName("ParticlesEnd"));
                    break;
                case FSM.StateStep.Updating:
                    if (IsVisibleOnScreen) {
                        AudioManager.Singleton.PlaySound(FlameShootSound, -1);
                    }
                    _timer -= deltaTime;
                    if (_timer <= 0) {
                        _fsm.ChangeState((byte)States.Retracting);
                    }
                    break;
            }
        }
        /// <summary>
        /// Flamethrower state where it plays its animation until fully retracted, then decreasing its size by 1 unit over time
        /// and playing the associated animation for those units.
        /// When that whole size has been retracted, transition to StateInactive.
        /// </summary>
        public void StateRetracting(FSM.StateStep stateStep, float deltaTime) {
            switch (stateStep) {
                case FSM.StateStep.Exiting:
                    break;
                case FSM.StateStep.Entering:
                    // Start reverse animation for flames going down
                    _tipParticleAnimator.CurrentAnimationName = "ParticlesEnd";
                    _tipParticleAnimator.Replay();
                    _deploymentTimer = FlameRetractionDelay;
                    // One segment is dropped immediately on entering, but not below MIN_SIZE.
                    SetDeployedSize(Math.Max(this.Size - 1, MIN_SIZE));
                    break;
                case FSM.StateStep.Updating:
                    if (IsVisibleOnScreen && _tipAnimator.CurrentAnimationName != "OriginEnd") {
                        AudioManager.Singleton.PlaySound(FlameShootSound, -1);
                    }
                    // _deployedSize reaches 0 only after OriginEnd is started below; the state
                    // then waits for that animation to finish before hiding the tip and going
                    // Inactive.
                    if (_deployedSize <= 0) {
                        if (_tipAnimator.Finished) {
                            _tipAnimator.Visible = false;
                            _fsm.ChangeState((byte)States.Inactive);
                        }
                    }
                    // Waiting to play the tip animator when the flame is falling
                    else if (!_tipParticleAnimator.Visible) {
                        // Segments are removed only after Tick has hidden the particles at the end
                        // of ParticlesEnd.
                        _deploymentTimer -= deltaTime;
                        if (_deploymentTimer > 0) {
                            ComputeAttackBox();
                            RecomputeVisuals();
                        }
                        if (_deploymentTimer <= 0) {
                            
                            _deploymentTimer = FlameRetractionDelay;
                            // Removes one segment per FlameRetractionDelay, floored at MIN_SIZE.
                            // Reaching MIN_SIZE starts OriginEnd and sets the size to 0, which
                            // routes later updates to the branch above. With Size 5 and a delay of
                            // 0.1: 4 on entering, then 3, then 2 and OriginEnd.
                            SetDeployedSize(Math.Max(_deployedSize - 1, MIN_SIZE));                            
                            if(_deployedSize <= MIN_SIZE) {
                                _tipAnimator.CurrentAnimationName = "OriginEnd";
                                _tipAnimator.Replay();
                                SetDeployedSize(0);
                            }
                        }
                    }
                    break;
            }
        }
        #endregion
    }
}
