/*
 * Static helpers for walking vault folder trees and building paths: searching child folders by
 * name, trimming two virtual paths to their shared prefix, choosing a folder icon, collecting
 * files recursively, forming virtual file paths and testing whether a local file is held open
 * elsewhere. Virtual paths use '/' and physical paths use '\\', as the constants declare. The name
 * searches walk children through IExplorerTreenode.GetChildren depth-first, whereas the file
 * collector uses Folder.GetFolders. No method keeps state between calls.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Connectivity.Common;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Folder utilities to work with Explorer folders
    /// </summary>
    public class FolderUtils
    {
        /// <summary>
        /// Separator used by Combine and GetRelativePath when joining vault folder paths and file
        /// names.
        /// </summary>
        public const char VIRTUAL_PATH_DELIMETER = '/';

        public const char PHYSICAL_PATH_DELIMETER = '\\';

        public const string VIRTUAL_PATH_DELIMETER_AS_STRING = "/";

        public const string PHYSICAL_PATH_DELIMETER_AS_STRING = "\\";

        /// <summary>
        /// Depth-first: with bRecursive true, each child's subtree is searched before the next
        /// sibling is compared, so a match deep under an earlier child wins over a later direct
        /// child. Returns null when nothing matches.
        /// </summary>
        public static Folder FindSubFolder(Folder folder, string folderName, bool bRecursive)
        {
            Folder targetFolder = null;
            IExplorerTreenode parentNode = folder as IExplorerTreenode;
            foreach(Folder subFolder in parentNode.GetChildren())
            {
                // The length check is needed because the compare covers only folderName.Length
                // characters; without it "Parts" would match "Parts2". Case is ignored.
                if (subFolder.Name.Length == folderName.Length && 
                    String.Compare(subFolder.Name, 0, folderName, 0, folderName.Length, true, CultureInfo.InvariantCulture) == 0)
                {
                    targetFolder = subFolder;
                    break;
                }

                if (bRecursive) // recursive
                {
                    targetFolder = FolderUtils.FindSubFolder(subFolder, folderName, bRecursive);
                    if (targetFolder != null)
                        break;
                }
            }

            return targetFolder;
        }


        /// <summary>
        /// Trims two '/'-separated paths to their longest shared run of whole segments. Example:
        /// "$/A/B/C" and "$/A/D" become "$/A/B/C/" and "$/A/D/"; they first differ at index 4, the
        /// last shared '/' is at index 3, so the result is "$/A".
        /// </summary>
        public static string FindCommonPath(string prjCOI, string commonCOI)
        {
            // An empty commonCOI returns prjCOI unchanged, without the trailing slash added below.
            if (commonCOI.Length == 0)
                return prjCOI;

            if (!prjCOI.EndsWith("/"))
                prjCOI +="/";

            if (!commonCOI.EndsWith("/"))
                commonCOI += "/";

            // When the two paths are equal ignoring case, commonCOI comes back with its trailing
            // slash; otherwise the result has none, and the character loop below compares
            // case-sensitively.
            if (String.Compare(commonCOI, prjCOI, true) != 0)
            {
                int glength = (prjCOI.Length > commonCOI.Length) ? commonCOI.Length : prjCOI.Length; //compute smaller length
                // If no '/' is shared before the first difference, at stays 0 and the result is an
                // empty string.
                int at = 0;

                for(int i = 0; i < glength; i++)
                {
                    if(prjCOI[i] != commonCOI[i])    
                        break;
                    if(prjCOI[i] == '/')
                        at = i;
                }

                //--get subset of array where its unique
                commonCOI = commonCOI.Substring(0, at);
            }

            return commonCOI;
        }


        /// <summary>
        /// Unlike FindSubFolder, this search is always recursive and compares names exactly,
        /// including case; each child is tested and then its subtree searched before moving to the
        /// next sibling.
        /// </summary>
        private static Folder FindFolder(Folder parentFolder, string folderName)
        {
            Folder target = null;
            IExplorerTreenode parentNode = parentFolder as IExplorerTreenode;

            foreach(Folder folder in parentNode.GetChildren() )
            {
                if(folder.Name == folderName)
                {
                    target = folder;
                    break;
                }
                else
                {
                    Folder temp = FindFolder(folder, folderName);
                    if(temp!=null)
                    {
                        target=temp;
                        break;
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Determines if there is a selected folder in the explorer
        /// </summary>
        /// <param name="context">The current context session</param>
        public static Folder GetActiveFolder(ExplorerCommandContext context)
        {
            // Returns the first Folder in the navigation selection, skipping other object types,
            // or null when there is none or no selection set.
            ExplorerSelectionSet selectionSet = context.NavSelectionSet;
            if (selectionSet != null)
            {
                IEnumerator enumerator = selectionSet.Objects.GetEnumerator();
                while(enumerator.MoveNext())
                {
                    Folder folder = enumerator.Current as Folder;
                    if (folder != null)
                    {
                        return folder;
                    }
                }
            }

            return null;
        }

        public static int ImageIndexFromVirtualFolderPath(string virtualFolderPath)
        {
            try
            {
                // Any exception from the lookup or the IsLibrary check falls back to the plain
                // closed-folder icon, as do non-library folders.
                Folder folder = Folders.GetFolderByPath(virtualFolderPath);
                if (folder.IsLibrary)
                    return FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.LibraryFolderClosed);
            }
            catch
            {
                return FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.FolderClosed);
            }

            return FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.FolderClosed);
        }

        /// <summary>
        /// Reports true only when opening the file with the requested access, while sharing it for
        /// reading, fails with one of the two error codes below; a null or empty path, a missing
        /// file, a read-only file tested for write, an over-long path and every other open failure
        /// report false.
        /// </summary>
        public static bool IsFileLocked(string path, FileAccess fileAccess)
        {
            if (StringUtils.IsNullOrEmpty(path))
                return false;

            try
            {
                FileInfo fileInfo = new FileInfo(path);
                if (!fileInfo.Exists) // Just to be safe.
                    return false;

                // If the file is read-only we will check if it's locked in a later point.
                // But locking a read-only file for write would be irrelevant.
                if (fileAccess == FileAccess.Write && 
                    (fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    return false;
                }
            }
            catch (PathTooLongException)
            {
                // If the file doesn't exist, it's not locked.
                // This helps to simplify calling code when a project doesn't contain a file yet.
                return false;
            }

            try
            {
                // Opening succeeds only if no other handle conflicts with the requested access and
                // FileShare.Read; the stream is closed at once, so the file is held only for the
                // test.
                using (FileStream fs = System.IO.File.Open(path, FileMode.Open, fileAccess, FileShare.Read))
                {
                    // If you don't close the file explicitly the C# wrapper will print an error.
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                // ErrorWrapper exposes the exception's HRESULT through ErrorCode; the constants
                // below are those codes written as signed ints.
                ErrorWrapper en = new ErrorWrapper(ex);
                if (en != null)
                {
                    int i = en.ErrorCode;
                    // 0x80131620 is a general I/O error, 0x80070020 is a sharing violation
                    if (i == -2146232800 || i == -2147024864)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// The folder's own files come first, then each subfolder's files in depth-first order; the
        /// list returned by folder.GetFiles is the one extended and returned.
        /// </summary>
        public static ArrayList GetAllFilesInFolderAndSubfolders(Folder folder, File.Attributes fileAttribs)
        {
            ArrayList fileList = folder.GetFiles(fileAttribs);

            foreach (Folder childFolder in folder.GetFolders())
            {
                fileList.AddRange(GetAllFilesInFolderAndSubfolders(childFolder, fileAttribs));
            }
            return fileList;
        }
        public static string Combine(Folder folder, File file)
        {
            // Example: a folder with FullName "$/Designs" and a file "part.ipt" give
            // "$/Designs/part.ipt"; FullName is not checked for a trailing '/'.
            string res = folder.FullName + VIRTUAL_PATH_DELIMETER + file.Name;
            return res;
        }

        public static string GetRelativePath(Folder currentFolder, File filePathTo)
        {
            string filePathFrom = string.Empty;
            if (currentFolder != null)
            {
                filePathFrom = currentFolder.FullName;
            }
            // Only the first parent folder is used, so a file with several parents gets a path
            // built from that one.
            string fileParentFolder = filePathTo.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0].FullName;
            string relativePath = string.Empty;
            // A null currentFolder leaves filePathFrom empty, which every string starts with, so
            // the whole parent path is kept. Example: current "$/A", parent "$/A/B" and file
            // "x.txt" give "/B/x.txt", and the leading '/' is dropped below to give "B/x.txt".
            if (!fileParentFolder.StartsWith(filePathFrom))
            {
                relativePath = fileParentFolder + VIRTUAL_PATH_DELIMETER + filePathTo.Name;
            }
            else
            {
                relativePath = fileParentFolder.Remove(0, filePathFrom.Length) + VIRTUAL_PATH_DELIMETER + filePathTo.Name;
            }
            if (relativePath.StartsWith("/"))
            {
                relativePath = relativePath.Substring(1);
            }
            return relativePath;
        }
    }
}
