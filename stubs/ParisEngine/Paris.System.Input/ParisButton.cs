// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>
    /// A physical input: values below 256 are keyboard keys (the numbers of Microsoft.Xna.Framework.Input.Keys),
    /// values from 256 on are gamepad buttons and stick directions.
    /// </summary>
    public enum ParisButton
    {
        KeyboardFirst = 0,
        KeyboardLast = 255,

        A = 256,
        B,
        X,
        Y,
        LeftShoulder,
        RightShoulder,
        LeftTrigger,
        RightTrigger,
        Back,
        Start,
        LeftStick,
        RightStick,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,
        LeftStickUp,
        LeftStickDown,
        LeftStickLeft,
        LeftStickRight,
        RightStickUp,
        RightStickDown,
        RightStickLeft,
        RightStickRight,
        BigButton,

        // the debug cheat combos (Paladin) read these
        ProfileButton = Back,
        Cheat1Button = LeftStick,
        Cheat2Button = RightStick,
        Cheat4Button = DPadUp,
        CheatB1Button = LeftShoulder,
        CheatB2Button = RightShoulder,
        CheatB3Button = LeftTrigger,
        CheatB4Button = DPadDown,
    }
}
