/*
 * Draws a HUD gauge with a label line and an arrow, and runs a show and hide sequence through four
 * states. Init must run before Tick or Render, because it loads both animation sets and caches
 * animation ids and first-frame sizes that Render uses to lay out the stretched pieces. Show plays
 * the gauge's appear animation, grows the line, plays the arrow animation and then enters Active,
 * where the fill bar is drawn from Value. Hide(true) fills the bar and, after a short delay in
 * Active, switches to Disappearing: the white variants flash while the gauge's disappear animation
 * plays, and the gauge then becomes Hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Graphics.Shaders;
using Paris.Engine.System.Localisation;
using Color = Microsoft.Xna.Framework.Color;

namespace Paris.Game.Effects
{
	public class BreakGauge
	{
		public enum States { Hidden, Appearing, Active, Disappearing }
		/// <summary>
		/// Fill fraction of the bar, clamped to 0..1 when drawn and drawn only in Active.
		/// </summary>
		public float Value { get; set; }
		public States State { get { return _state; } }

		public LocID ActionLoc { get; } = new LocID("mnuWeaponBreakGaugeText");
		public FontID Font { get; } = new FontID("MiniSkirt");
		public Vector2 Position { get; set; }

		/// <summary>
		/// Plays the gauge's whole-object animations and also supplies, through its AnimationData,
		/// the cap, fill and tip pieces that Render draws separately.
		/// </summary>
		private AnimatedObject2d _gaugeAnim = new AnimatedObject2d();
		private AnimatedObject2d _arrowAnim = new AnimatedObject2d();

		private int _gaugeAppearAnimID;
		private int _gaugeDisappearAnimID;
		private int _gaugeEmptyAnimID;
		private int _gaugeFillStretchAnimID;
		private int _gaugeFillTipAnimID;
		private int _gaugeLeftCapAnimID;
		private int _gaugeRightCapAnimID;
		private Vector2 _gaugeLeftCapSize;
		private Vector2 _gaugeRightCapSize;
		private Vector2 _gaugeFillStretchSize;
		private Vector2 _gaugeEmptySize;

		private int _arrowAppearAnimID;
		private int _arrowFlashAnimID;
		private int _lineLeftAnimID;
		private int _lineLeftFlashAnimID;
		private int _lineFillStretchAnimID;
		private int _lineFillStretchFlashAnimID;
		private int _lineRightAnimID;
		private int _lineRightFlashAnimID;
		private Vector2 _arrowSize;
		private Vector2 _lineLeftSize;
		private Vector2 _lineFillStretchSize;
		private Vector2 _lineRightSize;

		private States _state;
		/// <summary>
		/// Counts up during Appearing and drives LineTransitionProgress.
		/// </summary>
		private float _lineTransitionTimer;
		/// <summary>
		/// Counts down during Disappearing; while it is above zero the white variants are drawn and
		/// the line stays full.
		/// </summary>
		private float _flashTimer;

		/// <summary>
		/// Set by an animated Hide and acted on only once the state is Active.
		/// </summary>
		private bool _shouldDisappear;
		private float _disappearDelayTimer;

		public void Init()
		{
            // Set before Init because both objects load their animations from this path.
            _gaugeAnim.AnimationSetPath = ANIMATION_PATH;
            _arrowAnim.AnimationSetPath = ANIMATION_PATH;

            _gaugeAnim.Init();
			_arrowAnim.Init();

			_gaugeAppearAnimID = _gaugeAnim.GetAnimationByName("Appear");
			_gaugeDisappearAnimID = _gaugeAnim.GetAnimationByName("Disappear");
			_gaugeEmptyAnimID = _gaugeAnim.GetAnimationByName("EmptyGauge");
			_gaugeFillStretchAnimID = _gaugeAnim.GetAnimationByName("GaugeFill");
			_gaugeFillTipAnimID = _gaugeAnim.GetAnimationByName("FillTip");
			_gaugeLeftCapAnimID = _gaugeAnim.GetAnimationByName("GaugeLeftCapBright");
			_gaugeRightCapAnimID = _gaugeAnim.GetAnimationByName("GaugeRightCapBright");
            // Only frame 0's rectangle of each piece is used as that piece's size for layout.
            _gaugeLeftCapSize = _gaugeAnim.AnimationData.Animations[_gaugeLeftCapAnimID].Frames[0].Rect.Size.ToVector2();
            _gaugeRightCapSize = _gaugeAnim.AnimationData.Animations[_gaugeRightCapAnimID].Frames[0].Rect.Size.ToVector2();
            _gaugeFillStretchSize = _gaugeAnim.AnimationData.Animations[_gaugeFillStretchAnimID].Frames[0].Rect.Size.ToVector2();
			_gaugeEmptySize = _gaugeAnim.AnimationData.Animations[_gaugeEmptyAnimID].Frames[0].Rect.Size.ToVector2();

			_arrowAppearAnimID = _arrowAnim.GetAnimationByName("Arrow");
			_arrowFlashAnimID = _arrowAnim.GetAnimationByName("ArrowWhite");
			_lineLeftAnimID = _arrowAnim.GetAnimationByName("LineTipLeft");
			_lineLeftFlashAnimID = _arrowAnim.GetAnimationByName("LineTipLeftWhite");
			_lineFillStretchAnimID = _arrowAnim.GetAnimationByName("LineMiddle");
			_lineFillStretchFlashAnimID = _arrowAnim.GetAnimationByName("LineMiddleWhite");
			_lineRightAnimID = _arrowAnim.GetAnimationByName("LineTipRight");
			_lineRightFlashAnimID = _arrowAnim.GetAnimationByName("LineTipRightWhite");
            // The arrow's width is taken from its white variant.
            _arrowSize = _arrowAnim.AnimationData.Animations[_arrowFlashAnimID].Frames[0].Rect.Size.ToVector2();
            _lineLeftSize = _arrowAnim.AnimationData.Animations[_lineLeftAnimID].Frames[0].Rect.Size.ToVector2();
            _lineFillStretchSize = _arrowAnim.AnimationData.Animations[_lineFillStretchAnimID].Frames[0].Rect.Size.ToVector2();
            _lineRightSize = _arrowAnim.AnimationData.Animations[_lineRightAnimID].Frames[0].Rect.Size.ToVector2();
		}

		public void Uninit()
		{
			_gaugeAnim.Uninit();
			_arrowAnim.Uninit();
		}

		public void Reset()
		{
			// Returns to Hidden at once, with no disappear animation.
			_state = States.Hidden;

			_lineTransitionTimer = 0;
			_flashTimer = 0;
			_disappearDelayTimer = 0;
			_shouldDisappear = false;

			_gaugeAnim.Reset();
			_arrowAnim.Reset();
		}

		public void Show()
		{
			// Restarts the sequence from any state and drops a pending animated hide.
			_state = States.Appearing;

			_lineTransitionTimer = 0;
			_flashTimer = 0;
			_disappearDelayTimer = 0;
			_shouldDisappear = false;

			_gaugeAnim.CurrentAnimationID = _gaugeAppearAnimID;
			_gaugeAnim.Replay();
		}

		public void Hide(bool animated = false)
		{
			if(animated)
			{
				// Forces a full bar so the disappear sequence starts from a full gauge.
				Value = 1;
				_disappearDelayTimer = 0.04f;
				_shouldDisappear = true;
			}
			else
			{
				// An immediate hide leaves _shouldDisappear unchanged; Show clears it.
				_state = States.Hidden;
			}
		}

		public void Tick(float deltaTime)
		{
			// Both animations advance every tick, whatever the state.
			_gaugeAnim.Tick(deltaTime);
			_arrowAnim.Tick(deltaTime);

			switch(_state)
			{
			case States.Appearing:
				if(_gaugeAnim.Finished)
				{
					// Comparing with previousValue finds the one tick on which progress reaches 1;
					// e.g. with 0.1 s ticks progress goes 0.67, then clamps to 1 on the second
					// tick, which replays the arrow, and from the third tick on the state waits
					// for the arrow to finish.
					float previousValue = LineTransitionProgress;
					_lineTransitionTimer += deltaTime;

					if(LineTransitionProgress >= 1)
					{
						if(previousValue != LineTransitionProgress)
						{
							_arrowAnim.CurrentAnimationID = _arrowAppearAnimID;
							_arrowAnim.Replay();
						}
						else if(_arrowAnim.Finished)
						{
							_state = States.Active;
							// Once Active, the gauge shows its empty frame and the fill is drawn
							// over it in Render.
							_gaugeAnim.CurrentAnimationID = _gaugeEmptyAnimID;
						}
					}
				}
				break;

			case States.Active:
				if(_shouldDisappear)
				{
					_disappearDelayTimer -= deltaTime;

					if(_disappearDelayTimer <= 0)
					{
						_state = States.Disappearing;

						_lineTransitionTimer = 0;
						// The flash lasts as long as the line transition, 0.15 s.
						_flashTimer = LINE_TRANSITION_DURATION;

						_gaugeAnim.CurrentAnimationID = _gaugeDisappearAnimID;
						_arrowAnim.CurrentAnimationID = _arrowFlashAnimID;
						_shouldDisappear = false;
					}
				}
				break;

			case States.Disappearing:
				_flashTimer -= deltaTime;

				// Both the flash must have run out and the gauge's disappear animation must have
				// finished before the gauge hides.
				if(_flashTimer <= 0 && _gaugeAnim.Finished)
				{
					Hide(false);
				}
				break;
			}
		}

		public void Render(float priority = 0f)
		{
            if (_state == States.Hidden)
            {
                return;
            }

            var renderer = Renderer.Singleton;
            var pos = Position;

			_gaugeAnim.SetPosition(pos);
			_gaugeAnim.Render(priority);

			// 0 while Hidden, growing during Appearing, 1 while Active and while flashing.
			float lineRatio = LineFillRatio;

			if(lineRatio > 0)
			{
				Vector2 lineOffset = new Vector2(1, -10);
				// Anchors the line's right end near the gauge's right edge, just left of the arrow
				// width and the fill margin.
				Vector2 lineStart = Position + (_gaugeEmptySize.X - _arrowSize.X - GAUGE_FILL_MARGIN.X) * Vector2.UnitX + lineOffset;
				string text = ActionLoc.GetString();
				int fontIndex = Font.GetFontIndex();
				Vector2 textSize = renderer.MeasureString(fontIndex, text);
				// The line spans the width of the label text and grows rightward from this point;
				// e.g. with 40 px of text and a ratio of 0.5 the stretch is 20 px and the tip sits
				// 20 px right of it.
				Vector2 lineEndRight = lineStart - textSize.X * Vector2.UnitX;
				// The cast truncates the width to whole pixels.
				Vector2 lineFillStretchSize = new Vector2((int)(lineRatio * textSize.X), _lineFillStretchSize.Y);
				Vector2 lineEndLeft = lineEndRight - _lineLeftSize.X * Vector2.UnitX;
				Vector2 arrowPos = lineEndRight + lineFillStretchSize * Vector2.UnitX;
				Vector2 textPos = new Vector2(lineEndRight.X, Position.Y) + TEXT_OFFSET;

                bool shouldFlash = _flashTimer > 0;
				AnimatedObject2dData ad = _arrowAnim.AnimationData;

				// The left tip and the stretch are skipped until the stretch is wider than one
				// pixel.
				if(lineFillStretchSize.X > 1)
				{
					ad.Render(lineEndLeft, shouldFlash ? _lineLeftFlashAnimID : _lineLeftAnimID, 0, 0, false, false, 0, priority, 1, Color.White, null);

					float rotation = 0;
					Texture2D tex;
					Rectangle rec;
					Vector2 ori;
					SpriteEffects effs;
					// Fetches the stretch frame's texture and source rectangle so it can be drawn
					// scaled to lineFillStretchSize rather than at its native size.
					if(ad.GetDrawArguments(shouldFlash ? _lineFillStretchFlashAnimID : _lineFillStretchAnimID,
						0, 0, false, false,
						ref rotation, out tex, out rec, out ori, out effs))
					{
						renderer.DrawTexture(tex, rec.Origin2D(), rec.Size.ToVector2(), lineEndRight, lineFillStretchSize,
							rotation, ori, effs, Color.White, priority);
					}
				}

				// Linear gradient when in the last character
				if(lineRatio >= 1)
				{
					// Without a gradient font shader, the colours still reach DrawText as plain
					// colours.
					var shaderData = renderer.CurrentFontShaderData as GradientFontShaderData;

                    Color color = shouldFlash ? PanzerPaladinColors.NearWhite : PanzerPaladinColors.Orange;
                    Color color2 = shouldFlash ? PanzerPaladinColors.NearWhite : PanzerPaladinColors.Yellow;

					if(shaderData != null)
					{
						shaderData.TextColor = color;
						shaderData.TextColor2 = color2;
						shaderData.GradientY = 3;
					}

					_arrowAnim.SetPosition(arrowPos);
					_arrowAnim.Render(priority);

					// The label is drawn only once the line is full, and always in upper case.
					renderer.DrawText(fontIndex, textPos, text.ToUpper(), color, Color.Black);
				}
				else
				{
                    // While the line is still growing, its moving end shows the right tip instead
                    // of the arrow.
                    ad.Render(arrowPos, shouldFlash ? _lineRightFlashAnimID : _lineRightAnimID, 0, 0, false, false, 0, priority, 1, Color.White, null);
				}
			}

			if(State == States.Active)
			{
				float gaugeRatio = ParisMath.Clamp(Value, 0, 1);

				if(gaugeRatio > 0)
				{
					// Fill width is Value times the gauge width minus the margin on both sides;
					// e.g. a 50 px gauge with a 3 px margin gives 44 px, so Value 0.5 gives 22 px.
					Vector2 gaugeFillStretchSize = new Vector2((int)(gaugeRatio * (_gaugeEmptySize.X - GAUGE_FILL_MARGIN.X * 2)), _gaugeFillStretchSize.Y);

					AnimatedObject2dData ad = _gaugeAnim.AnimationData;

					if(gaugeFillStretchSize.X >= 1)
					{
                        Vector2 GaugeStartPosition = Position;
						// The left cap sits at the gauge origin, and the fill starts offset by
						// GAUGE_FILL_MARGIN.
						ad.Render(GaugeStartPosition, _gaugeLeftCapAnimID, 0, 0, false, false, 0, priority, 1, Color.White, null);

						Vector2 GaugeFillGaugeStart = GaugeStartPosition + GAUGE_FILL_MARGIN;

						float rotation = 0;
						Texture2D tex;
						Rectangle rec;
						Vector2 ori;
						SpriteEffects effs;

						if(ad.GetDrawArguments(_gaugeFillStretchAnimID,
							0, 0, false, false,
							ref rotation, out tex, out rec, out ori, out effs))
						{
							renderer.DrawTexture(tex, rec.Origin2D(), rec.Size.ToVector2(), GaugeFillGaugeStart, gaugeFillStretchSize,
								rotation, ori, effs, Color.White, priority);
						}

						// End (right) cap
						{
							// Aligned so that the right cap ends at the gauge's right edge.
							Vector2 GaugeRightCapStart = GaugeStartPosition + (_gaugeEmptySize.X - _gaugeRightCapSize.X) * Vector2.UnitX;
							if(gaugeRatio >= 1)
							{
								ad.Render(GaugeRightCapStart, _gaugeRightCapAnimID, 0, 0, false, false, 0, priority, 1, Color.White, null);
							}
							else
							{
								// The tip overlaps the last pixel column of the fill.
								Vector2 tipStart = GaugeFillGaugeStart + (gaugeFillStretchSize.X - 1) * Vector2.UnitX;
								ad.Render(tipStart, _gaugeFillTipAnimID, 0, 0, false, false, 0, priority, 1, Color.White, null);
							}
						}
					}
				}
			}
		}

		private float LineTransitionProgress
		{
			get { return ParisMath.Clamp(_lineTransitionTimer / LINE_TRANSITION_DURATION, 0, 1); }
		}

		/// <summary>
		/// Maps the state to how much of the line is shown; Disappearing drops to 0 as soon as the
		/// flash runs out, before the state becomes Hidden.
		/// </summary>
		private float LineFillRatio
		{
			get
			{
				switch(State)
				{
				default:
					return 0;
				case States.Appearing:
					return LineTransitionProgress;
				case States.Active:
					return 1;
				case States.Disappearing:
					return _flashTimer > 0 ? 1 : 0;
				}
			}
		}

        private static readonly Vector2 LINE_OFFSET = new Vector2(-1, -10);
        private static readonly Vector2 TEXT_OFFSET = new Vector2(0, -1);
        private static readonly Vector2 GAUGE_FILL_MARGIN = new Vector2(3, 1);
		private const int GAUGE_START_X = 0;
		private const float LINE_TRANSITION_DURATION = 0.15f;
		private const float FLASH_DURATION = 0.15f;
		private const float FULL_HOLD_DURATION = 0.02f;
		private const float EMPTY_HOLD_DURATION = 0.1f;
        public const string ANIMATION_PATH = "2d\\Animations\\Menu\\HUD\\BreakGauge\\BreakGauge";
	}
}
