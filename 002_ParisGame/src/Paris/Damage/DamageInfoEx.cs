/*
 * Extends the engine's DamageInfo with the game's combat details: weapon type, hurt time, parry,
 * block and shield rules, and the objects that blocked the hit. The main constructor fills game
 * defaults from the settings singletons. The copy constructor duplicates every field, and Reset
 * clears only the block and parry state of a hit.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Combat;
using Paris.Engine;
using Paris.Engine.Data;
using Paris.Game;
using Paris.Game.Data;
using Paris.Game.System;

namespace Paris.Damage
{
    public class DamageInfoEx : DamageInfo
    {
        #region Members
        public WeaponType DamageType { get; set; }
        public float HurtDuration { get; set; }
        public GameObject2d IsParryFor { get; set; }
        /// <summary>
        /// A hit counts as a parry exactly when it names the object it parries for.
        /// </summary>
        public bool IsParry { get => IsParryFor != null; }
        public bool CanBeBlocked { get; set; }
        public bool IgnoresSpecialBlock { get; set; }
        public bool TreatShieldAsVulnerability { get; set; }
        public List<GameObject2d> WasBlockedBy { get; private set; }
        public bool IsDownAttack { get; set; }
        public bool DisableHitFreeze { get; set; }
        #endregion
        #region C'tor
        public DamageInfoEx() : this(null, 0, WeaponType.None) { }
        public DamageInfoEx(GameObject2d owner, float dmg, WeaponType weaponType ) : base(owner, dmg, 0)
        {
            WasBlockedBy = new List<GameObject2d>();
            DamageType = weaponType;
            // Hurt time is the engine's attack freeze plus a fixed 0.116666, so a freeze of 0.1
            // gives 0.216666.
            HurtDuration = EngineSettings.Singleton.AttackFreezeDuration + 0.116666f;
            IsParryFor = null;
            CanBeBlocked = true;
            IgnoresSpecialBlock = false;
            TreatShieldAsVulnerability = false;
            IsDownAttack = false;
            DisableHitFreeze = false;
            PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;
        }
        public DamageInfoEx(DamageInfoEx other) : base(other)
        {
            // A new list is made so that blocks recorded on the copy do not change the source's
            // list.
            WasBlockedBy = new List<GameObject2d>(other.WasBlockedBy);
            DamageType = other.DamageType;
            HurtDuration = other.HurtDuration;
            IsParryFor = other.IsParryFor;
            CanBeBlocked = other.CanBeBlocked;
            IgnoresSpecialBlock = other.IgnoresSpecialBlock;
            TreatShieldAsVulnerability = other.TreatShieldAsVulnerability;
            IsDownAttack = other.IsDownAttack;
            DisableHitFreeze = other.DisableHitFreeze;
        }
        #endregion
        #region Helpers
        /// <summary>
        /// DamageType, CanBeBlocked and the other settings survive a Reset.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            WasBlockedBy.Clear();
            IsParryFor = null;
        }

        #endregion
    }
}
