// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine.System.Popup
{
    public enum PopupType
    {
        // One button that closes the popup.
        OK = 0,

        // Confirm or deny; the callback gets which one was chosen. Spellings the files use:
        YES_NO = 1,
        ConfirmDeny = YES_NO,
        ConfirmSelectDeny = YES_NO,
    }
}
