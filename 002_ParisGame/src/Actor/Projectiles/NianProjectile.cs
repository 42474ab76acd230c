/*
 * A projectile whose idle behaviour depends on CurrentPurpose. A thrown-up projectile is
 * deactivated once its Y goes below 0. A falling one starts with no collision mask and switches to
 * playfield collision once it passes Y 100. Every reset returns the purpose to None, under which
 * idle adds nothing, and clears the collision mask. Shields are treated as a vulnerable spot for
 * its attacks.
 */
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.System;
using Paris.Game.System;
using Paris.System.FSM;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Scene;

namespace Paris.Game.Actor.Projectiles {
    public class NianProjectile : EnemyProjectile {
        public enum Purpose {
            None,
            ThrowUpwards,
            Fall
        }

        /// <summary>
        /// Whoever spawns the projectile must set this after Reset, since Reset overwrites it with
        /// None.
        /// </summary>
        public Purpose CurrentPurpose { get; set; }

        public NianProjectile() {
        }

        public override void Init() {
            base.Init();
            // Hits on a shield are treated as hits on a vulnerable spot.
            _damageInfo.TreatShieldAsVulnerability = true;
        }

        public override void Uninit() {
            base.Uninit();
        }

        public override void Reset() {
            base.Reset();
            CurrentPurpose = Purpose.None;

            if (BodyComponent != null) {
                // Clearing the mask on every reuse is what the Fall purpose relies on when it
                // later switches to playfield collision.
                BodyComponent.CollisionMask = CollisionFlag.None;
            }
        }

        public override void Tick(float deltaTime) {
            base.Tick(deltaTime);
        }

        public override void Render() {
            base.Render();
        }

        public override void RenderDebug() {
            base.RenderDebug();
        }

        public override void RenderEditor() {
            base.RenderEditor();
        }

        #region States

        public override void StateIdle(FSM.StateStep stateStep, float deltaTime) {
            base.StateIdle(stateStep, deltaTime);
            switch (stateStep) {
                case FSM.StateStep.Start:
                    break;
                case FSM.StateStep.Update:
                    switch (CurrentPurpose) {
                        case Purpose.ThrowUpwards:
                            // The object is deactivated by setting Active to false, not by calling
                            // Kill.
                            if (Position.Y < 0) {
                                Active = false;
                            }
                            break;
                        case Purpose.Fall:
                            // The mask check makes this switch happen once. A projectile dropped
                            // from Y −50 keeps no collision mask until its Y exceeds 100, and only
                            // then gets playfield collision.
                            if (Position.Y > 100 && BodyComponent.CollisionMask == CollisionFlag.None) {
                                BodyComponent.CollisionMask = CollisionFlag.Playfield;
                            }

                            break;
                    }
                    break;
            }
        }

        public override void StateDead(FSM.StateStep stateStep, float deltaTime) {
            base.StateDead(stateStep, deltaTime);
            switch (stateStep) {
                case FSM.StateStep.Start:
                    break;
                case FSM.StateStep.Update:
                    break;
                case FSM.StateStep.End:
                    break;
                case FSM.StateStep.Done:
                    break;
                case FSM.StateStep.Cleanup:
                    break;
            }
        }
        #endregion
    }
}
