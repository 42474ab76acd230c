/*
 * Places a `WeaponRenderer` in a menu as a positioned object and passes its lifecycle through.
 * `Init`, `Uninit`, `Reset` and `Tick` each call the matching method on the renderer, and setting
 * `Position` keeps the renderer's 2D position in step. The displayed weapon is rebuilt from
 * `WeaponID` whenever that ID is assigned and again on `Reset`, which also applies the sideways
 * rotation. Rendering uses either the alignment settings or the renderer's pivot. In editor mode,
 * an object with no weapon previews the first preloaded weapon.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Context;
using Paris.Engine.Audio;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.Graphics.Font;

using Paris.Game.System;
using Paris.Game.Combat;

namespace Paris.Game.Menu.Control
{
    public class WeaponRendererControl : MenuObject
    {
        public WeaponRendererControl() { }

        public WeaponRenderer WeaponRenderer
        {
            get
            {
                return this._weaponRenderer;
            }
        }

        /// <summary>
        /// Every position change is copied into the renderer; the Z component is dropped by the
        /// conversion to 2D.
        /// </summary>
        public override Vector3 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;
                this._weaponRenderer.Position2D = ParisMath.ToVector2(this.Position);
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.INSTANCE), Category("Instance"), DescriptionAttribute("Use the alignment for rendering? (otherwise, uses normal pivot point)")]
        public bool EnableAlignedRendering { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.INSTANCE), Category("Instance"), DescriptionAttribute("Horizontal alignment")]
        public Renderer.Alignment HorizontalAlignment { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.INSTANCE), Category("Instance"), DescriptionAttribute("Vertical alignment")]
        public Renderer.VerticalAlignment VerticalAlignment { get; set; }

        private WeaponID _weaponID = new WeaponID();
        private WeaponRenderer _weaponRenderer = new WeaponRenderer();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.INSTANCE), Category("Instance"), DescriptionAttribute("Starting Weapon ID")]
        public WeaponID WeaponID
        {
            get
            {
                return this._weaponID;
            }
            // Assigning an ID immediately replaces the renderer's weapon, as long as the ID
            // resolves to weapon info.
            set
            {
                this._weaponID = value;
                this.OnWeaponIDChanged();
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.INSTANCE), Category("Instance"), DescriptionAttribute("Is the weapon on the side")]
        public bool Sideways { get; set; }

        public override void Init()
        {
            base.Init();
            // The menu flag is set before the renderer's `Init`.
            this._weaponRenderer.InMenu = true;
            this._weaponRenderer.Init();
        }
        public override void Uninit()
        {
            base.Uninit();
            this._weaponRenderer.Uninit();
        }

        public override void Reset()
        {
            base.Reset();
            // The renderer is reset first and the weapon rebuilt afterwards, so a reset never
            // leaves the control without its configured weapon.
            this._weaponRenderer.Reset();
            this.OnWeaponIDChanged();
            // Sideways turns the weapon by π/2 radians, a quarter turn; otherwise the rotation is
            // set back to zero.
            if (Sideways)
            {
                this._weaponRenderer.Rotation = (float)Math.PI / 2;
            }
            else
            {
                this._weaponRenderer.Rotation = 0;
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            this._weaponRenderer.Tick(deltaTime);
        }

        public override void Render()
        {
            if (this.Visible)
            {
                // Editor-only preview. When nothing is assigned and weapons are preloaded, it
                // builds a weapon from the first entry of the manager's weapon table, so the
                // object is visible while laying out the menu.
                if (GameContextManager.Singleton.EditorMode && WeaponRenderer.Weapon == null && WeaponManager.Singleton.Preloaded)
                {
                    _weaponRenderer.Weapon = new Weapon(WeaponManager.Singleton.Weapons.FirstOrDefault().Value);
                }

                // Aligned rendering positions the weapon from the chosen horizontal and vertical
                // alignment. The other path draws it around its normal pivot.
                if (this.EnableAlignedRendering)
                {
                    _weaponRenderer.RenderAligned(Color.White, this.HorizontalAlignment, this.VerticalAlignment, this.GetRenderPriority());
                } else
                {
                    _weaponRenderer.Render(this.GetRenderPriority());
                }
            }
            base.Render();
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            // Shows the object's selection zone in the editor as a red box with alpha 192 out of
            // 255.
            Renderer.Singleton.DrawBox(this.GetSelectionZone(), Color.FromNonPremultiplied(255, 0, 0, 192), 0.0f);
        }


        public override Rectangle GetSelectionZone()
        {
            return base.GetSelectionZone();
        }


        public void OnWeaponIDChanged()
        {
            // If the ID does not resolve to weapon info, the weapon already on the renderer is
            // kept.
            WeaponInfo wInfo = WeaponID.GetWeaponInfo();
            if (wInfo != null)
            {
                _weaponRenderer.Weapon = new Weapon(wInfo);
            }
        }
    }
}
