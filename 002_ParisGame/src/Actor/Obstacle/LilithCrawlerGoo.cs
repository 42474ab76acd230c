/*
 * Models a goo that hinders the movement of players it hits. Each attack outcome on a Player
 * registers the goo as hindering that player, while every Tick removes it again from the first
 * Paladin and first Squire in the active scene, so the effect lasts only as long as hits keep
 * re-adding it between ticks. Deactivate plays the end animation and Tick turns the goo inactive
 * once it finishes, which also clears the hindrance.
 */
using System.Linq;
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Graphics;

using Paris;
using Paris.Engine;
using Paris.Engine.Scene;
using Paris.Engine.Graphics;

using Paris.Game.Combat; 

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// Goo that Lilith shoot at the player.
    /// </summary>
    public class LilithCrawlerGoo : Obstacle
    {
        /// <summary>
        /// Set by Deactivate and cleared by Reset; while true, Tick waits for the end animation to
        /// finish.
        /// </summary>
        private bool _isDeactivating;

        public override void Reset()
        {
            base.Reset();
            _isDeactivating = false;
        }

        public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
            base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);

            if (victim is Player)
            {
                (victim as Player).AddEntityHinderingMovement(this);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Runs every tick, not only on deactivation, so a player stays hindered only until the
            // next tick.
            RemoveHinderEffectOnPlayers();

            if (_isDeactivating && Animator.Finished)
            {
                Active = false;
            }
        }

        private void RemoveHinderEffectOnPlayers()
        {
            // Only the first Paladin and first Squire found are cleared.
            Paladin playerPaladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();
            if (playerPaladin != null)
            {
                playerPaladin.RemoveEntityHinderingMovement(this);
            }
            
            Squire playerSquire = Scene2d.Active.GetGameObjectsOfType<Squire>().FirstOrDefault();
            if (playerSquire != null)
            {
                playerSquire.RemoveEntityHinderingMovement(this);
            }
        }

        public override bool Active
        {
            get
            {
                return base.Active;
            }
            set
            {
                // Cleanup happens only on an active-to-inactive change, not when already inactive.
                if (base.Active && (!value))
                {
                    RemoveHinderEffectOnPlayers();
                }

                base.Active = value;
            }
        }

        public void Deactivate()
        {
            _isDeactivating = true;
            PlayAnimation("Gooend", false, 1);
        }
    }
}
