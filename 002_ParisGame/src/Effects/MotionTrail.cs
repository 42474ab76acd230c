/*
 * Records snapshots of a target animated object (its position, animation frame, flip and rotation)
 * into a fixed-size circular history, then redraws the target at those snapshots to form a trail.
 * While Following is set, Tick takes a sample once per Interval. It can store several copies of
 * each sample with interpolated positions, which smooths the trail. Render walks the history and
 * draws either one copy per sample or every copy, letting a filter choose the color and shader for
 * each item.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using System;

namespace Paris.Game.Effects
{
    public class MotionTrail
    {
        public int TextureID { get; set; } = 1;

        private float _intervalTimer;

        /// <summary>
        /// Number of history entries written per sample; at least 1.
        /// </summary>
        private int _interpolationLevel;
        private bool _renderAllInterpolated;

        private static AlphaMotionTrailFilter DEFAULT_FILTER = new AlphaMotionTrailFilter();

        public PaletteFlashShaderData _shaderData = new PaletteFlashShaderData();

        public MotionTrail(int trailSize, float interval, int interpolationLevel, bool renderAllInterpolation = false, IMotionTrailFilter filter = null)
        {
            
            interpolationLevel = Math.Max(1, interpolationLevel);

            // Capacity holds trailSize samples, each stored as interpolationLevel entries.
            Items = new CircularList<MotionTrailItem>(trailSize * interpolationLevel);
            Interval = interval;
            _interpolationLevel = interpolationLevel;
            _renderAllInterpolated = renderAllInterpolation;
            Filter = filter;
        }

        public CircularList<MotionTrailItem> Items { get; }
        public float Interval { get; set; }
        public IMotionTrailFilter Filter { get; set; }
        public AnimatedObject2d Target { get; set; }
        public bool Following { get; set; }

        public void Reset()
        {
            _intervalTimer = 0;
            Following = false;
            Items.Clear();
        }

        public void Tick(float deltaTime)
        {
            // The timer only counts down on ticks that don't take a sample.
            if (_intervalTimer <= 0)
            {
                _intervalTimer = Interval;

                MotionTrailItem current;

                // Without following or a target, a default item that is not visible is recorded
                // instead, so older samples keep being pushed out of the history.
                if (Following && Target != null)
                {
                    current = new MotionTrailItem()
                    {
                        Visible = Target.Visible,
                        Position2D = Target.Position2D,
                        AnimationID = Target.CurrentAnimationID,
                        FrameID = Target.CurrentFrameID,
                        HorizontalFlipped = Target.HorizontalFlipped,
                        Rotation = Target.Rotation
                    };
                }
                else
                    current = default;

                // With an empty history the new sample serves as its own predecessor, so every
                // interpolated copy lands on the same spot.
                MotionTrailItem prev = Items.Count > 0 ? Items.Back : current;

                if (prev.Visible && current.Visible && _interpolationLevel > 1)
                    for (int i = 0; i < _interpolationLevel; i++)
                    {
                        // p runs from 1/L to 1, so the last copy sits exactly on the new sample.
                        // With L = 3 the copies sit one third, two thirds and all of the way from
                        // the previous sample. Only the position is interpolated; frame, flip and
                        // rotation all come from the new sample.
                        float p = (i + 1.0f) / _interpolationLevel;

                        MotionTrailItem interp = current;
                        interp.Position2D = ParisMath.Lerp(prev.Position2D, current.Position2D, p);
                        Items.Add(interp);
                    }
                else
                    for (int i = 0; i < _interpolationLevel; i++)
                        Items.Add(current);
            }
            else
                _intervalTimer -= deltaTime;
        }

        /// <summary>
        /// Draws nothing without a Target, since every item is drawn through the target's own
        /// Render using the stored frame.
        /// </summary>
        public void Render(float priority)
        {
            if (Target != null)
            {
                Renderer renderer = Renderer.Singleton;

                IMotionTrailFilter filter = Filter ?? DEFAULT_FILTER;

                int index = 0;
                int startIndex = 0;

                // Picks which copy of each sample to draw from how much of the interval has
                // passed, so the trail slides smoothly between samples. With L = 4, Interval 0.1
                // and 0.05 left: (1 - 0.5) * 4 = 2, so drawing starts at index 2. The result is
                // clamped to the range 1 to L - 1.
                if (_interpolationLevel > 1 && !_renderAllInterpolated)
                    startIndex = (int)ParisMath.Clamp((1 - ParisMath.Clamp(_intervalTimer, 0f, Interval) / Interval) * _interpolationLevel, 1, _interpolationLevel - 1);
                
                // Without render-all, only every L-th entry is drawn, which is one per sample.
                int step = _renderAllInterpolated ? 1 : _interpolationLevel;

                int visible = 0;

                // Visible items are counted first so the filter knows the total when it picks each
                // item's color or shader.
                for (int i = startIndex; i < Items.Count; i += step)
                    if (Items[i].Visible)
                        visible++;

                bool pushed = false;

                for (int i = startIndex; i < Items.Count; i += step)
                {
                    MotionTrailItem item = Items[i];

                    if (item.Visible)
                    {
                        if (item.AnimationID >= 0 && item.FrameID >= 0)
                        {
                            float rotation = Target.Rotation;

                            // The target's rotation is swapped for the sampled one during the draw
                            // and restored right after.
                            Target.Rotation = item.Rotation;

                            if (filter.Shader != null)
                            {
                                // Renderer state is pushed once, before the first shader change,
                                // and popped after the loop.
                                if (!pushed)
                                {
                                    renderer.PushCurrentState();
                                    pushed = true;
                                }

                                // The batch is ended and restarted for each item so that the
                                // filter's per-item shader data applies to this item's draw.
                                renderer.End();
                                
                                filter.UpdateShader(renderer, this, index, visible);

                                renderer.Begin(false, renderer.CurrentPos, renderer.CurrentViewport, renderer.CurrentScale, true, filter.Shader, filter.ShaderData);
                            }

                            Target.Render(item.Position2D, priority, item.AnimationID, item.FrameID,
                                TextureID,
                                item.HorizontalFlipped,
                                false,
                                filter.GetColor(this, index, visible));

                            Target.Rotation = rotation;
                        }

                        // index counts every visible item, including ones skipped for a negative
                        // animation or frame ID, so filter positions line up with the visible
                        // count.
                        index++;
                    }
                }

                if (pushed)
                    renderer.Pop();
            }
        }
    }
}
