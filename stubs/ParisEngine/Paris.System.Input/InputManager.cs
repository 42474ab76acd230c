// Stand-in for the game's engine, which is not part of this code.
// Reads the keyboard and the four gamepads through MonoGame once per frame.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Paris.System.Input
{
    public class InputManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        public const int MAX_GAMEPADS = 4;

        private static InputManager _singleton;

        private KeyboardState _keyboard;
        private KeyboardState _previousKeyboard;
        private readonly GamePadState[] _pads = new GamePadState[MAX_GAMEPADS];
        private readonly GamePadState[] _previousPads = new GamePadState[MAX_GAMEPADS];
        private readonly float[] _rumbleTimers = new float[MAX_GAMEPADS];
        private bool _devicesAvailable = true;

        public static InputManager Singleton
        {
            get
            {
                if (_singleton == null)
                    _singleton = new InputManager();
                return _singleton;
            }
        }

        /// <summary>Rumble allowed per gamepad (indexed by ParisInputType.Paris1..Paris4).</summary>
        public bool[] AllowRumble { get; } = new bool[] { true, true, true, true };

        /// <summary>Counts the fixed steps (Update calls); menus use it to tell what happened during this frame.</summary>
        public long FrameCount { get; private set; }

        /// <summary>The device that gave the last press (the keyboard until a gamepad is used).</summary>
        public ParisInputType LastUsedInput { get; private set; } = ParisInputType.KEYBOARD;

        /// <summary>Reads the devices; the host calls it once at the start of each fixed step, then the action sets update.</summary>
        public void Update(float deltaTime)
        {
            FrameCount++;
            _previousKeyboard = _keyboard;
            for (int i = 0; i < MAX_GAMEPADS; i++)
                _previousPads[i] = _pads[i];

            if (_devicesAvailable)
            {
                try
                {
                    _keyboard = Keyboard.GetState();
                    for (int i = 0; i < MAX_GAMEPADS; i++)
                        _pads[i] = GamePad.GetState(i);
                }
                catch (Exception e)
                {
                    // No window or SDL (e.g. a test without a game): no device, nothing pressed.
                    _devicesAvailable = false;
                    Log.Info("Input devices unavailable: {0}", e.Message);
                }
            }

            for (int i = 0; i < MAX_GAMEPADS; i++)
            {
                if (_rumbleTimers[i] > 0f)
                {
                    _rumbleTimers[i] -= deltaTime;
                    if (_rumbleTimers[i] <= 0f)
                        SetVibration(i, 0f, 0f);
                }
            }

            ParisInputType pressed = FirstDeviceWithJustPressed(false);
            if (pressed != ParisInputType.None && pressed != LastUsedInput)
            {
                LastUsedInput = pressed;
                Log.Info("Input device now {0}", pressed);
            }

            InputActionManager.Singleton.Update(deltaTime);
        }

        /// <summary>Forgets every press: nothing counts as just pressed until it is released and pressed again.</summary>
        public void Reset()
        {
            _previousKeyboard = _keyboard;
            for (int i = 0; i < MAX_GAMEPADS; i++)
                _previousPads[i] = _pads[i];
            InputActionManager.Singleton.Reset();
        }

        public bool IsKeyJustPressed(Keys key, bool consume)
        {
            bool pressed = _keyboard.IsKeyDown(key) && !_previousKeyboard.IsKeyDown(key);
            if (pressed && consume)
                Reset();
            return pressed;
        }

        /// <summary>
        /// Is this input (a key or a gamepad button, see ParisButton, or a key that the "Debug" action set binds to
        /// it) held on that device, as part of a press made this frame? A combination of held buttons so counts
        /// once: when its last button goes down.
        /// </summary>
        public bool IsButtonPressed(ParisInputType type, ParisButton button)
        {
            if (FirstDeviceWithJustPressed(false) == ParisInputType.None)
                return false;
            InputActionSet debug = InputActionManager.Singleton.GetActionSet("Debug");
            return IsDown(type, (int)button, 0.5f, false)
                || debug != null && debug.Actions.Exists(a => a.IsTriggered && Enum.TryParse(a.Name, out ParisButton b) && b == button);
        }

        /// <summary>
        /// Is input id (see ParisButton) down on a device? Keys are read from the keyboard whatever the type;
        /// gamepad ids from the given pad, or from any pad when type is not a pad.
        /// </summary>
        public bool IsDown(ParisInputType type, int id, float deadzone, bool previous)
        {
            if (id <= (int)ParisButton.KeyboardLast)
            {
                KeyboardState keyboard = previous ? _previousKeyboard : _keyboard;
                return keyboard.IsKeyDown((Keys)id);
            }
            if (type >= ParisInputType.Paris1 && type <= ParisInputType.Paris4)
                return IsPadDown(previous ? _previousPads[(int)type] : _pads[(int)type], (ParisButton)id, deadzone);
            for (int i = 0; i < MAX_GAMEPADS; i++)
            {
                if (IsPadDown(previous ? _previousPads[i] : _pads[i], (ParisButton)id, deadzone))
                    return true;
            }
            return false;
        }

        /// <summary>Which device pressed something this frame (None when nothing was pressed).</summary>
        public ParisInputType SomeonePressedSomething(bool consume, bool includeMouse)
        {
            ParisInputType type = FirstDeviceWithJustPressed(includeMouse);
            if (type != ParisInputType.None && consume)
                Reset();
            return type;
        }

        /// <summary>Which device pressed its accept button (gamepad A, keyboard Enter or Space) this frame.</summary>
        public ParisInputType SomeonePressedA(bool consume, bool includeMouse)
        {
            ParisInputType type = ParisInputType.None;
            if (JustDown(Keys.Enter) || JustDown(Keys.Space))
                type = ParisInputType.KEYBOARD;
            for (int i = 0; i < MAX_GAMEPADS && type == ParisInputType.None; i++)
            {
                if (_pads[i].IsButtonDown(Buttons.A) && !_previousPads[i].IsButtonDown(Buttons.A))
                    type = (ParisInputType)i;
            }
            if (type != ParisInputType.None && consume)
                Reset();
            return type;
        }

        public void SetRumble(ParisInputType type, float lowFrequency, float highFrequency, float duration)
        {
            if (type < ParisInputType.Paris1 || type > ParisInputType.Paris4 || !AllowRumble[(int)type])
                return;
            _rumbleTimers[(int)type] = duration;
            SetVibration((int)type, lowFrequency, highFrequency);
        }

        private void SetVibration(int pad, float low, float high)
        {
            if (!_devicesAvailable || !_pads[pad].IsConnected)
                return;
            GamePad.SetVibration(pad, low, high);
        }

        private bool JustDown(Keys key)
        {
            return _keyboard.IsKeyDown(key) && !_previousKeyboard.IsKeyDown(key);
        }

        private ParisInputType FirstDeviceWithJustPressed(bool includeMouse)
        {
            foreach (Keys key in _keyboard.GetPressedKeys())
            {
                if (!_previousKeyboard.IsKeyDown(key))
                    return ParisInputType.KEYBOARD;
            }
            for (int i = 0; i < MAX_GAMEPADS; i++)
            {
                for (int b = (int)ParisButton.A; b <= (int)ParisButton.BigButton; b++)
                {
                    if (IsPadDown(_pads[i], (ParisButton)b, 0.5f) && !IsPadDown(_previousPads[i], (ParisButton)b, 0.5f))
                        return (ParisInputType)i;
                }
            }
            return ParisInputType.None;
        }

        private static bool IsPadDown(GamePadState pad, ParisButton button, float deadzone)
        {
            if (!pad.IsConnected)
                return false;
            Vector2 left = pad.ThumbSticks.Left;
            Vector2 right = pad.ThumbSticks.Right;
            switch (button)
            {
                case ParisButton.A: return pad.IsButtonDown(Buttons.A);
                case ParisButton.B: return pad.IsButtonDown(Buttons.B);
                case ParisButton.X: return pad.IsButtonDown(Buttons.X);
                case ParisButton.Y: return pad.IsButtonDown(Buttons.Y);
                case ParisButton.LeftShoulder: return pad.IsButtonDown(Buttons.LeftShoulder);
                case ParisButton.RightShoulder: return pad.IsButtonDown(Buttons.RightShoulder);
                case ParisButton.LeftTrigger: return pad.Triggers.Left > deadzone;
                case ParisButton.RightTrigger: return pad.Triggers.Right > deadzone;
                case ParisButton.Back: return pad.IsButtonDown(Buttons.Back);
                case ParisButton.Start: return pad.IsButtonDown(Buttons.Start);
                case ParisButton.LeftStick: return pad.IsButtonDown(Buttons.LeftStick);
                case ParisButton.RightStick: return pad.IsButtonDown(Buttons.RightStick);
                case ParisButton.DPadUp: return pad.IsButtonDown(Buttons.DPadUp);
                case ParisButton.DPadDown: return pad.IsButtonDown(Buttons.DPadDown);
                case ParisButton.DPadLeft: return pad.IsButtonDown(Buttons.DPadLeft);
                case ParisButton.DPadRight: return pad.IsButtonDown(Buttons.DPadRight);
                // MonoGame's stick Y points up
                case ParisButton.LeftStickUp: return left.Y > deadzone;
                case ParisButton.LeftStickDown: return left.Y < -deadzone;
                case ParisButton.LeftStickLeft: return left.X < -deadzone;
                case ParisButton.LeftStickRight: return left.X > deadzone;
                case ParisButton.RightStickUp: return right.Y > deadzone;
                case ParisButton.RightStickDown: return right.Y < -deadzone;
                case ParisButton.RightStickLeft: return right.X < -deadzone;
                case ParisButton.RightStickRight: return right.X > deadzone;
                case ParisButton.BigButton: return pad.IsButtonDown(Buttons.BigButton);
            }
            return false;
        }
    }
}
