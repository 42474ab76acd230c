/*
 * Implements a ground enemy that walks in its facing direction from its first reset and turns
 * around when a horizontal playfield collision opposes its motion. Reset sets the walk
 * acceleration and speed and forces the Crawl state, whose tick handles turning. The walk
 * animation also serves as the idle animation, and "Idle" is used on death.
 */
using Paris.Engine.Audio;
using Paris.Game.Actor.Obstacle;
using Paris.System.FSM;
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.Graphics;
using Paris.Engine.Context;
using Paris;
using Paris.Engine;

namespace Paris.Game.Actor
{
    public class Crawler : Enemy
    {
        #region Crawler States
        protected enum CrawlerStates { Crawl = 10, Count }
        #endregion

        public override void Init()
        {
            _canThink = false;

            base.Init();

            _pushback.CanPushbackBeMirrored = false;
        }

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateCrawl));
        }

        public override void Reset()
        {
            base.Reset();

            if (BodyComponent != null)
            {
                // Only X is set to walking values; the vertical values from the base Reset are
                // kept.
                BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, BodyComponent.Displacement.Acceleration.Y, 0f);
                BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0f), IsFacingRight);
            }

            // Forcing Crawl here means the crawler starts walking without waiting in Idle.
            _fsm.SetState((byte)CrawlerStates.Crawl);
        }

        public override string GetIdleAnimName()
        {
            return GetWalkAnimName();
        }

        public override string GetDeathAnimName()
        {
            return "Idle";
        }

        #region States Update
        public virtual void StateCrawl(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    PlayAnimation(GetWalkAnimName(), false);
                    break;
                case FSM.StateStep.TICK:
                    if(CanDoBehavior())
                    {
                        // A nonzero collision sign opposite the current limit means a blocking
                        // contact. The crawler then faces the side the sign points to, flipped
                        // when it is negative, and its limit is rebuilt for that facing.
                        float sign = Math.Sign(BodyComponent.PlayfieldCollision.X);
                        if (sign != 0f && sign != Math.Sign(BodyComponent.Displacement.MaxSpeed.X))
                        {
                            HorizontalFlipped = sign < 0f;
                            BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0f), IsFacingRight);
                            // Clears horizontal speed and keeps vertical, so the crawler restarts
                            // from rest in the new direction at WalkAcceleration.
                            BodyComponent.Displacement.Speed *= Vector3.UnitY;
                        }
                    }

                    break;
                case FSM.StateStep.SET:
                case FSM.StateStep.RESET:
                default:
                    break;
            }
        }
        #endregion
    }
}
