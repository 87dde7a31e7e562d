using System;
using System.Collections;

using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// File services
	/// </summary>
	/// <remarks>	
	/// See <see cref="File"/> and <see cref="FileVersion"/> for details about the class model.
	/// </remarks> 
	public class Files
	{
		#region file services
		
		/// <summary>
		/// The file services wrapper
		/// </summary>
		public static Connectivity.Services.Document.Files FileServices
		{
			// Reads through Folders.DocumentService each time, so all wrappers below use whatever
			// service instance is current at call time.
			get
			{
				return Connectivity.Explorer.Document.Folders.DocumentService.FileServices;
			}
		}

		#endregion file services

        #region get file lineage list methods

		/// <summary>
		/// Get an array list of all version numbers of a file, pass in either a file
		/// or a file version of the file lineage you want version numbers for
		/// </summary>
		/// <param name="file">file or file version to identify file lineage</param>
		/// <returns>ArrayList of integers which are version numbers</returns>
		public static ArrayList GetFileVersions(File file)
		{
			return Files.FileServices.GetFileVersions(file);
		}

		/// <summary>
		/// Gets FileVersions by MasterId
		/// </summary>
		/// <param name="masterIds">array of MasterIds</param>
		/// <returns>ArrayList of File objects or an error message string.</returns>
		public static System.Collections.ArrayList GetFileVersionsByMasterIds(long[] masterIds)
		{
			return Files.FileServices.GetFileVersionsByMasterIds(masterIds);
		}

		#endregion get file lineage list methods

		#region get file methods

        /// <summary>
		/// Gets the latest FileVersion of the current file
		/// </summary>
		/// <param name="file">File (specified by MasterId only)</param>
		/// <returns>latest File Version</returns>
		/// <remarks>
        /// At this time the FileName field is not populated.
        /// </remarks>
		public static FileVersion GetLatestFileVersion(File file)
		{
			return Files.FileServices.GetLatestFileVersion(file);
		}

        /// <summary>
		/// Get a File by MasterId only
		/// </summary>
		/// <param name="file">File (specified by MasterId only)</param>
		/// <returns>File object (file lineage)</returns>
		/// <remarks>
		/// This is a local method that wraps calls to the server.
		/// </remarks>
		public static File GetFileByMasterId(File file)
		{
			// Only MasterId is read from the argument; the rest of the passed File is ignored and
			// the full lineage comes from the server.
			return Files.GetFileByMasterId(file.MasterId);
		}

		/// <summary>
		/// Get a File by VersionId only
		/// </summary>
		/// <param name="file">File (specified by VersionId only)</param>
		/// <returns>File object (file lineage)</returns>
		/// <remarks>
		/// This is a local method that wraps calls to the server.
		/// </remarks>
		public static File GetFileByVersionId(File file)
		{
			// Reads file.FileVersion.VersionId, so the passed File must have a FileVersion set or
			// this throws NullReferenceException.
			return Files.GetFileByVersionId(file.FileVersion.VersionId);
		}

		/// <summary>
		/// Get a complete file lineage by MasterId only
		/// </summary>
		/// <param name="masterid">MasterId of file</param>
		/// <returns>File object (file lineage)</returns>
		/// <remarks>
		/// Returns complete file lineage - in the case of a checked out lineage,
		/// a third file version will be populated.
		/// </remarks>
		public static File GetFileByMasterId(long masterid)
		{
			return Files.FileServices.GetFileByMasterId(masterid);
		}

        /// <summary>
		/// Get a complete file lineage by VersionId only
		/// </summary>
		/// <param name="versionid">VersionId of file</param>
		/// <returns>File object (file lineage)</returns>
		/// <remarks>
		/// Returns complete file lineage - in the case of a checked out lineage,
		/// a third file version will be populated.
		/// </remarks>
		public static File GetFileByVersionId(long versionid)
		{
			return Files.FileServices.GetFileByVersionId(versionid);
		}

		/// <summary>
		/// Retrieves a specific version number of a file
		/// </summary>
		/// <param name="file">File (specified by MasterId only)</param>
		/// <param name="versionNumber">Specified version number of the file</param>
		/// <returns>FileVersion object</returns>
		public static FileVersion GetFileVersion(File file, int versionNumber)
		{
			return Files.FileServices.GetFileVersion(file, versionNumber);
		}
		#endregion get file methods

		#region file restriction methods

		/// <summary>
		/// Determines if a file can be deleted
		/// </summary>
		/// <param name="current">File to be examined</param>
		/// <returns>ArrayList of restriction code enums</returns>
		public static ArrayList GetFileDeleteRestrictions(File current)
		{
			return Files.FileServices.GetFileDeleteRestrictions(current);
		}

		/// <summary>
		/// Determines if an array of files and folders can be deleted
		/// </summary>
		/// <param name="files">List of Files to be examined</param>
		/// <param name="folders">List of Folders to be examined</param>
		/// <returns>an array of ArrayLists of restriction code enums</returns>
		public static ArrayList[] GetFileDeleteRestrictions(File[] files, Folder[] folders)
		{
			return Files.FileServices.GetFileDeleteRestrictions(files, folders);
		}

		/// <summary>
		/// Determines if a file can be locked
		/// </summary>
		/// <param name="current">File to be examined</param>
		/// <returns>ArrayList of restriction code enums</returns>
		public static ArrayList GetFileLockRestrictions(File current)
		{
			return Files.FileServices.GetFileLockRestrictions(current);
		}
        
        /// <summary>
		/// Determines if files can be locked
		/// </summary>
		/// <param name="masterIds">MasterIds of the Files to be examined</param>
		/// <returns>ArrayList of restriction code enums</returns>
		public static ArrayList GetFileLockRestrictionsByMasterIds(long[] masterIds)
		{
			return Files.FileServices.GetFileLockRestrictionsByMasterIds(masterIds);
		}

		/// <summary>
		/// Determines if files can be marked current
		/// </summary>
		/// <param name="masterIds">Master Ids of files to be examined</param>
		/// <returns>Multiple ArrayLists of restriction code enums</returns>
		public static ArrayList[] GetMarkCurrentFileStatusRestrictionsByMasterIds(long[] masterIds)
		{
			return Files.FileServices.GetMarkCurrentFileStatusRestrictionsByMasterIds(masterIds);
		}

		/// <summary>
		/// Determines if files can be marked out of date
		/// </summary>
		/// <param name="masterIds">Master Ids of files to be examined</param>
		/// <returns>Multiple ArrayLists of restriction code enums</returns>
		public static ArrayList[] GetMarkOutOfDateFileStatusRestrictionsByMasterIds(long[] masterIds)
		{
			return Files.FileServices.GetMarkOutOfDateFileStatusRestrictionsByMasterIds(masterIds);
		}

		#endregion file restriction methods

		#region file cancel out/undo checkout methods

		/// <summary>
		/// Cancels an outstanding checkout, cancels the file lineage
		/// </summary>
		/// <param name="file">File (MasterId only is sufficient)</param>
		/// <param name="downloadToPath">The local directory path to download the file contents to. If null passed, no download performed</param>
		/// <returns>A copy of the File Version (new current) provided if the operation was successful</returns>
		public static FileVersion UndoCheckout(File file, string downloadToPath)
		{
			return Files.FileServices.UndoCheckout(file, downloadToPath);
		}
		#endregion cancel out/undo checkout methods		 
			
		
		#region move file methods

			
        /// <summary>
		/// Moves the specified File lineage from one folder to another
		/// </summary>
		/// <param name="file">File to move</param>
		/// <param name="sourceFolder">folder (parent)</param>
		/// <param name="destinationFolder">folder (new parent)</param>
		public static void MoveFile(File file, Folder sourceFolder, Folder destinationFolder)
		{
			Files.FileServices.MoveFile(file, sourceFolder, destinationFolder);
		}

        /// <summary>
		/// Shares the specified File lineage into another folder
		/// </summary>
		/// <param name="file">File to share</param>		
		/// <param name="destinationFolder">folder (new parent)</param>
		public static void ShareFile(File file,  Folder destinationFolder)
		{
			Files.FileServices.ShareFile(file, destinationFolder);
		}		 
		#endregion move file methods		 

		#region file property methods				 
		
		/// <summary>
		/// Gets a collection of properties from file versions
		/// </summary>
		/// <param name="fileVersionIds">the ids of the file versions</param>
		/// <param name="propertyIds">the ids of the properties</param>
		/// <returns>an ArrayList of property objects</returns>
		public static ArrayList GetProperties(long[] fileVersionIds, long[] propertyIds)
		{
			return Files.FileServices.GetProperties(fileVersionIds, propertyIds);
		}
			
		/// <summary>
		/// Gets a property definition
		/// </summary>
		/// <param name="propSetId">the property set id</param>		
		/// <param name="propId">the property id</param>				
		/// <param name="dataType">the data type of the property</param>
		/// <returns>Property.Definition object being referenced</returns>
		public static File.Property.Definition FindPropertyDefinition(string propSetId, string propId, string dataType)
		{
			return Files.FileServices.FindPropertyDefinition(propSetId, propId, dataType);
		}

		/// <summary>
		/// Finds multiple property definitions
		/// </summary>
		/// <param name="propSetIds">property set ids</param>
		/// <param name="propIds">property ids</param>
		/// <param name="dataTypes">data types</param>
		public static System.Collections.ArrayList FindPropertyDefinitions(string[] propSetIds, string[] propIds, string[] dataTypes)
		{
			return Files.FileServices.FindPropertyDefinitions(propSetIds,propIds,dataTypes);
		}

		/// <summary>
		/// Update the property groups in the database.
		/// </summary>
		/// <param name="propGroups">list of property groups to update in the database</param>
		public static void UpdatePropertyGroups(System.Collections.ArrayList propGroups)
		{
			Files.FileServices.UpdatePropertyGroups(propGroups);
		}

		/// <summary>
		/// Deletes property groups in the database.
		/// </summary>
		/// <param name="propGroups">list of property groups to delete in the database</param>
		public static void DeletePropertyGroups(System.Collections.ArrayList propGroups)
		{
			Files.FileServices.DeletePropertyGroups(propGroups);
		}

		/// <summary>
		/// Add property groups to the database.
		/// </summary>
		/// <param name="propGroups">list of property groups to add to the database.</param>
		public static void AddPropertyGroups(System.Collections.ArrayList propGroups)
		{
			Files.FileServices.AddPropertyGroups(propGroups);
		}

		/// <summary>
		/// Get a collection of file property groups.
		/// </summary>
		/// <returns>collection of property groups.</returns>
		public static System.Collections.ArrayList GetAllPropertyGroups()
		{
			return Files.FileServices.GetAllPropertyGroups();
		}

		/// <summary>
		/// Update a property's Display Name (caching rules)
		/// </summary>
		/// <param name="propDefs">property definitions</param>
		public static void UpdatePropertyDisplayNames(System.Collections.ArrayList propDefs)
		{
			Files.FileServices.UpdatePropertyDisplayNames(propDefs);
		}

		/// <summary>
		/// Void the Property Definitions.
		/// </summary>
		/// <param name="propDefs">The list of property definitions to void.</param>
		public static void VoidPropertyDefinitions(System.Collections.ArrayList propDefs)
		{
			Files.FileServices.VoidPropertyDefinitions(propDefs);
		}
		
		/// <summary>
		/// Unvoid the Property Definitions.
		/// </summary>
		/// <param name="propDefs">The list of property definitions to unvoid.</param>
		public static void UnvoidPropertyDefinitions(System.Collections.ArrayList propDefs)
		{
			Files.FileServices.UnvoidPropertyDefinitions(propDefs);
		}

		/// <summary>
		/// Get all property definitions filtered by PropSet/PropGroup flags
		/// (No values, only ID's)
		/// </summary>			
		/// <returns>collection of properties</returns>
		public static System.Collections.ArrayList GetAllPropertyDefinitions()
		{
			return Files.FileServices.GetAllPropertyDefinitions();
		}

		/// <summary>
		/// Get all property definitions filtered by PropSet/PropGroup flags
		/// </summary>			
		/// <returns>collection of extended properties</returns>
		public static System.Collections.ArrayList GetAllPropertyDefinitionsExtended()
		{
			return Files.FileServices.GetAllPropertyDefinitionsExtended();
		}
			#endregion file property methods

		#region file search methods

		/// <summary>
        /// Find File Versions by File Attributes, Property and Folder search criteria
        /// </summary>
        /// <param name="folderIds">an array of folder ids to search in</param>
        /// <param name="recurseFolders">whether to recurse the folders or not</param>
        /// <param name="searchConditions">an array of search conditions to consider</param> 
        /// <param name="latestOnly">whether to return only latest version</param>
        /// <param name="fileAttribs">an array of fileAttribs to consider</param>
		/// <param name="removedCloakedFiles">whether or not to return files buried inside cloaked files</param>
        /// <returns>an ArrayList of File Version objects in the folder</returns>
        public static ArrayList FindFileVersions(long[] folderIds, bool recurseFolders, File.SearchCondition[] searchConditions,
            bool latestOnly, bool lastIterationOnly, File.Attributes fileAttribs, bool removedCloakedFiles)
        {
            return Files.FileServices.FindFileVersions(folderIds, recurseFolders, searchConditions,
                latestOnly, lastIterationOnly, fileAttribs, removedCloakedFiles);
        }

		/// <summary>
		/// Finds file paths base on search conditions
		/// </summary>
		/// <param name="folderIds">an array of folder ids to search in</param>
		/// <param name="recurseFolders">whether or not to recurse into folders</param>
		/// <param name="searchConditions">an array of search conditions</param>
		/// <param name="latestOnly">whether or not to retrieve only latest versions of files</param>
		/// <param name="fileAttribs">an array of fileAttribs to consider</param>
		/// <returns>an array list of file paths</returns>
        public static ArrayList FindFilePathsBySearchConditions(long[] folderIds, bool recurseFolders, File.SearchCondition[] searchConditions, bool latestOnly, File.Attributes fileAttribs)
        {
            return Files.FileServices.FindFilePathsBySearchConditions(folderIds, recurseFolders, searchConditions, latestOnly, fileAttribs);
        }

		#endregion file search methods		 

		#region checkin file methods
		

		/// <summary>
		/// Check in a new file version of a file
		/// </summary>
		/// <param name="file">File (MasterId only)</param>
		/// <param name="comment">String comment for new file version</param>
		/// <param name="keepCheckedOut">Whether to keep the file version checked out when done checking in</param>
		/// <param name="fullPathFileName">Filename and the full path</param>
		/// <param name="fileVersionDependencies">array of file version dependency objects - can be null</param>
		/// <param name="newName">new name for file</param>
		/// <param name="bomData">bom data associated with the file (can be null for no bom)</param>
		/// <param name="copyBOMForward">whether to copy the bom forward with the lineage if null data is passed</param>
		/// <returns>FileVersion object</returns>
		public static FileVersion CheckinFileWithDependencies(File file, string comment, bool keepCheckedOut, string fullPathFileName, FileVersion.Dependency[] fileVersionDependencies, string newName, BOMData bomData, bool copyBOMForward)
		{
			return Files.FileServices.CheckinFileWithDependencies(file, comment, keepCheckedOut, fullPathFileName, fileVersionDependencies, newName, bomData, copyBOMForward);
		}
		#endregion checkin file methods

		#region misc methods

		/// <summary>
		/// Gets the parents of all File Versions of the File Lineage.
		/// </summary>
		/// <param name="file">File (any file version works, MasterId only is sufficient)</param>
		/// <returns>Array of Folders</returns>
		public static Folder[] GetParentFolders(File file)
		{
			// Copies element by element into a new array of the same length, so the caller gets an
			// array separate from the one the service returned; a null result throws on
			// results.Length.
			Folder[] results= Files.FileServices.GetParentFolders(file);
			Folder[] finalResults= new Folder[results.Length];
			for(int i=0; i<results.Length; i++)
			{
				finalResults[i]=results[i];
			}
			return finalResults;
		}

		/// <summary>
		/// Get parent Folders by file ids array
		/// </summary>
		/// <param name="ids">ids of File objects to get parent folders</param>
		/// <returns>array of ArrayList of folders obtained by calling GetParentFolders(current file)</returns>
		public static System.Collections.ArrayList[] GetParentFoldersByMasterIds(long[] ids)
		{
			return Files.FileServices.GetParentFoldersByMasterIds(ids);
		}

		/// <summary>
		/// Find a File by full pathname
		/// </summary>
		/// <param name="filepath">full path name of file</param>
		/// <returns>File object or null</returns>
		public static File FindFilebyPath(string filepath)
		{
			return Files.FileServices.FindFilebyPath(filepath);
		}
		
		/// <summary>
		/// Find Files by full pathname and checksum.
		/// </summary>
		/// <param name="paths">arraylist of full path names of files</param>
		/// <param name="checksums">arraylist of long checksums corresponding to each file, matched based on arraylist index</param>
		/// <returns>an arraylist of files, matched based on arraylist index to the input paths and checksums, for any File objects that couldn't be matched, the return value is set to null</returns>
		public static ArrayList FindFilesByPathsAndChecksums(ArrayList paths, ArrayList checksums)
		{
			return Files.FileServices.FindFilesByPathsAndChecksums(paths, checksums);
		}

		/// <summary>
		/// GetFilesbyMasterIds
		/// </summary>
		/// <param name="masterIds">array of MasterIds</param>
		/// <returns>ArrayList of File objects or an error message string if a bad id was specified.</returns>
		public static System.Collections.ArrayList GetLatestFilesByMasterIds(long[] masterIds)
		{
			return Files.FileServices.GetLatestFilesByMasterIds(masterIds);
		}

		/// <summary>
		/// Given static file ids, get file paths where the files can be located
		/// </summary>
		/// <param name="fileIds">fileIds to lookup paths for</param>
		/// <returns>list of string paths for the file ids</returns>
		public static System.Collections.ArrayList GetFilePathsByFileIds(long[] fileIds)
		{
			return Files.FileServices.GetFilePathsByFileIds(fileIds);
		}
		
		/// <summary>
		/// Lock Files by masterids.
		/// </summary>
		/// <param name="masterIds">array of MasterIds to lock/unlock</param>
		/// <param name="locked">true to lock, false to unlock</param>
		/// <returns>File objects whose lock statuses could not be changed along with Lock Status message</returns>
		public static System.Collections.ArrayList LockFilesByMasterIds(long[] masterIds, bool locked)
		{
			return Files.FileServices.LockFilesByMasterIds(masterIds, locked);
		}

		/// <summary>
		/// Mark Files Current By MasterIds
		/// </summary>
		/// <param name="masterIds">array of master ids</param>
		public static void MarkFilesCurrentByMasterIds(long[] masterIds)
		{
			Files.FileServices.MarkFilesCurrentByMasterIds(masterIds);
		}

		/// <summary>
		/// Mark Files Need Updating By MasterIds
		/// </summary>
		/// <param name="masterIds">array of master ids</param>
		public static void MarkFilesNeedUpdatingByMasterIds(long[] masterIds)
		{
			Files.FileServices.MarkFilesNeedUpdatingByMasterIds(masterIds);
		}

		/// <summary>
		/// Mark Files Unknown by masterIds
		/// </summary>
		/// <param name="masterIds">array of master ids</param>
		public static void MarkFilesUnknownByMasterIds(long[] masterIds)
		{
			Files.FileServices.MarkFilesUnknownByMasterIds(masterIds);
		}

		/// <summary>
		/// Lock a file by masterid or unlock it
		/// </summary>
		/// <param name="masterId">the master id</param>
		/// <param name="locked">true to lock, false to unlock</param>
		/// <returns>updated File object</returns>
		public static File LockFileByMasterId(long masterId, bool locked)
		{
			return Files.FileServices.LockFileByMasterId(masterId, locked);
		}
		
		#endregion misc methods		 
			
		#region naming scheme stuff

		/// <summary>
		/// Gets all file naming schemes.
		/// </summary>
		/// <returns>collection of file naming schemes</returns>
		public static System.Collections.ArrayList GetAllFileNamingSchemes()
		{			
			return Files.FileServices.GetAllFileNamingSchemes();
		}

		/// <summary>
		/// Adds a file naming scheme
		/// </summary>
		/// <param name="scheme">name scheme</param>
		/// <returns>added scheme</returns>
		public static FileNamingScheme AddFileNamingScheme(FileNamingScheme scheme)
		{
			return Files.FileServices.AddFileNamingScheme(scheme);
		}
		
		/// <summary>
		/// Updates a file naming scheme
		/// </summary>
		/// <param name="scheme">scheme to update</param>
		/// <returns>updated scheme</returns>
		public static FileNamingScheme UpdateFileNamingScheme(FileNamingScheme scheme)
		{
			return Files.FileServices.UpdateFileNamingScheme(scheme);
		}

		/// <summary>
		/// delete's naming scheme
		/// </summary>
		/// <param name="schemeId">id to delete</param>
		public static void DeleteFileNamingScheme(long schemeId)
		{
			Files.FileServices.DeleteFileNamingScheme(schemeId);
		}

		/// <summary>
		/// Reserves descrpitions for a file naming scheme
		/// </summary>
		/// <param name="schemeId">scheme id to reserve for</param>
		/// <param name="size">the amount of ids to reserve</param>
		/// <returns>collection of scheme description's reserved</returns>
		public static System.Collections.ArrayList ReserveFileNamingDescriptions(long schemeId, int size)
		{
			return Files.FileServices.ReserveFileNamingDescriptions(schemeId,size);
		}

		/// <summary>
		/// Rollbacks a scheme description reserve operation
		/// </summary>
		/// <param name="schemeDescrs">reserved scheme descrps to rollback</param>
		public static void RollbackFileNamingDescriptions(System.Collections.ArrayList schemeDescrs)
		{
			Files.FileServices.RollbackFileNamingDescriptions(schemeDescrs);
		}	
		
		/// <summary>
		/// Sets a new default scheme
		/// </summary>
		/// <param name="schemeId">scheme to set as the default.</param>
		public static void SetDefaultScheme(long schemeId)
		{
			// Forwards to SetDefaultFileNamingScheme; the wrapper name differs from the service
			// method name.
			Files.FileServices.SetDefaultFileNamingScheme(schemeId);
		}

		#endregion naming scheme stuff

	} //class Files
} //namespace Connectivity.Explorer.Document
