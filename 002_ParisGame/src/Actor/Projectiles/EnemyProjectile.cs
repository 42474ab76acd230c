/*
 * Enemy-side projectile that can apply a Spell to a Player it hits and can home toward a chosen
 * Player. SetTarget stores the target and reorients the speed once. After that, each Tick bends
 * the speed direction toward the target's vulnerability box center at a rate set by HomingSpeed,
 * keeping the speed magnitude. Reset calls SetupEnemyProjectile after the base reset.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine.Physic;
using Paris.Game.System;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Game.Combat;
using Paris.Game.Spells;
using Paris.Engine.Scene;

namespace Paris.Game.Actor.Projectiles
{
    public class EnemyProjectile : AnimatedProjectile
    {
        private string _spellPath = "";

        [SpellPath, GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Spell applied if projectile hits a player.")]
        public string Spell
        {
            get { return _spellPath; }
            set
            {
                _spellPath = value;
                if (_spellPath != null && _spellPath.Length > 0)
                {
                    // The spell is loaded and initialized as soon as the path is set. A null or
                    // empty path stores the path but leaves _spell as it was.
                    _spell = ContextManager.Singleton.LoadContent<Spell>(_spellPath);
                    _spell.Init();
                }
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Time it takes to fully reorient to target. 0 to not be homing.")]
        public float HomingSpeed { get; set; }

        public override bool ShouldRecord => false;

        private Spell _spell;

        public EnemyProjectile()
        {
        }


        public override void Reset()
        {
            base.Reset();
            SetupEnemyProjectile();
        }

        private Player _target;

        public void SetTarget(Player target, bool immediateReorient = true)
        {
            _target = target;
            // With deltaTime 1 and speed 1 the lerp factor is 1/1*1 = 1, so the direction snaps
            // fully onto the target right away.
            RecalculateDirection(1.0f, 1.0f);
        }

        private void RecalculateDirection(float deltaTime, float speed)
        {
            // A HomingSpeed of 0 or less, or no target, makes this a no-op, so the projectile
            // keeps a straight course.
            if (speed > 0 && _target != null)
            {
                Vector3 currentSpeed = BodyComponent.Displacement.Speed;
                // A stationary projectile has no direction to rotate, and Normalize on a zero
                // vector would give NaN; the same holds for direction below.
                if (currentSpeed.LengthSquared() > 0f)
                {
                    Vector3 targetPosition = _target.Position;
                    Rectangle vuln = _target.GetVulnerabilityBox();
                    targetPosition = ParisMath.ToVector3(vuln.Center);
                    Vector3 direction = targetPosition - Position;
                    if (direction.LengthSquared() > 0f)
                    {
                        direction.Normalize();
                        currentSpeed.Normalize();

                        // The lerp factor is deltaTime / HomingSpeed. For example, HomingSpeed 0.5
                        // at deltaTime 1/60 blends 1/30 of the way toward the target each tick.
                        Vector3 newSpeedDir = ParisMath.Lerp(currentSpeed, direction, 1f / speed * deltaTime);
                        newSpeedDir.Normalize();
                        // Only the direction changes: the new unit direction is scaled by the old
                        // speed length. MaxSpeed is set to match, so the body's displacement does
                        // not pull the speed back.
                        BodyComponent.Displacement.Speed = newSpeedDir * BodyComponent.Displacement.Speed.Length();
                        BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.Speed;
                    }
                }
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            RecalculateDirection(deltaTime, HomingSpeed);
        }

        protected override void OnHitTarget(AttackResult attackResult)
        {
            base.OnHitTarget(attackResult);
            // The spell applies only to Player victims and only when the attack result code is 0.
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
