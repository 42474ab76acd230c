// Stand-in for the game's engine, which is not part of this code.
// A fade of the screen: StartFade covers it with a colour over a time, StopFade uncovers it.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Shaders;

namespace Paris.Engine.Graphics
{
    public class FadeFX : VisualEffect
    {
        protected Color _color = Color.Black;

        public FadeState Fadestate { get; private set; } = FadeState.None;

        /// <summary>How much of the colour covers the screen, 0 to 1.</summary>
        public float CurrentFadeIntensity
        {
            get
            {
                switch (Fadestate)
                {
                    case FadeState.FadingOut:
                        return Progress;
                    case FadeState.FadedOut:
                        return 1f;
                    case FadeState.FadingIn:
                        return 1f - Progress;
                    default:
                        return 0f;
                }
            }
        }

        /// <summary>Covers the screen with the colour over duration seconds.</summary>
        public void StartFade(float duration, Color color)
        {
            Begin(duration, color, FadeState.FadingOut);
        }

        /// <summary>Uncovers the screen over duration seconds.</summary>
        public void StopFade(float duration, Color color)
        {
            Begin(duration, color, FadeState.FadingIn);
        }

        private void Begin(float duration, Color color, FadeState state)
        {
            _color = color;
            _duration = duration;
            _timer = 0f;
            Active = true;
            Fadestate = state;
        }

        public override void Reset()
        {
            base.Reset();
            Fadestate = FadeState.None;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (!Active && Fadestate == FadeState.FadingOut)
            {
                Fadestate = FadeState.FadedOut;
            }
            else if (!Active && Fadestate == FadeState.FadingIn)
            {
                Fadestate = FadeState.FadedIn;
            }
        }

        public virtual void UpdateShaderData(IShaderData shaderData)
        {
        }

        public virtual void Render(Vector2 start, Vector2 end)
        {
        }
    }
}
