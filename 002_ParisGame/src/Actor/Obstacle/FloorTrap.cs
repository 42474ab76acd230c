/*
 * Runs a trapdoor through three phases, Closed, Triggered and Open, on a single countdown. Every
 * change goes through SetPhase, which reloads the timer and keeps the solid body on for Closed and
 * Triggered, turning it off only for Open. SetPhase also swaps between the Open and Closed
 * animations. A Closed trap checks each Tick for a player on a thin strip along its top edge.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// A trapdoor: solid while closed; OpeningDelay after a player steps on it, it opens and lets
    /// him fall, and ClosingDelay later it closes again.
    /// </summary>
    public class FloorTrap : Obstacle
    {
        private enum Phase
        {
            Closed,
            Triggered,
            Open
        }

        private Phase _phase;
        private float _timer;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID CloseSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time the trap stays open")]
        public float ClosingDelay { get; set; } = 2f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Solid box while closed, relative to the position")]
        public Rectangle CollisionBox { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time between a player stepping on the trap and its opening")]
        public float OpeningDelay { get; set; } = 0.3f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID OpenSound { get; set; } = new SoundID();

        public bool IsOpen
        {
            get { return _phase == Phase.Open; }
        }

        public override void Init()
        {
            base.Init();
            CreateSolidBody(CollisionBox);
        }

        public override void Reset()
        {
            base.Reset();
            // Reset always closes the trap with no countdown, whatever phase it was in.
            SetPhase(Phase.Closed, 0f);
        }

        public override void Tick(float deltaTime)
        {
            _timer -= deltaTime;
            switch (_phase)
            {
                case Phase.Closed:
                    Rectangle box = CollisionBox;
                    box.Offset((int)Position.X, (int)Position.Y);
                    // The strip spans rows Y-2 to Y, so a player on the top edge or just above it
                    // counts. After closing, a player still standing there sets the trap off again
                    // on the next Tick.
                    if (IsPlayerInZone(new Rectangle(box.X, box.Y - 2, box.Width, 3)))
                    {
                        SetPhase(Phase.Triggered, OpeningDelay);
                    }
                    break;

                case Phase.Triggered:
                    if (_timer <= 0f)
                    {
                        SetPhase(Phase.Open, ClosingDelay);
                        AudioManager.Singleton.PlaySound(OpenSound);
                    }
                    break;

                case Phase.Open:
                    if (_timer <= 0f)
                    {
                        SetPhase(Phase.Closed, 0f);
                        AudioManager.Singleton.PlaySound(CloseSound);
                    }
                    break;
            }
            base.Tick(deltaTime);
        }

        private void SetPhase(Phase phase, float duration)
        {
            _phase = phase;
            _timer = duration;
            if (BodyComponent != null)
            {
                // Triggered stays solid, so the player only falls once the trap actually opens.
                BodyComponent.Enabled = phase != Phase.Open;
            }
            // Triggered shares the Closed animation. The check below keeps that animation from
            // restarting when Closed turns into Triggered, and leaves an animator without the
            // named animation alone.
            string anim = phase == Phase.Open ? "Open" : "Closed";
            if (Animator.HasAnimationByName(anim) && Animator.CurrentAnimationName != anim)
            {
                PlayAnimation(anim);
            }
        }

        /// <summary>The trap hurts nothing; it only drops what stands on it.</summary>
        public override int GetAttackBoxCount()
        {
            return 0;
        }

        public override Rectangle GetSelectionZone()
        {
            Rectangle box = CollisionBox;
            box.Offset((int)Position.X, (int)Position.Y);
            return box;
        }
    }
}
