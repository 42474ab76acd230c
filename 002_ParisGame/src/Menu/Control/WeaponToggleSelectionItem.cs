/*
 * Adds a checkbox to a weapon selection item and draws it with the item. `Select` flips `Checked`
 * unless the item is disabled or a `SelectCallback` is set, then calls `Refresh`, which chooses
 * the disabled, marked or empty checkbox animation. A checked item takes `CheckedColor` instead of
 * the usual selection colour. `LoadAssets` loads the checkbox animation into the global content
 * manager and restores the previous content-manager setting afterwards.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Game.Combat;
using Paris.Game.Menu.Control;
using Paris.Game.System;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.System.Localisation;

namespace Paris.Game.Menu.Control
{
	public class WeaponToggleSelectionItem : WeaponSelectionItem
	{
		public WeaponToggleSelectionItem(Weapon weapon, FontID fontID, Vector2 checkOffset, Vector2 textOffset, WeaponSelectionItem.ValueColumnTypes valueColumnType, Vector2 valueColumnOffset) : base(weapon, fontID, valueColumnType, valueColumnOffset)
		{
			// The checkbox animation is set up in the constructor, so each item has its own
			// animated checkbox ready before its first `Refresh` or `Render`.
			this._checkBoxAnim.AnimationSetPath = WeaponToggleSelectionItem.CHECKBOX_ANIM_PROJECT;
			this._checkBoxAnim.Init();
			this._checkBoxAnim.Reset();
			this.CheckedColor = Color.White;
			this.CheckOffset = checkOffset;
			base.TextOffset = textOffset;
		}

		public Color CheckedColor { get; set; }

		public bool Checked { get; set; } = false;

		public Vector2 CheckOffset { get; set; }

		public static void LoadAssets()
		{
			// The global-manager setting is saved and restored, so only this load is redirected to
			// it.
			bool useGlobalContentManager = ContextManager.Singleton.UseGlobalContentManager;
			ContextManager.Singleton.UseGlobalContentManager = true;
			// The textures are loaded from the folder part of the animation path, up to and
			// including the last backslash: here "2d\Animations\Menu\Checkbox\".
			ContextManager.Singleton.LoadContent<AnimatedObject2dData>(WeaponToggleSelectionItem.CHECKBOX_ANIM_PROJECT).LoadTextures(WeaponToggleSelectionItem.CHECKBOX_ANIM_PROJECT.Substring(0, WeaponToggleSelectionItem.CHECKBOX_ANIM_PROJECT.LastIndexOf('\\') + 1));
			ContextManager.Singleton.UseGlobalContentManager = useGlobalContentManager;
		}

		public override Color GetCurrentColor(bool selected)
		{
			// A checked item uses `CheckedColor` whether or not it is selected.
			if (Checked)
			{
				return CheckedColor;
			}
			return base.GetCurrentColor(selected);
		}

		public override void Refresh()
		{
			base.Refresh();
			// A disabled item shows the disabled checkbox whatever its checked state.
			if (Disabled)
			{
				_checkBoxAnim.CurrentAnimationName = "CheckboxDisabled";
				return;
			}
			_checkBoxAnim.CurrentAnimationName = Checked ? "Checkboxmarked" : "CheckboxEmpty";
		}

		public override void Select()
		{
			// When a `SelectCallback` is set, this method does not toggle the box; `base.Select`
			// still runs in every case.
			if (!Disabled && SelectCallback == null)
			{
				Checked = !Checked;
				Refresh();
			}
			base.Select();
		}

		public override void Tick(bool selected, bool hovered, float deltaTime)
		{
			base.Tick(selected, hovered, deltaTime);
			_checkBoxAnim.Tick(deltaTime);
		}

		public override void Render(Vector2 pos, bool selected, bool centered, float renderPriority)
		{
			base.Render(pos, selected, centered, renderPriority);
			// Puts the checkbox's bottom edge 1 pixel above the item's Y plus `CheckOffset`, by
			// lifting it by the current frame's height plus one.
			_checkBoxAnim.SetPosition(pos + Position2D + CheckOffset - (_checkBoxAnim.GetCurrentFrameRect(true).Height + 1) * Vector2.UnitY);
			_checkBoxAnim.Render();
		}

		public const string CHECKBOX_ANIM_PROJECT = "2d\\Animations\\Menu\\Checkbox\\Checkbox";
		private AnimatedObject2d _checkBoxAnim = new AnimatedObject2d();
	}
}
