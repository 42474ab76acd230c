/*
 * Moves a weight down and back up in an endless cycle, driven by one countdown timer and a phase
 * value. Reset puts it at its start position and loads the initial delay. Each Tick lowers the
 * timer. The current phase either waits for the timer to run out or, while moving, turns the time
 * left into a progress value that SetDisplacement maps through the curve to a Y offset. Every
 * phase change reloads the timer from the matching duration.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Types;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// A weight that, after InitialDelay, goes down DisplacementDistance in DisplacementDuration
    /// (following DisplacementCurve, 0 at the top and 1 at the bottom), waits PauseDuration, goes
    /// back up the same way, waits again, and so on. Its attack boxes hurt what it crushes.
    /// </summary>
    public class Crusher : Obstacle
    {
        /// <summary>
        /// Waiting only comes before the first descent; after that the cycle runs Descending, Down,
        /// Ascending, Up and back to Descending.
        /// </summary>
        private enum Phase
        {
            Waiting,
            Descending,
            Down,
            Ascending,
            Up
        }

        private Phase _phase;
        /// <summary>
        /// Seconds left in the current phase. It can go below zero by up to one tick; that
        /// overshoot is dropped when the next duration is loaded.
        /// </summary>
        private float _timer;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("How far the crusher goes down")]
        public float DisplacementDistance { get; set; } = 64f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time to go down (and to go back up)")]
        public float DisplacementDuration { get; set; } = 0.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time before the first descent")]
        public float InitialDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time spent at the bottom and at the top")]
        public float PauseDuration { get; set; } = 1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID AscendSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID DescendSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Share of the distance covered over the move (0 to 1)")]
        public ParisCurve DisplacementCurve { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("Played when the crusher hits the bottom")]
        public SoundID ImpactSound { get; set; } = new SoundID();

        public override bool HasDynamicBoxes
        {
            get { return true; }
        }

        public override void Reset()
        {
            base.Reset();
            // Snaps back to the top, so a reset in mid-move keeps no old offset. With an
            // InitialDelay of 0, the first Tick starts the descent at once.
            Position = InitialPosition;
            _phase = Phase.Waiting;
            _timer = InitialDelay;
        }

        public override void Tick(float deltaTime)
        {
            _timer -= deltaTime;
            switch (_phase)
            {
                case Phase.Waiting:
                case Phase.Up:
                    if (_timer <= 0f)
                    {
                        _phase = Phase.Descending;
                        _timer = DisplacementDuration;
                        AudioManager.Singleton.PlaySound(DescendSound);
                    }
                    break;

                case Phase.Descending:
                    // Progress grows from 0 to 1. With a duration of 0.5 and 0.2 s left, t is 1 -
                    // 0.4 = 0.6. Clamping the timer at 0 makes the last step land exactly on 1.
                    // The 0.0001 floor keeps a zero duration from dividing by zero, so the move
                    // then jumps straight to the end.
                    SetDisplacement(1f - Math.Max(0f, _timer) / Math.Max(DisplacementDuration, 0.0001f));
                    if (_timer <= 0f)
                    {
                        _phase = Phase.Down;
                        _timer = PauseDuration;
                        AudioManager.Singleton.PlaySound(ImpactSound);
                    }
                    break;

                case Phase.Down:
                    if (_timer <= 0f)
                    {
                        _phase = Phase.Ascending;
                        _timer = DisplacementDuration;
                        AudioManager.Singleton.PlaySound(AscendSound);
                    }
                    break;

                case Phase.Ascending:
                    // Mirror of the descent: with 0.2 s of 0.5 left, the weight sits at 0.4 of the
                    // way down before the curve. No sound plays on reaching the top.
                    SetDisplacement(Math.Max(0f, _timer) / Math.Max(DisplacementDuration, 0.0001f));
                    if (_timer <= 0f)
                    {
                        _phase = Phase.Up;
                        _timer = PauseDuration;
                    }
                    break;
            }
            base.Tick(deltaTime);
        }

        /// <summary>Places the crusher at progress t (0 top, 1 bottom) of its move, through the curve.</summary>
        private void SetDisplacement(float t)
        {
            // With a missing curve or one with no keys, movement falls back to linear, so share
            // equals t.
            float share = DisplacementCurve != null && DisplacementCurve.KeyCollection.Count > 0 ? DisplacementCurve.Evaluate(t) : t;
            // The offset is always taken from InitialPosition, so nothing drifts: at share 1 with
            // the default distance, the weight sits 64 units from its start.
            Position = InitialPosition + Vector3.UnitY * DisplacementDistance * share;
        }
    }
}
