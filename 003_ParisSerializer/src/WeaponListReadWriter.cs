/*
 * Serializes a WeaponList as an Int32 item count followed by each WeaponInfo's fields in one fixed
 * order. Plain values, meaning ints, enums as Int32, bools, floats and strings, are written
 * directly. Sound and animation IDs are nested objects passed to BinaryContentManager.Singleton,
 * so the stream interleaves those nested records with the raw fields. No SerializingScope check is
 * made, so every field is written and read in any scope. Read and Write must list the fields in
 * the same sequence; adding a field to one but not the other shifts every value after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paris.Game;
using Paris.Engine.Data;
using Paris.Engine;
using Paris.Game.System;

namespace ParisSerializer
{
    public class WeaponListReadWriter : BinaryReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Game.System.WeaponList");
        }

        public override int VERSION
        {
            get { return -812735892; }
        }

        #endregion

        #region Reads/Writes
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            // Read appends to real.Items. If obj is an existing WeaponList that already holds
            // items, the loaded weapons are added after them rather than replacing them.
            if (obj == null) obj = new WeaponList();
            base.Read(reader, ref obj);
            WeaponList real = (WeaponList)obj;

            var _count = reader.ReadInt32();
            for (var _i = 0; _i < _count; _i++)
            {
                  // Each weapon is built fresh and is added to the list only after all of its
                  // fields have been read.
                  var _local1 = new WeaponInfo();
                  _local1.ActivateCheckpointSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
                  _local1.AnimatedObject = reader.ReadString();
                  _local1.Animation = (Paris.Engine.Graphics.Animations.AnimationID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
                  // Attack sounds are stored as a count followed by one nested SoundID per entry.
                  // Only Snd is set on each rebuilt SoundItem. For example, a weapon with three
                  // attack sounds writes 3 followed by three saved SoundIDs.
                  var _spcount = reader.ReadInt32();
                  for (var _spi = 0; _spi < _spcount; _spi++)
                  {
                        var _sp0 = new Paris.Engine.Audio.SoundItem();
                        _sp0.Snd = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
                        _local1.AttackSounds.Add(_sp0);
                  }
                  _local1.AttackSoundUpward = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
                  _local1.BreakSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
                  _local1.Damage = reader.ReadInt32();
                  _local1.DamageType = (Paris.Game.System.WeaponType)reader.ReadInt32();
                  _local1.Durability = reader.ReadInt32();
                  // Booleans take one byte each and must be read back in this order, the offline
                  // blacksmith flag before IsUltimate.
                  _local1.IsOfflineBlacksmithWeapon = reader.ReadBoolean();
                  _local1.IsUltimate = reader.ReadBoolean();
                  _local1.Name = reader.ReadString();
                  _local1.Speed = reader.ReadSingle();
                  _local1.Spell = reader.ReadString();
                  _local1.Tags = reader.ReadString();
                  // The two Single values, Speed and ThrownDamageModifier, are separated by the
                  // Spell and Tags strings, so their positions depend on the preceding string
                  // lengths.
                  _local1.ThrownDamageModifier = reader.ReadSingle();
                  _local1.ThrowSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
                  _local1.WallHitSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
                  real.Items.Add(_local1);
            }
        }

        /// <summary>
        /// The writeType parameter has no default here, so a call made through a
        /// WeaponListReadWriter reference must pass it. Calls made through the base type use that
        /// declaration's default, if it has one.
        /// </summary>
        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            WeaponList real = (WeaponList)obj;

            // Worked layout: a list of two weapons starts with Int32 2, then the first weapon's
            // full record, then the second's.
            writer.Write(real.Items.Count);
            for (var _i = 0; _i < real.Items.Count; _i++)
            {
                  Paris.Engine.BinaryContentManager.Singleton.Save(writer, real.Items[_i].ActivateCheckpointSound, null);
                  writer.Write(real.Items[_i].AnimatedObject == null ? "" : real.Items[_i].AnimatedObject);
                  Paris.Engine.BinaryContentManager.Singleton.Save(writer, real.Items[_i].Animation, null);
                  writer.Write(real.Items[_i].AttackSounds.Count);
                  for (var _j = 0; _j < real.Items[_i].AttackSounds.Count; _j++)
                  {
                        // Only Snd is saved for each attack sound, which mirrors the single field
                        // that Read restores.
                        Paris.Engine.BinaryContentManager.Singleton.Save(writer, real.Items[_i].AttackSounds[_j].Snd, null);
                  }
                  Paris.Engine.BinaryContentManager.Singleton.Save(writer, real.Items[_i].AttackSoundUpward, null);
                  Paris.Engine.BinaryContentManager.Singleton.Save(writer, real.Items[_i].BreakSound, null);
                  writer.Write(real.Items[_i].Damage);
                  writer.Write((int)real.Items[_i].DamageType);
                  writer.Write(real.Items[_i].Durability);
                  writer.Write(real.Items[_i].IsOfflineBlacksmithWeapon);
                  writer.Write(real.Items[_i].IsUltimate);
                  // Null strings are written as empty, so a Name, Spell or Tags that was null
                  // reads back as "".
                  writer.Write(real.Items[_i].Name == null ? "" : real.Items[_i].Name);
                  writer.Write(real.Items[_i].Speed);
                  writer.Write(real.Items[_i].Spell == null ? "" : real.Items[_i].Spell);
                  writer.Write(real.Items[_i].Tags == null ? "" : real.Items[_i].Tags);
                  writer.Write(real.Items[_i].ThrownDamageModifier);
                  Paris.Engine.BinaryContentManager.Singleton.Save(writer, real.Items[_i].ThrowSound, null);
                  Paris.Engine.BinaryContentManager.Singleton.Save(writer, real.Items[_i].WallHitSound, null);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(WeaponListReadWriter).AssemblyQualifiedName);
            // WeaponType is listed because DamageType is stored as its Int32 value.
            depends.Add(typeof(WeaponType).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
