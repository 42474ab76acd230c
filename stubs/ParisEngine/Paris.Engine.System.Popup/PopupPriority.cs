// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine.System.Popup
{
    public enum PopupPriority
    {
        // The one priority the game's popups use, in each spelling the files use.
        MEDIUM = 1,
        STANDARD = MEDIUM,
        Menu = MEDIUM,
    }
}
