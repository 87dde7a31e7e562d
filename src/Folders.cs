using System;
using System.Collections;
using Connectivity.Services.Document;
using Connectivity.Proxies.Document;
using Connectivity.Proxies.Utils;
using Connectivity.Explorer.Admin;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
	/// <summary>
    /// Provides access to folder services.
	/// </summary>
	public class Folders
	{
        private static Folder m_rootFolder;
        private static EventHandler m_onVaultSignout;
        private static SecurityContext m_securityContext;

        private static void BeginCall(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The cached service is rebuilt whenever the connection's security context object differs
        /// by reference, which is what a sign-in to another server produces. Rebuilding also drops
        /// the cached root folder, because it belongs to the old connection.
        /// </summary>
        internal static Service<PurgeRestriction> DocumentService
        {
            get
            {
                Service<PurgeRestriction> service = VaultExplorerAppBase.Services.Get<Service<PurgeRestriction>>();

                // if the service hasn't been initialized or a different connection has been made to the server
                // reinitialize the service
                SecurityContext securityContext = VaultExplorerAppBase.Instance.VaultManager.Connection.SecurityContext;
                if (service == null || m_securityContext != securityContext)
                {
                    m_securityContext = securityContext;
                    Connectivity.Services.Document.Factory factory = new DocumentFactory();
                    service = new Service<PurgeRestriction>(factory, m_securityContext);
                    // The new service is registered so that later accesses find it, and the next
                    // check then compares only the security context.
                    VaultExplorerAppBase.Services.Add<Service<PurgeRestriction>>(service);
                    m_rootFolder = null;

                    // BeginCall is an empty hook, attached so the service has a handler to invoke.
                    service.BeginCall = new EventHandler(BeginCall);
                }
                return service;
            }
        }

        public static Connectivity.Services.Document.Folders FolderServices
        {
            get
            {
                return DocumentService.FolderServices;
            }

        }

        /// <summary>
        /// Dropping the service and the root folder forces a fresh lookup after the next sign-in.
        /// The handler unsubscribes itself so it runs once per root-folder fetch.
        /// </summary>
        private static void OnVaultSignout(object sender, EventArgs e)
		{			
            VaultExplorerAppBase.Services.Remove<Service<PurgeRestriction>>();
            m_rootFolder = null;
            VaultExplorerAppBase.Instance.AppSignout -= m_onVaultSignout;
            m_onVaultSignout = null;
		}



		/// <summary>
        /// Retrieves the root server folder from the folder cache. The root folder is cached in memory and
        /// cleared when the connection to the server is closed.
		/// </summary>
		public static Folder GetRootFolder()
		{
			// The sign-out handler is subscribed only when the root is fetched, and it clears
			// m_rootFolder. A context change inside DocumentService also nulls the root without
			// unsubscribing, so the next fetch subscribes a second handler and overwrites the
			// stored delegate.
			if (m_rootFolder == null)
			{
				m_onVaultSignout = new EventHandler(OnVaultSignout);
				VaultExplorerAppBase.Instance.AppSignout += m_onVaultSignout;

                // FolderServices is read after the subscription, so the service can be rebuilt
                // here for a new connection before the root is fetched.
                m_rootFolder = FolderServices.GetRootFolder();
			}

			return m_rootFolder;
		}


        /// <summary>
        /// Retrieves a folder based on the folder id.
        /// </summary>
        public static Folder GetFolder(long folderId)
        {
            return FolderServices.GetFolder(folderId);
        }

		/// <summary>
		/// Returns an array of folder objects based on a parent folder id.
		/// </summary>
		/// <param name="parentFolder">Parent folder which holds other folders.</param>
		/// <param name="recurse">Recursion flag set to return all child folders of child folders.</param>
		/// <returns>ArrayList -- An array list of folder objects.</returns>
		public static ArrayList GetFolders(Folder parentFolder, bool recurse)
		{
            return FolderServices.GetFolders(parentFolder, recurse);
		}


		/// <summary>
		/// Retrieves a list of files contained in a folder.
		/// </summary>
		/// <param name="fileAttribs">File table attribute of files that will be returned.</param>
		/// <returns>ArrayList -- An array list of file objects.</returns>
		public static ArrayList GetFiles(Folder parentFolder, File.Attributes fileAttribs)
		{
            return FolderServices.GetFiles(parentFolder, fileAttribs);
		}

        /// <summary>
        /// Retrieves latest file versions for all the provided folders.  Which attributes to
        /// retrieve are set in the attribute field.
        /// </summary>
        /// <returns>arraylist of arraylists.  Each index value in the array represents a folder.
        /// A folder index value contains all of the files in that folder.
        /// </returns>
        public static ArrayList[] GetLatestFileVersions(Folder[] folders, File.Attributes fileAttribs)
        {
            return FolderServices.GetLatestFileVersions(folders, fileAttribs);
        }

        /// <summary>
        /// Retrieves latest file versions for a specific folder.  Which attributes to retrieve
        /// are set in the attribute field.
        /// </summary>
        /// <returns>arraylist containing all of the the files in the folder specified.
        /// </returns>
        public static ArrayList GetLatestFileVersions(Folder parentFolder, File.Attributes fileAttribs)
        {
            return FolderServices.GetLatestFileVersions(parentFolder, fileAttribs);
        }

        /// <summary>
        /// Updates the folder name
        /// </summary>
        /// <returns>Folder -- Returns the new folder with the updated folder name</returns>
        public static Folder UpdateFolderName(Folder currentFolder, string folderName)
        {
            return FolderServices.UpdateFolderName(currentFolder, folderName);
        }


        /// <summary>
        /// Inserts a folder into the database and returns the new folder so the caller gets
        /// the new folder id.
        /// </summary>
        /// <returns>Folder -- The newly created folder with actual folder id set (note childfolders and files will not be set)</returns>
        public static Folder AddFolder(Folder parentFolder, string name, bool isLib)
        {
            return FolderServices.AddFolder(parentFolder, name, isLib);
        }


        /// <summary>
        /// Deletes a folder and all of its child folders
        /// </summary>
        public static void DeleteFolder(Folder current)
        {
            FolderServices.DeleteFolder(current);
        }

        /// <summary>
        /// Deletes a folder and all of its child folders.  This
        /// function provides no restrictions.
        /// </summary>
        public static void DeleteFolderUnconditional(Folder current)
        {
            FolderServices.DeleteFolderUnconditional(current);
        }

        /// <summary>
        /// Deletes a file version from the database and the vault
        /// </summary>
        public static void DeleteFile(Folder folder, File current)
        {
            FolderServices.DeleteFile(folder, current);
        }

        /// <summary>
        /// Deletes a file version from the database and the vault (no file restriction checks are performed)
        /// </summary>
        public static void DeleteFileUnconditional(Folder folder, File current)
        {
            FolderServices.DeleteFileUnconditional(folder, current);
        }

        /// <summary>
        /// Identifies files on which problems will or may exist when the user
        /// attempts to delete this folder.
        /// </summary>
        /// <returns>ArrayList of DeleteRestrictions indicating files and restrictions.
        /// </returns>
        public static ArrayList GetFolderDeleteRestrictions(Folder current)
        {
            return FolderServices.GetFolderDeleteRestrictions(current);
        }

        /// <summary>
        /// Identifies files on which problems will or may exist if the user
        /// attempts to rename the folder
        /// </summary>
        /// <returns>ArrayList of DeleteRestrictions indicating files &amp; restrictions.
        /// </returns>
        public static ArrayList GetFolderRenameRestrictions(Folder current, string newName)
        {
            return FolderServices.GetFolderRenameRestrictions(current, newName);
        }

        /// <summary>
        /// Identifies files on which problems will or may exist if the user
        /// attempts to move the folder
        /// </summary>
        /// <returns> ArrayList -- of DeleteRestrictions indicating files &amp; restrictions</returns>
        public static ArrayList GetFolderMoveRestrictions(Folder current, Folder newParentFolder)
        {
            return FolderServices.GetFolderMoveRestrictions(current, newParentFolder);
        }

        /// <summary>
        /// Returns a folder object that is associated with the folder path specified.
        /// </summary>
        /// <returns>Folder object</returns>
        public static Folder GetFolderByPath(string folderPath)
        {
            return FolderServices.GetFolderByPath(folderPath);
        }

        /// <summary>
        /// Returns whether the specified path folder exists.
        /// </summary>
        public static bool FolderPathExists(string folderPath)
        {
            return FolderServices.FolderPathExists(folderPath);
        }

        /// <summary>
        /// Adds a file to the DB and to the Vault.
        /// </summary>
        /// <returns>File    - File object containing the file id</returns>
        public static File AddFile(Folder current, string fullPathFileName, string comment, 
            long[] dependFileIds, string[] dependSources, long[] attachFileIds, string[] attachSources,
            BOMData bomData, DocumentServiceProxy.FileClassification fileClass,bool hidden)
        {
            return FolderServices.AddFile(current, fullPathFileName, comment, dependFileIds, dependSources,
                attachFileIds, attachSources, bomData,  fileClass, hidden);
        }

        /// <summary>
        /// Update folder unc path
        /// </summary>
        public static bool UpdateFolderUNCPath(Folder current, string uncPath)
        {
            return FolderServices.UpdateFolderUNCPath(current, uncPath);
        }

        /// <summary>
        /// Move folder to a new parent folder
        /// </summary>
        public static void MoveFolder(Folder childFolder, Folder newParentFolder)
        {
            FolderServices.MoveFolder(childFolder, newParentFolder);
        }

        /// <summary>
        /// Returns whether the parameter folder is special factory root folder or not.
        /// </summary>
        public static bool IsFactoryFolder(Folder folder)
        {
            return FolderServices.IsFactoryFolder(folder);
        }

    }
}
