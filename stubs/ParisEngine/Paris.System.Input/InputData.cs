// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>One binding of an input action: a key or a gamepad button (InputID, see ParisButton).</summary>
    public class InputData
    {
        /// <summary>Bindings of an action in the same group (other than None) must all be held together.</summary>
        public enum ComboGroup
        {
            None = 0,
            Group1,
            Group2,
            Group3,
        }

        /// <summary>The gamepad a binding is limited to (Any: every gamepad).</summary>
        public enum Device
        {
            Any = 0,
            Pad1,
            Pad2,
            Pad3,
            Pad4,
        }

        public enum GamepadAxis
        {
            None = 0,
        }

        public enum GamepadButton
        {
            None = 0,
        }

        public ComboGroup ComboGroupIndex;
        public float Deadzone = 0.5f;
        public GamepadAxis DefaultAxisLeftJoycon;
        public GamepadAxis DefaultAxisRightJoycon;
        public GamepadButton DefaultButtonLeftJoycon;
        public GamepadButton DefaultButtonRightJoycon;
        public Device DeviceIndex;
        public int InputID;
        public InputSource Source;
        public bool SwapAandB;

        public static InputSource GetInputSourceFromParisButton(ParisButton button)
        {
            return (int)button <= (int)ParisButton.KeyboardLast ? InputSource.Keyboard : InputSource.GamePad;
        }

        /// <summary>Is the binding held (previous: in the frame before)?</summary>
        public bool IsDown(bool previous)
        {
            ParisInputType pad = DeviceIndex == Device.Any ? ParisInputType.None : (ParisInputType)((int)DeviceIndex - 1);
            int id = InputID;
            if (SwapAandB && id == (int)ParisButton.A)
                id = (int)ParisButton.B;
            else if (SwapAandB && id == (int)ParisButton.B)
                id = (int)ParisButton.A;
            return InputManager.Singleton.IsDown(pad, id, Deadzone, previous);
        }
    }
}
