// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Menu.Control
{
    /// <summary>A row of points (0..MaxValue) that left and right change while it has the focus.</summary>
    public class PointMenuControl : MenuObject
    {
        public AnimationID ActiveAnimation;
        public string AnimationPath;
        public AnimationID ArrowAnimation;
        public int ArrowOffset;
        public bool DrawArrow;
        public AnimationID GrayedAnimation;
        public int MaxValue;
        public int PointOffset;

        private int _value;

        public Action<int> OnValueChanged { get; set; }

        public int Value
        {
            get { return _value; }
            set { _value = Math.Max(0, Math.Min(value, MaxValue)); }
        }

        public override void PressedLeft()
        {
            Change(-1);
        }

        public override void PressedRight()
        {
            Change(1);
        }

        private void Change(int step)
        {
            int before = _value;
            Value = _value + step;
            if (_value != before && OnValueChanged != null)
                OnValueChanged(_value);
        }
    }
}
