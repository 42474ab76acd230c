// Stand-in for the game's engine, which is not part of this code.
// Base of every ReadWriter: reads and writes the fields of the class LinkedClass() names.
using System.Collections.Generic;
using System.IO;

namespace Paris.Engine
{
    public class BinaryReadWriter
    {
        /// <summary>Full name of the class this ReadWriter reads and writes; null when it is only used by name.</summary>
        public virtual string LinkedClass()
        {
            return null;
        }

        public virtual int VERSION
        {
            get { return 0; }
        }

        public virtual void BeginRead(BinaryReader reader, ref object obj)
        {
        }

        public virtual void Read(BinaryReader reader, ref object obj)
        {
        }

        public virtual void EndRead(BinaryReader reader, ref object obj)
        {
        }

        public virtual void BeginWrite(BinaryWriter writer, object obj)
        {
        }

        public virtual void Write(BinaryWriter writer, object obj, bool writeType = true)
        {
        }

        public virtual void EndWrite(BinaryWriter writer, object obj)
        {
        }

        /// <summary>The assembly-qualified names of the types a reader of obj needs; each level adds its own.</summary>
        public virtual List<string> GetDependencies(object obj)
        {
            return new List<string>();
        }
    }
}
