/*
 * Level-placed spell hazard that never expires and ignores walls, applies its Spell to a Player it
 * hits, and can travel repeatedly along curves. When not in the editor, Init creates a
 * CurveFollower for whichever of CanMoveX and CanMoveY is set. PostTick advances the follower
 * until it reaches its destination and then starts a one-second pause. Tick counts that pause
 * down, snaps back to InitialPosition, and starts the next run toward InitialPosition plus
 * CurveDestinationOffset.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine.Physic;
using Paris.Damage;
using Paris.Game.System;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.System;
using Paris.Engine.Context;
using Paris.Engine.Messaging;
using Paris.Engine.Gameplay;
using Paris.Engine.Types;
using Paris.Game.Combat;
using Paris.Game.Recorder;
using Paris.System.FSM;
using Paris.Engine.Scene;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.System.Input;
using Paris.Game.Spells;

namespace Paris.Game.Actor.Projectiles
{
    public class StandaloneSpell : AnimatedProjectile
    {
        private string _spellPath = "";

        [SpellPath, GameObjectAttributes(GameObjectAttributes.PropertyScope.Level), Category("Instance"), Description("Spell applied if projectile hits a player.")]
        public string Spell
        {
            get { return _spellPath; }
            set
            {
                _spellPath = value;
                if (_spellPath != null && _spellPath.Length > 0)
                {
                    // The spell is loaded and initialized when the path is set. A null or empty
                    // path stores the path but leaves _spell as it was.
                    _spell = ContextManager.Singleton.LoadContent<Spell>(_spellPath);
                    _spell.Init();
                }
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Level), Category("Movement"), Description("")]
        public ParisCurve CurveX { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Level), Category("Movement"), Description("")]
        public ParisCurve CurveY { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Level), Category("Movement"), Description("")]
        public bool CanMoveX { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Level), Category("Movement"), Description("")]
        public bool CanMoveY { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Level), Category("Movement"), Description("")]
        public float CurveMovementSpeed { get; set; } = 64f;

        /// <summary>
        /// Destination relative to the start; for example, a start of (100, 50) with the default
        /// (128, 0) gives (228, 50).
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Level), Category("Movement"), Description("")]
        public Vector2 CurveDestinationOffset { get; set; } = new Vector2(128f, 0f);

        public override bool ShouldRecord => false;

        public override bool HasTimeLimit => false;

        private Spell _spell;
        private CurveFollower _curveFollower;
        /// <summary>
        /// Null means the follower is moving; a value means the remaining pause in seconds.
        /// </summary>
        private float? _pauseTimer;

        public StandaloneSpell()
        {
            // Wall hits are disabled on both axes, so curve movement is never cut short by the
            // playfield.
            CanHitWallOnX = false;
            CanHitWallOnY = false;
        }

        public override void Init()
        {
            base.Init();

            // With neither axis enabled, or in the editor, _curveFollower stays null and Tick and
            // PostTick skip all movement.
            if (!ContextManager.Singleton.EditorMode && CanMoveX && !CanMoveY)
            {
                _curveFollower = new CurveFollower(this, CurveX, null);
            }
            else if (!ContextManager.Singleton.EditorMode && !CanMoveX && CanMoveY)
            {
                _curveFollower = new CurveFollower(this, null, CurveY);
            }
            else if (!ContextManager.Singleton.EditorMode && CanMoveX && CanMoveY)
            {
                _curveFollower = new CurveFollower(this, CurveX, CurveY);
            }
        }

        public override void Reset()
        {
            base.Reset();
            SetupEnemyProjectile();

            // Set after SetupEnemyProjectile so that these damage settings take effect for every
            // reuse.
            _damageInfo.TreatShieldAsVulnerability = true;
            _damageInfo.DamageProperties = DamageFlag.DamagesPlayer | DamageFlag.Wound;
            _damageInfo.AttackID = int.MinValue;

            // A null pause lets PostTick drive the follower immediately after a reset.
            _pauseTimer = null;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (_curveFollower != null && _pauseTimer.HasValue)
            {
                if (_pauseTimer > 0)
                {
                    _pauseTimer -= deltaTime;
                }
                else
                {
                    // Snapping back to InitialPosition makes each run start from the same place,
                    // so the movement repeats the same path.
                    Position = InitialPosition;
                    _curveFollower.StartWithSpeed(ParisMath.ToVector2(InitialPosition) + CurveDestinationOffset, CurveMovementSpeed);
                    _pauseTimer = null;
                }
            } 
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            if (_curveFollower != null && !_pauseTimer.HasValue)
            {
                _curveFollower.PostTick(deltaTime);
                // Starting the pause also stops PostTick from advancing the follower until Tick
                // restarts it.
                if (_curveFollower.HasReachedDestination)
                {
                    _pauseTimer = 1f; // 1 second of delay so the spell doesn't move constantly
                }
            }
        }

        protected override void OnHitTarget(AttackResult attackResult)
        {
            base.OnHitTarget(attackResult);
            if (attackResult != null
                && attackResult.Victim != null
                && attackResult.Result == 0
                && _spell != null
                && attackResult.Victim is Player)
            {
                _spell.Apply(attackResult.Victim as Player);
            }
        }
    }
}
