/*
 * Draws one row of the input configuration menu: the action's name on the left, a dotted leader,
 * and on the right either the default button combo for the current controller or, while
 * CountdownTimer is positive, that timer rounded up between two bracket sprites. Setting ActionID
 * caches the action and refreshes the label, so name and mapping come from the same action. Leader
 * dots next to the right-hand drawing are skipped according to half its width.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.System.Input;

namespace Paris.Game.Menu.Control {
	public class InputActionSelectionItem : TextSelectionItem {
		#region - - - - - - Fields - - - - - -

		private List<Int32> _buttonList = new List<Int32>();

		AnimatedObject2dData _buttonConfigAnimData;
		private Int32 _bracketAnimID;
		private Single _dotOffsetX;
		private Single _mappingOffsetX;

		private InputActionID _actionID;
		private InputAction _action;

		#endregion
		#region - - - - - - Constructors - - - - - -

		/// <summary>
		/// dotOffsetX is where the rightmost possible dot sits and mappingOffsetX is the right edge
		/// of the mapping, both relative to the row position.
		/// </summary>
		public InputActionSelectionItem(InputActionID actionID, FontID fontID, Single dotOffsetX, Single mappingOffsetX, AnimatedObject2dData buttonConfigAnimData)
			: base("", fontID, PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled) {
			this.ActionID = actionID;

			_buttonConfigAnimData = buttonConfigAnimData;
			_bracketAnimID = _buttonConfigAnimData.AnimationIndexesByName["Bracket"];
			
			_dotOffsetX = dotOffsetX;
			_mappingOffsetX = mappingOffsetX;

			this.Case = TextCase.Lower;
		}

		#endregion

		#region - - - - - - Properties - - - - - -
		
		public InputActionID ActionID {
			get {
				return _actionID;
			}
			set {
				_actionID = value;
				// Cached so Render and RefreshName use the same InputAction; a null action leaves
				// the row with empty text and no mapping.
				_action = _actionID.Action;
				RefreshName();
			}
		}

		public InputAction Action {
			get {
				return _action;
			}
		}

		public Single CountdownTimer { get; set; }

		#endregion

		private void RefreshName() {
			if (_action != null) {
				// A localized name takes precedence; the other source is cleared so only one of
				// the two is set.
				if (!_action.NameLocID.IsEmpty) {
					this.TextLocId = _action.NameLocID;
					this.Text = null;
				} else {
					this.TextLocId = new LocID();
					this.Text = _action.Name;
				}
			} else {
				this.TextLocId = new LocID();
				this.Text = "";
			}
		}

		public override void Render(Microsoft.Xna.Framework.Vector2 pos, bool selected, bool centered, Single renderPriority) {
			base.Render(pos, selected, centered, renderPriority);
			
			Microsoft.Xna.Framework.Color color = this.GetCurrentColor(selected);

			if (_action != null) {
				MenuController menuController = Renderer.Singleton.ButtonRender.CurrentController;
				// Without a current controller neither the mapping nor the dots are drawn, only
				// the base text.
				if (menuController == null) {
					return;
				}
				
				Microsoft.Xna.Framework.Vector2 size = Microsoft.Xna.Framework.Vector2.Zero;

				if (CountdownTimer > 0f) {
					Microsoft.Xna.Framework.Vector2 measureOffset = pos + this.Position2D + (_mappingOffsetX - 1f) * Microsoft.Xna.Framework.Vector2.UnitX;

					// Rounded up, so 2.3 seconds left shows 3 and the last fraction of a second
					// shows 1.
					String countdownString = ((Int32)Math.Ceiling(CountdownTimer)).ToString();
					Microsoft.Xna.Framework.Vector2 countdownStringSize = Renderer.Singleton.MeasureString(this.TextFont.GetFontIndex(), countdownString);

					Microsoft.Xna.Framework.Rectangle bracketRect = _buttonConfigAnimData.Animations[_bracketAnimID].Frames[0].Rect;
					const int EXTRA_OFFSET = 12;
					// Reserved width covers both brackets and their gaps, e.g. an 8-pixel bracket
					// gives (8 + 12) * 2 = 40.
					size = (bracketRect.Width + EXTRA_OFFSET) * 2 * Microsoft.Xna.Framework.Vector2.UnitX;
					// Left bracket sits its width plus 12 pixels left of the number's right edge,
					// raised by half its height plus half the text height.
					_buttonConfigAnimData.Render(measureOffset +
						new Microsoft.Xna.Framework.Vector2(-bracketRect.Width + 1 - EXTRA_OFFSET, -(bracketRect.Height / 2 + countdownStringSize.Y / 2f)),
						animationID: _bracketAnimID, frameID: 0, textureNumber: 0,
						horizontalFlip: false, verticalFlip: false,
						angle: 0f, renderPriority: 0f, scale: 1f, color: Microsoft.Xna.Framework.Color.White);
					Renderer.Singleton.DrawTextAligned(this.TextFont.GetFontIndex(), measureOffset, countdownString, Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Transparent, Renderer.Alignment.Right);
					_buttonConfigAnimData.Render(measureOffset +
						new Microsoft.Xna.Framework.Vector2(EXTRA_OFFSET, -(bracketRect.Height / 2 + countdownStringSize.Y / 2f)),
						animationID: _bracketAnimID, frameID: 0, textureNumber: 0,
						horizontalFlip: true, verticalFlip: false,
						angle: 0f, renderPriority: 0f, scale: 1f, color: Microsoft.Xna.Framework.Color.White);
				} else {

					GamePadButtonType bitType = default(GamePadButtonType);
					BaseController.GetDefaultButtonsForAction(menuController?.GetControllerType() ?? 0, _actionID, out bitType, _buttonList);
					size = Renderer.Singleton.ButtonRender.MeasureButtonCombo(bitType, _buttonList, this.TextFont.GetFontIndex());
					// The combo is right-aligned at mappingOffsetX and nudged down by a quarter of
					// its own height.
					Renderer.Singleton.ButtonRender.RenderButtonCombo(bitType, _buttonList, this.TextFont.GetFontIndex(), pos + this.Position2D + new Microsoft.Xna.Framework.Vector2(_mappingOffsetX, size.Y / 4f), Renderer.Alignment.Right, Microsoft.Xna.Framework.Color.White, 0f, false);
				}

				Microsoft.Xna.Framework.Vector2 textSize = Renderer.Singleton.MeasureString(this.TextFont.GetFontIndex(), this.ToString());

				const int LINE_DISTANCE = 7;
				Microsoft.Xna.Framework.Vector2 lineDistance = new Microsoft.Xna.Framework.Vector2(_dotOffsetX, -2f);
				// Adding 6 before the integer division rounds up, e.g. dotOffsetX 200 with text
				// ending at 52 gives (148 + 6) / 7 = 22 dots; a negative gap yields zero.
				int dotAmount = Math.Max((int)((lineDistance.X - (this.TextOffset.X + textSize.X + 2f) + LINE_DISTANCE - 1f) / LINE_DISTANCE), 0);
				// Dots run leftward from dotOffsetX in 7-pixel steps; starting at size.X / 2 / 7
				// skips the ones over the mapping, so a 40-pixel mapping skips indices 0 and 1.
				for (int i = (Int32)(size.X / 2f / LINE_DISTANCE); i < dotAmount; ++ i) {
					Renderer.Singleton.DrawDot(pos + this.Position2D + lineDistance - LINE_DISTANCE * i * Microsoft.Xna.Framework.Vector2.UnitX, PanzerPaladinColors.DarkBlue);
				}
			}
		}
	}
}
