/*
 * A menu screen loaded from the SaveWarning menu file with no menu buttons. Its timer starts at 6
 * and shrinks by deltaTime each tick; while it is still above zero, every tick calls
 * SomeonePressedSomething(true, false), and after that only the base tick runs.
 */
using Paris.Engine.Controller;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.System.Input;
using Microsoft.Xna.Framework;

namespace Paris.Game.Menu
{
    public class SaveWarningScreen : MenuBase
    {
        private const string GAME_MENU = "Menu\\Project\\SaveWarning";

        public SaveWarningScreen() : base(MenuButtons.NONE, GAME_MENU)
        {
        }

        private float localTimer = 6;

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            localTimer -= deltaTime;
            if (!(localTimer <= 0))
            {
                InputManager.Singleton.SomeonePressedSomething(true, false);
            }
        }
    }
}
