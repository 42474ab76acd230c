/*
 * Extends the ghost with two extra animators drawn over the body: a weapon overlay and a hand
 * overlay. Init builds both, plus a class-wide table that maps each body animation to a matching
 * "<name>hand" animation. ReadRecorder reads weapon visibility and packet after the base ghost
 * data, then a version 5+ field for the first player's save. Render draws the body, then the
 * weapon at the body's "Weapon" anchor, then the hand in step with the body's frame.
 */
using Microsoft.Xna.Framework;
using Paris.Game.Recorder;
using System.Collections.Generic;
using System.IO;
using Paris.Engine.Graphics.Animations;
using Paris.Engine;
using Paris.Engine.System;
using Paris.Game.System;

namespace Paris.Game.Actor
{
    public class PaladinGhost : Ghost
    {
        public AnimatedObject2d _weaponAnimator = new AnimatedObject2d();
        AnimatedObject2d _handAnimator = new AnimatedObject2d();

        AnimationTextureID _weaponPalette;
        /// <summary>
        /// Static, so it is filled only once, by the first instance to run Init, and every later
        /// instance reuses that mapping.
        /// </summary>
        static Dictionary<string, int> _handAnimationsByBodyAnimation;

        public override void Init()
        {
            base.Init();

            _handAnimator.AnimationSetPath = AnimationSet;
            _handAnimator.Init();

            _weaponAnimator.AnimationSetPath = WeaponManager.DEFAULT_WEAPON_ANIMATION_SET;
            _weaponAnimator.Init();
            _weaponAnimator.Visible = false;

            _weaponPalette = new AnimationTextureID("WeaponsTextureContrast");
            _weaponPalette.Source = _weaponAnimator;

            if (_handAnimationsByBodyAnimation == null)
            {
                _handAnimationsByBodyAnimation = new Dictionary<string, int>();

                // For example, a body animation "attack" gets an entry only if the hand set also
                // holds "attackhand".
                foreach (var animation in _handAnimator.AnimationData.Animations)
                {
                    var animationHandName = animation.Name + "hand";

                    int animationHandID;
                    if (_handAnimator.TryGetAnimationByName(animationHandName, out animationHandID))
                    {
                        _handAnimationsByBodyAnimation[animation.Name] = animationHandID;
                    }
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Runs after base.Reset, so the hand copies the palette the ghost just picked for the
            // body.
            _handAnimator.CurrentAnimationTextureID = this.Animator.CurrentAnimationTextureID;
            _weaponAnimator.CurrentAnimationTextureID = _weaponPalette.GetTextureID();
        }

        public override void ReadRecorder(int version, BinaryReader reader)
        {
            base.ReadRecorder(version, reader);

            // These reads follow the base ghost data and must keep this order to match the
            // recorded stream.
            _weaponAnimator.Visible = reader.ReadBoolean();

            if (_weaponAnimator.Visible)
            {
                _weaponAnimator.ReadPacket(reader);
            }

            // For versions below 5 nothing more is read; from version 5 on, a flag byte gates
            // whether the burden value follows.
            if (version >= 5 && reader.ReadBoolean())
                ((SaveGame)PlayerManager.Singleton.Players[0].Save).Inventory.RecordedCurrentSpiritBurden = reader.ReadInt32();
        }

        protected override void RemoveAudioMessage()
        {
            base.RemoveAudioMessage();
            _weaponAnimator.AudioMessageEnabled = false;
        }

        Vector3 GetWeaponPosition()
        {
            return GetWeaponPositionOrDefault(Vector3.Zero);
        }

        Vector3 GetWeaponPositionOrDefault(Vector3 defaultPosition)
        {
            Vector2 point = Vector2.Zero;
            // Falls back to the given default, Vector3.Zero from GetWeaponPosition, when the
            // body's animator has no "Weapon" anchor.
            if (Animator.TryGetAnchorPointByName("Weapon", ref point))
            {
                return point.ToVector3();
            }

            return defaultPosition;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _handAnimator.Tick(deltaTime);
        }

        public override void Render()
        {
            if (!InCurrentLevel)
                return;

            base.Render();
            if (_weaponAnimator.Visible)
            {
                _weaponAnimator.AnimColor = AnimationColor;
                _weaponAnimator.SetPosition(GetWeaponPosition());
                _weaponAnimator.Render(this.GetRenderPriority());
            }

            int handAnimationID;
            // Body animations without a hand counterpart draw no hand; the frame ID is copied so
            // hand and body stay in step.
            if (_handAnimationsByBodyAnimation.TryGetValue(this.Animator.CurrentAnimationName, out handAnimationID))
            {
                _handAnimator.CurrentAnimationID = handAnimationID;
                _handAnimator.HorizontalFlipped = this.Animator.HorizontalFlipped;
                _handAnimator.SetPosition(Position + this.AnimationOffset);
                _handAnimator.CurrentFrameID = this.Animator.CurrentFrameID;
                _handAnimator.Render(this.GetRenderPriority());
            }
        }
    }
}
