using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using ContextManager = Paris.Engine.Context.ContextManager;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using Paris.Game.Actor.Obstacle;
using Paris.Game.Levels;
using Paris.Game.System;
using Paris.Game.Triggers;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class CombatTests
    {
        private const float Frame = 1f / 60f;

        private static void Run(GameObject2d obj, float seconds)
        {
            for (float t = 0f; t < seconds; t += Frame)
                obj.Tick(Frame);
        }

        /// <summary>An enemy of a scene (with no player in it), set up as a scene sets up its objects.</summary>
        internal static Enemy NewEnemy(int maxHP)
        {
            Enemy enemy = new Enemy { MaxHP = maxHP, DropChance = 0f, Scene = new Scene2d() };
            enemy.Init();
            enemy.Reset();
            enemy.Tick(Frame);
            return enemy;
        }

        [Fact]
        public void AnEnemyTakesEachAttackOnceOnlyWhenItCanBeHurtAndDiesAtZeroHP()
        {
            TestGame.Setup();
            Enemy enemy = NewEnemy(150);
            DamageInfoEx sword = new DamageInfoEx(null, 100, WeaponType.Cut);

            // An attack refused while it can't be hurt (as under the Invincible cheat) is not taken: it hits once it can be.
            enemy.CanBeHurt = false;
            Assert.Equal(AttackResult.Outcome.Evaded, enemy.ApplyAttack(null, 0, sword).Result);
            enemy.CanBeHurt = true;
            Assert.Equal(AttackResult.Outcome.Hit, enemy.ApplyAttack(null, 0, sword).Result);
            Assert.Equal(50, enemy.HP);
            Assert.Equal(AttackResult.Outcome.Unaffected, enemy.ApplyAttack(null, 0, sword).Result);
            Assert.Equal(50, enemy.HP);

            sword.RefreshAttack();
            Assert.Equal(AttackResult.Outcome.Hit, enemy.ApplyAttack(null, 0, sword).Result);
            Assert.Equal(0, enemy.HP);
            enemy.Tick(Frame);
            Assert.True(enemy.IsInStateDyingOrDead);
            Assert.Null(enemy.GetAttackBoxDamageInfo(0));
            sword.RefreshAttack();
            Assert.Equal(AttackResult.Outcome.Unaffected, enemy.ApplyAttack(null, 0, sword).Result);
        }

        [Fact]
        public void ACrusherWaitsGoesDownPausesAndComesBackUp()
        {
            TestGame.Setup();
            Crusher crusher = new Crusher
            {
                Position = new Vector3(100f, 50f, 0f),
                InitialDelay = 0.5f,
                DisplacementDistance = 64f,
                DisplacementDuration = 0.5f,
                PauseDuration = 1f,
            };
            crusher.Init();
            crusher.Reset();

            Run(crusher, 0.45f);
            Assert.Equal(50f, crusher.Position.Y);
            Run(crusher, 0.3f);
            Assert.InRange(crusher.Position.Y, 51f, 113f);
            Run(crusher, 0.35f);
            Assert.Equal(114f, crusher.Position.Y);
            Run(crusher, 0.85f);
            Assert.Equal(114f, crusher.Position.Y);
            Run(crusher, 0.75f);
            Assert.Equal(50f, crusher.Position.Y);
            Assert.Equal(100f, crusher.Position.X);
        }

        /// <summary>
        /// Canada's scout stays put while the Paladin, in its sight past the second checkpoint, is short of the Shield
        /// tutorial; once he reaches it, it comes to him, and a cut on his shield (he stands facing it) does the tutorial.
        /// </summary>
        [Fact]
        public void CanadasScoutComesToThePaladinAtTheShieldTutorialWhereACutOnTheShieldDoesIt()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartFirstStage(game, TestGame.TakeSlot());
                Scout scout = Scene2d.Active.GetGameObjectsOfType<Scout>().First();
                TutorialTrigger shield = (TutorialTrigger)Scene2d.Active.GetGameObject2dByName("TutorialShield");
                Vector3 start = scout.Position;
                stage.Paladin.TeleportTo(Scene2d.Active.GetGameObject2dByName("TutorialBreakWeapon").Position);
                TestGame.Wait(game, 60 * 3);
                Assert.Equal(start, scout.Position);

                stage.Paladin.TeleportTo(shield.Position);
                Assert.True(StartTests.RunUntil(game, c => shield.IsTutorialDone, 60 * 30));
            }
        }

        /// <summary>
        /// Egypt's arena, Anubis picking his first cut against the Paladin (not at random): he cuts high at the Paladin who
        /// crouches facing him; the Paladin who stays crouching is hurt by the cut, the one who stands up blocks it on his shield.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnubissHighCutIsBlockedByTheStandingPaladinAndHurtsTheCrouchingOne(bool crouching)
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartInItsArena(game, "Egypt");
                AnubisBoss anubis = Scene2d.Active.GetGameObjectsOfType<AnubisBoss>().First();
                anubis.WalkSlashRandomAttackHeight = false;
                TestGame.WithMovementHeld(-Vector2.UnitY, () => Assert.True(StartTests.RunUntil(game, c => anubis.Animator.CurrentAnimationName == "Attackhigh", 60 * 30)));
                DamageInfoEx cut = null;
                TestGame.WithMovementHeld(crouching ? -Vector2.UnitY : Vector2.Zero, () => Assert.True(StartTests.RunUntil(game,
                    c => (cut = anubis.GetAttackBoxCount() > 1 ? (DamageInfoEx)anubis.GetAttackBoxDamageInfo(1) : cut) != null && anubis.Animator.CurrentAnimationName != "Attackhigh", 60)));
                Assert.Equal(!crouching, cut.WasBlockedBy.Contains(stage.Paladin));
                Assert.Equal(crouching, stage.Paladin.HP < stage.Paladin.MaxHP);
            }
        }
    }
}
