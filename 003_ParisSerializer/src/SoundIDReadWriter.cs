using System.Collections.Generic;
using Paris.Engine.Audio;

#if !EDITOR
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endif

namespace ParisSerializer
{
    public class SoundIDReadWriter : CollectionIDReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Engine.Audio.SoundID");
        }

        public override int VERSION
        {
            get { return -1345427714; }
        }

        #endregion

        #region Reads/Writes
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null) obj = new SoundID();
            base.Read(reader, ref obj);
            SoundID real = (SoundID)obj;

            real.ID = reader.ReadString();
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            SoundID real = (SoundID)obj;

            writer.Write(real.ID == null ? "" : real.ID);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(SoundIDReadWriter).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
