// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Menu.Control
{
    /// <summary>A gauge whose ratio (0..1) moves to a target over a given time.</summary>
    public class AnimatedGaugeBar : MenuObject
    {
        /// <summary>How the ratio moves to its target. The files name the same way of moving differently.</summary>
        public enum AnimationMethod
        {
            // evenly over the duration
            Linear = 0,
            ByWidth = Linear,
            ByHitPoints = Linear,
            ChangeInRealTime = Linear,
            FramerateControlled = Linear,
            AnimationRunning = Linear,
            ParticleTrail = Linear,
            Tweening = Linear,

            // fast first, slowing down at the end
            EaseOutCubic = 1,

            // at once, whatever the duration
            Instant = 2,
        }

        public string AnimationPath;
        public AnimationID BackgroundLeftAnim;
        public bool BackgroundLeftEnabled;
        public AnimationID BackgroundMiddleAnim;
        public AnimationID BackgroundRightAnim;
        public bool BackgroundRightEnabled;
        public AnimationID BarAnim;
        public AnimationID BarAnimHighlighted;
        public bool BarAnimHighlightSupported;
        public int BarDrawOffsetX;
        public int BarDrawOffsetY;
        public int BarOffsetHeight;
        public int BarOffsetWidth;
        public AnimationID BarTipAnim;
        public AnimationID BarTipAnimHighlighted;
        public bool IsHighlighted;
        public int Width;

        private readonly AnimatedObject2d _background = new AnimatedObject2d();
        private float _startRatio = 1f;
        private float _duration;
        private AnimationMethod _method;

        public float CurrentRatio { get; private set; } = 1f;
        public float TargetRatio { get; private set; } = 1f;

        /// <summary>0 when a move to TargetRatio starts, 1 when it is done.</summary>
        public float RatioAnimationProgress { get; private set; } = 1f;

        /// <summary>Moves the gauge to ratio in duration seconds (0: at once).</summary>
        public void SetRatio(float ratio, float duration, AnimationMethod method = AnimationMethod.Linear)
        {
            _startRatio = CurrentRatio;
            TargetRatio = MathHelper.Clamp(ratio, 0f, 1f);
            _duration = duration;
            _method = method;
            RatioAnimationProgress = 0f;
            if (duration <= 0f || method == AnimationMethod.Instant)
                Finish();
        }

        private void Finish()
        {
            RatioAnimationProgress = 1f;
            CurrentRatio = TargetRatio;
        }

        /// <summary>The background's appear animation has played to its end (or there is no such animation).</summary>
        public bool IsBackgroundAppearFinished
        {
            get { return _background.AnimationData == null || _background.CurrentAnimation == null || _background.Finished; }
        }

        public override void Init()
        {
            base.Init();
            _background.AnimationSetPath = AnimationPath;
            _background.Init();
        }

        /// <summary>Plays the background's appear animation again from the start.</summary>
        public void ReplayAnimations()
        {
            if (BackgroundMiddleAnim != null && !BackgroundMiddleAnim.IsEmpty)
                _background.Play(BackgroundMiddleAnim.ID, false, 1f);
            else
                _background.Replay();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _background.Tick(deltaTime);
            if (RatioAnimationProgress >= 1f)
                return;
            RatioAnimationProgress = Math.Min(1f, RatioAnimationProgress + deltaTime / _duration);
            float progress = RatioAnimationProgress;
            if (_method == AnimationMethod.EaseOutCubic)
                progress = 1f - (1f - progress) * (1f - progress) * (1f - progress);
            CurrentRatio = MathHelper.Lerp(_startRatio, TargetRatio, progress);
            if (RatioAnimationProgress >= 1f)
                Finish();
        }
    }
}
