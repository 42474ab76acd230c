/*
 * Draws a weapon and answers questions about its frames and hit boxes, choosing between two paths
 * by the weapon info's type. A CustomWeaponInfo draws itself and supplies its own texture, frame
 * rectangle, pivot and single attack box; any other info is drawn through an AnimatedObject2d
 * loaded from the info's animation set. Each state setter stores its value and forwards it to the
 * animator, so RefreshAnimator can push the full state back after re-initialising the animator for
 * a new weapon. Init should run before use, and assigning Weapon recomputes the scale and rebuilds
 * the animator.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Graphics.Animations;
using static Paris.Engine.Graphics.Renderer;
using Paris.Game.System;
using Paris.Game.System.Weapons;

namespace Paris.Game.Combat
{
    public class WeaponRenderer
    {
        private Weapon _weapon;

        private bool _paused;

        private bool _visible = true;

        private bool _horizontalFlipped;

        private bool _verticalFlipped;

        private Vector2 _position2D = Vector2.Zero;

        private float _rotation;

        private float _scale = 1f;

        /// <summary>
        /// One animator reused for every non-custom weapon assigned here; RefreshAnimator
        /// re-initialises it with each weapon's set.
        /// </summary>
        private AnimatedObject2d _weaponAnimator = new AnimatedObject2d();

        public Weapon Weapon
        {
            get
            {
                return this._weapon;
            }
            set
            {
                this._weapon = value;
                // SetScale reads InMenu at this moment, so InMenu must be set before the weapon
                // for the menu scale to apply.
                this.SetScale();
                this.RefreshAnimator();
            }
        }

        public bool InMenu { get; set; }

        public bool Paused
        {
            get
            {
                return this._paused;
            }
            set
            {
                this._paused = value;
                this._weaponAnimator.Paused = value;
            }
        }

        public bool Visible
        {
            get
            {
                return this._visible;
            }
            set
            {
                this._visible = value;
                this._weaponAnimator.Visible = value;
            }
        }

        public bool HorizontalFlipped
        {
            get
            {
                return this._horizontalFlipped;
            }
            set
            {
                this._horizontalFlipped = value;
                this._weaponAnimator.HorizontalFlipped = value;
            }
        }

        public bool VerticalFlipped
        {
            get
            {
                return this._verticalFlipped;
            }
            set
            {
                this._verticalFlipped = value;
                this._weaponAnimator.VerticalFlipped = value;
            }
        }

        public Vector2 Position2D
        {
            get
            {
                return this._position2D;
            }
            set
            {
                this._position2D = value;
                this._weaponAnimator.SetPosition(value);
            }
        }

        public float Rotation
        {
            get
            {
                return this._rotation;
            }
            set
            {
                this._rotation = value;
                this._weaponAnimator.Rotation = value;
            }
        }

        public int FrameHeight
        {
            get
            {
                if (this._weapon == null)
                {
                    return 0;
                }
                // Height comes from the info, not from the current animation frame.
                return this._weapon.Info.Height;
            }
        }

        public int BladeHeight
        {
            get
            {
                if (this._weapon == null)
                {
                    return 0;
                }
                // Uses frame 0 in local space, so the result is the frame's lower edge measured
                // from the pivot: a frame at Y -20 with height 32 gives 12.
                Microsoft.Xna.Framework.Rectangle frameRect = this.GetFrameRect(0, false);
                return frameRect.Height + frameRect.Y;
            }
        }

        public AnimatedObject2d WeaponAnimator
        {
            get
            {
                return this._weaponAnimator;
            }
        }

        public float Scale
        {
            get
            {
                return this._scale;
            }
        }

        public void Init()
        {
            // Starts the animator on the default weapon set; RefreshAnimator later swaps in each
            // weapon's own set.
            this._weaponAnimator.AnimationSetPath = WeaponManager.DEFAULT_WEAPON_ANIMATION_SET;
            this._weaponAnimator.Init();
        }

        public void Uninit()
        {
            this._weaponAnimator.Uninit();
        }

        public void Reset()
        {
            this._weaponAnimator.Reset();
            this.Paused = false;
            this.Visible = true;
            this.Rotation = 0f;
            this.HorizontalFlipped = false;
            this.VerticalFlipped = false;
            // Scale is recomputed rather than set to 1 so the menu and code-key rules still apply.
            this.SetScale();
        }

        private void SetScale()
        {
            // Menus always use scale 1; elsewhere the field is passed by ref to HasKey and stays 1
            // unless a value is written.
            this._scale = 1f;
            if (!this.InMenu)
            {
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.ScalePaladinWeapons, ref this._scale);
            }
            this._weaponAnimator.Scale = this._scale;
        }

        public int GetAttackBoxCount()
        {
            if (this._weapon != null)
            {
                // Custom weapons expose exactly one attack box, computed by the info from
                // position, facing and rotation; the index is ignored for them.
                if (this._weapon.Info is CustomWeaponInfo)
                {
                    return 1;
                }
                return this._weaponAnimator.GetAttackBoxCount();
            }
            return 0;
        }

        public Microsoft.Xna.Framework.Rectangle GetAttackBox(int index)
        {
            if (this._weapon != null)
            {
                if (this._weapon.Info is CustomWeaponInfo)
                {
                    return ((CustomWeaponInfo)this._weapon.Info).GetAttackBox(this.Position2D, this.HorizontalFlipped, this.Rotation);
                }
                return this._weaponAnimator.GetAttackBox(index);
            }
            // Without a weapon there are no boxes: the count is 0 and the box is an empty
            // rectangle.
            return Microsoft.Xna.Framework.Rectangle.Empty;
        }

        public void Tick(float deltaTime)
        {
            // A paused renderer does not advance animation time.
            if (!this.Paused)
            {
                this._weaponAnimator.Tick(deltaTime);
            }
        }

        public void RefreshAnimator()
        {
            // Hidden first so that a null or custom weapon leaves the animator invisible and only
            // the custom path draws.
            this._weaponAnimator.Visible = false;
            if (this._weapon != null)
            {
                WeaponInfo info = this._weapon.Info;
                if (!(info is CustomWeaponInfo))
                {
                    this._weaponAnimator.Visible = true;
                    this._weaponAnimator.AnimationSetPath = info.AnimatedObject;
                    // Init with the new set comes before the copies below, which push the cached
                    // pause, visibility, flips, position, rotation and scale onto the freshly
                    // loaded animator.
                    this._weaponAnimator.Init();
                    this._weaponAnimator.Paused = this._paused;
                    this._weaponAnimator.Visible = this._visible;
                    this._weaponAnimator.HorizontalFlipped = this._horizontalFlipped;
                    this._weaponAnimator.VerticalFlipped = this._verticalFlipped;
                    this._weaponAnimator.SetPosition(this._position2D);
                    this._weaponAnimator.Rotation = this._rotation;
                    this._weaponAnimator.Scale = this._scale;
                    ((BaseAnimationCollectionID)info.Animation).Source = this._weaponAnimator;
                    this._weaponAnimator.CurrentAnimationID = info.Animation.GetAnimID();
                }
            }
        }

        private int GetWeaponAnimatorTextureIndex(WeaponRenderMode mode)
        {
            // Normal maps to 0, Flash to 1, Contrast to 2 and any other mode to 0; animated
            // weapons use it as a texture index, custom ones as a 16-pixel column offset.
            switch (mode)
            {
                case WeaponRenderMode.Normal:
                    break;
                case WeaponRenderMode.Flash:
                    return 1;
                case WeaponRenderMode.Contrast:
                    return 2;
                default:
                    return 0;
            }
            return 0;
        }

        public void Render(float priority)
        {
            this.Render(Microsoft.Xna.Framework.Color.White, WeaponRenderMode.Normal, priority);
        }

        public void Render(Microsoft.Xna.Framework.Color color, WeaponRenderMode mode, float priority)
        {
            if (!this.Visible || this._weapon == null)
            {
                return;
            }
            // Custom weapons render themselves with the given colour and mode; animated ones draw
            // the current frame with the mode's texture index.
            CustomWeaponInfo info = this._weapon.Info as CustomWeaponInfo;
            if (info != null)
            {
                info.Render(this._position2D, this._horizontalFlipped, this._rotation, color, mode, priority);
                return;
            }
            this._weaponAnimator.Render(priority, this._weaponAnimator.CurrentAnimationID, this._weaponAnimator.CurrentFrameID, GetWeaponAnimatorTextureIndex(mode), color);
        }

        public void RenderAligned(Microsoft.Xna.Framework.Color color, Alignment horizontalAlignment, VerticalAlignment verticalAlignment, float priority)
        {
            // The original position is saved and restored after drawing, so the shift below is
            // temporary for both the field and the animator.
            Microsoft.Xna.Framework.Vector2 position2D = this.Position2D;
            Microsoft.Xna.Framework.Vector2 vector = this.Position2D;
            Microsoft.Xna.Framework.Rectangle frameRect = this.GetFrameRect(0, false);
            // Subtracting the frame's offset from the pivot puts the frame's top-left at the
            // original position; the switches then pull it left or up.
            vector -= new Microsoft.Xna.Framework.Vector2((float)frameRect.X, (float)frameRect.Y);
            // E.g. frame X -8, Y -16, width 16, height 32 with CENTER and BOTTOM: the pivot moves
            // by (8,16), then by (-8,-32), so the frame spans pos.X-8 to pos.X+8 and ends at
            // pos.Y.
            switch (horizontalAlignment)
            {
                case Alignment.RIGHT:
                    vector.X -= (float)frameRect.Width;
                    break;
                case Alignment.CENTER:
                    // Integer division, so an odd width shifts by the floor of half.
                    vector.X -= (float)(frameRect.Width / 2);
                    break;
                case Alignment.LEFT:
                    break;
            }
            switch (verticalAlignment)
            {
                case VerticalAlignment.BOTTOM:
                    vector.Y -= (float)frameRect.Height;
                    break;
                case VerticalAlignment.MIDDLE:
                    vector.Y -= (float)(frameRect.Height / 2);
                    break;
                case VerticalAlignment.TOP:
                    break;
            }
            this.Position2D = vector;
            this.Render(Microsoft.Xna.Framework.Color.White, WeaponRenderMode.Normal, priority);
            this.Position2D = position2D;
        }

        public Microsoft.Xna.Framework.Rectangle GetCurrentFrameRect(bool global = true)
        {
            int frameIndex = 0;
            // Custom weapons have a single frame, index 0; animated ones use the animator's
            // current frame.
            if (!(this._weapon.Info is CustomWeaponInfo))
            {
                frameIndex = this._weaponAnimator.CurrentFrameID;
            }
            return this.GetFrameRect(frameIndex, true);
        }

        public Microsoft.Xna.Framework.Rectangle GetFrameRect(int frameIndex, bool global = true)
        {
            if (this._weapon == null)
            {
                return Microsoft.Xna.Framework.Rectangle.Empty;
            }
            CustomWeaponInfo info = this._weapon.Info as CustomWeaponInfo;
            if (info != null)
            {
                Microsoft.Xna.Framework.Rectangle frameRect = info.FrameRect;
                Microsoft.Xna.Framework.Vector2 frameRelativePivot = info.FrameRelativePivot;
                // Places the pivot at the origin: pivot (4,20) on a 16x32 frame gives a local rect
                // at (-4,-20), which TransformBox then scales, rotates, flips and moves to
                // Position2D when global.
                frameRect.X = (int)-frameRelativePivot.X;
                frameRect.Y = (int)-frameRelativePivot.Y;
                return ParisMath.TransformBox(frameRect, (global ? this.Position2D : Microsoft.Xna.Framework.Vector2.Zero), this._scale, this.Rotation, this.HorizontalFlipped, this.VerticalFlipped);
            }
            // Animated frames are looked up in the animator's current animation.
            return this._weaponAnimator.GetFrameRect(this._weaponAnimator.CurrentAnimationID, frameIndex, global);
        }

        public bool GetDrawArguments(WeaponRenderMode mode, out float rotation, out Microsoft.Xna.Framework.Graphics.Texture2D texture, out Microsoft.Xna.Framework.Rectangle frameRect, out Microsoft.Xna.Framework.Vector2 frameOffset, out SpriteEffects spriteEffects)
        {
            // Defaults are assigned first, so when nothing is drawable callers get a null texture
            // and empty rectangle alongside false.
            rotation = this._rotation;
            texture = null;
            frameRect = Microsoft.Xna.Framework.Rectangle.Empty;
            frameOffset = Vector2.Zero;
            spriteEffects = SpriteEffects.None;
            if (!this.Visible || this._weapon == null)
            {
                return false;
            }
            CustomWeaponInfo info = this._weapon.Info as CustomWeaponInfo;
            if (info != null)
            {
                info.RefreshTextureForRender();
                texture = info.WeaponTexture;
                frameRect = info.FrameRect;
                // Selects the mode's column in the custom texture: Flash moves the source
                // rectangle 16 pixels right, Contrast 32.
                frameRect.X += GetWeaponAnimatorTextureIndex(mode) * 16;
                frameOffset = info.FrameRelativePivot;
                if (this._horizontalFlipped)
                {
                    spriteEffects |= SpriteEffects.FlipHorizontally;
                    frameOffset.X = (float)frameRect.Width - frameOffset.X;
                    rotation = -rotation;
                }
                if (this._verticalFlipped)
                {
                    spriteEffects |= SpriteEffects.FlipVertically;
                    frameOffset.Y = (float)frameRect.Height - frameOffset.Y;
                }
                // In XNA FlipHorizontally is 1 and FlipVertically is 2, so this yields the same
                // flags as the two steps above.
                spriteEffects = (SpriteEffects)((this._horizontalFlipped ? 1 : 0) | (this._verticalFlipped ? 2 : 0));
                return true;
            }
            // Animated weapons use the animator's own flip flags, which the setters keep equal to
            // the cached ones; rotation is passed by ref for the animation data to adjust.
            return this._weaponAnimator.AnimationData.GetDrawArguments(this._weaponAnimator.CurrentAnimationID, this._weaponAnimator.CurrentFrameID, GetWeaponAnimatorTextureIndex(mode), this._weaponAnimator.HorizontalFlipped, this._weaponAnimator.VerticalFlipped, ref rotation, out texture, out frameRect, out frameOffset, out spriteEffects);
        }
    }
}
