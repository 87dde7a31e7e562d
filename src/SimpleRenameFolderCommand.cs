using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Internal.ExtensionMethods;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Common.Vault.Interfaces;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Document.Request;
using Connectivity.Request.Document.Request.ExtensionHandler.Move;
using Connectivity.Request.Document.Request.Folder;
using Connectivity.Request.Runtime;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;
using Folder = Connectivity.Services.Document.Folder;
using FileVersion = Connectivity.Services.Document.FileVersion;
using RestrictionReasonPair = Connectivity.Explorer.Framework.RestrictionsDialog.RestrictionReasonPair;

namespace Connectivity.Explorer.Document
{
    public class SimpleRenameFolderCommand : ExplorerCommand, IProgressNotifier
    {
        private List<FileVersion.Path> m_selectedFiles = null;
        private ICommonProgressReporter m_renameProgressDlg = null;
        private Folder m_moveToFolder = null;

        private Dictionary<MoveContext, PluginOperationNode> m_parentOpNodes = new Dictionary<MoveContext, PluginOperationNode>();
        private Dictionary<Type, MoveContext> m_extensionHandlerToMoveInterface = new Dictionary<Type, MoveContext>();

        private int m_maxCopyFile = 0;
        private int m_currentProgress = 0;

        public SimpleRenameFolderCommand()
        {
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);

            ExplorerModelEventManager.Release();

            DocFolder docFolder = context.NavSelectionSet.Objects[0] as DocFolder;
            Folder dset = docFolder.Folder;

            SimpleFolderRenameForm renameForm = new SimpleFolderRenameForm(dset);
            if (renameForm.ShowDialog() == DialogResult.OK)
            {
                // we know this must be a folder
                Folder folder = context.NavSelectionSet.GetSingleSelection(typeof(DocFolder)) as Folder;
                // Notifies views that the selected folder changed; ChangeList is given the folder
                // cast to IExplorerObject.
                context.ChangeList.OnUpdate(folder as IExplorerObject, false);

                if (ExplorerApp.Application.ExplorerForm != null)
                {
                    ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
                }
            }

            // Remove any temporary file names 
            foreach (MoveContext moveContext in m_parentOpNodes.Keys)
            {
                moveContext.Delete();
            }

            // clear the list that we are done with it.
            m_parentOpNodes.Clear();
            renameForm.Dispose();
            VaultUtils.CommandMultiSiteSyncProvider = null;
        }

        private bool ValidateSelections(ExplorerCommandContext context)
        {
            // get the selection set in context
            ExplorerSelectionSet navSelection = context.NavSelectionSet;
            ExplorerSelectionSet viewSelection = context.ViewSelectionSet;
            ExplorerSelectionSet currentSelection = context.CurrentSelectionSet;

            // is the selection valid?
            if ((currentSelection == null) || (currentSelection.Objects.Count == 0))
                return false;

            // Check navigation set
            if (navSelection == null || navSelection.Objects.Count != 1)
            {
                return false;
            }
            else
            {
                // Navigation Model is single folder
                if (!(navSelection.Objects[0] is DocFolder))
                {
                    return false;
                }
            }

            // If they are equal navigation control has the focus meaning the Model Folder is selected
            if (currentSelection == navSelection)
            {
                // Additional check if navSelection is a Root folder, we don't allow rename
                DocFolder testFolder = navSelection.Objects[0] as DocFolder;
                if (testFolder != null)
                {
                    Folder cFolder = testFolder.Folder;
                    // Root folders, ParentId -1, cannot be renamed from the navigation pane.
                    if (cFolder.ParentId == -1)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = false;
            commandState.Enabled = false;

            ExplorerSelectionSet navSelection = context.NavSelectionSet;
            // Hidden unless the navigation holds one folder and the current selection starts with
            // a folder.
            if (navSelection == null || navSelection.GetSingleSelection(typeof(DocFolder)) == null || context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects.Count == 0 || !(context.CurrentSelectionSet.Objects[0] is DocFolder))
            {
                return;
            }
            
            commandState.Visible = true;

            commandState.Enabled = ValidateSelections(context);
        }

        class RenameFolderData
        {
            public ICommonProgressReporter ProgressBarReporter;
            public Folder SelectedFolder;
            public string NewFolderPath;

            public bool ReturnValue = false;
        }

        class ExtensionHandlerData
        {
            Dictionary<File, PluginOperationNode> m_opNodes = new Dictionary<File, PluginOperationNode>();

            public ExtensionHandlerData(MoveContext moveContext)
            {
                MoveContext = moveContext;
            }

            public MoveContext MoveContext { get; set; }

            public Dictionary<File, PluginOperationNode> PluginOperationNodes
            {
                get { return m_opNodes; }
            }
        }

        /// <summary>
        /// Container to represent a orphaned node
        /// </summary>
        class OrphanedChildNode
        {
            public PluginOperationNode m_childNode;
            public bool m_isManualAdd;
            public string m_linkType;
            public string m_refId;
            public bool m_pathChanged;
            public string m_childPath;

            public OrphanedChildNode(PluginOperationNode childNode, bool isManualAdd, string linkType, string refId, bool pathChanged, string childPath)
            {
                m_childNode = childNode;
                m_isManualAdd = isManualAdd;
                m_linkType = linkType;
                m_refId = refId;
                m_pathChanged = pathChanged;
                m_childPath = childPath;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                OrphanedChildNode otherObj = obj as OrphanedChildNode;
                if (otherObj == null)
                {
                    return false;
                }

                return m_childNode.Equals(otherObj.m_childNode);
            }

            public override int GetHashCode()
            {
                return m_childNode.GetHashCode();
            }
        }

        /// <summary>
        /// Moves the folder under a new parent folder
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="newParent"></param>
        /// <returns></returns>
        public static bool DoMoveFolder(Folder sourceFolder, Folder newParent)
        {
            bool success = false;

            SimpleRenameFolderCommand command = new SimpleRenameFolderCommand();
            command.m_moveToFolder = newParent;

            // The target path is the new parent's full name, '/', then the unchanged folder name.
            success = command.PerformRename(sourceFolder,
                newParent.FullName +
                Path.AltDirectorySeparatorChar.ToString() +
                sourceFolder.Name);

            return success;
        }

        /// <summary>
        /// Performs the rename operation from rename wizard
        /// </summary>
        /// <param name="selectedFolder"></param>
        /// <param name="folderName"></param>
        /// <param name="suppressReferencePrompt"></param>
        /// <returns></returns>
        public static bool DoRename(
            Folder selectedFolder,
            string folderName,
            bool suppressReferencePrompt)
        {
            PerformanceLoggingUtil
            .LogPerformanceMessage("SimpleFolderRenameCommand_DoRename_Start");

            bool success = false;

            // Whitespace is trimmed first, so trailing dots before spaces are removed too.
            folderName = folderName.Trim();
            // Remove trailing period(s)
            folderName = folderName.TrimEnd('.');

            SimpleRenameFolderCommand command = new SimpleRenameFolderCommand();

            // Send update folder request
            try
            {
                UpdateFolderName request =
                    new UpdateFolderName(
                        ConnectionManager.Instance.Connection,
                        selectedFolder,
                        folderName,
                        true);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                // When the first request executes, its result is returned and the validation and
                // dialog path below never runs.
                if (request.Result.Executed)
                {
                    return (request.Result.UpdatedFolder != null);
                }

            }
            catch (Exception ex)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex);
            }

            Folder parent = RequestWrapper
                .GetParentFolderRequestWrapper(selectedFolder);

            //Rename root library sub folder
            if (selectedFolder.IsLibrary)
            {
                if (ValidateFolderName(selectedFolder, folderName))
                {
                    DialogResult warningResult = Library.ShowMessage(
                        Resource.renameLibraryFolderWarning,
                        Resource.renameLibraryFolderTitle,
                        Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.YesNo);

                    if (warningResult == DialogResult.Yes)
                    {
                        success = command.PerformRename(selectedFolder,
                            parent.FullName +
                            Path.AltDirectorySeparatorChar.ToString() +
                            folderName);
                    }
                }
            }
            // Rename a normal folder.
            else if (parent != null)
            {
                if (ValidateFolderName(selectedFolder, folderName))
                {
                    success = command.PerformRename(selectedFolder,
                            parent.FullName +
                            Path.AltDirectorySeparatorChar.ToString() +
                            folderName);
                }
            }
            else
            {
                string rootRenameError = Resource.renameRootError;
                Library.ShowError(rootRenameError);
            }

            return success;
        }

