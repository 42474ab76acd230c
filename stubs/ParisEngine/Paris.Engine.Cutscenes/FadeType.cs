// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine.Cutscenes
{
    public enum FadeType
    {
        /// <summary>From the colour (or transparent) to the picture (or opaque).</summary>
        FadeIn,
        /// <summary>From the picture (or opaque) to the colour (or transparent).</summary>
        FadeOut,
    }
}
