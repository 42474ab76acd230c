/*
 * Holds the Paladin's weapons in two lists, equipped and storage, plus the index of the current
 * equipped weapon, where -1 means none. Every change to the lists marks the cached spirit burden
 * dirty, so CurrentSpiritBurden sums it again on its next read unless a recorded value overrides
 * it; WeaponCollection.Dirty lets outside code do the same after changing a weapon in place. The
 * add, remove and move methods keep the current index inside the equipped list. Write and Read
 * store both lists and that index in a fixed binary order, and Read rebuilds the weapons from
 * their IDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.System;

namespace Paris.Game.Progression
{
    /// <summary>
    /// The Paladin's weapons: up to MAX_EQUIPPED_WEAPONS equipped, one of them current, the rest in storage.
    /// </summary>
    public class PlayerInventory
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// AddWeapon reports where the weapon went; None means a null weapon, which is not added.
        /// </summary>
        public enum SubInventoryType
        {
            None,
            Equipment,
            Storage,
        }

        /// <summary>
        /// BothUnchanged means there was no weapon at the given index; the two Changed values say
        /// whether the current equipped weapon was affected.
        /// </summary>
        public enum MoveWeaponResult
        {
            BothUnchanged,
            Denied,
            InventoryChanged,
            InventoryAndCurrentEquipmentChanged,
        }

        /// <summary>A weapon list whose spirit burden is summed again when a weapon in it changes.</summary>
        public class WeaponCollection : List<Weapon>
        {
            private readonly PlayerInventory _owner;

            public WeaponCollection(PlayerInventory owner)
            {
                _owner = owner;
            }

            /// <summary>Call after a weapon's durability changed.</summary>
            public void Dirty()
            {
                _owner._burdenDirty = true;
            }
        }

        /// <summary>
        /// Starts dirty so the first read computes the sum instead of returning the unset zero.
        /// </summary>
        private bool _burdenDirty = true;
        private int _spiritBurden;
        private int _currentIndex = -1;

        public WeaponCollection EquippedWeapons { get; }
        public WeaponCollection StorageWeapons { get; }

        /// <summary>Burden read from a recording while its ghost plays; null in live play.</summary>
        public int? RecordedCurrentSpiritBurden { get; set; }

        public PlayerInventory()
        {
            EquippedWeapons = new WeaponCollection(this);
            StorageWeapons = new WeaponCollection(this);
        }

        public int CurrentEquippedWeaponIndex
        {
            get { return _currentIndex; }
            // Clamps into the list: with three weapons, 5 becomes 2 and -4 becomes 0; an empty
            // list always gives -1.
            set { _currentIndex = EquippedWeapons.Count == 0 ? -1 : Math.Clamp(value, 0, EquippedWeapons.Count - 1); }
        }

        public Weapon CurrentEquippedWeapon
        {
            get { return GetEquippedWeapon(_currentIndex); }
        }

        /// <summary>Sum of the burdens of every weapon carried, equipped or stored.</summary>
        public int CurrentSpiritBurden
        {
            get
            {
                if (RecordedCurrentSpiritBurden.HasValue)
                {
                    return RecordedCurrentSpiritBurden.Value;
                }
                if (_burdenDirty)
                {
                    // The sum is recomputed only after a change has marked it dirty; an empty
                    // inventory sums to 0.
                    _spiritBurden = EquippedWeapons.Concat(StorageWeapons).Sum(w => w.SpiritBurden);
                    _burdenDirty = false;
                }
                return _spiritBurden;
            }
        }

        public SpiritBurdenLevel CurrentSpiritBurdenLevel
        {
            get
            {
                // A cheat value that forces a level takes precedence over the real burden; any
                // other value falls through.
                int forced = CheatManager.Singleton.GetValue((int)GameCheats.PlayerSpiritBurden);
                switch ((PlayerSpiritBurdenCheatValues)forced)
                {
                    case PlayerSpiritBurdenCheatValues.ForceLow: return SpiritBurdenLevel.Low;
                    case PlayerSpiritBurdenCheatValues.ForceNeutral: return SpiritBurdenLevel.Neutral;
                    case PlayerSpiritBurdenCheatValues.ForceHigh: return SpiritBurdenLevel.High;
                }
                GameSettings settings = GameSettings.Singleton;
                int burden = CurrentSpiritBurden;
                // High is tested first and each bound is inclusive: with thresholds 10 and 20, a
                // burden of 20 is High, 15 is Neutral and 9 is Low.
                if (burden >= settings.SpiritBurdenScoreHigh)
                {
                    return SpiritBurdenLevel.High;
                }
                return burden >= settings.SpiritBurdenScoreNeutral ? SpiritBurdenLevel.Neutral : SpiritBurdenLevel.Low;
            }
        }

        public int GetEquippedWeaponCount() { return EquippedWeapons.Count; }
        public int GetStorageWeaponCount() { return StorageWeapons.Count; }

        public Weapon GetEquippedWeapon(int index)
        {
            return index >= 0 && index < EquippedWeapons.Count ? EquippedWeapons[index] : null;
        }

        public Weapon GetStorageWeapon(int index)
        {
            return index >= 0 && index < StorageWeapons.Count ? StorageWeapons[index] : null;
        }

        /// <summary>Equips the weapon in a free slot, or in place of the current one when forced; else stores it.</summary>
        public SubInventoryType AddWeapon(Weapon weapon, bool forceEquip = false)
        {
            if (weapon == null)
            {
                return SubInventoryType.None;
            }
            SubInventoryType result;
            if (_currentIndex >= EquippedWeapons.Count)
            {
                // The lists were emptied from outside (the recorder does so).
                _currentIndex = EquippedWeapons.Count - 1;
            }
            // A free slot always takes the weapon, even when forceEquip is set, and the first
            // weapon equipped becomes current.
            if (EquippedWeapons.Count < PlayerSettings.MAX_EQUIPPED_WEAPONS)
            {
                EquippedWeapons.Add(weapon);
                if (_currentIndex < 0)
                {
                    _currentIndex = 0;
                }
                result = SubInventoryType.Equipment;
            }
            else if (forceEquip)
            {
                // A forced equip with full slots swaps: the current weapon goes to the end of
                // storage and the new one takes its slot, so the current index is unchanged.
                StorageWeapons.Add(EquippedWeapons[_currentIndex]);
                EquippedWeapons[_currentIndex] = weapon;
                result = SubInventoryType.Equipment;
            }
            else
            {
                StorageWeapons.Add(weapon);
                result = SubInventoryType.Storage;
            }
            // Every path that changed a list ends here, so the next burden read includes the new
            // weapon.
            _burdenDirty = true;
            _log.Info("Weapon {0} added to {1}", weapon.Info.ID, result);
            return result;
        }

        public bool NextWeapon()
        {
            return SelectWeapon(1);
        }

        public bool PreviousWeapon()
        {
            return SelectWeapon(-1);
        }

        private bool SelectWeapon(int step)
        {
            int count = EquippedWeapons.Count;
            if (count == 0)
            {
                return false;
            }
            int previous = _currentIndex;
            // Wraps in both directions: with three weapons, previous 0 and step -1 give ((-1 % 3)
            // + 3) % 3 = 2. With no current weapon, the first becomes current.
            _currentIndex = previous < 0 ? 0 : ((previous + step) % count + count) % count;
            return _currentIndex != previous;
        }

        public bool RemoveCurrentEquippedWeapon()
        {
            return RemoveEquippedWeapon(_currentIndex);
        }

        public bool RemoveEquippedWeapon(int index)
        {
            if (index < 0 || index >= EquippedWeapons.Count)
            {
                return false;
            }
            EquippedWeapons.RemoveAt(index);
            // With [A, B, C] and C current, removing C makes B current, and removing A with B
            // current keeps B. Removing the current slot from the middle leaves the index on the
            // following weapon.
            if (index < _currentIndex || _currentIndex >= EquippedWeapons.Count)
            {
                _currentIndex--;
            }
            // Covers an index that was already -1 while weapons remain; an emptied list leaves -1.
            if (_currentIndex < 0 && EquippedWeapons.Count > 0)
            {
                _currentIndex = 0;
            }
            _burdenDirty = true;
            return true;
        }

        public bool RemoveStorageWeapon(int index)
        {
            if (index < 0 || index >= StorageWeapons.Count)
            {
                return false;
            }
            StorageWeapons.RemoveAt(index);
            _burdenDirty = true;
            return true;
        }

        public MoveWeaponResult MoveWeaponToStorage(int equippedIndex)
        {
            Weapon weapon = GetEquippedWeapon(equippedIndex);
            if (weapon == null)
            {
                return MoveWeaponResult.BothUnchanged;
            }
            // Checked before removal, since RemoveEquippedWeapon shifts the current index.
            bool wasCurrent = equippedIndex == _currentIndex;
            RemoveEquippedWeapon(equippedIndex);
            StorageWeapons.Add(weapon);
            _burdenDirty = true;
            return wasCurrent ? MoveWeaponResult.InventoryAndCurrentEquipmentChanged : MoveWeaponResult.InventoryChanged;
        }

        /// <summary>Puts the stored weapon in the equipment slot, swapping with the weapon there; a full equipment with no slot given is denied.</summary>
        public MoveWeaponResult MoveWeaponToEquipment(int storageIndex, int equippedIndex)
        {
            Weapon weapon = GetStorageWeapon(storageIndex);
            if (weapon == null)
            {
                return MoveWeaponResult.BothUnchanged;
            }
            Weapon replaced = GetEquippedWeapon(equippedIndex);
            // An invalid equipped index means append, which needs a free slot.
            if (replaced == null && EquippedWeapons.Count >= PlayerSettings.MAX_EQUIPPED_WEAPONS)
            {
                return MoveWeaponResult.Denied;
            }
            StorageWeapons.RemoveAt(storageIndex);
            if (replaced != null)
            {
                EquippedWeapons[equippedIndex] = weapon;
                // The replaced weapon takes the stored weapon's old storage position, so the
                // storage order is kept.
                StorageWeapons.Insert(storageIndex, replaced);
            }
            else
            {
                EquippedWeapons.Add(weapon);
                // Pointed at the slot actually filled so the result below compares the right
                // index; with nothing equipped before, the new weapon sits at 0 and becomes
                // current.
                equippedIndex = EquippedWeapons.Count - 1;
                if (_currentIndex < 0)
                {
                    _currentIndex = 0;
                }
            }
            _burdenDirty = true;
            return equippedIndex == _currentIndex ? MoveWeaponResult.InventoryAndCurrentEquipmentChanged : MoveWeaponResult.InventoryChanged;
        }

        /// <summary>Empties the inventory.</summary>
        public void Reset()
        {
            EquippedWeapons.Clear();
            StorageWeapons.Clear();
            _currentIndex = -1;
            RecordedCurrentSpiritBurden = null;
            _burdenDirty = true;
        }

        /// <summary>A new stage starts on a valid current weapon and the live burden.</summary>
        public void OnSwitchToStage()
        {
            // Goes through the setter so the index is clamped to the equipped list, or is -1 if
            // the list is empty.
            CurrentEquippedWeaponIndex = _currentIndex < 0 ? 0 : _currentIndex;
            RecordedCurrentSpiritBurden = null;
            _burdenDirty = true;
        }

        public void Write(BinaryWriter writer)
        {
            WriteList(writer, EquippedWeapons);
            WriteList(writer, StorageWeapons);
            // The layout per list is a count, then each weapon's ID and durability; the current
            // index comes last, and Read must consume the same order.
            writer.Write(_currentIndex);
        }

        public void Read(BinaryReader reader)
        {
            // Reset clears both lists and any recorded burden, so loading never appends to weapons
            // already held.
            Reset();
            ReadList(reader, EquippedWeapons);
            ReadList(reader, StorageWeapons);
            // Clamped by the setter, since unknown weapons dropped by ReadList can leave the list
            // shorter than when it was written.
            CurrentEquippedWeaponIndex = reader.ReadInt32();
        }

        private static void WriteList(BinaryWriter writer, List<Weapon> weapons)
        {
            writer.Write(weapons.Count);
            foreach (Weapon weapon in weapons)
            {
                writer.Write(weapon.Info.ID);
                writer.Write(weapon.Durability);
            }
        }

        private static void ReadList(BinaryReader reader, List<Weapon> weapons)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string id = reader.ReadString();
                int durability = reader.ReadInt32();
                // Weapons whose ID does not resolve are skipped after their durability has been
                // read, so the stream stays aligned for the next entry.
                WeaponInfo info = new WeaponID(id).GetWeaponInfo();
                if (info == null)
                {
                    _log.Warn("Saved weapon {0} is unknown; dropped", id);
                    continue;
                }
                weapons.Add(new Weapon(info) { Durability = durability });
            }
        }
    }
}
