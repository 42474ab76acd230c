// Stand-in for the game's engine, which is not part of this code.
// Discord's rich presence. Nothing is sent from here: there is no network.
namespace Paris.Engine.System.Networking
{
    public static class DiscordManager
    {
        /// <summary>Set from the command line.</summary>
        public static bool DisableDiscord;
    }
}
