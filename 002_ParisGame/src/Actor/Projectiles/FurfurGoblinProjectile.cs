/*
 * An enemy projectile that players can hit but not hurt. Its vulnerability box uses the hit-only
 * flag. Any attack it does not ignore bounces it back with Deflect and reports a Normal outcome.
 * Its death spawns a random enemy death effect, hides the sprite and deactivates the object.
 */
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.System;
using Paris.Game.Combat;
using Paris.Game.System;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.Audio;
using Paris.System.FSM;
using VisualEffect = Paris.Engine.Graphics.VisualEffect;

namespace Paris.Game.Actor.Projectiles {
    public class FurfurGoblinProjectile : EnemyProjectile {
        #region Methods

        public override void Init() {
            base.Init();
            // Calls Enemy.ReserveDeathFX at init, ahead of the death effect that StateDead spawns
            // through Enemy.GetRandomDeathFXPath.
            Enemy.ReserveDeathFX();
        }

        public override void Uninit() {
            base.Uninit();
        }
        #endregion
        
        #region Collision

        public override CollisionFlag GetAttackBoxDefaultType() {
            return CollisionFlag.AttackBox;
        }

        public override CollisionFlag GetVulnerabilityBoxDefaultType() {
            return CollisionFlag.VulnerabilityBoxHitOnly;
        }
        public override AttackResult ApplyAttack(GameObject2d attacker, int attackBoxIndex, DamageInfo dmg, int vulnerabilityBoxIndex) {
            // Attacks on a dead projectile, or ones ShouldIgnoreAttack rejects, leave it
            // unaffected and are not recorded.
            if (_dead || ShouldIgnoreAttack(dmg))
                return AttackResult.Unaffected;

            // The damage is read as a DamageInfoEx, because its IsDownAttack value is passed to
            // Deflect below.
            var damageInfoEx = dmg as DamageInfoEx;
            var attackResult = new AttackResultEx(damageInfoEx) {
                Victim = this,
                Overlap = Rectangle.Intersect(GetVulnerabilityBox(vulnerabilityBoxIndex), attacker.GetAttackBox(attackBoxIndex)),
                Result = AttackResult.Outcome.Normal,
            };
            Deflect(this, !damageInfoEx.IsDownAttack);
            // The attack ID is recorded only after a successful deflect.
            AddHitToProcessed(dmg.AttackID);
            return attackResult;
        }
        #endregion

        #region States

        public override void StateDead(FSM.StateStep stateStep, float deltaTime) {
            switch (stateStep) {
                case FSM.StateStep.Start:
                    // The effect spawns and the sprite hides before the base dead-state logic
                    // runs. The !_dead check means re-entering the state does not spawn a second
                    // effect.
                    if (!_dead) {
                        GameObjectPoolManager.Singleton.SpawnObject(Enemy.GetRandomDeathFXPath(), Position, true, true);
                        Animator.Visible = false;
                    }

                    break;
            }

            base.StateDead(stateStep, deltaTime);

            switch (stateStep) {
                case FSM.StateStep.Start:
                    // _dead is set only after the base call, so the check above still sees the
                    // pre-death value on the first entry.
                    _dead = true;
                    Active = false;
                    break;
            }
        }
        #endregion
    }
}
