// Stand-in for the game's engine, which is not part of this code.
// A menu as the content holds it: a list of controls, one of which has the focus and gets the input.
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine.Controller;
using Paris.Engine.Menu.Control;
using Paris.System.Input;

namespace Paris.Engine
{
    public class GameMenu
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private MenuObject _focus;
        private long _focusSwitchFrame = -1;

        public List<MenuObject> ObjectList = new List<MenuObject>();

        /// <summary>The controller whose input this menu reads (none: it reads no input).</summary>
        public MenuController Controller { get; set; }

        /// <summary>Set by a MenuBase that reads the input itself and passes it on; the menu then only ticks its controls.</summary>
        public bool InputFromOwner { get; set; }

        /// <summary>The control getting the input (null: none).</summary>
        public MenuObject Focus
        {
            get { return _focus; }
            set
            {
                if (_focus == value)
                    return;
                if (_focus != null)
                    _focus.IsMenuFocus = false;
                _focus = value;
                _focusSwitchFrame = InputManager.Singleton.FrameCount;
                if (_focus != null)
                {
                    _focus.IsMenuFocus = true;
                    SelectionMenuControl selection = _focus as SelectionMenuControl;
                    if (selection != null)
                        selection.LogFocusedItem();
                    else
                        Log.Info("Menu focus: {0}", _focus.Name);
                }
            }
        }

        /// <summary>The focus moved during this frame (the press that moved it is not passed to the new control).</summary>
        public bool JustSwitchedFocus
        {
            get { return _focusSwitchFrame == InputManager.Singleton.FrameCount; }
        }

        public void Add(MenuObject menuObject)
        {
            ObjectList.Add(menuObject);
            menuObject.Menu = this;
        }

        /// <summary>The control of that name, looked for through the groups too (null when there is none).</summary>
        public MenuObject GetGameObjectByName(string name)
        {
            foreach (MenuObject menuObject in ObjectList)
            {
                MenuObject found = Find(menuObject, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static MenuObject Find(GameObject2d gameObject, string name)
        {
            if (gameObject.Name == name)
                return gameObject as MenuObject;
            foreach (GameObject2d child in gameObject.Children)
            {
                MenuObject found = Find(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public virtual void Init()
        {
            foreach (MenuObject menuObject in ObjectList)
            {
                SetMenu(menuObject);
                menuObject.Init();
            }
        }

        private void SetMenu(GameObject2d gameObject)
        {
            MenuObject menuObject = gameObject as MenuObject;
            if (menuObject != null)
                menuObject.Menu = this;
            foreach (GameObject2d child in gameObject.Children)
                SetMenu(child);
        }

        public virtual void Uninit()
        {
            foreach (MenuObject menuObject in ObjectList)
                menuObject.Uninit();
        }

        public virtual void Reset()
        {
            foreach (MenuObject menuObject in ObjectList)
                menuObject.Reset();
        }

        public virtual void Tick(float deltaTime)
        {
            if (!InputFromOwner && Controller != null)
                ProcessInput();
            foreach (MenuObject menuObject in ObjectList)
                menuObject.Tick(deltaTime);
        }

        public virtual void Render()
        {
            foreach (MenuObject menuObject in ObjectList)
            {
                if (menuObject.Visible)
                    menuObject.Render();
            }
        }

        /// <summary>Passes this frame's presses of Controller to the focused control.</summary>
        private void ProcessInput()
        {
            if (JustSwitchedFocus)
                return;
            if (Controller.MenuUp.IsJustTriggered)
                Focus?.PressedUp();
            if (Controller.MenuDown.IsJustTriggered)
                Focus?.PressedDown();
            if (Controller.MenuLeft.IsJustTriggered)
                Focus?.PressedLeft();
            if (Controller.MenuRight.IsJustTriggered)
                Focus?.PressedRight();
            if (Controller.MenuAccept.IsJustTriggered)
                Accept();
            else if (Controller.MenuCancel.IsJustTriggered)
                Cancel();
            else if (Controller.MenuActionX.IsJustTriggered)
                MenuActionX();
        }

        /// <summary>Accept goes to the focused control (a selection list calls its item's callback).</summary>
        protected virtual void Accept()
        {
            Focus?.Accept();
        }

        protected virtual void Cancel()
        {
            Focus?.Cancel();
        }

        protected virtual void MenuActionX()
        {
        }

        /// <summary>Passes Accept on to the focused control, unless the focus moved this frame; true when a control had it.</summary>
        public bool AcceptFocus()
        {
            if (Focus == null || JustSwitchedFocus)
                return false;
            Focus.Accept();
            return true;
        }

        public bool CancelFocus()
        {
            if (Focus == null || JustSwitchedFocus)
                return false;
            Focus.Cancel();
            return true;
        }

        public virtual void BeginWrite(BinaryWriter writer)
        {
        }

        public virtual void EndWrite(BinaryWriter writer)
        {
        }

        public virtual void BeginRead(BinaryReader reader)
        {
        }

        public virtual void EndRead(BinaryReader reader)
        {
        }
    }
}
