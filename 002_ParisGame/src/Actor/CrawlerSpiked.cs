/*
 * A crawler variant that speeds up when a target is at nearly the same height. Every 0.1 s, while
 * behavior is allowed, it fetches the target again and calls DetectTarget only when the vertical
 * gap is under 2 units. Each update then picks WalkSpeedSameFloor or WalkSpeed from the detection
 * flag and writes it as the horizontal max speed, mirrored by facing. The animation plays faster
 * or slower by the same ratio. Down attacks also count as blocked.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Scene;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
    public class CrawlerSpiked : Crawler
    {
        
        /// <summary>
        /// Countdown to the next target check; it starts at 0, so the first update checks at once.
        /// </summary>
        private float _timer = 0.0f;

        #region GOLib

		    /// <summary>
		    /// Horizontal crawl speed used while a target is detected; 64 by default.
		    /// </summary>
		    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("DropChance 0.0 - 1.0")]
		    public float WalkSpeedSameFloor { get; set; }

			public CrawlerSpiked()
            {
                WalkSpeedSameFloor = 64.0f;
            }

        #endregion

        protected override bool ProcessSpecialBlock(DamageInfoEx damageInfoEx)
        {
            // Any down attack is blocked, on top of whatever the base rule blocks.
            return (damageInfoEx.IsDownAttack || base.ProcessSpecialBlock(damageInfoEx));
        }

        public override void StateCrawl(FSM.StateStep stateStep, float deltaTime)
        {
            // The base crawl logic runs first; the max speed and play speed written below are set
            // after it in the same step.
            base.StateCrawl(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Update:
                {
                    _timer -= deltaTime;
                    if (_timer <= 0.0f)
                    {
                        if (CanDoBehavior())
                        {
                            // Cleared on every check, so detection from an earlier check does not
                            // carry over.
                            _isTargetDetected = false;
                            _target = GetTarget();
                            if (_target != null)
                            {
                                if (Math.Abs(_target.Position.Y - Position.Y) < 2.0f)
                                {
                                    DetectTarget();
                                }
                            }

                            // Reloaded only when CanDoBehavior passed; otherwise the timer stays
                            // at or below zero and the check is tried again on the next update.
                            _timer = 0.1f;
                        }
                    }
                                        
                    // Example: if WalkSpeed were 32, a detected target gives speed 64 and a play
                    // speed of 2.0; without detection the play speed is 1.0.
                    var speed = _isTargetDetected ? WalkSpeedSameFloor : WalkSpeed;
                    // Only X changes; the Y limit already in MaxSpeed is kept.
                    BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(speed, BodyComponent.Displacement.MaxSpeed.Y, 0.0f), IsFacingRight);

                    // Speed up the crawling animation too.
                    Animator.PlaySpeed = speed / WalkSpeed;

                    break;
                }
            }
        }
    }
}
