/*
 * A projectile that, once it hits something, moves to an extra Exploded state instead of the usual
 * post-hit state. That state plays a smoke animation and sound, lingers for ExplodedDuration
 * seconds, and then kills the object. It is not destroyed for leaving the scene.
 */
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.System.FSM;

namespace Paris.Game.Actor.Projectiles {
    public class LilithSmokeProjectile : EnemyProjectile {
        protected enum LilithSmokeProjectileStates {
            /// <summary>
            /// The value 3 is returned as PostHitState. AddStates appends StateExploded after the
            /// base states, so this value has to line up with that state's position in the FSM.
            /// </summary>
            Exploded = 3,
            End
        }

        #region Editor Attributes
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Sounds")]
        [global::System.ComponentModel.Description("")]
        public SoundID SmokeCloudSound { get; set; } = new SoundID();
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("")]
        public float ExplodedDuration { get; set; } = 3;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("")]
        public AnimationID ExplodedAnimation { get; set; } = new AnimationID();
        #endregion


        protected override bool ShouldDestroyOutsideScene => false;

        /// <summary>
        /// After a hit, the FSM is sent to the Exploded state rather than the base post-hit state.
        /// </summary>
        protected override byte PostHitState => (byte)LilithSmokeProjectileStates.Exploded;

        public override void Init() {
            base.Init();
            // Binds the animation ID to this object's animator, so the PlayAnimation call in
            // StateExploded resolves against it.
            ExplodedAnimation.Source = Animator;
        }

        #region States
        protected override void AddStates() {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateExploded));
        }

        public void StateExploded(FSM.StateStep stateStep, float deltaTime) {
            switch (stateStep) {
                case FSM.StateStep.Start:
                    // On entering the explosion the attack ID is set to int.MinValue, provided
                    // _damageInfo exists.
                    if (_damageInfo != null)
                        _damageInfo.AttackID = int.MinValue;
                    this.PlayAnimation(ExplodedAnimation.ID);
                    // The inherited death timer becomes the linger time. With the default of 3,
                    // the cloud is killed on the first update at which 3 s of accumulated
                    // deltaTime has passed.
                    _deathTimer = ExplodedDuration;
                    AudioManager.Singleton.PlaySound(SmokeCloudSound);
                    break;
                case FSM.StateStep.Update:
                    _deathTimer -= deltaTime;
                    if (_deathTimer <= 0) {
                        Kill();
                    }

                    break;
            }
        }
        #endregion
    }
}
