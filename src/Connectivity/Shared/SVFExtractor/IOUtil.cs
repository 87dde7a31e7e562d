using System;
using System.Collections.Generic;
using System.IO;

namespace Connectivity.Shared.SVFExtractor
{
    /// <summary>
    /// Provides basic directory/file handling utilities for IO operations
    /// </summary>
    class IOUtil
    {
        /// <summary>
        /// Copies recursively and overwrites same-named files. Files already in destDir that are
        /// absent from the source are kept.
        /// </summary>
        public static void CopyDirectory(DirectoryInfo sourceDir, DirectoryInfo destDir)
        {
            if (!destDir.Exists) {
                destDir.Create();
            }

            // Copy all the files (overrides if exists)
            var files = sourceDir.EnumerateFiles();
            foreach (var file in files) {
                file.CopyTo(Path.Combine(destDir.FullName, file.Name), true);
            }

            // Copy all child dirs recursively
            var dirs = sourceDir.EnumerateDirectories();
            foreach (var dir in dirs) {
                // CreateSubdirectory also succeeds when the subdirectory already exists.
                var subDir = destDir.CreateSubdirectory(dir.Name);
                CopyDirectory(dir, subDir);
            }
        }

        public static void RenameDirectory(DirectoryInfo sourceDir, string newName)
        {
            if (!sourceDir.Exists)
            {
                return;
            }

            // newName is taken relative to the parent directory. Directory.Move throws if that
            // path already exists.
            var newPath = Path.Combine(Directory.GetParent(sourceDir.FullName).FullName, newName);

            // Rename using the Move method 
            Directory.Move(sourceDir.FullName, newPath);
        }

        /// <summary>
        /// Removes all files and child directories and subdirectories in the directory
        /// </summary>
        /// <param name="dir">Directory to delete all contents of</param>
        public static void ClearDirectory(DirectoryInfo dir)
        {
            // A missing directory counts as already cleared.
            if (!dir.Exists)
            {
                return;
            }

            var childFiles = dir.GetFiles();
            if (childFiles != null && childFiles.Length > 0)
            {
                var childFileInfos = dir.GetFiles();
                foreach (var fileInfo in childFileInfos)
                {
                    fileInfo.Delete();
                }
            }

            var childDirs = dir.GetDirectories();
            if (childDirs != null && childDirs.Length > 0)
            {
                foreach (var dirInfo in childDirs)
                {
                    // Deletes recursively, so nested content goes with it.
                    dirInfo.Delete(true);
                }
            }
        }

        /// <summary>
        /// Checks if directory does not contain any files or sub directories
        /// </summary>
        /// <param name="dir">Directory to check emptiness for</param>
        /// <returns>True if directory is empty, False otherwise</returns>
        public static bool IsDirectoryEmpty(DirectoryInfo dir)
        {
            // GetDirectories throws when dir does not exist.
            var childDirs = dir.GetDirectories();
            if (childDirs != null && childDirs.Length > 0)
            {
                return false;
            }

            var childFiles = dir.GetFiles();
            if (childFiles != null && childFiles.Length > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Try deleting the directory, if the directory is not empty,
        /// deletes the directory only if forceDelete is true
        /// </summary>
        /// <param name="dir">Directory to delete</param>
        /// <param name="forceDelete">true to force delete, false to delete on empty directories</param>
        /// <returns>true on successful delete, false on failed deletion (un-empty)</returns>
        public static bool DeleteDirectory(DirectoryInfo dir, bool forceDelete)
        {
            // A non-empty directory without forceDelete is left untouched.
            if (!forceDelete && !IsDirectoryEmpty(dir))
            {
                return false;
            }

            // DirectoryInfo.Delete() without the recursive flag only removes an empty directory,
            // so the contents are cleared first.
            ClearDirectory(dir);
            dir.Delete();
            return true;
        }

        /// <summary>
        /// Copy arbitrary source file to target destination folder
        /// </summary>
        /// <param name="destDir"></param>
        /// <param name="sourceFile"></param>
        public static void CopyFile(DirectoryInfo destDir, FileInfo sourceFile, string destFileName = null)
        {
            if (!destDir.Exists) {
                destDir.Create();
            }

            // Copy file (overrides if exists)
            sourceFile.CopyTo(Path.Combine(destDir.FullName, destFileName ?? sourceFile.Name), true);
        }
    }
}
