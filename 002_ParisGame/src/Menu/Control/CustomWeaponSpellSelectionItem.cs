/*
 * Presents one custom-weapon spell as a menu row labelled with its localized name and cost. The
 * label is formatted once at construction and drawn every frame in a color set by selection, hover
 * and disabled state.
 */
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.Engine.Menu.Control;
using Paris.Engine.System.Localisation;
using Paris.Game.Data;

namespace Paris.Game.Menu.Control {
	public class CustomWeaponSpellSelectionItem : SelectionItem {
		private CustomWeaponData.CustomSpellInfo _spellInfo;
		private LocID _spellCostFormat = new LocID("mnuSpellCost");
		private String _text = "";

		public CustomWeaponSpellSelectionItem(CustomWeaponData.CustomSpellInfo spellInfo) {
			_spellInfo = spellInfo;
			// Field initializers run before this body, so the cost format is ready here; _text is
			// never rebuilt afterward.
			_text = this.ToString();
		}

		public override bool CanAccept {
			get {
				// Acceptance depends only on Disabled; a value given to the setter goes to the
				// base and is not read here.
				return !this.Disabled;
			}
			set {
				base.CanAccept = value;
			}
		}

		public Int32 Cost {
			get {
				return _spellInfo.CustomWeaponValue;
			}
		}

		public String SpellName {
			get {
				return _spellInfo.Name.ID;
			}
		}

		public override void Render(Microsoft.Xna.Framework.Vector2 pos, bool selected, bool centered, Single renderPriority) {
			base.Render(pos, selected, centered, renderPriority);

			Color color = selected ? Color.Yellow : Color.White;
			if (this.IsMouseOver(pos, centered)) {
				const Single MULTIPLIER = 0.9f;
				// Hover dims each channel to 90%, e.g. white 255 becomes 229 and yellow becomes
				// (229, 229, 0); a disabled item then overrides either with red.
				color = new Color((int)Math.Max(color.R * MULTIPLIER, 0f), (int)Math.Max(color.G * MULTIPLIER, 0f), (int)Math.Max(color.B * MULTIPLIER, 0f), (int)color.A);
			}
			if (this.Disabled) {
				color = Color.Red;
			}

			const Int32 TEXT_FONT_INDEX = 0;
			Renderer.Singleton.DrawTextAligned(TEXT_FONT_INDEX, pos + this.Position2D, _text, color, Color.Transparent, Renderer.Alignment.Left, 1f, renderPriority);
		}
		
		public override string ToString() {
			return String.Format(_spellCostFormat.GetString(), _spellInfo.Name.GetString(), _spellInfo.CustomWeaponValue);
		}
	}
}
