// Stand-in for the game's engine, which is not part of this code.
// Online lobbies. This code has no network: a lobby to join is only noted and logged.
namespace Paris.Engine.System.Networking
{
    public static class NetworkManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static ulong _connectLobby;

        /// <summary>The lobby the command line asked to join; nothing is joined, there is no network.</summary>
        public static ulong ConnectLobby
        {
            get { return _connectLobby; }
            set
            {
                _connectLobby = value;
                Log.Info("Lobby {0} asked for; there is no network, so it is not joined", value);
            }
        }
    }
}
