/*
 * A destructible scenery character that stays idle until killed, then optionally spawns a
 * pre-death effect and waits PreDeathDuration before playing its death animation and effect and
 * releasing hidden pickups. Its collision is either a solid body or, by default, tiles written
 * into the playfield collision layer by PlaceTiles. Those tiles are filled on Reset while alive
 * and cleared on entering Dying. Pickups registered before the scene starts are queued and moved
 * into the main list on the next Tick, so StartDeath only sees pickups that have been moved. On
 * its first idle tick it ray-casts downward to link itself to a supporting body.
 */
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor.Pickups;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.System.FSM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Paris.Game.Actor.Breakables
{
    public class Breakable : Character
    {
        #region variables

        /// <summary>
        /// Set after the first Idle Execute runs the downward link test; Reset clears it so the
        /// test runs again.
        /// </summary>
        private bool _hasTestedLinks;
        /// <summary>
        /// Holds pickups added before the scene started; Tick drains it into _pickups.
        /// </summary>
        private List<Pickup> _pickupsToAddWhenStarted = new List<Pickup>();
        private List<Pickup> _pickups = new List<Pickup>();
        /// <summary>
        /// Seconds left before StartDeath runs while Dying; it stays 0 when no pre-death effect was
        /// spawned.
        /// </summary>
        private float _preDeathTimer;
        /// <summary>
        /// Keeps StartDeath to a single call per Dying state.
        /// </summary>
        private bool _startedDeath;
        private AnimationID _idleAnimation = new AnimationID();

        #endregion

        #region ctors

        public Breakable()
        {
            _damageTaker.CanBeInvulnerable = false;
        }

        #endregion

        #region properties

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Starting animation")]
        public AnimationID IdleAnimation
        {
            get
            {
                return _idleAnimation;
            }
            set
            {
                _idleAnimation = value;

                // update current animation on callback
                if (ContextManager.Singleton.EditorMode)
                    OnIdleAnimationChanged();
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("The effect to spawn when this breakable dies.")]
        public AnimationID DeathAnimation { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("The effect to spawn when this breakable dies.")]
        [ActorPath("FX", typeof(ParticleFX))]
        public string DeathFXPath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("The effect to spawn when this breakable dies, before the death animation and death fx.")]
        [ActorPath("FX", typeof(ParticleFX))]
        public string PreDeathFXPath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Duration that the pre-death effect takes before death happens.")]
        public float PreDeathDuration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Offset to spawn death-related things, relative to collision center.")]
        public Vector2 DeathSpawnOffset { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Object collision will use tiles so they get interpreted at the same time as the playfiled. This fixes some collision glitches.")]
        public bool ReplaceCollisionWithTiles { get; set; } = true;

        /// <summary>
        /// With no death animation there is nothing to show after death, so the object disappears.
        /// </summary>
        public override bool DisapearOnDeath => DeathAnimation.IsEmpty;

        public override bool IgnoreGameGoblinScaleAndRotate => true;

        #endregion

        #region methods

        public override void Init()
        {
            base.Init();

            IdleAnimation.Source = Animator;
            DeathAnimation.Source = Animator;

            // Pools of three instances per effect path are created only outside the editor.
            if (!ContextManager.Singleton.EditorMode)
            {
                if (!string.IsNullOrEmpty(DeathFXPath))
                    GameObjectPoolManager.Singleton.AddPool(DeathFXPath, 3);
                if (!string.IsNullOrEmpty(PreDeathFXPath))
                    GameObjectPoolManager.Singleton.AddPool(PreDeathFXPath, 3);
            }

            // Both lists are emptied so no pickup carries over from a previous use.
            _pickups.Clear();
            _pickupsToAddWhenStarted.Clear();
        }

        public override void Uninit()
        {
            base.Uninit();

            _pickups.Clear();
            _pickupsToAddWhenStarted.Clear();
        }

        public override void Reset()
        {
            base.Reset();

            // Only _pickups is cleared here; pickups still waiting in the queue survive a Reset.
            _pickups.Clear();
            _hasTestedLinks = false;
            _preDeathTimer = 0;
            _startedDeath = false;

            if (!(BodyComponent is null))
            {
                // if we want to lay it as a tile on the playfield
                if (!ReplaceCollisionWithTiles)
                {
                    // In solid-body mode the body collides with characters only.
                    BodyComponent.CollisionType = CollisionFlag.SolidEnemy;
                    BodyComponent.CollisionMask = CollisionFlag.CharacterOnly;
                }
                else
                {
                    // In tile mode the body itself ignores collisions, and the collision layer
                    // tiles do the blocking.
                    BodyComponent.CollisionType = CollisionFlag.Ignore;
                    BodyComponent.CollisionMask = CollisionFlag.None;
                    BodyComponent.PlayfieldType = PlayfieldFlag.Solid;

                    PlaceTiles();
                }
            }

            if (ContextManager.Singleton.EditorMode == false)
                _fsm.SetState((byte)CharacterStates.Idle);
        }

        private void PlaceTiles()
        {
            // The value is 1 when not IsDead and 0 otherwise, so the same method fills the area
            // while the object is alive and empties it once it is dead.
            var tileValue = IsDead ? 0 : 1;

            var layer = Scene2d.Active.Playfield.CollisionLayer;
            if (!(layer is null))
            {
                var rect = BodyComponent.CollisionRect;
                rect.Offset((int)Position.X, (int)Position.Y);
                // This shrinks the rectangle by 2 px on every side. Example: a 32x32 rectangle at
                // (100, 200) becomes 28x28 at (102, 202), which keeps tiles the body barely
                // touches out of the fill.
                rect.Inflate(-2, -2);

                var rectTL = layer.ConvertCoordToTile(new Vector2(rect.Left, rect.Top), Vector2.Zero, false);
                var rectBR = layer.ConvertCoordToTile(new Vector2(rect.Right, rect.Bottom), Vector2.Zero, false);
                // The top-left corner is clamped to Width and Height, not Width-1 and Height-1. A
                // corner past the edge therefore yields an empty loop rather than an out-of-range
                // index.
                rectTL.X = Math.Min(layer.Width, rectTL.X);
                rectTL.Y = Math.Min(layer.Height, rectTL.Y);
                rectBR.X = Math.Min(layer.Width - 1, rectBR.X);
                rectBR.Y = Math.Min(layer.Height - 1, rectBR.Y);

                // The bounds include the bottom-right tile, hence the +1.
                for (int y = (int)rectTL.Y; y < rectBR.Y + 1; y++)
                {
                    for (int x = (int)rectTL.X; x < rectBR.X + 1; x++)
                    {
                        layer.TileMap[y][x].TileID = tileValue;
                    }
                }
            }
        }

        public void OnIdleAnimationChanged()
        {
            // This does nothing outside the editor or when no idle animation is set.
            if (ContextManager.Singleton.EditorMode && !(_idleAnimation is null))
                Animator.CurrentAnimationID = _idleAnimation.GetAnimID();
        }

        public void AddPickup(Pickup pickup)
        {
            // Before the scene starts, pickups are queued; Tick moves them over later.
            if (Scene2d.Active.Started == false)
            {
                _pickupsToAddWhenStarted.Add(pickup);
            }
            else
            {
                _pickups.Add(pickup);
            }
        }

        public override CollisionFlag GetAttackBoxDefaultType()
        {
            return CollisionFlag.EnemyAttack;
        }

        public override CollisionFlag GetVulnerabilityBoxDefaultType()
        {
            return CollisionFlag.EnemyProtected;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // The queue is drained every tick, so a queued pickup is releasable from the first
            // tick after the scene starts.
            foreach (var pickup in _pickupsToAddWhenStarted)
            {
                _pickups.Add(pickup);
            }
            _pickupsToAddWhenStarted.Clear();
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            // While in the editor, the idle animation is re-applied on every editor render.
            Animator.CurrentAnimationID = IdleAnimation.GetAnimID();
        }

        public override AttackResult ApplyAttack(GameObject2d attacker, int attackBoxIndex, DamageInfo dmg, int vulnerabilityBoxIndex)
        {
            // discard paladin's down attack if we're not colliding along the x axis with the paladin. this is helpful in playfield with only a couple of down attacks.
            if (!(BodyComponent is null) && attacker is Paladin && (dmg as DamageInfoEx).IsDownAttack)
            {
                var paladin = attacker as Paladin;
                var palRect = ParisMath.OffsetExt(paladin.BodyComponent.CollisionRect, paladin.Position2D);
                palRect.Y = 0;
                var breakableRect = ParisMath.OffsetExt(BodyComponent.CollisionRect, Position2D);
                breakableRect.Y = 0;

                // Without horizontal overlap the attack returns Unaffected before the base damage
                // handling runs.
                if (!palRect.Intersects(breakableRect))
                    return AttackResult.Unaffected;
            }

            return base.ApplyAttack(attacker, attackBoxIndex, dmg, vulnerabilityBoxIndex);
        }

        protected virtual void StartPreDeath()
        {
            // spawn pre-death fx
            if (!(BodyComponent is null) && !string.IsNullOrEmpty(PreDeathFXPath))
            {
                // The effect spawns at the world-space collision center plus DeathSpawnOffset. The
                // timer is set only when the effect spawns; otherwise it stays 0 and death starts
                // on the next Dying Execute.
                GameObjectPoolManager.Singleton.SpawnObject(PreDeathFXPath, BodyComponent.GetCollisionAtWorldPos().Center.ToVector3() + DeathSpawnOffset.ToVector3(), true, true);
                _preDeathTimer = PreDeathDuration;
            }
            else
            {
                _preDeathTimer = 0f;
            }
        }

        protected virtual void StartDeath()
        {
            // This is set first so the Dying Execute check cannot call StartDeath again.
            _startedDeath = true;

            // start death animation
            if (!DeathAnimation.IsEmpty)
                Animator.CurrentAnimationID = DeathAnimation.GetAnimID();

            // Only pickups flagged as hidden are released, each receiving this breakable as the
            // source.
            foreach (var pickup in _pickups)
            {
                if (pickup.IsHiddenInBreakable)
                    pickup.ReleaseFromBreakable(this);
            }

            // spawn death fx
            if (!(BodyComponent is null) && !string.IsNullOrEmpty(DeathFXPath))
            {
                GameObjectPoolManager.Singleton.SpawnObject(DeathFXPath, BodyComponent.GetCollisionAtWorldPos().Center.ToVector3() + DeathSpawnOffset.ToVector3(), true, true);
            }
        }

        #endregion

        #region state machine

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // While idle, the body accepts links until the first Execute tick runs the
                    // test.
                    if (!(BodyComponent is null))
                        BodyComponent.LinkWithCollidedObjects = true;
                    Animator.CurrentAnimationID = IdleAnimation.GetAnimID();
                    break;
                case FSM.StateStep.Execute:
                    if (!(BodyComponent is null) && !_hasTestedLinks)
                    {
                        // The link test runs once per Reset, on the first idle tick.
                        _hasTestedLinks = true;
                        BodyComponent.LinkIsPermanent = true;
                        BodyComponent.LinkWithCollidedObjects = false;

                        // look right below us for a body to link with
                        var center = ParisMath.OffsetExt(BodyComponent.CollisionRect, Position2D).Center.ToVector2();
                        // The ray runs from the collision center down to 1 px past the bottom
                        // edge. Example: with Height 32, it is 32 / 2 + 1 = 17 px long and hits
                        // only platforms and character bodies, not playfield tiles.
                        var rayInfo = new RayCastInfo(center, center + Vector2.UnitY * (BodyComponent.CollisionRect.Height / 2 + 1), DirectionTests.Down, PlayfieldFlag.Platform, CollisionFlag.CharacterOnly);
                        rayInfo.IgnorePlayfieldTiles = true;

                        var hitPos = Vector2.Zero;
                        RigidBody hitBody;
                        // A link is made only if something was hit, this body has no parent and
                        // does not ignore links, the hit body accepts links, and this body is not
                        // already one of its children.
                        if (Scene2d.Active.CollisionManager.RayCast(rayInfo, out hitPos, out hitBody)
                            && !(hitBody is null)
                            && BodyComponent.LinkParent is null
                            && !BodyComponent.LinkIgnore
                            && hitBody.LinkWithCollidedObjects
                            && !hitBody.LinkedChildren.Contains(BodyComponent))
                        {
                            hitBody.LinkedChildren.Add(BodyComponent);
                            BodyComponent.LinkParent = hitBody;
                            // Linking is re-enabled after attaching, so this body passes the same
                            // acceptance check when other bodies test it.
                            BodyComponent.LinkWithCollidedObjects = true;
                        }
                    }
                    break;
            }
        }

        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDying(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // Both values are reset so a repeated Dying entry starts the sequence from
                    // scratch.
                    _preDeathTimer = 0f;
                    _startedDeath = false;
                    StartPreDeath();
                    // In tile mode this clears the tiles it laid, once IsDead holds.
                    if (ReplaceCollisionWithTiles && !(BodyComponent is null))
                        PlaceTiles();
                    // The HUD is told that the breakable wall tutorial is complete.
                    SendMessage(Scene.HUD, GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.BreakableWall));
                    break;
                case FSM.StateStep.Execute:
                    _preDeathTimer -= deltaTime;
                    // Death starts once the pre-death time has run out, and the FSM then moves to
                    // Dead.
                    if (_preDeathTimer <= 0 && !_startedDeath)
                    {
                        StartDeath();
                        _fsm.ChangeState((byte)CharacterStates.Dead);
                    }
                    break;
            }
        }

        #endregion
    }
}
