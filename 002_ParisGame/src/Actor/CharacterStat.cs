/*
 * Keeps a stat's constant base value and a Current value that always equals the base plus the sum
 * of its modifiers' Value. Current is recomputed whenever a modifier is actually added or removed.
 */
using System;
using System.Collections.Generic;

namespace Paris.Game.Actor
{
    /// <summary>A character's stat: its base value plus the modifiers that spells put on it.</summary>
    public class CharacterStat
    {
        private readonly List<CharacterStatModifier> _modifiers = new List<CharacterStatModifier>();

        public float Base { get; private set; }

        public float Current { get; private set; }

        public CharacterStat(float baseValue)
        {
            Base = baseValue;
            Current = baseValue;
        }

        public void AddModifier(CharacterStatModifier modifier)
        {
            // Contains keeps a modifier already held from being counted twice. Removing the
            // modifier later takes out its only entry.
            if (!_modifiers.Contains(modifier))
            {
                _modifiers.Add(modifier);
                Recalculate();
            }
        }

        public void RemoveModifier(CharacterStatModifier modifier)
        {
            if (_modifiers.Remove(modifier))
            {
                Recalculate();
            }
        }

        private void Recalculate()
        {
            // Rebuilds from Base each time rather than adjusting Current. For example, base 10
            // with modifiers +3 and -5 gives 8, and removing the -5 gives 13.
            float value = Base;
            foreach (CharacterStatModifier modifier in _modifiers)
            {
                value += modifier.Value;
            }
            Current = value;
        }
    }
}
