// Stand-in for the game's engine, which is not part of this code.
// The platform's rich presence (what friends see the player doing); here it is only logged.
using Paris.Engine.System.Localisation;

namespace Paris.Engine.System.RichPrescence
{
    public class RichPresenceManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static RichPresenceManager _singleton;

        public static RichPresenceManager Singleton
        {
            get { return _singleton ?? (_singleton = new RichPresenceManager()); }
        }

        public void SetStatus(LocID status)
        {
            Log.Debug("Rich presence: {0}", status);
        }
    }
}
