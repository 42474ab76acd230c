/*
 * A sword-fighting enemy that starts each reset with its shield up, steers squires toward low
 * attacks and can always be staggered. It changes only guard scoring and attack-height choice, and
 * defers all else to EnemySwordplay.
 */
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.System.FSM;
using System.Linq;
using Paris.Game.Combat;
using Paris.Game.Actor.Projectiles;
using Paris.Game.System;
using Paris.Engine.Audio;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;

namespace Paris.Game.Actor
{
    public class ColossalKnight : EnemySwordplay
    {
        public override void Init()
        {
            base.Init();

            _aiStats.SquireTargetAttackStyle = SquireAttackStyle.AlwaysAttackLow;
        }

        public override void Reset()
        {
            // Set before base.Reset so the base reset logic already sees the shield flagged.
            _hasShield = true;

            base.Reset();
        }
        protected override int GetPreferenceScore(AIOperator oper)
        {
            switch (oper)
            {
                case AIOperator.ChangeGuard:
                    {
                        // try to defend from or force squires
                        if (_target != null && _target is Squire)
                        {
                            // Against a squire, changing guard scores -9 while the shield is at
                            // middle height and 5 otherwise, so the guard tends to settle at
                            // middle. Any other target scores 0.
                            if (_shieldHeight == ShieldHeight.Middle)
                                return -9;
                            return 5;
                        }
                        return 0;
                    }
            }

            return base.GetPreferenceScore(oper);
        }

        protected override ShieldHeight SelectAttackHeight()
        {
            // Attacks opposite the shield: a high shield gives a low attack, and a middle or low
            // shield gives a high one.
            if (_shieldHeight == ShieldHeight.High)
                return ShieldHeight.Low;
            else
                return ShieldHeight.High;
        }

        public override bool CanBeStaggered
        {
            get
            {
                return true;
            }
        }
    }
}
