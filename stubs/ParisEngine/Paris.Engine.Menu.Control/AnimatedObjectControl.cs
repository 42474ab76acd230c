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
    /// <summary>An animation of the set at AnimationPath, started on StartAnim; it advances every tick.</summary>
    public class AnimatedObjectControl : MenuObject
    {
        public string AnimationPath;
        public bool LeftRight;
        public float Scale = 1f;
        public AnimationID StartAnim = new AnimationID();
        public Color StartAnimColor = Color.White;
        public int StartAnimFrame;
        public bool StartHorizontalFlipped;

        public AnimatedObject2d Animator { get; } = new AnimatedObject2d();

        public bool Finished
        {
            get { return Animator.Finished; }
        }

        public override void Init()
        {
            base.Init();
            Animator.AnimationSetPath = AnimationPath;
            Animator.Init();
            Reset();
        }

        public override void Reset()
        {
            base.Reset();
            Animator.Reset();
            if (StartAnim != null && !StartAnim.IsEmpty)
                Animator.CurrentAnimationName = StartAnim.ID;
            Animator.CurrentFrameID = StartAnimFrame;
            Animator.AnimColor = StartAnimColor;
            Animator.HorizontalFlipped = StartHorizontalFlipped;
            Animator.Scale = Scale;
        }

        public void PlayAnimation(string name)
        {
            Animator.Play(name, false, 1f);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Animator.Tick(deltaTime);
        }

        public override void Render()
        {
            RenderAnimatedObject();
            base.Render();
        }

        protected virtual void RenderAnimatedObject()
        {
            Animator.Position2D = ScreenPosition;
            Animator.Render(GetRenderPriority());
        }
    }
}
