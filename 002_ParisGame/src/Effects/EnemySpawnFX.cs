/*
 * Plays an appear sound on the first tick, then after SPAWN_WAIT_DELAY seconds spawns an actor
 * from the object pool at the effect's position. The spawned actor and SpawnData are passed to
 * SpawnFinished, and the spawn sound plays. Clearing SpawnPath after spawning makes each spawn
 * happen at most once per Reset. Stop forces a spawn that is still pending.
 */
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Effects;
using System;
using System.ComponentModel;
using System.Linq;

namespace Paris.Game.Effects
{
    public class EnemySpawnFX : FX
	{
        [ActorPath, GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Which instance to spawn from this spawn effect.")]
        public string InstanceSpawnPath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Sound"), Description("Which sfx to use when spawning.")]
        public SoundID AppearSound { get; set; } = new SoundID("FoeFurfurSummonEnemyCloud");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Sound"), Description("Which sfx to use when spawning.")]
        public SoundID SpawnSound { get; set; } = new SoundID("FoeMictlanEnemySummoned");

        public string SpawnPath { get; set; } = "";
        public bool EnableSound { get; set; } = true;
		public object SpawnData { get; set; }

        /// <summary>
        /// Called with the spawned actor and SpawnData, and cleared on Reset, so callers must set
        /// it after Reset.
        /// </summary>
        public Action<Actor2d, object> SpawnFinished { get; set; }

        public const string TEMPLATE_PATH = "FX\\EnemySpawnFX";

		public override void Init()
		{
			base.Init();

			if(!string.IsNullOrEmpty(InstanceSpawnPath))
			{
                // Creates a pool of one entry for the configured instance so the later spawn can
                // draw from it.
                Paris.Engine.Scene.GameObjectPoolManager.Singleton.AddPool(InstanceSpawnPath, 1);
			}
		}

		public override void Reset()
		{
			base.Reset();

            // Copies the configured instance path, which callers may replace with another path
            // after Reset.
            SpawnPath = InstanceSpawnPath;
			SpawnData = null;
			SpawnFinished = null;
            EnableSound = true;

			_spawnWaitTimer = SPAWN_WAIT_DELAY;
			_playedSound = false;
		}

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if(!_playedSound)
            {
                AudioManager.Singleton.PlaySound(AppearSound);
                _playedSound = true;
            }

            _spawnWaitTimer -= deltaTime;

            // Once the timer expires FinishSpawn is called on every tick, but after the first
            // spawn SpawnPath is empty and the call does nothing.
            if(_spawnWaitTimer <= 0)
            {
                FinishSpawn();
            }
        }

        private void FinishSpawn()
        {
            if (!string.IsNullOrEmpty(SpawnPath))
            {
                // The explicit cast throws if the pooled object is not an Actor2d.
                Actor2d actor = (Actor2d)Paris.Engine.Scene.GameObjectPoolManager.Singleton.SpawnObject(SpawnPath, Position, true, true);
                SpawnFinished?.Invoke(actor, SpawnData);
                SpawnPath = "";
                SpawnData = null;

                AudioManager.Singleton.PlaySound(SpawnSound);
            }
        }

        public override void Stop()
        {
            // Spawns before stopping, so an effect stopped early still produces its enemy.
            FinishSpawn();
            base.Stop();
        }

		public const float SPAWN_WAIT_DELAY = 1.2f;
		private float _spawnWaitTimer;
		private bool _playedSound;
	}
}
