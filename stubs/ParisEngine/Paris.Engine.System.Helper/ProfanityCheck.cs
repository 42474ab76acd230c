// Stand-in for the game's engine, which is not part of this code.
// Masks the words of the platform's blocklist in texts others wrote. No blocklist ships with this code.
namespace Paris.Engine.System.Helper
{
    public static class ProfanityCheck
    {
        /// <summary>The text with blocked words masked; with no blocklist it is the text as it is.</summary>
        public static string MaskProfanityWordsInText(string text)
        {
            return text;
        }
    }
}
