// Stand-in for the game's engine, which is not part of this code.
// The players of this machine. There is no network, so the list is always in sync.
using System;
using System.Collections.Generic;
using Paris.Engine.Controller;
using Paris.System.Input;

namespace Paris.Engine.System
{
    public class PlayerManager : ParisObject
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static PlayerManager _singleton;

        public static PlayerManager Singleton
        {
            get { return _singleton ?? (_singleton = new PlayerManager()); }
        }

        /// <summary>Makes the controller of a player who joins with this device; the game sets its own.</summary>
        public Func<ParisInputType, MainController> CreateController { get; set; } = input => new PlayerController { ControllerType = input };

        public List<PlayerInfo> Players { get; } = new List<PlayerInfo>();

        /// <summary>True when the player list is the same on every machine of the session (always, with no network).</summary>
        public bool Synched
        {
            get { return true; }
        }

        /// <summary>The first local player, or null.</summary>
        public PlayerInfo HostPlayer
        {
            get { return Players.Count > 0 ? Players[0] : null; }
        }

        public PlayerInfo GetLocalHost()
        {
            return HostPlayer;
        }

        /// <summary>Adds a player who plays with this device.</summary>
        public PlayerInfo AddPlayer(ParisInputType input)
        {
            PlayerInfo player = new PlayerInfo((byte)Players.Count, input, CreateController(input));
            Players.Add(player);
            Log.Info("Player {0} joined with {1}", player.PlayerID, input);
            return player;
        }
    }
}
