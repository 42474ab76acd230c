// Stand-in for the game's engine, which is not part of this code.
// The input of one player: its actions are read through InputActionIDs (see Paris.System.Input).
using System;
using System.Collections.Generic;
using Paris.System.Input;

namespace Paris.Engine.Controller
{
    public class BaseController
    {
        private readonly List<InputActionID> _actions = new List<InputActionID>();

        /// <summary>The device of this controller; None: the device the player used last (keyboard or any gamepad).</summary>
        public ParisInputType ControllerType { get; set; } = ParisInputType.None;

        public ParisInputType GetControllerType()
        {
            return ControllerType != ParisInputType.None ? ControllerType : InputManager.Singleton.LastUsedInput;
        }

        /// <summary>An action of this controller, looked up by name in the loaded input action sets.</summary>
        protected InputActionID AddAction(string name)
        {
            InputActionID id = new InputActionID(name);
            _actions.Add(id);
            return id;
        }

        /// <summary>Forgets held presses of this controller's actions: they count again once released.</summary>
        public virtual void Reset()
        {
            foreach (InputActionID id in _actions)
            {
                InputAction action = id.Action;
                if (action != null)
                    action.Reset();
            }
        }

        /// <summary>
        /// The bindings (InputIDs, see ParisButton) of an action for a device type: keys for the keyboard,
        /// gamepad buttons otherwise. False when the action has none.
        /// </summary>
        public static bool GetDefaultButtonsForAction(ParisInputType type, InputActionID actionID, out GamePadButtonType buttonType, List<int> buttons)
        {
            bool keyboard = type == ParisInputType.KEYBOARD || type == ParisInputType.None;
            buttonType = keyboard ? GamePadButtonType.Keyboard : GamePadButtonType.Xbox;
            buttons.Clear();
            InputAction action = actionID != null ? actionID.Action : null;
            if (action == null)
                return false;
            foreach (InputData input in action.Inputs)
            {
                if ((input.Source == InputSource.Keyboard) == keyboard)
                    buttons.Add(input.InputID);
            }
            return buttons.Count > 0;
        }
    }
}
