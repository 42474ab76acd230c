/*
 * Shows an end screen with no menu buttons that, when reset, starts the title music, writes the
 * level's elapsed time into the clear-time text and hides the thanks message; accepting it
 * switches to the main menu context with a black transition.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Game.Data;
using Paris.Game.HUD;

namespace Paris.Game.Menu
{
    public class ThanksForPlaying : MenuBase
    {

        public ThanksForPlaying()
            : base(MenuButtons.Undefined, "Menu\\Project\\ThanksForPlaying")
        { }

        public override void Reset()
        {
            base.Reset();
            // The lines below find the ClearTime and ThanksMessage controls by name and cast them,
            // so the menu layout must contain both names with those control types.
            GameInfo.Singleton.PlayMusic("Panzer_Titlescreen", true, false);
            ((FloatTextControl)_menu.GetGameObjectByName("ClearTime")).StringValue = DateHelper.ConvertFloatToTimeString(GameInfo.Singleton.TimeInLevel, TimeFormat.MilliSeconds, "{0:00}");
            ((MenuTextControl)_menu.GetGameObjectByName("ThanksMessage")).Visible = false;
        }

        public override bool Accept(bool mouseClick)
        {
            // The switch is requested before the base accept runs, and the base result is still
            // returned.
            ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextMainMenu, 1.0f, Color.Black, false, true);
            return base.Accept(mouseClick);
        }
    }
}
