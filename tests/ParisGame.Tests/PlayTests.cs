/*
 * Plays scripted situations on a full game started to the main menu: lives and game over, deleting
 * a save slot, the Squire's whip on a ring, her attack on a ladder, and Baba Yaga's reused shroom
 * projectiles. Each test teleports actors and presses or holds named inputs through TestGame. It
 * then waits frames or polls with RunUntil, and asserts on the stage, the scene objects, the save
 * files and the music.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using ContextManager = Paris.Engine.Context.ContextManager;
using Paris;
using Paris.Engine.Game.Data;
using Paris.Engine.Save;
using Paris.Engine.Scene;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Actor.Objects;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.Menu;
using Paris.Game.System;
using Paris.Game.Triggers;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class PlayTests
    {
        /// <summary>
        /// After both deaths this waits 60 * 6 frames, so the restart or game-over sequence has run
        /// before the caller asserts.
        /// </summary>
        private static void KillPaladinThenSquire(Start.ParisGame game, Stage stage)
        {
            GameOverTests.KillPaladinThenSquire(game, stage);
            TestGame.Wait(game, 60 * 6);
        }

        /// <summary>
        /// The Paladin's death ejects the Squire and the Squire's death costs a life: the stage restarts with the enemies
        /// killed before it (the frog with the crawlers) back; with the last life lost the stage is not restarted but the
        /// game-over menu comes, with its music.
        /// </summary>
        [Fact]
        public void DeathsCostLivesUntilTheGameIsOver()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartFirstStage(game, TestGame.TakeSlot());
                // Lives are lowered to one, so the first double death uses the last life and the
                // second one has none left.
                while (stage.Paladin.Status.LifeCount > 1)
                {
                    stage.Paladin.Status.DecreaseLifeCount();
                }
                // The frogs and crawlers are kept in an array, so the same objects can be checked
                // after the restart.
                Enemy[] enemies = stage.Scenes[0].GetGameObjectsOfType<Enemy>().Where(e => e is Frog || e is Crawler).ToArray();
                Assert.Contains(enemies, e => e is Frog);
                foreach (Enemy enemy in enemies)
                {
                    enemy.Kill();
                }
                // The enemies get time to finish dying before the Paladin is killed.
                TestGame.Wait(game, 60 * 2);

                KillPaladinThenSquire(game, stage);
                // One life was lost, leaving 0, yet the stage restarted with the Paladin at full
                // HP.
                Assert.Equal(0, stage.Paladin.Status.LifeCount);
                Assert.Equal(stage.Paladin.MaxHP, stage.Paladin.HP);
                // Every enemy killed earlier must be back, neither dead nor dying.
                Assert.All(enemies, e => Assert.False(e.IsDead || e.IsInStateDyingOrDead, e.Name + " is still dead"));
                Assert.False(GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Gameover_Long"));

                KillPaladinThenSquire(game, stage);
                // With no life left, the game-over music must start within 60 * 5 = 300 of
                // RunUntil's steps.
                Assert.True(StartTests.RunUntil(game, c => GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Gameover_Long"), 60 * 5));
                // The current context stays the same stage object, so the stage was not switched
                // or reloaded.
                Assert.Same(stage, ContextManager.Singleton.CurrentContext);
            }
        }

        /// <summary>On the save-slot screen X deletes a used slot, once the question is answered yes.</summary>
        [Fact]
        public void TheSaveSlotScreenDeletesAUsedSlot()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                SaveGame save = TestGame.TakeSlot();
                // Requesting a save and running Update writes the slot's file, which the assert
                // then confirms exists.
                save.RequestSave = true;
                SaveSystemBase.Singleton.Update();
                string path = Path.Combine(SaveSystemBase.UserFolder, save.FileName);
                Assert.True(File.Exists(path));

                // Back from the game modes to the slots and the main menu, as from a game; then Load Game.
                GameInfo.Singleton.ExitToMainMenuGameModeSelection = true;
                ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextMainMenu, 0f, Microsoft.Xna.Framework.Color.Black, true, true);
                TestGame.Wait(game, 60 * 3);
                Assert.IsType<MainMenu>(ContextManager.Singleton.CurrentContext);
                TestGame.Press(game, "Menu", "MenuCancel");
                TestGame.Press(game, "Menu", "MenuCancel");
                TestGame.Press(game, "Menu", "MenuAccept");

                // X only asks the question, so the file must still exist until the answer is
                // accepted.
                TestGame.Press(game, "Menu", "MenuActionX");
                Assert.True(File.Exists(path));
                TestGame.Press(game, "Menu", "MenuAccept");
                Assert.False(File.Exists(path));
            }
        }

        /// <summary>Latched to the ring at the edge of the whip's reach, the Squire swings, and Jump lets her go.</summary>
        [Fact]
        public void TheSquireJumpsOffTheRingSheLatchedAtTheEdgeOfReach()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartFirstStage(game, TestGame.TakeSlot());
                Ring ring = stage.Scenes[0].GetGameObjectsOfType<Ring>().First();
                Whip whip = stage.Scenes[0].GetGameObjectsOfType<Whip>().First();
                // The Paladin is placed 80 left of the ring and ejects the Squire. After a
                // 60-frame wait, she is put 40 left of the ring, at the edge of the whip's reach.
                stage.Paladin.TeleportTo(new Vector3(ring.Position.X - 80, 320, 0));
                TestGame.Press(game, "Player", "Eject");
                TestGame.Wait(game, 60);
                stage.Squire.TeleportTo(new Vector3(ring.Position.X - 40, 320, 0));
                // Attack is pressed while right, UnitX, is held, and the whip must latch onto the
                // ring.
                TestGame.WithMovementHeld(Vector2.UnitX, () => TestGame.Press(game, "Player", "Attack"));
                Assert.True(whip.IsAttached);

                TestGame.Press(game, "Player", "Jump");
                Assert.False(whip.IsAttached);
            }
        }

        /// <summary>On Japan's ladder the Squire's attack ends and she climbs on.</summary>
        [Fact]
        public void TheSquiresAttackOnALadderEndsAndSheClimbsOn()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                // The test waits until the Japan stage is current and the Paladin has control, for
                // up to 60 * 10 steps.
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("Japan"), TestGame.TakeSlot(), false, false);
                Assert.True(StartTests.RunUntil(game, c => c is Stage s && s.Paladin.HasControl, 60 * 10));
                Stage stage = (Stage)ContextManager.Singleton.CurrentContext;
                Ladder ladder = stage.Scenes[0].GetGameObjectsOfType<Ladder>().First();
                stage.Paladin.TeleportTo(new Vector3(ladder.Position.X - 32, 320, 0));
                TestGame.Press(game, "Player", "Eject");
                // The Squire is placed 32 to the right of the ladder and the Paladin 32 to the
                // left of it.
                stage.Squire.TeleportTo(new Vector3(ladder.Position.X + 32, 320, 0));
                TestGame.Wait(game, 10);
                // UnitY is held for 30 frames first, so she is on the ladder before attacking.
                TestGame.WithMovementHeld(Vector2.UnitY, () => TestGame.Wait(game, 30));

                TestGame.Press(game, "Player", "Attack");
                // Her Y is read after the attack. Climbing on must lower it by more than 16 within
                // 30 frames of holding UnitY.
                float y = stage.Squire.Position.Y;
                TestGame.WithMovementHeld(Vector2.UnitY, () => TestGame.Wait(game, 30));
                Assert.True(stage.Squire.Position.Y < y - 16, "she climbs on");
            }
        }

        /// <summary>
        /// Baba Yaga's shrooms come from a pool of three: a shroom dropped again after an earlier drop bounces on the floor
        /// (its BounceLimit is one) as a new one does.
        /// </summary>
        [Fact]
        public void BabaYagasShroomDroppedAgainBouncesOnTheFloor()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                GameOverTests.StartInItsArena(game, "Russia");
                // The Invincible value is saved so the finally block can restore it; while the
                // fight runs, the players cannot die.
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    // drops counts how many times each shroom object became active. falling holds
                    // the set that was active on the previous frame.
                    Dictionary<BabaYagaShroomProjectile, int> drops = new Dictionary<BabaYagaShroomProjectile, int>();
                    HashSet<BabaYagaShroomProjectile> falling = new HashSet<BabaYagaShroomProjectile>();
                    Assert.True(StartTests.RunUntil(game, c =>
                    {
                        List<BabaYagaShroomProjectile> active = Scene2d.Active.GetGameObjectsOfType<BabaYagaShroomProjectile>().Where(s => s.Active).ToList();
                        // A shroom counts as a new drop only on the first frame it is active after
                        // being absent. For example, a shroom active on frames 1 to 50, gone on
                        // frames 51 to 80 and active again at frame 81 gets a count of 2.
                        foreach (BabaYagaShroomProjectile shroom in active.Where(s => !falling.Contains(s)))
                        {
                            drops[shroom] = drops.GetValueOrDefault(shroom) + 1;
                        }
                        falling = new HashSet<BabaYagaShroomProjectile>(active);
                        // The wait succeeds once some reused shroom that is still alive moves with
                        // a negative Y speed. The test gives up after 60 * 180 steps.
                        return active.Any(s => drops[s] > 1 && !s.IsDead && s.BodyComponent.Displacement.Speed.Y < 0);
                    }, 60 * 180));
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }
    }
}
