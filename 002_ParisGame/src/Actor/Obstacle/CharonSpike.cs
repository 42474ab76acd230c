/*
 * Drives a spike obstacle through a fixed animation cycle: it appears, plays its attack once, then
 * pauses itself and waits until outside code resumes it through RestartAttack or ends it through
 * FinalAttack. While it waits, Tick only watches for the pause to be lifted, and once the
 * disappear animation finishes the object deactivates.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Scene;

namespace Paris.Game.Actor.Obstacle
{
    public class CharonSpike : Obstacle
    {
        public override bool HasDynamicBoxes => true;
        public bool WaitingForBossToUnpause { get; private set; }
        public override void Init()
        {
            base.Init();

            // With the SpikesHarmless code key set, DamageInfo is dropped entirely instead of
            // taking the Damage value.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SpikesHarmless))
            {
                DamageInfo = null;
                return;
            }

            DamageInfo.Damage = Damage;
        }

        public override void Reset()
        {
            base.Reset();

            PlayAnimation("BoatPainAppear");
            WaitingForBossToUnpause = false;
        }

        public void RestartAttack()
        {
            Animator.Paused = false;
            PlayAnimation("BoatPain");
        }

        public void FinalAttack()
        {
            // Ignored while the disappear animation is already playing, so repeated calls do not
            // restart it.
            if(Animator.CurrentAnimationName != "BoatPainDisappear")
            {
                Animator.Paused = false;
                PlayAnimation("BoatPainDisappear");
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Clearing Paused, which RestartAttack and FinalAttack do, ends the wait on the next
            // Tick.
            if(WaitingForBossToUnpause)
            {
                if(!Animator.Paused)
                {
                    WaitingForBossToUnpause = false;
                }
                return;
            }

            if(Animator.Finished)
            {
                if(Animator.CurrentAnimationName == "BoatPainAppear")
                {
                    PlayAnimation("BoatPain");
                }
                else if(Animator.CurrentAnimationName == "BoatPain")
                {
                    // After each attack the animation is paused and the spike waits.
                    Animator.Paused = true;
                    WaitingForBossToUnpause = true;
                }
                else if(Animator.CurrentAnimationName == "BoatPainDisappear")
                {
                    Active = false;
                }
            }
        }
    }
}
