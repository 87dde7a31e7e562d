/*
 * Wraps a web-service folder for a grid and provides two static helpers that compare folder paths.
 * Both helpers normalise each path to end with "/", process paths from shortest to longest, and
 * test overlap with string Contains in either direction, so a match counts anywhere in the path
 * and not only as a prefix. GetOverlappingFolders reports every path that overlaps another, while
 * DiscardSubFolders keeps only the outermost folders.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Connectivity.Request.Document.Currency;
using FolderRequest = Autodesk.Connectivity.WebServices.Folder;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class GridControlFolder
    {
        public const string PATH_SEPERATOR = "/";
        public GridControlFolder(FolderRequest folder)
        {
            m_folder = folder;
        }

        public string FolderPath
        {
            get
            {
                return m_folder.FullName;
            }
        }

        public FolderRequest GetFolder()
        {
            return m_folder;
        }

        public static string[] GetOverlappingFolders(List<GridControlFolder> folders)
        {
            // Find any folders that are inside other folders that are of interest as there is no point displaying 
            // this information twice.
            List<string> checkedFolders = new List<string>();
            SortedSet<string> overlappingFolders = new SortedSet<string>();
            // Shorter paths come first, so a parent is checked before its sub folders.
            var orderedFolders = folders.Select(f => f.FolderPath).OrderBy(f => f.Length);
            foreach (string folderPath in orderedFolders)
            {
                string folderPathWithSeparator = folderPath.EndsWith(PATH_SEPERATOR) ? folderPath : folderPath + PATH_SEPERATOR;
                // Only the first earlier path that overlaps is paired with the current one.
                string checkedFolderPath = checkedFolders.FirstOrDefault(fp => fp.Contains(folderPathWithSeparator) || folderPathWithSeparator.Contains(fp));

                if (checkedFolderPath != null)
                {
                    // Both sides are reported with trailing separators; for example, "A" and "A/B"
                    // give {"A/", "A/B/"}. The sorted set drops duplicates and returns the paths
                    // in sorted order.
                    overlappingFolders.Add(folderPathWithSeparator);
                    overlappingFolders.Add(checkedFolderPath);
                }

                checkedFolders.Add(folderPathWithSeparator);
            }

            return overlappingFolders.ToArray<string>();
        }

        /// <summary>
        /// Given a collection of folders, this method discards the sub folders of a folder, leaving only the base folders.
        /// </summary>
        /// <param name="folders"></param>
        /// <returns></returns>
        public static List<GridControlFolder> DiscardSubFolders(List<GridControlFolder> folders)
        {
            var validParentFolderPaths = new HashSet<string>();
            var orderedFolders = folders.Select(f => f.FolderPath).OrderBy(f => f.Length);
            foreach (string folderPath in orderedFolders)
            {
                var folderPathWithSeparator = folderPath.EndsWith(PATH_SEPERATOR)
                    ? folderPath
                    : folderPath + PATH_SEPERATOR;
                var existingFolderPath =
                    validParentFolderPaths.FirstOrDefault(
                        fp => fp.Contains(folderPathWithSeparator) || folderPathWithSeparator.Contains(fp));

                if (existingFolderPath != null)
                {
                    // Because paths are ordered by length, an existing path can contain the
                    // current one only when the two are equal, so this branch swaps a duplicate
                    // for itself. Otherwise the current path lies inside a kept folder and is
                    // skipped.
                    if (existingFolderPath.Contains(folderPathWithSeparator))
                    {
                        validParentFolderPaths.Remove(existingFolderPath);
                    }
                    else
                    {
                        continue;
                    }
                }
                // Reached for paths that overlap nothing kept so far, and for duplicates.
                validParentFolderPaths.Add(folderPathWithSeparator);
            }
            // Filters the input list while keeping input order. Every input folder whose
            // normalised path was kept survives, so duplicates of a kept path all remain; for
            // example, "A", "A/B" and "C" keep "A" and "C".
            folders = folders
                .Where(folder =>
                {
                    var folderPath = folder.FolderPath.EndsWith(PATH_SEPERATOR)
                        ? folder.FolderPath
                        : folder.FolderPath + PATH_SEPERATOR;
                    return validParentFolderPaths.Contains(folderPath);
                })
                .ToList();

            return folders;
        }

        private FolderRequest m_folder;
    }
}
