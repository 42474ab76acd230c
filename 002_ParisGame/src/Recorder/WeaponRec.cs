/*
 * Records the Paladin's weapon name, durability and weapon event for one frame. IsSame compares
 * two records field by field, and Write and Read use one fixed order: name, durability, event as
 * an int.
 */
using System;
using System.IO;
using Paris.Game.Combat;

namespace Paris.Game.Recorder
{
    /// <summary>The Paladin's current weapon in one recorded frame; an empty name means no weapon.</summary>
    public class WeaponRec
    {
        public string Name { get; set; } = string.Empty;
        public int Durability { get; set; }
        public Weapon.WeaponEventType WeaponEvent { get; set; } = Weapon.WeaponEventType.None;

        public bool IsSame(WeaponRec other)
        {
            // A null other is never the same; all three fields must match.
            return other != null && Name == other.Name && Durability == other.Durability && WeaponEvent == other.WeaponEvent;
        }

        public void Write(BinaryWriter writer)
        {
            // A null name is written as empty, so it reads back as "no weapon".
            writer.Write(Name ?? string.Empty);
            writer.Write(Durability);
            writer.Write((int)WeaponEvent);
        }

        public void Read(BinaryReader reader)
        {
            Name = reader.ReadString();
            Durability = reader.ReadInt32();
            WeaponEvent = (Weapon.WeaponEventType)reader.ReadInt32();
        }
    }
}
