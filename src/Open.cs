using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Enums;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.LinkHelpers;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Internal;

using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Request.Document.Currency;

using Connectivity.Request.Vault.Internal.Cache;
using Connectivity.Common.Vault;
using Connectivity.Services.Document;

using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Application.VaultBase;

using File = Connectivity.Services.Document.File;
using Folder = Connectivity.Services.Document.Folder;

namespace Connectivity.Explorer.Document {

    /// <summary>
    /// Encpsulation of the logic needed to pass the Document menu Open command.
    /// </summary>
    internal class Open
    {

        #region Members

        /// <summary>
        /// Opening is read-only unless CheckForRestrictions finds a checkout by this user on this
        /// machine.
        /// </summary>
        private EditAbility m_editable = EditAbility.ReadOnly;
        private string m_fileOpenBehaviorDefinitionKey;
        private OpenContext m_openContext;
        private List<PluginOperationNode> m_dependents;
        private PluginOperationNode m_projectNode;
        private List<PluginOperationNode> m_downloadList;
        private PluginOperationNode m_nodeToOpen;
        private bool m_getLatest;
        /// <summary>
        /// This is set in GetProjectDepdents and tells UndoCheckoutEditFile to leave alone a
        /// checkout that existed before this open.
        /// </summary>
        private bool bNodeToOpenWasPreviouslyCheckedOut;
        private string m_componentUniqueId;
        #endregion

        internal Open()
        {
            m_editable = EditAbility.ReadOnly;
        }

        #region Public Properties
        /// <summary>
        /// The ability for this file to be modified or not.
        /// </summary>
        internal EditAbility Editable
        {
            get { return m_editable; }
            set { m_editable = value; }
        }

        /// <summary>
        /// The behavior definition key used to obtain behavior definitions to override the handler's default Plugin OpenFileRequest values with
        /// </summary>
        internal string FileOpenBehaviorDefinitionKey
        {
            get { return m_fileOpenBehaviorDefinitionKey; }
            set { m_fileOpenBehaviorDefinitionKey = value; }
        }

        /// <summary>
        /// Should download latest version.
        /// </summary>
        internal bool GetLatest
        {
            get { return m_getLatest; }
            set { m_getLatest = value; } 
        }

