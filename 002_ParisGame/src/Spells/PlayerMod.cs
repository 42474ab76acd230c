/*
 * Base for spells that put a percentage stat modifier on a player for a limited time. Apply
 * attaches the spell through Spell.Apply, optionally removes other non-permanent spells on the
 * same stat, adds the modifier and status effect, and starts the timer at Duration. Tick counts
 * the timer down only while the player has control, can raise a blink message as it enters the
 * final BlinkDuration seconds, and calls Remove at zero. Remove takes the modifier and status
 * effect off before Spell.Remove detaches the target; deactivating the object also triggers
 * Remove.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Paris.Engine;
using Paris.Game.Actor;
using Paris.Engine.Data;

using ComponentStuff = System.ComponentModel;

using Paris.Engine.Messaging;
using Paris.Game.Progression;
using static Paris.Engine.GameObjectAttributes;

namespace Paris.Game.Spells
{
    public abstract class PlayerMod : Spell
    {
        /// <summary>
        /// Seconds left; 0 means either not running or unlimited, and Tick does nothing in that
        /// case.
        /// </summary>
        private float _timer = 0.0f;

        private CharacterStatModifier _modifier = null;

        /// <summary>
        /// Set by subclass constructors; null means no status effect is added and no blink message
        /// is sent.
        /// </summary>
        protected PlayerStatus.StatusEffect? _statusEffect = null;
        #region Properties
        /// <summary>
        /// Duration of the blinking period, before being removed; 0 is no blinking.
        /// </summary>
        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("Duration of the blinking period, before being removed; 0 is no blinking.")]
        public float BlinkDuration { get; set; } = 0.0f;

        protected bool ShouldBlink
        {
            get
            {
                return BlinkDuration > 0 && _timer <= BlinkDuration;
            }
        }

        /// <summary>
        /// Value that modifies the stat associated with this spell.
        /// </summary>
        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("Value that modifies the stat associated with this spell.")]
        public float Factor { get; set; } = 0.25f;

        /// <summary>
        /// Duration; 0 is infinite.
        /// </summary>
        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("Duration; 0 is infinite.")]
        public float Duration { get; set; } = 60.0f;

        /// <summary>
        /// When cast, should this spell cancel other spells with the same stat?
        /// </summary>
        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("When cast, should this spell cancel other spells with the same stat?")]
        public bool CancelOtherSpellsWithSameStat { get; set; } = true;
        #endregion // Properties

        public override void Init()
        {
            base.Init();
            
            // Built once from Factor as it is at Init, so later edits to Factor do not change it;
            // the same instance is passed to AddModifier and RemoveModifier.
            _modifier = new CharacterStatModifier(this.Factor, CharacterStatModifier.ModifierType.Percentage);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            //Check timer to see if we should die
            if (_timer > 0)
            {
                // The countdown pauses while the target lacks control.
                if (Target == null || Target.HasControl)
                {
                    // Comparing against the pre-decrement time lets the blink message fire only on
                    // the tick that crosses into the blink window: with Duration 60 and
                    // BlinkDuration 5, it fires once as the timer passes 5.
                    var tempTimer = _timer;

                    _timer -= deltaTime;
                    if (_timer <= 0.0f)
                    {
                        //Remove this spell
                        Remove();
                    }
                    else if (tempTimer > BlinkDuration && ShouldBlink && _statusEffect != null)
                    {
                        //Send a message out that this status effect has been refreshed
                        MessageSystem.Singleton.SendMessage(null, GameMessageType.StatusEffectBlink, new StatusEffectMessageInfo(_statusEffect.Value), true, true);
                    }
                }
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
                base.Active = value;
                // Deactivating the object through this setter also strips the modifier and
                // detaches the target.
                if (!Active)
                {
                    Remove();
                }
            }
        }

        public override void Apply(Player player)
        {
            // Re-applying to the current target first undoes the earlier application, removing its
            // modifier and status effect before they are added again and the timer restarts.
            if (Target == player)
            {
                Remove();
            }

            base.Apply(player);

            if (Target != null)
            {
                if (CancelOtherSpellsWithSameStat)
                {
                    //Remove other active modifiers with the same stat
                    foreach (PlayerMod spell in Target.GetActiveSpellsWithStatMod(this.GetPlayerStat()))
                    {
                        if (spell != this && !spell.IsPermanent)
                        {
                            spell.Remove();
                        }
                    }
                }

                if (Target.CanBeGivenModifiers)
                {
                    Target.AddModifier(this.GetPlayerStat(), _modifier);

                    if (_statusEffect != null && Target.Status != null)
                    {
                        Target.Status.AddStatusEffect(_statusEffect.Value);
                    }
                }

                // A Duration of 0 leaves the timer at 0, so Tick never removes the spell.
                _timer = Duration;
            }
        }

        public override void Remove()
        {
            if (Target != null)
            {
                // This must run before base.Remove, which clears Target.
                Target.RemoveModifier(this.GetPlayerStat(), _modifier);

                if (_statusEffect != null && Target.Status != null)
                {
                    Target.Status.RemoveStatusEffect(_statusEffect.Value);
                }
            }

            base.Remove();
        }

        public virtual PlayerStat GetPlayerStat()
        {
            // Subclasses return the stat their modifier targets; Apply, Remove and the same-stat
            // cancel all key on this value.
            return PlayerStat.MAX;
        }
    }
}
