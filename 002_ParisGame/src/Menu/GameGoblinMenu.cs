using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.Save;
using Paris.Game.System;
using Paris.System.FSM;

namespace Paris.Game.Menu
{
    /// <summary>
    /// A <see cref="MenuBase"/> that represents our GameGoblin menu.
    /// </summary>
    public class GameGoblinMenu : MenuBase
    {
        /// <summary>
        /// How many seconds should the title wait until it changes to the next <see cref="TITLE_BLINK_COLORS"/>.
        /// </summary>
        const float TITLE_BLINK_DELAY = 0.2f;

        /// <summary>
        /// The amount of units the cursor will offset to the right to reach the peak of the hover.
        /// </summary>
        const float CURSOR_HOVER_INTENSITY = 2f;

        /// <summary>
        /// The speed at which the cursor will hover left and right.
        /// </summary>
        const float CURSOR_HOVER_SPEED = 3f;

        /// <summary>
        /// The amount of units the cursor will be to the right when it's at the start.
        /// </summary>
        const float CURSOR_HOVER_BASE_X = 2f;

        /// <summary>
        /// Number of symbols in one code entry; both the stored values and the on-screen slots of
        /// each entry are sized by it.
        /// </summary>
        static readonly int CODE_VALUES_SIZE = 4;

        /// <summary>
        /// All characters in our GameGoblin alphabet.
        /// </summary>
        static readonly string[] ALPHABET = new string[] { "A", "B", "C", "D", "5", "6", "7", "8" };

        /// <summary>
        /// Our GameGoblin alphabet resolved to numbers.
        /// </summary>
        static readonly int[] ALPHABET_NUMERICAL_VALUES = new int[] { 0, 1, 2, 4, 6, 7, 8, 9 };

        /// <summary>
        /// All colors the title will go through while blinking in <see cref="Tick(float)"/>.
        /// </summary>
        static readonly Color[] TITLE_BLINK_COLORS = new Color[]
        {
            new Color(23, 206, 151),
            new Color(158, 246, 206),
            new Color(23, 206, 151),
            new Color(0, 134, 87)
        };

        /// <summary>
        /// Color of selected letters.
        /// </summary>
        public static Color Selected => new Color(247, 231, 151);

        /// <summary>
        /// Color of unselected letters.
        /// </summary>
        public static Color Unselected => new Color(95, 95, 95);

        /// <summary>
        /// Stored code symbols are indices into ALPHABET, 0 to 7, so each fits in 3 bits; -1 marks
        /// an empty slot.
        /// </summary>
        MenuTextControl _title;
        AnimatedObjectControl _cursor;
        MenuTextControl[] _alphabetControls = new MenuTextControl[ALPHABET.Length];
        MenuTextControl[][] _codeControls = new MenuTextControl[GameGoblin.CODE_ENTRIES_SIZE][];
        int[][] _codes = new int[GameGoblin.CODE_ENTRIES_SIZE][];
        int _cursorSelection;
        int _codeEntryIndex;
        int _codeValueIndex;
        float _selectionOffsetY;
        float _titleBlinkTimer;
        float _cursorHoverTimer;

        public GameGoblinMenu()
            : base(MenuButtons.None, "Menu\\Project\\GameGoblin")
        {
            for (int entryIndex = 0; entryIndex < GameGoblin.CODE_ENTRIES_SIZE; ++entryIndex)
            {
                // Slots are allocated once here but only set to -1 in Reset, so Reset must run
                // before any code is read.
                _codes[entryIndex] = new int[CODE_VALUES_SIZE];
            }
        }

