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
    /// <summary>A blinking box: shown for BlinkTimeOn seconds, hidden for BlinkTimeOff.</summary>
    public class CursorControl : ColoredBoxControl
    {
        public float BlinkTimeOff;
        public float BlinkTimeOn;
        public Vector2 Offset;

        private float _blinkTimer;
        private bool _blinkOn = true;

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _blinkTimer += deltaTime;
            float limit = _blinkOn ? BlinkTimeOn : BlinkTimeOff;
            if (limit > 0f && _blinkTimer >= limit)
            {
                _blinkTimer -= limit;
                _blinkOn = !_blinkOn;
            }
        }

        public override void Render()
        {
            if (_blinkOn)
                base.Render();
        }
    }
}
