using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Scene;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Levels;
using Paris.Game.System;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class EnemyTests
    {
        private static readonly string[] STAGES =
        {
            "Canada", "Canals", "Catacombs", "China", "Egypt", "GoblinFactory", "Greece", "Japan", "Mexico",
            "RavenousCity", "Russia", "Scotland", "SkyGate", "SpiritForge", "Switzerland", "Tanzania", "USA",
        };

        /// <summary>Starts the named stage on a new slot and runs until its first scene holds the Paladin; returns the first T there.</summary>
        private static T StartStageAt<T>(Start.ParisGame game, string stageName) where T : Character
        {
            StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName(stageName), TestGame.TakeSlot(), false, false);
            Assert.True(StartTests.RunUntil(game, c => c is Stage && Scene2d.Active != null && Scene2d.Active.GetGameObjectsOfType<Paladin>().Any(), 60 * 5));
            return Scene2d.Active.GetGameObjectsOfType<T>().First();
        }

        /// <summary>A fly on random heights with HeightSteps 0 ends its vertical legs and flies on: the game does not hang.</summary>
        [Fact]
        public void AFlyWithOneHeightLevelFliesOn()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Fly fly = StartStageAt<Fly>(game, "Scotland");
                fly.HeightSteps = 0;
                float x = fly.Position.X;
                Assert.True(StartTests.RunUntil(game, c => System.Math.Abs(fly.Position.X - x) > fly.MovementSize.X * 3, 60 * 10));
            }
        }

        /// <summary>Catacombs's looper, crawling along the top of its block, starts its turn at the corner on that top, not above it.</summary>
        [Fact]
        public void ALooperStartsItsTurnOnItsSurface()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Looper looper = StartStageAt<Looper>(game, "Catacombs");
                float top = looper.Position.Y;
                Assert.True(StartTests.RunUntil(game, c => looper.Animator.CurrentAnimationName == "Corneroutside", 60 * 5));
                Assert.Equal(top, looper.Position.Y);
            }
        }

        /// <summary>
        /// A knife goblin, summoned as Furfur summons it beside the Paladin, jumps on its pattern's first entry and throws from
        /// the air: its jump throw plays to the fall before the next entry's ground throw starts.
        /// </summary>
        [Fact]
        public void AKnifeGoblinsJumpThrowPlaysToTheFall()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartStageAt<Paladin>(game, "GoblinFactory");
                GameObjectPoolManager.Singleton.AddPool("Enemies\\GoblinFactory\\GoblinKnife", 1);
                GoblinKnife goblin = (GoblinKnife)GameObjectPoolManager.Singleton.SpawnObject("Enemies\\GoblinFactory\\GoblinKnife", paladin.Position + new Vector3(100f, 0f, 0f));
                Assert.True(StartTests.RunUntil(game, c => goblin.Animator.CurrentAnimationName == "Jumpdown" || goblin.Animator.CurrentAnimationName == "Attackground", 60 * 3));
                Assert.Equal("Jumpdown", goblin.Animator.CurrentAnimationName);
            }
        }

        /// <summary>The Squire's whip flips an upright rock eye (GoblinFactory's first scene) onto its back.</summary>
        [Fact]
        public void TheWhipFlipsARockEye()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                RockEye rockEye = StartStageAt<RockEye>(game, "GoblinFactory");
                Squire squire = Scene2d.Active.GetGameObjectsOfType<Squire>().First();
                rockEye.ApplyAttack(null, 0, new DamageInfoEx(squire, 15, WeaponType.Whip));
                Assert.True(StartTests.RunUntil(game, c => rockEye.Animator.CurrentAnimationName == "Flip", 10));
            }
        }

        /// <summary>
        /// Each stage's first scene, loaded as the stage loads it: each enemy placed there (every one that is not a boss),
        /// with the Paladin beside it, acts (its animation or its place changes) and dies to the Paladin's sword hits (cuts and down stabs),
        /// taken as the engine delivers an attack box's damage on the body (never on a shield).
        /// </summary>
        [Fact]
        public void EachPlacedEnemyActsAndDiesToThePaladinsHits()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                SaveGame save = TestGame.TakeSlot();
                // The debug cheat Invincible keeps the Paladin standing among them.
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    foreach (string stageName in STAGES)
                    {
                        Scene2d previous = Scene2d.Active;
                        StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName(stageName), save, false, false);
                        Assert.True(StartTests.RunUntil(game, c => c is Stage && Scene2d.Active != null && Scene2d.Active != previous
                            && Scene2d.Active.GetGameObjectsOfType<Paladin>().Any(), 60 * 5), stageName);
                        Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().First();
                        foreach (Enemy enemy in Scene2d.Active.GetGameObjectsOfType<Enemy>().Where(e => !(e is EnemyBoss) && !e.PoolObject).ToList())
                        {
                            string name = stageName + " " + enemy.Name;
                            paladin.Position = new Vector3(enemy.InitialPosition.X - 6f, 320f, 0f);
                            string animation = enemy.Animator.CurrentAnimationName;
                            Vector3 position = enemy.Position;
                            Assert.True(StartTests.RunUntil(game, c => enemy.Animator.CurrentAnimationName != animation
                                || Vector3.Distance(enemy.Position, position) > 2f, 60 * 8), name + " never acted");

                            int frame = 0;
                            Assert.True(StartTests.RunUntil(game, c =>
                            {
                                if (++frame % 5 == 0 && enemy.Active)
                                {
                                    int body = Enumerable.Range(0, enemy.GetVulnerabilityBoxCount())
                                        .FirstOrDefault(i => enemy.GetVulnerabilityBoxName(i) != Character.VULNERABILITY_BOX_NAME_SHIELD);
                                    DamageInfoEx hit = new DamageInfoEx(paladin, 30, WeaponType.Cut);
                                    // Cuts and down stabs by turns: each enemy's shell or spikes let one of them through.
                                    hit.IsDownAttack = frame % 10 == 0;
                                    hit.RefreshAttack();
                                    enemy.ApplyAttack(paladin, 0, hit, body);
                                }
                                return enemy.IsDead;
                            }, 60 * 10), name + " never died");
                        }
                    }
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 0);
                }
            }
        }

        /// <summary>
        /// The throw knight (GoblinFactory's first scene) strikes a Paladin standing in its sword's reach without throwing:
        /// its Shoot frame holds the throw back when the target's main (unnamed) vulnerability box is in the sword's box.
        /// </summary>
        [Fact]
        public void TheThrowKnightStrikesWithoutThrowingAtAPaladinInItsReach()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                SaveGame save = TestGame.TakeSlot();
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("GoblinFactory"), save, false, false);
                Assert.True(StartTests.RunUntil(game, c => c is Stage && Scene2d.Active != null && Scene2d.Active.GetGameObjectsOfType<Paladin>().Any(), 60 * 5));
                Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().First();
                ThrowKnight knight = Scene2d.Active.GetGameObjectsOfType<ThrowKnight>().First();
                paladin.Position = new Vector3(knight.Position.X - 24f, knight.Position.Y, 0f);
                bool struck = false, thrown = false;
                Assert.True(StartTests.RunUntil(game, c =>
                {
                    bool striking = knight.Animator.CurrentAnimationName.StartsWith("Attack");
                    thrown |= Scene2d.Active.GetGameObjectsOfType<EnemyProjectile>().Any(p => p.Active);
                    struck |= striking;
                    return struck && !striking;
                }, 60 * 8));
                Assert.False(thrown);
            }
        }

        /// <summary>
        /// Lilith's smoke bomb, burst into its cloud beside the Paladin (USA's first scene), starts its cloud sound (here
        /// one that lasts 3 s) once as the cloud forms: a second on, the sound plays on, not started again each frame.
        /// </summary>
        [Fact]
        public void LilithsSmokeCloudStartsItsSoundOnce()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartStageAt<Paladin>(game, "USA");
                GameObjectPoolManager.Singleton.AddPool("Boss\\USA\\LilithSmokeProjectile", 1);
                LilithSmokeProjectile smoke = (LilithSmokeProjectile)GameObjectPoolManager.Singleton.SpawnObject("Boss\\USA\\LilithSmokeProjectile", paladin.Position + new Vector3(60f, -10f, 0f));
                smoke.SmokeCloudSound = new SoundID("LilithSmokeCloud");
                smoke.Hit();
                AudioManager.SoundInstance cloud = AudioManager.Singleton.GetSFX(smoke.SmokeCloudSound);
                cloud.Duration = 3f;
                TestGame.Wait(game, 60);
                Assert.True(cloud.Time > 0.5f, cloud.Time.ToString());
            }
        }

        /// <summary>
        /// A spider's own detection zone is one of its placed (level) fields: written and read with a placed object's
        /// fields, it is kept.
        /// </summary>
        [Fact]
        public void ASpidersOwnDetectionZoneIsKeptWithItsPlacedFields()
        {
            TestGame.Setup();
            Spider spider = new Spider { InstanceDetectionZone = new Rectangle(-40, 0, 80, 48) };
            ParisObject.SerializingScope = GameObjectAttributes.PropertyScope.Instance;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    BinaryContentManager.Singleton.Save(writer, spider, null);
                    writer.Flush();
                    stream.Position = 0;
                    Spider copy = (Spider)BinaryContentManager.Singleton.Read(new BinaryReader(stream));
                    Assert.Equal(spider.InstanceDetectionZone, copy.InstanceDetectionZone);
                }
            }
            finally
            {
                ParisObject.SerializingScope = GameObjectAttributes.PropertyScope.All;
            }
        }
    }
}
