/*
 * Shows a HUD message that types itself out one letter at a time, flashes through two colour
 * pairs, holds, then blinks a few times and hides. Show starts the sequence, and each Tick moves a
 * small state machine forward using one shared countdown timer that every state reloads when it
 * hands over to the next. Render draws only the letters revealed so far and skips drawing while
 * the text is blinked out. Reset returns the control to its hidden state, and editor mode bypasses
 * all of this so the full text is drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.System.Input;

namespace Paris.Game.HUD
{
    public class CheckpointHUDMessageControl : MenuTextControl
    {
        /// <summary>
        /// Every state counts its timer down by deltaTime, so at 0.04 per letter a 10-letter
        /// message takes about 0.4 in deltaTime units to appear.
        /// </summary>
        private const float TYPEWRITER_TIME = 0.04f;
        private const float FLASH_DURATION = 0.04f;
        private const float BLINK_DURATION = 0.04f;
        /// <summary>
        /// Number of times the text goes invisible during the final blink before the message hides.
        /// </summary>
        private const int BLINK_QTY = 4;

        private enum MessageState
        {
            Hidden = 0,
            DrawText = 1,
            Flash = 2,
            Flash2 = 3,
            Disappear = 4
        };

        /// <summary>
        /// Length of the prefix Render draws; 0 means nothing is drawn.
        /// </summary>
        private int _lettersDrawn = 0;
        /// <summary>
        /// Single countdown used by every state, reloaded on each transition.
        /// </summary>
        private float _localTimer = 0;

        private MessageState _state = MessageState.Hidden;

        /// <summary>
        /// How long the disappear colours hold before blinking starts, set by Show.
        /// </summary>
        private float _waitDuration = 1.0f;

        public Color MainColor { get; set; } = PanzerPaladinColors.Orange;
        public Color MainOutlineColor { get; set; } = Color.Black;

        public Color FlashColor1 { get; set; } = Color.White;
        public Color FlashOutlineColor1 { get; set; } = Color.White;
        public Color FlashColor2 { get; set; } = Color.White;
        public Color FlashOutlineColor2 { get; set; } = PanzerPaladinColors.Orange;

        public Color DisappearColor { get; set; } = PanzerPaladinColors.Yellow;
        public Color DisappearOutlineColor { get; set; } = Color.Black;


        private int _blinkCount = 0;
        /// <summary>
        /// True while a blink has the text invisible; Render skips drawing then.
        /// </summary>
        private bool _blinkedOut = false;

        //---------------------------------------------------------------------
        public CheckpointHUDMessageControl() : base()
        {
            TextFont = new FontID("DataMindStrong");
        }

        public override void Init()
        {
            base.Init();

            TextColor = MainColor;
            OutlineColor = MainOutlineColor;
        }


        public override void Reset()
        {
            base.Reset();

            _state = MessageState.Hidden;
            _lettersDrawn = 0;
            _blinkedOut = false;
        }

        //---------------------------------------------------------------------
        public void Show(float waitDuration = 1)
        {
            TextColor = MainColor;
            OutlineColor = MainOutlineColor;

            _state = MessageState.DrawText;
            _localTimer = TYPEWRITER_TIME;
            _lettersDrawn = 0;
            _blinkedOut = false;
            _blinkCount = 0;

            _waitDuration = waitDuration;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // The timer is only decreased while positive. Transitions overwrite it, so time
            // overshooting zero is dropped, and a large deltaTime still reveals just one letter
            // per Tick.
            if (_localTimer > 0)
            {
                _localTimer -= deltaTime;
            }

            switch (_state)
            {
                case MessageState.DrawText:
                    {
                        if (_localTimer <= 0)
                        {
                            // For "GO" the first expiry sets 1 letter and reloads, and the second
                            // reaches 2 >= 2 and switches to Flash. Empty text passes the check on
                            // the first expiry.
                            _lettersDrawn++;

                            if (_lettersDrawn >= DisplayedText.Length)
                            {
                                _localTimer = FLASH_DURATION;

                                TextColor = FlashColor1;
                                OutlineColor = FlashOutlineColor1;

                                _state = MessageState.Flash;
                            }
                            else
                            {
                                _localTimer = TYPEWRITER_TIME;
                            }

                        }

                        break;
                    }
                case MessageState.Flash:
                    {
                        if (_localTimer <= 0)
                        {
                            _localTimer = FLASH_DURATION;

                            TextColor = FlashColor2;
                            OutlineColor = FlashOutlineColor2;

                            _state = MessageState.Flash2;
                        }

                        break;
                    }
                case MessageState.Flash2:
                    {
                        if (_localTimer <= 0)
                        {
                            // The hold before blinking uses the duration passed to Show.
                            _localTimer = _waitDuration;

                            TextColor = DisappearColor;
                            OutlineColor = DisappearOutlineColor;

                            _state = MessageState.Disappear;
                        }

                        break;
                    }
                case MessageState.Disappear:
                    {
                        if (_localTimer <= 0)
                        {
                            // Visibility toggles each interval and the count rises only on going
                            // out. With 4 blinks that is out, in, out, in, out, in, out, and the
                            // fourth going-out hides the message, leaving _blinkedOut true until
                            // Show or Reset.
                            _blinkedOut = !_blinkedOut;

                            if (_blinkedOut)
                            {
                                _blinkCount++;
                            }

                            if (_blinkCount >= BLINK_QTY)
                            {
                                // Clearing the letter count is what keeps Render from drawing once
                                // hidden.
                                _lettersDrawn = 0;
                                _state = MessageState.Hidden;
                            }
                            else
                            {
                                _localTimer = BLINK_DURATION;
                            }
                        }

                        break;
                    }
            }



        }

        public override void Render()
        {
            // In the editor the base control draws the text whatever the state, so it can be seen
            // while laying out.
            if (GameContextManager.Singleton.EditorMode)
            {
                base.Render();
                return;
            }

            if (_lettersDrawn > 0 && !_blinkedOut)
            {
                Renderer renderer = Renderer.Singleton;

                string textToDraw = DisplayedText;

                switch (Case)
                {
                    case TextCase.LowerCase:
                    {
                        textToDraw = textToDraw.ToLower();
                        break;
                    }
                    case TextCase.UpperCase:
                    {
                        textToDraw = textToDraw.ToUpper();
                        break;
                    }
                }

                // The full cased string is measured so alignment is based on the finished width
                // and letters appear in place instead of shifting. When centred, a 100-wide string
                // starts 50 left of Position2D.
                Vector2 textSize = renderer.MeasureString(TextFont.GetFontIndex(), textToDraw);

                Vector2 position = Position2D;

                switch (TextAlignement)
                {
                    case Renderer.Alignment.Right:
                    {
                        position.X -= textSize.X;
                        break;
                    }
                    case Renderer.Alignment.Center:
                    {
                        position.X -= (int)(textSize.X * 0.5f);
                        break;
                    }
                }


                // The clamp keeps Substring in range, for example with empty text where the count
                // reaches 1.
                textToDraw = textToDraw.Substring(0, Math.Min(_lettersDrawn, textToDraw.Length));

                renderer.DrawText(TextFont.GetFontIndex(), position, textToDraw, TextColor, OutlineColor);
            }

        }



    }
}
