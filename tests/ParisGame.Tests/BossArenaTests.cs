using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Messaging;
using Paris.Engine.Scene;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Actor.Objects;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.System;
using Paris.System.FSM;
using Xunit;
using Assert = Xunit.Assert;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class BossArenaTests
    {
        /// <summary>Takes note of the boss messages that the HUD, the bosses and the stage-end weapon send.</summary>
        internal class BossMessages : ParisObject
        {
            public readonly List<int> Received = new List<int>();

            public BossMessages()
            {
                LinkMessage((int)GameMessageType.BossIntroEnd);
                LinkMessage((int)GameMessageType.BossDeath);
            }

            public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
            {
                Received.Add(messageType);
            }
        }

        /// <summary>Egypt: Anubis idles calm ("Idle") before his fight and hostile ("Idlehostile") in it.</summary>
        [Fact]
        public void AnubisIdlesCalmBeforeHisFightAndHostileInIt()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                BossMessages messages = new BossMessages();
                StartTheFight(game, "Egypt\\egypt_boss");
                AnubisBoss anubis = Scene2d.Active.GetGameObjectsOfType<AnubisBoss>().First();
                TestGame.Wait(game, 30);
                Assert.DoesNotContain((int)GameMessageType.BossIntroEnd, messages.Received);
                Assert.Equal("Idle", anubis.Animator.CurrentAnimationName);
                Assert.True(StartTests.RunUntil(game, c => FsmOf(anubis).IsInState((byte)AnubisBoss.AnubisBossStates.PauseSelectAttack)
                    && anubis.Animator.CurrentAnimationName.StartsWith("Idle"), 60 * 20));
                Assert.Equal("Idlehostile", anubis.Animator.CurrentAnimationName);
            }
        }

        /// <summary>Russia: in her first phase, Baba Yaga's clone waits her attack's transition delay before it flies to its attack.</summary>
        [Fact]
        public void BabaYagasCloneWaitsHerPhase1TransitionDelay()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StartTheFight(game, "Russia\\russia_boss");
                BabaYagaBoss babaYaga = Scene2d.Active.GetGameObjectsOfType<BabaYagaBoss>().First();
                babaYaga.Phase1AttackTransitionDelay = 1f;
                BabaYagaClone clone = null;
                // The clone's states: transition 12.
                Assert.True(StartTests.RunUntil(game, c => (clone = Scene2d.Active.GetGameObjectsOfType<BabaYagaClone>().FirstOrDefault(k => k.Active && FsmOf(k).IsInState(12))) != null, 60 * 30));
                Vector3 position = clone.Position;
                TestGame.Wait(game, 30);
                Assert.Equal(BabaYagaBoss.PhaseTypes.Healthy, babaYaga.CurrentPhase);
                Assert.Equal(position, clone.Position);
            }
        }

        /// <summary>Switzerland: Boeoegg, landed on the right for his throw, faces left, where his snowballs and icicles fly.</summary>
        [Fact]
        public void BoeoeggFacesLeftForHisThrow()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StartTheFight(game, "Switzerland\\switzerland_boss");
                BoeoeggBoss boeoegg = Scene2d.Active.GetGameObjectsOfType<BoeoeggBoss>().First();
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    Assert.True(StartTests.RunUntil(game, c => FsmOf(boeoegg).IsInState((byte)BoeoeggBoss.BoeoeggBossStates.ThrowProjectilesAttackAntic), 60 * 120));
                    Assert.False(boeoegg.IsFacingRight);
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>Scotland: unhealthy, Dadianus takes his two patterns in turn: pattern A's last attack (breath of fire) is followed by pattern B's first (an air drop).</summary>
        [Fact]
        public void DadianusTakesHisUnhealthyPatternsInTurn()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                BossMessages messages = new BossMessages();
                StartTheFight(game, "Scotland\\scotland_boss");
                DragonBoss dragon = Scene2d.Active.GetGameObjectsOfType<DragonBoss>().First();
                FSM fsm = FsmOf(dragon);
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    Assert.True(StartTests.RunUntil(game, c => messages.Received.Contains((int)GameMessageType.BossIntroEnd), 60 * 20));
                    dragon.HP = dragon.MaxHP / 2;
                    // His states: idle 0, air drop 13, breath of fire 16, tail swipe 17.
                    Assert.True(StartTests.RunUntil(game, c => fsm.IsInState(16), 60 * 180));
                    Assert.True(StartTests.RunUntil(game, c => !fsm.IsInState(16) && !fsm.IsInState(0) && !fsm.IsInState(17), 60 * 60));
                    Assert.Equal(13, fsm.CurrentState);
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>GoblinFactory: Furfur's seal roulette takes its time: it appears, then spins for its settle time before a seal is picked.</summary>
        [Fact]
        public void FurfursRouletteSpinsForItsSettleTime()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StartTheFight(game, "GoblinFactory\\goblinfactory_boss");
                FurfurBoss furfur = Scene2d.Active.GetGameObjectsOfType<FurfurBoss>().First();
                FSM fsm = FsmOf(furfur);
                Assert.True(StartTests.RunUntil(game, c => fsm.IsInState((byte)FurfurBoss.FurfurBossStates.ChooseRandomSeal), 60 * 60));
                int frames = 0;
                Assert.True(StartTests.RunUntil(game, c => !fsm.IsInState((byte)FurfurBoss.FurfurBossStates.ChooseRandomSeal) || ++frames < 0, 60 * 30));
                Assert.True(frames >= (furfur.SpinAppearDuration + furfur.SpinSettleDuration) * 60, frames + " frames");
            }
        }

        /// <summary>Greece: Medusa set to summon only her minimum of snakes (SnakesSpawnedUntilFree off) goes on once they are out.</summary>
        [Fact]
        public void MedusaGoesOnOnceHerMinimumOfSnakesIsOut()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StartTheFight(game, "Greece\\greece_boss");
                MedusaBoss medusa = Scene2d.Active.GetGameObjectsOfType<MedusaBoss>().First();
                FSM fsm = FsmOf(medusa);
                medusa.SnakesSpawnedUntilFree = false;
                Assert.True(StartTests.RunUntil(game, c => fsm.IsInState((byte)MedusaBoss.MedusaBossStates.PetrifySpawnSnakes), 60 * 60));
                Assert.True(StartTests.RunUntil(game, c => fsm.IsInState((byte)MedusaBoss.MedusaBossStates.PetrifyWait), 60 * 10));
            }
        }

        /// <summary>
        /// Each arena, loaded as the tournament loads its fight: the boss plays its intro until the fight starts (its
        /// music), fights (its states change), is hurt by the Paladin's hits until it dies (BossDeath), and its
        /// stage-end weapon hands on to the tournament's score screen.
        /// </summary>
        [Theory]
        [InlineData("Canada\\canada_boss")]
        [InlineData("China\\china_boss")]
        [InlineData("Egypt\\egypt_boss")]
        [InlineData("Greece\\greece_boss")]
        [InlineData("Japan\\japan_boss")]
        [InlineData("Mexico\\mexico_boss")]
        [InlineData("Russia\\russia_boss")]
        [InlineData("Scotland\\scotland_boss")]
        [InlineData("Switzerland\\switzerland_boss")]
        [InlineData("Tanzania\\tanzania_boss")]
        [InlineData("USA\\usa_boss")]
        [InlineData("SkyGate\\skygate_boss")]
        [InlineData("RavenousCity\\ravenouscity_boss")]
        [InlineData("GoblinFactory\\goblinfactory_boss")]
        [InlineData("Canals\\canals_boss")]
        [InlineData("Catacombs\\catacombs_boss")]
        [InlineData("SpiritForge\\spiritforge_boss")]
        public void TheArenaBossFightsFromItsIntroToItsDeathAndHandsOn(string arena)
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                SaveGame save = TestGame.TakeSlot();
                GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
                // The tournament is the full game's (in the demo the dragon's roar ends the demo).
                GameSettings.Singleton.ReleaseType = GameReleaseType.FullGame;
                TournamentManager tournament = TournamentManager.Singleton;
                tournament.StartNewTournament(save, false);
                int index = Array.IndexOf(tournament.TOURNAMENT_LEVELS, arena);
                for (int i = 0; i < index; i++)
                    tournament.SetupNextFight();
                BossMessages messages = new BossMessages();
                tournament.StartFight();

                Assert.True(StartTests.RunUntil(game, c => c is Scene2d && !ContextManager.Singleton.Loading, 60 * 5));
                IBoss boss = Scene2d.Active.GetGameObjectsOfType<IBoss>().First(b => b.IsEndOfStageBoss || b is RavenousBoss);
                Character bossCharacter = (Character)boss.GameObject;

                Assert.True(StartTests.RunUntil(game, c => messages.Received.Contains((int)GameMessageType.BossIntroEnd) && boss.IsHUDVisible
                    && AudioManager.Singleton.IsMusicPlaying, 60 * 20));
                // It attacks, before and while it is struck: its moves (and those of its parts: clones, weapon) play one
                // animation after another.
                HashSet<string> moves = new HashSet<string>();
                StartTests.RunUntil(game, c => TakeNoteOfTheMoves(moves).Count >= 3, 60 * 20);
                Assert.True(StrikeUntilTheBossDies(game, messages, boss, moves));
                Assert.True(boss.IsDead);
                Assert.True(moves.Count >= 3, string.Join(", ", moves));

                // The last boss rises in his final form and dies again; then the tournament finishes, its score kept, and
                // the game goes back to the menu it was started from.
                if (tournament.WasFightingLastBoss)
                {
                    save.BestTournamentScore = TournamentManager.HIGH_SCORE_NOT_SET;
                    messages.Received.Clear();
                    Assert.True(StrikeUntilTheBossDies(game, messages, boss) && StartTests.RunUntil(game, c => c is Paris.Engine.Menu.Control.MenuBase, 60 * 30));
                    Assert.True(save.BestTournamentScore > 0);
                    Assert.Equal(TournamentManager.TournamentState.Inactive, tournament.State);
                }
                else
                {
                    Assert.True(StartTests.RunUntil(game, c => c is TournamentScoreScreen, 60 * 30));
                }
            }
        }

        /// <summary>
        /// A boss that can be staggered, parried once his fight has started (the Paladin's strike just after his block):
        /// staggered, then beaten by strikes, he still drops his stage-end weapon, which hands on to the score screen.
        /// </summary>
        [Theory]
        [InlineData("Egypt\\egypt_boss")]
        [InlineData("Canals\\canals_boss")]
        [InlineData("Catacombs\\catacombs_boss")]
        public void AStaggeredBossStillDropsHisStageEndWeapon(string arena)
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                BossMessages messages = new BossMessages();
                Paladin paladin = StartTheFight(game, arena);
                IBoss boss = Scene2d.Active.GetGameObjectsOfType<IBoss>().First(b => b.IsEndOfStageBoss);
                Enemy enemy = (Enemy)boss.GameObject;
                Assert.True(StartTests.RunUntil(game, c => messages.Received.Contains((int)GameMessageType.BossIntroEnd), 60 * 20));
                Assert.True(StartTests.RunUntil(game, c => enemy.Hurt(new Paris.Damage.DamageInfoEx(paladin, 10, WeaponType.Cut) { IsParryFor = enemy }), 60 * 10));
                // Enemy's Staggered state.
                Assert.True(FsmOf(enemy).IsInState(8));
                Assert.True(StrikeUntilTheBossDies(game, messages, boss));
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active.GetGameObjectsOfType<StageEndWeapon>().Any(w => w.Active), 60 * 5), "no stage-end weapon");
                Assert.True(StartTests.RunUntil(game, c => c is TournamentScoreScreen, 60 * 30));
            }
        }

        /// <summary>
        /// Canada, played as the story plays it: the Paladin plants the stage's first sword in the first checkpoint, walks
        /// into the arena, where the Wendigo's fight starts, and dies there; restarted at the checkpoint, he walks in again
        /// and the fight starts again, with its intro and its music.
        /// </summary>
        [Fact]
        public void AfterADeathInTheArenaTheBossFightStartsAgain()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartFirstStage(game, TestGame.TakeSlot());
                Paladin paladin = stage.Paladin;
                paladin.TeleportTo(Scene2d.Active.GetGameObject2dByName("FirstSword").Position);
                Assert.True(StartTests.RunUntil(game, c => paladin.Weapon != null, 60 * 2));
                Checkpoint checkpoint = Scene2d.Active.GetGameObjectsOfType<Checkpoint>().First();
                paladin.TeleportTo(new Vector3(checkpoint.Position.X, checkpoint.BodyComponent.GetCollisionAtWorldPos().Top, 0f));
                TestGame.Wait(game, 10);
                TestGame.Press(game, "Player", "Throw");
                Assert.True(stage.CheckpointJustChanged, "the checkpoint took the sword");

                BossMessages messages = new BossMessages();
                string arena = stage.Info.LevelsToLoad.Last().Path;
                for (int fight = 0; fight < 2; fight++)
                {
                    stage.RequestLevelSwitch(arena, "Start", Vector3.Zero, Vector3.UnitX);
                    messages.Received.Clear();
                    Assert.True(StartTests.RunUntil(game, c => messages.Received.Contains((int)GameMessageType.BossIntroEnd)
                        && GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Boss"), 60 * 20), "fight " + fight);
                    GameOverTests.KillPaladinThenSquire(game, stage);
                    Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes[0] && stage.Paladin.HasControl, 60 * 10));
                }
            }
        }

        /// <summary>
        /// Canada with no checkpoint: a death in the arena starts the stage over; back in the first scene, the Paladin
        /// ejects his own Squire, who takes control.
        /// </summary>
        [Fact]
        public void AfterARestartFromADeathInTheArenaThePaladinEjectsHisSquire()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartFirstStage(game, TestGame.TakeSlot());
                stage.RequestLevelSwitch(stage.Info.LevelsToLoad.Last().Path, "Start", Vector3.Zero, Vector3.UnitX);
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes.Last() && stage.Paladin.HasControl, 60 * 20));
                GameOverTests.KillPaladinThenSquire(game, stage);
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes[0] && stage.Paladin.HasControl, 60 * 10));

                TestGame.Press(game, "Player", "Eject");
                Assert.True(stage.Squire.HasControl);
            }
        }

        /// <summary>
        /// The Wendigo's charge from the arena's edge: with the Paladin at the right edge, its stomp lands it 16 px from
        /// the edge, its body across it; its charge at him from there meets the wall at once (RamEnd) and it stays in the
        /// arena.
        /// </summary>
        [Fact]
        public void TheWendigosChargeFromTheArenasEdgeEndsAtTheWall()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                SaveGame save = TestGame.TakeSlot();
                GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
                GameSettings.Singleton.ReleaseType = GameReleaseType.FullGame;
                TournamentManager.Singleton.StartNewTournament(save, false);
                TournamentManager.Singleton.StartFight();
                Assert.True(StartTests.RunUntil(game, c => c is Scene2d && !ContextManager.Singleton.Loading, 60 * 5));
                Wendigo wendigo = Scene2d.Active.GetGameObjectsOfType<Wendigo>().First();
                Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().First();
                float edge = Scene2d.Active.PlayfieldSize.X;
                // Its first attack, a stomp at the Paladin where he stands after its intro; then he is held at the right edge.
                Assert.True(StartTests.RunUntil(game, c => wendigo.Animator.CurrentAnimationName == "Jumpantic", 60 * 20));
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    Assert.True(StartTests.RunUntil(game, c =>
                    {
                        paladin.Position = new Vector3(edge - 8f, paladin.Position.Y, 0f);
                        return wendigo.Animator.CurrentAnimationName == "RamAntic" && wendigo.BodyComponent.GetCollisionAtWorldPos().Right > edge;
                    }, 60 * 60));
                    Assert.True(StartTests.RunUntil(game, c => wendigo.Animator.CurrentAnimationName == "RamEnd" || wendigo.Position.X > edge, 60 * 5));
                    Assert.Equal("RamEnd", wendigo.Animator.CurrentAnimationName);
                    Assert.True(wendigo.Position.X <= edge, "the Wendigo at x " + wendigo.Position.X);
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>
        /// The Wendigo's Blizzard at the arena's edge: its wind (50 px/s) pulls the Paladin into the edge behind it; walking
        /// out against it (80 px/s), he leaves the edge.
        /// </summary>
        [Fact]
        public void AgainstTheBlizzardsWindThePaladinWalksOutFromTheArenasEdge()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartTheFight(game, "Canada\\canada_boss");
                Wendigo wendigo = Scene2d.Active.GetGameObjectsOfType<Wendigo>().First();
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    Assert.True(StartTests.RunUntil(game, c => wendigo.Animator.CurrentAnimationName == "Blizzardloop", 60 * 60));
                    TestGame.Wait(game, 30);
                    bool left = wendigo.Position.X < Scene2d.Active.PlayfieldSize.X / 2f;
                    float edgeX = left ? 8f : Scene2d.Active.PlayfieldSize.X - 8f;
                    paladin.Position = new Vector3(edgeX, paladin.Position.Y, 0f);
                    TestGame.WithMovementHeld(left ? Vector2.UnitX : -Vector2.UnitX, () => TestGame.Wait(game, 60));
                    Assert.Equal("Blizzardloop", wendigo.Animator.CurrentAnimationName);
                    Assert.True(Math.Abs(paladin.Position.X - edgeX) >= 16f, "the Paladin at x " + paladin.Position.X);
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>Beelzebub's suck pulls the Paladin toward it while it lasts; once it ends he stands still, no key held.</summary>
        [Fact]
        public void AfterBeelzebubsSuckThePaladinStandsStill()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartTheFight(game, "Catacombs\\catacombs_boss");
                BeelzebubBoss boss = Scene2d.Active.GetGameObjectsOfType<BeelzebubBoss>().First();
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    // Held out of its reach until its suck ends.
                    Assert.True(HoldThePaladinOffUntil(game, paladin, boss, "PaladinstealSuckEnd"));
                    float x = paladin.Position.X;
                    TestGame.Wait(game, 30);
                    Assert.Equal(x, paladin.Position.X);
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>Swung at from the side he faces, Beelzebub raises his shovel: the strikes on it are blocked and cost him no HP.</summary>
        [Fact]
        public void AStrikeOnBeelzebubsRaisedShovelIsBlocked()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartTheFight(game, "Catacombs\\catacombs_boss");
                BeelzebubBoss boss = Scene2d.Active.GetGameObjectsOfType<BeelzebubBoss>().First();
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    // Swings out of his reach until he holds his block, then strikes it from close in front until he lowers it.
                    TestGame.WithPressedAction("Player", "Attack", attack =>
                    {
                        attack.Pressed = true;
                        Assert.True(HoldThePaladinOffUntil(game, paladin, boss, "ShovelblockLoop"));
                        int hp = boss.HP;
                        int frame = 0;
                        Assert.True(StartTests.RunUntil(game, c =>
                        {
                            attack.Pressed = ++frame % 15 == 0 && boss.Animator.CurrentAnimationName != "ShovelblockEnd";
                            paladin.HorizontalFlipped = paladin.Position.X > boss.Position.X;
                            paladin.Position = new Vector3(boss.Position.X + (paladin.HorizontalFlipped ? 40f : -40f), paladin.Position.Y, 0f);
                            return !boss.Animator.CurrentAnimationName.Contains("Shovelblock");
                        }, 60 * 10));
                        Assert.Equal(hp, boss.HP);
                    });
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>
        /// Beelzebub's steal throws the Squire out of the Paladin and takes him: she can't board him until her whip has
        /// dealt the steal's release damage and he is let go at Beelzebub; then she boards him.
        /// </summary>
        [Fact]
        public void AStolenPaladinIsBoardedOnlyAfterBeelzebubLetsHimGo()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartTheFight(game, "Catacombs\\catacombs_boss");
                BeelzebubBoss boss = Scene2d.Active.GetGameObjectsOfType<BeelzebubBoss>().First();
                Squire squire = Scene2d.Active.GetGameObjectsOfType<Squire>().First();
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    // Held out of his slaps' reach until his suck starts; then it takes him.
                    Assert.True(HoldThePaladinOffUntil(game, paladin, boss, "PaladinstealSuckLoop"));
                    Assert.True(StartTests.RunUntil(game, c => squire.HasControl, 60 * 10));
                    TestGame.Wait(game, 60);
                    squire.Position = paladin.Position;
                    TestGame.Press(game, "Player", "Eject");
                    Assert.True(squire.HasControl, "the Squire boarded the stolen Paladin");

                    // Her whip at Beelzebub until he lets the Paladin go.
                    int frame = 0;
                    TestGame.WithPressedAction("Player", "Attack", attack => Assert.True(StartTests.RunUntil(game, c =>
                    {
                        attack.Pressed = ++frame % 15 == 0;
                        squire.Position = boss.Position + new Vector3(squire.Position.X < boss.Position.X ? -32 : 32, 0f, 0f);
                        squire.HorizontalFlipped = squire.Position.X > boss.Position.X;
                        return paladin.IsAvailable;
                    }, 60 * 60)));
                    TestGame.Wait(game, 60);
                    squire.Position = paladin.Position;
                    TestGame.Press(game, "Player", "Eject");
                    Assert.True(paladin.HasControl, "the Squire boarded the released Paladin");
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>
        /// Catacombs: the Squire killed while Beelzebub holds the stolen Paladin; after the restart, walked back into the
        /// arena, she leaves the Paladin and boards him again.
        /// </summary>
        [Fact]
        public void AfterARestartFromADeathWhileThePaladinWasStolenTheSquireBoardsHim()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartInItsArena(game, "Catacombs");
                BeelzebubBoss boss = Scene2d.Active.GetGameObjectsOfType<BeelzebubBoss>().First();
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                bool stolen = HoldThePaladinOffUntil(game, stage.Paladin, boss, "PaladinstealSuckLoop")
                    && StartTests.RunUntil(game, c => stage.Squire.HasControl, 60 * 10);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 0);
                Assert.True(stolen);
                stage.Squire.Kill();
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes[0] && stage.Paladin.HasControl, 60 * 10));
                stage.RequestLevelSwitch(stage.Info.LevelsToLoad.Last().Path, "Start", Vector3.Zero, Vector3.UnitX);
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes.Last() && stage.Paladin.HasControl, 60 * 20));

                TestGame.Press(game, "Player", "Eject");
                Assert.True(stage.Squire.HasControl);
                stage.Squire.Position = stage.Paladin.Position;
                TestGame.Press(game, "Player", "Eject");
                Assert.True(stage.Paladin.HasControl, "the Squire boarded the Paladin");
                // The story slot's lost life is given back for the tests after this one.
                stage.Paladin.Status.IncreaseLifeCount(1);
            }
        }

        /// <summary>Keeps the Paladin 120 px from Beelzebub, on the side with room, until he plays the animation.</summary>
        private static bool HoldThePaladinOffUntil(Start.ParisGame game, Paladin paladin, BeelzebubBoss boss, string animation)
        {
            return StartTests.RunUntil(game, c =>
            {
                paladin.Position = new Vector3(boss.Position.X + (boss.Position.X < 200f ? 120f : -120f), paladin.Position.Y, 0f);
                return boss.Animator.CurrentAnimationName == animation;
            }, 60 * 120);
        }

        /// <summary>The state machine of an actor, to read the state it is in.</summary>
        private static FSM FsmOf(Actor2d actor)
        {
            return (FSM)typeof(Actor2d).GetField("_fsm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(actor);
        }

        /// <summary>The tournament's fight in the arena, started as the tournament starts it; its Paladin.</summary>
        private static Paladin StartTheFight(Start.ParisGame game, string arena)
        {
            SaveGame save = TestGame.TakeSlot();
            TournamentManager tournament = TournamentManager.Singleton;
            GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
            GameSettings.Singleton.ReleaseType = GameReleaseType.FullGame;
            tournament.StartNewTournament(save, false);
            for (int i = Array.IndexOf(tournament.TOURNAMENT_LEVELS, arena); i > 0; i--)
                tournament.SetupNextFight();
            tournament.StartFight();
            Assert.True(StartTests.RunUntil(game, c => c is Scene2d && !ContextManager.Singleton.Loading, 60 * 5));
            return Scene2d.Active.GetGameObjectsOfType<Paladin>().First();
        }

        /// <summary>
        /// Charon's hand grapples the Paladin where he stands on the bridge (over the hand that rises at x 192); let go,
        /// he stands there on the bridge.
        /// </summary>
        [Fact]
        public void CharonsHandLetsThePaladinGoOnTheBridge()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartTheFight(game, "Canals\\canals_boss");
                Assert.True(StartTests.RunUntil(game, c =>
                {
                    // Held over the hand, where the paddle poke reaches him too: he is kept alive.
                    paladin.HP = paladin.MaxHP;
                    if (!paladin.IsGrappled)
                        paladin.Position = new Vector3(192f, paladin.Position.Y, 0f);
                    return paladin.IsGrappled;
                }, 60 * 300));
                Assert.True(StartTests.RunUntil(game, c => !paladin.IsGrappled, 60 * 10));
                TestGame.Wait(game, 60);
                Assert.Equal(160f, paladin.Position.Y);
            }
        }

        /// <summary>
        /// Canals: the Paladin holds the bridge's right end; while Charon fights him on the bridge, his boat is parked at
        /// the arena's right edge (where the code sends its centre). Charon hops back into it, and his boat of pain spawns
        /// its spike.
        /// </summary>
        [Fact]
        public void CharonsBoatOfPainStartsWhileThePaladinHoldsTheBridgesRightEnd()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartTheFight(game, "Canals\\canals_boss");
                paladin.Position = new Vector3(496f, paladin.Position.Y, 0f);
                CharonBoss charon = Scene2d.Active.GetGameObjectsOfType<CharonBoss>().First();
                FSM fsm = FsmOf(charon);
                Assert.True(StartTests.RunUntil(game, c => charon.Position.Y == 160f && !fsm.IsInState(18), 60 * 120));
                Paris.Game.Actor.Platforms.CharonBoat boat = Scene2d.Active.GetGameObjectsOfType<Paris.Game.Actor.Platforms.CharonBoat>().First();
                boat.Position = boat.Position.WithX(Scene2d.Active.PlayfieldSize.X);
                Assert.True(StartTests.RunUntil(game, c => fsm.IsInState(15), 60 * 60));
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active.GetGameObjectsOfType<Paris.Game.Actor.Obstacle.CharonSpike>().Any(s => s.Active), 60 * 5));
            }
        }

        /// <summary>
        /// Canals: in Charon's desperate phase, the bridge fallen, the Paladin stands on the canal's bed near its left edge,
        /// no key held: the first wave carries him to the edge, and hurts him there.
        /// </summary>
        [Fact]
        public void ACharonWaveCarriesTheStandingPaladin()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartTheFight(game, "Canals\\canals_boss");
                CharonBoss charon = Scene2d.Active.GetGameObjectsOfType<CharonBoss>().First();
                charon.HP = charon.MinHP;
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active.GetGameObjectsOfType<Paris.Game.Actor.Projectiles.CharonWaveProjectile>().Any(w => w.Active), 60 * 120));
                paladin.Position = new Vector3(40f, 288f, 0f);
                int hp = paladin.HP;
                Assert.True(StartTests.RunUntil(game, c => paladin.Position.X < 16f, 60 * 5), "the Paladin at x " + paladin.Position.X);
                Assert.True(StartTests.RunUntil(game, c => paladin.HP < hp, 60 * 2));
            }
        }

        /// <summary>Canals: the wave's touch (no harm, no hurt) carries the Squire out of the Paladin to the edge, where it hurts her.</summary>
        [Fact]
        public void ACharonWaveHurtsTheSquireAtTheEdge()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StartTheFight(game, "Canals\\canals_boss");
                CharonBoss charon = Scene2d.Active.GetGameObjectsOfType<CharonBoss>().First();
                charon.HP = charon.MinHP;
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active.GetGameObjectsOfType<Paris.Game.Actor.Projectiles.CharonWaveProjectile>().Any(w => w.Active), 60 * 120));
                TestGame.Press(game, "Player", "Eject");
                Squire squire = Scene2d.Active.GetGameObjectsOfType<Squire>().First();
                squire.Position = new Vector3(40f, 288f, 0f);
                int hp = squire.HP;
                // The touch is no hurt: no hurt state (its flash) comes before the edge's.
                Assert.True(StartTests.RunUntil(game, c => squire.HP < hp || squire.PaletteFlashEffect.Active, 60 * 5));
                Assert.True(squire.HP < hp, "the Squire hurt by the touch, or not at all, at x " + squire.Position.X);
            }
        }

        /// <summary>
        /// Canals: the Paladin and then his Squire killed in Charon's arena; the restart comes while Charon still walks
        /// to the boat's right edge at the start of BoatOfPain, its spike not yet spawned. His reset leaves the state; the
        /// fight starts again with its intro and goes on when the Paladin walks back in.
        /// </summary>
        [Fact]
        public void AKillWhileCharonWalksToHisBoatOfPainRestartsTheFight()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartInItsArena(game, "Canals");
                CharonBoss charon = Scene2d.Active.GetGameObjectsOfType<CharonBoss>().First();
                FSM fsm = FsmOf(charon);
                stage.Paladin.Kill();
                Assert.True(StartTests.RunUntil(game, c => stage.Squire.IsActivePlayerObject, 60 * 3));
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                bool walking = StartTests.RunUntil(game, c => fsm.IsInState(15) && charon.Animator.CurrentAnimationName.StartsWith("Walk"), 60 * 300);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 0);
                Assert.True(walking);
                // The Squire's death restarts the stage 2.5 s later: Charon, held at the boat's left edge, is still walking.
                stage.Squire.Kill();
                Rectangle boat = Scene2d.Active.GetGameObjectsOfType<Paris.Game.Actor.Platforms.CharonBoat>().First().BodyComponent.GetCollisionAtWorldPos();
                Assert.True(StartTests.RunUntil(game, c =>
                {
                    if (charon.Scene == Scene2d.Active)
                        charon.Position = charon.Position.WithX(boat.Left);
                    return Scene2d.Active == stage.Scenes[0] && stage.Paladin.HasControl;
                }, 60 * 10));
                Assert.True(fsm.IsInState(10));
                stage.RequestLevelSwitch(stage.Info.LevelsToLoad.Last().Path, "Start", Vector3.Zero, Vector3.UnitX);
                Assert.True(StartTests.RunUntil(game, c => fsm.IsInState(11), 60 * 30));
                // The story slot's lost life is given back for the tests after this one.
                stage.Paladin.Status.IncreaseLifeCount(1);
            }
        }

        private static HashSet<string> TakeNoteOfTheMoves(HashSet<string> moves)
        {
            foreach (Enemy part in Scene2d.Active.GetGameObjectsOfType<Enemy>().Where(e => e.Active))
                moves.Add(part.GetType().Name + " " + part.Animator.CurrentAnimationName);
            return moves;
        }

        /// <summary>
        /// The Paladin's hits: set beside what can be struck (the boss, and while it shows no body the parts of it that
        /// do: clones, a head), facing it, he presses attack four times a second until the boss dies; the debug cheat
        /// Invincible keeps him standing. Petrified or thrown out of him, the Squire frees him and boards him again.
        /// </summary>
        internal static bool StrikeUntilTheBossDies(Start.ParisGame game, BossMessages messages, IBoss boss, HashSet<string> moves = null)
        {
            Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().First();
            int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
            CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
            int frame = 0;
            bool died = false;
            try
            {
                TestGame.WithPressedAction("Player", "Attack", attack => TestGame.WithPressedAction("Player", "Eject", eject => died = StartTests.RunUntil(game, c =>
                {
                    if (moves != null)
                        TakeNoteOfTheMoves(moves);
                    attack.Pressed = false;
                    eject.Pressed = false;
                    // What is knocked flying (Pazuzu's statue) is struck again once it has come to rest; a segment of a body
                    // (Pazuzu's giant body) blocks every hit: its head is struck.
                    List<Enemy> targets = Scene2d.Active.GetGameObjectsOfType<Enemy>().Where(e => e.Active && !e.IsDead && e.GetVulnerabilityBoxCount() > 0
                        && !(e is SegmentedEnemyPart) && (e.IsOnGround || e.BodyComponent == null || e.BodyComponent.Displacement.Speed.Y == 0f)).ToList();
                    Squire squire = Scene2d.Active.GetGameObjectsOfType<Squire>().First();
                    bool whip = squire.HasControl && Scene2d.Active.GetGameObjectsOfType<PaladinPetrifiedBreakable>().Any(r => r.Active && !r.IsInStateDead);
                    if (!boss.IsDead && ++frame % 15 == 0 && (paladin.IsPetrified || squire.HasControl))
                    {
                        // Petrified (Medusa's spell) or thrown out (Anubis's), the Paladin is left by the Squire, who whips the rock
                        // he is shut in from beside it and jumps back into him.
                        bool fromLeft = squire.Position.X <= paladin.Position.X;
                        squire.Position = whip ? paladin.Position + new Vector3(fromLeft ? -16 : 16, 0f, 0f) : paladin.Position;
                        squire.HorizontalFlipped = !fromLeft;
                        attack.Pressed = whip;
                        eject.Pressed = !whip;
                    }
                    else if (!boss.IsDead && frame % 15 == 0 && targets.Count > 0)
                    {
                        Rectangle body = targets[frame / 15 % targets.Count].GetVulnerabilityBox(0);
                        bool fromLeft = paladin.Position.X <= body.Center.X;
                        paladin.Position = new Vector3(MathHelper.Clamp(body.Center.X + (fromLeft ? -20 : 20), 0f, Scene2d.Active.PlayfieldSize.X), Math.Min(body.Bottom, body.Center.Y + 14), 0f);
                        paladin.HorizontalFlipped = !fromLeft;
                        attack.Pressed = true;
                    }
                    return messages.Received.Contains((int)GameMessageType.BossDeath);
                }, 60 * 300)));
            }
            finally
            {
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
            }
            return died;
        }

        /// <summary>Nian's water canon from a platform (China's arena, Nian at half HP): the Paladin on the floor in front of it, no key held, is pushed to the far wall and hurt there.</summary>
        [Fact]
        public void NiansCanonPushesThePaladinItHits()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartTheFight(game, "China\\china_boss");
                NianBoss nian = Scene2d.Active.GetGameObjectsOfType<NianBoss>().First();
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    nian.HP = nian.MaxHP / 2;
                    // The jet is one of two picks, at random, once in each of his desperate cycles: the wait leaves room for many.
                    Assert.True(StartTests.RunUntil(game, c => nian.Animator.CurrentAnimationName == "WaterCanonLoop" && nian.Position.Y == 100f, 60 * 600));
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 0);
                    float way = nian.IsFacingRight ? 1f : -1f;
                    paladin.Position = new Vector3(nian.Position.X + way * 80f, 192f, 0f);
                    int hp = paladin.HP;
                    Assert.True(StartTests.RunUntil(game, c => (paladin.Position.X - 240f) * way >= 160f, 60 * 2), "the Paladin at x " + paladin.Position.X);
                    Assert.Equal(hp, paladin.HP);
                    Assert.True(StartTests.RunUntil(game, c => paladin.HP < hp, 60 * 2), "not hurt at x " + paladin.Position.X);
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>Greece: a snake that Medusa summons lands on her floor and crawls along it.</summary>
        [Fact]
        public void MedusasSnakeLandsOnHerFloorAndCrawls()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StartTheFight(game, "Greece\\greece_boss");
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active.GetGameObjectsOfType<MedusaSnake>().Any(s => s.Active), 60 * 60));
                MedusaSnake snake = Scene2d.Active.GetGameObjectsOfType<MedusaSnake>().First(s => s.Active);
                TestGame.Wait(game, 60);
                float x = snake.Position.X;
                TestGame.Wait(game, 30);
                Assert.Equal(MedusaBoss.FLOOR_POSITION_Y, snake.Position.Y);
                Assert.NotEqual(x, snake.Position.X);
            }
        }

        /// <summary>
        /// GoblinFactory: Furfur brought to his desperate phase flies back to his patrol zone's corner; his cannon phase's
        /// legs up and down and his crossing stop at the zone's edges (within the 4 px of his arrival).
        /// </summary>
        [Fact]
        public void InHisCannonPhaseFurfurStaysInsideHisPatrolZone()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StartTheFight(game, "GoblinFactory\\goblinfactory_boss");
                FurfurBoss furfur = Scene2d.Active.GetGameObjectsOfType<FurfurBoss>().First();
                FSM fsm = FsmOf(furfur);
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    furfur.HP = furfur.MinHP;
                    Assert.True(StartTests.RunUntil(game, c => fsm.IsInState((byte)FurfurBoss.FurfurBossStates.GoblinCannonIdle), 60 * 120));
                    Rectangle zone = furfur.GoblinCannonPatrolZone;
                    zone.Inflate(4, 4);
                    // Twice five legs up and down (the first crossing, from the top right corner, goes right and ends at once),
                    // then the crossing to the left: about 41 s.
                    Assert.False(StartTests.RunUntil(game, c => !zone.Contains(furfur.Position2D), 60 * 45), "Furfur at " + furfur.Position2D);
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>
        /// Mexico: before any burst, Mictlantecuhtli flies at the Paladin, held 200 px to his side and out of the burst's
        /// reach, faster than his burst chase speed.
        /// </summary>
        [Fact]
        public void BeforeAnyBurstMictlantecuhtliChasesAtHisChaseSpeed()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                BossMessages messages = new BossMessages();
                Paladin paladin = StartTheFight(game, "Mexico\\mexico_boss");
                MicBoss mic = Scene2d.Active.GetGameObjectsOfType<MicBoss>().First();
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    Assert.True(StartTests.RunUntil(game, c => messages.Received.Contains((int)GameMessageType.BossIntroEnd), 60 * 20));
                    Assert.True(StartTests.RunUntil(game, c =>
                    {
                        paladin.Position = new Vector3(mic.Position.X + (mic.Position.X < Scene2d.Active.PlayfieldSize.X / 2f ? 200f : -200f), paladin.Position.Y, 0f);
                        return Math.Abs(mic.BodyComponent.Displacement.Speed.X) > mic.BurstChaseSpeed.X;
                    }, 60 * 10), "his speed " + mic.BodyComponent.Displacement.Speed);
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>Catacombs: Beelzebub, landed on the right for his rock throw, throws his boulders left toward the Paladin.</summary>
        [Fact]
        public void BeelzebubsBouldersSetOffTowardThePaladinOnHisLeft()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = StartTheFight(game, "Catacombs\\catacombs_boss");
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    Func<Paris.Game.Actor.Projectiles.EnemyProjectile[]> boulders = () => Scene2d.Active.GetGameObjectsOfType<Paris.Game.Actor.Projectiles.EnemyProjectile>().Where(p => p.Active && p.GetType() == typeof(Paris.Game.Actor.Projectiles.EnemyProjectile)).ToArray();
                    Assert.True(StartTests.RunUntil(game, c =>
                    {
                        paladin.Position = new Vector3(230f, paladin.Position.Y, 0f);
                        return boulders().Length > 0;
                    }, 60 * 30));
                    Assert.All(boulders(), b => Assert.True(b.BodyComponent.Displacement.Speed.X < 0f, "speed " + b.BodyComponent.Displacement.Speed));
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }

        /// <summary>Catacombs: Beelzebub's dig attack, set to raise one column of flies, lasts until that column has run its lifespan out.</summary>
        [Fact]
        public void BeelzebubsDigAttackLastsUntilItsColumnEnds()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StartTheFight(game, "Catacombs\\catacombs_boss");
                BeelzebubBoss boss = Scene2d.Active.GetGameObjectsOfType<BeelzebubBoss>().First();
                FSM fsm = FsmOf(boss);
                boss.DigColumnsCount = new Paris.Engine.Types.Range(1, 1);
                int invincible = CheatManager.Singleton.GetValue((int)GameCheats.Invincible);
                CheatManager.Singleton.SetValue((int)GameCheats.Invincible, 1);
                try
                {
                    Assert.True(StartTests.RunUntil(game, c => fsm.IsInState((byte)BeelzebubBoss.BeelzebubBossStates.PauseSelectAttack), 60 * 20));
                    fsm.ChangeState((byte)BeelzebubBoss.BeelzebubBossStates.DigMoveInPosition);
                    Assert.True(StartTests.RunUntil(game, c => fsm.IsInState((byte)BeelzebubBoss.BeelzebubBossStates.DigAttack), 60 * 20));
                    Assert.True(StartTests.RunUntil(game, c => !fsm.IsInState((byte)BeelzebubBoss.BeelzebubBossStates.DigAttack), 60 * 30));
                    Array columns = (Array)typeof(BeelzebubBoss).GetField("_columns", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boss);
                    foreach (object column in columns)
                        Assert.True((float)column.GetType().GetField("Lifespan").GetValue(column) <= 0f, "a column cut short");
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.Invincible, invincible);
                }
            }
        }
    }
}
