/*
 * Draws an animated object's current frame as one-pixel-high strips, nudging some strips sideways
 * by a pixel to give a scrolling scanline jitter. Tick advances the timer that drives the pattern
 * and Reset rewinds it to zero, so the effect restarts with the control.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Graphics;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;

namespace Paris.Game.Menu.Control {
	public class ScanlineAnimatedObjectControl : AnimatedObjectControl {
		private const float SCANLINE_TIMER_SPEED = 10f;
		private const int SCANLINE_REPEAT = 22;
		private const int SCANLINE_SECONDARY_REPEAT = 110;
		private const int SCANLINE_SECONDARY_LINE = 107;

		#region - - - - - - Fields - - - - - -

		private float _scanlineTimer;

		#endregion

		#region - - - - - - Constructors - - - - - -

		public ScanlineAnimatedObjectControl() {
		}

		#endregion

		public override void Reset() {
			base.Reset();
			_scanlineTimer = 0f;
		}

		public override void Tick(float deltaTime) {
			base.Tick(deltaTime);

			_scanlineTimer += deltaTime;
		}
		
		protected override void RenderAnimatedObject() {
			Renderer renderer = Renderer.Singleton;

			Single angle = 0f;
			Texture2D drawTexture;
			Microsoft.Xna.Framework.Rectangle drawRect;
			Microsoft.Xna.Framework.Vector2 origin;
			Microsoft.Xna.Framework.Graphics.SpriteEffects effects;
			if (Animator.AnimationData.GetDrawArguments(Animator.CurrentAnimationID, Animator.CurrentFrameID, Animator.CurrentAnimationTextureID, Animator.HorizontalFlipped, Animator.VerticalFlipped,
				ref angle, out drawTexture, out drawRect, out origin, out effects)) {

				for (int h = 0; h < drawRect.Height; ++ h) {
					Microsoft.Xna.Framework.Vector2 linePos = h * Microsoft.Xna.Framework.Vector2.UnitY;
					// Subtracting ten pixels per second of timer makes the marked rows travel down
					// the frame over time.
					int positionNum = (int)(linePos.Y - _scanlineTimer * SCANLINE_TIMER_SPEED);

					int positionModulo = ParisMath.PositiveModulo(positionNum, SCANLINE_REPEAT);
					int positionModulo2 = ParisMath.PositiveModulo(positionNum, SCANLINE_SECONDARY_REPEAT);
					// A row jitters when it lands on every 22nd position or on position 107 of
					// each 110; e.g. at timer 0.5, rows 5, 27, 49 and 112 qualify. The sine sign
					// picks left or right and flips quickly along rows and over time.
					int offsetX = ((positionModulo == 0 || positionModulo2 == SCANLINE_SECONDARY_LINE) ? (Math.Sin((_scanlineTimer + h * 1.2) * 40d) < 0d ? -1 : 1) : 0);
					Microsoft.Xna.Framework.Vector2 offset = linePos + offsetX * Microsoft.Xna.Framework.Vector2.UnitX;
					
					// Source row h of the frame, at full width, is copied to the same row below
					// Position2D plus the jitter.
					renderer.DrawTexture(drawTexture,
						drawRect.Origin2D() + linePos, new Microsoft.Xna.Framework.Vector2(drawRect.Width, 1),
						Position2D + offset, new Microsoft.Xna.Framework.Vector2(drawRect.Width, 1),
						angle,
						origin, effects, Microsoft.Xna.Framework.Color.White);
				}
			}
		}
	}
}