        private void m_progressBar_DoWork(object sender, DoWorkEventArgs e)
        {
            RenameFolderData rFolderData = e.Argument as RenameFolderData;
            if ((rFolderData == null) || rFolderData.ProgressBarReporter == null)
            {
                e.Cancel = true;
                return;
            }

            Dictionary<File, PluginOperationNode> opNodes = new Dictionary<File, PluginOperationNode>();
            Dictionary<File, PluginOperationNode> builtOpNodes = new Dictionary<File, PluginOperationNode>();

            DirectoryInfo localTempPath = RequestWrapper
                .GetTemporaryDirectoryRequestWrapper(Guid.NewGuid().ToString());

            Folder selectedFolder = rFolderData.SelectedFolder;
            VirtualFolder oldFolderPath = VirtualFolder.FromVirtualFolderPath(selectedFolder.FullName);
            VirtualFolder newFolderPath = VirtualFolder.FromVirtualFolderPath(rFolderData.NewFolderPath);

            try
            {
                ArrayList restrictions = new ArrayList();

                bool cancelOp = false;

                // Build list of parents.
                Dictionary<FileVersion.Path, List<FileVersion.Path>> parentUpdateList = BuildParentUpdateList(oldFolderPath, localTempPath.FullName, ref restrictions, ref cancelOp);
                if (cancelOp)
                {
                    rFolderData.ReturnValue = false;
                    return;
                }

                // Build list of others.
                List<FileVersion.Path> otherUpdateList = BuildOtherUpdateList();

                m_selectedFiles = null;
                bool downloadCancelled = false;
                Dictionary<PluginOperationNode, PluginOperationNode> projectNodeMap = null;

                // Nodes are built only with no restrictions and at least one file to update;
                // otherwise the rename goes straight to the request below.
                if (restrictions.Count == 0 && (parentUpdateList.Count > 0 || otherUpdateList.Count > 0))
                {
                    string localOldFolder = oldFolderPath.FormLocalPath(localTempPath.FullName);
                    string localNewFolder = newFolderPath.FormLocalPath(localTempPath.FullName);

                    // Build list of parents to update
                    Dictionary<VirtualFolder, List<PluginOperationNode>> foldersInOldPath = null;
                    builtOpNodes = BuildOpNodes(parentUpdateList, localTempPath.FullName, localOldFolder, localNewFolder, oldFolderPath, newFolderPath,
                       ref restrictions, out foldersInOldPath);

                    // The parents may have other parents and children
                    // We need to represent those for update
                    if (builtOpNodes != null)
                    {
                        builtOpNodes.ToList().ForEach(o =>
                        {
                            opNodes[o.Key] = o.Value;
                        });
                    }

                    Dictionary<VirtualFolder, List<PluginOperationNode>> folderToOtherVersionPath = null;
                    builtOpNodes = BuildOtherOpNodes(otherUpdateList, localTempPath.FullName, localOldFolder, localNewFolder, oldFolderPath, newFolderPath, ref restrictions, out folderToOtherVersionPath);

                    // The parents may have other parents and children
                    // We need to represent those for update
                    if (builtOpNodes != null)
                    {
                        builtOpNodes.ToList().ForEach(o =>
                        {
                            opNodes[o.Key] = o.Value;
                        });
                    }

                    Dictionary<File, PluginOperationNode> allExcludeList = new Dictionary<File, PluginOperationNode>();

                    //For each of the extension handlers we will need to gather additional dependencies.
                    Dictionary<Type, ExtensionHandlerData> extensionHandlerData = SetExtensionHandlerData(opNodes);

                    foreach (Type handlerType in extensionHandlerData.Keys)
                    {
                        ExtensionHandlerData handlerData = extensionHandlerData[handlerType];

                        if (handlerData.PluginOperationNodes.Count > 0)
                        {
                            List<PluginOperationNode> prunedNodes = new List<PluginOperationNode>();

                            // performance considerations make it best to give plugins a chance to 
                            // rule out nodes.   
                            prunedNodes = RequestWrapper.OptimizeFilesToBeUpdatedRequestWrapper(handlerData.MoveContext, handlerData.PluginOperationNodes.Values.ToList());

                            prunedNodes.ForEach(o =>
                            {
                                allExcludeList[o.FileVersion.File] = o;
                            });
                        }
                    }

                    // Free file names from the handlers
                    foreach (ExtensionHandlerData handlerData in extensionHandlerData.Values)
                    {
                        handlerData.MoveContext.Delete();
                    }

                    extensionHandlerData.Clear();

                    // When a parent is excluded, we have to exclude relative referencing children
                    allExcludeList = RequestWrapper.UpdateExcludeListByExcludingChildrenOfExcludedParentsRequestWrapper(opNodes, allExcludeList);

                    // Remove from the nodes
                    RemoveExcludedOpNodes(opNodes, allExcludeList);
                    // The folder maps feed checkout, so excluded nodes must leave them as well as
                    // opNodes.
                    RemoveExcludedOpNodes(foldersInOldPath, allExcludeList);
                    RemoveExcludedOpNodes(folderToOtherVersionPath, allExcludeList);

                    if (rFolderData.ProgressBarReporter.CancellationPending)
                    {
                        e.Cancel = true;
                        rFolderData.ReturnValue = false;
                        return;
                    }

                    //This is really just for rename, but should there be any plugin restrictions we should see them before the move dialog, but after checkout dialog
                    List<PluginOperationNode> nodeList = opNodes.Values.ToList();

                    // custom plugins can add issues with the file before trying to send it to plugins
                    IMoveProviderService moveProviderService = CommonApp.Instance.Services.Get<IMoveProviderService>();
                    IMoveProvider moveProvider = moveProviderService.Provider;
                    if (null != moveProvider)
                    {
                        moveProvider.CheckApplicationRestrictions(nodeList, m_parentOpNodes, ref restrictions);
                    }

                    if (rFolderData.ProgressBarReporter.CancellationPending)
                    {
                        e.Cancel = true;
                        rFolderData.ReturnValue = false;
                        return;
                    }

                    if (restrictions.Count == 0)
                    {
                        // do checkout on everything in folder and nested folders
                        bool checkoutCancelled = false;
                        // Checkout of other files runs only when the parent checkout added no
                        // restriction.
                        CheckoutParentNodes(foldersInOldPath, localTempPath.FullName, restrictions, out checkoutCancelled);
                        if (checkoutCancelled)
                        {
                            e.Cancel = true;
                            rFolderData.ReturnValue = false;
                            return;
                        }

                        if (restrictions.Count == 0)
                        {
                            CheckoutParentNodes(folderToOtherVersionPath, localTempPath.FullName, restrictions, out checkoutCancelled);
                            if (checkoutCancelled)
                            {
                                e.Cancel = true;
                                rFolderData.ReturnValue = false;
                                return;
                            }
                        }
                    }

                    List<string> issues = new List<string>();
                    if (restrictions.Count == 0)
                    {
                        CheckMoveValidity(opNodes, issues);
                    }

                    if (issues.Count > 0)
                    {
                        // Undo any checkouts
                        UndoCheckoutFiles(nodeList);

                        StringBuilder message = new StringBuilder();
                        if (issues.Count > 1)
                        {
                            message.Append(Resource.moveFolderIssuesHeader + Environment.NewLine + Environment.NewLine);
                        }

                        foreach (string issue in issues)
                        {
                            if (issues.Count > 1)
                            {
                                message.Append("* ");
                            }

                            message.Append(issue + Environment.NewLine);
                        }
                        if (issues.Count > 1)
                        {
                            message.Append(Environment.NewLine);
                        }

                        string caption;
                        if (m_moveToFolder == null)
                        {
                            caption = Resource.renameFolderTitle;
                        }
                        else
                        {
                            caption = Resource.moveFolderContext;
                        }

                        DialogResult result = Library.ShowMessage(message.ToString(), caption, Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.OK);

                        rFolderData.ReturnValue = false;
                        return;
                    }

                    if (rFolderData.ProgressBarReporter.CancellationPending)
                    {
                        e.Cancel = true;
                        rFolderData.ReturnValue = false;
                        return;
                    }

                    if (restrictions.Count == 0 && nodeList.Count > 0)
                    {
                        // Download latest version of everything in list
                        downloadCancelled = CopyUtils.DownloadFiles(nodeList, m_renameProgressDlg);

                        if (!downloadCancelled)
                        {
                            List<PluginStatus> pluginStatusList = DoMove(nodeList, oldFolderPath, newFolderPath, localTempPath.FullName, out projectNodeMap);

                            // did we get any statuses back?
                            // returning without a true/false answer to ExtensionHandler.UpdateReferences
                            if (pluginStatusList.Count > 0)
                            {
                                if (m_moveToFolder == null)
                                {
                                    CopyUtils.ShowRestrictions(pluginStatusList, Resource.moveFileUpdateReferenceFailedTitle, Resource.moveFileUpdateReferenceFailed, string.Empty, string.Empty);
                                }
                                else
                                {
                                    CopyUtils.ShowRestrictions(pluginStatusList, Resource.moveFolderUpdateReferenceFailedTitle, Resource.moveFolderUpdateReferenceFailed, string.Empty, string.Empty);
                                }

                                rFolderData.ReturnValue = false;
                                return;
                            }
                        }
                    }
                }

                if (restrictions.Count > 0)
                {
                    using (RestrictionsDialog dialog = new RestrictionsDialog(restrictions))
                    {
                        dialog.ItemsDisplay = true;
                        dialog.SetMessagesExplicit(Resource.moveFilesTitle, Resource.cannotUpdateReferences, string.Empty, string.Empty);
                        dialog.ShowDialog();
                    }
                    rFolderData.ReturnValue = false;
                    return;
                }
                else if (!downloadCancelled)
                {
                    if (m_moveToFolder == null)
                    {
                        // Send update folder request
                        try
                        {
                            UpdateFolderName request =
                                new UpdateFolderName(
                                    ConnectionManager.Instance.Connection,
                                    selectedFolder,
                                    newFolderPath.GetFolderName(),
                                    false);
                            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                            if (request.Result.UpdatedFolder != null)
                            {
                                // Files are checked in only when the server returned the renamed
                                // folder.
                                bool breakLinks = BreakLinkCmdsCache.Instance.BreakLink(CommandId.RenameFolder);
                                CheckInFiles(opNodes.Values.ToList(), breakLinks, projectNodeMap);
                            }

                            rFolderData.ReturnValue = true;
                            return;
                        }
                        catch (Exception ex)
                        {
                            Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex);
                        }
                    }
                    else
                    {
                        bool breakLinks = BreakLinkCmdsCache.Instance.BreakLink(CommandId.MoveFolder);
                        CheckInFiles(opNodes.Values.ToList(), breakLinks, projectNodeMap);

                        // In a move, files are checked in with new references before the folder
                        // itself moves.
                        RequestWrapper.MoveFolderRequestWrapper(selectedFolder, m_moveToFolder);
                        rFolderData.ReturnValue = true;
                        return;
                    }
                }
                else
                {
                    rFolderData.ReturnValue = false;
                    return;
                }
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
            }
            finally
            {
                // Runs on every exit: any file still checked out by this command is released and
                // the temp directory is deleted.
                UndoCheckoutFiles(opNodes.Values.ToList());

                RequestWrapper
                    .DeleteLocalDirectoryRequestWrapper(localTempPath);
            }
        }

        private bool PerformRename(Folder selectedFolder, string newFolderPath)
        {
            bool success = false;

            List<File> parentsNeedingRefIds = new List<File>();

            try
            {
                // Intercept the root library folder.
                if (selectedFolder.ParentId == -1)
                {
                    string renameRootError = Resource.renameRootError;
                    Library.ShowError(renameRootError);
                    return success;
                }

                ArrayList restrictions = GetRestrictions(selectedFolder,
                    newFolderPath);

                bool isEmpty = false;
                List<RestrictionReasonPair> warningRestrictions =
                    new List<RestrictionReasonPair>();
                List<File> filesWithWarning = new List<File>();
                restrictions.AddRange(
                    GetFiles(
                        selectedFolder,
                        out isEmpty,
                        warningRestrictions,
                        filesWithWarning,
                        parentsNeedingRefIds));

                bool isMove = (m_moveToFolder != null);

                // Restrictions that prevent the running of the command
                if (restrictions.Count > 0)
                {
                    using (RestrictionsDialog restrictionsForm = new RestrictionsDialog(restrictions))
                    {
                        restrictionsForm.ItemsDisplay = true;
                        string restrictionTitle = isMove ? Resource.moveFolderRestrictionTitle
                            : Resource.renameFolderRestrictionTitle;
                        string restrictionInfo = string.Format(
                            isMove ? Resource.moveFolderRestrictionInfo : Resource.renameFolderRestrictionInfo,
                            selectedFolder.Name);
                        string restrictionListing = isMove ? Resource.moveFolderRestrictionListing
                            : Resource.renameFolderRestrictionListing;
                        restrictionsForm.SetMessagesExplicit(restrictionTitle, restrictionInfo, string.Empty, restrictionListing);
                        restrictionsForm.ShowDialog();
                    }
                    success = false;
                    return success;
                }

                {
                    // Build a warningrestrictionsList of restrictions from 
                    // files that have warnings, but dont prevent the running of the command
                    if (filesWithWarning.Count > 0)
                    {
                        // We use the same Reason for files related to RefIds
                        // so we need to have a separate dialog
                        string title = isMove ? Resource.moveFileWarningTitle
                            : Resource.renameFileWarningTitle;

                        string info = string.Format(
                            Resource.renameFolderWarningInfo,
                            filesWithWarning.Count);

                        string subject = Resource.DoYouWantToContinue;

                        string listing = Resource.renameFileWarningListing;

                        RestrictionsDialog form = RestrictionUtil.BuildRestrictionsForm(
                            warningRestrictions,
                            title,
                            info,
                            info,
                            subject,
                            listing);

                        form.Buttons =
                                RestrictionsDialog.ButtonConfiguration.YesNo;
                        form.Type = RestrictionsDialog.DialogType.Question;
                        if (form.ShowDialog() != System.Windows.Forms.DialogResult.Yes)
                        {
                            return success;
                        }
                    }

                    bool onlyFolder = true;
                    if (isEmpty)
                    {
                        onlyFolder = false;
                    }

                    // A folder with files goes through the progress dialog and reference update.
                    // An empty one only needs the rename or move request.
                    if (onlyFolder)
                    {
                        success = UpdateFolderFiles(selectedFolder, newFolderPath);
                    }
                    else
                    {
                        // Send update folder request
                        if (m_moveToFolder == null)
                        {
                            try
                            {
                                UpdateFolderName request =
                                    new UpdateFolderName(
                                        ConnectionManager.Instance.Connection,
                                        selectedFolder,
                                        newFolderPath.Substring(newFolderPath.LastIndexOf(Path.AltDirectorySeparatorChar) + 1),
                                        false);
                                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                                if (request.Result.UpdatedFolder != null)
                                {
                                    success = true;
                                }

                            }
                            catch (Exception ex)
                            {
                                Library.ShowError(ex);
                            }
                        }
                        else
                        {
                            MoveFolder request = new MoveFolder(
                                ConnectionManager.Instance.Connection,
                                selectedFolder, m_moveToFolder);
                            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                            success = true;
                        }
                    }
                }
            }
            finally
            {
                // Runs even on early return so files found without ref ids are still queued for
                // migration.
                MigrateRefIdsManager.RequestMigrateRefIds(parentsNeedingRefIds);
            }

            return success;
        }

        /**
         * @ brief Gather all unable to update restrictions found while initializing custom extensions
         * @ param moveInterfaceToOpNode An array of custom move interfaces to check
         * @ param retrictions Array of current restrictions found
         * @ return Whether the customer extension allows the operation
        **/
        private bool GetUnableToUpdateRestrictions(Dictionary<MoveContext, PluginOperationNode> moveInterfaceToOpNode, ref ArrayList restrictions)
        {
            bool success = true;

            foreach (MoveContext moveContext in moveInterfaceToOpNode.Keys)
            {
                PluginOperationNode opNode = moveInterfaceToOpNode[moveContext];

                // retrieve which files want to update themselves
                if (!RequestWrapper.CanUpdateReferencesRequestWrapper(moveContext, opNode))
                {
                    bool bHasRefs = false;

                    // if the file does not want to update, find what references require updating themselves
                    if (opNode.OperationType == PluginOperationNode.FileOperationType.Move)
                    {
                        // Add all normal children
                        foreach (PluginVersionDependency versionDependency in opNode.ChildDependencies)
                        {
                            // include non-design non-moved items
                            if (versionDependency.OperationNode.FileVersion.FileClass != FileClassification.DesignRepresentation &&
                                versionDependency.OperationNode.OperationType != PluginOperationNode.FileOperationType.Move)
                            {
                                bHasRefs = true;
                                break;
                            }
                        }
                        // Add all normal parents
                        if (!bHasRefs)
                        {
                            foreach (PluginOperationNode parentNode in opNode.ParentDependencies)
                            {
                                // include non-moved items
                                if (parentNode.OperationType != PluginOperationNode.FileOperationType.Move)
                                {
                                    bHasRefs = true;
                                    break;
                                }
                            }
                        }

                    }
                    else
                    {
                        bHasRefs = true;
                    }

                    if (bHasRefs)
                    {
                        // add reason that file must update itself
                        string displayReason = string.Format(Resource.defaultMoveWithParent, opNode.FileVersion.Name);
                        RestrictionReasonPair rrPair = new RestrictionReasonPair(opNode.FileVersion.Name, displayReason);
                        restrictions.Add(rrPair);
                        success = false;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// returns an arraylist of nonvalid files for the rename action
        ///  0. ensures not empty folder
        ///  1. file is not cloaked
        ///  2. file is not checked out
        ///  3. all parent ids for each file are loaded to prevent subsequent requests
        /// </summary>
        /// <param name="selectedFolder"></param>
        /// <param name="isEmpty"></param>
        /// <param name="warningRestrictions"></param>
        /// <param name="filesWithWarning"></param>
        /// <returns></returns>
        ArrayList GetFiles(Folder selectedFolder, out bool isEmpty,
            List<RestrictionReasonPair> warningRestrictions,
            List<File> filesWithWarning,
            List<File> parentsNeedingRefIds)
        {
            m_selectedFiles = new List<FileVersion.Path>();

            ArrayList restrictionList = new ArrayList();

            List<Folder> folderList = RequestWrapper.GetFoldersRequestWrapper(selectedFolder, true);
            folderList.Add(selectedFolder);

            int searchFoldersBatchSize =
                ConfigurationManager.AppSettings
                .Get("GetFoldersBatchSize", 25);

            List<bool> isEmptyList = new List<bool>();
            // Folders are queried in batches of GetFoldersBatchSize, 25 by default. The selected
            // folder is appended last.
            for (int k = 0; k < folderList.Count; k += searchFoldersBatchSize)
            {
                List<Folder> batchFolderList =
                    folderList.Skip(k).Take(searchFoldersBatchSize).ToList();
                isEmptyList.Add
                    (GetFilesRestrictions
                    (warningRestrictions,
                    filesWithWarning,
                    parentsNeedingRefIds,
                    restrictionList,
                    batchFolderList));
            }

            // if latest versions and files version lists are empty,
            // it's an empty folder
            isEmpty = !isEmptyList.Any(x => x == false);

            return restrictionList;
        }

        private bool GetFilesRestrictions
            (List<RestrictionReasonPair> warningRestrictions,
            List<File> filesWithWarning,
            List<File> parentsNeedingRefIds,
            ArrayList restrictionList,
            List<Folder> folderList)
        {
            bool isEmpty;

            List<List<FileVersion>> latestFilesList = FolderServices.Instance.
                GetLatestFileVersions(
                    ConnectionManager.Instance.Connection,
                    folderList.ToArray(),
                    File.Attributes.Parent);

            HashSet<File> filesSet = new HashSet<File>();
            ArrayList latestFilesRestrictions = new ArrayList();
            if (latestFilesList.Count == 0)
            {
                // if the lists are empty, then there are no files at all
                isEmpty = true;
            }
            else
            {
                isEmpty = true;

                int i = 0;
                foreach (List<FileVersion> fileVersionList in latestFilesList)
                {
                    // latestFilesList lines up by index with folderList, giving each version its
                    // folder path.
                    Folder parentFolder = folderList[i++];
                    foreach (FileVersion fileVersion in fileVersionList)
                    {
                        filesSet.Add(fileVersion.File);
                        isEmpty = false;
                        FileVersion.Path selectedFile =
                            new FileVersion.Path(
                            fileVersion, parentFolder.FullName + Path.AltDirectorySeparatorChar.ToString()
                            + fileVersion.Name);

                        if (fileVersion.File.CheckedOut)
                        {
                            latestFilesRestrictions.Add(new DocumentRestriction(fileVersion.Name,
                                DocumentRestriction.Reason.CheckedOut));
                        }
                        else if (fileVersion.File.Cloaked)
                        {
                            latestFilesRestrictions.Add(new DocumentRestriction(Resource.cloaked,
                                DocumentRestriction.Reason.Cloaked));
                        }
                        m_selectedFiles.Add(selectedFile);
                    }
                }
            }

            foreach (DocumentRestriction restriction in latestFilesRestrictions)
            {
                RestrictionReasonPair restrictions = new RestrictionReasonPair(restriction.FileName, restriction.Message);
                restrictionList.Add(restrictions);
            }

            // Detect and report files that have nonexistant refids
            const int maxNumFileMasterIdsToQuery = 1000;
            int getFileVersionsByMasterIdsBatchSize =
                ConfigurationManager.AppSettings
                .Get("GetFileVersionsByMasterIdsBatchSize"
                , maxNumFileMasterIdsToQuery);

            // File ids are sent in batches, 1000 by default, to the ref id check.
            for (int j = 0; j < filesSet.Count; j += getFileVersionsByMasterIdsBatchSize)
            {
                List<File> batchFilesSet =
                    filesSet.Skip(j).Take(getFileVersionsByMasterIdsBatchSize).ToList();
                ArrayList restrictionsList = RequestWrapper.GetNoRefIdRestrictions(
                    batchFilesSet,
                    FileVersion.DependencyRelationEnum.All,
                    null, warningRestrictions, filesWithWarning,
                    parentsNeedingRefIds);

                restrictionList.AddRange(restrictionsList);
            }

            return isEmpty;
        }

        private bool UpdateFolderFiles(Folder selectedFolder, string newFolderPath)
        {
            RenameFolderData rFolderData = new RenameFolderData();
            rFolderData.ReturnValue = false;
            rFolderData.SelectedFolder = selectedFolder;
            rFolderData.NewFolderPath = newFolderPath;

            string progTitle = (m_moveToFolder == null) ? Resource.RenameFolderProgressTitle : Resource.MoveFolderProgressTitle;
            string progText = (m_moveToFolder == null) ? Resource.RenameFolderProgressText : Resource.MoveFolderProgressText;

            using (CommonProgressDlg m_progressDlg = new CommonProgressDlg(progTitle, progText, true))
            {
                m_renameProgressDlg = m_progressDlg;
                rFolderData.ProgressBarReporter = m_progressDlg;
                m_progressDlg.Argument = rFolderData;
                m_progressDlg.DoWork += new System.ComponentModel.DoWorkEventHandler(m_progressBar_DoWork);
                m_progressDlg.ShowDialog();
            }

            m_renameProgressDlg = null;

            return rFolderData.ReturnValue;
        }

        /// <summary>
        /// Set the ExtensionHandlerData, which reduces virtual path calculations by storing XHData objects in groups,
        /// which allow that calculation to be done once.
        /// </summary>
        /// <param name="opNodes">Map of files to operation nodes</param>
        /// <returns></returns>
        private Dictionary<Type, ExtensionHandlerData> SetExtensionHandlerData(Dictionary<File, PluginOperationNode> opNodes)
        {
            Dictionary<Type, ExtensionHandlerData> extensionHandlerData = new Dictionary<Type, ExtensionHandlerData>();

            foreach (PluginOperationNode opNode in opNodes.Values)
            {
                MoveContext moveContext = RequestWrapper
                    .CreateMoveContextRequestWrapper(opNode.FileVersion.Name);
                Dictionary<File, PluginOperationNode> extensionHandlerOpNodes;

                Type extensionHandlerType = moveContext.GetType();
                ExtensionHandlerData extensionHandlerDataObj;

                // One move context is kept for each handler type; later ones are deleted at once
                // and their files share the first context's node map.
                if (extensionHandlerData.ContainsKey(extensionHandlerType))
                {
                    // If we already have a XHData object for this extension handler type, delete the
                    // additional extension handler object we just created. 
                    // Storing the data objects by type reduces operation time, as each of these moveContexts may incur
                    // a call into a plugin with its potential virtual path retrieval
                    moveContext.Delete();

                    extensionHandlerDataObj = extensionHandlerData[extensionHandlerType];
                }
                else
                {
                    extensionHandlerDataObj = new ExtensionHandlerData(moveContext);
                    extensionHandlerData.Add(extensionHandlerType, extensionHandlerDataObj);
                }

                // Store the file to operation node map
                extensionHandlerOpNodes = extensionHandlerDataObj.PluginOperationNodes;
                if (!extensionHandlerOpNodes.ContainsKey(opNode.FileVersion.File))
                {
                    extensionHandlerOpNodes[opNode.FileVersion.File] = opNode;
                }
            }

            return extensionHandlerData;
        }

        /// <summary>
        /// Check move validity for plugins
        /// </summary>
        /// <param name="opNodes"></param>
        /// <param name="issues"></param>
        private void CheckMoveValidity(Dictionary<File, PluginOperationNode> opNodes, List<string> issues)
        {
            Dictionary<Type, ExtensionHandlerData> extensionHandlerData = SetExtensionHandlerData(opNodes);

            // Second iteration needed, ensures we have the entire opNode collection before we do validation
            foreach (Type handlerType in extensionHandlerData.Keys)
            {
                ExtensionHandlerData handlerData = extensionHandlerData[handlerType];

                if (handlerData.PluginOperationNodes.Count > 0)
                {
                    List<string> handlerIssues = RequestWrapper.CheckMoveValidityRequestWrapper(handlerData.MoveContext, handlerData.PluginOperationNodes.Values.ToList());
                    if (handlerIssues != null)
                    {
                        issues.AddRange(handlerIssues);
                    }
                }
            }

            // Free file names from the handlers
            foreach (ExtensionHandlerData handlerData in extensionHandlerData.Values)
            {
                handlerData.MoveContext.Delete();
            }

            extensionHandlerData.Clear();
        }

        /// <summary>
        /// Create the parent nodes of the move or rename
        /// </summary>
        /// <param name="folderFullName">The name of the folder that is changing</param>
        /// <param name="localRootDir">The Temp directory location</param>
        /// <param name="restrictions">Previously found restrictions, can add to this list within the function</param>
        /// <param name="cancelOp">Whether we should cancel the move</param>
        /// <returns>A list of the parents we are going to update</returns>
        private Dictionary<FileVersion.Path, List<FileVersion.Path>> BuildParentUpdateList(VirtualFolder folderFullName, string localRootDir, ref ArrayList restrictions, ref bool cancelOp)
        {
            List<FileVersion> versionList = new List<FileVersion>();
            List<FileVersion.Path> versionPathList = new List<FileVersion.Path>();

            MoveContext moveContext = null;

            // Retrieve the explicit parent list
            foreach (FileVersion.Path filePath in m_selectedFiles)
            {
                if (filePath.File.Cloaked)
                {
                    if (m_moveToFolder == null)
                    {
                        restrictions.Add(new RestrictionReasonPair(((folderFullName).ToString()),
                            Resource.FolderRenameCloakedRestriction));
                    }
                    else
                    {
                        restrictions.Add(new RestrictionReasonPair(((folderFullName).ToString()),
                            Resource.FolderMoveCloakedRestriction));
                    }
                    // A cloaked file in the folder stops the build and returns null with one
                    // folder-level restriction.
                    return null;
                }
                versionList.Add(filePath.FileVersion);
                versionPathList.Add(filePath);
            }

            Dictionary<FileVersion.Path, List<FileVersion.Path>> parentUpdateList = new Dictionary<FileVersion.Path, List<FileVersion.Path>>();

            FileVersion[] childrenIds = versionList.ToArray();

            // Create a parent children dictionary of the selection set, some could be children of others, only want 1 copy.
            List<List<FileVersion.Path>> fileParentsPaths = DocServices.Instance
                .GetPathAssociations(ConnectionManager.Instance.Connection, childrenIds,
                                    FileVersion.DependencyRelationEnum.Parent, false, true,
                                    File.Attributes.Parent, false);

            BuildParentUpdateListFromParents(fileParentsPaths, versionPathList, folderFullName, ref parentUpdateList, ref restrictions);

            // Pull all explicit children
            // Remove self references for parent nodes and determine which children should be parents.
            Dictionary<File, FileVersion> possibleExplicitParents = new Dictionary<File, FileVersion>();
            Dictionary<int, FileVersion.Path> versionPathMap = new Dictionary<int, FileVersion.Path>();

            for (int index = 0; index < fileParentsPaths.Count; ++index)
            {
                List<FileVersion.Path> children = fileParentsPaths[index];
                FileVersion.Path fileVersion = versionPathList[index];

                foreach (FileVersion.Path child in children)
                {
                    bool isOrphan = false;

                    moveContext = RequestWrapper.CreateMoveContextRequestWrapper(child.FileVersion.Name);

                    try
                    {
                        if (RequestWrapper.ReferencesAreRelativeToParentRequestWrapper(moveContext, child.FileVersion))
                        {
                            isOrphan = true;
                        }

                        // A file that is its own association is skipped unless its plugin says its
                        // references are relative to the parent; such a file stays a possible
                        // parent.
                        if (!isOrphan && child.File.Id == fileVersion.File.Id)
                        {
                            continue;
                        }

                        if (!possibleExplicitParents.ContainsKey(child.File))
                        {
                            possibleExplicitParents.Add(child.File, child.FileVersion);
                        }

                        // Keyed by the path's hash code, so two paths with equal hashes keep only
                        // the first one.
                        if (!versionPathMap.ContainsKey(child.GetHashCode()))
                        {
                            versionPathMap.Add(child.GetHashCode(), child);
                        }
                    }
                    finally
                    {
                        moveContext.Delete();
                    }
                }
            }

            // Create a children parent dictionary of the items known to have one or more children
            // to link into one project
            List<List<FileVersion.Path>> fileChildrenPaths = DocServices.Instance
                .GetPathAssociations(ConnectionManager.Instance.Connection,
                possibleExplicitParents.Values.ToArray(), FileVersion.DependencyRelationEnum.Child, true, true, File.Attributes.Parent, false);

            BuildParentUpdateListFromChildren(fileChildrenPaths, versionPathMap.Values.ToList(), folderFullName,
                ref parentUpdateList, ref restrictions);

            if ((parentUpdateList.Count > 0))
            {
                foreach (KeyValuePair<FileVersion.Path, List<FileVersion.Path>> keyValuePair in parentUpdateList)
                {
                    FileVersion.Path fileVersionPath = keyValuePair.Key;
                    FileVersion fileVersion = fileVersionPath.FileVersion;

                    moveContext = GetMoveContext(fileVersion.File);

                    string localFilePath = localRootDir +
                        Path.DirectorySeparatorChar.ToString() +
                        fileVersion.Name;

                    // Only files whose plugin asks for a precheck are downloaded. A failed
                    // multi-site download adds a restriction, yet the move restriction check still
                    // runs on the local path.
                    if (RequestWrapper.IsPrecheckRequiredRequestWrapper(moveContext, fileVersion, localFilePath))
                    {
                        try
                        {
                            RequestWrapper
                                .DownloadFileVersionRequestWrapper(
                                    fileVersion,
                                    localFilePath,
                                    VaultUtils.CommandMultiSiteSyncProvider);
                        }
                        catch (MultiSyncException)
                        {
                            restrictions.Add(
                                new RestrictionReasonPair(
                                    Path.GetFileName(localFilePath),
                                    Resource.requiredFileNotDownloaded));
                        }

                        string moveRestriction = RequestWrapper
                            .GetMoveRestrictionsRequestWrapper(moveContext, fileVersion, localFilePath);

                        if (moveRestriction != string.Empty)
                        {
                            restrictions.Add(
                                new RestrictionReasonPair(
                                    Path.GetFileName(fileVersion.Name),
                                    moveRestriction));
                        }
                    }
                }
            }

            return parentUpdateList;
        }

        /// <summary>
        /// fileParentsPaths and versionList line up by index: the parents of versionList[i] are in
        /// fileParentsPaths[i].
        /// </summary>
        private void BuildParentUpdateListFromParents(List<List<FileVersion.Path>> fileParentsPaths, List<FileVersion.Path> versionList,
            VirtualFolder folderFullName, ref Dictionary<FileVersion.Path, List<FileVersion.Path>> parentUpdateList, ref ArrayList restrictions)
        {
            for (int index = 0; index < fileParentsPaths.Count; ++index)
            {
                List<FileVersion.Path> parents = fileParentsPaths[index];
                FileVersion.Path fileVersionPath = versionList[index];

                foreach (FileVersion.Path parentPath in parents)
                {
                    if (parentPath.File.Id != fileVersionPath.File.Id)
                    {
                        if (parentPath.File.Cloaked)
                        {
                            if (m_moveToFolder == null)
                            {
                                restrictions.Add(new RestrictionReasonPair(((folderFullName).ToString()),
                                    Resource.FolderRenameCloakedRestriction));
                            }
                            else
                            {
                                restrictions.Add(new RestrictionReasonPair(((folderFullName).ToString()),
                                        Resource.FolderMoveCloakedRestriction));
                            }
                            return;
                        }

                        List<FileVersion.Path> deps;

                        if (parentUpdateList.ContainsKey(parentPath))
                        {
                            deps = parentUpdateList[parentPath];
                        }
                        else
                        {
                            deps = new List<FileVersion.Path>();
                            parentUpdateList[parentPath] = deps;
                        }

                        if (!deps.Contains(fileVersionPath))
                        {
                            deps.Add(fileVersionPath);
                        }
                    }
                }
            }
        }

        private void BuildParentUpdateListFromChildren(List<List<FileVersion.Path>> fileChildrenPaths, List<FileVersion.Path> versionList,
            VirtualFolder folderFullName, ref Dictionary<FileVersion.Path, List<FileVersion.Path>> parentUpdateList, ref ArrayList restrictions)
        {
            for (int index = 0; index < fileChildrenPaths.Count; ++index)
            {
                List<FileVersion.Path> children = fileChildrenPaths[index];
                FileVersion.Path fileVersionPath = versionList[index];
                MoveContext moveContext = RequestWrapper.CreateMoveContextRequestWrapper(fileVersionPath.FileVersion.Name);

                foreach (FileVersion.Path childPath in children)
                {
                    if (fileVersionPath.File.Id != childPath.File.Id)
                    {
                        // A design representation named after this parent plus an extension is
                        // skipped. For parent "A.ipt" the child "A.ipt.dwf" gives "A.ipt" without
                        // extension, a case-insensitive match.
                        if ((childPath.FileVersion.FileClass != FileClassification.DesignRepresentation) ||
                            string.Compare(fileVersionPath.FileVersion.Name, Path.GetFileNameWithoutExtension((childPath.FileVersion.Name)), true) != 0)
                        {
                            if (childPath.File.Cloaked)
                            {
                                if (m_moveToFolder == null)
                                {
                                    restrictions.Add(new RestrictionReasonPair(((folderFullName).ToString()),
                                        Resource.FolderRenameCloakedRestriction));
                                }
                                else
                                {
                                    restrictions.Add(new RestrictionReasonPair(((folderFullName).ToString()),
                                        Resource.FolderMoveCloakedRestriction));
                                }
                                return;
                            }

                            // Check if the children needs to be update 
                            if (RequestWrapper.ParentNeedsUpdateReferencesRequestWrapper(moveContext, fileVersionPath, folderFullName))
                            {
                                List<FileVersion.Path> deps;

                                if (parentUpdateList.ContainsKey(fileVersionPath))
                                {
                                    deps = parentUpdateList[fileVersionPath];
                                }
                                else
                                {
                                    deps = new List<FileVersion.Path>();
                                    parentUpdateList[fileVersionPath] = deps;
                                }

                                if (!deps.Contains(childPath))
                                {
                                    deps.Add(childPath);
                                }
                            }
                        }

                    }
                }

                moveContext.Delete();
            }
        }

        /// <summary>
        /// Creates the list containing all other files not explictly listed in parent or children list.
        /// </summary>
        /// <returns></returns>
        private List<FileVersion.Path> BuildOtherUpdateList()
        {
            List<FileVersion.Path> otherUpdateList = new List<FileVersion.Path>();

            foreach (FileVersion.Path filePath in m_selectedFiles)
            {
                MoveContext moveContext = RequestWrapper.CreateMoveContextRequestWrapper(filePath.FileVersion.Name);
                if (RequestWrapper.FileNeedsUpdateReferencesRequestWrapper(moveContext, filePath))
                {
                    otherUpdateList.Add(filePath);
                }
                moveContext.Delete();
            }
            return otherUpdateList;
        }

        /// <summary>
        /// Create other operaton nodes
        /// </summary>
        /// <param name="otherUpdateList"></param>
        /// <param name="localRootDir"></param>
        /// <param name="localOldFolder"></param>
        /// <param name="localNewFolder"></param>
        /// <param name="virtualOldFolder"></param>
        /// <param name="virtualNewFolder"></param>
        /// <param name="placeHolderRestrictions"></param>
        /// <param name="folderToOtherVersionPath"></param>
        /// <returns></returns>
        private Dictionary<File, PluginOperationNode> BuildOtherOpNodes(List<FileVersion.Path> otherUpdateList, string localRootDir, string localOldFolder, string localNewFolder, VirtualFolder virtualOldFolder, VirtualFolder virtualNewFolder,
            ref ArrayList placeHolderRestrictions,
            out Dictionary<VirtualFolder, List<PluginOperationNode>> folderToOtherVersionPath)
        {
            Dictionary<File, PluginOperationNode> opNodeList = new Dictionary<File, PluginOperationNode>();

            folderToOtherVersionPath = new Dictionary<VirtualFolder, List<PluginOperationNode>>();

            FileVersion[] childrenIds = new FileVersion[otherUpdateList.Count];
            int index = 0;
            foreach (FileVersion.Path filePath in otherUpdateList)
            {
                VirtualFolder nodeFolder = VirtualFolder.FromVirtualFilePath(filePath.VirtualPath);
                childrenIds[index++] = filePath.FileVersion;

                // Build a operation node for each file
                PluginOperationNode opNode = new PluginOperationNode(filePath.FileVersion, nodeFolder);
                opNodeList[filePath.File] = opNode;
                RequestWrapper.SetLocalRootDirRequestWrapper(opNode, localRootDir); // retrieve for the custom extension
                RequestWrapper.SetOperationTypeRequestWrapper(opNode, PluginOperationNode.FileOperationType.Move);

                string localPathName = opNode.VirtualPath
                    .FormLocalPath(localRootDir);

                // The new local path is a plain text replace of the old folder's local path. Temp
                // root "C:\t" with old "C:\t\A" and new "C:\t\B" turns "C:\t\A\x.dwg" into
                // "C:\t\B\x.dwg".
                opNode.NewFilePath = localPathName
                    .Replace(localOldFolder, localNewFolder);

                // Record the resolved "original name and path to expose in the Model.
                string newVirtPath = filePath.VirtualPath
                    .Replace(virtualOldFolder.ToString(),
                    virtualNewFolder.ToString());

                opNode.NewVirtualPath = newVirtPath;

                // Create a temporary file name in case we need to update the references to the children  
                MoveContext moveContext = RequestWrapper.CreateMoveContextRequestWrapper(opNode.FileVersion.Name);
                // Each move context registered here is deleted in OnExecute or when its node is
                // excluded.
                m_parentOpNodes[moveContext] = opNode;

                // track all files, folder to file, for migration later
                List<PluginOperationNode> opNodeFolderList = null;
                if (folderToOtherVersionPath.ContainsKey(nodeFolder))
                {
                    opNodeFolderList = folderToOtherVersionPath[nodeFolder];
                }
                else
                {
                    opNodeFolderList = new List<PluginOperationNode>();
                    folderToOtherVersionPath[nodeFolder] = opNodeFolderList;
                }

                opNodeFolderList.Add(opNode);
            }

            // With any restriction the nodes are dropped and an empty map is returned, though
            // their move contexts stay in m_parentOpNodes.
            if (placeHolderRestrictions.Count > 0)
            {
                return new Dictionary<File, PluginOperationNode>();
            }
            return opNodeList;
        }

        /// <summary>
        /// Build Operation Nodes, this will create all the explicit parent nodes as well as
        /// searching through the parents to get any parent-parent or child-parent relationships
        /// as those will need to be updated as well.
        /// </summary>
        /// <param name="parentUpdateList">The list of files who has references needing update</param>
        /// <param name="localRootDir">The Temp location</param>
        /// <param name="localOldFolder">The local path for old folder</param>
        /// <param name="localNewFolder">The local path for the new folder</param>
        /// <param name="virtualOldFolder">The virtual path for the old folder</param>
        /// <param name="virtualNewFolder">The virtual path for the new folder</param>
        /// <param name="restrictions">The restrictions that we have thus far</param>
        /// <param name="folderToVersionPath">A map of the folders to parent file list</param>
        /// <returns>A map of all new Operations Nodes from the parent detection and the files they represent</returns>
        private Dictionary<File, PluginOperationNode> BuildOpNodes(Dictionary<FileVersion.Path, List<FileVersion.Path>> parentUpdateList, string localRootDir, string localOldFolder, string localNewFolder, VirtualFolder virtualOldFolder, VirtualFolder virtualNewFolder, ref ArrayList restrictions,
            out Dictionary<VirtualFolder, List<PluginOperationNode>> folderToVersionPath)
        {
            Dictionary<File, PluginOperationNode> opNodeList = null;
            folderToVersionPath = null;

            // These track what has already been handled
            Dictionary<File, Dictionary<FileVersion, PluginOperationNode>> fileToOpNodeCreated = null;

            FileVersion[] parents = BuildParentOpNodes(parentUpdateList.Keys, localRootDir, localOldFolder, localNewFolder, virtualOldFolder, virtualNewFolder, ref restrictions,
                out opNodeList, // pass by reference - modified
                out folderToVersionPath, // pass by reference - modified
                out fileToOpNodeCreated /* pass by reference - modified and queried below */);

            // A restriction from the parent build stops before children are walked and returns
            // null; the caller then adds nothing.
            if (restrictions.Count > 0)
            {
                return null;
            }

            if (restrictions.Count == 0)
            {
                GetAllChildren(parents, fileToOpNodeCreated, localRootDir);

                BuildChildrenOpNodes(parentUpdateList.Values,
                    opNodeList, // pass by reference - modified
                    fileToOpNodeCreated, // pass by reference - modified
                    localRootDir, localOldFolder, localNewFolder, virtualOldFolder, virtualNewFolder);
            }

            // Create a parent string list
            foreach (FileVersion.Path parentPath in parentUpdateList.Keys)
            {
                if (opNodeList.ContainsKey(parentPath.File))
                {
                    MoveContext moveContext = RequestWrapper.CreateMoveContextRequestWrapper(parentPath.FileVersion.Name);
                    m_parentOpNodes[moveContext] = opNodeList[parentPath.File];

                    if (moveContext != null)
                    {
                        List<PluginOperationNode> parentUpdateNodes = new List<PluginOperationNode>();
                        string res = String.Empty;

                        var data = RequestWrapper.GatherAdditionalDependenciesRequestWrapper(moveContext, opNodeList[parentPath.File]);
                        parentUpdateNodes = data.additionalDependencies;
                        res = data.restriction;

                        // Check and see if the plugin left any restrictions
                        if (res.Length > 0)
                        {
                            restrictions.Add(new RestrictionReasonPair(Path.GetFileName(opNodeList[parentPath.File].FileVersion.Name), res));
                            return null;
                        }

                        // There are children to this file that need to be added that the extension handler has requested
                        // OR, the children are other versions of the same family of files
                        foreach (PluginOperationNode parentNode in parentUpdateNodes)
                        {
                            RequestWrapper.SetLocalRootDirRequestWrapper(parentNode, localRootDir);
                            // Plugin-added nodes under the old folder, subfolders included, get
                            // Move with rewritten paths; any others are only checked in.
                            if (parentNode.VirtualPath.IsEqualOrSubFolderOf(virtualOldFolder, true))
                            {
                                RequestWrapper.SetOperationTypeRequestWrapper(parentNode, PluginOperationNode.FileOperationType.Move);

                                // If we have already seen this file, pull the old one to add in this one
                                string localPathName = parentNode.VirtualPath
                                    .FormLocalPath(localRootDir);

                                parentNode.NewFilePath = localPathName
                                    .Replace(localOldFolder, localNewFolder);

                                // Record the resolved "original name and path to expose in the Model.
                                string newVirtPath = parentNode.VirtualPath
                                    .ToString().Replace(virtualOldFolder.ToString(),
                                    virtualNewFolder.ToString())
                                    + parentNode.OriginalFileName;

                                parentNode.NewVirtualPath = newVirtPath;
                            }
                            else
                            {
                                RequestWrapper.SetOperationTypeRequestWrapper(parentNode, PluginOperationNode.FileOperationType.Checkin);
                            }

                            opNodeList[parentNode.FileVersion.File] = parentNode;

                            if (!fileToOpNodeCreated.ContainsKey(parentNode.FileVersion.File))
                            {
                                Dictionary<FileVersion, PluginOperationNode> versionToOpNode = new Dictionary<FileVersion, PluginOperationNode>();
                                versionToOpNode[parentNode.FileVersion] = parentNode;
                                fileToOpNodeCreated[parentNode.FileVersion.File] = versionToOpNode;
                            }
                            else
                            {
                                fileToOpNodeCreated[parentNode.FileVersion.File][parentNode.FileVersion]
                                    = parentNode;
                            }
                        }


                        List<PluginOperationNode> opNodeFolderList = null;
                        VirtualFolder nodeFolder =
                            VirtualFolder.FromVirtualFilePath(parentPath.VirtualPath);
                        if (folderToVersionPath.ContainsKey(nodeFolder))
                        {
                            opNodeFolderList = folderToVersionPath[nodeFolder];
                        }
                        else
                        {
                            opNodeFolderList = new List<PluginOperationNode>();
                            folderToVersionPath[nodeFolder] = opNodeFolderList;
                        }

                        opNodeFolderList.Add(opNodeList[parentPath.File]);
                    }
                }
            }

            return opNodeList;
        }

        /// <summary>
        /// Create the parent operation nodes
        /// </summary>
        /// <param name="parents">The list of paths of parents</param>
        /// <param name="localRootDir">The temp or local directory that is managed by the API</param>
        /// <param name="localOldFolder">Old path of folder</param>
        /// <param name="localNewFolder">New path of folder</param>
        /// <param name="virtualOldFolder">The old virtual folder</param>
        /// <param name="virtualNewFolder">The new virtual folder</param>
        /// <param name="restrictions">An arraylist of restrictions</param>
        /// <param name="opNodeList">The list of the files to their operational node state</param>
        /// <param name="folderToVersionPath">A map of folders to file list for tracking</param>
        /// <param name="fileToOpNodeCreated">A map of the files to version id map to operation for tracking</param>
        /// <returns></returns>
        private FileVersion[] BuildParentOpNodes(ICollection parents, string localRootDir, string localOldFolder, string localNewFolder, VirtualFolder virtualOldFolder, VirtualFolder virtualNewFolder,
            ref ArrayList restrictions,
            out Dictionary<File, PluginOperationNode> opNodeList,
            out Dictionary<VirtualFolder, List<PluginOperationNode>> folderToVersionPath,
            out Dictionary<File, Dictionary<FileVersion, PluginOperationNode>> fileToOpNodeCreated)
        {
            opNodeList = new Dictionary<File, PluginOperationNode>();
            folderToVersionPath = new Dictionary<VirtualFolder, List<PluginOperationNode>>();
            fileToOpNodeCreated = new Dictionary<File, Dictionary<FileVersion, PluginOperationNode>>();

            FileVersion[] parentIds = new FileVersion[parents.Count];

            int index = 0;
            foreach (FileVersion.Path filePath in parents)
            {
                VirtualFolder nodeFolder =
                    VirtualFolder.FromVirtualFilePath(filePath.VirtualPath);
                parentIds[index++] = filePath.FileVersion;

                // Build a operation node for each file
                PluginOperationNode opNode =
                    new PluginOperationNode(
                        filePath.FileVersion,
                        nodeFolder);
                opNodeList[filePath.File] = opNode;
                RequestWrapper.SetLocalRootDirRequestWrapper(opNode, localRootDir); // retrieve for the custom extension

                {
                    if (nodeFolder.IsEqualOrSubFolderOf(virtualOldFolder, true))
                    {
                        RequestWrapper.SetOperationTypeRequestWrapper(opNode, PluginOperationNode.FileOperationType.Move);

                        string localPathName = opNode.VirtualPath
                            .FormLocalPath(localRootDir);

                        // Part of the building the parents is the root parents are in the folder
                        // about to be moved so its local new path is well defined 
                        opNode.NewFilePath = localPathName
                            .Replace(localOldFolder, localNewFolder);

                        // Record the resolved "new" virtual path to expose in the Model.
                        string newVirtPath = filePath.VirtualPath
                            .Replace(virtualOldFolder.ToString(),
                            virtualNewFolder.ToString());

                        opNode.NewVirtualPath = newVirtPath;
                    }
                    else
                    {
                        RequestWrapper.SetOperationTypeRequestWrapper(opNode, PluginOperationNode.FileOperationType.Checkin);
                    }
                }

                // Track this operat node for the file
                if (!fileToOpNodeCreated.ContainsKey(filePath.File))
                {
                    Dictionary<FileVersion, PluginOperationNode> versionToOpNode =
                        new Dictionary<FileVersion, PluginOperationNode>();
                    versionToOpNode[filePath.FileVersion] = opNode;

                    // New Record
                    fileToOpNodeCreated[filePath.File] = versionToOpNode;
                }
                else
                {
                    fileToOpNodeCreated[filePath.File][filePath.FileVersion]
                        = opNode;
                }
            }
            return parentIds;
        }

        /// <summary>
        /// Check if any of the operation nodes has duplicate name by previous version of the dlls.
        /// </summary>
        /// <param name="copyList">Op nodes to check</param>
        /// <param name="rrList">Restrictions found</param>
        /// <returns>TRUE on duplicates</returns>
        private bool FindDuplicates(List<PluginOperationNode> copyList, ArrayList rrList)
        {
            string[] names = new string[copyList.Count];
            int index = 0;
            foreach (PluginOperationNode node in copyList)
            {
                names[index] = node.FileVersion.Name;
                index++;
            }

            List<List<FileVersion.Path>> duplicateNames = RequestWrapper.GetLatestVersionPathsByNamesRequestWrapper(names);
            // Groups are walked backwards so RemoveAt(i) leaves the unvisited indices in place.
            // Only groups with more than one path count as duplicates.
            if (duplicateNames.Count > 0)
            {
                // Warn folks there are duplicates that need that are not in the same folder causing the collision.
                for (int i = duplicateNames.Count - 1; i >= 0; --i)
                {
                    List<FileVersion.Path> dupStringBadPath = duplicateNames[i];

                    if (dupStringBadPath.Count > 1)
                    {
                        StringBuilder msg = new StringBuilder();
                        msg.Append(Resource.duplicateRestrictionReason);
                        msg.Append(Environment.NewLine);

                        foreach (FileVersion.Path dupPath in dupStringBadPath)
                        {
                            msg.Append(dupPath.VirtualPath);
                            msg.Append(Environment.NewLine);
                        }

                        rrList.Add(new RestrictionReasonPair(dupStringBadPath[0].VirtualPath, msg.ToString()));
                    }
                    else
                    {
                        duplicateNames.RemoveAt(i);
                    }
                }

            }

            return (duplicateNames.Count > 0);
        }

        /// <summary>
        /// Checkout the Nodes using the Batch process
        /// </summary>
        /// <param name="folderToOpNode">A map of paths to files</param>
        /// <param name="localRootDir">The Local Directory that is the same as the temp directory</param>
        /// <param name="restrictions">Restrictions found</param>
        /// <param name="checkoutCancelled">Whether or not the checkout was cancelled</param>
        /// <returns>FALSE, there are errors</returns>
        private bool CheckoutParentNodes(Dictionary<VirtualFolder, List<PluginOperationNode>> folderToOpNode, string localRootDir, ArrayList restrictions, out bool checkoutCancelled)
        {
            checkoutCancelled = false;
            bool success = true;  // has no errors

            // Duplicate names are checked only when the server requires unique file names; any
            // restriction, even an earlier one, stops before checkout.
            if (RequestWrapper.GetUniqueFileNameRequiredRequestWrapper())
            {
                // Find duplicates
                List<PluginOperationNode> copyList = new List<PluginOperationNode>();
                // Collect the ops nodes for all checking out operations in the folder
                foreach (KeyValuePair<VirtualFolder, List<PluginOperationNode>> keyValue in folderToOpNode)
                {
                    List<PluginOperationNode> opNodelList = keyValue.Value;
                    copyList.AddRange(opNodelList);
                }

                // Flag duplicates
                FindDuplicates(copyList, restrictions);
                if (restrictions.Count > 0)
                {
                    return false;
                }
            }

            // Gather the Files, folders and Create Local Directories on the fly
            foreach (KeyValuePair<VirtualFolder, List<PluginOperationNode>> keyValue in folderToOpNode)
            {
                VirtualFolder relativeFolderPath = keyValue.Key;
                List<PluginOperationNode> opNodelList = keyValue.Value;

                // Get the folder necessary
                Folder curFolder = RequestWrapper
                    .GetFolderByPathRequestWrapper(relativeFolderPath.FolderPathWithoutEndDelimeter());

                foreach (PluginOperationNode opNode in opNodelList)
                {
                    try
                    {
                        RequestWrapper.CheckoutLatestFileVersionRequestWrapper(
                            opNode.FileVersion.File,
                            curFolder,
                            Environment.MachineName,
                            localRootDir,
                            string.Empty,
                            null,
                            VaultUtils.CommandMultiSiteSyncProvider);

                        // This flag lets UndoCheckoutFiles release only files this command checked
                        // out.
                        opNode.CheckedOutByOperation = true;
                    }
                    catch (MultiSyncException)
                    {
                        checkoutCancelled = true;
                        return false;
                    }
                    catch (Exception e)
                    {
                        restrictions.Add(
                            new RestrictionReasonPair(
                            Path.GetFileName(opNode.FileVersion.Name), e));
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// This algorithm gets the all children of the parents and builds their operation nodes to be able to properly update their referencing files when this file
        /// changes its paths.
        /// </summary>
        /// <param name="parentIds">Current parents to enumerate over</param>
        /// <param name="fileToOpNodeCreated">Map of files to operation node created</param>
        /// <param name="localRootDir">The temp location</param>
        private void GetAllChildren(FileVersion[] parentIds, Dictionary<File, Dictionary<FileVersion, PluginOperationNode>> fileToOpNodeCreated, string localRootDir)
        {
            const int maxNumFileMasterIdsToQuery = 1000;
            int batchSize = ConfigurationManager.AppSettings.Get("GetFileVersionsByMasterIdsBatchSize", maxNumFileMasterIdsToQuery);

            List<List<FileVersion.Dependency>> currentChildren = new List<List<FileVersion.Dependency>>();
            // Calculations have to be done in batches since the cached geometry's in some of the BOMs
            // are too large to be serialized fully.
            for (int i = 0; i < parentIds.Length; i += batchSize)
            {
                int numFileMasterIdsToQuery = Math.Min(batchSize, (parentIds.Length - i));
                FileVersion[] batchParentIds = new FileVersion[numFileMasterIdsToQuery];
                Array.Copy(parentIds, i, batchParentIds, 0, numFileMasterIdsToQuery);
                List<List<FileVersion.Dependency>> batchCurrentChildren = DocServices.Instance
                    .GetDependencyAssociations(ConnectionManager.Instance.Connection, batchParentIds,
                                            FileVersion.DependencyRelationEnum.Child, true, true,
                                            Connectivity.Services.Document.File.Attributes.Parent, false);
                currentChildren.AddRange(batchCurrentChildren);
            }

            Dictionary<FileVersion, List<OrphanedChildNode>> orphanedMap = new Dictionary<FileVersion,
                List<OrphanedChildNode>>();

            HashSet<File> filesSet = new HashSet<File>();
            foreach (List<FileVersion.Dependency> childrenList in currentChildren)
            {
                foreach (FileVersion.Dependency child in childrenList)
                {
                    filesSet.Add(child.Child.File);
                }
            }

            List<File> filesList = new List<File>(filesSet);
            List<List<Folder>> parentFoldersList = RequestWrapper
                .GetParentFoldersByFilesRequestWrapper(filesList);

            Dictionary<long, Folder[]> fileToParentFoldersMap = new Dictionary<long, Folder[]>();

            // parentFoldersList lines up by index with filesList, so the two lists must keep the
            // same order.
            for (int fileIndex = 0; fileIndex < filesSet.Count; ++fileIndex)
            {
                File file = filesList[fileIndex];
                List<Folder> parentFolders = parentFoldersList[fileIndex];

                fileToParentFoldersMap[file.MasterId] = parentFolders.ToArray();
            }

            foreach (List<FileVersion.Dependency> childrenList in currentChildren)
            {
                // This is the age old problem that there are no guarantees for the order of processing of children.

                foreach (FileVersion.Dependency child in childrenList)
                {
                    PluginOperationNode parentMoveNode = null;

                    if (fileToOpNodeCreated.ContainsKey(child.Parent.File) &&
                        fileToOpNodeCreated[child.Parent.File].ContainsKey(child.Parent.File.FileVersion))
                    {
                        // Reference the parent
                        parentMoveNode = fileToOpNodeCreated[child.Parent.File][child.Parent.File.FileVersion];
                    }

                    FileVersion childFileVersion = child.Child.File.FileVersion;
                    PluginOperationNode childOpNode = null;

                    bool isNewOpNode = true;

                    // Initialize parent node with child version that was opened
                    if (fileToOpNodeCreated.ContainsKey(childFileVersion.File))
                    {
                        if (fileToOpNodeCreated[childFileVersion.File].ContainsKey(childFileVersion.File.FileVersion))
                        {
                            childOpNode = fileToOpNodeCreated[childFileVersion.File][childFileVersion.File.FileVersion];
                            isNewOpNode = false;
                        }
                        else
                        {
                            // We have an old node in the folder to update, use its vital node data for this one.
                            foreach (KeyValuePair<FileVersion, PluginOperationNode> entry in fileToOpNodeCreated[childFileVersion.File])
                            {
                                childOpNode = entry.Value;
                                break;
                            }
                        }

                    }

                    if (isNewOpNode)
                    {
                        childFileVersion.File.ParentFolders(ConnectionManager.Instance.Connection,
                            fileToParentFoldersMap[childFileVersion.File.MasterId]);
                        // ParentFolders is first primed from the batched map so this call reads
                        // the first parent folder without a further request per child.
                        VirtualFolder nodeFolder = VirtualFolder.FromVirtualFolderPath(childFileVersion.File.ParentFolders(ConnectionManager.Instance.Connection)[0].FullName);

                        PluginOperationNode newOpNode = new PluginOperationNode(childFileVersion, nodeFolder);
                        RequestWrapper.SetLocalRootDirRequestWrapper(newOpNode, localRootDir);
                        if (childOpNode != null)
                        {
                            RequestWrapper.SetOperationTypeRequestWrapper(newOpNode, childOpNode.OperationType);
                            newOpNode.NewFilePath = childOpNode.NewFilePath;
                            newOpNode.NewVirtualPath = childOpNode.NewVirtualPath;
                        }
                        else
                        {
                            RequestWrapper.SetOperationTypeRequestWrapper(newOpNode, PluginOperationNode.FileOperationType.Checkin);
                        }

                        if (!fileToOpNodeCreated.ContainsKey(childFileVersion.File))
                        {
                            Dictionary<FileVersion, PluginOperationNode> versionToOpNode =
                                new Dictionary<FileVersion, PluginOperationNode>();
                            versionToOpNode[childFileVersion] = newOpNode;

                            // New Record
                            fileToOpNodeCreated[childFileVersion.File] = versionToOpNode;
                        }
                        else
                        {
                            fileToOpNodeCreated[childFileVersion.File][childFileVersion]
                                = newOpNode;
                        }

                        childOpNode = newOpNode;
                    }

                    // With no parent node yet, the link is parked in orphanedMap and resolved
                    // after all children are seen, because children arrive in no set order.
                    if (parentMoveNode == null)
                    {
                        // Two cases: If its in a moved folder, its in a predictable path structure. 
                        // make sure it gets into the opNodeList for updating. 

                        // Second, if its from a version history reference, when moving folders such history items 
                        // may become parents and must have references updated
                        // order is critical here.

                        if (!orphanedMap.ContainsKey(child.Parent))
                        {
                            orphanedMap[child.Parent] = new List<OrphanedChildNode>();
                        }

                        OrphanedChildNode orphanedNode = new OrphanedChildNode(childOpNode, child.IsManulAdd, child.LinkType, child.RefId, child.PathChanged, child.ChildPath);

                        // OrphanedChildNode equality compares only the child node, so one child is
                        // parked at most once per parent even when link type or ref id differ.
                        if (!orphanedMap[child.Parent].Contains(orphanedNode))
                        {
                            orphanedMap[child.Parent].Add(orphanedNode);
                        }
                    }
                    else if (!childOpNode.ParentDependencies.Contains(parentMoveNode))
                    {
                        // Reference the parent
                        RequestWrapper.AddChildRequestWrapper(parentMoveNode, childOpNode, child.IsManulAdd, child.LinkType, child.RefId, child.PathChanged, child.ChildPath);

                        // Detect if there are relationships that are disconnected and hence not sent down and add them
                        // in case its parents are all contained in the MoveNode list.
                        if (fileToOpNodeCreated.ContainsKey(childFileVersion.File))
                        {
                            foreach (PluginOperationNode childOpNodeList in fileToOpNodeCreated[childFileVersion.File].Values)
                            {
                                if (!childOpNodeList.ParentDependencies.Contains(parentMoveNode))
                                {
                                    RequestWrapper.AddParentRequestWrapper(childOpNode, parentMoveNode);
                                }
                            }
                        }
                    }
                }

            }


            // Orphans are parents seen before their own op node existed. Each pass links those
            // whose parent file now has a node and drops them; a pass that resolves none would
            // loop forever, so it throws instead.
            while (orphanedMap.Count > 0)
            {
                int listBefore = orphanedMap.Count;
                List<File> removeList = new List<File>();

                foreach (KeyValuePair<FileVersion, List<OrphanedChildNode>> keyValue
                    in orphanedMap)
                {
                    if (fileToOpNodeCreated.ContainsKey(keyValue.Key.File))
                    {
                        PluginOperationNode parentOpNode = fileToOpNodeCreated[keyValue.Key.File][keyValue.Key];

                        foreach (OrphanedChildNode orphanedChild in keyValue.Value)
                        {
                            // Are we already in the opNodeList as a parent
                            if (!orphanedChild.m_childNode.ParentDependencies.Contains(parentOpNode))
                            {
                                // No, so add it
                                RequestWrapper
                                    .AddChildRequestWrapper(
                                        parentOpNode,
                                        orphanedChild.m_childNode,
                                        orphanedChild.m_isManualAdd,
                                        orphanedChild.m_linkType,
                                        orphanedChild.m_refId,
                                        orphanedChild.m_pathChanged,
                                        orphanedChild.m_childPath);

                                // Add the backward references as well.
                                RequestWrapper
                                    .AddParentRequestWrapper(orphanedChild.m_childNode, parentOpNode);
                            }
                        }

                        removeList.Add(keyValue.Key.File);
                    }
                }

                // safe trasversal
                foreach (File file in removeList)
                {
                    // Orphans are keyed by FileVersion but removal goes by File, so the entry
                    // removed is file.FileVersion, not necessarily the key that matched.
                    orphanedMap.Remove(file.FileVersion);
                }

                if (listBefore == orphanedMap.Count)
                {
                    throw new Exception("SimpleRenameFolderCommand.GetAllChildren(): The number of orphaned children did not decrease.");
                }
            }
        }

        /// <summary>
        /// Build the children operation nodes
        /// This will refer to the parent nodes already generated and ensure that it's here that we start elevating
        /// the move state to the childrent operation nodes.
        /// </summary>
        /// <param name="parents">The list of file paths of children</param>
        /// <param name="fileOpNodeList">A map of files to ops nodes created </param>
        /// <param name="fileToOpNodeCreated">A map of the files to created op nodes for tracking</param>
        /// <param name="localRootDir">Temporary directory</param>
        /// <param name="localOldFolder">Old path (converted local) for folder to be updated</param>
        /// <param name="localNewFolder">New path (converted local) for folder to be updated</param>
        /// <param name="virtualOldFolder">Old virtual path for folder to be updated</param>
        /// <param name="virtualNewFolder">New virtual path for folder to be updated</param>
        private void BuildChildrenOpNodes(
            ICollection parents,
            Dictionary<File, PluginOperationNode> fileOpNodeList,
            Dictionary<File, Dictionary<FileVersion, PluginOperationNode>> fileToOpNodeCreated,
            string localRootDir,
            string localOldFolder, string localNewFolder, VirtualFolder virtualOldFolder, VirtualFolder virtualNewFolder)
        {
            foreach (List<FileVersion.Path> childPathPair in parents)
            {
                foreach (FileVersion.Path childPath in childPathPair)
                {
                    VirtualFolder nodeFolder = VirtualFolder.FromVirtualFilePath(childPath.VirtualPath);

                    // Check if the parent file has already been seen. 
                    PluginOperationNode opNode = null;
                    if (fileToOpNodeCreated.ContainsKey(childPath.File) &&
                        fileToOpNodeCreated[childPath.File].ContainsKey(childPath.FileVersion))
                    {
                        opNode =
                            fileToOpNodeCreated[childPath.File][childPath.FileVersion];
                    }

                    // Build a operation node for each file
                    if (opNode == null)
                    {
                        opNode = new PluginOperationNode(childPath.FileVersion,
                            nodeFolder);
                    }

                    RequestWrapper.SetLocalRootDirRequestWrapper(opNode, localRootDir);

                    // The virtual path should already contain the virtual folder, in the case
                    // where it wasn't because it came from the folderbuilding above.  So we
                    // add it here.
                    if (opNode.VirtualPath.Length == 0)
                    {
                        RequestWrapper.SetVirtualPathRequestWrapper(opNode, nodeFolder, false);
                    }

                    if (nodeFolder.IsEqualOrSubFolderOf(virtualOldFolder, true))
                    {
                        RequestWrapper.SetOperationTypeRequestWrapper(opNode, PluginOperationNode.FileOperationType.Move);

                        string localPathName = opNode.VirtualPath
                            .FormLocalPath(localRootDir);

                        opNode.NewFilePath = localPathName
                            .Replace(localOldFolder,
                            localNewFolder);

                        // Record the resolved "original name and path to expose in the Model.
                        string newVirtPath = childPath.VirtualPath
                            .Replace(virtualOldFolder.ToString(),
                            virtualNewFolder.ToString());

                        opNode.NewVirtualPath = newVirtPath;
                    }
                    else
                    {
                        RequestWrapper.SetOperationTypeRequestWrapper(opNode, PluginOperationNode.FileOperationType.Checkin);
                    }

                    if (!fileOpNodeList.ContainsKey(childPath.File))
                    {
                        fileOpNodeList[childPath.File] = opNode;
                    }
                }
            }
        }

        /// <summary>
        /// Remove from the map any files that could not be updated or can update themselves
        /// </summary>
        /// <param name="folderToVersionPath">The map of folders that contain file list</param>
        /// <param name="excludedNodes"></param>
        private void RemoveExcludedOpNodes(Dictionary<VirtualFolder, List<PluginOperationNode>> folderToVersionPath,
            Dictionary<File, PluginOperationNode> excludedNodes)
        {
            // These maps are used as a second pass for a file type, where we didn't track all the dependent parents
            // so we need to go to the old nodes and elevate those in order to make sure the parent gets updated.
            foreach (KeyValuePair<VirtualFolder, List<PluginOperationNode>> keyValue in folderToVersionPath)
            {
                List<PluginOperationNode> opNodelList = keyValue.Value;
                // The list is copied so excluded nodes can be removed from the live list during
                // the scan.
                List<PluginOperationNode> co_opNodelList = new List<PluginOperationNode>(opNodelList);

                foreach (PluginOperationNode opNode in co_opNodelList)
                {
                    if (excludedNodes.ContainsKey(opNode.FileVersion.File))
                    {
                        opNodelList.Remove(opNode);
                    }
                }
            }
        }

        /// <summary>
        /// Exclude files that should be dropped before checkout
        /// 1. If exlcuded, cannot have any parent node associated, means we no longer need to update. 
        /// </summary>
        /// <param name="opNodes">List of files and their ops nodes</param>
        /// <param name="excludedNodes">List of files to skip</param>
        private void RemoveExcludedOpNodes(Dictionary<File, PluginOperationNode> opNodes,
            Dictionary<File, PluginOperationNode> excludedNodes)
        {
            // The key set is copied so opNodes can be edited while iterating.
            Dictionary<File, PluginOperationNode> morphingOpFiles = new Dictionary<File, PluginOperationNode>(opNodes);
            foreach (File fileKey in morphingOpFiles.Keys)
            {
                if (excludedNodes.ContainsKey(fileKey))
                {
                    opNodes.Remove(fileKey);
                }
            }

            // Second iteration, we have built out all dependencies, which by now we have processed all the exclusions indicated
            int count = 0;

            morphingOpFiles = new Dictionary<File, PluginOperationNode>(opNodes);
            foreach (PluginOperationNode opNode in morphingOpFiles.Values)
            {
                // ParentDependencies is copied before the loop because the design-representation
                // branch removes from it.
                List<PluginOperationNode> co_parentOps = new List<PluginOperationNode>(opNode.ParentDependencies);
                foreach (PluginOperationNode parentNode in co_parentOps)
                {
                    // this node was excluded from the selection based on request from custom extensions
                    if (excludedNodes.ContainsKey(parentNode.FileVersion.File))
                    {
                        // For designrepresentations - once written, they don't need to change
                        if (opNode.FileVersion.FileClass == FileClassification.DesignRepresentation)
                        {
                            // rs to design rs can drop relationship, the design rs cannot update backward, its done elswhere.
                            opNode.ParentDependencies.Remove(parentNode);
                        }
                        else
                        {
                            // For other types, they might have children, so we need to elevate them at least one.
                            foreach (PluginVersionDependency childDependencies in parentNode.ChildDependencies)
                            {
                                PluginOperationNode childNode = childDependencies.OperationNode;

                                if (!excludedNodes.ContainsKey(childNode.FileVersion.File))
                                {
                                    ++count;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Now if we built a standalone designrepresentation because of exclusions propagation, remove it as well 
                if (opNode.FileVersion.FileClass == FileClassification.DesignRepresentation && (opNode.ChildDependencies.Count == 0 && opNode.ParentDependencies.Count == 0))
                {
                    opNodes.Remove(opNode.FileVersion.File);
                }
            }

            // m_parentOpNodes is iterated on a copy because entries are removed and their move
            // contexts deleted inside the loop.
            Dictionary<MoveContext, PluginOperationNode> morphingParentFiles = new Dictionary<MoveContext, PluginOperationNode>(m_parentOpNodes);
            foreach (KeyValuePair<MoveContext, PluginOperationNode> currentParentOpNode in morphingParentFiles)
            {
                MoveContext moveContext = currentParentOpNode.Key;
                PluginOperationNode opNode = currentParentOpNode.Value;

                if (excludedNodes.ContainsKey(opNode.FileVersion.File))
                {
                    m_parentOpNodes.Remove(moveContext);
                    moveContext.Delete();
                }
            }
        }


        /// <summary>
        /// Does the move rename operation places all of the explicit and implicit children in
        /// the respective place in the local disk making sure not to overwrite a file that has
        /// already been updated based on the parents previous decisions on which file goes where
        /// from this folders rename or move.
        /// </summary>
        /// <param name="opNodes">The operation nodes to perform the move upon</param>
        /// <param name="oldFolderPath">The virtual path of the parent folder before the parent moves</param>
        /// <param name="newFolderPath">The virtual path of the parent folder after the parent moves</param>
        /// <param name="localRootDir">The temp location</param>
        /// <returns>List of errors between the plugin and this part</returns>
        private List<PluginStatus> DoMove(List<PluginOperationNode> opNodes, VirtualFolder oldFolderPath, VirtualFolder newFolderPath, string localRootDir,
            out Dictionary<PluginOperationNode, PluginOperationNode> projectNodeMap)
        {
            List<PluginStatus> pluginErrorList = new List<PluginStatus>();
            projectNodeMap = new Dictionary<PluginOperationNode, PluginOperationNode>();

            try
            {
                string oldLocalDir = oldFolderPath.FormLocalPath(localRootDir);
                string newLocalDir = newFolderPath.FormLocalPath(localRootDir);

                m_currentProgress = 0;
                // Setting NumFiles also resets m_currentProgress; IncrementProgress divides by
                // this count, so it must not be zero while plugins report progress.
                NumFiles = m_parentOpNodes.Count;

                List<PluginStatus> currentStatusList;

                // Generate the Resolved Move data
                foreach (KeyValuePair<MoveContext, PluginOperationNode> keyValue in m_parentOpNodes)
                {
                    MoveContext moveContext = keyValue.Key;
                    PluginOperationNode opNode = keyValue.Value;
                    List<PluginOperationNode> Nodes = new List<PluginOperationNode>();
                    Nodes.AddRange(opNodes);

                    currentStatusList = RequestWrapper.GatherReferencesRequestWrapper(moveContext, keyValue.Value, Nodes, this).references;
                    pluginErrorList.AddRange(currentStatusList);
                }

                // The parent of the new local folder is created first, then the old folder's
                // contents are copied into the new one so plugins write to the destination layout.
                DirectoryInfo localTempFolder = new DirectoryInfo(newLocalDir);
                DirectoryInfo parentDir = localTempFolder.Parent;
                
                if (!parentDir.Exists)
                {
                    parentDir.Create();
                }

                DirectoryInfo tempFolder = new DirectoryInfo(oldLocalDir);
                if (!tempFolder.Exists)
                {
                    tempFolder.Create();
                }

                // Prepare the right edge folder to ensure we disambiguate overwrites.
                CopyUtils.CopyDirectory(tempFolder, localTempFolder, true);

                m_renameProgressDlg.ReportProgress(0, m_renameProgressDlg.Text1);

                m_currentProgress = 0;

                // Update the paths
                foreach (KeyValuePair<MoveContext, PluginOperationNode> keyValue in m_parentOpNodes)
                {
                    MoveContext moveContext = keyValue.Key;
                    PluginOperationNode opNode = keyValue.Value;
                    List<PluginOperationNode> Nodes = new List<PluginOperationNode>();
                    Nodes.Add(opNode);

                    PluginOperationNode updatedNode = null;
                    var data = RequestWrapper.UpdateReferencesRequestWrapper(moveContext, keyValue.Value, Nodes, this);
                    currentStatusList = data.statusList;
                    pluginErrorList.AddRange(currentStatusList);
                    updatedNode = data.projectNode;

                    // Only Add a status the first time, session stuff is updated after the loop completes.
                    if (!projectNodeMap.ContainsKey(opNode))
                    {
                        projectNodeMap[opNode] = updatedNode;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return pluginErrorList;
        }

        /// <summary>
        /// Does the checkin
        /// </summary>
        /// <param name="filesList">The files to checkin which has their corresponding paths updated due to a move</param>
        /// <param name="breakDwfLinks">Whether the links should break</param>
        /// <param name="projectNodeMap">A map of meta data to file</param>
        private void CheckInFiles(List<PluginOperationNode> filesList,
            bool breakDwfLinks,
            Dictionary<PluginOperationNode, PluginOperationNode> projectNodeMap)
        {
            string description = m_moveToFolder == null ? Resource.renameFolderComment : Resource.moveFolderComment;

            Dictionary<PluginOperationNode, string> commentMap = new Dictionary<PluginOperationNode, string>();
            foreach (PluginOperationNode node in filesList)
            {
                commentMap[node] = description;

                if (projectNodeMap.ContainsKey(node))
                {
                    PluginOperationNode projectsNode = projectNodeMap[node];

                    if (projectsNode != null)
                    {
                        string newName;

                        // The checkin comment names the new virtual path, or else the original
                        // path plus file name.
                        if (!StringUtils.IsNullOrEmpty(projectsNode.NewVirtualPath))
                        {
                            newName = projectsNode.NewVirtualPath;
                        }
                        else
                        {
                            newName = projectsNode.OrigVirtualPath?.ToString() + projectsNode.OriginalFileName;
                        }
                        commentMap[node] = description + " (" + newName + ")";
                    }
                }
            }
            CheckInUtil checkInUtil = new CheckInUtil();
            checkInUtil.ExecuteCheckinUsingOperationNodes(filesList, m_renameProgressDlg, commentMap, false, breakDwfLinks);
        }

        /// <summary>
        /// Undo's the checkout
        /// </summary>
        /// <param name="filesList">The list of files to Undo the checkout from</param>
        private void UndoCheckoutFiles(List<PluginOperationNode> filesList)
        {
            if (filesList == null)
            {
                return;
            }

            foreach (PluginOperationNode operationNode in filesList)
            {
                // A file is undone only when this command checked it out and it is still checked
                // out, so files checked in on success are left alone.
                if (operationNode.CheckedOutByOperation && operationNode.FileVersion.File.CheckedOut)
                {
                    RequestWrapper.UndoCheckoutRequestWrapper(operationNode.FileVersion.File, string.Empty);
                }
            }
        }

        /// <summary>
        /// Checks if the folder name is valid.
        /// </summary>
        public static bool ValidateFolderName(Folder selectedFolder, string folderName)
        {
            bool isValid = true;
            ArrayList restrictions = new ArrayList();

            // Make sure folder name is long enough to rename
            if (folderName.Length <= 0)
            {
                string restriction = string.Format(Resource.renameNoNewFoldername, folderName);
                restrictions.Add(
                    new RestrictionReasonPair(folderName, restriction));

                isValid = false;
            }
            else
            {
                Folder parentFolder = RequestWrapper.GetParentFolderRequestWrapper(selectedFolder);
                List<Folder> folderList =
                    RequestWrapper.GetFoldersRequestWrapper(parentFolder, false);

                // not checking for cloaked files - not allowed to choose a cloaked folder in open

                // Validate file name validity
                char[] invalidChars = new char[] { '\\', '/', ':', '*', '?', '<', '>', '|', '$', '\"' };

                if (folderName.IndexOfAny(invalidChars) != -1)
                {
                    string restriction = string.Format(Resource.renameFolderContainsIllegalCharacters, folderName);
                    restrictions.Add(new RestrictionReasonPair(folderName, restriction));

                    isValid = false;
                }
            }

            if (!isValid)
            {
                using (RestrictionsDialog form = new RestrictionsDialog(restrictions))
                {
                    form.ItemsDisplay = (restrictions.Count > 1);
                    form.SetMessagesExplicit(Resource.renameFolderRestrictionTitle,
                        string.Format(Resource.renameFolderRestrictionInfo, selectedFolder.Name), string.Empty,
                        Resource.renameFolderRestrictionListing);
                    form.ShowDialog();
                }
            }

            return isValid;
        }

        /// <summary>
        /// This method gets the restrictions from the server and converts them into a 
        /// set of ResricitionPairs to preset to the user.
        /// </summary>
        /// <param name="currentfolder">The folder to check restrictions for</param>
        /// <param name="newFolderPath">The new name of the folder</param>
        /// <returns></returns>
        private ArrayList GetRestrictions(Folder currentfolder, string newFolderPath)
        {
            ArrayList restrictions = new ArrayList();
            List<DocumentRestriction> serverRestrictionList;

            if (m_moveToFolder == null)
            {
                serverRestrictionList = currentfolder.
                    GetRenameRestrictions(ConnectionManager.Instance.Connection,
                    newFolderPath.Substring(newFolderPath.LastIndexOf(Path.AltDirectorySeparatorChar) + 1));
            }
            else
            {
                serverRestrictionList = FolderServices.Instance.
                    GetFolderMoveRestrictions(ConnectionManager.Instance.Connection,
                    currentfolder, m_moveToFolder);
            }

            if (RequestWrapper.IsFactoryFolderRequestWrapper(currentfolder))
            {
                serverRestrictionList.Add(new DocumentRestriction(currentfolder.Name, DocumentRestriction.Reason.Library));
            }

            // Convert all the restrictions directly into RestrictionReasonPairs
            foreach (DocumentRestriction serverRestriction in serverRestrictionList)
            {
                RestrictionReasonPair restrictionPair =
                    new RestrictionReasonPair(serverRestriction.FileName, serverRestriction.Message);

                // Non-library folders, and other restriction codes, always keep the restriction.
                if (!currentfolder.IsLibrary || serverRestriction.Code != DocumentRestriction.Reason.FileSubFolderDependency)
                {
                    restrictions.Add(restrictionPair);
                }
                else
                {
                    // if the parents are not RefIds or Library Folders, no restrictions for subloc library folders
                    bool bIsNotSubLocDependent = false;
                    // The walk goes up to the root. The restriction is kept only if some ancestor
                    // holds a file whose name equals the restriction message.
                    for (Folder parentFolder = RequestWrapper.GetParentFolderRequestWrapper(currentfolder); parentFolder.Id != RequestWrapper.GetRootFolderRequestWrapper().Id && !bIsNotSubLocDependent; parentFolder = RequestWrapper.GetParentFolderRequestWrapper(parentFolder))
                    {
                        List<File> parentFiles = new List<File>();
                        parentFiles = RequestWrapper.GetFilesRequestWrapper(parentFolder, File.Attributes.Parent, false);

                        foreach (File parentFile in parentFiles)
                        {
                            if (parentFile.Name.Equals(serverRestriction.Message))
                            {
                                bIsNotSubLocDependent = true;
                                break;
                            }
                        }
                    }

                    if (bIsNotSubLocDependent)
                    {
                        restrictions.Add(restrictionPair);
                    }
                }
            }

            return restrictions;
        }

        private class RenameRestrictionGroup : RestrictionGroup
        {
            public RenameRestrictionGroup(string restrictedEntity)
                : base(restrictedEntity, 3)
            {
            }

            protected override string GetRestrictionMessage(object code)
            {
                switch ((Folder.DeleteRestriction.Reason)code)
                {
                    case Folder.DeleteRestriction.Reason.Dependency:
                        return Resource.deleteFolderRestrictDependants;

                    case Folder.DeleteRestriction.Reason.CheckedOut:
                        return Resource.deleteFolderRestrictCheckedout;

                    default:
                        return Resource.restrictionError;
                }
            }

            public static RestrictionGroup GetFileRestrictions(ArrayList restrictionList, string filename)
            {
                foreach (RestrictionGroup rGroup in restrictionList)
                {
                    if (rGroup.GetRestrictedObject().Equals(filename))
                    {
                        return rGroup;
                    }
                }

                return null;
            }
        }

        private MoveContext GetMoveContext(File file)
        {
            MoveContext moveContext = RequestWrapper
                .CreateMoveContextRequestWrapper(file.Name);
            if (moveContext != null)
            {
                Type handlerType = moveContext.GetType();
                if (m_extensionHandlerToMoveInterface.ContainsKey(handlerType))
                {
                    // One move context is kept for each handler type; duplicates are deleted and
                    // the cached one is returned.
                    moveContext.Delete();
                    moveContext = m_extensionHandlerToMoveInterface[handlerType];
                }
                else
                {
                    m_extensionHandlerToMoveInterface.Add(handlerType, moveContext);
                }
            }
            return moveContext;
        }

        #region IProgressNotifier Members

        public int NumFiles
        {
            get { return m_maxCopyFile; }
            set
            {
                m_maxCopyFile = value;
                m_currentProgress = 0;
            }
        }

        public bool CancellationPending
        {
            get
            {
                return m_renameProgressDlg.CancellationPending;
            }
        }

        public string Status
        {
            set
            {
                m_renameProgressDlg.ReportProgress(
                    m_renameProgressDlg.PercentageComplete,
                    m_renameProgressDlg.DialogTitle,
                    m_renameProgressDlg.Text1,
                    m_renameProgressDlg.Text2,
                    value);
            }
        }

        public void IncrementProgress()
        {
            m_currentProgress++;

            // Integer percent: 3 of 8 files gives 300/8 = 37.
            int percentComplete = m_currentProgress * 100 / m_maxCopyFile;
            string title = string.Format(Resource.performCopyBarTitle,
                percentComplete.ToString(),
                m_currentProgress.ToString(),
                m_maxCopyFile.ToString()
                );

            m_renameProgressDlg.ReportProgress(percentComplete, title, m_renameProgressDlg.Text1, m_renameProgressDlg.Text2, m_renameProgressDlg.Text3);
        }

        #endregion
    }
}
