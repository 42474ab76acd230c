/*
 * Drives an explosion burst that fires StrandCount strands from its position in random directions,
 * a few hundredths of a second apart. Each strand is a pooled PaladinExplosionStrand, which in
 * turn spawns particles. This object tracks the live strands, releases each one when it finishes,
 * and deactivates once every strand has been fired and has finished. Reset refills the strand
 * budget and clears the tracked strands and recent angles.
 */
using Paris;
using Paris.Engine;
using Paris.Engine.Scene;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System;
using Paris.Engine.Graphics.Shaders;

namespace Paris.Game.Effects
{
    public class PaladinExplosionFX : GameObject2d
    {
        public const string FX_PROJECT_TEMPLATE = "FX\\PaladinExplosionParticle";
        public const string STRAND_PROJECT_TEMPLATE = "FX\\PaladinExplosionStrand";

        private int StrandCount = 16;
        private float StrandDelayMin = 0.4f / 25;
        private float StrandDelayMax = 0.6f / 25;
        private float StrandRandomOffset = 20f;

        public override void Init()
        {
            base.Init();

            GameObjectPoolManager.Singleton.AddPool(STRAND_PROJECT_TEMPLATE, StrandCount);
            // Six particles per strand, matching the strand's default maximum particle count.
            GameObjectPoolManager.Singleton.AddPool(FX_PROJECT_TEMPLATE, StrandCount * 6);
        }

        public override void Reset()
        {
            base.Reset();

            _strandCount = StrandCount;
            _strands.Clear();
            _timer = 0;
            _prevAngles.Clear();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Only one finished strand is released per tick. The break is needed because removing
            // from the list during the foreach would invalidate it.
            foreach (PaladinExplosionStrand strand in _strands)
                if (strand.IsFinished)
                {
                    strand.Active = false;
                    _strands.Remove(strand);
                    break;
                }

            if (_strandCount > 0)
            {
                _timer -= deltaTime;
                if (_timer <= 0)
                {
                    _strandCount--;

                    float angle = 0;

                    bool valid = false;

                    // Draws angles until one passes two checks. First, cos(angle) must stay below
                    // 0.7, which rules out directions within about 45 degrees of +Y. Second, the
                    // angle must differ by at least pi/8 (22.5 degrees) from each of the last two
                    // strands.
                    while (!valid)
                    {
                        angle = ParisMath.GetRandom(0, MathHelper.TwoPi);

                        if (Math.Cos(angle) < 0.7f)
                            valid = true;

                        foreach (float a in _prevAngles)
                        {
                            if (Math.Abs(a - angle) < MathHelper.Pi / 8)
                            {
                                valid = false;
                            }
                        }
                    }

                    // Sine gives X and cosine gives Y, so angle 0 points along +Y.
                    Vector3 direction = new Vector3((float)Math.Sin(angle), (float)Math.Cos(angle), 0);

                    // Each strand starts up to 20 units out along its own direction.
                    Vector3 randomOffset = ParisMath.GetRandom(0, StrandRandomOffset) * direction;

                    PaladinExplosionStrand strand = (PaladinExplosionStrand)GameObjectPoolManager.Singleton.SpawnObject(STRAND_PROJECT_TEMPLATE, Position + randomOffset, clampPool: true);
                    strand.ApplyDirection(direction);

                    _prevAngles.Add(angle);
                    // Only the two most recent angles are kept for the spacing check.
                    if (_prevAngles.Count > 2)
                        _prevAngles.RemoveAt(0);

                    _strands.Add(strand);

                    // The next strand fires 0.016 to 0.024 seconds later.
                    _timer = ParisMath.GetRandom(StrandDelayMin, StrandDelayMax);
                }
            }
            
            // Deactivates only after all strands are fired and every tracked strand has been
            // released.
            if (_strandCount <= 0 && _strands.Count == 0)
                Active = false;
        }

        #region Private

        int _strandCount;
        float _timer;

        List<PaladinExplosionStrand> _strands = new List<PaladinExplosionStrand>();
        List<float> _prevAngles = new List<float>();

        #endregion
    }
}
