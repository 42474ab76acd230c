/*
 * Checks that every shipped .pbn content file under the content folder, searched recursively, is
 * read by BinaryContentManager into a non-null object. Each read must consume the whole file.
 */
using System.IO;
using Paris.Engine;
using ContextManager = Paris.Engine.Context.ContextManager;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class ContentTests
    {
        /// <summary>Every content file the build shipped reads back through BinaryContentManager, to its last byte.</summary>
        [Fact]
        public void EveryShippedContentFileLoadsIntoItsClass()
        {
            TestGame.Setup();
            string[] files = Directory.GetFiles(ContextManager.ContentFolder, "*.pbn", SearchOption.AllDirectories);
            // This assert fails when no content has been built, so an empty folder cannot pass.
            Assert.NotEmpty(files);
            foreach (string file in files)
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
                {
                    object content = BinaryContentManager.Singleton.Read(reader);
                    Assert.True(content != null, file);
                    // If the stream position is not at its length, the reader consumed fewer bytes
                    // than the file holds, and the file name is reported.
                    Assert.True(reader.BaseStream.Position == reader.BaseStream.Length, file + " not read to its end");
                }
            }
        }
    }
}
