// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Paris.System.Input;

namespace Paris.Engine.Controller
{
    /// <summary>The menu actions of a player (action names of the "Menu" input action set).</summary>
    public class MenuController : BaseController
    {
        // Up, Up, Down, Down, Left, Right, Left, Right, Cancel, Accept
        private static readonly int[] TRIBUTE_CODE = { 0, 0, 1, 1, 2, 3, 2, 3, 4, 5 };

        private readonly List<int> _lastPresses = new List<int>();

        public MenuController()
        {
            MenuUp = AddAction("MenuUp");
            MenuDown = AddAction("MenuDown");
            MenuLeft = AddAction("MenuLeft");
            MenuRight = AddAction("MenuRight");
            MenuAccept = AddAction("MenuAccept");
            MenuCancel = AddAction("MenuCancel");
            MenuActionX = AddAction("MenuActionX");
            MenuActionY = AddAction("MenuActionY");
            MenuActionLB = AddAction("MenuActionLB");
            MenuActionRB = AddAction("MenuActionRB");
            MenuStart = AddAction("MenuStart");
            MenuBack = AddAction("MenuBack");
            MenuPause = AddAction("MenuPause");
        }

        public InputActionID MenuUp { get; private set; }
        public InputActionID MenuDown { get; private set; }
        public InputActionID MenuLeft { get; private set; }
        public InputActionID MenuRight { get; private set; }
        public InputActionID MenuAccept { get; private set; }
        public InputActionID MenuCancel { get; private set; }
        public InputActionID MenuActionX { get; private set; }
        public InputActionID MenuActionY { get; private set; }
        public InputActionID MenuActionLB { get; private set; }
        public InputActionID MenuActionRB { get; private set; }
        public InputActionID MenuStart { get; private set; }
        public InputActionID MenuBack { get; private set; }
        public InputActionID MenuPause { get; private set; }

        /// <summary>Pause was pressed this frame.</summary>
        public virtual bool PressedPause()
        {
            return MenuPause.IsJustTriggered;
        }

        /// <summary>Call once per frame: true on the frame the tribute code (up up down down left right left right cancel accept) is completed.</summary>
        public bool DidTributeCode()
        {
            InputActionID[] keys = { MenuUp, MenuDown, MenuLeft, MenuRight, MenuCancel, MenuAccept };
            for (int i = 0; i < keys.Length; i++)
            {
                if (!keys[i].IsJustTriggered)
                    continue;
                _lastPresses.Add(i);
                if (_lastPresses.Count > TRIBUTE_CODE.Length)
                    _lastPresses.RemoveAt(0);
                if (_lastPresses.Count == TRIBUTE_CODE.Length)
                {
                    bool same = true;
                    for (int j = 0; j < TRIBUTE_CODE.Length; j++)
                        same &= _lastPresses[j] == TRIBUTE_CODE[j];
                    if (same)
                    {
                        _lastPresses.Clear();
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