        public override void Init()
        {
            base.Init();

            _title = _menu.GetGameObjectByName("Title") as MenuTextControl;

            for (int i = 0; i < _alphabetControls.Length; ++i)
            {
                _alphabetControls[i] = _menu.GetGameObjectByName("Alphabet" + i) as MenuTextControl;
                _alphabetControls[i].OverrideString = ALPHABET[i];
                _alphabetControls[i].TextColor = Unselected;
            }

            for (int entryIndex = 0; entryIndex < _codeControls.Length; ++entryIndex)
            {
                _codeControls[entryIndex] = new MenuTextControl[CODE_VALUES_SIZE];

                for (int codeIndex = 0; codeIndex < _codeControls[entryIndex].Length; ++codeIndex)
                {
                    _codeControls[entryIndex][codeIndex] = _menu.GetGameObjectByName("Entry" + entryIndex + "Code" + codeIndex) as MenuTextControl;
                    _codeControls[entryIndex][codeIndex].OverrideString = "_";
                    _codeControls[entryIndex][codeIndex].TextColor = Unselected;
                }
            }

            _cursor = _menu.GetGameObjectByName("Cursor") as AnimatedObjectControl;
            var font = _alphabetControls[0].TextFont;
            var charSize = font.GetFontInfo().MeasureString(font.GetFontIndex(), Controller, ALPHABET[0]);
            // Vertical cursor offset: half the scaled glyph height minus one scale unit. With a
            // glyph 8 high at scale 2 this gives 8*0.5*2-2 = 6.
            _selectionOffsetY = (float)charSize.Y * 0.5f * _alphabetControls[0].Scale - _alphabetControls[0].Scale;
        }

        public override void Reset()
        {
            base.Reset();

            // The cursor and current slot are moved before the slots are cleared, because
            // UpdateCurrentCodeValue colours the old slot from its stored value.
            UpdateCursorSelection(0);
            UpdateCurrentCodeValue(0, 0);

            for (int entryIndex = 0; entryIndex < GameGoblin.CODE_ENTRIES_SIZE; ++entryIndex)
            {
                for (int i = 0; i < CODE_VALUES_SIZE; ++i)
                {
                    _codes[entryIndex][i] = -1;
                }
            }

            _fsm.SetState((byte)States.Idle);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Blink the title.
            int titleIndex = ParisMath.Clamp((int)((_titleBlinkTimer / TITLE_BLINK_DELAY) % TITLE_BLINK_COLORS.Length), 0, TITLE_BLINK_COLORS.Length - 1);
            _title.TextColor = TITLE_BLINK_COLORS[titleIndex];

            // Position the cursor, we use the invisible space that we have to the left and right of each text to move the cursor ever so slightly to make
            // it look like it's hovering from left to right.
            _cursor.Position = _alphabetControls[_cursorSelection].Position
                + new Vector3((int)(global::System.Math.Sin(_cursorHoverTimer * CURSOR_HOVER_SPEED) * CURSOR_HOVER_INTENSITY + CURSOR_HOVER_BASE_X) * _alphabetControls[0].Scale, -_selectionOffsetY, 0);

            _titleBlinkTimer += deltaTime;
            _cursorHoverTimer += deltaTime;

            // Check if the user is requesting to verify the current code entries.
            if (Controller.MenuStart.IsJustTriggered)
            {
                bool hasAnyCode = false;

                for (int entryIndex = 0; entryIndex < GameGoblin.CODE_ENTRIES_SIZE; ++entryIndex)
                {
                    bool hasCode = true;

                    for (int valueIndex = 0; valueIndex < CODE_VALUES_SIZE; ++valueIndex)
                    {
                        if (_codes[entryIndex][valueIndex] < 0)
                        {
                            hasCode = false;
                            break;
                        }
                    }

                    // The decoding below uses indices 0 to 7, not the digits shown: two symbols
                    // form a 6-bit key, e.g. C then B is (2<<3)|1 = 17.
                    if (hasCode)
                    {
                        // Extract the key from the first 2 values and the value!
                        int key = (_codes[entryIndex][0] << 3) | _codes[entryIndex][1];

                        // The last 2 characters of the alphabet are expected to be 2 digit numbers.
                        // The first digit is in the first 2 values.
                        bool nonNegativeValue = _codes[entryIndex][2] > 3;

                        // Byte representation of the value.
                        byte byteValue = (byte)((_codes[entryIndex][2] << 3) | (_codes[entryIndex][3]));

                        // Always accept the code and give the user a choice whether if that combination is actually possible in game or not.
                        int intValue = ALPHABET_NUMERICAL_VALUES[_codes[entryIndex][2]] * 10 + ALPHABET_NUMERICAL_VALUES[_codes[entryIndex][3]];

                        // Same as above but provides decimal support.
                        float floatValue = ALPHABET_NUMERICAL_VALUES[_codes[entryIndex][2]] + ALPHABET_NUMERICAL_VALUES[_codes[entryIndex][3]] / 10f;

                        // Send the usable code data back to the single-ton GameGoblin.
                        GameGoblin.Singleton.ActivateCode(entryIndex, key, nonNegativeValue, byteValue, intValue, floatValue);
                        // Any complete entry counts, whether or not its key matches a known code.
                        hasAnyCode = true;
                    }
                    else
                    {
                        // The user didn't enter all characters for this entry, mark it as invalid.
                        GameGoblin.Singleton.DeactivateCode(entryIndex);
                    }
                }

                // If the user entered at least one valid code, we will have to disable the master save.
                SaveSystemBase.Singleton.MasterSaveDisabled = hasAnyCode;

                // If we had previously set a palette shift, remove it.
                GameContextManager.Singleton.PaletteUnshift();

                // Check if our palette shift code is active.
                byte paletteShiftCode = 0;

                // Only the low 6 bits are used, two per channel, each scaled by 64, so every
                // channel lands in 0, 64, 128 or 192. For example 0x2D gives red 128, green 192,
                // blue 64.
                if (GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.PaletteShift, ref paletteShiftCode))
                {
                    // We have 2 bits to represent 4 values per color in the code, we need to extract 2 bits per color which
                    // we then multiply by 64 to get the entire range.
                    byte red = (byte)(((paletteShiftCode & 0x30) >> 4) * 0x40);
                    byte green = (byte)(((paletteShiftCode & 0xC) >> 2) * 0x40);
                    byte blue = (byte)((paletteShiftCode & 0x3) * 0x40);

                    // Send the RGB information to the ContextManager which will apply a palette shift once it's activated.
                    GameContextManager.Singleton.PaletteShift(red, green, blue);
                }

                // Check if our Panzer Paladin weapon scale code is active.
                float weaponScale = 1f;

                // The result is ignored. When the code is inactive the scale is presumably left at
                // 1, which resets any earlier scaling.
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.ScalePaladinWeapons, ref weaponScale);

