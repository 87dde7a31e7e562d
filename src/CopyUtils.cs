/*
 * Supports a copy-design workflow over Vault operation nodes. It validates target folder paths and
 * rejects a replacement file that already sits among a node's ancestors or descendants. It turns
 * operation types into display text, shows restriction dialogs, and orders nodes so each node
 * follows its child dependencies. It then fetches each node's file by download or by check-out
 * while reporting progress. The three DownloadFiles overloads share one loop; the reporter-based
 * ones pass a FileResolutionSettings to each request, and one of them fills it first with a path
 * map and batch-fetched dependencies and parent folders. DocumentException carries a code plus an
 * optional inner exception or restriction list.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Internal;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using DataManagement.Common.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// All members are static and keep no state between calls; the dependency walks rely on the
    /// ChildDependencies and ParentDependencies links already set on each PluginOperationNode, and
    /// the sort relies on each node's Processed flag.
    /// </summary>
    public class CopyUtils
    {
        /// <summary>
        /// Description: Validate a folder path.
        /// </summary>
        public static bool ValidateFolderPath(string folder)
        {
            // A null path throws here because Length is read before any null check; an empty
            // string is rejected.
            if (folder.Length < 1)
            {
                return false;
            }
            // Paths are rooted at '$', so "$" alone passes every check and returns true, while
            // "$x" fails at the next check because the second character must be '/'.
            if (folder[0] != '$')
            {
                return false;
            }
            if (folder.Length > 1 && folder[1] != '/')
            {
                return false;
            }

            // '$' counts as invalid because the root marker may appear only at index 0; the scan
            // starts at index 2, after "$/", so "$/a$b" and "$/a:b" are both rejected.
            char[] invalidChars = { '\\', ':', '*', '?', '<', '>', '|', '\'', '"', '$' };
            if (folder.Length > 2 && folder.Substring(2).IndexOfAny(invalidChars) != -1)
            {
                return false;
            }
            // Catches empty segments such as "$/a//b"; a single trailing slash, as in "$/a/",
            // still passes this check.
            if (folder.IndexOf("//") != -1)
            {
                return false;
            }

            // Node folder paths should be given a chance
            // to be checked for valid folder names as well.
            if (folder.IndexOf('.') != -1)
            {
                //If it has, check each folder name (starting at the top of
                // the path), and if any folder is invalid, return error message.
                Stack nodeFoldersTopDown = new Stack();
                // Only paths containing a dot reach this per-segment check, since the character
                // checks above cannot tell a name like "a." or ".b" from a legal one.
                VirtualFolder algorithmFolder = VirtualFolder.FromVirtualFolderPath(folder);
                List<VirtualFolder> folders = algorithmFolder.GetSubFolderPaths();

                // Walking the list from its last entry to its first and pushing each name leaves
                // folders[0]'s name on top, so the foreach below, which enumerates a Stack from
                // top to bottom, checks the names in the list's own order.
                for (int i = folders.Count - 1; i >= 0; i--)
                {
                    VirtualFolder f = folders[i];
                    string folderName = f.FolderPathWithoutEndDelimeter();
                    nodeFoldersTopDown.Push(f.GetFolderName());
                }

                foreach (string nodeFolderName in nodeFoldersTopDown)
                {
                    // One bad segment fails the whole path; for example, if a segment's name comes
                    // back as "b.", EndsWith(".") makes IsInvalidFoldername true and the method
                    // returns false.
                    if (IsInvalidFoldername(nodeFolderName))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check for invalid folder name.
        /// </summary>
        private static bool IsInvalidFoldername(string name)
        {
            // A segment is invalid when it is null, empty, or has a dot at either end; dots inside
            // a name, as in "v1.2", are allowed.
            return (name == null || name.Length == 0 || name.StartsWith(".") || name.EndsWith("."));
        }

        /// <summary>
        /// Check to see if replacement file is an acceptable candidate from either
        /// parent or child perspectives.
        /// </summary>
        public static bool ValidateDependencies(
            Connectivity.Explorer.Document.PluginOperationNode opNode,
            long replaceFileVersionId)
        {

            // The child walk runs first and short-circuits, so the parent walk only happens when
            // no descendant matched.
            return (ValidateChildDependencies(opNode, replaceFileVersionId) &&
                ValidateParentDependencies(opNode, replaceFileVersionId));
        }

        /// <summary>
        /// Check to see if replacement file is an acceptable candidate from child perspective.
        /// </summary>
        public static bool ValidateChildDependencies(
            Connectivity.Explorer.Document.PluginOperationNode opNode,
            long replaceFileVersionId)
        {
            // The id is compared against each dependency's MasterId, so any version of the same
            // master file counts as a match; opNode's own file is never compared, only its
            // descendants.
            List<Connectivity.Explorer.Document.PluginVersionDependency> childDepList = opNode.ChildDependencies;

            foreach (Connectivity.Explorer.Document.PluginVersionDependency dep in childDepList)
            {
                // Returning false at the first match, or at the first false passed up from a
                // deeper level, stops the whole depth-first walk at once.
                if (dep.OperationNode.FileVersion.MasterId == replaceFileVersionId)
                {
                    return false;
                }
                else
                {
                    // recurse
                    bool validation = ValidateChildDependencies(dep.OperationNode,
                        replaceFileVersionId);
                    // There is no visited set, so a node reachable by several paths is searched
                    // once per path.
                    if (validation == false)
                        return false;
                }
            }

            // A node with no child dependencies returns true, which is how each branch of the
            // recursion ends.
            return true;
        }

        /// <summary>
        /// Check to see if replacement file is an acceptable candidate from parent perspective.
        /// </summary>
        public static bool ValidateParentDependencies(
            Connectivity.Explorer.Document.PluginOperationNode opNode,
            long replaceFileVersionId)
        {
            //If a matching partent dependency exists, return false
            List<Connectivity.Explorer.Document.PluginOperationNode> parentDepList = opNode.ParentDependencies;

            // Mirrors the child walk upward: each direct parent is compared before its own parents
            // are searched, so a match at any ancestor level returns false.
            foreach (Connectivity.Explorer.Document.PluginOperationNode pNode in parentDepList)
            {
                if (pNode.FileVersion.MasterId == replaceFileVersionId)
                {
                    return false;
                }

                bool validation = ValidateParentDependencies(pNode, replaceFileVersionId);
                if (validation == false)
                    return false;
            }

            //if none is found, return true
            return true;
        }

        /// <summary>
        /// Maps the four user-facing actions to resource strings; None, Check_Only, Delete and any
        /// value not listed all produce an empty string.
        /// </summary>
        public static string OperationTypeToString(
            Connectivity.Explorer.Document.PluginOperationNode.FileOperationType type)
        {
            switch (type)
            {
                case Connectivity.Explorer.Document.PluginOperationNode.FileOperationType.Copy:
                    return Resource.Copy;
                case Connectivity.Explorer.Document.PluginOperationNode.FileOperationType.Reuse_File:
                    return Resource.Reuse;
                case Connectivity.Explorer.Document.PluginOperationNode.FileOperationType.Ignore:
                    return Resource.Ignore;
                case Connectivity.Explorer.Document.PluginOperationNode.FileOperationType.Replace:
                    return Resource.Replace;
                case Connectivity.Explorer.Document.PluginOperationNode.FileOperationType.None:
                case Connectivity.Explorer.Document.PluginOperationNode.FileOperationType.Check_Only:
                case Connectivity.Explorer.Document.PluginOperationNode.FileOperationType.Delete:
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Looks only at direct children, not grandchildren; a node with no children returns true
        /// for any state.
        /// </summary>
        public static bool IsAllChildrenSameState(Connectivity.Explorer.Document.PluginOperationNode parentNode,
            Connectivity.Explorer.Document.PluginOperationNode.FileOperationType state)
        {
            foreach (Connectivity.Explorer.Document.PluginVersionDependency child in parentNode.ChildDependencies)
            {
                if (child.OperationNode.OperationType != state)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when a dialog was shown and the user answered Cancel or No; with no
        /// results, or when every status succeeded, no dialog appears and false is returned.
        /// </summary>
        public static bool ShowRestrictions(List<Connectivity.Explorer.Document.PluginStatus> copyResults,
            string title, string infoText, string questionText, string listText)
        {
            // Show the restrictions dialog
            bool bCancelled = false;
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            if (copyResults.Count > 0)
            {
                foreach (Connectivity.Explorer.Document.PluginStatus status in copyResults)
                {
                    // Only failed statuses become rows, each showing the file name without its
                    // folder next to the status message.
                    if (!status.Success)
                    {
                        list.Add(new RestrictionsDialog.RestrictionReasonPair(
                            System.IO.Path.GetFileName(status.FileName), status.Message));
                    }
                }
                if (list.Count > 0)
                {
                    using (Connectivity.Explorer.Framework.RestrictionsDialog restrictionsDlg = new Connectivity.Explorer.Framework.RestrictionsDialog(list))
                    {
                        restrictionsDlg.ItemsDisplay = true;

                        // A non-empty listText turns the dialog into a Yes/No question; a null
                        // listText also differs from String.Empty and takes this branch.
                        if (listText != String.Empty)
                        {
                            restrictionsDlg.Type = RestrictionsDialog.DialogType.YesNo;
                            restrictionsDlg.Buttons = RestrictionsDialog.ButtonConfiguration.NoButton;
                        }

                        restrictionsDlg.SetMessagesExplicit(title, infoText, questionText, listText);

                        DialogResult result = restrictionsDlg.ShowDialog();
                        // Any other result, including Yes or OK, leaves bCancelled false so the
                        // caller carries on.
                        if (result == System.Windows.Forms.DialogResult.Cancel || result == System.Windows.Forms.DialogResult.No)
                        {
                            bCancelled = true;
                        }
                    }
                }
            }
            return bCancelled;
        }

        /// <summary>
        /// Every file is paired with the same restriction text, the title is always the copy-design
        /// restriction title, and the dialog result is ignored, so this only informs the user.
        /// </summary>
        public static void ShowRestriction(List<string> fileNames, string restrictionText, string infoText, bool itemsDisplay = true)
        {
            // Show the restrictions dialog
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            string title = Resource.copyDesignRestrictionTitle;
            foreach (string file in fileNames)
            {
                list.Add(new RestrictionsDialog.RestrictionReasonPair(file, restrictionText));
            }

            using (Connectivity.Explorer.Framework.RestrictionsDialog restrictionsDlg = new Connectivity.Explorer.Framework.RestrictionsDialog(list))
            {
                restrictionsDlg.ItemsDisplay = itemsDisplay;
                restrictionsDlg.SetMessagesExplicit(title, infoText, string.Empty, string.Empty);
                restrictionsDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Wraps the single name in a list and passes itemsDisplay as false, so the one-row list is
        /// not displayed.
        /// </summary>
        public static void ShowRestriction(string fileName, string restrictionText, string infoText)
        {
            // Show the restrictions dialog as in Vault
            ShowRestriction(new List<string>() { fileName }, restrictionText, infoText, false);
        }

        /// <summary>
        /// Returns true when the user should stop: every result except Yes, including closing the
        /// dialog, counts as not proceeding.
        /// </summary>
        public static bool ShowRestriction_ModifiedSourceFiles(IEnumerable<string> modifiedSourceNodeFilenames)
        {
            // Show the restrictions dialog
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            foreach (string filePath in modifiedSourceNodeFilenames)
            {
                RestrictionsDialog.RestrictionReasonPair reasonPair = new RestrictionsDialog.RestrictionReasonPair(
                    filePath, Resource.copyDesign_SourceFilesModified_Reason);
                list.Add(reasonPair);
            }

            using (Connectivity.Explorer.Framework.RestrictionsDialog restrictionsDlg = new Connectivity.Explorer.Framework.RestrictionsDialog(list))
            {
                restrictionsDlg.Type = RestrictionsDialog.DialogType.YesNo;
                restrictionsDlg.Buttons = RestrictionsDialog.ButtonConfiguration.NoButton;
                restrictionsDlg.ShowDetails = true;

                string title = Resource.copyDesignRestrictionTitle;
                string infoText = Resource.copyDesign_SourceFilesModified_InfoText;
                string questionText = Resource.copyDesign_Proceed;
                string listText = Resource.copyDesign_SourceFilesModified_ListText;
                restrictionsDlg.SetMessagesExplicit(title, infoText, questionText, listText);

                DialogResult result = restrictionsDlg.ShowDialog();
                return (result != System.Windows.Forms.DialogResult.Yes);
            }
        }

        /// Download the PluginOperationNodes for copyFiles
        public static bool DownloadFiles(List<Connectivity.Explorer.Document.PluginOperationNode> copyFiles,
            Connectivity.Explorer.Framework.ProgressBarForm downloadProgBar)
        {
            // totalFiles is used as a divisor only inside the loop, so an empty list never divides
            // by zero and simply returns false.
            int totalFiles = copyFiles.Count;
            // cancel becomes true only when the form's DialogResult reads Cancel at the start of
            // an iteration; the file already in progress is finished first.
            bool cancel = false;
            downloadProgBar.Text = string.Format(Resource.downloadProgressReporterTitle, 0, 1, copyFiles.Count);
            downloadProgBar.Label3Text = Resource.downloadInProgressPleaseWait;
            downloadProgBar.Visible = true;
            long totalSize = 0;

            foreach (Connectivity.Explorer.Document.PluginOperationNode node in copyFiles)
            {
                // The total is the sum of every node's file size, shown once as a label before any
                // file is fetched.
                totalSize += node.FileVersion.FileSize;
            }

            downloadProgBar.Label2Text = string.Format(Resource.progressReporterTotalSizeLabel, Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(totalSize));

            int filesProcessed = 0;
            foreach (Connectivity.Explorer.Document.PluginOperationNode component in copyFiles)
            {
                if (downloadProgBar.DialogResult == DialogResult.Cancel)
                {
                    cancel = true;
                    break;
                }

                // The counter rises before the null check, so nodes without a file version still
                // count toward progress.
                filesProcessed ++;

                Connectivity.Services.Document.FileVersion fileVersion = component.FileVersion;
                if (fileVersion == null)
                    continue;

                // Nodes flagged for check-out take this path instead of a plain download; an
                // existing check-out is undone first so the file can be checked out again at its
                // latest version into LocalPath.
                if (component.CheckedOutByOperation)
                {
                    // CO for edit request wrapper call.
                    if (component.FileVersion.File.CheckedOut)
                        RequestWrapper.UndoCheckoutRequestWrapper(component.FileVersion.File, null);

                    // Excluded nodes get no new check-out, and CheckedOutByOperation is set to
                    // false to record that.
                    if (component.IncludeInOperation > 0)
                    {
                        RequestWrapper.CheckoutLatestFileVersionRequestWrapper(
                            component.FileVersion.File,
                            RequestWrapper.GetFolderByPathRequestWrapper(component.VirtualPath.FolderPathWithoutEndDelimeter()),
                            System.Environment.MachineName, component.LocalPath, "",
                            System.IO.Path.GetFullPath(component.LocalPath), VaultUtils.CommandMultiSiteSyncProvider);
                    }
                    else
                    {
                        component.CheckedOutByOperation = false;
                    }
                }
                else // old path for GET
                {
                    string destinationPath = component.LocalPath;
                    string destinationLabel = string.Format(Resource.downloadDestinationLabel, destinationPath);

                    destinationLabel = RequestWrapper.FormatUserReadablePath(destinationLabel, Path.DirectorySeparatorChar);

                    downloadProgBar.Label1Text = destinationLabel;

                    // Cloaked files are skipped; each downloaded file has its read-only attribute
                    // cleared so it is writable locally.
                    if (!component.FileVersion.File.Cloaked)
                    {
                        RequestWrapper.DownloadFileVersionRequestWrapper(component.FileVersion, destinationPath, VaultUtils.CommandMultiSiteSyncProvider);
                        Autodesk.DataManagement.Client.Framework.Internal.FileSystemUtils.SetFileReadOnlyStatus(new FilePathAbsolute(destinationPath), false);
                    }
                }
                // Integer percent, e.g. 3 of 8 files gives 300 / 8 = 37; the title then names file
                // 4 of 8 as the next one, and that title update is skipped after the last file.
                downloadProgBar.Progress = (filesProcessed * 100 / totalFiles);
                if (filesProcessed < totalFiles)
                {
                    downloadProgBar.Text = string.Format(Resource.downloadProgressReporterTitle, downloadProgBar.Progress, filesProcessed + 1, totalFiles);
                }
                downloadProgBar.Refresh();
            }

            return cancel;
        }

        /// Download the PluginOperationNodes for copyFiles
        public static bool DownloadFiles(
            List<Connectivity.Explorer.Document.PluginOperationNode> copyFiles,
            Connectivity.Common.ICommonProgressReporter progressDlgReporter)
        {
            int totalFiles = copyFiles.Count;

            // Initial text assignments
            var progReporterText = string.Format(Resource.downloadProgressReporterTitle, 0, 1, totalFiles);
            var downloadProgressText1 = Resource.downloadInProgressPleaseWait;
            long totalSize = 0;

            // Tally the total bytes.
            foreach (var operationNode in copyFiles)
            {
                totalSize += operationNode.FileVersion.FileSize;
            }
            var downloadProgressText2 = string.Format(Resource.progressReporterTotalSizeLabel, Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(totalSize));
            // The first report sets percent 0 and puts the size label and the "please wait" text
            // into the second and third text slots while keeping the reporter's current first
            // text.
            progressDlgReporter.ReportProgress(0, progReporterText, progressDlgReporter.Text1, downloadProgressText2, downloadProgressText1);

            // Create a FileResolutionSettings object to pass to the ExecuteOperationBatch wrapper call.
            var resolveSettings = new FileResolutionSettings();
            // This settings object is passed to every download and check-out call in the loop
            // below, carrying the maps filled in next.
            resolveSettings.CreateResolveCache = false;

            //Iterate the list for Inventor proejct file and creat the path map:
            Connectivity.Explorer.Document.PluginOperationNode m_InventorProjectFileNode = null;  
            // PathMap maps each node's file version to its local target path. The first node whose
            // local path ends in ".ipj", compared case-insensitively so ".IPJ" also matches, is
            // remembered as the Inventor project file.
            foreach (var pluginOperationNode in copyFiles)
            {
                resolveSettings.PathMap[new Connectivity.Services.Document.EntityInstance(pluginOperationNode.FileVersion)] = pluginOperationNode.LocalPath;
                if (m_InventorProjectFileNode == null)
                {
                    string extension = Path.GetExtension(pluginOperationNode.LocalPath);
                    if (!String.IsNullOrEmpty(extension) && String.Compare(extension, ".ipj", true) == 0)
                    {
                        m_InventorProjectFileNode = pluginOperationNode;
                    }
                }
            }

            //If we do have ipj:
            if (m_InventorProjectFileNode != null)
            {
                // The project file path goes into the settings, and that node is skipped in the
                // download loop below.
                resolveSettings.InventorProjectFilePath = m_InventorProjectFileNode.LocalPath;
            }

            // This block is a batch prefetch: any exception is logged and swallowed, and the
            // download loop still runs with whatever was filled in before the failure.
            try
            {
                //Pre-fetching file dependencies data will help avoid NxN calls to Vault Server below.
                List<Connectivity.Services.Document.FileVersion> fileVersions = new List<Connectivity.Services.Document.FileVersion>();
                // Used as a set of master ids whose parent folders must be fetched; values stay
                // null until the single folder call below, and repeated ids collapse onto one key.
                Dictionary<long, Connectivity.Services.Document.Folder> masterIdsForParentFolders = new Dictionary<long, Connectivity.Services.Document.Folder>();

                foreach (var fileOp in copyFiles)
                {
                    fileVersions.Add(fileOp.FileVersion);

                    if (!fileOp.FileVersion.File.HasCachedParentFolders)
                        masterIdsForParentFolders[fileOp.FileVersion.MasterId] = null;
                }

                // Get all dependencies for the global file list set.
                List<List<Connectivity.Services.Document.FileVersion.Dependency>> dependenciesResults =
                    RequestWrapper.GetDependencyAssociations(fileVersions,
                        Connectivity.Services.Document.FileAssociationTypeEnum.None,
                        false, Connectivity.Services.Document.FileAssociationTypeEnum.All,
                        false, false, true);

                // Format results into dictionary for lookup.
                for (int i = 0; i < fileVersions.Count; i++)
                {
                    var fv = fileVersions[i];
                    // The results list is read by index, so it must line up one to one with
                    // fileVersions. Add throws on a repeated VersionId, which ends the prefetch
                    // through the catch below.
                    var result = dependenciesResults[i];
                    resolveSettings.DependencyMap.Add(fv.VersionId, result);

                    // Check deps for folders to pull.
                    if (result == null)
                        continue;

                    // Both ends of every dependency are queued when their file lacks cached parent
                    // folders, so files outside copyFiles get folders too.
                    foreach (var dep in result)
                    {
                        if (dep.Parent != null && !dep.Parent.File.HasCachedParentFolders)
                            masterIdsForParentFolders[dep.Parent.MasterId] = null;

                        if (dep.Child != null && !dep.Child.File.HasCachedParentFolders)
                            masterIdsForParentFolders[dep.Child.MasterId] = null;
                    }
                }

                // Collect folders in one service call.
                long[] masterIds = masterIdsForParentFolders.Keys.ToArray();
                // One server call covers all queued master ids; its results are indexed the same
                // way as masterIds.
                var resolvedParentFolders = DocServices.Instance.GetParentFoldersByMasterIds(
                    ConnectionManager.Instance.Connection, masterIds);

                for (int i = 0; i < masterIds.Length; i++)
                {
                    long masterId = masterIds[i];
                    var folders = resolvedParentFolders[i];

                    // Only the first folder returned for each master id is kept.
                    var folder = folders[0];
                    masterIdsForParentFolders[masterId] = folder;
                }

                // Update local file & dependency lists with pre-fetched folders.
                foreach (var fileOp in copyFiles)
                {
                    // Each file without cached parent folders gets the prefetched folder attached
                    // here, instead of one server request per file.
                    if (!fileOp.FileVersion.File.HasCachedParentFolders)
                    {
                        var folder = masterIdsForParentFolders[fileOp.FileVersion.File.MasterId];
                        fileOp.FileVersion.File.ParentFolders(ConnectionManager.Instance.Connection, new Connectivity.Services.Document.Folder[] { folder });
                    }
                }

                // The same folder assignment for both ends of every dependency stored in the map.
                foreach (var kvp in resolveSettings.DependencyMap)
                {
                    foreach (var dep in kvp.Value)
                    {
                        if (dep.Parent != null && !dep.Parent.File.HasCachedParentFolders)
                        {
                            var folder = masterIdsForParentFolders[dep.Parent.MasterId];
                            dep.Parent.File.ParentFolders(ConnectionManager.Instance.Connection, new Connectivity.Services.Document.Folder[] { folder });
                        }

                        if (dep.Child != null && !dep.Child.File.HasCachedParentFolders)
                        {
                            var folder = masterIdsForParentFolders[dep.Child.MasterId];
                            dep.Child.File.ParentFolders(ConnectionManager.Instance.Connection, new Connectivity.Services.Document.Folder[] { folder });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Exception thrown during Copy Design dependency map and parent folder pre-population.");
                Logger.LogError(ex);
            }

            int filesProcessed = 0;
            foreach (var component in copyFiles)
            {
                // Cancellation is polled at the start of each iteration, so the current file
                // completes before the loop exits; the return value is CancellationPending itself.
                if (progressDlgReporter.CancellationPending)
                    break;

                filesProcessed++;
                // The counter rises before the skip below, so the project file and null versions
                // still count toward the percent.
                var fileVersion = component.FileVersion;

                // Skip the project file because it is already downloaded.
                if (fileVersion == null || component == m_InventorProjectFileNode)
                    continue;

                if (component.CheckedOutByOperation)
                {
                    // CO for edit request wrapper call.
                    if (component.FileVersion.File.CheckedOut)
                        RequestWrapper.UndoCheckoutRequestWrapper(component.FileVersion.File, null);

                    if (component.IncludeInOperation > 0)
                    {
                        // This check-out resolves the folder from OrigVirtualPath rather than
                        // VirtualPath, and passes resolveSettings so the prefetched maps are used.
                        RequestWrapper.CheckoutLatestFileVersionRequestWrapper(
                            component.FileVersion.File,
                            RequestWrapper.GetFolderByPathRequestWrapper(component.OrigVirtualPath.FolderPathWithoutEndDelimeter()),
                            Environment.MachineName, component.LocalPath, string.Empty,
                            System.IO.Path.GetFullPath(component.LocalPath), VaultUtils.CommandMultiSiteSyncProvider, resolveSettings);
                    }
                    else
                    {
                        component.CheckedOutByOperation = false;
                    }
                }
                else // old path for GET
                {
                    string destinationPath = component.LocalPath;
                    string destinationLabel = string.Format(Resource.downloadDestinationLabel, destinationPath);
                    destinationLabel = RequestWrapper.FormatUserReadablePath(destinationLabel, Path.DirectorySeparatorChar);
                    // The destination is reported with percent 0 before the download, and the real
                    // percent is reported after it.
                    progressDlgReporter.ReportProgress(0, destinationLabel);

                    if (!component.FileVersion.File.Cloaked)
                    {
                        RequestWrapper.DownloadFileVersionRequestWrapper(component.FileVersion, destinationPath, VaultUtils.CommandMultiSiteSyncProvider, resolveSettings);
                        Autodesk.DataManagement.Client.Framework.Internal.FileSystemUtils.SetFileReadOnlyStatus(new FilePathAbsolute(destinationPath), false);
                    }
                }

                // Integer division as in the form-based overload: 5 of 12 files gives 500 / 12 =
                // 41.
                var progressPercent = (filesProcessed * 100 / totalFiles);
                progressDlgReporter.ReportProgress(progressPercent, progressDlgReporter.Text1);

                if (filesProcessed < totalFiles)
                {
                    int nextUp = filesProcessed + 1;
                    string progReporterText2 = string.Format(Resource.downloadProgressReporterTitle, progressPercent, nextUp, totalFiles);

                    // The title for the next file reuses the current three text slots, so only the
                    // title changes.
                    progressDlgReporter.ReportProgress(progressPercent, progReporterText2, progressDlgReporter.Text1, progressDlgReporter.Text2, progressDlgReporter.Text3);
                }
            }

            return progressDlgReporter.CancellationPending;
        }

        /// Download the PluginOperationNodes for copyFiles
        public static bool DownloadFiles(
            List<PluginOperationNode> copyFiles,
            Connectivity.Request.Document.Currency.FileResolutionSettings resolveSettings,
            Connectivity.Common.ICommonProgressReporter progressDlgReporter)
        {
            // Same flow as the reporter overload above, except that the caller supplies
            // resolveSettings, nothing is prefetched, no project file is skipped, and check-out
            // resolves its folder from VirtualPath.
            int totalFiles = copyFiles.Count;

            // Initial text assignments
            var progReporterText = string.Format(Resource.downloadProgressReporterTitle, 0, 1, copyFiles.Count);
            var downloadProgressText1 = Resource.downloadInProgressPleaseWait;
            long totalSize = 0;

            // Tally the total bytes.
            foreach (var operationNode in copyFiles)
            {
                totalSize += operationNode.FileVersion.FileSize;
            }
            var downloadProgressText2 = string.Format(Resource.progressReporterTotalSizeLabel, Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(totalSize));
            progressDlgReporter.ReportProgress(0, progReporterText, progressDlgReporter.Text1, downloadProgressText2, downloadProgressText1);

            int filesProcessed = 0;
            foreach (var component in copyFiles)
            {
                if (progressDlgReporter.CancellationPending)
                    break;

                filesProcessed++;
                var fileVersion = component.FileVersion;
                if (fileVersion == null)
                    continue;

                if (component.CheckedOutByOperation)
                {
                    // CO for edit request wrapper call.
                    if (component.FileVersion.File.CheckedOut)
                        RequestWrapper.UndoCheckoutRequestWrapper(component.FileVersion.File, null);

                    if (component.IncludeInOperation > 0)
                    {
                        RequestWrapper.CheckoutLatestFileVersionRequestWrapper(
                            component.FileVersion.File,
                            RequestWrapper.GetFolderByPathRequestWrapper(component.VirtualPath.FolderPathWithoutEndDelimeter()),
                            Environment.MachineName, component.LocalPath, string.Empty,
                            System.IO.Path.GetFullPath(component.LocalPath), VaultUtils.CommandMultiSiteSyncProvider, resolveSettings);
                    }
                    else
                    {
                        component.CheckedOutByOperation = false;
                    }
                }
                else // old path for GET
                {
                    string destinationPath = component.LocalPath;
                    string destinationLabel = string.Format(Resource.downloadDestinationLabel, destinationPath);
                    destinationLabel = RequestWrapper.FormatUserReadablePath(destinationLabel, Path.DirectorySeparatorChar);
                    progressDlgReporter.ReportProgress(0, destinationLabel);

                    // A file already present at the destination is not downloaded again, and its
                    // read-only attribute is left as it is.
                    if (!component.FileVersion.File.Cloaked && !System.IO.File.Exists(destinationPath))
                    {
                        RequestWrapper.DownloadFileVersionRequestWrapper(component.FileVersion, destinationPath, VaultUtils.CommandMultiSiteSyncProvider, resolveSettings);
                        Autodesk.DataManagement.Client.Framework.Internal.FileSystemUtils.SetFileReadOnlyStatus(new FilePathAbsolute(destinationPath), false);
                    }
                }

                // e.g. 1 of 3 files gives 100 / 3 = 33.
                var progressPercent = (filesProcessed * 100 / totalFiles);
                progressDlgReporter.ReportProgress(progressPercent, progressDlgReporter.Text1);

                if (filesProcessed < totalFiles)
                {
                    int nextUp = filesProcessed + 1;
                    string progReporterText2 = string.Format(Resource.downloadProgressReporterTitle, progressPercent, nextUp, totalFiles);
                    progressDlgReporter.ReportProgress(progressPercent, progReporterText2, progressDlgReporter.Text1, progressDlgReporter.Text2, progressDlgReporter.Text3);
                }
            }

            return progressDlgReporter.CancellationPending;
        }

        /// Sort the PluginOperationNodes in proper download order. Parent dependencies need
        /// to be downloaded first followed by child dependencies. This is accomplished using
        /// a recursive depth first traversal.
        public static void SortOperationNodes(List<Connectivity.Explorer.Document.PluginOperationNode> filesList)
        {
            // make copy
            List<Connectivity.Explorer.Document.PluginOperationNode> tempList =
                new List<Connectivity.Explorer.Document.PluginOperationNode>();
            // The copy lets filesList be cleared and refilled in place, so callers holding the
            // same list instance see the new order.
            foreach (Connectivity.Explorer.Document.PluginOperationNode opNode in filesList)
            {
                tempList.Add(opNode);
            }

            // clear original list. 
            filesList.Clear();

            // sort based on ChildDependencies. use original as dependency list
            // so that nodes that came from a different dependency map are handled    
            SortOperationNodes(tempList, filesList);
        }

        /// Sort the PluginOperationNodes in proper download order. Parent dependencies need
        /// to be downloaded first followed by child dependencies. This is accomplished using
        /// a recursive depth first traversal.
        public static void SortOperationNodes(List<Connectivity.Explorer.Document.PluginOperationNode> depNodeList,
            List<Connectivity.Explorer.Document.PluginOperationNode> filesList)
        {
            // Each node's Processed flag must be false beforehand; a node already flagged is
            // skipped and missing from the output. Nodes reached only as child dependencies are
            // added too, even if absent from depNodeList.
            foreach (Connectivity.Explorer.Document.PluginOperationNode dep in depNodeList)
            {
                AddOperationNode(dep, filesList);
            }
        }

        /// Sort the Plugin Operation Node based on child dependency list
        public static void AddOperationNode(Connectivity.Explorer.Document.PluginOperationNode depNode,
            List<Connectivity.Explorer.Document.PluginOperationNode> filesList)
        {
            // Marking the node before visiting its children stops repeated visits and ends the
            // recursion on a cycle.
            if (depNode.Processed)
                return;

            depNode.Processed = true;

            // Sort the child dependency list
            foreach (Connectivity.Explorer.Document.PluginVersionDependency dep in depNode.ChildDependencies)
            {
                AddOperationNode(dep.OperationNode, filesList);
            }
            // The node is appended after all of its children, giving post-order: for A depending
            // on B, and B on C, the list becomes C, B, A.
            filesList.Add(depNode);
        }

        /// <summary>
        /// Collects every transitive parent of each Replace node, keyed by File so each file
        /// appears once; the replaced nodes themselves are added only if they are also a parent of
        /// another replaced node.
        /// </summary>
        public static Dictionary<Connectivity.Services.Document.File, Connectivity.Explorer.Document.PluginOperationNode> GetParentsOfReplacedChildren(List<Connectivity.Explorer.Document.PluginOperationNode> opNodes)
        {
            Dictionary<Connectivity.Services.Document.File, Connectivity.Explorer.Document.PluginOperationNode> parentsList = new Dictionary<Connectivity.Services.Document.File, Connectivity.Explorer.Document.PluginOperationNode>();

            foreach (Connectivity.Explorer.Document.PluginOperationNode opNode in opNodes)
            {
                if (opNode.OperationType == Connectivity.Explorer.Document.PluginOperationNode.FileOperationType.Replace)
                {
                    GetAllParents(opNode, parentsList);
                }
            }
            return parentsList;
        }

        private static void GetAllParents(Connectivity.Explorer.Document.PluginOperationNode opNode, Dictionary<Connectivity.Services.Document.File, Connectivity.Explorer.Document.PluginOperationNode> parentsList)
        {
            foreach (Connectivity.Explorer.Document.PluginOperationNode pNode in opNode.ParentDependencies)
            {
                // Indexer assignment rather than Add, so a parent reached through several replaced
                // nodes or paths just overwrites the same entry.
                parentsList[pNode.FileVersion.File] = pNode;
                GetAllParents(pNode, parentsList);
            }
        }

        /// <summary>
        /// Copies the files of srcPath into destPath, creating destPath first when it does not
        /// exist.
        /// </summary>
        public static void CopyDirectory(DirectoryInfo srcPath, DirectoryInfo destPath, bool recursive)
        {
            if (!destPath.Exists)
            {
                destPath.Create();
            }

            // Copy all files.
            FileInfo[] srcFiles = srcPath.GetFiles();
            foreach (FileInfo file in srcFiles)
            {
                // Overwrite is true, so existing files of the same name in destPath are replaced.
                file.CopyTo(Path.Combine(destPath.FullName, file.Name), true);
            }

            // Without recursive only top-level files are copied; subfolders are neither created
            // nor copied.
            if (recursive)
            {
                // Process sub directories or not. 
                DirectoryInfo[] srcDirs = srcPath.GetDirectories();
                foreach (DirectoryInfo dir in srcDirs)
                {
                    // Each subfolder maps to a same-named folder under destPath, which the
                    // recursive call creates.
                    CopyDirectory(dir, new DirectoryInfo(Path.Combine(destPath.FullName, dir.Name)), recursive);
                }
            }
        }

    }

    /// <summary>
    /// Exception carrying a DocumentExceptionCode plus, depending on the constructor, an inner
    /// exception or a list of restrictions.
    /// </summary>
    public class DocumentException : Exception
    {
        public DocumentException(DocumentExceptionCode code) : base()
        {
            m_code = code;
        }

        /// <summary>
        /// The inner exception is kept in m_ex and exposed through ExceptionValue; base() gets no
        /// arguments, so InnerException and Message stay at their defaults.
        /// </summary>
        public DocumentException(DocumentExceptionCode code, Exception ex) : base()
        {
            m_code = code;
            m_ex = ex;
        }

        /// <summary>
        /// The list reference is stored as given, and RestrictionList can replace it later.
        /// </summary>
        public DocumentException(DocumentExceptionCode code, ArrayList list) : base()
        {
            m_code = code;
            m_restrictions = list;
        }

        public ArrayList RestrictionList
        {
            get
            {
                return m_restrictions;
            }
            set
            {
                m_restrictions = value;
            }
        }

        /// <summary>
        /// Read-only; the code is fixed by whichever constructor ran.
        /// </summary>
        public DocumentExceptionCode ExceptionCode
        {
            get
            {
                return m_code;
            }
        }

        public Exception ExceptionValue
        {
            get
            {
                return m_ex;
            }
            set
            {
                m_ex = value;
            }
        }

        private DocumentExceptionCode m_code;
        /// <summary>
        /// Null unless the second constructor or the ExceptionValue setter assigned it.
        /// </summary>
        private Exception m_ex;
        /// <summary>
        /// Null unless the third constructor or the RestrictionList setter assigned it.
        /// </summary>
        private ArrayList m_restrictions;
    }
}
