/*
 * Checks that the binary serializer round-trips every class it knows. The test finds each concrete
 * BinaryReadWriter in the engine and game assemblies, looks up the class that reader-writer is
 * linked to, and creates a default instance of it. It saves that instance, reads it back and saves
 * the copy again, expecting the same type, the same bytes and a reader that consumes every byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paris.Engine;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class SerializerTests
    {
        private static byte[] Save(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // The null third argument is passed unchanged for every class under test.
                BinaryContentManager.Singleton.Save(writer, obj, null);
                // The writer is flushed before ToArray so that any bytes it still holds end up in
                // the array.
                writer.Flush();
                return stream.ToArray();
            }
        }

        private static object Read(byte[] data)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                object obj = BinaryContentManager.Singleton.Read(reader);
                // A reader that consumes fewer or more bytes than were written fails here, even
                // when the object it returns looks right.
                Assert.Equal(data.Length, reader.BaseStream.Position);
                return obj;
            }
        }

        /// <summary>
        /// Every ReadWriter writes its class and reads back what it wrote: the object read is of the same class
        /// and writes the same bytes again.
        /// </summary>
        [Fact]
        public void EveryReadWriterReadsBackWhatItWrote()
        {
            TestGame.Setup();
            List<string> failures = new List<string>();
            int checkedCount = 0;
            // Only reader-writers with a parameterless constructor are kept, because
            // Activator.CreateInstance builds each one with no arguments.
            IEnumerable<Type> readWriters = new[] { typeof(ParisSerializer.BatReadWriter).Assembly, typeof(Paris.Game.GameContextManager).Assembly }
                .SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && typeof(BinaryReadWriter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (Type readWriterType in readWriters)
            {
                BinaryReadWriter readWriter = (BinaryReadWriter)Activator.CreateInstance(readWriterType);
                string linkedName = readWriter.LinkedClass();
                // LinkedClass gives a type name, which is resolved in the first loaded assembly
                // that defines it; a name that resolves nowhere is skipped.
                Type linked = linkedName == null ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(linkedName)).FirstOrDefault(t => t != null);
                if (linked == null || linked.IsAbstract || linked.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                try
                {
                    object original = Activator.CreateInstance(linked);
                    byte[] first = Save(original);
                    object copy = Read(first);
                    Assert.IsType(linked, copy);
                    // Matching bytes on the second save show that every written field was read
                    // back into the copy.
                    Assert.Equal(first, Save(copy));
                    checkedCount++;
                }
                catch (Exception e)
                {
                    // Failures are collected rather than thrown, so a single run lists every class
                    // that fails.
                    failures.Add(linked.FullName + ": " + e.GetType().Name + " " + e.Message);
                }
            }
            Assert.True(failures.Count == 0, string.Join("\n", failures));
            // Without this floor, a scan that found few or no classes would pass with nothing
            // checked.
            Assert.True(checkedCount > 250, "only " + checkedCount + " classes checked");
        }
    }
}
