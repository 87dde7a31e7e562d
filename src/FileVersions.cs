using System;
using System.Collections;

using Connectivity.Services.Document;
using Connectivity.Proxies.Document;
using Connectivity.Proxies.Utils;
using Connectivity.Common;
using Connectivity.Common.BatchPlot;
using Connectivity.Explorer.Admin;
using Connectivity.Application.VaultBase;
using Connectivity.Proxies.Security;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Provides access to the FileVersion services.
	/// </summary>
	public class FileVersions
	{
        public static Connectivity.Services.Document.FileVersions FileVersionServices
        {
            get
            {
                // Resolved on every access through Folders.DocumentService, so a changed server
                // connection is picked up automatically.
                return Folders.DocumentService.FileVersionServices;
            }
        }

        /// <summary>
        /// Downloads a file into a specified directory.
        /// </summary>
        /// <returns>void</returns>
        public static void DownloadFileVersion(FileVersion fileVer, string downloadToPath, DocumentServiceMethods.IMultiSiteSyncProvider syncProvider)
        {
            FileVersionServices.DownloadFileVersion(fileVer, downloadToPath, syncProvider);
        }

        /// <summary>
        /// Downloads a file into a specified directory with the provided name. This is a
        /// convenience function that is meant as a shortcut version of DownloadFileVersion.
        /// </summary>
        /// <returns>void</returns>
        public static void DownloadFileVersion(FileVersion fileVer, string downloadToPath, string fileName, DocumentServiceMethods.IMultiSiteSyncProvider syncProvider)
        {
            FileVersionServices.DownloadFileVersion(fileVer, downloadToPath, fileName, syncProvider);
        }


        /// <summary>
        /// Retrieves provided files relationships where the user specifies parents, children, or both.
        /// </summary>
        /// <param name="fileVersions">Files to get relationships from</param>
        /// <param name="relations">Specifies parents, or children, or both</param>
        /// <param name="recurse">True to get relations of the current file's relations, and so on until the end of the tree</param>
        /// <returns>arraylist of arraylists containing either File or FileRelation objects
        /// (use FileSearchCategories attribute filter).  Index 0 of the outer array is parents, Index 1 is children.
        /// </returns>
        public static ArrayList[] GetPathAssociations(FileVersion[] fileVersions, FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes fileAttribs)
        {
            return FileVersionServices.GetPathAssociations(fileVersions, relations, recurse, getLatest, fileAttribs);
        }
        
        /// <summary>
        /// Retrieves provided files relationships where the user specifies parents, children, or both.
        /// </summary>
        /// <returns>arraylist of arraylists containing either File or FileRelation objects
        /// (use FileSearchCategories attribute filter).  Index 0 of the outer array is parents, Index 1 is children.
        /// </returns>
        public static ArrayList[] GetDependencyAssociations(FileVersion[] fileVersions, FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes fileAttribs)
        {
            return FileVersionServices.GetDependencyAssociations(fileVersions, relations, recurse, getLatest, fileAttribs);
        }

        /// <summary>
        /// Returns file versions with the specified file version ids.
        /// </summary>
        /// <returns> ArrayList -- An array list of file versions </returns>
        public static ArrayList GetFileVersionsByIDs(long[] fileVersionIds)
        {
            return FileVersionServices.GetFileVersionsByIDs(fileVersionIds);
        }

        /// <summary>
        /// Finds files on which problems may exist when the user attempts to delete this file.  This
        /// function exists for performance reasons.  Only fileids of the children (dependents)
        /// are included in this list.
        /// </summary>
        /// <param name="current">File containing the children to check delete state on.</param>
        /// <param name="dependencies">Dependency contain the children to check the delete state on.</param>
        /// <returns>Arraylist of DeleteRestrictions indicating restrictions.</returns>
        public static ArrayList GetChildDependencyRestrictions(FileVersion current, FileVersion.Dependency[] dependencies)
        {
            return FileVersionServices.GetChildDependencyRestrictions(current, dependencies);
        }

        /// <summary>
        /// Retrieve BOMData for an array of file ids.  Returned arraylist is of BOMData objects.
        /// </summary>
        /// <returns> ArrayList -- of BOMData objects</returns>
        public ArrayList GetBOMDataByIds(long[] fileVersionIds)
        {
            return FileVersionServices.GetBOMDataByIds(fileVersionIds);
        }

        /// <summary>
        /// Retrieves the BOM data associated with a fileVersionId specified
        /// </summary>
        /// <returns>BOMData -- single object of BOMData</returns>
        public static BOMData GetBOMDataById(long fileVersionId)
        {
            return FileVersionServices.GetBOMDataById(fileVersionId);
        }

        /// <summary>
        /// Retrieves file duplicates where latest versions have the same name but differ in folder location.
        /// </summary>
        public static ArrayList GetLatestDuplicateVersionPaths()
        {
            return FileVersionServices.GetLatestDuplicateVersionPaths();
        }

        /// <summary>
        /// Retrieves latest file versions by given file names
        /// </summary>
        public static ArrayList GetLatestVersionPathsByNames(string[] fileNames)
        {
            return FileVersionServices.GetLatestVersionPathsByNames(fileNames);
        }
	}
}
