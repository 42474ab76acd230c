/*
 * Attaches a wings FX to the target for as long as the mod lasts. Apply spawns it linked to the
 * target and plays "Appear". Tick respawns it in "Idle" when the target has moved to another
 * scene. It also keeps the FX's flip in step with the target and swaps between the plain and blink
 * animation variants according to ShouldBlink. Starting a jump plays a flap. Remove deactivates
 * the FX and forgets it.
 */
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Scene;
using Paris.Engine.Effects;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Game.Actor;
using Paris.Game.System;
using Paris.Game.Effects;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    public class Wings : WingsMod
    {
        FX _wingsFX;
        /// <summary>
        /// Scene the current wings FX was spawned in; Tick compares it with the target's scene to
        /// detect a scene change.
        /// </summary>
        Scene2d _wingsFXParentScene;

        public Wings()
        {
            _statusEffect = PlayerStatus.StatusEffect.Wings;
        }

        /// <summary>
        /// Reports false; Apply and Tick spawn SpellApplyFXPath themselves as the wings.
        /// </summary>
        protected override bool SpellApplyFXOnceOnPlayer
        {
            get { return false; }
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Apply(Player player)
        {
            base.Apply(player);

            _wingsFX = GameObjectPoolManager.Singleton.SpawnObject<FX>(SpellApplyFXPath, Target.ChildAttachmentPosition);
            _wingsFX.Link = Target;
            _wingsFX.HorizontalFlipped = Target.HorizontalFlipped;
            _wingsFX.Animator.CurrentAnimationName = "Appear";
            _wingsFXParentScene = player.Scene;
        }

        public override void Remove()
        {
            base.Remove();

            if (_wingsFX != null)
            {
                _wingsFX.Active = false;
                _wingsFX = null;
                _wingsFXParentScene = null;
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // A scene change means a new FX in the target's new scene, starting directly in "Idle"
            // rather than replaying "Appear".
            if (Target != null && _wingsFXParentScene != Target.Scene)
            {
                _wingsFX = GameObjectPoolManager.Singleton.SpawnObject<FX>(SpellApplyFXPath, Target.ChildAttachmentPosition);
                _wingsFX.Link = Target;
                _wingsFX.HorizontalFlipped = Target.HorizontalFlipped;
                _wingsFX.Animator.CurrentAnimationName = "Idle";
                _wingsFXParentScene = Target.Scene;
            }

            if (_wingsFX != null)
            {
                _wingsFX.HorizontalFlipped = Target.HorizontalFlipped;

                string idleAnim = ShouldBlink ? "Idleblink" : "Idle";
                string otherAnim = ShouldBlink ? "Idle" : "Idleblink";

                // Returns to idle when any other animation (Appear, Flap) has finished, or at once
                // when the blink state flipped. Example: with ShouldBlink true, "Idle" switches to
                // "Idleblink" this frame, while a playing "Flap" is left to finish.
                if ((_wingsFX.Animator.Finished && _wingsFX.Animator.CurrentAnimationName != idleAnim) || (_wingsFX.Animator.CurrentAnimationName == otherAnim))
                    _wingsFX.Animator.CurrentAnimationName = idleAnim;

                // A flap already in the right variant is replayed from the start, so each new jump
                // restarts it.
                if (Target.HasStartedJump)
                {
                    string flapAnim = ShouldBlink ? "Flapblink" : "Flap";

                    if (_wingsFX.Animator.CurrentAnimationName == flapAnim)
                        _wingsFX.Animator.Replay();
                    else
                        _wingsFX.Animator.CurrentAnimationName = flapAnim;
                }
            }
        }
    }
}
