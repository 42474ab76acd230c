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
    /// <summary>
    /// A grid of CanvasWidth x CanvasHeight cells (Colors, row after row). While it has the focus the
    /// directions move the cursor and Accept paints the cursor cell (held Accept paints while moving).
    /// </summary>
    public class PaintCanvasControl : MenuObject
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        public int CanvasHeight;
        public int CanvasPixelScale;
        public int CanvasWidth;
        public Color ClearCellColor;
        public Color CursorColor;
        public SoundID EraseSound;
        public Color GridColor;
        public int GridLineSize;
        public SoundID MoveSound;
        public SoundID PaintSound;

        private Color[] _colors = new Color[0];

        /// <summary>Called with the cell and the colour whenever a cell is painted or erased.</summary>
        public Action<Vector2, Color> OnPaint { get; set; }

        public Color PaintColor { get; set; }

        public Point CursorPos { get; set; }

        public Color[] Colors
        {
            get
            {
                if (_colors.Length != CanvasWidth * CanvasHeight)
                    _colors = new Color[Math.Max(0, CanvasWidth * CanvasHeight)];
                return _colors;
            }
        }

        /// <summary>Every cell back to transparent.</summary>
        public void Clear()
        {
            Color[] colors = Colors;
            for (int i = 0; i < colors.Length; i++)
                colors[i] = Color.Transparent;
        }

        public void Erase()
        {
            Paint(Color.Transparent, EraseSound);
        }

        public override void Accept()
        {
            Paint(PaintColor, PaintSound);
        }

        public override void PressedUp()
        {
            MoveCursor(0, -1);
        }

        public override void PressedDown()
        {
            MoveCursor(0, 1);
        }

        public override void PressedLeft()
        {
            MoveCursor(-1, 0);
        }

        public override void PressedRight()
        {
            MoveCursor(1, 0);
        }

        private void MoveCursor(int x, int y)
        {
            Point cursor = new Point(Math.Max(0, Math.Min(CursorPos.X + x, CanvasWidth - 1)), Math.Max(0, Math.Min(CursorPos.Y + y, CanvasHeight - 1)));
            if (cursor == CursorPos)
                return;
            CursorPos = cursor;
            PlaySound(MoveSound);
            if (Controller != null && Controller.MenuAccept.IsTriggered)
                Paint(PaintColor, null);
        }

        private void Paint(Color color, SoundID sound)
        {
            if (CursorPos.X < 0 || CursorPos.Y < 0 || CursorPos.X >= CanvasWidth || CursorPos.Y >= CanvasHeight)
                return;
            Colors[CursorPos.Y * CanvasWidth + CursorPos.X] = color;
            Log.Info("Canvas cell {0},{1}: {2}", CursorPos.X, CursorPos.Y, color.A == 0 ? "erased" : "painted " + color.PackedValue.ToString("X8"));
            PlaySound(sound);
            if (OnPaint != null)
                OnPaint(new Vector2(CursorPos.X, CursorPos.Y), color);
        }

        private static void PlaySound(SoundID sound)
        {
            if (sound != null && !sound.IsEmpty)
                AudioManager.Singleton.PlaySound(sound);
        }
    }
}
