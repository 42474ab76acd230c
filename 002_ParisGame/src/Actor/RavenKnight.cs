using Microsoft.Xna.Framework;
using Paris.Game.Combat;
using Paris.Engine;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Encapsulates the logic for the Raven Knight enemy.
    /// </summary>
	public class RavenKnight : EnemySwordplay
	{
        /// <inheritdoc />
        public override bool CanBeStaggered
        {
            get { return true; }
        }

        /// <summary>
        /// We use this to make the RavenKnight first throw his unblockable attack, then alternate with his regular attacks.
        /// </summary>
        private bool _hasDoneUnblockableAttack = false;

        /// <inheritdoc/>
        public override void Init()
        {
            base.Init();
            _aiStats.SquireTargetAttackStyle = SquireAttackStyle.TryBothHeights;
        }

        /// <inheritdoc/>
        public override void Reset()
        {
            // Shield is restored before base.Reset so the base reset runs with the shield already
            // in place.
            _hasShield = true;
            base.Reset();
        }

        /// <inheritdoc/>
        protected override void OnAttackStart(AttackStats attack)
        {
            if (attack.Anim == "AttackUnblockable")
            {
                // Only the unblockable animation bypasses blocking; every other attack sets this
                // back to true so the flag never leaks into the next attack.
                _weaponDamageInfo.CanBeBlocked = false;
            }
            else
            {
                _weaponDamageInfo.CanBeBlocked = true;
            }
        }

        /// <inheritdoc/>
        protected override void OnAttackDone()
        {
            // Toggling rather than setting means attacks alternate: unblockable, regular,
            // unblockable, and so on.
            _hasDoneUnblockableAttack = !_hasDoneUnblockableAttack;
        }

        /// <inheritdoc />
        public override string GetAttackAnim(ShieldHeight attackHeight)
        {
            // RavenKnight always attacks with an unblockable through his shield first
            if (!_hasDoneUnblockableAttack)
            {
                // Returned whenever the flag is false, so after Reset the first attack is always
                // the unblockable one.
                return "AttackUnblockable";
            }

            return base.GetAttackAnim(attackHeight);
        }
    }
}
