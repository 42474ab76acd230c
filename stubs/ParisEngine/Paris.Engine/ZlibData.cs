// Stand-in for the game's engine, which is not part of this code.
// Packs and unpacks zlib data.
using System.IO;
using System.IO.Compression;

namespace Paris.Engine
{
    public static class ZlibData
    {
        /// <summary>The data packed (compress) or unpacked, in a stream at position 0.</summary>
        public static MemoryStream GetStream(byte[] data, bool compress)
        {
            MemoryStream result = new MemoryStream();
            if (compress)
            {
                using (ZLibStream zlib = new ZLibStream(result, CompressionLevel.Optimal, true))
                    zlib.Write(data, 0, data.Length);
            }
            else
            {
                using (ZLibStream zlib = new ZLibStream(new MemoryStream(data), CompressionMode.Decompress))
                    zlib.CopyTo(result);
            }
            result.Position = 0;
            return result;
        }
    }
}
