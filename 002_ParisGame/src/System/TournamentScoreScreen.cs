/*
 * Runs as a context between tournament fights, counting seconds from Init. The first tick with the
 * host's menu accept just pressed, or with at least DISPLAY_DURATION seconds passed, sets up and
 * starts the next fight, and every tick after that does nothing.
 */
using System;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.System;

namespace Paris.Game.System
{
    /// <summary>
    /// The screen between two tournament fights: shows the score so far, then, on Accept or after
    /// <see cref="DISPLAY_DURATION"/> seconds, sets up and starts the next fight.
    /// </summary>
    public class TournamentScoreScreen : Context
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        public static readonly string CONTEXT_PATH = typeof(TournamentScoreScreen).AssemblyQualifiedName;

        public const float DISPLAY_DURATION = 5f;

        private float _timer;
        /// <summary>
        /// Set once the next fight has been started; Init clears it again.
        /// </summary>
        private bool _leaving;

        public override void Init()
        {
            base.Init();
            _timer = 0f;
            _leaving = false;
            // CurrentLevelIndex is logged plus one to count fights from 1.
            _log.Info("Tournament score: {0} after fight {1}", TournamentManager.ToScoreString(TournamentManager.Singleton.CurrentScore), TournamentManager.Singleton.CurrentLevelIndex + 1);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Stops later ticks from setting up and starting the fight a second time.
            if (_leaving)
            {
                return;
            }
            _timer += deltaTime;
            MenuController controller = PlayerManager.Singleton.HostPlayer?.Controller;
            // With no host player or controller, only the timer can end the screen.
            bool accepted = controller != null && controller.MenuAccept.IsJustTriggered;
            // Example: ticks of 0.5 s reach 5 s on the tenth tick unless accept comes first.
            if (accepted || _timer >= DISPLAY_DURATION)
            {
                _leaving = true;
                TournamentManager.Singleton.SetupNextFight();
                TournamentManager.Singleton.StartFight();
            }
        }
    }
}
