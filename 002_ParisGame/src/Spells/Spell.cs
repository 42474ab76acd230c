/*
 * Base for spells applied to a player. Apply records Paladin spell casts for the Wizard
 * achievement, spawns the optional apply effect linked to the player, attaches the spell to that
 * player through the Target setter and plays ApplySound. Remove detaches the spell and shuts the
 * effect down. Target's setter keeps the player's active-spell list and this object's Scene in
 * step with the current target.
 */
using System;
using System.Xml.Serialization;

using Paris.Engine;
using Paris.Engine.Messaging;
using Paris.Engine.Scene;
using Paris.Engine.Audio;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor;
using Paris.Game.System;

using ComponentStuff = System.ComponentModel;
using System.ComponentModel;
using Paris.Game.Progression;
using Paris.Game.Data;
using Paris.Game.Recorder;
using static Paris.Engine.GameObjectAttributes;

namespace Paris.Game.Spells
{
    public abstract class Spell : GameObject2d
    {
        #region Enums
        /// <summary>
        /// Each value before Count is a bit position in the save's PaladinSpellTypesCast mask.
        /// </summary>
        public enum PaladinSpellType
        {
            Absorb,
            AttackUp,
            Beam,
            Blessing,
            Burst,
            DefenseUp,
            Deflect,
            DurabilityUp,
            HealSmall,
            HealMedium,
            HealLarge,
            HealFull,
            Thunder,
            Wings,

            Count,  // Not a spell. Indicates count max.
            None    // Not a spell. Indicates this spell is NOT to be obtained via the Paladin.
        }
        #endregion // Enums

        #region Properties
        #region Private Vars
        private string _spellName = "";

        private LocID _spellNameID = new LocID();
        #endregion // Private Vars

        [ActorPath("FX", typeof(Paris.Engine.Graphics.ParticleFX)), GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("The effect to spawn over the player when this spell is applied.")]
        public string SpellApplyFXPath { get; set; } = "";

        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("If this spell is cast by the Paladin by breaking a " +
            "weapon, set the proper value for Achievements.")]
        public PaladinSpellType PaladinSpell { get; set; } = PaladinSpellType.None;

        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Sounds"), ComponentStuff.Description("")]
        public SoundID ApplySound { get; set; } = new SoundID();

        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Sounds"), ComponentStuff.Description("")]
        public bool PlayWeaponBreakSound { get; set; } = true;

        [Category("Class"), Description("Spell Name"), GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        public string SpellName
        {
            get { return _spellName; }
            set
            {
                _spellName = value;
                // Keeps the localisation ID in step with the name; for example, "Heal" gives
                // "splHeal".
                _spellNameID.ID = "spl" + _spellName;
            }
        }
        #endregion // Properties

        #region Properties: Non-serialized
        [Browsable(false)]
        public string ID
        {
            get { return SpellName; }
        }

        [Browsable(false)]
        public LocID SpellNameLocID
        {
            get { return _spellNameID; }
        }

        /// <summary>
        /// Permanent spells survive another PlayerMod's same-stat cancel.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public bool IsPermanent { get; set; }

        /// <summary>
        /// Subclasses can return false to skip spawning the apply effect.
        /// </summary>
        protected virtual bool SpellApplyFXOnceOnPlayer
        {
            get { return true; }
        }
        #endregion // Properties: Non-serialized

        private Player _target;
        private GameObject2d _fxApplied;
        protected Player Target
        {
            get { return _target; }

            // Switching targets first unregisters from the old player and clears Scene, then
            // registers with the new player and adopts its Scene; null just detaches.
            private set
            {
                if (_target != null)
                {
                    _target.RemoveActiveSpell(this);
                    Scene = null;
                }
                _target = value;
                if (_target != null)
                {
                    _target.AddActiveSpell(this);
                    Scene = _target.Scene;
                }
            }
        }

        public override void Init()
        {
            base.Init();

            if (!String.IsNullOrEmpty(SpellApplyFXPath))
            {
                // Reserves one pooled instance of the apply effect.
                GameObjectPoolManager.Singleton.AddPool(SpellApplyFXPath, 1);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
        }

        public virtual void Apply(Player player)
        {
            // Casts are recorded only for a Paladin with a save and a spell type set, and only
            // while the recorder lacks authority.
            if (player is Paladin && PaladinSpell != Spell.PaladinSpellType.None
                && !RecorderManager.Singleton.HasAuthority // Cosmetic spell xfer not detected by replays!
                && player.CurrentSave != null) // Achievements should be recorded when all players here are replays, and can NEVER be recorded during demos!
            {
                // Setting the same bit again changes nothing, so repeat casts of one type are not
                // counted twice; for example, Thunder sets bit 12, value 4096.
                player.CurrentSave.PaladinSpellTypesCast |= (1 << (int)PaladinSpell);
                if (AchievementData.UnlockOnRequirement(AchievementID.Wizard, player.CurrentSave.PaladinSpellTypesCastCount))
                {
                    // Asks for the save to be written when the achievement call returns true.
                    player.CurrentSave.RequestSave = true;
                }
            }

            // A player that cannot take modifiers gets no effect and is not made Target, though
            // the sound below still plays.
            if (player.CanBeGivenModifiers)
            {
                if ((!String.IsNullOrEmpty(SpellApplyFXPath)) && SpellApplyFXOnceOnPlayer)
                {
                    _fxApplied = GameObjectPoolManager.Singleton.SpawnObject(SpellApplyFXPath, player.ChildAttachmentPosition);
                    _fxApplied.Link = player;
                }

                Target = player;
            }

            AudioManager.Singleton.PlaySound(ApplySound);
        }

        public virtual void Remove()
        {
            Target = null;

            // The pooled effect may already have gone inactive on its own, so only a live one is
            // switched off; the reference is dropped either way.
            if (_fxApplied != null && _fxApplied.Active)
            {
                _fxApplied.Active = false;
            }
            _fxApplied = null;
        }

        public Spell Clone()
        {
            // Shallow copy: reference fields such as the LocID, the target and any subclass lists
            // or modifier are shared with the original.
            return (Spell)(this.MemberwiseClone());
        }

        public override string ToString()
        {
            if (SpellName != null && SpellName.Length > 0)
            {
                return SpellName;
            }

            return "Unnamed Spell";
        }
    }
}
