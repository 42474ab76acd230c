using System;

namespace Paris.Game.Actor
{
    /// <summary>A change to a character stat while a spell lasts.</summary>
    public class CharacterStatModifier
    {
        public enum ModifierType
        {
            /// <summary>Value is a fraction of a factor of 1 added to the stat: 0.25 turns 1 into 1.25 and 0 into 0.25.</summary>
            Percentage,
        }

        public float Value { get; private set; }
        public ModifierType Type { get; private set; }

        public CharacterStatModifier(float value, ModifierType type)
        {
            Value = value;
            Type = type;
        }
    }
}
