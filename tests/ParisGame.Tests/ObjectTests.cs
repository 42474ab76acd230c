using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Paris.Engine.Scene;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Actor.Breakables;
using Paris.Game.Actor.Objects;
using Paris.Game.Actor.Pickups;
using Paris.Game.Actor.Platforms;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.Progression;
using Paris.Game.System;
using Paris.Game.Triggers;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class ObjectTests
    {
        /// <summary>
        /// The story's first stage holds a tutorial trigger for each tutorial type; as the Paladin reaches each one, from
        /// left to right, the HUD shows its tutorial.
        /// </summary>
        [Fact]
        public void TheFirstStageShowsItsTutorialsOneAfterTheOtherAsThePlayerReachesThem()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart), TestGame.TakeSlot(), false, false);
                Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
                TestGame.Wait(game, 30);
                Stage stage = (Stage)Paris.Engine.Context.ContextManager.Singleton.CurrentContext;
                FieldInfo currentTutorial = typeof(MainHUD).GetField("CurrentTutorial", BindingFlags.NonPublic | BindingFlags.Instance);

                var triggers = Scene2d.Active.GetGameObjectsOfType<TutorialTrigger>().OrderBy(t => t.Position.X).ToList();
                Assert.Equal(Enum.GetValues<TutorialType>().OrderBy(t => t), triggers.Select(t => t.Tutorial).OrderBy(t => t));
                foreach (TutorialTrigger trigger in triggers)
                {
                    stage.Paladin.Position = trigger.Position;
                    TestGame.Wait(game, 3);
                    Assert.Equal(trigger.Tutorial, (TutorialType?)currentTutorial.GetValue(Scene2d.Active.HUD));
                }
            }
        }

        /// <summary>
        /// Once the story's released spirits reach GameSettings.SpiritsReleasedForUltimateSword, the ultimate checkpoint
        /// of a first scene calls up the ultimate weapon and holds it; the Paladin standing on it takes it (Throw).
        /// </summary>
        [Fact]
        public void AfterEnoughSpiritsAreReleasedTheUltimateCheckpointGivesTheUltimateWeapon()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                SaveGame save = TestGame.TakeSlot();
                save.SpiritsReleasedClassic = GameSettings.Singleton.SpiritsReleasedForUltimateSword;
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("Japan"), save, false, false);
                Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
                CheckpointUltimate checkpoint = Scene2d.Active.GetGameObjectsOfType<CheckpointUltimate>().Single();

                Assert.True(StartTests.RunUntil(game, c => checkpoint.Weapon != null, 60 * 10));
                Assert.True(checkpoint.Weapon.Info.IsUltimate);

                // Once its spirit has spoken and gone, the checkpoint offers the weapon.
                Spirit spirit = Scene2d.Active.GetGameObjectsOfType<Spirit>().Single();
                Assert.True(StartTests.RunUntil(game, c => spirit.IsDone, 60 * 15));
                Stage stage = (Stage)Paris.Engine.Context.ContextManager.Singleton.CurrentContext;
                stage.Paladin.TeleportTo(new Vector3(checkpoint.Position.X, checkpoint.BodyComponent.GetCollisionAtWorldPos().Top, 0f));
                TestGame.Wait(game, 30);
                TestGame.Press(game, "Player", "Throw");
                PlayerInventory inventory = stage.Paladin.Inventory;
                Assert.Contains(Enumerable.Range(0, inventory.GetEquippedWeaponCount()), i => inventory.GetEquippedWeapon(i).Info.IsUltimate);
                Assert.True(save.HasPickedUpUltimateWeaponClassic);
            }
        }

        /// <summary>
        /// Restarted at the checkpoint that holds his sword, the Paladin stands on the block: Throw takes the sword back and
        /// he walks off.
        /// </summary>
        [Fact]
        public void AfterACheckpointRestartThePaladinStandsOnTheCheckpointAndTakesHisSwordBack()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartFirstStage(game, TestGame.TakeSlot());
                stage.Paladin.TeleportTo(Scene2d.Active.GetGameObject2dByName("FirstSword").Position);
                Assert.True(StartTests.RunUntil(game, c => stage.Paladin.Weapon != null, 60 * 2));
                Checkpoint checkpoint = (Checkpoint)Scene2d.Active.GetGameObject2dByName("Checkpoint2");
                stage.Paladin.TeleportTo(new Vector3(checkpoint.Position.X, checkpoint.BodyComponent.GetCollisionAtWorldPos().Top, 0f));
                TestGame.Wait(game, 10);
                TestGame.Press(game, "Player", "Throw");
                Assert.NotNull(checkpoint.Weapon);

                stage.Paladin.TeleportTo(checkpoint.Position - 64 * Vector3.UnitX);
                GameOverTests.KillPaladinThenSquire(game, stage);
                Assert.True(StartTests.RunUntil(game, c => stage.Paladin.HasControl && stage.Paladin.Position.X == checkpoint.Position.X, 60 * 10));
                TestGame.Wait(game, 60 * 4);
                TestGame.Press(game, "Player", "Throw");
                Assert.Null(checkpoint.Weapon);
                TestGame.WithMovementHeld(Vector2.UnitX, () => TestGame.Wait(game, 30));
                Assert.True(stage.Paladin.Position.X > checkpoint.Position.X + 16, "he walks off the block");
            }
        }

        /// <summary>
        /// Gashadokuro's shots come from a pool of two: in Japan's arena the Paladin, standing where he walked in, blocks a
        /// volley and it flies on to the floor; the next volley, the same shots spawned again, flies.
        /// </summary>
        [Fact]
        public void GashadokurosShotsFlyAgainAfterAVolleyEndedOnTheFloor()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("Japan"), TestGame.TakeSlot(), false, false);
                Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
                Stage stage = (Stage)Paris.Engine.Context.ContextManager.Singleton.CurrentContext;
                stage.RequestLevelSwitch(stage.Info.LevelsToLoad.Last().Path, "Start", Vector3.Zero, Vector3.UnitX);
                Func<EnemyProjectile> shot = () => Scene2d.Active.GetGameObjectsOfType<EnemyProjectile>().FirstOrDefault(p => p.Active);
                Assert.True(StartTests.RunUntil(game, c => shot() != null, 60 * 60));
                Assert.True(StartTests.RunUntil(game, c => shot() == null, 60 * 10));
                Assert.True(StartTests.RunUntil(game, c => shot() != null, 60 * 60));
                EnemyProjectile next = shot();
                TestGame.Wait(game, 5);
                Assert.False(next.IsDead);
            }
        }

        /// <summary>
        /// Mexico's cart rides to the end of its track, blinks back to its start and blinks there for a second; then it
        /// stands there, shown, for the next ride.
        /// </summary>
        [Fact]
        public void TheCartThatBlinkedBackToItsStartStaysShown()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("Mexico"), TestGame.TakeSlot(), false, false);
                Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
                TestGame.Wait(game, 60 * 2);
                Stage stage = (Stage)Paris.Engine.Context.ContextManager.Singleton.CurrentContext;
                CartPlatform cart = Scene2d.Active.GetGameObjectsOfType<CartPlatform>().Single();
                Vector3 start = cart.Position;
                Vector3 paladinStart = stage.Paladin.Position;
                stage.Paladin.TeleportTo(new Vector3(start.X, cart.BodyComponent.GetCollisionAtWorldPos().Top, 0f));
                Assert.True(StartTests.RunUntil(game, c => cart.Position.X > start.X + 32, 60 * 5));
                stage.Paladin.TeleportTo(paladinStart);

                Assert.True(StartTests.RunUntil(game, c => cart.Position == start, 60 * 30));
                TestGame.Wait(game, 60 * 2);
                Assert.True(cart.MasterVisibility);
            }
        }

        /// <summary>
        /// A weapon pickup whose weapon ID names no weapon (the plain template names none) is dropped in the first
        /// stage: it spins through the air, lands and lies there.
        /// </summary>
        [Fact]
        public void AWeaponPickupWithNoWeaponLandsAfterItsDrop()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartFirstStage(game, TestGame.TakeSlot());
                WeaponPickup pickup = GameObjectPoolManager.Singleton.SpawnObject<WeaponPickup>("Objects\\WeaponPickup", stage.Paladin.Position - 32 * Vector3.UnitY);
                Assert.Null(pickup.Weapon);
                pickup.StartDropImpulse();
                Assert.True(StartTests.RunUntil(game, c => !pickup.IsOnGround, 60));
                Assert.True(StartTests.RunUntil(game, c => pickup.IsOnGround, 60 * 5));
                TestGame.Wait(game, 10);
            }
        }

        /// <summary>
        /// A breakable with no body, in tile mode as breakables are unless their data says otherwise, breaks: it dies; so does
        /// the first stage's breakable wall with no body.
        /// </summary>
        [Fact]
        public void ABreakableWithNoBodyBreaks()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartFirstStage(game, TestGame.TakeSlot());
                Breakable rock = GameObjectPoolManager.Singleton.SpawnObject<Breakable>(Paladin.PETRIFIED_ROCK_PROJECT_TEMPLATE, stage.Paladin.Position - 64 * Vector3.UnitX);
                rock.ReplaceCollisionWithTiles = true;
                rock.BodyComponent = null;
                BreakableWall wall = Scene2d.Active.GetGameObjectsOfType<BreakableWall>().First();
                wall.BodyComponent = null;
                rock.Kill();
                wall.Kill();
                TestGame.Wait(game, 10);
                Assert.True(rock.IsDead);
                Assert.True(wall.IsDead);
            }
        }
    }
}
