// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Menu.Control
{
    /// <summary>The row of button hints at the bottom of a menu: each active button with its label, right-aligned at Origin.</summary>
    public class ButtonDisplay
    {
        private static readonly MenuButtons[] DEFAULT_ORDER = { MenuButtons.LB_RB, MenuButtons.PAUSE, MenuButtons.Y, MenuButtons.X, MenuButtons.B, MenuButtons.A };

        private readonly Dictionary<MenuButtons, LocID> _labels = new Dictionary<MenuButtons, LocID>();
        private readonly Dictionary<MenuButtons, LocID[]> _secondaryLabels = new Dictionary<MenuButtons, LocID[]>();
        private readonly Dictionary<MenuButtons, int> _secondaryIndex = new Dictionary<MenuButtons, int>();
        private readonly List<string> _layout = new List<string>();

        public ButtonDisplay(Vector2 origin, TextCase textCase)
        {
            Origin = origin;
            TextCase = textCase;
            _labels[MenuButtons.A] = new LocID("mnuConfirm");
            _labels[MenuButtons.B] = new LocID("mnuBack");
        }

        public MenuButtons ActiveButtons { get; set; }
        public Vector2 Origin { get; set; }
        public NinePatchControl Background { get; set; }
        public Point BackgroundPositionOffset { get; set; }
        public Point BackgroundSizeOffset { get; set; }
        public Color TextColor { get; set; } = Color.White;
        public TextCase TextCase { get; set; }

        /// <summary>The order the buttons are shown in, right to left (null: the default order).</summary>
        public MenuButtons[] OverrideMenuButtonOrder { get; set; }

        public void SetLocID(MenuButtons button, LocID label)
        {
            _labels[button] = label;
        }

        /// <summary>Extra labels shown after the button's own one (e.g. the filters), one of them highlighted.</summary>
        public void SetSecondaryLocIDs(MenuButtons button, LocID[] labels)
        {
            _secondaryLabels[button] = labels;
        }

        public void SetSecondaryLocIDIndex(MenuButtons button, int index, Color color)
        {
            _secondaryIndex[button] = index;
        }

        /// <summary>Works out the hints shown, right to left ("button: label").</summary>
        public void RefreshLayout()
        {
            _layout.Clear();
            foreach (MenuButtons button in OverrideMenuButtonOrder ?? DEFAULT_ORDER)
            {
                if (button == MenuButtons.None || (ActiveButtons & button) == 0)
                    continue;
                LocID label;
                string text = _labels.TryGetValue(button, out label) && label != null ? label.GetString() : "";
                LocID[] secondary;
                int index;
                if (_secondaryLabels.TryGetValue(button, out secondary) && _secondaryIndex.TryGetValue(button, out index) && index >= 0 && index < secondary.Length)
                    text += " " + secondary[index].GetString();
                _layout.Add(button + ": " + MenuTextControl.ApplyCase(text, TextCase));
            }
        }

        public void Render()
        {
            RefreshLayout();
            Vector2 position = Origin;
            foreach (string hint in _layout)
            {
                Renderer.Singleton.DrawTextAligned(0, position, hint, TextColor, Color.Transparent, Renderer.Alignment.Right, 1f, 0f);
                position.X -= Renderer.Singleton.MeasureString(0, hint).X + 8f;
            }
        }
    }
}
