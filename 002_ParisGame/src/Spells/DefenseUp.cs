/*
 * Defense buff that adds a rising column of pooled FX over the player. Apply captures the player's
 * current animation frame rectangle and sets the spawn interval to VFXDuration / VFXSpawnQuantity.
 * Each Tick spawns at most one instance, stacking them from the player's position up the frame's
 * height with random horizontal spread. It then moves the live instances by VFXSpeed. When none of
 * the spawned instances is active any more, the list is cleared and the effect stops.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Effects;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using Paris.Game.Effects;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    public class DefenseUp : DefenseMod
    {
        const int SPAWN_HEIGHT_NOISE = 5;
        const float SPAWN_EXTENT_MULTIPLIER = 0.5f;

        const string FX_PROJECT_TEMPLATE = "Spells\\FX\\DefenseUpFX";

        /// <summary>
        /// Frame rectangle captured in Apply; only its width and height are used for spawn offsets.
        /// </summary>
        Rectangle   _vfxSpawnArea;
        float       _vfxSpawnTimer;
        /// <summary>
        /// Seconds between spawns; defaults give 0.4 / 7, about 0.057 s.
        /// </summary>
        float       _vfxSpawnDelay;
        int         _vfxCount;

        /// <summary>
        /// Gates the whole effect in Tick; it is set by Apply and cleared once every instance has
        /// gone inactive.
        /// </summary>
        bool        _vfxActive;

        List<FX>    _vfxInstances = new List<FX>();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("VFX Duration")]
        public float VFXDuration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("VFX SpawnQuantity")]
        public int VFXSpawnQuantity { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("VFX Speed")]
        public float VFXSpeed { get; set; }

        public DefenseUp()
        {
            // Duration for the VFX
            VFXDuration = 0.4f;
            VFXSpawnQuantity = 7;
            VFXSpeed = 0.0f;
            _statusEffect = PlayerStatus.StatusEffect.DefenseUp;
        }

        public override void Init()
        {
            base.Init();
            GameObjectPoolManager.Singleton.AddPool(FX_PROJECT_TEMPLATE, 8);
        }

        public override void Apply(Player player)
        {
            base.Apply(player);

            _vfxSpawnArea = player.Animator.GetCurrentFrameRect();
            _vfxSpawnDelay = VFXDuration / VFXSpawnQuantity;
            _vfxSpawnTimer = 0.0f;
            _vfxCount = 0;

            _vfxActive = true;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if(!_vfxActive)
                return;

            // At most one instance per Tick, so frames longer than the spawn delay stretch the
            // sequence.
            if(_vfxCount < VFXSpawnQuantity)
            {
                _vfxSpawnTimer -= deltaTime;

                if(_vfxSpawnTimer <= 0.0f)
                {
                    // Example: frame width 41 gives w = 20 (integer division), so X lands in [-10,
                    // 10] after the 0.5 multiplier.
                    float w = _vfxSpawnArea.Width / 2;
                    // Fraction of the height climbed: with 7 instances and a frame 70 high,
                    // instance 3 sits about 30 above the player, plus or minus 5 of noise.
                    float increment = (float)(_vfxCount) / VFXSpawnQuantity;

                    Vector3 spawnDelta = new Vector3(
                        ParisMath.GetRandom(-w, w) * SPAWN_EXTENT_MULTIPLIER,
                        -_vfxSpawnArea.Height * increment + ParisMath.GetRandom(-SPAWN_HEIGHT_NOISE, SPAWN_HEIGHT_NOISE),
                        0);

                    FX instance = GameObjectPoolManager.Singleton.SpawnObject<FX>(FX_PROJECT_TEMPLATE, Target.Position + spawnDelta, true, true);
                    _vfxInstances.Add(instance);

                    _vfxCount++;
                    _vfxSpawnTimer += _vfxSpawnDelay;
                }
            }

            // Check against children insances count
            // to see if VFX was exhausted
            bool vfxEspawned = true;

            foreach(FX instance in _vfxInstances)
            {
                if(!instance.Active)
                    continue;

                // Vector3.Up is +Y, so a positive VFXSpeed moves instances toward negative Y; the
                // default speed of 0 leaves them still.
                instance.Position += Vector3.Up * (-VFXSpeed) * deltaTime;
                vfxEspawned = false;
            }

            // Also runs between spawns, so it depends on at least one spawned instance still being
            // active.
            if(vfxEspawned)
            {
                _vfxInstances.Clear();
                _vfxActive = false;
            }
        }
    }
}
