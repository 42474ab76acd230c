/*
 * An enemy that alternates between hiding and appearing next to its target. While invisible it
 * waits, then scans the collision layer beside the target for a stack of free tile rows inside the
 * camera view and moves there. It then teleports in, charges a high or low projectile, fires it,
 * and teleports out again. Each phase is an FSM state added in AddStates, and _stateTimer, _target
 * and _throwTargetPosition carry data from one state to the next. Animation messages spawn the
 * projectile and switch hurtability partway through the teleport animation, which plays reversed
 * to arrive and forward to leave.
 */
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor.Projectiles;
using Paris.System.FSM;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Paris.Game.Actor
{
    public class Wizard : Enemy
    {
        protected enum WizardStates
        {
            /// <summary>
            /// State ids continue after Enemy.EnemyStates.Count so they follow the base states in
            /// the same FSM.
            /// </summary>
            Invisible = (int)Enemy.EnemyStates.Count,
            TeleportIn,
            PreProjectileAttack,
            ChargeProjectileAttack,
            ProjectileAttack,
            PostProjectileAttack,
            TeleportOut,
            Count
        }

        private static string DEFAULT_PROJECTILE_PROJECT_TEMPLATE =  "Projectiles\\WizardProjectile";


        /// <summary>
        /// How long to wait before charging an attack after teleporting
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("How long to wait before charging an attack after teleporting")]
        public float AttackWaitDuration { get; set; }

        /// <summary>
        /// How long to charge an attack before attacking
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("How long to charge an attack before attacking")]
        public float AttackChargeDuration { get; set; }

        /// <summary>
        /// How long to wait before teleporting out of the scene after an attack
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("How long to wait before teleporting out of the scene after an attack")]
        public float TeleportOutDelay { get; set; }

        /// <summary>
        /// How long to wait before teleporting back in the scene teleporting out
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("How long to wait before teleporting back in the scene teleporting out")]
        public float TeleportInDelay { get; set; }

        /// <summary>
        /// Projectile path
        /// </summary>
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Projectile to spawn")]
        public string ProjectilePath { get; set; } = DEFAULT_PROJECTILE_PROJECT_TEMPLATE;

        /// <summary>
        /// Projectile Speed
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Projectile Speed")]
        public float ProjectileSpeed { get; set; }

        /// <summary>
        /// Teleport distance when teleporting in front of target
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Teleport distance when teleporting in front of target")]
        public float TeleportDistanceInFrontOfTarget { get; set; }

        /// <summary>
        /// Teleport distance when teleporting behind the target
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Teleport distance when teleporting behind the target")]
        public float TeleportDistanceBehindTarget { get; set; }

        /// <summary>
        /// Maximum Teleport vertical distance relative to the target
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Maximum Teleport vertical distance relative to the target")]
        public float TeleportVerticalDistanceMax { get; set; }

        /// <summary>
        /// Teleport sound
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Sounds"), Description("")]
        public SoundID TeleportSound { get; set; } = new SoundID();

        /// <summary>
        /// Charge sound
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Sounds"), Description("")]
        public SoundID ChargeSound { get; set; } = new SoundID("FoeWizardAttackCharge");

        /// <summary>
        /// Shoot sound
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Sounds"), Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("FoeWizardAttackRelease");

        #region Instance Properties
        
        /// <summary>
        /// Rectangle in the target is considered valid.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Rectangle in the target is considered valid.")]
        public Rectangle TeleportBounds
        {
            get
            {
                return _teleportBounds;
            }
            set
            {
                _teleportBounds = value;
            }
        }
        protected Rectangle _teleportBounds;
        #endregion // Instance Properties



        /// <summary>
        /// Countdown shared by Invisible, PreProjectileAttack, ChargeProjectileAttack and
        /// PostProjectileAttack; each of their Enter steps reloads it with its own duration.
        /// </summary>
        protected float _stateTimer;
        /// <summary>
        /// Picked at random when charging and reused by StateProjectileAttack, so the release
        /// animation matches the charge height.
        /// </summary>
        protected bool _isAttackHigh;

        /// <summary>
        /// Which side of the target the next landing uses. It flips after every successful
        /// teleport, so appearances alternate sides.
        /// </summary>
        protected bool _shouldTeleportInFront = true;
        /// <summary>
        /// False until the first TeleportIn, which lets the first appearance skip TeleportInDelay.
        /// </summary>
        protected bool _hasTeleported;

        /// <summary>
        /// Candidate landing points, cleared and refilled on every search in StateInvisible.
        /// </summary>
        private List<Vector2> _validTeleportPositions = new List<Vector2>();

        /// <summary>
        /// Aim point read by the Shoot message. It is set when charging starts and refreshed at
        /// release if there is a target.
        /// </summary>
        private Vector3 _throwTargetPosition;

        public Wizard()
        {
            AttackWaitDuration = 0.5f;
            AttackChargeDuration = 1f;
            TeleportOutDelay = 0.5f;
            TeleportInDelay = 2f;
            ProjectileSpeed = 200f;
            TeleportDistanceInFrontOfTarget = 128f;
            TeleportDistanceBehindTarget = 32f;
            TeleportVerticalDistanceMax = 64f;
            // Default bounds run from -200 to +200 in X and from -100 to +100 in Y once
            // StateInvisible offsets them by InitialPosition.
            _teleportBounds = new Rectangle(-200,-100, 400, 200);
        }

        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateInvisible));
            _fsm.AddState(new FSM.State(StateTeleportIn));
            _fsm.AddState(new FSM.State(StatePreProjectileAttack));
            _fsm.AddState(new FSM.State(StateChargeProjectileAttack));
            _fsm.AddState(new FSM.State(StateProjectileAttack));
            _fsm.AddState(new FSM.State(StatePostProjectileAttack));
            _fsm.AddState(new FSM.State(StateTeleportOut));
        }

        public override void Init()
        {
            _canThink = false;
            base.Init();
            _pushback.CanPushbackBeMirrored = false;
            // Four projectiles are pooled ahead of time for ProjectilePath.
            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 4);
        }

        public override void Reset()
        {
            base.Reset();

            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                // Movement is stopped and disabled, so the wizard changes position only by the
                // direct Position assignment in StateInvisible.
                BodyComponent.Displacement.Enabled = false;
            }

            // Clearing the teleport history restores first-appearance behaviour: no
            // TeleportInDelay wait, and the first landing on the in-front side.
            _validTeleportPositions.Clear();
            _hasTeleported = false;
            _shouldTeleportInFront = true;

            // The cheat key zeroes the four timings on the properties themselves, so they stay
            // zero on later resets too.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                TeleportInDelay = 0f;
                TeleportOutDelay = 0f; 
                AttackChargeDuration = 0f;
                AttackWaitDuration = 0f;
            }
        }

        public override void RenderEditor()
        {
            base.RenderEditor();
        }
        public override void Render()
        {
            base.Render();
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            // Visibility is refreshed first so the check below reflects the current frame. Any
            // message arriving while off screen is ignored, Shoot included, so no projectile
            // spawns then.
            UpdateScreenVisibility();
            if (IsVisibleOnScreen)
            {
                if (messageName == "Shoot")
                {
                    var proj = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, ParisMath.ToVector3(this.GetAnchorPoint(0)), true, true);
                    // The projectile starts at anchor point 0 and flies toward
                    // _throwTargetPosition at ProjectileSpeed. For example, an aim point 300 units
                    // along +X from the spawn gives a velocity of (200, 0, 0) at the default
                    // speed.
                    proj.Throw(Vector3.Zero, Vector3.Zero, Vector3.Normalize(_throwTargetPosition - proj.Position) * ProjectileSpeed);

                    if (IsVisibleOnScreen)
                        AudioManager.Singleton.PlaySound(ShootSound);
                }
                else if (messageName == "TeleportForward")
                {
                    // At this marker the wizard becomes hurtable and damaging when the animation
                    // runs reversed (arriving, from TeleportIn), and stops being so when it runs
                    // forward (leaving, from TeleportOut). The sound plays here only when leaving.
                    CanBeHurt = Animator.IsPlayingReversed;
                    CanDoDamage = CanBeHurt;

                    if (!Animator.IsPlayingReversed)
                        AudioManager.Singleton.PlaySound(TeleportSound);
                }
                else if (messageName == "TeleportReverse")
                {
                    // Arrivals play their teleport sound at this separate marker instead.
                    if (Animator.IsPlayingReversed)
                        AudioManager.Singleton.PlaySound(TeleportSound);
                }
            }
        }

        /// <summary>
        /// Idle lasts one update: Enter makes the wizard hurtable and damaging, then the first
        /// Update hands over to Invisible.
        /// </summary>
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    CanBeHurt = true;
                    CanDoDamage = true;
                    PlayAnimation(GetIdleAnimName());
                    break;

                case FSM.StateStep.Update:
                    _fsm.ChangeState((byte)WizardStates.Invisible);
                    break;
            }
        }

        protected void StateInvisible(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // While hidden the wizard can neither be hurt nor deal damage, and the
                    // animator stays hidden until Exit shows it again.
                    CanBeHurt = false;
                    CanDoDamage = false;
                    PlayAnimation(GetIdleAnimName());
                    Animator.Visible = false;
                    // The first search runs at once; later ones wait TeleportInDelay, 2 by
                    // default.
                    _stateTimer = _hasTeleported ? TeleportInDelay : 0;
                    break;

                case FSM.StateStep.Update:

                    // Once the timer runs out it stays at or below zero, so with no target, or a
                    // target out of bounds, the search is retried on every update.
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _target = GetTarget();
                        if (_target != null)
                        {
                            // The instance bounds are relative to InitialPosition, not the current
                            // position, so only targets near the placement point trigger a
                            // teleport.
                            var boundsRelativeToAnchor = _teleportBounds;
                            boundsRelativeToAnchor.Offset(ParisMath.ToPoint(InitialPosition));
                            if (ParisMath.Contains(boundsRelativeToAnchor, _target.Position))
                            {
                                // The landing side is +X when _shouldTeleportInFront is set and -X
                                // otherwise. The distance is TeleportDistanceInFrontOfTarget when
                                // IsFacingTarget reports the target facing that side, and
                                // TeleportDistanceBehindTarget otherwise. With the defaults and
                                // the target facing +X, a +X landing sits 128 units out; facing
                                // the other way, 32.
                                var initialTeleportFacingInFront = ParisMath.IsFacingTarget(Vector3.Zero, _target.HorizontalFlipped, Vector3.UnitX * (_shouldTeleportInFront ? 1 : -1));
                                var teleportPos = _target.Position2D + Vector2.UnitX * (initialTeleportFacingInFront ? TeleportDistanceInFrontOfTarget : TeleportDistanceBehindTarget) * (_shouldTeleportInFront ? 1 : -1);

                                // calculate list of possible valid tile positions
                                _validTeleportPositions.Clear();
                                var _castInfo = new RayCastInfo(Vector2.Zero, Vector2.Zero, PlayfieldFlag.GameObject | PlayfieldFlag.Platform | PlayfieldFlag.Wall, CollisionFlag.Movement);
                                // The current frame's width, and its height below, serve as the
                                // wizard's size for the search.
                                float width = Animator.GetCurrentFrameRect().Width;

                                var layer = Scene2d.Active.Playfield.CollisionLayer;
                                // The scan starts at the tile under the left edge of that width,
                                // offset by +TeleportVerticalDistanceMax in Y. The 0.1 keeps a
                                // point lying exactly on a tile boundary in the preceding row.
                                var initialTile = layer.ConvertCoordToTile(ParisMath.Offset(teleportPos, -width / 2, TeleportVerticalDistanceMax - 0.1f), Vector2.Zero);
                                // With a tile scale of 16, the default reach of 64 gives 8 rows to
                                // scan. A frame 30 wide and 40 tall gives 2 columns and a
                                // threshold of 3 free rows.
                                int tileRequiredCount = (int)Math.Ceiling(TeleportVerticalDistanceMax * 2 / layer.TileScale);
                                int tileWidthCount = (int)Math.Ceiling((width) / layer.TileScale);
                                int availabilityCount = 0;
                                int availabilityThreshold = (int)Math.Ceiling(this.Animator.GetCurrentFrameRect().Height / (float)layer.TileScale);
                                var cameraZone = Scene2d.Active.CurrentCamera.GetScreenZone();

                                // Rows are scanned toward lower indices from the start row,
                                // clamped to the layer height, stopping at row 0 or after
                                // tileRequiredCount rows.
                                for (int i = Math.Min((int)initialTile.Y, layer.Height - 1); i >= 0 && i < layer.Height; --i)
                                {
                                    if (i <= initialTile.Y - tileRequiredCount)
                                        break;
                                    bool foundSomethingWrong = false;
                                    // A row counts as free only if each column across the frame
                                    // width has a zero collision mask; columns outside the layer
                                    // are not checked.
                                    for (int j = (int)initialTile.X; j < initialTile.X + tileWidthCount && j >= 0 && j < layer.Width; ++j)
                                    {
                                        if (Scene.Playfield.CollisionLayer.TileMap[i][j].Mask != 0)
                                        {
                                            foundSomethingWrong = true;
                                            break;
                                        }
                                    }

                                    if (!foundSomethingWrong)
                                    {
                                        // add the availability by 1. once it reaches the threshold (i.e. character height), the position is a candidate
                                        ++availabilityCount;

                                        // Every row at which the free run has reached the
                                        // threshold adds a candidate, so a tall open area produces
                                        // several.
                                        if (availabilityCount >= availabilityThreshold)
                                        {
                                            // The candidate is anchored at row i +
                                            // availabilityThreshold, the row just past the
                                            // threshold-high window of free rows starting at i. It
                                            // is then shifted by half the width minus half a tile
                                            // in X and by minus half a tile in Y, and kept only if
                                            // it lies in the camera zone.
                                            var nTeleportPos = layer.ConvertTileToCoord(new Vector2(initialTile.X, i + availabilityThreshold), Vector2.Zero);

                                            nTeleportPos = ParisMath.Offset(nTeleportPos, width / 2 - layer.TileScale / 2, -layer.TileScale / 2);

                                            // verify the bounds
                                            if (ParisMath.Contains(cameraZone, nTeleportPos))
                                                _validTeleportPositions.Add(nTeleportPos);
                                        }
                                    }
                                    else
                                    {
                                        // otherwise restart
                                        availabilityCount = 0;
                                    }
                                }

                                // pick random teleport point, and place character there
                                if (_validTeleportPositions.Count > 0)
                                {
                                    // The side alternates only after a successful landing, so a
                                    // failed search retries the same side; with no candidate the
                                    // state re-requests Invisible.
                                    _shouldTeleportInFront = !_shouldTeleportInFront;
                                    // A value from BehaviorRandomizer, taken modulo the count,
                                    // picks one candidate.
                                    Position = ParisMath.ToVector3(_validTeleportPositions[ParisMath.GetRandomInt(BehaviorRandomizer) % _validTeleportPositions.Count]);

                                    _fsm.ChangeState((byte)WizardStates.TeleportIn);
                                }
                                else
                                    _fsm.ChangeState((byte)WizardStates.Invisible);
                            }
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    // The animator is shown again on leaving, ready for the teleport-in animation.
                    Animator.Visible = true;
                    break;
            }
        }

        protected void StateTeleportIn(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    CanBeHurt = false;
                    CanDoDamage = false;
                    FaceTarget();
                    PlayAnimation("Teleport");
                    Animator.PlayReversed();
                    // The teleport animation plays reversed to appear, and the wizard turns
                    // hurtable only at its TeleportForward marker. Setting _hasTeleported makes
                    // every later hidden phase wait TeleportInDelay.
                    _hasTeleported = true;

                    break;

                case FSM.StateStep.Update:
                    if (Animator.Finished)
                        _fsm.ChangeState((byte)WizardStates.PreProjectileAttack);
                    break;
            }
        }

        protected void StatePreProjectileAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    CanBeHurt = true;
                    CanDoDamage = true;
                    PlayAnimation(GetIdleAnimName());
                    _stateTimer = AttackWaitDuration;

                    break;

                case FSM.StateStep.Update:
                    _target = GetTarget();
                    FaceTarget();

                    // If the wait expires on the same update a hit lands, the charge still starts;
                    // otherwise a hit abandons the attack and teleports out.
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                        _fsm.ChangeState((byte)WizardStates.ChargeProjectileAttack);
                    else if (_isHurt)
                        _fsm.ChangeState((byte)WizardStates.TeleportOut);
                    break;
            }
        }


        protected void StateChargeProjectileAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        CanBeHurt = true;
                        CanDoDamage = true;
                        _target = GetTarget();
                        FaceTarget();
                        // A random value above 0.5 selects the high charge and release animations.
                        _isAttackHigh = ParisMath.GetRandom(BehaviorRandomizer) > (1 /2.0);
                        PlayAnimation(_isAttackHigh ? "Attackhighcharge" : "Attacklowcharge");

                        if (IsVisibleOnScreen)
                            AudioManager.Singleton.PlaySound(ChargeSound);

                        _stateTimer = AttackChargeDuration;

                        // The aim locks onto the centre of the target's collision. With no target
                        // it becomes a point 100 units from the wizard at a random angle.
                        if(_target != null)
                            _throwTargetPosition = ParisMath.ToVector3(_target.BodyComponent.GetCollisionAtWorldPos().Center);
                        else
                            _throwTargetPosition = Position + ParisMath.Vector3FromAngle((float)ParisMath.GetRandom(BehaviorRandomizer) * (float)Math.PI * 2)*100;
                    }

                    break;

                case FSM.StateStep.Update:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                        _fsm.ChangeState((byte)WizardStates.ProjectileAttack);
                    else if (_isHurt)
                        _fsm.ChangeState((byte)WizardStates.TeleportOut);
                    break;
            }
        }

        protected void StateProjectileAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        CanBeHurt = true;
                        CanDoDamage = true;
                        // The aim is refreshed at release so it follows a moving target; without a
                        // target the random point from charging is kept.
                        if(_target != null)
                            _throwTargetPosition = ParisMath.ToVector3(_target.BodyComponent.GetCollisionAtWorldPos().Center);

                        // The Shoot message from this animation spawns the projectile, and the
                        // state waits for the animation to finish.
                        PlayAnimation(_isAttackHigh ? "Attackhigh" : "Attacklow");
                    }

                    break;

                case FSM.StateStep.Update:
                    if (Animator.Finished)
                        _fsm.ChangeState((byte)WizardStates.PostProjectileAttack);
                    break;
            }
        }

        protected void StatePostProjectileAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    CanBeHurt = true;
                    CanDoDamage = true;
                    PlayAnimation(GetIdleAnimName());
                    _stateTimer = TeleportOutDelay;

                    break;

                case FSM.StateStep.Update:
                    _target = GetTarget();
                    FaceTarget();

                    // Both branches lead to TeleportOut; a hit only ends the wait early.
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                        _fsm.ChangeState((byte)WizardStates.TeleportOut);
                    else if (_isHurt)
                        _fsm.ChangeState((byte)WizardStates.TeleportOut);
                    break;
            }
        }


        protected void StateTeleportOut(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // The wizard stays hurtable until the TeleportForward marker in the
                    // forward-playing animation clears it.
                    CanBeHurt = true;
                    CanDoDamage = true;
                    PlayAnimation("Teleport");
                    break;

                case FSM.StateStep.Update:
                    // Back in Invisible, _hasTeleported is true, so the next appearance waits
                    // TeleportInDelay.
                    if (Animator.Finished)
                        _fsm.ChangeState((byte)WizardStates.Invisible);
                    break;
            }
        }
    }
}
