/*
 * Tests game-wide systems on a game that is set up but not run. It covers GameGoblin codes and
 * their effect on achievements, the stepping of CheatManager debug cheats, and achievement
 * unlocking saved through a separate SaveSystemBase and GameUserSave. Each test restores the
 * singletons it changed in a finally block, because tests in the "Game" collection share them.
 */
using Paris;
using Paris.Engine.System;
using Paris.Engine.Save;
using Paris.Engine.System.Achievements;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Data;
using Paris.System.Input;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class GameGoblinTests
    {
        [Fact]
        public void AValidCodeIsAppliedAndHoldsBackAchievementsAKeyOutOfRangeIsRefused()
        {
            TestGame.Setup();
            try
            {
                // The key is one past CodeKey.Invalid, so it is out of range; the call must leave
                // GameGoblin inactive.
                GameGoblin.Singleton.ActivateCode(0, (int)GameGoblin.CodeKey.Invalid + 1, true, 0, 0, 2f);
                Assert.False(GameGoblin.Singleton.IsActive);

                // Code slot 1 gets the Scale key with 2f as its last argument. An enemy created
                // afterwards must therefore have an Animator.Scale of 2.
                GameGoblin.Singleton.ActivateCode(1, (int)GameGoblin.CodeKey.Scale, true, 0, 20, 2f);
                Enemy enemy = CombatTests.NewEnemy(100);
                Assert.Equal(2f, enemy.Animator.Scale);
                // While a code is active, UnlockOnRequirement returns false for Demolisher at 100,
                // and the achievement is not marked unlocked.
                Assert.False(AchievementData.UnlockOnRequirement(AchievementID.Demolisher, 100));
                Assert.False(AchievementManager.Singleton.AlreadyUnlocked((int)AchievementID.Demolisher));
            }
            finally
            {
                // Both slots are switched off here, slot 0 included, so no code carries over into
                // other tests.
                GameGoblin.Singleton.DeactivateCode(0);
                GameGoblin.Singleton.DeactivateCode(1);
            }
        }

        /// <summary>Selecting a debug cheat steps it to its next value and back to off after its highest.</summary>
        [Fact]
        public void ADebugCheatStepsThroughItsValuesAndTheFreezeStopsEnemies()
        {
            TestGame.Setup();
            CheatManager cheats = CheatManager.Singleton;
            int freeze = (int)GameCheats.EnemiesFreeze;
            int speed = (int)GameCheats.PlayerSpeedUp;
            try
            {
                Enemy enemy = CombatTests.NewEnemy(100);
                // EnemiesFreeze acts as on/off: the first Select freezes the enemy and the second
                // unfreezes it.
                cheats.Select(freeze);
                Assert.True(enemy.IsFrozen);
                cheats.Select(freeze);
                Assert.False(enemy.IsFrozen);

                cheats.Select(speed);
                // Three Selects from off step PlayerSpeedUp to 3. The fourth Select then wraps it
                // to inactive, so 3 is its highest value.
                cheats.Select(speed);
                cheats.Select(speed);
                Assert.Equal(3, cheats.GetValue(speed));
                cheats.Select(speed);
                Assert.False(cheats.IsActive(speed));
            }
            finally
            {
                // Both cheats are reset with SetValue to 0 rather than by selecting, whatever step
                // the test stopped at.
                cheats.SetValue(freeze, 0);
                cheats.SetValue(speed, 0);
            }
        }

        [Fact]
        public void AnAchievementUnlocksAtItsRequirementOnceAndIsKeptInTheUserSave()
        {
            TestGame.Setup();
            // A Paris1 player is added only when there is no host player. Keeping the reference
            // lets the finally block remove just a player this test added.
            PlayerInfo added = PlayerManager.Singleton.HostPlayer == null ? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1) : null;
            try
            {
                // A separate save system and file name keep this user save apart from any other
                // save file.
                SaveSystemBase system = new SaveSystemBase();
                GameUserSave user = new GameUserSave { FileName = "GameUserSave-Achievements.sav" };
                system.Add(user);
                system.Update();

                // DemonSlayer unlocks only on 1000 in this sequence. At 999 it is not reached, and
                // at 1001 it returns false because it was already unlocked at 1000.
                Assert.False(AchievementData.UnlockOnRequirement(AchievementID.DemonSlayer, 999));
                Assert.True(AchievementData.UnlockOnRequirement(AchievementID.DemonSlayer, 1000));
                Assert.False(AchievementData.UnlockOnRequirement(AchievementID.DemonSlayer, 1001));
                // The unlock sets RequestSave, and the next Update writes the file that is then
                // reloaded.
                Assert.True(user.RequestSave);
                system.Update();

                GameUserSave read = SaveTests.Reload(user);
                // In the reloaded save, DemonSlayer is Unlocked and WorthyOpponent, which was
                // never reached, stays Locked.
                Assert.Equal(AchievementManager.LockState.Unlocked, read.AchievementLockState[(int)AchievementID.DemonSlayer]);
                Assert.Equal(AchievementManager.LockState.Locked, read.AchievementLockState[(int)AchievementID.WorthyOpponent]);
            }
            finally
            {
                if (added != null)
                    PlayerManager.Singleton.Players.Remove(added);
            }
        }
    }
}
