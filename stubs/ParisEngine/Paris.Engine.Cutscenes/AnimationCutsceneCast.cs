// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Cutscenes
{
    /// <summary>A cast member that plays animations of an animation set.</summary>
    public class AnimationCutsceneCast : CutsceneCast
    {
        private readonly AnimatedObject2d _animator = new AnimatedObject2d();

        public string AnimationSet;
        public bool RenderFlashTexture;
        public AnimationID StartAnimation = new AnimationID();
        public bool StartHorizontalFlipped;
        public Color FlashColor = Color.Transparent;

        public override AnimatedObject2d Animator
        {
            get { return _animator; }
        }

        public override void Init()
        {
            base.Init();
            _animator.Load(AnimationSet);
        }

        public override void Reset()
        {
            base.Reset();
            HorizontalFlipped = StartHorizontalFlipped;
            FlashColor = Color.Transparent;
            _animator.Reset();
            if (StartAnimation != null && !StartAnimation.IsEmpty)
            {
                _animator.CurrentAnimationName = StartAnimation.ID;
            }
        }

        public override void Tick(float deltaTime)
        {
            _animator.HorizontalFlipped = HorizontalFlipped;
            _animator.Scale = Scale;
            _animator.Visible = Visible;
            _animator.AnimColor = Color * Alpha;
            _animator.SetPosition(Position);
            _animator.Tick(deltaTime);
        }

        public override void Render(Vector2 cameraOffset)
        {
            if (Visible)
            {
                _animator.Render();
            }
        }
    }
}
