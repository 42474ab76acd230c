/*
 * Shows a table of splash logos one after another, each until its countdown ends or a player
 * presses a button, then moves on to the main menu or the opening cutscene. Init resets the index
 * and calls LoadNextLogo, which copies one table entry into the shared fields (position, timer,
 * clear color, sound) and advances the index. Tick is driven by the context manager's fade state:
 * while unfaded it plays the sound, counts down and decides when to leave. A requested fade-out
 * ends in the FadedOut state, where the next entry is loaded and faded in. Render draws either the
 * animated logo or the static texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Cutscenes;

using Paris.System.Input;

using Paris.Game.Data;

namespace Paris.Game.Menu
{
    public class LogoScreen : Context
    {
        #region Logo Info Struct

        /// <summary>
        /// Defines information for a logo
        /// </summary>
        private struct LogoInfo
        {
            public string Path;
            public bool Animated;
            public string SFX;
            public Vector2 Position;
            /// <summary>
            /// Start value of the countdown, which Tick lowers by deltaTime; the single entry's 5
            /// lasts 5 units of whatever deltaTime measures.
            /// </summary>
            public float Duration;
            public Color ClearColor;

            /// <summary>
            /// The sound name is the third argument here, but it is the last field assigned.
            /// </summary>
            public LogoInfo(string path, bool animated, string sfx, Vector2 pos, float duration, Color clearColor)
            {
                this.Path = path;
                this.Animated = animated;
                this.Position = pos;
                this.Duration = duration;
                this.ClearColor = clearColor;
                this.SFX = sfx;
            }
        }

        #endregion Logo Info Struct

        /// <summary>
        /// Defines the logos.
        /// </summary>
        private static LogoInfo[] logos = new LogoInfo[]
        {
            new LogoInfo("2d\\Animations\\Global\\Tribute\\Tribute", true, "Global\\TributeLogoSFX", new Vector2(32, 50), 5, Color.White),
        };

        /// <summary>
        /// Gets whether we have have logts still to display or
        /// whether should leave the logo screen.
        /// </summary>
        private bool HasNextLogo
        {
            // The index is advanced as each logo is loaded, so with the single table entry this is
            // already false once Init has run, and ending that logo leaves the screen.
            get { return _nextLogoID < logos.Length; }
        }

        private const float LOGOSCREEN_SFX_VOLUME = 0.8f;

        /// <summary>
        /// Current displayed logo
        /// </summary>
        private Texture2D _currentLogo;

        /// <summary>
        /// Animated logo, first preference
        /// </summary>
        private Paris.Engine.Graphics.Animations.AnimatedObject2d _animatedLogo = new AnimatedObject2d();

        /// <summary>
        /// ID for next logo to be displayed
        /// </summary>
        private int _nextLogoID;

        /// <summary>
        /// Countdown for deciding when a logo has to be
        /// displayed.
        /// </summary>
        private float _logoTimer;

        /// <summary>
        /// Position for the active logo
        /// </summary>
        private Vector2 _logoPos = Vector2.Zero;

        /// <summary>
        /// Stays null when the entry has no sound or sound is disabled; every use checks for that.
        /// </summary>
        private SoundEffectInstance _sfx;
        /// <summary>
        /// Makes sure Play is called once per logo, on the first unfaded tick.
        /// </summary>
        private bool _startedSFX;

        /// <summary>
        /// Background clear color for all
        /// the logos
        /// </summary>
        private Color _clearColor = Color.Black;

        /// <summary>
        /// Starts as Black and takes the current entry's clear color once LoadNextLogo runs.
        /// </summary>
        public override Color ClearColor
        {
            get
            {
                return _clearColor;
            }
        }

        /// <summary>
        /// Initializes the logo
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Restarting at zero means entering the screen again shows the table from its first
            // logo.
            _nextLogoID = 0;
            LoadNextLogo();

            // The display branch in Tick only runs once this fade-in has reached the Unfaded
            // state.
            ContextManager.Singleton.RequestFadeIn(1.0f);
        }

        #region Tick and Render Methods

        /// <summary>
        /// Updates the logo
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            GameContextManager cm = GameContextManager.Singleton;

            // Any other fade state, such as mid-fade, is not handled, so the animation, timer and
            // sound are held until the fade finishes.
            switch (cm.Fadestate)
            {
                #region Display phase (no fade)

                case FadeState.Unfaded:

                    if (!_startedSFX)
                    {
                        if (_sfx != null)
                        {
                            _sfx.Play();
                            // The volume comes from the audio manager's final sound volume and is
                            // set right after Play.
                            _sfx.Volume = Paris.Engine.Audio.AudioManager.Singleton.FinalSoundVolume;
                            _startedSFX = true;
                        }
                    }

                    _animatedLogo.Tick(deltaTime);

                    // The countdown stops lowering once it reaches zero or below, and the check
                    // that follows still sees it as expired.
                    if (_logoTimer > 0)
                    {
                        _logoTimer -= deltaTime;
                    }
                    // Leaves the logo when the countdown runs out or on a press, but the press is
                    // ignored while a save is loading.
                    if (_logoTimer <= 0.0f ||
                        (!Paris.Engine.Save.SaveSystemBase.Singleton.Loading &&
                        InputManager.Singleton.SomeonePressedSomething(true, false) != ParisInputType.None))
                    {
                        if (_sfx != null)
                        {
                            if (_sfx.State == SoundState.Playing)
                            {
                                _sfx.Stop();
                            }
                        }

                        //Load next logo, or
                        //leave the logo context

                        if (this.HasNextLogo)
                        {
                            // When this fade-out completes, the FadedOut case loads the next logo
                            // and fades back in.
                            cm.RequestFadeOut(1.0f, _clearColor, true);
                        }
                        else
                        {
                            // The SkipIntro cheat goes straight to the main menu and bypasses the
                            // opening cutscene.
                            if (CheatManager.Singleton.IsActive((int)GameCheats.SkipIntro))
                            {
                                cm.SwitchToContext(GameSettings.Singleton.GameContextMainMenu, 1.0f, _clearColor, false, true);
                            }
                            else
                            {
                                // These static settings are filled in before SwitchTo: one
                                // cutscene, the opening one, that any button may skip, followed by
                                // the main menu.
                                CutsceneContext.AllowAnyButtonToSkip = true;
                                CutsceneContext.CutscenesToLoad = new string[] { GameSettings.Singleton.OpeningCutscenePath };
                                CutsceneContext.NextContext = GameSettings.Singleton.GameContextMainMenu;
                                CutsceneContext.SwitchTo(1.0f, _clearColor, false, false);
                            }
                        }
                    }

                    break;
                #endregion Display phase (no fade)

                #region Load Phase
                case FadeState.FadedOut:
                    // Loading before the fade-in means the new logo is already in place when it
                    // becomes visible.
                    LoadNextLogo();
                    cm.RequestFadeIn(1.0f);
                    break;

                #endregion Load Phase
            }
        }

        /// <summary>
        /// Uninitializes
        /// </summary>
        public override void Uninit()
        {
            base.Uninit();

            // Only the current instance is disposed here.
            if (_sfx != null)
            {
                _sfx.Dispose();
            }
        }

        /// <summary>
        /// Renders the current logo
        /// </summary>
        public override void Render()
        {
            base.Render();

            // An animated entry takes precedence; a static entry turns the animation off in
            // LoadNextLogo, so the texture branch is used.
            if (_animatedLogo.Visible)
            {
                _animatedLogo.Render();
            }
            else
            {
                if (_currentLogo != null)
                {
                    // Drawn at the entry's position with a white tint and zero rotation.
                    Renderer.Singleton.DrawTexture(
                        _currentLogo, Vector2.Zero, Vector2.Zero,
                        _logoPos, Vector2.Zero,
                        Color.White, 0.0f);
                }
            }
        }

        #endregion Tick and Render Methods

        #region Methods

        /// <summary>
        /// Loads up the logo, overwrites current logo
        /// </summary>
        public void LoadNextLogo()
        {
            // Cleared first so an animated entry does not leave a previous static texture behind.
            _currentLogo = null;

            // Once the table is used up, the call changes nothing except clearing the texture, and
            // the timer and color keep their last values.
            if (this.HasNextLogo)
            {
                ContextManager cm = ContextManager.Singleton;

                _logoPos = logos[_nextLogoID].Position;
                if (logos[_nextLogoID].Animated)
                {
                    _animatedLogo.AnimationSetPath = logos[_nextLogoID].Path;
                    // Animation ID 0 restarts the logo's animation from its first set entry.
                    _animatedLogo.CurrentAnimationID = 0;
                    _animatedLogo.SetPosition(_logoPos);
                }
                else
                {
                    _currentLogo = cm.LoadContent<Texture2D>(logos[_nextLogoID].Path);
                    _animatedLogo.Visible = false;
                }

                // The sound state is reset so the new entry's sound, if any, plays once when the
                // screen is unfaded.
                _sfx = null;
                _startedSFX = false;
                // A sound is loaded only when the entry names one and the audio manager's NoSound
                // flag is off.
                if (logos[_nextLogoID].SFX != "" && !AudioManager.NoSound)
                {
                    SoundEffect sfx = cm.LoadContent<SoundEffect>(logos[_nextLogoID].SFX);
                    _sfx = sfx.CreateInstance();
                }

                _logoTimer = logos[_nextLogoID].Duration;
                _clearColor = logos[_nextLogoID].ClearColor;
                // The index moves on only after every field has been read from the current entry.
                _nextLogoID += 1;
            }
        }

        #endregion Methods
    }
}
