/*
 * Drives a tutorial text panel through three phases. First, a background grows frame by frame.
 * Next, a dialog plays the text, and after a delay a second dialog plays the same string. Finally,
 * the background shrinks away. Callers run PlayIntro and then UpdateIntro each frame until it
 * returns true, then PlayText and UpdateText until true, then PlayOutro and UpdateOutro until
 * true. In each table pair, the first point sets the background's width and height and the second
 * sets its x and y.
 */
using Microsoft.Xna.Framework;

using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using EnumKeys = Microsoft.Xna.Framework.Input.Keys;
using EnumButtons = Microsoft.Xna.Framework.Input.Buttons;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;

using System;
using System.Linq;
using System.Text;

namespace Paris.Game.HUD
{
    public class TextWithCursor
    {
        /// <summary>
        /// Seconds between background frames. The six intro frames therefore land 0.1 seconds apart
        /// from first to last.
        /// </summary>
        private static readonly float TUTORIAL_BACKGROUND_ANIM_FRAME_DELAY = 0.02f;
        private static readonly Tuple<Point, Point>[] TUTORIAL_BACKGROUND_ANIM_DATA_INTRO = new Tuple<Point, Point>[]
        {
            new Tuple<Point, Point>(new Point(  2,  25), new Point(159, 152)),
            new Tuple<Point, Point>(new Point( 16,  16), new Point(153, 156)),
            new Tuple<Point, Point>(new Point( 48,   4), new Point(136, 162)),
            new Tuple<Point, Point>(new Point(320,   2), new Point(  0, 162)),
            new Tuple<Point, Point>(new Point(320,  10), new Point(  0, 160)),
            new Tuple<Point, Point>(new Point(320,   8), new Point(  0, 160))
        };

        private static readonly Tuple<Point, Point>[] TUTORIAL_BACKGROUND_ANIM_DATA_OUTRO = new Tuple<Point, Point>[]
        {
            new Tuple<Point, Point>(new Point(320,   2), new Point(  0, 160)),
            new Tuple<Point, Point>(new Point( 48,   4), new Point(136, 162)),
            new Tuple<Point, Point>(new Point(  0,   0), new Point(  0, 160))
        };

        private GameMenu _hud;
        private MenuController _controller;

        private ColoredBoxControl _tutorialBackground;
        private DialogControl _tutorialPrimaryText;
        private DialogControl _tutorialDelayedText;
        private CursorControl _tutorialCursor;

        private float _tutorialDelayedTextTimer;
        private float _tutorialBackgroundAnimationTimer;
        private int _tutorialBackgroundAnimationFrameIndex;
        /// <summary>
        /// Localized string shared by both dialogs, so the delayed dialog repeats the primary text.
        /// </summary>
        private string _text = "";

        public TextWithCursor(GameMenu hud)
        {
            _hud = hud;

            // Each control is cast directly after lookup by name, so a control of another type
            // under that name throws here.
            _tutorialBackground = (ColoredBoxControl)_hud.GetGameObjectByName("Background");

            _tutorialPrimaryText = (DialogControl)_hud.GetGameObjectByName("PrimaryText");

            _tutorialDelayedText = (DialogControl)_hud.GetGameObjectByName("DelayedText");

            _tutorialCursor = (CursorControl)_hud.GetGameObjectByName("Cursor");
        }

        /// <summary>
        /// Affects only the primary dialog.
        /// </summary>
        public bool TextSoundEnabled
        {
            set
            {
                _tutorialPrimaryText.TextSoundEnabled = value;
            }
        }

        /// <summary>
        /// Leaves the animation timer at zero, so the next UpdateIntro applies its first frame
        /// immediately.
        /// </summary>
        public void Reset()
		{
            _controller = null;
            _text = "";

            _tutorialPrimaryText.Visible = false;
            _tutorialDelayedText.Visible = false;

            _tutorialBackgroundAnimationTimer = 0.0f;
            _tutorialBackgroundAnimationFrameIndex = 0;

            _tutorialDelayedTextTimer = 0.0f;
		}

        public void PlayIntro()
        {
            Reset();
        }

