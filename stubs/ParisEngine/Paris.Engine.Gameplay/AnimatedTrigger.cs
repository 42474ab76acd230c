// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Gameplay
{
    /// <summary>A trigger drawn with the animations of its AnimationSet.</summary>
    public class AnimatedTrigger : Trigger
    {
        public string AnimationSet { get; set; } = "";
        public AnimatedObject2d Animator { get; } = new AnimatedObject2d();

        public override void Init()
        {
            base.Init();
            if (!string.IsNullOrEmpty(AnimationSet))
                Animator.Load(AnimationSet);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Animator.SetPosition(Position2D);
            Animator.Tick(deltaTime);
        }

        public override void Render()
        {
            base.Render();
            if (Visible)
                Animator.Render();
        }
    }
}
