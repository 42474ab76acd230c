/*
 * A menu entry that shows a weapon's name and, at a fixed offset, one right-aligned number: either
 * its spirit burden or its durability. Setting Weapon or EmptyWeaponName updates the text. It uses
 * the name's localization ID when there is one, falls back to the raw name otherwise, and shows an
 * empty-slot label when there is no weapon. Render draws the base text first, then the value with
 * an optional black shadow; durability uses the weapon's own color.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Paris.Game.Combat;
using Paris.Game.Menu;

namespace Paris.Game.Menu.Control
{
    public class WeaponSelectionItem : TextSelectionItem
    {
        /// <summary>
        /// Chooses which weapon stat Render writes in the value column.
        /// </summary>
        public enum ValueColumnTypes { SpiritBurden, Durability }

        public WeaponSelectionItem(Weapon weapon, FontID fontID, ValueColumnTypes valueColumnType, Vector2 valueColumnOffset) : 
            base("", fontID, PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled)
        {
            // Field initializers have already run by this point, so a null weapon here picks up
            // the default empty-slot label.
            Weapon = weapon;
            _valueColumnType = valueColumnType;
            _valueColumnOffset = valueColumnOffset;
            Case = TextCase.Lower;
        }

        public Weapon Weapon
        {
            get => _weapon;
            set
            {
                _weapon = value;
                RefreshWeaponName();
            }
        }

        public LocID EmptyWeaponName
        {
            get => _emptyWeaponName;
            set
            {
                _emptyWeaponName = value;
                RefreshWeaponName();
            }
        }

        /// <summary>
        /// Only one of TextLocId or Text is set for each case, and the other is reset, so nothing
        /// from the previous weapon carries over.
        /// </summary>
        private void RefreshWeaponName()
        {
            if (_weapon == null)
            {
                TextLocId = EmptyWeaponName;
                Text = null;
            }
            else
            {
                if (!_weapon.Info.NameLocID.IsEmpty)
                {
                    TextLocId = _weapon.Info.NameLocID;
                    Text = null;
                }
                else
                {
                    // An empty LocID plus the raw Name is the fallback for a weapon whose name has
                    // no localization ID.
                    TextLocId = new LocID();
                    Text = _weapon.Info.Name;
                }
            }
        }

        public override void Render(Vector2 pos, bool selected, bool centered, float renderPriority)
        {
            base.Render(pos, selected, centered, renderPriority);

            Color textColor = GetCurrentColor(selected);
            // An empty slot shows only its label; no value column is drawn.
            if (Weapon != null)
            {
                Color valueTextColor = textColor;
                switch (_valueColumnType)
                {
                    case ValueColumnTypes.SpiritBurden:
                        _valueColumn.Value = Weapon.SpiritBurden;
                        break;
                    case ValueColumnTypes.Durability:
                        _valueColumn.Value = Weapon.Durability;
                        valueTextColor = Weapon.DurabilityColor;
                        break;
                }
                // The black shadow is drawn first so the value lands on top of it; a zero
                // ShadowOffset skips it.
                if (ShadowOffset.Length() > 0.0f)
                    Renderer.Singleton.DrawTextAligned(TextFont.GetFontIndex(), pos + Position2D + ShadowOffset + _valueColumnOffset, _valueColumn.StringValue, Color.Black, Color.Transparent, Renderer.Alignment.Right, 1.0f, renderPriority);
                // With right alignment, _valueColumnOffset marks the right edge of the number
                // relative to the item's position.
                Renderer.Singleton.DrawTextAligned(TextFont.GetFontIndex(), pos + Position2D + _valueColumnOffset, _valueColumn.StringValue, valueTextColor, Color.Transparent, Renderer.Alignment.Right, 1.0f, renderPriority);
            }
        }

        private ValueColumnTypes _valueColumnType;

        private Weapon _weapon;

        /// <summary>
        /// Reused on every render; Render sets Value before reading StringValue.
        /// </summary>
        private FloatString _valueColumn = new FloatString();
        private Vector2 _valueColumnOffset = Vector2.Zero;
        private LocID _emptyWeaponName = new LocID("mnuEmpty");
    }
}
