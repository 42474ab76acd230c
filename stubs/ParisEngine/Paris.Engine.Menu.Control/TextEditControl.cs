// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using Paris.Engine.System.Localisation;
using Paris.System.Input;

namespace Paris.Engine.Menu.Control
{
    /// <summary>
    /// A text field. While it has the focus: typed letters, digits and space are added (Backspace
    /// deletes); up and down change the last character through A-Z, 0-9 (and space); right adds a character, left deletes one.
    /// </summary>
    public class TextEditControl : MenuObject
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private const string CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public SoundID AddSound;
        public bool AllowSpaces;
        public Vector2 CursorOffset;
        public Vector2 CursorSize;
        public SoundID DeleteSound;
        public int MaxCharacters;
        public SoundID MoveSound;
        public Color TextColor = Color.White;
        public FontID TextFont = new FontID();
        public LocID Watermark = new LocID();
        public Color WatermarkColor;

        private string _value = "";
        private bool _hadFocus;

        public string Value
        {
            get { return _value; }
            set { _value = value ?? ""; }
        }

        public override void PressedUp()
        {
            ChangeLast(1);
        }

        public override void PressedDown()
        {
            ChangeLast(-1);
        }

        public override void PressedRight()
        {
            Add('A');
        }

        public override void PressedLeft()
        {
            Delete();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Keys count from the frame after the field gets the focus (the key that moved the focus here is not typed).
            bool hadFocus = _hadFocus;
            _hadFocus = IsMenuFocus;
            if (!IsMenuFocus || !hadFocus)
                return;
            InputManager input = InputManager.Singleton;
            for (Keys key = Keys.A; key <= Keys.Z; key++)
            {
                if (input.IsKeyJustPressed(key, false))
                    Add((char)('A' + (key - Keys.A)));
            }
            for (Keys key = Keys.D0; key <= Keys.D9; key++)
            {
                if (input.IsKeyJustPressed(key, false))
                    Add((char)('0' + (key - Keys.D0)));
            }
            if (AllowSpaces && input.IsKeyJustPressed(Keys.Space, false))
                Add(' ');
            if (input.IsKeyJustPressed(Keys.Back, false))
                Delete();
        }

        public override void Render()
        {
            bool empty = _value.Length == 0;
            string text = empty && Watermark != null && !Watermark.IsEmpty ? Watermark.GetString() : _value;
            Renderer.Singleton.DrawText(TextFont.GetFontIndex(), ScreenPosition, text, empty ? WatermarkColor : TextColor, Color.Transparent, GetRenderPriority());
            base.Render();
        }

        private void Add(char character)
        {
            if (MaxCharacters > 0 && _value.Length >= MaxCharacters)
                return;
            _value += character;
            Log.Info("Text {0}: {1}", Name, _value);
            PlaySound(AddSound);
        }

        private void Delete()
        {
            if (_value.Length == 0)
                return;
            _value = _value.Substring(0, _value.Length - 1);
            Log.Info("Text {0}: {1}", Name, _value);
            PlaySound(DeleteSound);
        }

        private void ChangeLast(int step)
        {
            if (_value.Length == 0)
            {
                Add('A');
                return;
            }
            string characters = AllowSpaces ? CHARACTERS + " " : CHARACTERS;
            int index = characters.IndexOf(char.ToUpperInvariant(_value[_value.Length - 1]));
            index = (Math.Max(index, 0) + step + characters.Length) % characters.Length;
            _value = _value.Substring(0, _value.Length - 1) + characters[index];
            Log.Info("Text {0}: {1}", Name, _value);
            PlaySound(MoveSound);
        }

        private static void PlaySound(SoundID sound)
        {
            if (sound != null && !sound.IsEmpty)
                AudioManager.Singleton.PlaySound(sound);
        }
    }
}
