// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Menu.Control
{
    /// <summary>A text box whose text appears one character every TextSpeed seconds (see Dlg).</summary>
    public class DialogControl : MenuObject
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        public Vector2 BoxSize;
        public string BoxTexturePath;
        public TextCase Case;
        public bool CenterText;
        public bool CenterTextVertical;
        public Color DropShadowColor;
        public Vector2 DropShadowOffset;
        public bool IsInteractive;
        public Vector2 LineOffset;
        public string MoreArrowPath;
        public Vector2 MoreArrowPos;
        public Vector2 Offset;
        public LocID Text = new LocID();
        public Color TextColor = Color.White;
        public FontID TextFont = new FontID();
        public Vector2 TextOffset;
        public SoundID TextSound;
        public bool TextSoundEnabled;
        public float TextSpeed;

        public DialogControl()
        {
            Dlg = new Dialog(this);
        }

        public Dialog Dlg { get; private set; }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Dlg.Tick(deltaTime);
        }

        public override void Render()
        {
            Vector2 position = ScreenPosition + TextOffset;
            foreach (string line in Dlg.ShownLines)
            {
                Renderer.Singleton.DrawTextAligned(TextFont.GetFontIndex(), position, line, TextColor, Color.Transparent,
                    CenterText ? Renderer.Alignment.Center : Renderer.Alignment.Left, 1f, GetRenderPriority());
                position += LineOffset;
            }
            base.Render();
        }

        /// <summary>
        /// The text being played. With a controller the player reads it: Accept shows the whole text at
        /// once, then Accept again ends it (and clears it when ClearOnDone). Without one it stops playing
        /// once the whole text is shown, and stays shown.
        /// </summary>
        public class Dialog
        {
            private readonly DialogControl _control;
            private readonly List<string> _lines = new List<string>();
            private string _text = "";
            private int _shownCharacters;
            private float _timer;
            private MenuController _controller;

            public Dialog(DialogControl control)
            {
                _control = control;
            }

            /// <summary>Clear the text when the player ends it.</summary>
            public bool ClearOnDone { get; set; } = true;

            public bool IsPlaying { get; private set; }

            /// <summary>Seconds between two characters.</summary>
            public float TextSpeed
            {
                get { return _control.TextSpeed; }
            }

            public int LineCount
            {
                get { return _lines.Count; }
            }

            public IEnumerable<string> ShownLines
            {
                get
                {
                    int left = _shownCharacters;
                    foreach (string line in _lines)
                    {
                        if (left <= 0)
                            yield break;
                        yield return line.Length <= left ? line : line.Substring(0, left);
                        left -= line.Length;
                    }
                }
            }

            public void Play(string text, MenuController controller = null)
            {
                _text = MenuTextControl.ApplyCase(text ?? "", _control.Case);
                _controller = controller;
                _shownCharacters = 0;
                _timer = 0f;
                IsPlaying = true;
                BreakLines();
                Log.Info("Dialog text: {0}", _text);
                if (TextSpeed <= 0f)
                    GoToEndOfBlock();
            }

            public void Stop()
            {
                IsPlaying = false;
                _shownCharacters = 0;
                _lines.Clear();
            }

            /// <summary>Shows the whole text at once.</summary>
            public void GoToEndOfBlock()
            {
                _shownCharacters = TotalCharacters;
            }

            public void Tick(float deltaTime)
            {
                if (!IsPlaying)
                    return;
                bool accept = _controller != null && _control.IsMenuFocus && _controller.MenuAccept.IsJustTriggered;
                if (_shownCharacters < TotalCharacters)
                {
                    if (accept)
                    {
                        GoToEndOfBlock();
                        return;
                    }
                    _timer += deltaTime;
                    while (_timer >= TextSpeed && _shownCharacters < TotalCharacters)
                    {
                        _timer -= TextSpeed;
                        _shownCharacters++;
                        if (_control.TextSoundEnabled && _control.TextSound != null && !_control.TextSound.IsEmpty)
                            AudioManager.Singleton.PlaySound(_control.TextSound);
                    }
                    return;
                }
                // without a controller the text stays once shown; with one the player's Accept ends it
                if (_controller == null)
                {
                    IsPlaying = false;
                }
                else if (accept)
                {
                    IsPlaying = false;
                    if (ClearOnDone)
                        _lines.Clear();
                }
            }

            private int TotalCharacters
            {
                get
                {
                    int count = 0;
                    foreach (string line in _lines)
                        count += line.Length;
                    return count;
                }
            }

            /// <summary>Breaks the text into lines no wider than the box (and at line breaks).</summary>
            private void BreakLines()
            {
                _lines.Clear();
                float width = _control.BoxSize.X - _control.TextOffset.X * 2f;
                int font = _control.TextFont.GetFontIndex();
                foreach (string paragraph in _text.Split('\n'))
                {
                    string line = "";
                    foreach (string word in paragraph.Split(' '))
                    {
                        string longer = line.Length == 0 ? word : line + " " + word;
                        if (line.Length > 0 && width > 0f && Renderer.Singleton.MeasureString(font, longer).X > width)
                        {
                            _lines.Add(line + " ");
                            line = word;
                        }
                        else
                        {
                            line = longer;
                        }
                    }
                    _lines.Add(line);
                }
            }
        }
    }
}
