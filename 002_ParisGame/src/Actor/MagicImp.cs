/*
 * Controls a teleporting enemy that alternates between firing a fan of projectiles and warping to
 * one of several offsets around its starting position. A finite state machine moves it through
 * idle, warp out, hidden, warp in and projectile attack. _projectileAttackReadyAfterTimer chooses
 * whether the idle state counts down to an attack or to a warp: warping out sets the flag, and
 * starting an attack clears it. Frame messages from the animations switch collision on and off,
 * turn the enemy toward its target and fire each shot. The warp points are edited in the level
 * editor as offsets and drawn in the debug and editor views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using Paris;
using Paris.Game.Combat;

using Paris.Game.Actor.Projectiles;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Engine;

using Paris.System.FSM;

namespace Paris.Game.Actor
{
    public class MagicImp : Enemy
    {
        /// <summary>
        /// One warp destination, stored as an integer offset from the enemy's origin. The
        /// Vector2/Vector3 constructors truncate each component toward zero, so 2.7 becomes 2 and
        /// -2.7 becomes -2; the vector properties rebuild a float offset with Z set to 0.
        /// </summary>
        public class WarpPoint
        {
            public WarpPoint()
            {

            }
            public WarpPoint(Vector2 offset)
            {
                X = (int)offset.X;
                Y = (int)offset.Y;
            }
            public WarpPoint(Vector3 offset)
            {
                X = (int)offset.X;
                Y = (int)offset.Y;
            }

            public int X { get; set; }
            public int Y { get; set; }

            /// <summary>
            /// Browsable(false) keeps these computed properties out of the property grid, so only X
            /// and Y can be edited there.
            /// </summary>
            [global::System.ComponentModel.Browsable(false)]
            public Vector2 Offset2D { get { return new Vector2((float)X, (float)Y); } }
            [global::System.ComponentModel.Browsable(false)]
            public Vector3 Offset { get { return new Vector3((float)X, (float)Y, 0.0f); } }
        }


        public enum MagicImpStates
        {
            /// <summary>
            /// Numbering starts at 10; the values are cast to byte when passed to ChangeState.
            /// </summary>
            WarpOut = 10,
            Hidden,
            WarpIn,
            ProjectileAttack
        };

        /// <summary>
        /// Index of the previous warp point, excluded when the next one is picked at random; -1
        /// falls outside 0..Count-1 and so matches no point.
        /// </summary>
        protected int _lastWarpIndex;
        /// <summary>
        /// Absolute world position to warp to, computed while hidden and applied when warping in.
        /// </summary>
        protected Vector3 _warpTarget;
        protected float _warpTimer;
        /// <summary>
        /// When true, the idle state counts down to an attack; when false, it counts down to a
        /// warp.
        /// </summary>
        protected bool _projectileAttackReadyAfterTimer;
        protected float _projectileAttackTimer;
        /// <summary>
        /// Which shot of the current attack comes next; it chooses the shot angle in
        /// ShootProjectileAttack.
        /// </summary>
        protected int _projectileAttackShotIndex;
        /// <summary>
        /// Number of attacks that have finished, incremented when the attack state exits.
        /// </summary>
        protected int _projectileAttackCompletedCount;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class),
        global::System.ComponentModel.Category("Class"),
        global::System.ComponentModel.Description("Time to wait before doing a warp.")]
        public float WarpDelay { get; set; } = 1.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class),
        global::System.ComponentModel.Category("Class"),
        global::System.ComponentModel.Description("Time to take for the enemy stay hidden from a warp.")]
        public float HiddenDuration { get; set; } = 0.3f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class),
        global::System.ComponentModel.Category("Class"),
        global::System.ComponentModel.Description("Speed of the projectiles.")]
        public float ProjectileSpeed { get; set; } = 150.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance),
        global::System.ComponentModel.Category("Instance"),
        global::System.ComponentModel.Description("Attack first before warping?")]
        public bool AttackFirst { get; set; } = true;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class),
        global::System.ComponentModel.Category("Class"),
        global::System.ComponentModel.Description("Delay before the enemy attacks.")]
        public float AttackDelay { get; set; } = 1.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance),
        global::System.ComponentModel.Category("Instance"),
        global::System.ComponentModel.Description("Time to wait")]
        public float InitialWarpDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance),
        global::System.ComponentModel.Category("Instance"),
        global::System.ComponentModel.Description("Delay before the enemy's first attack.")]
        public float InitialAttackDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance),
        global::System.ComponentModel.Category("Instance"),
        global::System.ComponentModel.Description("A list of locations to warp to")]
        public List<WarpPoint> WarpPoints
        {
            get; set;
        } = new List<WarpPoint>();

        [ActorPath(@"Projectiles", typeof(EnemyProjectile)), GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category("Class"),
        global::System.ComponentModel.Description("Projectile to spawn")]
        public string ProjectilePath { get; set; } = @"Projectiles\GenericEnemyProjectile";

        /// <summary>
        /// Gets or sets the shoot projectile sound ID (used by the animation system).
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category("Sounds"),
        global::System.ComponentModel.Description("")]
        public SoundID ShootSound { get; set; } = new SoundID();


        /// <summary>
        /// Gets or sets the warp out sound ID (used by the animation system).
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category("Sounds"),
        global::System.ComponentModel.Description("")]
        public SoundID WarpOutSound { get; set; } = new SoundID();


        /// <summary>
        /// Gets or sets the warp in sound ID. (used by the animation system)
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category("Sounds"),
        global::System.ComponentModel.Description("")]
        public SoundID WarpInSound { get; set; } = new SoundID();


        public override void Init()
        {
            _canThink = false;
            base.Init();

            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 3);

            
            // Outside the editor, the list gets a zero offset, making the spawn point itself a
            // warp destination, unless some existing offset equals Position. Either way,
            // WarpPoints is not empty after this block, which CalculateWarpTarget depends on.
            if (!GameContextManager.Singleton.EditorMode)
			{
                bool found = false;
                foreach(var wp in WarpPoints)
				{
                    if(wp.Offset == Position)
					{
                        found = true;
                    }
				}
                
                if(!found)
				{
                    WarpPoints.Add(new WarpPoint(Vector3.Zero));
                }
            }
        }

        public override void Uninit()
        {
            base.Uninit();
        }


        /// <summary>
        /// Registers the warp and projectile attack states.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();

            // Adds the four warp and attack state handlers in enum order, after the base states.
            _fsm.AddState(new FSM.State(StateWarpOut));
            _fsm.AddState(new FSM.State(StateHidden));
            _fsm.AddState(new FSM.State(StateWarpIn));
            _fsm.AddState(new FSM.State(StateProjectileAttack));
        }


        public override void Reset()
        {
            base.Reset();

            if (BodyComponent != null)
            {
                // The enemy never moves by physics: it has no speed, acceleration or tile
                // collision, and it only changes position by warping.
                BodyComponent.Displacement.Acceleration = Vector3.Zero;
                BodyComponent.Displacement.Speed = Vector3.Zero;
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                BodyComponent.CollideWithTiles = PlayfieldFlag.NONE;
                BodyComponent.CollisionMask &= ~CollisionFlag.FlagOne;//untarget
            }

            _lastWarpIndex = -1;
            _warpTarget = Vector3.Zero;
            // The first countdowns include the per-instance initial delays. For example,
            // InitialWarpDelay 0.5 plus WarpDelay 1.0 gives 1.5 seconds before the first warp.
            // Later countdowns use only WarpDelay and AttackDelay.
            _warpTimer = InitialWarpDelay + WarpDelay;
            // AttackFirst decides which countdown runs first in the idle state.
            _projectileAttackReadyAfterTimer = AttackFirst;
            _projectileAttackTimer = InitialAttackDelay + AttackDelay;
            _projectileAttackShotIndex = 0;
            _projectileAttackCompletedCount = 0;

            // Super Key handling
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                // These delays are zeroed after the timers above are computed, so this reset still
                // uses the old values and only later cycles run without delays.
                AttackDelay = 0f;
                WarpDelay = 0f;
                HiddenDuration = 0f; 
            }
        }


        public override void RenderDebug()
        {
            base.RenderDebug();

            // Drawn around InitialPosition, because warp targets are relative to the spawn point
            // and Position changes with each warp.
            RenderWarpLocations(InitialPosition, Color.Red, Color.DarkRed);
        }

        public override void RenderEditor()
        {
            base.RenderEditor();
            if(Selected)
            {
                RenderWarpLocations(Position, new Color(0, 255, 255), new Color(0, 64, 64));

                // Editor overlay: the warp point count plus hints on how to add and edit warp
                // points.
                Renderer.Singleton.DrawTextAligned(Renderer.Singleton.DebugFontID, Position2D, string.Format("Warps:{0}", WarpPoints.Count), Color.White, Color.Black);
                Renderer.Singleton.DrawTextAligned(Renderer.Singleton.DebugFontID, Position2D + (Vector2.UnitY * 12), "SHIFT+Click = add warp point", Color.White, Color.Black);
                Renderer.Singleton.DrawTextAligned(Renderer.Singleton.DebugFontID, Position2D + (Vector2.UnitY * 24), "(Edit/Remove WarpPoints in Instance Properties)", Color.White, Color.Black);
            }
        }

        /// <summary>
        /// Draws the warp points and the lines connecting them.
        /// </summary>
        private void RenderWarpLocations(Vector3 origin, Color vertexColor, Color edgeColor)
        {
            // Draws a line from the origin to each point, then a line between every ordered pair,
            // so each pair is drawn twice. With 3 points that is 3 origin lines and 6 pair lines.
            for (int x = 0; x < WarpPoints.Count; x++)
            {
                var wPoint = WarpPoints[x];

                // From the GameObject origin to each warp point
                Renderer.Singleton.DrawBresenhamLine(
                    (origin + wPoint.Offset).ToVector2(),
                    (origin).ToVector2(),
                    1,
                    edgeColor);

                // From each warp point to all others
                for (int y = 0; y < WarpPoints.Count; y++)
                {
                    var oPoint = WarpPoints[y];

                    if (x != y)
                    {
                        Renderer.Singleton.DrawBresenhamLine(
                            (origin + wPoint.Offset).ToVector2(),
                            (origin + oPoint.Offset).ToVector2(),
                            1,
                            edgeColor);
                    }
                }
            }

            // Draw point at origin
            Renderer.Singleton.DrawDot((origin).ToVector2(), vertexColor);

            // Draw points at corners
            for (int x = 0; x < WarpPoints.Count; x++)
            {
                var wPoint = WarpPoints[x];
                Renderer.Singleton.DrawDot((origin + wPoint.Offset).ToVector2(), vertexColor);
            }
        }


        protected void SetCollisionActive(bool active)
        {
            // Switches the rigid body and tells the active scene's collision manager to invalidate
            // both this object and its body, so the change is picked up.
            BodyComponent.Enabled = active;
            Scene2d.Active.CollisionManager.InvalidateGameObject(this);
            Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
        }


        protected virtual void ShootProjectileAttack()
        {
            float angle= 0;
            // The shot index selects the angle: shots 0, 1 and 2 use 67.5, 90 and 112.5 degrees,
            // which gives a 45-degree fan. Any later index keeps the angle at 0. The number of
            // shots is set by how many "Shoot" messages the Attack animation sends.
            switch (_projectileAttackShotIndex)
            {
                case 0:
                    angle = (float)MathHelper.ToRadians(67.5f); ;
                    break;

                case 1:
                    angle = (float)MathHelper.ToRadians(90.0f);
                    break;

                case 2:
                    angle = (float)MathHelper.ToRadians(112.5f);
                    break;
            }

            Vector3 direction = ParisMath.Vector3FromAngle(angle);
            // The direction is adjusted by InvertFacing according to IsFacingRight, so the fan
            // follows the way the enemy faces.
            direction = ParisMath.InvertFacing(direction, IsFacingRight);

            // Only the sound depends on being on screen; the projectile below is spawned either
            // way.
            if (IsVisibleOnScreen)
            {
                AudioManager.Singleton.PlaySound(ShootSound);
            }

            EnemyProjectile proj = GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, GetAnchorPoint(0).ToVector3()) as EnemyProjectile;
            proj.Throw(Vector3.Zero, Vector3.Zero, direction * ProjectileSpeed);

            _projectileAttackShotIndex++;
        }


        private void CalculateWarpTarget()
        {
            // Picks a random index from 0 to Count - 1 that is not the previous index. The target
            // is InitialPosition plus the offset, so warps are always measured from the spawn
            // point, not from the current position.
            int index = ParisMath.GetRandomExclude(BehaviorRandomizer, 0, WarpPoints.Count - 1, _lastWarpIndex);
            _lastWarpIndex = index;
            _warpTarget = InitialPosition + WarpPoints[index].Offset;
        }

        /// <summary>
        /// Any strings sent via the animation msg frame will
        /// be sent to this GameObject via this function
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            // Frame messages from the warp and attack animations decide exactly when collision
            // turns off or on, when the enemy turns toward the target and when each shot is fired.
            switch (messageName)
            {
                case "DisableCollision":
                    SetCollisionActive(false);
                    break;
                case "EnableCollision":
                    SetCollisionActive(true);
                    break;
                case "FaceTarget":
                    FaceTarget();
                    break;
                case "Shoot":
                    ShootProjectileAttack();
                    break;
            }
        }

        /// <summary>
        /// An editor click adds a warp point at the mouse position relative to the enemy.
        /// propertyName and linkedObject are ignored, and the method always reports that it handled
        /// the click.
        /// </summary>
        public override bool EditProperty(string propertyName, Vector2 mousePos, GameObjectHandle linkedObject)
        {
            // Snaps to the enemy's vertical axis when the click is within 3 units. For example,
            // Position2D (100,50) and a click at (102,80) give an offset of (0,30).
            if (Math.Abs(mousePos.X - Position2D.X) < 3)
            {
                mousePos.X = Position2D.X;
            }

            // Allow vertical movement to snap to horizontal axis
            if (Math.Abs(mousePos.Y - Position2D.Y) < 3)
            {
                mousePos.Y = Position2D.Y;
            }

            // Set values on click
            WarpPoints.Add(new WarpPoint(mousePos - Position2D));

            return true;
        }

        /// <summary>
        /// Stops the enemy and allows him to do his attack.
        /// </summary>
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            // The base idle handler runs first, then one of the two countdowns advances on each
            // tick.
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                default: break;

                case FSM.StateStep.Tick:
                    {
                        if (!_isHurt)
                        {
                            _target = GetTarget();

                            if (_projectileAttackReadyAfterTimer)
                            {
                                _projectileAttackTimer -= deltaTime;
                                // Off screen, the timer can sit at or below zero; the attack
                                // starts on the first tick the enemy is visible.
                                if (_projectileAttackTimer <= 0 && IsVisibleOnScreen)
                                {
                                    _fsm.ChangeState((byte)MagicImpStates.ProjectileAttack);
                                }
                            }
                            else
                            {
                                _warpTimer -= deltaTime;

                                if (_warpTimer <= 0.0f)
                                {
                                    // A warp can only follow an attack, or start the cycle when
                                    // AttackFirst is false, because the attack state clears the
                                    // ready flag.
                                    _fsm.ChangeState((byte)MagicImpStates.WarpOut);
                                }
                            }
                        }
                    }
                    break;
            }
        }

        protected void StateWarpOut(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                default: break;

                case FSM.StateStep.Enter:
                    {
                        FaceTarget();
                        PlayAnimation("Teleportout", false);
                        // Setting the flag here means the enemy attacks next after reappearing, so
                        // warps and attacks alternate.
                        _projectileAttackReadyAfterTimer = true;

						if (IsVisibleOnScreen)
						{
                            AudioManager.Singleton.PlaySound(WarpOutSound);
						}
                    }
                    break;

                case FSM.StateStep.Tick:
                    {
                        // Stays in this state until the one-shot Teleportout animation finishes.
                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)MagicImpStates.Hidden);
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    break;
            }
        }


        protected void StateHidden(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                default: break;

                case FSM.StateStep.Enter:
                    {
                        // While hidden, the enemy is invisible and has no collision; _localTimer
                        // measures the time spent hidden.
                        Animator.Visible = false;
                        _localTimer = 0f;

                        SetCollisionActive(false);
                    }
                    break;

                case FSM.StateStep.Tick:
                    {
                        _localTimer += deltaTime;

                        if (_localTimer >= HiddenDuration)
                        {
                            // The destination is chosen only once HiddenDuration has passed, just
                            // before warping in.
                            CalculateWarpTarget();
                            _fsm.ChangeState((byte)MagicImpStates.WarpIn);
                        }
                    }
                    break;
            }
        }


        protected void StateWarpIn(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                default: break;

                case FSM.StateStep.Enter:
                    {
                        Animator.Visible = true;
                        FaceTarget();
                        // Moves the enemy while still hidden from the previous state, then
                        // recomputes visibility at the new position so the sound check below uses
                        // it.
                        Position = _warpTarget;
                        PlayAnimation(GetIdleAnimName(), false);
                        RecomputeVisibleOnScreen();

						if (IsVisibleOnScreen)
						{
                            AudioManager.Singleton.PlaySound(WarpInSound);
						}

                        // Teleportin replaces the idle animation started above, and the Tick step
                        // waits for it to finish.
                        PlayAnimation("Teleportin", false);
                    }
                    break;

                case FSM.StateStep.Tick:
                    {
                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    {
                        // Later warp countdowns use WarpDelay alone, and collision comes back only
                        // once the warp-in ends.
                        _warpTimer = WarpDelay;
                        SetCollisionActive(true);
                    }
                    break;
            }
        }


        protected void StateProjectileAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                default: break;

                case FSM.StateStep.Enter:
                    {
                        // Starts a new volley: the shot angles begin at index 0, and clearing the
                        // flag makes the next idle phase count down to a warp.
                        PlayAnimation("Attack", false);
                        _projectileAttackShotIndex = 0;
                        _projectileAttackReadyAfterTimer = false;
                        FaceTarget();
                    }
                    break;

                case FSM.StateStep.Tick:
                    {
                        // Returns to idle once the one-shot Attack animation finishes, after it
                        // has sent its "Shoot" messages.
                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    {
                        _projectileAttackCompletedCount++;
                        // The next attack countdown uses AttackDelay without the initial delay; it
                        // only runs after a warp has set the ready flag again.
                        _projectileAttackTimer = AttackDelay;
                    }
                    break;
            }
        }
    }
}
