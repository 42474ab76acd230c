/*
 * Dims the whole screen and draws a menu loaded from content on top, until any player presses A,
 * which clears IsVisible. Init must run before Tick or Render, because both use the loaded menu.
 * Render does not check IsVisible, so the caller decides when to draw it.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.System.Input;

namespace Paris.Game.HUD
{
    class ControllerDisconnectedPopup
    {
        private const string MENU = "Menu\\Project\\ControllerDisconnectedPopup";

        private GameMenu _menu;

        public bool IsVisible { get; set; }

        public void Init()
        {
            IsVisible = false;

            _menu = ContextManager.Singleton.LoadContent<GameMenu>(MENU);
            _menu.Init();
        }

        public void Uninit()
        {
            _menu.Uninit();
        }

        public void Tick()
        {
            if (IsVisible)
            {
                // Any result other than None counts as a press and dismisses the popup.
                ParisInputType type = InputManager.Singleton.SomeonePressedA(false, false);

                if (type != ParisInputType.None)
                {
                    IsVisible = false;
                }
            }
        }

        public void Render()
        {
            // An alpha of 200 out of 255 darkens the game behind the menu while leaving it faintly
            // visible.
            Renderer.Singleton.DrawBox(
                new Rectangle(
                    0,
                    0,
                    (int)EngineSettings.Singleton.GameResolution.X,
                    (int)EngineSettings.Singleton.GameResolution.Y),
                Color.Black.WithAlpha(200),
                0f);

            _menu.Render();
        }
    }
}
