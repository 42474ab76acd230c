// Stand-in for the game's engine, which is not part of this code.
// Controller rumble.
namespace Paris.Engine.System
{
    public class VibrationSystem
    {
        /// <summary>The kinds of rumble; the game names none of them.</summary>
        public enum VibrationType
        {
        }
    }
}
