// Stand-in for the game's engine, which is not part of this code.
// A menu screen: a context showing the GameMenu at a content path, driven by the player's menu input.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Data;
using Paris.Engine.System;
using Paris.Engine.System.Popup;
using Paris.System.FSM;

namespace Paris.Engine.Menu.Control
{
    public class MenuBase : Paris.Engine.Context.Context
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private readonly string _menuPath;
        private readonly MenuButtons _startButtons;
        private readonly MenuController _ownController = new MenuController();
        private MenuButtons _activeButtons;
        private bool _resetPending;

        protected GameMenu _menu;
        protected FSM _fsm = new FSM();
        protected MenuController _controller;
        protected ButtonDisplay _buttonDisplay = new ButtonDisplay(Vector2.Zero, TextCase.Default);

        public MenuBase(MenuButtons activeButtons, string menuPath)
        {
            _startButtons = activeButtons;
            _menuPath = menuPath;
            ActiveButtons = activeButtons;
        }

        /// <summary>The buttons the button display shows.</summary>
        public MenuButtons ActiveButtons
        {
            get { return _activeButtons; }
            set
            {
                _activeButtons = value;
                _buttonDisplay.ActiveButtons = value;
            }
        }

        public ButtonDisplay ButtonDisplay
        {
            get { return _buttonDisplay; }
        }

        /// <summary>Whose input drives the menu: the local host player's controller, else one reading every device.</summary>
        public MenuController Controller
        {
            get { return _controller; }
            set
            {
                _controller = value;
                if (_menu != null)
                    _menu.Controller = value;
            }
        }

        public override void Init()
        {
            base.Init();
            if (EngineSettings.Singleton != null)
                _buttonDisplay.Origin = EngineSettings.Singleton.GameResolution + new Vector2(-9f, -6f);
            _menu = ContextManager.Singleton.LoadContent<GameMenu>(_menuPath);
            _menu.InputFromOwner = true;
            _menu.Init();
            ResetController();
            _fsm.Init();
            AddStates();
            _resetPending = true;
            Log.Info("Menu opened: {0}", _menuPath);
        }

        public override void Uninit()
        {
            _fsm.Uninit();
            if (_menu != null)
                _menu.Uninit();
            base.Uninit();
        }

        /// <summary>Sets the menu up for showing; runs after Init (on the first tick unless the context manager ran it).</summary>
        public override void Reset()
        {
            _resetPending = false;
            base.Reset();
            ResetController();
            ActiveButtons = _startButtons;
        }

        /// <summary>Takes the local host player's controller again (after the players changed).</summary>
        protected void ResetController()
        {
            Controller = FindController();
        }

        private MenuController FindController()
        {
            PlayerInfo host = PlayerManager.Singleton != null ? PlayerManager.Singleton.GetLocalHost() : null;
            MenuController controller = host != null ? host.Controller as MenuController : null;
            return controller ?? _ownController;
        }

        protected virtual void AddStates()
        {
        }

        public override void Tick(float deltaTime)
        {
            if (_resetPending)
                Reset();
            base.Tick(deltaTime);
            _fsm.Tick(deltaTime);
            PopupDialog popup = ContextManager.Singleton.Popup;
            bool popupShown = popup != null && popup.IsVisible;
            if (popupShown)
                popup.Tick(deltaTime);
            // behind a modal popup (and on the frame one is answered) the menu reads no input
            if (!popupShown || !popup.IsModal)
                ProcessInput();
            _menu.Tick(deltaTime);
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            _fsm.PostTick(deltaTime);
        }

        private void ProcessInput()
        {
            MenuController controller = _controller;
            if (controller == null)
                return;
            if (controller.MenuUp.IsJustTriggered)
                PressedUp();
            if (controller.MenuDown.IsJustTriggered)
                PressedDown();
            if (controller.MenuLeft.IsJustTriggered)
                PressedLeft();
            if (controller.MenuRight.IsJustTriggered)
                PressedRight();
            // Every button is handed to the menu, which checks the buttons it offers where that matters; Accept is
            // refused by a selected item that is disabled or cannot be accepted.
            if (controller.MenuAccept.IsJustTriggered)
            {
                if (!FocusRefusesAccept())
                    Accept(false);
            }
            else if (controller.MenuCancel.IsJustTriggered)
                Cancel();
            else if (controller.MenuActionX.IsJustTriggered)
                MenuActionX();
            else if (controller.MenuActionY.IsJustTriggered)
                MenuActionY();
            else if (controller.MenuActionLB.IsJustTriggered)
                MenuActionLB();
            else if (controller.MenuActionRB.IsJustTriggered)
                MenuActionRB();
            else if (controller.MenuBack.IsJustTriggered)
                MenuActionBack();
        }

        private bool FocusRefusesAccept()
        {
            SelectionMenuControl selection = _menu.Focus as SelectionMenuControl;
            SelectionItem item = selection != null ? selection.SelectedItem : null;
            return item != null && (item.Disabled || !item.CanAccept);
        }

        public virtual void PressedUp()
        {
            if (!_menu.JustSwitchedFocus)
                _menu.Focus?.PressedUp();
        }

        public virtual void PressedDown()
        {
            if (!_menu.JustSwitchedFocus)
                _menu.Focus?.PressedDown();
        }

        public virtual void PressedLeft()
        {
            if (!_menu.JustSwitchedFocus)
                _menu.Focus?.PressedLeft();
        }

        public virtual void PressedRight()
        {
            if (!_menu.JustSwitchedFocus)
                _menu.Focus?.PressedRight();
        }

        /// <summary>Accept goes to the focused control (a selection list calls its item's callback); true when a control took it.</summary>
        public virtual bool Accept(bool mouseClick)
        {
            return _menu.AcceptFocus();
        }

        public virtual bool Cancel()
        {
            return _menu.CancelFocus();
        }

        public virtual void MenuActionX()
        {
        }

        public virtual void MenuActionY()
        {
        }

        public virtual void MenuActionLB()
        {
        }

        public virtual void MenuActionRB()
        {
        }

        public virtual void MenuActionBack()
        {
        }

        /// <summary>Called when the menu is shown again after something covered it.</summary>
        public virtual void RegainFocus()
        {
        }

        public override void Render()
        {
            base.Render();
            _menu.Render();
            _fsm.Render();
            if (ActiveButtons != MenuButtons.None)
                _buttonDisplay.Render();
            PopupDialog popup = ContextManager.Singleton.Popup;
            if (popup != null && popup.IsVisible)
                popup.Render();
        }
    }
}