                // Every CustomWeaponInfo is rewritten on each confirm, so a scale from an earlier
                // confirm does not survive.
                foreach (var weaponInfo in WeaponManager.Singleton.Weapons)
                {
                    if (weaponInfo.Value is Game.System.Weapons.CustomWeaponInfo)
                    {
                        (weaponInfo.Value as Game.System.Weapons.CustomWeaponInfo).Scale = weaponScale;
                    }
                }

                // Check if our give all weapons code is active.
                GameGoblin.Singleton.ShouldGiveAllWeapons = GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.AllWeapons);
                // Shrink has its own flag but no handling on this screen beyond setting it.
                GameGoblin.Singleton.IsShrinkActive = GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.Shrink);

                // Check if our screen flip code is active.
                Renderer.Singleton.Flip = GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.Flip);

                // Switch back to the main menu.
                ContextManager.Singleton.SwitchToContext("", 1f, Color.Black, false, true);
            }
        }

        /// <summary>
        /// Each accept stores the symbol in the current slot and moves on. At the last slot of the
        /// last entry the cursor stays there, so further accepts overwrite that slot.
        /// </summary>
        public override bool Accept(bool mouseClick)
        {
            // Don't allow any input while we are fading into another screen.
            if (_fsm.HasChanged)
            {
                return base.Accept(mouseClick);
            }

            // Accept the current alphabet selection and process to change the current value / entry.
            _codes[_codeEntryIndex][_codeValueIndex] = _cursorSelection;
            _codeControls[_codeEntryIndex][_codeValueIndex].OverrideString = ALPHABET[_cursorSelection];

            int valueIndex = _codeValueIndex + 1;
            int entryIndex = _codeEntryIndex;

            if (valueIndex >= CODE_VALUES_SIZE)
            {
                // Switch to the next entry.
                ++entryIndex;

                if (entryIndex >= GameGoblin.CODE_ENTRIES_SIZE)
                {
                    // Go back to the last value and wait for user input.
                    entryIndex = GameGoblin.CODE_ENTRIES_SIZE - 1;
                    valueIndex = CODE_VALUES_SIZE - 1;
                }
                else
                {
                    valueIndex = 0;
                }
            }

            UpdateCurrentCodeValue(entryIndex, valueIndex);

            return base.Accept(mouseClick);
        }

        /// <summary>
        /// Cancel clears a slot and steps back. The only exception is a filled final slot, which is
        /// cleared in place, since Accept parks the cursor there.
        /// </summary>
        public override bool Cancel()
        {
            // Don't allow any input while we are fading into another screen.
            if (_fsm.HasChanged)
            {
                return base.Cancel();
            }

            // When we are the last value of the last entry and have an accepted value, delete the value instead of going back a value.
            if (_codeEntryIndex >= GameGoblin.CODE_ENTRIES_SIZE - 1 && _codeValueIndex >= CODE_VALUES_SIZE - 1
                && _codes[_codeEntryIndex][_codeValueIndex] >= 0)
            {
                _codes[_codeEntryIndex][_codeValueIndex] = -1;
                _codeControls[_codeEntryIndex][_codeValueIndex].OverrideString = "_";
            }
            else
            {
                // Revert back to the previous code value.
                int valueIndex = _codeValueIndex - 1;
                int entryIndex = _codeEntryIndex;

                // Before the first slot there is nothing to step back to, so the position clamps
                // to entry 0, slot 0 and that slot is cleared.
                if (valueIndex < 0)
                {
                    // Revert back to the previous entry.
                    --entryIndex;

                    if (entryIndex < 0)
                    {
                        entryIndex = 0;
                        valueIndex = 0;
                    }
                    else
                    {
                        valueIndex = CODE_VALUES_SIZE - 1;
                    }
                }

                // The position changes first, so the slot that is cleared next is the new current
                // one, not the slot that was left.
                UpdateCurrentCodeValue(entryIndex, valueIndex);

                // Delete prevous value.
                _codes[_codeEntryIndex][_codeValueIndex] = -1;
                _codeControls[_codeEntryIndex][_codeValueIndex].OverrideString = "_";
            }

            return base.Cancel();
        }

        public override void PressedLeft()
        {
            base.PressedLeft();

            // The selection clamps at both ends instead of wrapping.
            int newCursorSelection = _cursorSelection - 1;

            if (newCursorSelection < 0)
            {
                newCursorSelection = 0;
            }

            UpdateCursorSelection(newCursorSelection);
        }

        public override void PressedRight()
        {
            base.PressedRight();

            int newCursorSelection = _cursorSelection + 1;

            if (newCursorSelection >= ALPHABET.Length)
            {
                newCursorSelection = ALPHABET.Length - 1;
            }

            UpdateCursorSelection(newCursorSelection);
        }

        private void UpdateCursorSelection(int newCursorSelection)
        {
            // The old selection has to be recoloured before the index changes, otherwise it would
            // stay highlighted.
            _alphabetControls[_cursorSelection].TextColor = Unselected;
            _cursorSelection = newCursorSelection;
            // Resetting the timer restarts the hover from the sine's zero point. That way the
            // cursor does not jump when it moves to a new letter.
            _cursorHoverTimer = 0f;
            _cursor.Position = _alphabetControls[_cursorSelection].Position + new Vector3(0, -_selectionOffsetY, 0);
            _alphabetControls[_cursorSelection].TextColor = Selected;
        }

        private void UpdateCurrentCodeValue(int newEntryIndex, int newValueIndex)
        {
            // The slot being left shows as Selected when it holds a symbol and as Unselected when
            // it is empty, so filled slots stay highlighted.
            _codeControls[_codeEntryIndex][_codeValueIndex].TextColor = (_codes[_codeEntryIndex][_codeValueIndex] >= 0 ? Selected : Unselected);
            _codeEntryIndex = newEntryIndex;
            _codeValueIndex = newValueIndex;
            _codeControls[_codeEntryIndex][_codeValueIndex].TextColor = Selected;
        }

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateIdle));
        }

        private enum States
        {
            Idle = 0,
        }

        public void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    {
                        break;
                    }

                case FSM.StateStep.OnLeave:
                    {
                        break;
                    }

                case FSM.StateStep.OnRun:
                    {
                        break;
                    }

                case FSM.StateStep.OnReEnter:
                    {
                        break;
                    }

                case FSM.StateStep.OnResume:
                    {
                        break;
                    }
            }
        }
    }
}
