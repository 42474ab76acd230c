using System.IO;
using System.Runtime.CompilerServices;
using Paris.Engine.Save;

namespace ParisGame.Tests
{
    /// <summary>Saves, achievements and leaderboards of the test run go to a fresh folder, never the user's own.</summary>
    internal static class TestUserFolder
    {
        [ModuleInitializer]
        internal static void Init()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ParisGame.Tests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            SaveSystemBase.UserFolder = dir;
        }
    }
}
