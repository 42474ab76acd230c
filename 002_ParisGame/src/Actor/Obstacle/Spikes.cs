/*
 * Spikes deal damage taken from the game settings for the current difficulty, or none at all when
 * the SpikesHarmless code key is set.
 */
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Graphics.Animations;

using Paris.Engine.Audio;

using Paris.Game.Data;
using Paris.Game.HUD;

namespace Paris.Game.Actor.Obstacle {
    /// <summary>
    /// Spikes that damage anything touching them, depending on the difficulty setting.
    /// Has variable width.
    /// </summary>
    public class Spikes : FlatAnimatedExpandableObstacle {
        #region Constructors
        public Spikes() {

        }
        #endregion
        public override void Init() {
            base.Init();
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SpikesHarmless)) {
                // Nulling DamageInfo removes the damage data entirely rather than setting the
                // damage to zero.
                this.DamageInfo = null;
            }
            else {
                this.DamageInfo.Damage = GameSettings.Singleton.SpikeDamage.Get(GameInfo.Singleton.DifficultySetting);
            }
        }
    }
}
