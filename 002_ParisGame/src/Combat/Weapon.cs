/*
 * Tracks one weapon's durability and broken state and turns losses, healing and breaks into
 * effects. Durability is clamped between zero and a maximum built from the weapon info plus a
 * code-key bonus, and spirit burden, depletion and display colour are derived from it. Loss, heal
 * and break mark the player's equipped weapons dirty when a player is given and record the latest
 * event in a static field; a break can also cast the info's spell and spawn pooled effects with a
 * sound. The recorder's authority flag blocks loss and healing and changes which breaks repeat or
 * show effects.
 */
using Microsoft.Xna.Framework;
using Paris.Game.Actor;
using Paris.Game.System;
using Paris.Game.Recorder;
using Paris.Engine.GameObject;
using Paris.Engine.Scene;
using Paris.Engine.Audio;
using System;

namespace Paris.Game.Combat
{
    public class Weapon
    {
        public enum WeaponEventType
        {
            None,
            DurabilityLoss,
            BreakFromDurabilityLoss,
            BreakToCastSpell,
            BreakFromThrown,
            DurabilityHealed
        }

        public enum WeaponBreakType
        {
            None,
            DurabilityLoss,
            SpellCast,
            Thrown
        }

        private int _durability;

        public bool IsAvailable { get; set; } = true;

        public WeaponInfo Info { get; }

        /// <summary>
        /// Static, so it holds the most recent event of any weapon, not of this one.
        /// </summary>
        public static WeaponEventType LastWeaponEvent { get; set; }

        public int Durability
        {
            get
            {
                return this._durability;
            }
            set
            {
                // Overshooting losses stop at 0 and heals stop at the maximum.
                this._durability = ParisMath.Clamp(value, 0, this.MaxDurability);
            }
        }

        public int MaxDurability
        {
            get
            {
                int result = 0;
                // result starts at 0, so without a value from HasKey the maximum is just
                // Info.Durability; Info.Durability 20 with a key value of 2 gives 20 + 2*10 = 40.
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.Durability, ref result);
                if (this.Info == null)
                {
                    return 0;
                }
                return this.Info.Durability + result * 10;
            }
        }

        public int SpiritBurden
        {
            get
            {
                if (this.Info.IsUltimate)
                {
                    return 0;
                }
                float attributesFactor = 1f;
                // The factor starts at 1; durability 30 with factor 1.5 gives (50+30)*1.5 = 120,
                // truncated by the int cast.
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.Burden, ref attributesFactor);
                return (int)((float)(50 + this.Durability) * attributesFactor);
            }
        }

        public bool HasLostAllDurability
        {
            get
            {
                if (this.MaxDurability <= 0)
                {
                    return false;
                }
                return this._durability == 0;
            }
        }

        public bool IsBroken { get; private set; }

        public Microsoft.Xna.Framework.Color DurabilityColor
        {
            get
            {
                // Checked first, so a weapon whose maximum is 4 or less shows orange even when
                // full.
                if (this.Durability <= 4)
                {
                    return PanzerPaladinColors.Orange;
                }
                if (this.Durability < this.MaxDurability)
                {
                    return PanzerPaladinColors.Yellow;
                }
                return PanzerPaladinColors.LightBlue;
            }
        }

        public Weapon(WeaponInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            this.Info = info;
            this.Reset();
        }

        public void Reset()
        {
            this.IsBroken = false;
            // MaxDurability is read at reset time, so changes to the durability key only take
            // effect on the next Reset.
            this.Durability = this.MaxDurability;
            this.IsAvailable = true;
        }

        /// <summary>
        /// Returns true only when durability reached zero; with recorder authority or no maximum
        /// nothing changes and false is returned.
        /// </summary>
        public bool ApplyDurabilityLoss(Paris.Game.Actor.Player owner, int durabilityCost)
        {
            if (RecorderManager.Singleton.HasAuthority)
            {
                return false;
            }
            if (this.MaxDurability <= 0)
            {
                return false;
            }
            // Math.Round defaults to round-half-to-even: cost 3 at factor 1.5 gives 4.5, which
            // becomes 4.
            this.Durability -= (int)Math.Round((double)((float)durabilityCost * owner.GetDurabilityLossFactor()));
            Weapon.LastWeaponEvent = WeaponEventType.DurabilityLoss;
            owner.Inventory.EquippedWeapons.Dirty();
            return this.HasLostAllDurability;
        }

        public void HealDurability(Paris.Game.Actor.Player owner, int amount)
        {
            if (RecorderManager.Singleton.HasAuthority)
            {
                return;
            }
            this.Durability += amount;
            Weapon.LastWeaponEvent = WeaponEventType.DurabilityHealed;
            owner.Inventory.EquippedWeapons.Dirty();
            owner.OnCurrentWeaponHealed();
        }

        /// <summary>
        /// With breakWeapon false only the spell cast step runs.
        /// </summary>
        public void Break(Paris.Game.Actor.Player instigator, Microsoft.Xna.Framework.Vector2 pos, WeaponBreakType breakType, bool breakWeapon = true)
        {
            if (breakWeapon)
            {
                // A broken weapon is not broken again unless the recorder has authority.
                if (this.IsBroken && !RecorderManager.Singleton.HasAuthority)
                {
                    return;
                }
                this.Durability = 0;
                // None leaves LastWeaponEvent unchanged.
                switch (breakType)
                {
                    case WeaponBreakType.SpellCast:
                        Weapon.LastWeaponEvent = WeaponEventType.BreakToCastSpell;
                        break;
                    case WeaponBreakType.DurabilityLoss:
                        Weapon.LastWeaponEvent = WeaponEventType.BreakFromDurabilityLoss;
                        break;
                    case WeaponBreakType.Thrown:
                        Weapon.LastWeaponEvent = WeaponEventType.BreakFromThrown;
                        break;
                }
                if (instigator != null)
                {
                    instigator.Inventory.EquippedWeapons.Dirty();
                }
                this.IsBroken = true;
            }
            bool shouldPlayWeaponBreakSound = true;
            // For spell breaks the spell's result decides whether the break sound plays.
            if (breakType == WeaponBreakType.SpellCast && instigator != null)
            {
                shouldPlayWeaponBreakSound = this.Info.CastSpell(instigator);
            }
            // Effects are skipped only for durability-loss breaks under recorder authority.
            if (breakWeapon && (!RecorderManager.Singleton.HasAuthority || breakType != WeaponBreakType.DurabilityLoss))
            {
                this.SpawnWeaponBreakFX(pos, shouldPlayWeaponBreakSound);
            }
        }

        public void SpawnWeaponBreakFX(Microsoft.Xna.Framework.Vector2 pos, bool shouldPlayWeaponBreakSound)
        {
            if (shouldPlayWeaponBreakSound)
            {
                AudioManager.Singleton.PlaySound(this.Info.BreakSound, -1);
            }
            // Spawns three pooled effects at the point lifted into 3D, then sets a short dramatic
            // pause on the active scene.
            GameObjectPoolManager.Singleton.SpawnObject("FX\\WeaponBreakVFX", ParisMath.ToVector3(pos), true, true);
            GameObjectPoolManager.Singleton.SpawnObject("FX\\WispSpawnFX", ParisMath.ToVector3(pos), true, true);
            GameObjectPoolManager.Singleton.SpawnObject("FX\\WispFX", ParisMath.ToVector3(pos), true, true);
            Scene2d.Active.DramaticPauseDuration = 0.08f;
        }

        public Weapon Clone()
        {
            // Shallow copy: the clone shares the same WeaponInfo.
            return (Weapon)this.MemberwiseClone();
        }
    }
}
