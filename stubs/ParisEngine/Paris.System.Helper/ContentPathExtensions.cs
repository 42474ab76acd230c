// Stand-in for the game's engine, which is not part of this code.
using System;
using System.IO;
using Paris.Engine.Context;

namespace Paris.System.Helper
{
    /// <summary>Turns file names found on disk into the content paths LoadContent takes.</summary>
    public static class ContentPathExtensions
    {
        public static string RemoveFileExtension(this string path)
        {
            return Path.ChangeExtension(path, null);
        }

        /// <summary>The path relative to the content folder (a relative path is returned as it is).</summary>
        public static string GetContentManagerRelativePath(this string path)
        {
            return Path.IsPathRooted(path) ? Path.GetRelativePath(ContextManager.ContentFolder, path) : path;
        }
    }
}
