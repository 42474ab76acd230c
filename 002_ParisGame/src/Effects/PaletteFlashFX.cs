/*
 * Plays a PaletteFlashAnimation on a sprite by swapping its colors through the palette flash
 * shader. Init fetches the shared shader outside editor mode. Start picks the animation, and Tick
 * advances a timer that both selects the current palette and ends the flash. Render wraps one
 * sprite draw between BeginRender and EndRender, which push a renderer state carrying the shader
 * and its colors and then pop it.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Shaders;
using System;

namespace Paris.Game.Effects
{
    public class PaletteFlashFX
    {
        private PaletteFlashShader _shader;
        private PaletteFlashShaderData _shaderData;
        private PaletteFlashAnimation _animation;
        /// <summary>
        /// Seconds since Start; it is divided by Delay to pick the palette index.
        /// </summary>
        private float _timer;

        public PaletteFlashFX()
        {
        }

        public bool Active { get { return _animation != null; } }
        public PaletteFlashAnimation Animation { get { return _animation; } }

        public void Init()
        {
            // In editor mode _shader stays null, so BeginRender never pushes the shader.
            if (!ContextManager.Singleton.EditorMode)
            {
                _shader = GameContextManager.Singleton.PaletteFlashShader;
                _shaderData = _shader.CreateData();
            }
        }

        public void Uninit()
        {
            _shader = null;
            _shaderData = null;
        }

        public void Reset()
        {
            Stop();
        }

        /// <summary>
        /// Restarts from the first palette even if another flash is already playing.
        /// </summary>
        public void Start(PaletteFlashAnimation animation)
        {
            _timer = 0;
            _animation = animation;
        }

        public void Stop()
        {
            _timer = 0;
            _animation = null;
        }

        public void Tick(float deltaTime)
        {
            if (Animation != null)
            {
                // The end check runs before the increment, so the flash stops on the first tick
                // after the timer reaches the total; for HURT that total is 7 × 0.0167 = 0.1169 s.
                if (_timer >= _animation.Delay * _animation.Palettes.Length)
                {
                    Stop();
                    return;
                }

                _timer += deltaTime;
            }
        }

        public bool BeginRender()
        {
            if (_animation == null)
            {
                return false;
            }

            // At timer 0.05 with Delay 0.0167 the ratio is 2.99, which gives palette 2. The clamp
            // keeps the last palette while the timer overshoots, until Tick stops the flash.
            int pIndex = (int)ParisMath.Clamp(_timer / _animation.Delay, 0, _animation.Palettes.Length - 1);
            Color[] palette = _animation.Palettes[pIndex];
            if (palette.Length == 0 || _shader == null)
            {
                return false;
            }

            // Math.Min fills the missing slots with the last color: a three-color palette sets
            // Color3 to palette[2], while ColorsUsed still reports 3.
            _shaderData.Color0 = palette[Math.Min(0, palette.Length - 1)];
            _shaderData.Color1 = palette[Math.Min(1, palette.Length - 1)];
            _shaderData.Color2 = palette[Math.Min(2, palette.Length - 1)];
            _shaderData.Color3 = palette[Math.Min(3, palette.Length - 1)];
            _shaderData.ColorsUsed = palette.Length;

            // Pause render batch and switch to custom shader
            Renderer renderer = Renderer.Singleton;
            renderer.Push(
                false,
                renderer.CurrentPos,
                renderer.CurrentViewport,
                renderer.CurrentScale,
                renderer.CurrentDepthEnabled,
                renderer.CurrentRenderTarget,
                renderer.CurrentProjection,
                _shader,
                _shaderData
            );

            return true;
        }

        /// <summary>
        /// Must receive BeginRender's result, so that a Pop only ever follows a Push.
        /// </summary>
        public void EndRender(bool shaderUsed)
        {
            // Resume previous render batch and return to default shader
            if (shaderUsed)
            {
                Renderer.Singleton.Pop();
            }
        }

        public void Render(AnimatedObject2d anim, int textureID, float priority)
        {
            if (ContextManager.Singleton.EditorMode)
            {
                return;
            }
            bool shaderUsed = BeginRender();

            if (shaderUsed)
            {
                anim.Render(
                    anim.Position2D,
                    priority,
                    anim.CurrentAnimationID,
                    anim.CurrentFrameID,
                    shaderUsed ? textureID : anim.CurrentAnimationTextureID,
                    anim.HorizontalFlipped,
                    anim.VerticalFlipped,
                    Microsoft.Xna.Framework.Color.White
                );
            }

            EndRender(shaderUsed);
        }
    }
}