        public bool UpdateIntro(float deltaTime)
        {
            _tutorialBackgroundAnimationTimer -= deltaTime;
            if (_tutorialBackgroundAnimationTimer <= 0.0f)
            {
                Tuple<Point, Point> frame = TUTORIAL_BACKGROUND_ANIM_DATA_INTRO[_tutorialBackgroundAnimationFrameIndex];
                _tutorialBackground.Dimensions = new Rectangle(frame.Item2.X, frame.Item2.Y, frame.Item1.X, frame.Item1.Y);

                ++_tutorialBackgroundAnimationFrameIndex;

                if (_tutorialBackgroundAnimationFrameIndex < TUTORIAL_BACKGROUND_ANIM_DATA_INTRO.Count())
                {
                    // The timer is topped up rather than reset, so time spent past a frame
                    // boundary carries into the next delay. At most one frame is applied per call,
                    // even after a long deltaTime.
                    _tutorialBackgroundAnimationTimer += TUTORIAL_BACKGROUND_ANIM_FRAME_DELAY;
                }
                else
                {
                    // The index is now past the table's end and the timer stays at or below zero,
                    // so calling again without PlayIntro would read past the array.
                    return true;
                }
            }

            return false;
        }

        public void PlayText(MenuController controller, string locId)
        {
            _controller = controller;
            _text = LocManager.Singleton.GetString(locId);

            // Snaps the background to its final intro frame, so the panel is sized correctly even
            // if the intro was skipped or cut short.
            Tuple<Point, Point> frame = TUTORIAL_BACKGROUND_ANIM_DATA_INTRO[TUTORIAL_BACKGROUND_ANIM_DATA_INTRO.Count() - 1];
            _tutorialBackground.Dimensions = new Rectangle(frame.Item2.X, frame.Item2.Y, frame.Item1.X, frame.Item1.Y);

            _tutorialPrimaryText.Visible = true;
            _tutorialPrimaryText.Dlg.Play(_text, _controller);

            _tutorialDelayedText.Visible = false;
            // The delayed text starts one TextSpeed interval after the primary text. If TextSpeed
            // is zero or less, UpdateText never shows it and never returns true.
            _tutorialDelayedTextTimer = _tutorialPrimaryText.Dlg.TextSpeed;
        }

        public bool UpdateText(float deltaTime)
        {
            if (_tutorialDelayedTextTimer > 0.0f)
            {
                _tutorialDelayedTextTimer -= deltaTime;
                if (_tutorialDelayedTextTimer <= 0.0f)
                {
                    _tutorialDelayedText.Visible = true;
                    _tutorialDelayedText.Dlg.Play(_text, _controller);

                    // Returns true only on this frame. Later calls see a non-positive timer and
                    // return false.
                    return true;
                }
            }

            return false;
        }

        public void PlayOutro(float delay)
        {
            // The first outro frame waits for this delay. With a delay of 0.5, frames land at 0.5,
            // 0.52 and 0.54 seconds, and the third returns true.
            _tutorialBackgroundAnimationTimer = delay;
            _tutorialBackgroundAnimationFrameIndex = 0;
        }

        public bool UpdateOutro(float deltaTime)
        {
            _tutorialBackgroundAnimationTimer -= deltaTime;
            if (_tutorialBackgroundAnimationTimer <= 0.0f)
            {
                // Both dialogs are hidden as soon as the first outro frame applies.
                _tutorialPrimaryText.Visible = false;
                _tutorialDelayedText.Visible = false;

                Tuple<Point, Point> frame = TUTORIAL_BACKGROUND_ANIM_DATA_OUTRO[_tutorialBackgroundAnimationFrameIndex];
                _tutorialBackground.Dimensions = new Rectangle(frame.Item2.X, frame.Item2.Y, frame.Item1.X, frame.Item1.Y);

                ++_tutorialBackgroundAnimationFrameIndex;

                if (_tutorialBackgroundAnimationFrameIndex < TUTORIAL_BACKGROUND_ANIM_DATA_OUTRO.Count())
                {
                    _tutorialBackgroundAnimationTimer += TUTORIAL_BACKGROUND_ANIM_FRAME_DELAY;
                }
                else
                {
                    // As with the intro, calling again after true would index past the outro table
                    // unless PlayOutro runs again.
                    return true;
                }
            }

            return false;
        }
    }
}
