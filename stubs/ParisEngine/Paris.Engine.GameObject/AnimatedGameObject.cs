// Stand-in for the game's engine, which is not part of this code.
// A game object drawn by an animator that plays the animations of its AnimationSet.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.GameObject
{
    public class AnimatedGameObject : GameObject2d
    {
        protected AnimatedObject2d _animator;

        public bool FaceRightOnStart { get; set; } = true;
        public Color AnimationColor { get; set; } = Color.White;
        public string AnimationSet { get; set; } = "";

        public AnimatedObject2d Animator
        {
            get { return _animator; }
            protected set { _animator = value; }
        }

        public virtual bool AnimationPaused
        {
            get { return _animator != null && _animator.Paused; }
            set { if (_animator != null) _animator.Paused = value; }
        }

        public virtual Vector3 AnimationOffset => Vector3.Zero;
        public virtual bool ShouldRenderAnimator => Visible && MasterVisibility && _animator != null && _animator.Visible;

        public bool VerticalFlipped
        {
            get { return _animator != null && _animator.VerticalFlipped; }
            set { if (_animator != null) _animator.VerticalFlipped = value; }
        }

        public override bool HorizontalFlipped
        {
            get { return _animator != null && _animator.HorizontalFlipped; }
            set { if (_animator != null) _animator.HorizontalFlipped = value; }
        }

        public AnimatedGameObject()
        {
            _animator = new AnimatedObject2d();
        }

        public override void Init()
        {
            base.Init();
            _animator.AnimColor = AnimationColor;
            if (!string.IsNullOrEmpty(AnimationSet))
                _animator.Load(AnimationSet);
            _animator.AnimationFinishedCallback = AnimationFinished;
            _animator.AnimationMessageCallback = AnimationMessageReceived;
        }

        public override void Reset()
        {
            base.Reset();
            _animator.Reset();
            _animator.HorizontalFlipped = !FaceRightOnStart;
            _animator.Visible = true;
            // Anchors and boxes read in a Reset (before the first tick) are where the object is.
            SyncAnimator();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            SyncAnimator();
            _animator.Tick(deltaTime);
        }

        public override void Render()
        {
            base.Render();
            SyncAnimator();
            if (ShouldRenderAnimator)
                _animator.Render(GetRenderPriority());
        }

        /// <summary>Puts the animator (and so its boxes) where the object is now.</summary>
        protected void SyncAnimator()
        {
            _animator.SetPosition(Position2D + new Vector2(AnimationOffset.X, AnimationOffset.Y));
        }

        /// <summary>Where the current frame's anchor point is, in the scene.</summary>
        public Vector2 GetAnchorPoint(int index)
        {
            return _animator.GetAnchorPoint(index);
        }

        public virtual void PlayAnimation(string name, bool keepFrame = false, float speed = 1f)
        {
            _animator.Play(name, keepFrame, speed);
        }

        /// <summary>Called when the current animation reaches its end.</summary>
        public virtual void AnimationFinished()
        {
        }

        /// <summary>Called when the current animation passes a frame that carries a message.</summary>
        public virtual void AnimationMessageReceived(string messageName)
        {
        }

        public override int GetAttackBoxCount()
        {
            return MasterVisibility ? _animator.GetAttackBoxCount() : 0;
        }

        public override Rectangle GetAttackBox(int index = 0)
        {
            SyncAnimator();
            return _animator.GetAttackBox(index);
        }

        /// <summary>The name the current frame gives its attack box ("" when it has none).</summary>
        public override string GetAttackBoxName(int index)
        {
            AnimatedObject2dData.Frame frame = _animator.CurrentFrame;
            return frame != null && index >= 0 && index < frame.AttackBoxes.Count ? frame.AttackBoxes[index].Name ?? "" : "";
        }

        public override int GetVulnerabilityBoxCount()
        {
            return MasterVisibility ? _animator.GetVulnerabilityBoxCount() : 0;
        }

        public override Rectangle GetVulnerabilityBox(int index = 0)
        {
            SyncAnimator();
            return _animator.GetVulnerabilityBox(index);
        }

        public override string GetVulnerabilityBoxName(int index)
        {
            AnimatedObject2dData.Frame frame = _animator.CurrentFrame;
            return frame != null && index >= 0 && index < frame.VulnerabilityBoxes.Count ? frame.VulnerabilityBoxes[index].Name ?? "" : "";
        }
    }
}
