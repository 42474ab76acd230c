using System;
using System.Collections.Generic;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Data;

#if !EDITOR
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endif

namespace ParisSerializer
{
    public class SoundSettingsReadWriter : BinaryReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Engine.SoundSettings");
        }

        public override int VERSION
        {
            get { return 984131842; }
        }

        #endregion

        #region Reads/Writes
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null) obj = new SoundSettings();
            base.Read(reader, ref obj);
            SoundSettings real = (SoundSettings)obj;

            var _cvllength = reader.ReadInt32();
            for (var _cvli = 0; _cvli < _cvllength; _cvli++)
            {
                  var _cvl0 = new SoundSettings.SoundChannel();
                  _cvl0.MaxSounds = reader.ReadInt32();
                  _cvl0.Name = reader.ReadString();
                  _cvl0.Volume = reader.ReadSingle();
                  real.Channels.Add(_cvl0);
            }
            var _scellength = reader.ReadInt32();
            for (var _scei = 0; _scei < _scellength; _scei++)
            {
                  var _sce0 = new SoundSettings.SoundInfo();
                  _sce0.CutOffType = (SoundCutOffType)reader.ReadInt32();
                  _sce0.LoopType = (SoundLoopType)reader.ReadInt32();
                  var _spcount1 = reader.ReadInt32();
                  for (var _spi1 = 0; _spi1 < _spcount1; _spi1++)
                  {
                        var _sp10 = reader.ReadString();
                        _sce0.PlaybackChannels.Add(_sp10);
                  }
                  _sce0.PoolSize = reader.ReadInt32();
                  _sce0.SoundID = reader.ReadString();
                  _sce0.Volume = reader.ReadSingle();
                  real.Music.Add(_sce0);
            }
            real.Settings.MasterMusicVolume = reader.ReadSingle();
            real.Settings.MasterSoundVolume = reader.ReadSingle();
            real.Settings.MasterVolume = reader.ReadSingle();
            var _scellength2 = reader.ReadInt32();
            for (var _scei2 = 0; _scei2 < _scellength2; _scei2++)
            {
                  var _sce20 = new SoundSettings.SoundInfo();
                  _sce20.CutOffType = (SoundCutOffType)reader.ReadInt32();
                  _sce20.LoopType = (SoundLoopType)reader.ReadInt32();
                  var _spcount2 = reader.ReadInt32();
                  for (var _spi2 = 0; _spi2 < _spcount2; _spi2++)
                  {
                        var _sp20 = reader.ReadString();
                        _sce20.PlaybackChannels.Add(_sp20);
                  }
                  _sce20.PoolSize = reader.ReadInt32();
                  _sce20.SoundID = reader.ReadString();
                  _sce20.Volume = reader.ReadSingle();
                  real.Sounds.Add(_sce20);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            SoundSettings real = (SoundSettings)obj;

            writer.Write(real.Channels.Count);
            for (var _cvli = 0; _cvli < real.Channels.Count; _cvli++)
            {
                  writer.Write(real.Channels[_cvli].MaxSounds);
                  writer.Write(real.Channels[_cvli].Name == null ? "" : real.Channels[_cvli].Name);
                  writer.Write(real.Channels[_cvli].Volume);
            }
            writer.Write(real.Music.Count);
            for (var _scei = 0; _scei < real.Music.Count; _scei++)
            {
                  writer.Write((int)real.Music[_scei].CutOffType);
                  writer.Write((int)real.Music[_scei].LoopType);
                  writer.Write(real.Music[_scei].PlaybackChannels.Count);
                  for (var _spi1 = 0; _spi1 < real.Music[_scei].PlaybackChannels.Count; _spi1++)
                  {
                        writer.Write(real.Music[_scei].PlaybackChannels[_spi1] == null ? "" : real.Music[_scei].PlaybackChannels[_spi1]);
                  }
                  writer.Write(real.Music[_scei].PoolSize);
                  writer.Write(real.Music[_scei].SoundID == null ? "" : real.Music[_scei].SoundID);
                  writer.Write(real.Music[_scei].Volume);
            }
            writer.Write(real.Settings.MasterMusicVolume);
            writer.Write(real.Settings.MasterSoundVolume);
            writer.Write(real.Settings.MasterVolume);
            writer.Write(real.Sounds.Count);
            for (var _scei = 0; _scei < real.Sounds.Count; _scei++)
            {
                  writer.Write((int)real.Sounds[_scei].CutOffType);
                  writer.Write((int)real.Sounds[_scei].LoopType);
                  writer.Write(real.Sounds[_scei].PlaybackChannels.Count);
                  for (var _spi2 = 0; _spi2 < real.Sounds[_scei].PlaybackChannels.Count; _spi2++)
                  {
                        writer.Write(real.Sounds[_scei].PlaybackChannels[_spi2] == null ? "" : real.Sounds[_scei].PlaybackChannels[_spi2]);
                  }
                  writer.Write(real.Sounds[_scei].PoolSize);
                  writer.Write(real.Sounds[_scei].SoundID == null ? "" : real.Sounds[_scei].SoundID);
                  writer.Write(real.Sounds[_scei].Volume);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(SoundSettingsReadWriter).AssemblyQualifiedName);
            depends.Add(typeof(SoundCutOffType).AssemblyQualifiedName);
            depends.Add(typeof(SoundLoopType).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
