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
    /// <summary>A text with an arrow on each side (left/right or up/down).</summary>
    public class SelectionTextArrowsControl : MenuTextControl
    {
        public AnimationID ArrowLeftUpAnim;
        public Vector2 ArrowLeftUpOffset;
        public AnimationID ArrowRightDownAnim;
        public Vector2 ArrowRightDownOffset;
        public string ArrowsAnimPath;
        public bool IsHorizontal;
    }
}
