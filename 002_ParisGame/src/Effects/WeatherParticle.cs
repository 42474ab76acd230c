/*
 * One pooled rain or snow particle. Reset places it and picks its pattern, sway phase and
 * animation. Tick moves it by the pattern's fall speed plus the owner's wind while swaying it
 * sideways, and switches it off after it stays off screen too long. While inactive it skips Tick
 * and Render.
 */
using Paris.Engine;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using System;
using Microsoft.Xna.Framework;

namespace Paris.Game.Effects
{
    public class WeatherParticle : IPoolable
    {
        /// <summary>
        /// Off-screen grace times: 1.0 s for a particle that has never been visible, which gives
        /// one spawned outside the view time to fall into it, and 0.3 s once it has been seen and
        /// left.
        /// </summary>
        public const float TIME_LIMIT_OFF_SCREEN_NEVER_ENTERED = 1.0f;
        public const float TIME_LIMIT_OFF_SCREEN_ENTERED = 0.30f;

        public bool Active { get; set; }
        public AnimatedObject2d Animator { get { return _animator; } }

        private WeatherFX _owner = null;
        private AnimatedObject2d _animator = new AnimatedObject2d();
        private WeatherTypes _weatherType;
        private WeatherPattern _pattern = null;
        private Vector2 _position;
        private bool _enteredScreen;
        private float _timeOffScreen;
        private float _waveAngle;
        private float _waveSpeed;

        public void Reset(WeatherFX owner, WeatherTypes weatherType, Vector2 position, float waveSpeed)
        {
            _owner = owner;
            _weatherType = weatherType;
            _pattern = WeatherPattern.PATTERNS[(int)_weatherType];
            _position = position;
            _waveSpeed = waveSpeed;
            // A random phase between 0 and 2π keeps neighbouring particles from swaying in step.
            _waveAngle = ParisMath.GetRandom(0.0f, (float)Math.PI * 2.0f);
            _animator.AnimationSetPath = _pattern.AnimationSet;
            _animator.Init();
            _animator.Reset();
            _animator.SetPosition(position);
            _enteredScreen = false;
            _timeOffScreen = 0.0f;
            _animator.CurrentAnimationID = ParisMath.GetRandom(0, _animator.AnimationCount - 1);
        }
        public void Release()
        {
            // This clears the owner. Tick reads _owner.WindForce, so it relies on returning early
            // while the particle is inactive.
            Active = false;
            _owner = null;
        }
        public void Render(float priority)
        {
            if (!Active)
                return;

            _animator.Render(priority);
        }
        public void Tick(float deltaTime)
        {
            if (!Active)
                return;

            _waveAngle += deltaTime * _waveSpeed;

            // Only fall and wind build up in _position. The sine sway is added to the drawn
            // position each tick, so snow with intensity 10 swings up to 10 units either side of
            // its path without drifting.
            _position += (_pattern.FallSpeed + _owner.WindForce) * deltaTime;
            float waveOffset = (float)Math.Sin(_waveAngle) * _pattern.WaveIntensity;
            _animator.SetPosition(_position + (waveOffset * Vector2.UnitX));
            _animator.Tick(deltaTime);

            // Being seen resets the off-screen timer, so only an unbroken stretch off screen
            // counts toward deactivation.
            if (Scene2d.Active.IsVisibleOnScreen(_animator.GetCurrentFrameRect(synchPosition: true)))
            {
                _enteredScreen = true;
                _timeOffScreen = 0.0f;
            }
            else
            {
                _timeOffScreen += deltaTime;
                if ((_enteredScreen && _timeOffScreen > TIME_LIMIT_OFF_SCREEN_ENTERED) 
                    || (!_enteredScreen && _timeOffScreen > TIME_LIMIT_OFF_SCREEN_NEVER_ENTERED))
                {
                    Active = false;
                }
            }
        }
    }
}
