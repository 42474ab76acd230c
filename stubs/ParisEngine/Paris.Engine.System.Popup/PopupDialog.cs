// Stand-in for the game's engine, which is not part of this code.
// The engine's message box (ContextManager.Popup): a text and OK, or confirm / deny.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;

namespace Paris.Engine.System.Popup
{
    public class PopupDialog
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private readonly ButtonDisplay _buttonDisplay = new ButtonDisplay(Vector2.Zero, TextCase.Default);
        private readonly MenuController _defaultController = new MenuController();
        private MenuController _controller;
        private Action<bool> _callback;
        private PopupType _type;
        private bool _opening;

        public bool IsVisible { get; private set; }

        /// <summary>While a modal popup shows, the menu behind it gets no input.</summary>
        public bool IsModal { get; private set; }

        public string Text { get; private set; } = "";

        public void SetButtonDisplayOrigin(Vector2 origin)
        {
            _buttonDisplay.Origin = origin;
        }

        public void SetupButtonDisplayBackground(NinePatchControl background, Point positionOffset, Point sizeOffset)
        {
            _buttonDisplay.Background = background;
            _buttonDisplay.BackgroundPositionOffset = positionOffset;
            _buttonDisplay.BackgroundSizeOffset = sizeOffset;
        }

        public void SetupButtonDisplayText(Color color, TextCase textCase)
        {
            _buttonDisplay.TextColor = color;
            _buttonDisplay.TextCase = textCase;
        }

        /// <summary>Shows text (one popup at a time, whatever the priority); Accept calls callback(true), Cancel (confirm/deny popups only) callback(false).</summary>
        public void Show(PopupPriority priority, string text, PopupType type, MenuController controller, Action<bool> callback, bool modal)
        {
            Text = text ?? "";
            _type = type;
            _controller = controller ?? _defaultController;
            _callback = callback;
            IsModal = modal;
            IsVisible = true;
            _opening = true;
            _buttonDisplay.ActiveButtons = type == PopupType.OK ? MenuButtons.A : MenuButtons.A | MenuButtons.B;
            Log.Info("Popup shown: {0}", Text);
        }

        public void Tick(float deltaTime)
        {
            if (!IsVisible)
                return;
            if (_opening)
            {
                // the press that opened the popup does not answer it
                _opening = false;
                return;
            }
            if (_controller.MenuAccept.IsJustTriggered)
                Close(true);
            else if (_type != PopupType.OK && _controller.MenuCancel.IsJustTriggered)
                Close(false);
        }

        private void Close(bool confirm)
        {
            IsVisible = false;
            Log.Info("Popup closed: {0}", confirm ? "confirmed" : "denied");
            Action<bool> callback = _callback;
            _callback = null;
            if (callback != null)
                callback(confirm);
        }

        public void Render()
        {
            if (!IsVisible)
                return;
            Vector2 center = Renderer.Singleton.ScreenSize / 2f;
            Renderer.Singleton.DrawTextAligned(0, center, Text, Color.White, Color.Black, Renderer.Alignment.Center, 1f, 0f);
            _buttonDisplay.Render();
        }
    }
}
