// Stand-in for the game's engine, which is not part of this code.
// A decoration that plays one animation of its set.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.GameObject
{
    public class BasicAnimatedGameObject : GameObject2d
    {
        private readonly AnimatedObject2d _animator = new AnimatedObject2d();
        private static readonly Random _random = new Random(0);

        public string AnimationSet { get; set; } = "";
        public AnimationID CurrentAnimation { get; set; } = new AnimationID();
        public PaletteID CurrentPalette { get; set; } = new PaletteID();
        public bool HorizontalFlip { get; set; }
        public bool VerticalFlip { get; set; }
        public int InitialFrame { get; set; }
        public float Rotation { get; set; }
        public bool UseRandomFrame { get; set; }

        public AnimatedObject2d Animator => _animator;

        public override void Init()
        {
            base.Init();
            if (!string.IsNullOrEmpty(AnimationSet))
                _animator.Load(AnimationSet);
        }

        public override void Reset()
        {
            base.Reset();
            _animator.HorizontalFlipped = HorizontalFlip;
            _animator.VerticalFlipped = VerticalFlip;
            _animator.Rotation = Rotation;
            if (CurrentAnimation != null && !CurrentAnimation.IsEmpty)
                _animator.Play(CurrentAnimation.ID, false, 1f);
            int frames = _animator.CurrentAnimationFrameCount;
            _animator.CurrentFrameID = UseRandomFrame && frames > 0 ? _random.Next(frames) : InitialFrame;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _animator.SetPosition(Position2D);
            _animator.Tick(deltaTime);
        }

        public override void Render()
        {
            if (Visible)
                _animator.Render();
        }
    }
}
