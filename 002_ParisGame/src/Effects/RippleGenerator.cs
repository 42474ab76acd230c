using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Effects;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using System;
using System.ComponentModel;

namespace Paris.Game.Effects
{
    /// <summary>
    /// Water surface made of equal-width cells, each holding a wave height that spreads to its
    /// neighbours, fades by Damping and spawns pooled splash effects when it rises high enough.
    /// </summary>
    public class RippleGenerator : GameObject2d
    {
        /// <summary>
        /// The simulation steps at a fixed 0.02 s (50 steps per second) whatever the frame rate, so
        /// ripple speed does not depend on deltaTime.
        /// </summary>
        private const float FRAME_TIME = 0.02f;
        private const int ITERATION_COUNT = 1;

        /// <summary>
        /// Index = horizontal coordinate divided by wave spacing
        /// Value = height of the wave
        /// </summary>
        private float[] _waveHeights;
        /// <summary>
        /// Back buffer for the simulation step; each step writes here and then swaps with
        /// _waveHeights, so no cell reads a value already updated in the same step.
        /// </summary>
        private float[] _waveNextHeights;

        /// <summary>
        /// Same as wave heights
        /// </summary>
        private float[] _waveTimers;

        /// <summary>
        /// Time not yet used by fixed steps; for example 0.05 s of frames gives two steps and
        /// carries 0.01 s forward.
        /// </summary>
        float _frameAccumulator;

        /// <summary>
        /// Spacing in pixels between each wave cell in the ripple generator.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Spacing in pixels between each wave cell in the ripple generator.")]
        public int WaveSpacing { get; set; }

        /// <summary>
        /// Damping factor to apply to ripples (should be less than 1 or the waves will never stop).
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Damping factor to apply to ripples (should be less than 1 or the waves will never stop).")]
        public float Damping { get; set; }

