/*
 * Strikes a run of lightning bolts across the current camera view. Apply sorts the live enemies
 * inside the view by X and builds a left-to-right list of touchdown points: filler bolts on the
 * bottom edge for any stretch of at least 40 units, plus one point on each enemy. Tick then fires
 * one point every _vfxSpawnDelay, alternating between the two ends of the list. Each point damages
 * any enemy there, stacks lightning segments up to the top of the view, and shakes, flashes and
 * plays a sound. Once every point has fired and all spawned effects are inactive, the spell
 * removes itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.System;
using Paris.Engine.Scene;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Messaging;
using Paris.Engine.Effects;
using Paris.Engine.Audio;

using Paris.Damage;
using Paris.Game.Actor;
using Paris.Game.System;


using Paris.Game.Data;
using ComponentStuff = System.ComponentModel;
using static Paris.Engine.GameObjectAttributes;

namespace Paris.Game.Spells
{
    public class Thunder : Spell
    {
        #region Structs
        /// <summary>
        /// A bolt landing point; Target is null for filler bolts that hit nothing.
        /// </summary>
        public struct TouchdownPosition
        {
            public Vector3 Position;
            public Enemy Target;
            public TouchdownPosition(Vector3 pos, Enemy target)
            {
                Position = pos;
                Target = target;
            }
        }
        #endregion

        #region Properties
        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("Duration")]
        public float Duration { get; set; }

        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("Damage")]
        public int Damage { get; set; }

        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Sounds"), ComponentStuff.Description("")]
        public SoundID LightningSound { get; set; } = new SoundID("LightningStrike");
        #endregion // Properties

        /// <summary>
        /// Stretches at least this wide are cut into filler slices between 40 and 79 units wide.
        /// </summary>
        private const int GAP_SLICE_SIZE_MAX = 40;
        /// <summary>
        /// Height of one lightning segment; columns are built from stacked segments.
        /// </summary>
        private const float LIGHTNING_HEIGHT = 96.0f;
        /// <summary>
        /// Seconds a flash stays armed; a new bolt inside this window pushes the timer back rather
        /// than starting another flash.
        /// </summary>
        private const float FLASH_DURATION = 0.05f;
        private const string FX_PROJECT_TEMPLATE = "Spells\\FX\\ThunderFX";

        private float _flashTimer = 0.0f;

        private DamageInfoEx _damageInfo;

        private List<Enemy> _enemies = new List<Enemy>();

        /// <summary>
        /// World-space rectangle of the camera view at Apply time.
        /// </summary>
        private Rectangle _vfxSpawnArea;
        private List<TouchdownPosition> _touchdownPositions = new List<TouchdownPosition>();
        private float _vfxSpawnTimer = 0.0f;
        private float _vfxSpawnDelay = 0.0f;
        /// <summary>
        /// How many touchdown points have fired; it also drives the alternating order in Tick.
        /// </summary>
        private int _vfxTouchdownIndex = 0;
        private List<FX> _vfxInstances = new List<FX>();

        public Thunder()
        {
            this.Duration = 0.7f;
            this.Damage = 100;
        }
        public override void Init()
        {
            base.Init();

            // Built once from the Damage value at Init time and marked unblockable.
            _damageInfo = new DamageInfoEx(null, this.Damage, WeaponType.Spell);
            _damageInfo.CanBeBlocked = false;

            GameObjectPoolManager.Singleton.AddPool(FX_PROJECT_TEMPLATE, 24); //Max VFX size
        }

        public override void Reset()
        {
            base.Reset();

            _damageInfo.Reset();
        }

        public override void Apply(Player player)
        {
            base.Apply(player);

            //Calculate area we want to hit
            var camera = Scene2d.Active.CurrentCamera;
            
            _vfxSpawnArea = camera.RenderViewport.Bounds;
            // Viewport bounds are screen-relative; offsetting them by the camera position puts
            // them in the same space as enemy positions.
            _vfxSpawnArea.Offset(ParisMath.ToPoint(camera.Position2D));

            _vfxSpawnTimer = 0.0f;
            _vfxTouchdownIndex = 0;
            _touchdownPositions.Clear();
            _flashTimer = 0.0f;
            // All per-cast state is reset so a reused instance starts from scratch.
            _enemies.Clear();

            // Fetch list of enemies in the playfield and sort them for creating touchdown positions
            foreach (Enemy e in Scene2d.Active.GetGameObjectsOfType<Enemy>())
            {
                // Only live enemies inside the view are targeted.
                if (e.Active && !e.IsDead && _vfxSpawnArea.Contains(e.Position))
                {
                    bool enemyAdded = false;

                    // Insertion sort by X: each enemy goes before the first one further right, so
                    // X values 50, 20, 80 end up as 20, 50, 80, and ties keep arrival order.
                    for (int i = 0; i < _enemies.Count; i++)
                    {
                        Enemy e2 = _enemies[i];
                        if (e.Position.X < e2.Position.X)
                        {
                            _enemies.Insert(i, e);
                            enemyAdded = true;
                            break;
                        }
                    }

                    if (!enemyAdded)
                    {
                        _enemies.Add(e);
                    }
                }
            }

            /* Calc positions of the lightning bolts at the bottom screen
             * and positions to target enemies, moving from the left bound
             * to the right bound and adding them to the 'touchdown position' list. */

            float lastX = _vfxSpawnArea.X; // left bound of the camera viewport.
            int enemyIndex = 0;

            float bottomY = _vfxSpawnArea.Y + _vfxSpawnArea.Height; // Bottom of the camera viewport.
            // Each pass aims at the next enemy, or at the right edge once enemies run out or none
            // exist; the pass that reaches the right edge breaks out.
            for (bool targetingRight = false; ; )
            {
                // Positions we are aiming at.
                float targetX = 0;
                Enemy targetEnemy = null;
                Vector2 enemyPos = Vector2.Zero;

                // Get next targeting position - either needed or enemy pos
                if (targetingRight || _enemies.Count == 0)
                {
                    targetX = _vfxSpawnArea.X + _vfxSpawnArea.Width; // Right bound of the camera viewport.
                }
                else
                {
                    if (enemyIndex < _enemies.Count)
                    {
                        targetEnemy = _enemies[enemyIndex];
                        enemyPos = targetEnemy.Position2D;
                        targetX = enemyPos.X;
                        enemyIndex++;
                    }
                }

                // Divide the needed destination gap into slices:
                int gap = (int)(targetX - lastX);
                // A gap of 250 gives 6 slices of 41 units, with the last 4 units left over; a gap
                // under 40 gives no filler.
                int gapSlices = gap / GAP_SLICE_SIZE_MAX;
                if (gapSlices > 0)
                {
                    int gapSliceSize = gap / gapSlices;
                    float xPos = lastX;

                    // Create gap slices from the front to the end:
                    for (int i = 0; i < gapSlices; i++)
                    {
                        float xPosEnd = xPos + gapSliceSize;
                        // Each filler lands somewhere in its slice, kept 8 units in from both
                        // slice edges, on the view's bottom edge.
                        float finalPosX = ParisMath.GetRandom(xPos + 8.0f, xPosEnd - 8.0f); // Shift X in a bit to match visuals better.
                        Vector3 touchdownPos = new Vector3(finalPosX, bottomY, 0.0f);
                        _touchdownPositions.Add(new TouchdownPosition(touchdownPos, null));

                        xPos += gapSliceSize;
                    }
                }

                // Add enemy position:
                if (targetEnemy != null)
                {
                    // Enemy points sit at the enemy's X, shifted up from its position by its
                    // height.
                    Vector3 touchdownPos = new Vector3(enemyPos.X, enemyPos.Y - targetEnemy.GetHeight(), 0.0f);
                    _touchdownPositions.Add(new TouchdownPosition(touchdownPos, targetEnemy));
                }

                lastX = targetX;

                if (targetingRight || _enemies.Count == 0)
                {
                    break; // Done - we got to the right bound.
                }
                else
                {
                    if (enemyIndex >= _enemies.Count)
                    {
                        targetingRight = true; // Done - we got no more enemies. Target the right bound of the screen and stop.
                    }
                }
            }

            // Spreads all points evenly over Duration; with no enemies and a 320-wide view there
            // are 8 fillers, so at the default 0.7 one fires every 0.0875 seconds.
            _vfxSpawnDelay = Duration / _touchdownPositions.Count;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // The flash timer only tracks when a new playfield flash may start; reaching zero just
            // clears it.
            if (_flashTimer > 0f)
            {
                _flashTimer -= deltaTime;
                if (_flashTimer <= 0f)
                {
                    StopFlashing();
                }
            }

            // Go through touchdown positions and do spawning instead
            if (_vfxTouchdownIndex < _touchdownPositions.Count)
            {
                _vfxSpawnTimer -= deltaTime;
                if (_vfxSpawnTimer <= 0.0f)
                {
                    // Get position, alternating between the front and the back of the list
                    int index = _vfxTouchdownIndex;
                    //Odd indices are taken from the end of the list
                    if (index % 2 == 1)
                    {
                        index = _touchdownPositions.Count - 1 - (index / 2);
                    }
                    else
                    {
                        index /= 2;
                    }

                    Vector3 pos = _touchdownPositions[index].Position;
                    Enemy target = _touchdownPositions[index].Target;

                    //Damage our enemy
                    if (target != null)
                    {
                        // Enemy points also get a base effect and take the hit directly, using the
                        // shared damage info.
                        AddVFX(pos, "Lightningbase");
                        target.ApplyAttackDirect(pos, _damageInfo);
                    }

                    //Build a column of vfx
                    float vfxNum = (int)Math.Ceiling((pos.Y - _vfxSpawnArea.Y) / LIGHTNING_HEIGHT);
                    for (int i = 0; i < vfxNum; i++)
                    {
                        Vector3 vfxPos = pos - (Vector3.Up * i * LIGHTNING_HEIGHT);
                        AddVFX(vfxPos, "Lightning");

                    }
                    _vfxTouchdownIndex++;
                    // Adding the delay keeps the schedule even. If a frame is longer than the
                    // delay, the timer stays negative and the next Tick fires at once, still one
                    // point per Tick.
                    _vfxSpawnTimer += _vfxSpawnDelay;
                    // Every bolt, whether it hits an enemy or is a filler, shakes the camera,
                    // flashes and plays the strike sound.
                    Scene2d.Active.ApplyGeneralCameraShake(new Vector2(4, 4), 0.4f);
                    StartFlashing();
                    AudioManager.Singleton.PlaySound(LightningSound);
                }
            }
            else // wait until lightning FX are cleared, then destroy.
            {
                // Check if VFX are still alive:
                var noFXsAlive = true;
                foreach (FX fx in _vfxInstances)
                {
                    if (fx.Active)
                    {
                        noFXsAlive = false;
                        break;
                    }
                }

                if (noFXsAlive)
                {
                    _vfxInstances.Clear();
                    if (_flashTimer > 0.0f)
                    {
                        StopFlashing();
                    }
                    // Remove goes through Spell.Remove, which detaches the target and the apply
                    // effect.
                    Remove();
                }
            }
        }

        #region Helpers
        internal void AddVFX(Vector3 pos, string anim)
        {
            // Effects come from the pool set up in Init, and each one is tracked for the
            // end-of-spell check.
            FX fx = (FX)GameObjectPoolManager.Singleton.SpawnObject(FX_PROJECT_TEMPLATE, pos);
            fx.Animator.CurrentAnimationName = anim;

            _vfxInstances.Add(fx);
        }

        internal void StartFlashing()
        {
            // A new playfield flash starts only when none is armed; otherwise the timer is just
            // pushed back, so rapid bolts do not stack flashes.
            if(_flashTimer <= 0.0f)
            {
                Scene2d.Active.ApplyPlayfieldFlash(Playfield.FlashLayers.CameraInternalPlayfield, Color.White, Color.White, 0f, 1f, FLASH_DURATION);
            }

            _flashTimer = FLASH_DURATION;
        }

        internal void StopFlashing()
        {
            // Only clears the timer, which lets the next StartFlashing begin a new flash.
            _flashTimer = 0.0f;
        }
        #endregion // Helpers
    }
}
