using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Game;
using Paris.Game.Data;

namespace Paris.Combat
{
    /// <summary>
    /// Encapsulates a single pushback instance
    /// </summary>
    public class PushbackEx : Pushback
    {
        /// <summary>
        /// Applies the cheat multiplier first, then the blocked multiplier; both scale the impulse
        /// the base set.
        /// </summary>
        public override void InitializePushback(DamageInfo attackInfo, Vector3 normal)
        {
            base.InitializePushback(attackInfo, normal);
            float pushBackMultiplier = 1f;
            if (GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.Pushback, ref pushBackMultiplier))
            {
                this._impulse *= pushBackMultiplier;
            }

            //in case of a block apply some pushback to the enemy to keep him out of you
            if ((attackInfo as DamageInfoEx).WasBlockedBy.Contains((GameObject2d)_owner))
            {
                _impulse *= GameSettings.Singleton.AttackBlockedPushbackMultiplier;
            }
        }
    }
}
