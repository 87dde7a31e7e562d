using System;
using System.Collections.Generic;
using System.Configuration;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Request.Runtime;
using Autodesk.DataManagement.Client.Framework.Vault;

namespace Connectivity.Explorer.Document
{
    //Associated with the types of objects this command operates on
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]    
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject), AppliesToPreviewViewOnly=true)]
    public class UpdateViewCommand : ExplorerCommand
    {
        Connectivity.Services.Document.FileVersion m_specifiedFileVersion;
        bool m_isSpecifiedFileVersonAssigned;
        List<IExplorerObject> m_specifiedNeedUpdatedObjects = new List<IExplorerObject>();

        #region Constructor
        public UpdateViewCommand()
        {
            // The parameterized constructor chains here, so this flag and the empty list apply to
            // both construction paths.
            UsesNavContainment = true;
            m_isSpecifiedFileVersonAssigned = false;
            m_specifiedNeedUpdatedObjects = new List<IExplorerObject>();
        }

        /// <summary>
        /// Private; it is reached only through the static UpdateView, which pins a file version so
        /// that OnExecute skips reading the selection.
        /// </summary>
        UpdateViewCommand(Connectivity.Services.Document.FileVersion fv)
            : this()
        {
            m_specifiedFileVersion = fv;
            m_isSpecifiedFileVersonAssigned = true;
        }

        #endregion

        #region Override ExplorerCommand Methods
        /// <summary>
        /// Executes the update view command
        /// </summary>
        /// <param name="context">Context for the current command</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            // Execute logic to update the file view.

            // Clear form cache everytime.
            RequestWrapper.ClearInventorProjectFileCacheWrapper();

            // If the files is not specified, Obtain the file version selcetd
            if (!m_isSpecifiedFileVersonAssigned && context != null && context.CurrentSelectionSet != null)
            {
                // Can return null when the first selected object is neither a file nor a file
                // version; the refreshed file's version is then used below.
                m_specifiedFileVersion = this.GetSelectFileVersion(context);

                // We want to use the version associated with the latest file
                // revision because we may ask to view version 1 and then get 
                // refreshed to some version higher number
                List<Connectivity.Services.Document.File> iFileList =
                    CommandUtils.RefreshFileListFromSelectionSet(context.CurrentSelectionSet);

                if (iFileList == null || iFileList.Count == 0)
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.itemsLostFromSelectionSet, Resource.errorDlgTitle);
                    return;
                }

                // Only the first refreshed file is used, which matches OnUpdate enabling the
                // command for a single selection only.
                Connectivity.Services.Document.FileVersion iFileVersion = iFileList[0].FileVersion;

                // If the original selected file version object is the same as the refreshed
                // version, there's no point to switch it (any version is fine), but if we have a FileView
                // already, we want to use that instead of FileVersion.
                if (m_specifiedFileVersion == null ||
                    m_specifiedFileVersion.VersionNumber == iFileVersion.VersionNumber ||
                    context.CurrentSelectionSet.Objects[0] is FileExplorerObject)
                    m_specifiedFileVersion = iFileVersion;
            }

            // Create the update view object
            Connectivity.Explorer.Document.ViewModel.UpdateView iUpdater =
                new Connectivity.Explorer.Document.ViewModel.UpdateView(m_specifiedFileVersion, m_isSpecifiedFileVersonAssigned);

            // The true argument is passed through unchanged; its meaning belongs to
            // MultiSiteSyncProvider.
            iUpdater.MultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);

            // Create the manager to handle the update view
            UpdateViewManager iUpdaterManager = new UpdateViewManager(iUpdater);

            // Attempt to do the update
            if (!iUpdaterManager.UpdateView())
            {
                // A failed or declined update skips every UI change below, including the final
                // file refresh.
                return;
            }
            if (m_specifiedNeedUpdatedObjects.Count > 0)
            {
                foreach (IExplorerObject ieObject in m_specifiedNeedUpdatedObjects)
                {
                    if (ieObject is FileExplorerObject)
                    {
                        context.ChangeList.OnUpdate(ieObject, true);
                    }
                    else if (ieObject is FileVersionExplorerObject)
                    {
                        // A version row is refreshed through its parent file, so the file entry in
                        // the list updates rather than the version entry.
                        FileVersionExplorerObject fveObject = ieObject as FileVersionExplorerObject;
                        Connectivity.Services.Document.File fileObject = fveObject.FileVersion.File;
                        context.ChangeList.OnUpdate(new FileExplorerObject(fileObject), true);
                    }
                    else
                    {
                        context.ChangeList.OnUpdate(ieObject, true);
                    }
                }
            }

            FileRecord fr = iUpdater.FileRecord;
            bool hiddenFilesVisible = HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.Visible;

            //handle to add/remove some viewable dwfs from the ui layer
            if (hiddenFilesVisible)
            {
                // DWF additions and removals are pushed to the view only while hidden files are
                // shown, because the viewable files are not listed otherwise.
                if (fr.CheckedInDwf != null || fr.AddedDwf != null)
                {
                    // When the originals are deleted, the new DWF is added and the deleted one is
                    // removed in every parent folder of AddedDwf.
                    if (fr.DeleteOriginalDwfs())
                    {
                        // Parent folders are read from AddedDwf, or from CheckedInDwf when only
                        // that is set.
                        foreach (Connectivity.Services.Document.Folder parFolder in
                            (fr.AddedDwf ?? fr.CheckedInDwf).ParentFolders(ConnectionManager.Instance.Connection))
                        {
                            DocFolder explorerObject = new DocFolder(parFolder);

                            if (fr.CheckedInDwf != null)
                            {
                                context.ChangeList.OnAddition(new FileExplorerObject(fr.CheckedInDwf), explorerObject);
                            }
                            else
                            {
                                context.ChangeList.OnAddition(new FileExplorerObject(fr.AddedDwf), explorerObject);
                            }

                            context.ChangeList.OnRemoval(new FileExplorerObject(fr.DeletedDwf), explorerObject);
                        }
                    }
                    else if (fr.AddedDwf != null)
                    {
                        foreach (Connectivity.Services.Document.Folder parFolder
                            in fr.AddedDwf.ParentFolders(ConnectionManager.Instance.Connection))
                        {
                            DocFolder explorerObject = new DocFolder(parFolder);
                            context.ChangeList.OnAddition(new FileExplorerObject(fr.AddedDwf), explorerObject);
                        }
                    }
                    else if (fr.CheckedInDwf != null)
                    {
                        context.ChangeList.OnUpdate(new FileExplorerObject(fr.CheckedInDwf), true);
                    }
                }
            }

            // Always refreshes the file that owns the viewed version, whatever happened with the
            // DWFs above.
            Connectivity.Common.Utilities.ForceFileRefresh(context, new FileExplorerObject(m_specifiedFileVersion.File));

        }

        /// <summary>
        /// Updates the passed in command state object
        /// </summary>
        /// <param name="context">Context of the current command</param>
        /// <param name="commandState">Command state object to update</param>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // Command state is visible.
            commandState.Visible = true;

            // Set the state as disabled by default.
            commandState.Enabled = false;

            // Get the current selection set to use.
            ExplorerSelectionSet iSelSet = context.CurrentSelectionSet;

            // Ensure the selection set is valid.
            if (iSelSet == null || iSelSet.Objects.Count == 0 || iSelSet.Objects.Count > 1)
            {
                // More than one selected object also disables the command, because only a single
                // version can be viewed.
                return;
            }

            // We can update view with only 1 object selected.
            // Get the file version.
            Connectivity.Services.Document.FileVersion iFileVersion =
                CommandUtils.GetSingleSelectedFileVersion(context, true);

            // Need update view ?
            if (!NeedUpdateView(iFileVersion))
            {
                return;
            }

            commandState.Enabled = true;
        }

        #endregion

        private Connectivity.Services.Document.FileVersion GetSelectFileVersion(ExplorerCommandContext context)
        {
            Connectivity.Services.Document.FileVersion iFileVersion = null;

            ExplorerSelectionSet iSelSet = context.CurrentSelectionSet;

            if (iSelSet != null && iSelSet.Objects.Count >= 1)
            {
                FileExplorerObject iFileExplorerObj = iSelSet.Objects[0] as FileExplorerObject;

                if (iFileExplorerObj != null)
                {
                    iFileVersion = iFileExplorerObj.File.FileVersion;
                }
                else
                {
                    FileVersionExplorerObject fvExplorerObj = iSelSet.Objects[0] as FileVersionExplorerObject;

                    if (fvExplorerObj != null)
                    {
                        iFileVersion = fvExplorerObj.FileVersion;
                    }
                }
            }

            return iFileVersion;
        }

        /// <summary>
        /// Check whether it need update the view with the file version.
        /// </summary>
        /// <param name="fileversion">The file version to check</param>
        /// <returns>
        /// <c>true</c> - It will update the view. <br/>
        /// <c>false</c> - Keep silence when press F3.
        /// </returns>
        public static bool NeedUpdateView(Connectivity.Services.Document.FileVersion fileversion)
        {
            if (null == fileversion)
            {
                return false;
            }

            // Check the type.
            if (!FilePreviewerManager.Support(fileversion.Name)
                && Connectivity.Common.FileSystemRequest.IsFileViewable(fileversion.Name))
            {
                return false;
            }

            // It's a cloaking file, the viewer have no interest at all.
            if (fileversion.File.Cloaked)
            {
                return false;
            }

            // if we're looking at a current version (versionNumber == maxCheckedInVersionNumber - 1).
            // we have to look it from the local WF folder, rather than the vault
            if (fileversion.File.CheckedOut &&
                fileversion.VersionNumber > fileversion.File.MaxCheckedInVersionNumber)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Simulates a Launch With Viewer command without needing a full explorer command context.
        /// </summary>
        /// <param name="specifiedFileVersion">The file version to update the view for.</param>
        /// <param name="needUpdatedObjects">Explorer objects to refresh after the view is updated.</param>
        public static void UpdateView(Connectivity.Services.Document.FileVersion specifiedFileVersion, List<IExplorerObject> needUpdatedObjects)
        {
            if (!NeedUpdateView(specifiedFileVersion))
            {
                return;
            }
            // The private constructor marks the version as assigned, so OnExecute never reads a
            // selection set from this context.
            UpdateViewCommand cmdUpdateView = new UpdateViewCommand(specifiedFileVersion);
            if (needUpdatedObjects != null)
            {
                foreach (IExplorerObject ieObject in needUpdatedObjects)
                {
                    // Duplicate objects are skipped so that each one is refreshed only once after
                    // the update.
                    if (!cmdUpdateView.m_specifiedNeedUpdatedObjects.Contains(ieObject))
                    {
                        cmdUpdateView.m_specifiedNeedUpdatedObjects.Add(ieObject);
                    }
                }
            }

            //  Grab the analytics information to be drop off along with this doc
            Dictionary<string, string> fileData = new Dictionary<string, string>();
            // Analytics data is passed through the command context under the common attributes
            // key.
            fileData.Add("FileExtension", Common.Utils.Path.GetFileExtensionWithoutDot(specifiedFileVersion.EntityName));
            fileData.Add("FileClassification", specifiedFileVersion.FileClass.ToString());

            // We need a command context to make a call to a command.
            DynamicCommandContext context = new DynamicCommandContext();
            // DynamicCommandContext is built empty apart from this attribute, so ChangeList and
            // CurrentSelectionSet depend entirely on how that class is set up.
            context.Add(Framework.CommandManager.CommonCommandAttributes, fileData);

            // Fire the command
            cmdUpdateView.Execute(context);
        }
    }

    /// <summary>
    /// Class that contains a file and its relationship data.
    /// </summary>
    public class FileRecord
    {
        /// <summary>
        /// Constructor for a FileRecord.
        /// </summary>
        /// <param name="fileVersion">The FileVersion the FileRecord will hold.</param>
        public FileRecord(Connectivity.Services.Document.FileVersion fileVersion)
        {
            m_fileVersion = fileVersion;
        }

        /// <summary>
        /// The relationship data.  It is a dictionary of version ids with versionrecords.
        /// </summary>
        public Dictionary<long, VersionRecord> GetVersionDictionary()
        {
            // Dictionary.Add throws ArgumentException if two records share a version Id, so
            // VersionData must hold each version only once.
            Dictionary<long, VersionRecord> dictionary = new Dictionary<long, VersionRecord>(VersionData.Count);

            foreach (VersionRecord record in VersionData)
            {
                dictionary.Add(record.Version.Id, record);
            }

            return dictionary;
        }

        /// <summary>
        /// The FileVersion that gets launched with the viewer.
        /// </summary>
        public Connectivity.Services.Document.FileVersion FileVersion
        {
            get
            {
                return m_fileVersion;
            }
        }

        /// <summary>
        /// The Dwf creation object outline indicating the dwf that was added.
        /// </summary>
        public Connectivity.Services.Document.File AddedDwf
        {
            get
            {
                return m_addedDwf;
            }
            set
            {
                m_addedDwf = value;
            }
        }

        /// <summary>
        /// The Dwf creation object outline indicating the dwf that was checkedin.
        /// </summary>
        public Connectivity.Services.Document.File CheckedInDwf
        {
            get
            {
                return m_checkedInDwf;
            }
            set
            {
                m_checkedInDwf = value;
            }
        }

        /// <summary>
        /// The Dwf creation object outline indicating the dwf that was deleted.
        /// </summary>
        public Connectivity.Services.Document.File DeletedDwf
        {
            get
            {
                return m_deletedDwf;
            }
            set
            {
                m_deletedDwf = value;
            }
        }

        /// <summary>
        /// Return whether there are out of order dwf's in the tree.
        /// </summary>
        public bool HasOutOfOrderDwfs
        {
            get
            {
                // Computed once and cached; later changes to VersionData are not reflected in this
                // value.
                if (!m_hasOutOfOrderDwfs.HasValue)
                {
                    m_hasOutOfOrderDwfs = false;

                    bool needsDwf = false;

                    foreach (VersionRecord record in VersionData)
                    {
                        // Out of order means a record with a DWF that is still valid comes after
                        // an earlier record that needs one. For example, needs, then has, gives
                        // true; has, then needs, gives false.
                        if (record.HasDwf && !record.NeedsDwf)
                        {
                            if (needsDwf)
                            {
                                m_hasOutOfOrderDwfs = true;
                                break;
                            }
                        }

                        if (record.NeedsDwf)
                        {
                            needsDwf = true;
                        }
                    }
                }

                return m_hasOutOfOrderDwfs.Value;
            }
        }

        bool ReplaceExistingDwf
        {
            get
            {
                // True when any version already has a DWF that is marked as needing replacement;
                // cached once, like the other lazy values.
                if (!m_replaceExistingDwf.HasValue)
                {
                    m_replaceExistingDwf = false;

                    foreach (VersionRecord record in VersionData)
                    {
                        if (record.HasDwf && record.NeedsDwf)
                        {
                            m_replaceExistingDwf = true;
                            break;
                        }
                    }
                }

                return m_replaceExistingDwf.Value;
            }
        }

        int ExistingDwfCount
        {
            get
            {
                // Counts every record that has a DWF, whether or not it needs replacing.
                if (!m_existingDwfCount.HasValue)
                {
                    m_existingDwfCount = 0;

                    foreach (VersionRecord record in VersionData)
                    {
                        if (record.HasDwf)
                        {
                            m_existingDwfCount++;
                        }
                    }
                }

                return m_existingDwfCount.Value;
            }
        }

        /// <summary>
        /// Return whether the dwf's on the server should be deleted on check in.
        /// </summary>
        /// <returns></returns>
        public bool DeleteOriginalDwfs()
        {
            return (ReplaceExistingDwf || HasOutOfOrderDwfs);
        }

        /// <summary>
        /// Return whether we should re-add the existing dwf's.
        /// </summary>
        /// <returns></returns>
        public bool ReAddExistingDwfs()
        {
            // Re-adding is skipped when the only existing DWF is itself the one being replaced,
            // because AddDwf then creates the new one. For example, one DWF marked NeedsDwf gives
            // AddDwf true and ReAdd false.
            return ((ReplaceExistingDwf || HasOutOfOrderDwfs) &&
                !(ReplaceExistingDwf && ExistingDwfCount == 1));
        }

        /// <summary>
        /// Return whether or not we should add a dwf.
        /// </summary>
        /// <returns></returns>
        public bool AddDwf()
        {
            // True when no DWF exists yet, or when the single existing one is being replaced.
            return ExistingDwfCount == 0 || (ReplaceExistingDwf && ExistingDwfCount == 1);
        }

        /// <summary>
        /// Return whether to check in the dwf.
        /// </summary>
        /// <returns></returns>
        public bool CheckinDwf()
        {
            // Out of order DWFs are never checked in; they go through the delete and re-add path
            // instead.
            return ExistingDwfCount != 0 && !HasOutOfOrderDwfs;
        }

        /// <summary>
        /// Stores a map of dwf attachment ids to file versions.
        /// </summary>
        public Dictionary<long, Connectivity.Services.Document.FileVersion> DwfAttachments
            = new Dictionary<long, Connectivity.Services.Document.FileVersion>();

        /// <summary>
        /// List of the file version relationship data. This is a list of
        /// VersionRecord, which contains the version and its dependent.
        /// </summary>
        public List<VersionRecord> VersionData =
            new List<VersionRecord>();

        private Connectivity.Services.Document.FileVersion m_fileVersion;
        private Connectivity.Services.Document.File m_addedDwf = null;
        private Connectivity.Services.Document.File m_deletedDwf = null;
        private Connectivity.Services.Document.File m_checkedInDwf = null;

        private bool? m_hasOutOfOrderDwfs = null;
        private bool? m_replaceExistingDwf = null;
        private int? m_existingDwfCount = null;
    }
}
