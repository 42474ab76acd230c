// Stand-in for the game's engine, which is not part of this code.
// A colour that goes from one value to another over a time.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics
{
    public class ColorFX : VisualEffect
    {
        private Color _from = Color.White;
        private Color _to = Color.White;

        public Color Color
        {
            get { return Color.Lerp(_from, _to, Progress); }
        }

        public void Start(Color from, Color to, float duration)
        {
            _from = from;
            _to = to;
            _duration = duration;
            _timer = 0f;
            Active = true;
        }
    }
}