        internal string ComponentUniqueId
        {
            get { return m_componentUniqueId; }
            set { m_componentUniqueId = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Allows caller (dialog) to undo checkout in the case of cancel button click or dependencies launch failure
        /// for a file that has been checked out preemptively to provide time for a better dependency resolution	within the vault.
        /// </summary>
        internal void UndoCheckoutEditFile()
        {
            // Make sure that this file was checked out by us, otherwise leave as is.
            if ((m_nodeToOpen != null) && (!bNodeToOpenWasPreviouslyCheckedOut))
            {
                //reset the top level file to the latest version
                RequestWrapper.UpdateToLatestFileVersionRequestWrapper(m_nodeToOpen.FileVersion.File);

                //undo checkout the file
                File latestVersionFile = m_nodeToOpen.FileVersion.File;

                // The file is made read-only again only when it was still checked out after
                // refreshing to the latest version.
                if (latestVersionFile.CheckedOut)
                {
                    RequestWrapper.UndoCheckoutRequestWrapper(latestVersionFile);
                    FileSystemUtils.SetFileReadOnlyStatus(new Autodesk.DataManagement.Client.Framework.Currency.FilePathAbsolute(m_nodeToOpen.LocalPath), true);
                }
            }
        }

        /// <summary>
        /// Method to get the operation tree from the handler.
        /// </summary>
        /// <param name="fileVersion">Initiating node.  A closed file.</param>
        /// <param name="getLatest">Define if downloading latest file or specific version.</param>
        /// <param name="useRevisionAPIs">Use Revision APIs to evaluate dependencies.</param>
        /// <param name="folderForFV">fv local's parent folder.</param>
        /// <returns>Dependency List.</returns>
        internal List<PluginOperationNode> GetProjectDepdents(Connectivity.Services.Document.FileVersion fileVersion, bool getLatest, bool useRevisionAPIs, Folder folderForFV)
        {
			//The open context defines how the open request will be resolved.  But this file may not have an extension handler, in that case
			//a generic handler should be called.
			m_openContext = RequestWrapper.GetOpenContextRequestWrapper(fileVersion.Name, fileVersion.FileClass.ToString());					

			//Get the dependents for this file.
            List<PluginOperationNode> dependentList = RequestWrapper.GetOpenDependentsRequestWrapper(m_openContext, fileVersion, getLatest, useRevisionAPIs, folderForFV);
			//Set the dependent list for the dialog, you don't want the top level file dependency in that list.
			if ((dependentList != null) && (dependentList.Any() ))
			{
				// The first node is the file being opened, so it is kept out of the dependents
				// list and held in m_nodeToOpen instead.
				m_dependents = new List<PluginOperationNode>(dependentList.Skip( 1));
				//Set the top level node for the file that is being opened.
				m_nodeToOpen = dependentList.First();
                if (m_nodeToOpen != null)
                {
                    //Establish if the node to open is checked out.
                    File latestVersionFile = RequestWrapper.GetLatestFileRequestWrapper(m_nodeToOpen.FileVersion.File);
                    if (latestVersionFile.CheckedOut)
                        bNodeToOpenWasPreviouslyCheckedOut = true;
                }
			}

            List<PluginOperationNode> projectFilesList = RequestWrapper.GetProjectFilesRequestWrapper(m_openContext, fileVersion, folderForFV);
			// When there are no project files, null is returned unchanged, and callers must treat
			// it as "none".
			if(projectFilesList == null)
				return projectFilesList;

			//Get the project file, but scan the list for a matching file version.  If there is a match stop and use the project returned.
			PluginOperationNode defaultProjectFile = GetDefaultProjectDependency();
			// A default project found in the candidate list wins on its own. Containment depends
			// on PluginOperationNode equality, and a null default never matches.
			if(projectFilesList.Contains(defaultProjectFile))
				return new List<PluginOperationNode>{defaultProjectFile};

			return projectFilesList;
        }

		/// <summary>
		/// Finds the project file as defined by the EPDM Project File preference tab.
		/// </summary>
		private PluginOperationNode GetDefaultProjectDependency()
		{
			string defaultProjectFileVaultPath = string.Empty;

			// An enforced project file location takes precedence over the project file the user
			// stored for this server and vault.
			bool enforceInventorProjectFileResponse = RequestWrapper.GetEnforceInventorProjectFileRequestWrapper();

			if (enforceInventorProjectFileResponse)
			{
				defaultProjectFileVaultPath = Connectivity.Explorer.Document.RequestWrapper.GetInventorProjectFileLocationRequestWrapper();
			}
			else
			{
				string vaultServer = ConnectionManager.Instance.Connection.Server;
				string vaultName = ConnectionManager.Instance.Connection.Vault;
				string filePath = VaultPreferences.GetUserProjectStorageFilePath(
					VaultPreferences.StorageAppType.Vdf, VaultPreferences.StorageServerType.ServerSpecific, vaultServer, vaultName);
				defaultProjectFileVaultPath = UserSpecifiedInventorProjectFile.GetInventorProjectFileVaultPath(filePath);
			}
			// A blank path, a missing file or a file with no parent folder all mean that no
			// default project applies.
			if (string.IsNullOrWhiteSpace(defaultProjectFileVaultPath)) return null;
			File defaultProjectFile= RequestWrapper.FindFileByPath(defaultProjectFileVaultPath);
			if (defaultProjectFile == null ) return null;

			Folder parrentFolder = defaultProjectFile.ParentFolders(ConnectionManager.Instance.Connection).FirstOrDefault();
			if(parrentFolder == null) return null;
			Connectivity.Request.Document.Currency.VirtualFolder folder = Connectivity.Request.Document.Currency.VirtualFolder.FromVirtualFolderPath(parrentFolder.FullName);

			return new PluginOperationNode(defaultProjectFile.FileVersion, folder);
		}

        /// <summary>
        /// Allows the consumer to set the project we found or the user selected.
        /// </summary>
        /// <param name="projectNode"></param>
        internal void SetProjectFile(PluginOperationNode projectNode)
        {
			// This requires GetProjectDepdents to have filled m_dependents first, or the Add below
			// will fail.
			m_projectNode = projectNode;

			//Get the latest version here.  The project may not be exactly as the user expects it to, i.e. it just checked-in a new version.
			RequestWrapper.UpdateToLatestFileVersionRequestWrapper(m_projectNode.FileVersion.File);

            m_dependents.Add(m_projectNode);
        }

        /// <summary>
        /// Method to retrieve local versions of the vault files.
        /// </summary>
        internal AcquireFilesResults DownloadFiles()
        {
            // Drop into the datamanagement layer and call Open.

            Connection connection = ConnectionManager.Instance.Connection;

            ProgressAcquireFilesSettings progressSettings = new ProgressAcquireFilesSettings(
                connection,
                ((Connectivity.Application.VaultBase.ApplicationClass)VaultExplorerAppBase.Instance).ExplorerForm.Handle,
                Resource.openCommand,
                true);

            // This asks the acquire step to also update vault status for the referenced files.
            progressSettings.OptionsResolution.UpdateReferencesModel.UpdateVaultStatus = true;                       

            var depFileVersions = new List<Connectivity.Services.Document.FileVersion>();

            
            // Only files that have no cached parent folders get a key. Their folders are then
            // fetched in one batched call rather than one call per file.
            Dictionary<long, Folder> parentFolderSelector = new Dictionary<long, Folder>();
            foreach (PluginOperationNode depNode in m_dependents)
            {
                depFileVersions.Add(depNode.FileVersion);
                if (!depNode.FileVersion.File.HasCachedParentFolders)
                    parentFolderSelector[depNode.FileVersion.MasterId] = null;
            }

            //cache the parent folders if not cached
            long[] masterIds = parentFolderSelector.Keys.ToArray();
            var foldersPerMasterIds = Connectivity.Services.Document.DocServices.Instance.GetParentFoldersByMasterIds(connection, masterIds);
            for (int index = 0; index < masterIds.Length; index++)
            {
                long masterId = masterIds[index];
                List<Folder> folders = foldersPerMasterIds[index];
                // The first parent folder is taken for each file. This assumes the service returns
                // at least one folder per master id.
                Folder folderToSelect = folders[0];
                parentFolderSelector[masterId] = folderToSelect;
            }

            // The cache is filled only after the batch lookup, because ParentFolders with a folder
            // argument seeds that selection.
            foreach (PluginOperationNode depNode in m_dependents)
            {
                if (!depNode.FileVersion.File.HasCachedParentFolders)
                {
                    Folder folderToSelect = parentFolderSelector[depNode.FileVersion.File.MasterId];
                    depNode.FileVersion.File.ParentFolders(connection, folderToSelect);
                }
            }

            foreach (PluginOperationNode depNode in m_dependents)
            {
                // Local roots are set to working folders before the download list is built from
                // these same nodes.
                depNode.SetLocalRootDirToWorkingFolder(connection);
            }

            var localNodeMap = new Dictionary<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity, PluginOperationNode>();
            m_downloadList = RequestWrapper.GetDownloadListRequestWrapper(m_openContext, m_dependents);
            foreach (PluginOperationNode node in m_downloadList)
            {
                IEntity vdfEntity = node.FileVersion.ConvertToVdfIEntity(connection);
                // The map lets results be matched back to their nodes by entity. A duplicate
                // entity in the download list would throw here.
                localNodeMap.Add(vdfEntity, node);
                progressSettings.AddEntityToAcquire(vdfEntity);
            }

            // Download VDF file selection always as the node to Launch.
            FileIteration vdfFileToAcquire = NodeToOpen.FileVersion.ConvertToVdfIEntity(connection) as FileIteration;
            localNodeMap.Add(vdfFileToAcquire, NodeToOpen);
            if (vdfFileToAcquire != null)
            {
                AcquireFilesSettings.AcquisitionOption aq = (Editable == EditAbility.ReadWrite)
                    ? AcquireFilesSettings.AcquisitionOption.Download | AcquireFilesSettings.AcquisitionOption.Checkout
                    : AcquireFilesSettings.AcquisitionOption.Download;
                progressSettings.AddFileToAcquire(vdfFileToAcquire, aq);
            }

            // Local paths and any new iterations reported by the acquire call are copied back onto
            // the matching nodes.
            AcquireFilesResults acquireResults = Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.AcquireFiles(progressSettings);
            // Finish here.
            foreach (FileAcquisitionResult fileResults in acquireResults.FileResults)
            {
                PluginOperationNode pluginNode;
                if (localNodeMap.TryGetValue(fileResults.File, out pluginNode))
                {
                    pluginNode.LocalPath = fileResults.LocalPath == null ? null : fileResults.LocalPath.FullPath;
                    if (fileResults.NewFileIteration != null)
                    {
                        pluginNode.FileVersion = new Connectivity.Services.Document.FileVersion(fileResults.NewFileIteration);
					}
                    if (NodeToOpen == pluginNode)
                    {
                        // The opened file joins the download list only when it was actually
                        // acquired, so it is included in GetRefreshList.
                        if (fileResults.Status != FileAcquisitionResult.AcquisitionStatus.Failed && fileResults.Status != FileAcquisitionResult.AcquisitionStatus.NotFound)
                        {
                            // If the VDF is missing from the download list, add it.
                            if (m_downloadList == null) { m_downloadList = new List<PluginOperationNode>(); }
                            m_downloadList.Add(m_nodeToOpen);
                        }
                    }
                }
            }

            return acquireResults;
        }

        /// <summary>
        /// Get the handler name.
        /// </summary>
        internal string OpenHandlerName
        {
            get { return m_openContext.HandlerName; }
        }

        /// <summary>
        /// Method to retrieve the openContext's HandlerDefaultFileOpenBehavior.
        /// </summary>
        /// <returns></returns>
        internal FileOpenBehaviorDefinition HandlerDefaultFileOpenBehavior
        {
            get { return m_openContext.HandlerDefaultFileOpenBehavior; }
        }

        /// <summary>
        /// Method to retrieve the openContext's FileOpenBehaviorDefinition for the specified behaviorKey.
        /// </summary>
        /// <param name="fileOpenBehaviorDefinitionKey"></param>
        /// <returns></returns>
        internal FileOpenBehaviorDefinition GetHandlerFileOpenBehavior(string fileOpenBehaviorDefinitionKey)
        {
            return m_openContext.GetFileOpenBehavior(fileOpenBehaviorDefinitionKey);
        }

        /// <summary>
        /// Method to retrieve the node to open (The requested file to open by the user).
        /// </summary>
        internal PluginOperationNode NodeToOpen
        {
            get { return m_nodeToOpen; }
        }

        /// <summary>
        /// Method to retrieve the final result of the Open (Open File) Plugin Request after all files have been downloaded.
        /// </summary>
        /// <returns></returns>
        internal OpenResultData GetOpenFileArguments()
        {
            // set component unique id for the node to open.
            if (m_nodeToOpen != null)
            {
                m_nodeToOpen.ComponentUniqueId = m_componentUniqueId;
            }

            // A UNC local path is replaced by the file's working-folder path before the open
            // request is built.
            if (m_nodeToOpen.LocalPath.StartsWith(@"\\"))
            {
                Connection connection = ConnectionManager.Instance.Connection;
                FileIteration nodeToOpenFile = NodeToOpen.FileVersion.ConvertToVdfIEntity(connection) as FileIteration;
                m_nodeToOpen.LocalPath = connection.WorkingFoldersManager.GetPathOfFileInWorkingFolder(nodeToOpenFile).FullPath;
            }
            return RequestWrapper.OpenRequestWrapper(m_openContext, m_editable, m_fileOpenBehaviorDefinitionKey, m_nodeToOpen, m_projectNode);   
        }

        internal List<File> GetRefreshList()
        {
            List<File> refreshList = new List<File>();

            if (m_downloadList != null)
            {
                List<File> latestVersonRequests = new List<File>();
                foreach (PluginOperationNode node in m_downloadList)
                {
                    File file = node.FileVersion.File;

                    if (file != null)
                    {
                        // Uncloaked files whose version is not the tip release of the tip revision
                        // are refreshed to their latest version. All others are refreshed as they
                        // are.
                        if (!file.Cloaked && (file.RevisionInfo != null && !file.RevisionInfo.IsTipReleasedOfTipRevision))
                        { latestVersonRequests.Add(file); }
                        else if (!refreshList.Contains(file))
                        { refreshList.Add(file); }
                    }
                }                
                if (latestVersonRequests.Count > 0)
                {
                    List<File> latestVersionFiles = RequestWrapper.GetLatestFilesRequestWrapper(latestVersonRequests);                    
                    if (latestVersionFiles != null)
                    {         
                        foreach (File latestfile in latestVersionFiles)
                        {
                            if (!refreshList.Contains(latestfile))
                            { refreshList.Add(latestfile); }
                        }                         
                    }
                }                
            }
            // The opened file is always refreshed, even when it is missing from the download list.
            if (m_nodeToOpen != null)
            {
                if (!refreshList.Contains(m_nodeToOpen.FileVersion.File))
                { refreshList.Add(m_nodeToOpen.FileVersion.File); }                    
            }

            return refreshList;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Returns false only for a null or cloaked file. Along the way it sets m_editable, so this
        /// must run before DownloadFiles.
        /// </summary>
        internal bool CheckForRestrictions(Connectivity.Services.Document.FileVersion fileVersion, ref ArrayList restrictionList)
        {
            if (fileVersion == null)
                return false;

            var file = fileVersion.File;

            // Cloaked files are not allowed
            if (file.Cloaked)
            {
                restrictionList.Add(new RestrictionReasonPair(Resource.cloakedFile, Resource.fileIsInaccessible));
                return false;
            }

            // A file checked out to this user on this machine can be edited in place.
            if (fileVersion.File.CheckedOut && FileUtils.IsFileCheckedOutToCurrentUser(fileVersion.File))
            {
                // The machine-name check is skipped when the configuration flag equals "true",
                // compared without regard to case.
                if (string.Compare(AppConfigurationManager.GetString("IgnoreCheckInMachineNameValidation"), "true", true) == 0 || string.Compare(fileVersion.File.CheckedOutMachine, Environment.MachineName, true) == 0)
                {
                    m_editable = EditAbility.ReadWrite;
                }
                else
                {
                    m_editable = EditAbility.ReadOnly;
                }
            }
            else
            {
                m_editable = EditAbility.ReadOnly;
            }

            return true;
        }
        internal static bool GetCommandState(Connectivity.Services.Document.FileVersion fv, bool needToCheckVersionNumber)
        {
            // A command is disabled when the version is older than the latest checked-in version,
            // but only if the caller asks for that check.
            if (fv == null || fv.File.Cloaked || (needToCheckVersionNumber && fv.VersionNumber < fv.File.MaxCheckedInVersionNumber))
                return false;
            FileInfo fileInfo = new FileInfo(fv.Name);
            // Executables are never offered for opening.
            if (string.Compare(fileInfo.Extension, ".exe", true) == 0)
                return false;
            return true;
        }
        internal static List<Connectivity.Services.Document.FileVersion> GetAssociatedDesignDocuments(Connectivity.Services.Document.FileVersion fv)
        {
            if (fv == null)
                return new List<Connectivity.Services.Document.FileVersion>();

            Connection connection = ConnectionManager.Instance.Connection;
            Dictionary<string, Autodesk.Connectivity.WebServices.File> associatedFiles = null;

            // Without revision support the lookup always follows the latest-version form;
            // otherwise the form depends on whether this iteration is the latest.
            if (!ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions"))
            {
                associatedFiles = Connectivity.Request.Document.Shared.Utils.FileUtils.GetAssociatedDesignDocumentPaths(connection, fv.MasterId, fv.Id, true, false);
            }
            else
            {
                FileIteration vdfFile = fv.ConvertToVdfIEntity(connection) as FileIteration;
                if (vdfFile.IsLatestVersion)
                {
                    associatedFiles = Connectivity.Request.Document.Shared.Utils.FileUtils.GetAssociatedDesignDocumentPaths(connection, fv.MasterId, fv.Id, true, false);
                }
                else
                {
                    associatedFiles = Connectivity.Request.Document.Shared.Utils.FileUtils.GetAssociatedDesignDocumentPaths(connection, fv.MasterId, fv.Id, false, true);
                }
            }
            
            List<Connectivity.Services.Document.FileVersion> fileVersions = new List<Connectivity.Services.Document.FileVersion>(associatedFiles.Count);
            foreach (Autodesk.Connectivity.WebServices.File file in associatedFiles.Values)
            {
                // The source file is excluded from its own list of associated documents.
                if (file.MasterId != fv.MasterId)
                    fileVersions.Add(new Connectivity.Services.Document.FileVersion(file));
            }

            return fileVersions;
        }
        #endregion
    }
}
