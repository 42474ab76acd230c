/*
 * Applies a timed attack-damage modifier through PlayerMod and, on each Apply, plays a short burst
 * of pooled effects over the player. Apply records the player's current frame size and resets the
 * spawn schedule. Tick then spawns VFXSpawnQuantity effects spaced evenly across VFXDuration,
 * stacked from the player's position upward, and moves each live one by VFXSpeed. When every
 * tracked effect has gone inactive, the list is cleared and the burst stops until the next Apply.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Effects;
using Paris.Engine.GameObject;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Game.Actor;
using Paris.Game.Progression;

using ComponentStuff = System.ComponentModel;
using static Paris.Engine.GameObjectAttributes;

namespace Paris.Game.Spells
{
    public class AttackUp : AttackMod
    {
        private const int SPAWN_HEIGHT_NOISE = 5;
        private const float SPAWN_EXTENT_MULTIPLIER = 0.5f;
        private const string FX_PROJECT_TEMPLATE = "Spells\\FX\\AttackUpFX";

        #region Properties
        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("VFX Duration")]
        public float VFXDuration { get; set; }

        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("VFX SpawnQuantity")]
        public int VFXSpawnQuantity { get; set; }

        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("VFX Speed")]
        public float VFXSpeed { get; set; }
        #endregion // Properties

        private List<Enemy> _enemies = new List<Enemy>();
        private Rectangle _vfxSpawnArea;
        private float _vfxSpawnTimer = 0.0f;
        /// <summary>
        /// Seconds between spawns; with the defaults of 0.4 and 7 this is about 0.057.
        /// </summary>
        private float _vfxSpawnDelay = 0.0f;
        private int _vfxCount = 0;
        private List<FX> _vfxInstances = new List<FX>();
        /// <summary>
        /// True from Apply until every spawned effect has gone inactive; it gates all the effect
        /// work in Tick.
        /// </summary>
        private bool _vfxActive = false;

        public AttackUp()
        {
            VFXDuration = 0.4f;
            VFXSpawnQuantity = 7;
            VFXSpeed = 0.0f;

            // Makes PlayerMod add and remove the AttackUp status effect along with the modifier.
            _statusEffect = PlayerStatus.StatusEffect.AttackUp;
        }

        public override void Init()
        {
            base.Init();

            GameObjectPoolManager.Singleton.AddPool(FX_PROJECT_TEMPLATE, 8); //Max VFX size
        }

        public override void Apply(Player player)
        {
            base.Apply(player);

            //Calculate Spawn Area
            _vfxSpawnArea = player.Animator.GetCurrentFrameRect(true);
            _vfxSpawnDelay = VFXDuration / VFXSpawnQuantity;
            // The timer starts at zero, so the first effect spawns on the next Tick.
            _vfxSpawnTimer = 0.0f;
            _vfxCount = 0;
            _vfxActive = true;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Spawn VFX
            if (_vfxActive)
            {
                if (_vfxCount < VFXSpawnQuantity)
                {
                    _vfxSpawnTimer -= deltaTime;
                    if (_vfxSpawnTimer <= 0.0f)
                    {
                        float halfWidth = _vfxSpawnArea.Width / 2;
                        var percent = (float)_vfxCount / VFXSpawnQuantity;
                        // X is random within a quarter of the frame width either side of the
                        // player. Y climbs one step per effect: the fourth of seven (count 3) sits
                        // about 3/7 of the frame height above the player, give or take 5.
                        var spawnPosition = new Vector3(ParisMath.GetRandom(-halfWidth, halfWidth) * SPAWN_EXTENT_MULTIPLIER, -_vfxSpawnArea.Height * percent + ParisMath.GetRandom(-SPAWN_HEIGHT_NOISE, SPAWN_HEIGHT_NOISE), 0);

                        var fx = (FX)GameObjectPoolManager.Singleton.SpawnObject(FX_PROJECT_TEMPLATE, Target.Position + spawnPosition);
                        _vfxInstances.Add(fx);

                        _vfxCount++;
                        // Adding the delay rather than resetting to it keeps the schedule even
                        // when a tick overshoots.
                        _vfxSpawnTimer += _vfxSpawnDelay;
                    }
                }

                // Iterate - Update all VFX instances movement
                var noFXsAlive = true;      //innocent until proven guilty

                foreach (FX p in _vfxInstances)
                {
                    if (p.Active)
                    {
                        // Negative Y is the direction the spawn column grows in; with the default
                        // speed of 0 the effects stay where they spawned.
                        p.Position += Vector3.Up * -VFXSpeed * deltaTime;
                        noFXsAlive = false;
                    }
                }

                // This also ends the burst early if all spawned effects expire before the next one
                // is due.
                if (noFXsAlive)
                {
                    _vfxInstances.Clear();
                    _vfxActive = false;
                }
            }
        }
    }
}
