using System;
using System.CodeDom;
using System.IO;

namespace Connectivity.Explorer.Document.Utils
{
    /// <summary>
    /// Turns paths into the \\?\ form so Win32 file calls accept paths longer than the usual
    /// 260-character limit.
    /// </summary>
    static class LongPathFileUtil
    {
        /// prefix the '\\?\ to the file path
        private const string longPathSpecifier = @"\\?\";

        /// <summary>
        /// Get full file and folder names.
        /// </summary>
        public static string[] GetFullFileAndFolderNames(string[] filesAndFolders)
        {
            var data = new string[filesAndFolders.Length];
            for (var i = 0; i < filesAndFolders.Length; i++)
            {
                // The prefix needs an absolute path. With working folder C:\w, "a.txt" becomes
                // \\?\C:\w\a.txt.
                data[i] = GetLongPath(Path.GetFullPath(filesAndFolders[i]));
            }
            return data;
        }


        private static bool IsUnc(string path)
        {
            try
            {
                Uri result;
                // A path that cannot be parsed as an absolute URI is treated as not UNC.
                if (Uri.TryCreate(path, UriKind.Absolute, out result))
                {
                    return result.IsUnc;
                }
            }
            catch { }

            return false;
        }
        private static string GetLongPath(string path)
        {
            // UNC paths are returned unchanged because plain concatenation would not give a valid
            // prefixed UNC path. Already prefixed paths are kept as they are, so the prefix is
            // never doubled. A system without drive paths ('/' separators) has no such form.
            if (IsUnc(path) || path.StartsWith(longPathSpecifier) || Path.DirectorySeparatorChar != '\\')
                return path;
            return longPathSpecifier + path;
        }
    }
}