        int _width;
        /// <summary>
        /// Width in pixels for the ripple generator to cover.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Width in pixels for the ripple generator to cover.")]
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Negative widths are treated as zero.
                _width = Math.Max(value, 0);
                int splashCellCount = SplashCellCount;
                // The arrays only grow and never shrink, so they can be longer than
                // SplashCellCount; loops that must stay in range use SplashCellCount rather than
                // the array length.
                if (_waveHeights == null || splashCellCount > _waveHeights.Length)
                {
                    _waveHeights = new float[splashCellCount];
                    _waveNextHeights = new float[splashCellCount];
                    _waveTimers = new float[splashCellCount];
                }
            }
        }

        /// <summary>
        /// Maximum tolerated time since last wave spawned in an adjacent cell. If too soon, wait to spawn a wave in this cell.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Maximum tolerated time since last wave spawned in an adjacent cell. If too soon, wait to spawn a wave in this cell.")]
        public float AdjacentWaveTolerance { get; set; }

        /// <summary>
        /// Minimum height required to spawn a small wave
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Minimum height required to spawn a small wave")]
        public float SmallSplashHeightRequirement { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Amount of cooldown to apply after a small wave is spawned")]
        public float SmallSplashCooldown { get; set; }

        /// <summary>
        /// Minimum height required to spawn a large wave
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Minimum height required to spawn a large wave")]
        public float LargeSplashHeightRequirement { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Amount of cooldown to apply after a large wave is spawned")]
        public float LargeSplashCooldown { get; set; }

        /// <summary>
        /// Base intensity (before multipliers) to use when causing a splash, outside code will just use multipliers like 1x or 2x to say 'more' or 'less' intense.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Base intensity (before multipliers) to use when causing a splash, outside code will just use multipliers like 1x or 2x to say 'more' or 'less' intense.")]
        public float SplashInitialIntensity { get; set; }

        string _splashEffectPath;

        ///<summary>
        /// Offset of the splash effect rleative the center of the splash cell
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Offset of the splash effect rleative the center of the splash cell")]
        public AnimationID SplashSmallAnim { get; set; } = new AnimationID();

        ///<summary>
        /// Offset of the splash effect rleative the center of the splash cell
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Offset of the splash effect rleative the center of the splash cell")]
        public AnimationID SplashLargeAnim { get; set; } = new AnimationID();

        /// <summary>
        /// Offset of the splash effect rleative the center of the splash cell
        /// </summary>
        [ActorPath("FX", typeof(FX))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Offset of the splash effect rleative the center of the splash cell")]
        public string SplashEffectPath
        {
            get
            {
                return _splashEffectPath;
            }

            set
            {
                _splashEffectPath = value;
                if (ContextManager.Singleton.EditorMode)
                {
                    LoadEditorTemplate();
                }
            }
        }

        /// <summary>
        /// Offset of the splash effect rleative the center of the splash cell
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Offset of the splash effect rleative the center of the splash cell")]
        public Vector3 SplashSpawnOffset { get; set; }

        public float RenderPriorityOverride { get; set; } = -1;

        /// <summary>
        /// Gives the arrays a size before any property is set; a later WaveSpacing change does not
        /// resize them until Width is set again.
        /// </summary>
        public RippleGenerator()
        {
            Width = 128;
        }

        /// <summary>
        /// Whole cells that fit in Width, with any remainder dropped; for example 130 / 16 = 8. A
        /// spacing of zero or less counts as one cell so that nothing divides by zero.
        /// </summary>
        public int SplashCellCount
        {
            get
            {
                if (WaveSpacing <= 0)
                {
                    return 1;
                }
                return Width / WaveSpacing;
            }
        }

        public override void Init()
        {
            base.Init();
            // Width is read before WaveSpacing, so the arrays are sized again once both are set.
            Width = _width;
            // Give ourselves a nice set of reusable wave objects
            GameObjectPoolManager.Singleton.AddPool(SplashEffectPath, SplashCellCount * 2);
            if (ContextManager.Singleton.EditorMode)
            {
                LoadEditorTemplate();
            }
        }

        private void LoadEditorTemplate()
        {
            // Needs SplashEffectPath to be set and to name an FX that can be loaded; it only fills
            // the animation data so the editor can list animations.
            FX effect = ContextManager.Singleton.LoadContent<FX>("2d\\Actor2d\\" + _splashEffectPath, true, false);
            Engine.Graphics.Animations.AnimatedObject2dData sourceAnim = ContextManager.Singleton.LoadContent<Engine.Graphics.Animations.AnimatedObject2dData>(effect.AnimationSet, true, false);
            SplashSmallAnim.SourceData = sourceAnim;
            SplashLargeAnim.SourceData = sourceAnim;
        }

        public override void Reset()
        {
            base.Reset();
            RenderPriorityOverride = -1;
            // Clears the whole of each array, including any cells beyond the current count left
            // after a shrink.
            for (int i = 0; i < _waveHeights.Length; ++i)
            {
                _waveHeights[i] = 0;
                _waveNextHeights[i] = 0;
                _waveTimers[i] = 0;
            }
        }

        public void RenderBoxes(Vector3 pos)
        {
            Renderer r = Renderer.Singleton;
            for (int i = 0; i < SplashCellCount; i++)
            {
                r.DrawRectangle(new Rectangle(i * WaveSpacing, 0, WaveSpacing, 8).OffsetExt(pos), Color.Cyan);
                r.DrawRectangle(new Rectangle(i * WaveSpacing + WaveSpacing / 2 - 1, 3, 2, 2).OffsetExt(pos), Color.DarkCyan);
            }
        }

        public override void RenderEditor()
        {
            base.RenderEditor();
            if (Selected)
            {
                Renderer.Singleton.DrawRectangle(GetSelectionZone(), Color.LimeGreen);
                RenderBoxes(Position);
            }
            else
            {
                Renderer.Singleton.DrawRectangle(GetSelectionZone(), Color.Gray);
            }
        }

        public override void RenderDebug()
        {
            base.RenderDebug();
            RenderBoxes(Position);
            Renderer r = Renderer.Singleton;
            Vector2 pos = Position2D - Vector2.UnitY * 32;
            // Debug plot drawn 32 px above the surface, with lines joining cell centres and height
            // drawn upward.
            for (int i = 1; i < _waveHeights.Length; i++)
            {
                r.DrawLine(
                    pos + new Vector2(WaveSpacing * (i - 1 + 0.5f), -_waveHeights[i - 1]),
                    pos + new Vector2(WaveSpacing * (i + 0.5f), -_waveHeights[i]),
                    Color.Magenta
                );
            }
        }

        public int GetClosestCellIndex(float x)
        {
            // Adding half a spacing rounds to the nearest cell centre, and the result is clamped
            // to a valid cell. For example, with spacing 16 and a relative x of 23, (23 + 8) / 16
            // gives 1.
            return ParisMath.Clamp((int)(x - Position.X + WaveSpacing / 2) / Math.Max(WaveSpacing, 1), 0, SplashCellCount - 1);
        }

        /// <summary>
        /// Starts a wave at the given cell id
        /// </summary>
        /// <param name="cellIndex">The cell to spawn a wave at</param>
        ///  <param name="intensityFactor">Multiplier to the splash height - use this to indicate a more severe event</param>
        public void Splash(int cellIndex, float intensityFactor)
        {
            // Out-of-range indices are ignored. Both bounds are checked because the arrays can be
            // longer than the current cell count.
            if (cellIndex >= 0 && cellIndex < _waveHeights.Length && cellIndex < SplashCellCount)
            {
                _waveHeights[cellIndex] = SplashInitialIntensity * intensityFactor;
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            int cellCount = SplashCellCount;
            if (cellCount > _waveHeights.Length)
            {
                Width = _width;
            }

            for (int i = 0; i < cellCount; i++)
            {
                // Trigger effect if needed
                if (_waveHeights[i] > SmallSplashHeightRequirement && _waveTimers[i] <= 0)
                {
                    // A cell only splashes if both neighbours' cooldowns have dropped to
                    // AdjacentWaveTolerance or below, so one wide wave does not fire a splash in
                    // every cell at once. Edge cells check only their inner neighbour.
                    if ((i <= 0 || _waveTimers[i - 1] <= AdjacentWaveTolerance) && (i >= cellCount - 1 || _waveTimers[i + 1] <= AdjacentWaveTolerance))
                    {
                        _waveTimers[i] = SmallSplashCooldown;
                        FX effect = (FX)GameObjectPoolManager.Singleton.SpawnObject(
                            SplashEffectPath,
                            Position + new Vector3(i * WaveSpacing + WaveSpacing / 2, 0, 0) + SplashSpawnOffset,
                            false,
                            false
                        );
                        // Make sure the FX is using the same animation data
                        if (effect != null && SplashSmallAnim.SourceData != effect.Animator.AnimationData)
                        {
                            SplashSmallAnim.SourceData = effect.Animator.AnimationData;
                        }
                        if (effect != null && SplashLargeAnim.SourceData != effect.Animator.AnimationData)
                        {
                            SplashLargeAnim.SourceData = effect.Animator.AnimationData;
                        }

                        int animID = SplashSmallAnim.GetAnimID();
                        // Above the large threshold, the longer large cooldown replaces the small
                        // one set above.
                        if (_waveHeights[i] > LargeSplashHeightRequirement)
                        {
                            _waveTimers[i] = LargeSplashCooldown;
                            animID = SplashLargeAnim.GetAnimID();
                        }

                        if (effect != null)
                        {
                            effect.Animator.CurrentAnimationID = animID;
                            effect.PriorityOverride = RenderPriorityOverride;
                        }
                    }
                }
                // Timers keep counting down below zero, which lets a neighbour satisfy the
                // tolerance test above sooner.
                _waveTimers[i] = _waveTimers[i] - deltaTime;
            }

            _frameAccumulator += deltaTime;
            while (_frameAccumulator >= FRAME_TIME)
            {
                _frameAccumulator -= FRAME_TIME;
                for (int n = 0; n < ITERATION_COUNT; ++n)
                {
                    for (int i = 0; i < cellCount; ++i)
                    {
                        // Each cell becomes the mean of itself and up to two neighbours on each
                        // side, times Damping. Edge cells average fewer values; for example cell 0
                        // uses weight 3.
                        float sum = _waveHeights[i];
                        int weight = 1;
                        if (i > 1)
                        {
                            sum += _waveHeights[i - 2];
                            ++weight;
                        }
                        if (i > 0)
                        {
                            sum += _waveHeights[i - 1];
                            ++weight;
                        }
                        if (i < cellCount - 1)
                        {
                            sum += _waveHeights[i + 1];
                            ++weight;
                        }
                        if (i < cellCount - 2)
                        {
                            sum += _waveHeights[i + 2];
                            ++weight;
                        }
                        _waveNextHeights[i] = (sum / weight) * Damping;
                        // Small values are cut to zero so damped ripples end exactly instead of
                        // decaying forever. This also flattens any negative result.
                        if (_waveNextHeights[i] < 0.01f)
                        {
                            _waveNextHeights[i] = 0;
                        }
                    }

                    // Swapping the buffers makes the new heights current without copying.
                    float[] temp = _waveHeights;
                    _waveHeights = _waveNextHeights;
                    _waveNextHeights = temp;
                }
            }
        }

        public override Rectangle GetSelectionZone()
        {
            return new Rectangle(0, 0, Math.Max(Width, 8), 8).OffsetExt(Position);
        }
    }
}
