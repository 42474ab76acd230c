// Stand-in for the game's engine, which is not part of this code.
// A member of a cutscene's cast: something shown (animation, text, texture...) that actions move and change.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Cutscenes
{
    public class CutsceneCast
    {
        private Vector2 _startPosition;
        private float _startAlpha = 1f;
        private float _startScale = 1f;
        private bool _startFlipped;

        public Guid Id;
        public string Name;
        public bool StartVisible = true;

        public Vector2 Position;
        public float Alpha = 1f;
        public float Scale = 1f;
        public bool HorizontalFlipped;
        public Color Color = Color.White;
        public bool Visible;

        /// <summary>The animator of casts that show an animation (null for the others).</summary>
        public virtual AnimatedObject2d Animator
        {
            get { return null; }
        }

        /// <summary>Loads what the cast shows and keeps its starting state.</summary>
        public virtual void Init()
        {
            _startPosition = Position;
            _startAlpha = Alpha;
            _startScale = Scale;
            _startFlipped = HorizontalFlipped;
        }

        /// <summary>Puts the cast back in its starting state.</summary>
        public virtual void Reset()
        {
            Visible = StartVisible;
            Position = _startPosition;
            Alpha = _startAlpha;
            Scale = _startScale;
            HorizontalFlipped = _startFlipped;
            Color = Color.White;
        }

        public virtual void Tick(float deltaTime)
        {
        }

        /// <summary>Draws the cast; the stand-in renderer draws nothing.</summary>
        public virtual void Render(Vector2 cameraOffset)
        {
        }
    }
}
