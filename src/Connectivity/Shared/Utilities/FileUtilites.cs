/*
 * Returns a file name that is not in a given list by asking a caller-supplied function for new
 * base names with a rising counter, then re-attaching the original extension.
 */
using System;
using System.Collections.Generic;

namespace Connectivity.Shared.Utilities
{
    static class FileUtilites
    {
        public static string GetUniqueName(string fileName, List<string> existingFileNames, Func<string, int, string> nameCreator)
        {
            string retFilename = fileName;
            string extension = string.Empty;

            string filename;
            int index = fileName.LastIndexOf(".");

            if (index != -1)
            {
                extension = fileName.Substring(index);
                filename = fileName.Substring(0, index);
            }
            else
            {
                filename = fileName;
            }

            if (existingFileNames != null)
            {
                int suffix = 0;
                // For example, if "a.b.txt" is taken, the next try is nameCreator("a.b", 1) +
                // ".txt", and so on; a null list returns the name unchanged.
                while (existingFileNames.Contains(retFilename))
                {
                    suffix++;
                    retFilename = nameCreator(filename, suffix) + extension;
                }
            }

            return retFilename;
        }
    }
}
