/*
 * Drains HP from on-screen enemies one at a time and sends each drained amount back to the target
 * player as a homing explosion that heals on arrival. Apply snapshots the eligible enemies. Tick
 * first resolves explosions that have reached the player's collision box, then draws random
 * enemies from the snapshot at DelayBetweenTargets intervals. Each drawn enemy is hurt, and an
 * explosion carrying the HP it lost is spawned. The spell removes itself once the snapshot is
 * empty and no explosion is still in flight, or as soon as it has no target.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using Paris.Game.Effects;
using Paris.Game.System;

namespace Paris.Game.Spells
{
    public class Absorb : Spell
    {
        /// <summary>
        /// World-space rectangle of the camera view at cast time: the render viewport bounds
        /// shifted by the camera position.
        /// </summary>
        private Rectangle _absorptionArea;
        /// <summary>
        /// Countdown to the next enemy pick. Tick subtracts frame time and adds DelayBetweenTargets
        /// for each enemy hurt, so overshoot carries over between frames.
        /// </summary>
        private float _targetTimer;
        /// <summary>
        /// Enemies snapshotted in Apply that have not been drawn yet; Tick removes each one as it
        /// is picked.
        /// </summary>
        private List<Enemy> _enemies = new List<Enemy>();
        /// <summary>
        /// Explosion FX in flight toward the target, each paired with the HP to heal when it
        /// arrives.
        /// </summary>
        private List<Explosion> _explosions = new List<Explosion>();
        /// <summary>
        /// Scratch list so that arrived explosions are removed after the foreach over _explosions,
        /// which cannot be modified while it is being enumerated.
        /// </summary>
        private List<Explosion> _explosionsToRemove = new List<Explosion>();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("Amount Absorbed")]
        public int AmountAbsorbed { get; set; } = 40;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("Amount of time to wait between starting the absorb FX on a new target")]
        public float DelayBetweenTargets { get; set; } = 0.04f;

        [ActorPath("FX", typeof(BoidFX))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("The effect for each target enemy's explosion.")]
        public string ExplosionFXPath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("Amount of time to wait between starting the absorb FX on a new target")]
        public float ExplosionInitialSpeed { get; set; } = 400;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("Amount of time to wait between starting the absorb FX on a new target")]
        public float ExplosionMaxSpeed { get; set; } = 400;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("Amount of time to wait between starting the absorb FX on a new target")]
        public float ExplosionAcceleration { get; set; } = 1000;

        [ActorPath("FX", typeof(ParticleFX))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("The effect that will follow each target enemy's explosion.")]
        public string TrailFXPath { get; set; } = "";

        [ActorPath("FX", typeof(ParticleFX))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("The effect that will appear on the target when healed.")]
        public string HealFXPath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Sounds"), Description("")]
        public SoundID HealSound { get; set; } = new SoundID("SpellAbsorbTouch");

        public Absorb()
        {
        }

        /// <summary>
        /// Pre-allocates 16 pooled instances for each configured FX path; empty paths are skipped,
        /// matching the same checks in Tick.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if (!string.IsNullOrEmpty(ExplosionFXPath))
                GameObjectPoolManager.Singleton.AddPool(ExplosionFXPath, 16);

            if (!string.IsNullOrEmpty(TrailFXPath))
                GameObjectPoolManager.Singleton.AddPool(TrailFXPath, 16);

            if (!string.IsNullOrEmpty(HealFXPath))
                GameObjectPoolManager.Singleton.AddPool(HealFXPath, 16);
        }

        /// <summary>
        /// Zeroing the timer makes the first enemy pick happen on the first Tick; explosions still
        /// in flight are dropped.
        /// </summary>
        public override void Reset()
        {
            _targetTimer = 0;
            _explosions.Clear();
            _explosionsToRemove.Clear();
        }

        /// <summary>
        /// Enemies that appear after the cast are never targeted. To be kept, an enemy must be
        /// active, affectable by spells, alive and visible on screen.
        /// </summary>
        public override void Apply(Player player)
        {
            base.Apply(player);

            var camera = Scene2d.Active.CurrentCamera;
            _absorptionArea = camera.RenderViewport.Bounds;
            _absorptionArea.Offset(camera.Position2D.ToPoint());

            _enemies.Clear();
            foreach (var enemy in Scene2d.Active.GetGameObjectsOfType<Enemy>())
                if (enemy.Active
                    && enemy.CanBeAffectedBySpell
                    && !enemy.IsDead
                    && enemy.IsVisibleOnScreen)
                    _enemies.Add(enemy);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (Target == null)
            {
                Remove();
                return;
            }

            // Target's collision rectangle moved to world space; an explosion counts as arrived
            // when its FX position lies inside it.
            var absorptionRect = ParisMath.OffsetExt(Target.BodyComponent.CollisionRect, Target.Position2D);

            foreach (var explosion in _explosions)
            {
                if (!ParisMath.Contains(absorptionRect, explosion.FX.Position))
                    continue;

                // Heals by the HP actually taken from that enemy, which can be less than
                // AmountAbsorbed.
                Target.Heal(explosion.AmountAbsorbed);

                AudioManager.Singleton.PlaySound(HealSound);

                // Sent once per arriving explosion, so one cast can raise several PlayerHealed
                // messages.
                SendMessageAll(GameMessageType.PlayerHealed, new PlayerHealedMessageInfo(PlayerType.Paladin, HealType.Absorb));

                if (!string.IsNullOrEmpty(HealFXPath))
                    GameObjectPoolManager.Singleton.SpawnObject(HealFXPath, absorptionRect.Center.ToVector3());

                _explosionsToRemove.Add(explosion);
            }

            foreach (var explosion in _explosionsToRemove)
            {
                // Particle children only stop emitting, so particles already emitted can play out;
                // any other child is switched off.
                explosion.FX.Active = false;
                foreach (var child in explosion.FX.Children)
                    if (child is ParticleFX)
                        (child as ParticleFX).StopEmitters();
                    else
                        child.Active = false;

                _explosions.Remove(explosion);
            }
            _explosionsToRemove.Clear();

            // Example: the timer is at 0 and a 0.1 s frame arrives. The timer goes to -0.1, then
            // -0.06, -0.02 and 0.02 as 0.04 is added per enemy, so three enemies are hurt in that
            // frame.
            _targetTimer -= deltaTime;
            while (_targetTimer <= 0 && _enemies.Count > 0)
            {
                var enemy = _enemies[ParisMath.GetRandomInt() % _enemies.Count];
                _enemies.Remove(enemy);

                // Enemies that died or became unhurtable since Apply are dropped without adding
                // the delay, so the loop picks again at once.
                if (enemy.IsDead || !enemy.CanBeHurt)
                    continue;

                // Difference in HP rather than AmountAbsorbed: an enemy at 25 HP that
                // HurtDirect(40) leaves at 0 yields 25.
                int oldHP = enemy.HP;
                enemy.HurtDirect(AmountAbsorbed);
                int amountAbsorbed = oldHP - enemy.HP;

                // Without an ExplosionFXPath the enemy is still hurt but nothing is queued, so no
                // heal follows.
                if (!string.IsNullOrEmpty(ExplosionFXPath))
                {
                    var explosionFX = GameObjectPoolManager.Singleton.SpawnObject<BoidFX>(ExplosionFXPath, enemy.BodyComponent.GetCollisionAtWorldPos().Center.ToVector3());
                    // Direction from the player's center to the enemy's center. The 128 shift
                    // toward negative Y keeps the vector non-zero even when the centers coincide.
                    // Example: an enemy 100 right at equal height gives (100, -128), which
                    // normalizes to about (0.62, -0.79).
                    var trailFXDir = (enemy.BodyComponent.GetCollisionAtWorldPos().Center - Target.BodyComponent.GetCollisionAtWorldPos().Center).ToVector3();
                    trailFXDir.Y -= 128;
                    trailFXDir.Normalize();

                    // Passes the target, the launch velocity (direction times
                    // ExplosionInitialSpeed), the speed cap and the acceleration to the BoidFX.
                    explosionFX.Setup(Target, trailFXDir * ExplosionInitialSpeed, ExplosionMaxSpeed, ExplosionAcceleration);

                    // The trail is spawned at the explosion's position, with its Link set to the
                    // explosion FX.
                    if (!string.IsNullOrEmpty(TrailFXPath))
                        GameObjectPoolManager.Singleton.SpawnObject(TrailFXPath, explosionFX.Position)
                            .Link = explosionFX;

                    _explosions.Add(new Explosion(explosionFX, amountAbsorbed));
                }

                _targetTimer += DelayBetweenTargets;
            }

            // Ends only after every snapshotted enemy has been drawn and every explosion has
            // arrived.
            if (_enemies.Count <= 0 && _explosions.Count <= 0)
                Remove();
        }

        /// <summary>
        /// Pairs a spawned BoidFX with the HP it will heal when it reaches the target.
        /// </summary>
        struct Explosion
        {
            public BoidFX FX;
            public int AmountAbsorbed;

            public Explosion(BoidFX fx, int amountAbsorbed)
            {
                FX = fx;
                AmountAbsorbed = amountAbsorbed;
            }
        }
    }
}
