// Stand-in for the game's engine, which is not part of this code.
// The platform's parental control. This machine has none, so nothing is restricted.
namespace Paris.Engine.Audio
{
    public static class ParentalControl
    {
        public static bool AllowOnlineInteraction()
        {
            return true;
        }
    }
}
