/*
 * Runs a background dragon silhouette that is drawn offset by camera parallax, jumps when
 * awakened, and then lands with a screen effect. Awaken starts the jump animation. When that
 * animation finishes, AnimationFinished hides the sprite and arms the landing. Tick then fires the
 * landing once, playing a sound, shaking the camera and hurting active players without damage.
 * Render places the sprite at its parallax position, and in editor mode it also draws a pulsing
 * translucent copy.
 */
using System;
using System.ComponentModel;

using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.GameObject;
using Paris.Engine.Scene;

using Paris.Game.Actor;

namespace Paris.Game.Actor
{
    public class DragonSilhouette : AnimatedGameObject
    {
        public const float SILHOUETTE_JUMP_DELAY = 0.8f;
        /// <summary>
        /// Seconds after the jump animation ends before the landing is forced.
        /// </summary>
        public const float SILHOUETTE_LANDING_DELAY = 2.0f;
        /// <summary>
        /// Horizontal distance between the parallax position and the camera centre that forces the
        /// landing early.
        /// </summary>
        public const float SILHOUETTE_LANDING_MAX_DISTANCE = 60f;
        /// <summary>
        /// Used as both the camera-shake length and the player hurt time.
        /// </summary>
        public const float SILHOUETTE_LANDING_DURATION = 1.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Object), Category("Sounds"), Description("")]
        public SoundID DragonLandSound { get; set; } = new SoundID("FoeDudyanosLand");

        private bool _jumped;
        /// <summary>
        /// Set once the landing has fired, so it happens only once per Reset.
        /// </summary>
        private bool _landed;
        private float _landingTimer;

        public DragonSilhouette() : base() 
        {
            // A factor of one makes the parallax offset zero, so the silhouette sits at its own
            // Position until this is changed.
            this.ParallaxFactor = Microsoft.Xna.Framework.Vector2.One;
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"),
            Description("Parallax factor")]
        public Microsoft.Xna.Framework.Vector2 ParallaxFactor { get; set; }

        public override void Init()
        {
            base.Init();
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        public override void Reset()
        {
            base.Reset();
        
            this.Animator.Visible = true;
            this.Animator.CurrentAnimationName = "Silhouette";

            this._jumped = false;
            this._landed = false;
            this._landingTimer = 0f;
        }

        public override void AnimationFinished()
        {
            base.AnimationFinished();

            var animName = this.Animator.CurrentAnimationName;

            switch (animName)
            {
                case "Silhouettejump":
                    {
                        // Only the first finish while visible arms the landing, because hiding the
                        // sprite makes any repeat finish do nothing.
                        if (this.Animator.Visible)
                        {
                            this.Animator.Visible = false;

                            this._jumped = true;
                            this._landed = false;
                        }
                        break;
                    }
            }
        }

        public Microsoft.Xna.Framework.Vector3 GetParallaxPosition(GameCamera2d camera)
        {
            // Adds the camera position scaled by one minus the factor; e.g. factor (0.5, 1) with
            // the camera at (200, 100) shifts the sprite by (100, 0).
            return this.Position + camera.Position * new Microsoft.Xna.Framework.Vector3(1f - this.ParallaxFactor.X,  1f - this.ParallaxFactor.Y, 0);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            var camera = Scene2d.Active.CurrentCamera;
            var parallaxPos = this.GetParallaxPosition(camera);

            if (this._jumped && !this._landed)
            {
                this._landingTimer += deltaTime;

                var cameraCenterPos = camera.CenterPos;
                float landingOffset = Math.Abs(parallaxPos.X - cameraCenterPos.X);

                // Whichever comes first, the timeout or the drift from the camera centre, triggers
                // the landing.
                if (this._landingTimer >= DragonSilhouette.SILHOUETTE_LANDING_DELAY || landingOffset >= SILHOUETTE_LANDING_MAX_DISTANCE)
                {
                    AudioManager.Singleton.PlaySound(this.DragonLandSound);
                    Scene2d.Active.ApplyGeneralCameraShake(new Microsoft.Xna.Framework.Vector2(4f, 4f), SILHOUETTE_LANDING_DURATION);

                    var actors = Scene2d.Active.GetGameObjectsOfType<Player>();

                    foreach (var actor in actors)
                    {
                        // Inactive player objects are skipped.
                        if (actor.IsActivePlayerObject)
                            actor.HurtWithoutDamage(SILHOUETTE_LANDING_DURATION);
                    }

                    this._landed = true;
                }
            }
        }

        public override void Render()
        {
            // In game, the parallax position must be set before base.Render draws the sprite.
            if (!ContextManager.Singleton.EditorMode) {
                this.Animator.SetPosition(this.GetParallaxPosition(Scene2d.Active.CurrentCamera));
            }
        
            base.Render();

            if (ContextManager.Singleton.EditorMode)
            {
                this.Animator.SetPosition(this.GetParallaxPosition(Scene2d.Active.CurrentCamera));
                // Alpha swings between 184 and 232 as the sine of running time varies.
                this.Animator.Render(this.GetRenderPriority(), this.Animator.CurrentAnimationID, this.Animator.CurrentFrameID, 
                    0, 
                    new Microsoft.Xna.Framework.Color(255, 255, 255, 208 + (int)(Math.Sin(DateHelper.GetRunningTime() * 4) * 24)));
                // Puts the animator back on the unshifted Position after the editor preview draw.
                this.Animator.SetPosition(this.Position);
            }

        }

        public void Awaken()
        {
            // The landing follows from AnimationFinished once this animation ends.
            this.Animator.CurrentAnimationName = "Silhouettejump";
        }

    }


}
