using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    using DialogButtonConfiguration = Connectivity.Explorer.Framework.RestrictionsDialog.ButtonConfiguration;
    using DialogType = Connectivity.Explorer.Framework.RestrictionsDialog.DialogType;
    using Restrictionsdialog = Connectivity.Explorer.Framework.RestrictionsDialog;
    using VaultBase = Connectivity.Application.VaultBase;

    #region DuplicateFileUtil
    /// <summary>
    /// Provides common functionality for file duplication validation.
    /// </summary>
    public class DuplicateFileUtil
    {
        #region GatherRestrictionsList
        /// <summary>
        /// Gathers a list of restricted files to be displayed with a message
        /// where the file path of each restricted file begins with a dollar sign.
        /// </summary>
        /// <param name="dupList">The list of paths to be gathered.</param>
        /// <returns>The list of files that were found to be restricted.
        /// Null is returned if the supplied list was null or empty.</returns>
        public static List<Restrictionsdialog.RestrictionReasonPair> GatherRestrictionsList(List<Connectivity.Services.Document.FileVersion.Path> dupList)
        {
            //
            //  If the total dupList is null or empty then
            //  there is nothing to do
            //
            if (dupList == null || dupList.Count == 0)
                return null;

            //
            //  Create mapping which stores a mapping of
            //  filenames to lists of duplicate paths.
            //
            List<Connectivity.Services.Document.FileVersion.Path> subFileDupList = null;
            Dictionary<string, List<Connectivity.Services.Document.FileVersion.Path>> fileNameToDupPathMap = new Dictionary<string, List<Connectivity.Services.Document.FileVersion.Path>>();
            
            //
            //  Organize the duplicate paths
            //
            foreach (Connectivity.Services.Document.FileVersion.Path duplicatePath in dupList)
            {
                // Reset per path, so a stale list from the previous iteration is never reused
                // unless this name matches.
                bool found = false;
                //
                //  Check to see if already added file name
                //  to dup path map
                //
                foreach (string fileName in fileNameToDupPathMap.Keys)
                {
                    // Names are grouped case-insensitively, so "Part.ipt" and "PART.IPT" land in
                    // one list keyed by whichever casing was seen first. The key scan is linear,
                    // making the grouping quadratic in the number of distinct names.
                    if (duplicatePath.File.Name.ToUpper() == fileName.ToUpper())
                    {
                        // Reuse the list already started for this name so every path sharing the
                        // name ends up in one dialog entry.
                        subFileDupList = (List<Connectivity.Services.Document.FileVersion.Path>)fileNameToDupPathMap[fileName];
                        found = true;
                        break;
                    }

                }

                //
                //  If we didn't find the sub file name in the map add a new entry
                //
                if (!found || subFileDupList == null)
                {
                    // The map key keeps this path's casing, and the dialog shows that key as the
                    // restricted item.
                    subFileDupList = new List<Connectivity.Services.Document.FileVersion.Path>();
                    fileNameToDupPathMap.Add(duplicatePath.File.Name, subFileDupList);
                }

                //
                //  Add the new path entry to our list of file 
                //  name mapped duplicate paths
                //
                subFileDupList.Add(duplicatePath);
            }

            // There is one restriction entry per distinct file name, so the map's key count is the
            // exact final size.
            List<Restrictionsdialog.RestrictionReasonPair> rrList =
                            new List<Restrictionsdialog.RestrictionReasonPair>(fileNameToDupPathMap.Keys.Count);

            //
            //  Set the message of the restrictions dialog
            //
            foreach (var kvp in fileNameToDupPathMap)
            {
                subFileDupList = kvp.Value;

                StringBuilder message = new StringBuilder();
                // Each entry's text is the shared reason line followed by one virtual path per
                // line. For example, two matches give three lines.
                message.Append(Resource.duplicateRestrictionReason);
                message.Append(Environment.NewLine);

                foreach (Connectivity.Services.Document.FileVersion.Path path in subFileDupList)
                {
                    message.Append(path.VirtualPath);
                    message.Append(Environment.NewLine);
                }
                rrList.Add(new Restrictionsdialog.RestrictionReasonPair(kvp.Key, message.ToString()));
            }

            return rrList;
        }
        #endregion

        #region GatherAddFilesRestrictionsList
        /// <summary>
        /// Gathers the duplicate version paths and places them in the appropriate places
        /// in an array list for display (Uses for add files)
        /// </summary>
        /// <param name="filePaths">The file paths of the new files to be added</param>
        /// <param name="duplicateVersionPaths">the version paths that have name duplicates with filePaths</param>
        /// <returns>An array list of RestrictionReasonPair objects where the item indicates the path
        /// of the item for which the duplicateVersionPaths were matched.</returns>
        public static ArrayList GatherAddFilesRestrictionsList(string[] filePaths, List<List<Connectivity.Services.Document.FileVersion.Path>> duplicateVersionPaths)
        {
            // Null input yields null rather than an empty list, and the display methods treat null
            // as "no duplicates".
            if (filePaths == null || duplicateVersionPaths == null)
                return null;

            string message = Resource.duplicateRestrictionReason + Environment.NewLine;

            ArrayList rrList = new ArrayList(filePaths.Length);
            for (int i = 0; i < filePaths.Length; i++)
            {
                // Each file gets its own builder seeded with the reason header, so paths from one
                // file never leak into another's entry.
                StringBuilder sb = new StringBuilder(message);

                //
                //  Add a mapping entry containing the name of the current file 
                //  being Add and the restriction reason as well as a list 
                //  of reasons/other paths

                List<Connectivity.Services.Document.FileVersion.Path> matchedFilePaths = duplicateVersionPaths[i];
                // Files with no matches add no entry, so the result can be shorter than filePaths.
                // Index i must still line up filePaths with duplicateVersionPaths.
                if (matchedFilePaths.Count > 0)
                {
                    foreach (Connectivity.Services.Document.FileVersion.Path p in matchedFilePaths)
                    {
                        // A cloaked match is listed with a placeholder text instead of its virtual
                        // path.
                        if (p.File.Cloaked)
                        {
                            sb.Append(Resource.cloakedFolder);
                            sb.Append(Environment.NewLine);
                        }
                        else
                        {
                            sb.Append(p.VirtualPath);
                            sb.Append(Environment.NewLine);
                        }

                    }
                    rrList.Add(new Restrictionsdialog.RestrictionReasonPair(filePaths[i], sb.ToString()));
                }
            }

            return rrList;
        }
        #endregion

        #region GetUniqueFileNameExcludedFolders
        /// <summary>
        /// Gets the vault Folder objects associated with unique file name excluded folders
        /// </summary>
        /// <returns>List of Folder objects representing excluded folders</returns>
        public static List<Connectivity.Services.Document.Folder> GetUniqueFileNameExcludedFolders()
        {
            List<Connectivity.Services.Document.Folder> folders = new List<Connectivity.Services.Document.Folder>();
            bool uniqueFileNameExcludedFoldersAllowed = false;
            try
            {
                // A communication failure leaves the flag false, so a disconnected client gets an
                // empty folder list and no folder is exempted.
                uniqueFileNameExcludedFoldersAllowed = Connectivity.Services.Document.KnowledgeVaultServices.Instance.GetUniqueFileNameExcludedFoldersAllowed(VaultBase.ConnectionManager.Instance.Connection);

            }
            catch (Autodesk.Connectivity.WebServices.VaultServiceCommunicationException)
            {
                // We are disconnected, nothing to do
            }

            // If the knowledge vault folder call is allowed, get the folders
            if (uniqueFileNameExcludedFoldersAllowed)
            {
                // Reached only when the server allows excluded folders. This call sits outside the
                // try, so its communication failures propagate to the caller.
                long[] excludedFolders = Connectivity.Services.Document.KnowledgeVaultServices.Instance.GetUniqueFileNameExcludedFolders(VaultBase.ConnectionManager.Instance.Connection);

                // Skip the folder lookup when the server lists no excluded folders. The result
                // stays the empty list created above.
                if (excludedFolders != null &&
                    excludedFolders.Any())
                {
                    folders =
                        Connectivity.Services.Document.FolderServices.Instance.GetFolders(VaultBase.ConnectionManager.Instance.Connection, excludedFolders);
                }
            }

            return folders;
        }
        #endregion

        #region GetUniqueFileNameExcludedExts
        /// <summary>
        /// Gets the vault extension strings associated with unique file name excluded extensions
        /// </summary>
        /// <returns>list of string objects representing excluded extensions</returns>
        public static string[] GetUniqueFileNameExcludedExts()
        {
            // Defaults to an empty array, so a disconnected or disallowed server means no
            // extension is exempted.
            string[] excludedExts = new string[0];
            bool uniqueFileNameExcludedExtsAllowed = false;
            try
            {
                // The same disconnected handling as for the folders: the exception is swallowed
                // and nothing is excluded.
                uniqueFileNameExcludedExtsAllowed = Connectivity.Services.Document.KnowledgeVaultServices.Instance.GetUniqueFileNameExcludedExtsAllowed(VaultBase.ConnectionManager.Instance.Connection);
            }
            catch (Autodesk.Connectivity.WebServices.VaultServiceCommunicationException)
            {
                // We are disconnected, nothing to do
            }
            if (uniqueFileNameExcludedExtsAllowed)
            {
                excludedExts = Connectivity.Services.Document.KnowledgeVaultServices.Instance.GetUniqueFileNameExcludedExts(VaultBase.ConnectionManager.Instance.Connection);
            }

            return excludedExts;
        }
        #endregion

        #region GetRealDuplicateFilePathLists
        /// <summary>
        /// Gets a list of duplicated file paths by going through a list of file paths on the potential duplicates.
        /// </summary>
        /// <param name="fileNames">The names of the files that are to be check for duplicates</param>
        /// <param name="excludedFolders">The folders with duplicate name checks set off</param>
        /// <returns>A list of matched file path lists, one list for each file path exist</returns>
        public static List<List<Connectivity.Services.Document.FileVersion.Path>> GetRealDuplicateFilePathLists(string[] fileNames, List<Connectivity.Services.Document.Folder> excludedFolders)
        {
            //
            //  Descend the children folder to gather versions that match
            //  the given file version
            //
            List<List<Connectivity.Services.Document.FileVersion.Path>> duplicateVersionPathLists =
                RequestWrapper.GetLatestVersionPathsByNamesRequestWrapper(fileNames.ToArray());

            // Now remove any duplicate lists that are in the excluded folders.
            foreach (var pathsList in duplicateVersionPathLists)
            {
                // If we don't have any potential duplicates, skip
                if (pathsList == null ||
                    !pathsList.Any())
                    continue;

                // Remove any duplicate paths that are in the excluded folders
                pathsList.RemoveAll(f =>
                    Connectivity.Common.Utilities.DoesPathExistInGivenVaultFolders(f.VirtualPath, excludedFolders));
            }

            return duplicateVersionPathLists;
        }
        #endregion

        #region GatherCheckInFilesRestrictionsList
        /// <summary>
        /// Gathers the duplicate version paths and places them in the appropriate places
        /// in an array list for display (Used for Check-In Path)
        /// </summary>
        /// <param name="filesToCheckin">The file versions being checked in</param>
        /// <param name="filePaths">The file paths of the new files to be added</param>
        /// <param name="duplicateVersionPaths">the version paths that have name duplicates with filePaths</param>
        /// <returns>An array list of RestrictionReasonPair objects where the item indicates the path
        /// of the item for which the duplicateVersionPaths were matched.</returns>
        /// <remarks>Sometimes a check-in can fail and generate a check-in file name that will be the exact same as a 
        /// file currently Add in vault.  To prevent this from happening we will begin checking check-in
        /// file restrictions correctly.
        ///
        /// One more case is possible.  That is where the new check-in name given is the exact same as the old
        /// check-in name (Note: This will fail regardless of whether or not the file exists in vault)</remarks>
        public static ArrayList GatherCheckInFilesRestrictionsList(List<Connectivity.Services.Document.File> filesToCheckin, string[] filePaths, List<List<Connectivity.Services.Document.FileVersion.Path>> duplicateVersionPaths)
        {
            // Null input yields null, matching GatherAddFilesRestrictionsList.
            if (filePaths == null || duplicateVersionPaths == null)
                return null;

            string message = Resource.duplicateRestrictionReason + Environment.NewLine;

            ArrayList rrList = new ArrayList(filePaths.Length);
            for (int i = 0; i < filePaths.Length; i++)
            {
                // filesToCheckin, filePaths and duplicateVersionPaths are indexed together, so all
                // three must be built in the same order.
                Connectivity.Services.Document.File currentFile = filesToCheckin[i];
                // The file's parent folders are needed below to recognise matches that are this
                // same file seen from another folder.
                Connectivity.Services.Document.Folder[] folders = currentFile.ParentFolders(VaultBase.ConnectionManager.Instance.Connection);

                StringBuilder sb = new StringBuilder();

                //
                //  Add a mapping entry containing the name of the current file 
                //  being Add and the restriction reason as well as a list 
                //  of reasons/other paths

                List<Connectivity.Services.Document.FileVersion.Path> matchedFilePaths = duplicateVersionPaths[i];
                foreach (Connectivity.Services.Document.FileVersion.Path path in matchedFilePaths)
                {
                    bool foundPath = false;

                    // A match equal to the file's own path, ignoring case, is the file itself, not
                    // a duplicate.
                    if (string.Compare(filePaths[i], path.VirtualPath, true) != 0)
                    {
                        foreach (Connectivity.Services.Document.Folder folder in folders)
                        {
                            // A match at "<parent folder>/<current version name>", compared
                            // case-insensitively, is this file in one of its other parent folders.
                            // For example, "$/Designs" + '/' + "A.ipt" gives "$/Designs/A.ipt".
                            // Such matches are not reported.
                            if ((string.Compare(path.VirtualPath, folder.FullName + System.IO.Path.AltDirectorySeparatorChar + currentFile.FileVersion.Name, true)) == 0)
                            {
                                foundPath = true;
                                break;
                            }
                        }

                        if (!foundPath)
                        {
                            sb.Append(path.VirtualPath);
                            sb.Append(Environment.NewLine);
                        }

                    }
                }

                // An entry is added only when at least one real duplicate was appended. The header
                // goes in afterwards so that an empty builder still means "no duplicates".
                if (sb.Length > 0)
                {
                    // Add the message to the already add Message
                    sb.Insert(0, message);
                    rrList.Add(new Restrictionsdialog.RestrictionReasonPair(filePaths[i], sb.ToString()));
                }
            }

            return rrList;
        }
        #endregion

        #region DisplayRestrictionsForm
        /// <summary>
        /// Displays the restrictions form for duplicate files
        /// </summary>
        /// <param name="rrList">The list of restrictions to be displayed</param>
        public static void DisplayRestrictionsForm(ArrayList rrList)
        {
            if (rrList == null)
            {
                // Null means nothing was gathered and is reported as an error box. An empty list
                // still opens the dialog.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.duplicateFileNoDuplicatesMessage, (string)null);
                return;
            }

            Restrictionsdialog rDialog = new Restrictionsdialog(rrList);
            // The item list is shown only when there is more than one entry.
            rDialog.ItemsDisplay = rrList.Count > 1;
            rDialog.Buttons = DialogButtonConfiguration.Ok;

            string title;
            string info;
            if (rrList.Count == 1)
            {
                title = Resource.duplicateFileRestrictionTitlePlural;

                Restrictionsdialog.IRestrictionReasonPair rrPair = rrList[0] as Restrictionsdialog.IRestrictionReasonPair;
                // With a single entry, the info text names that entry's restricted item directly.
                info = string.Format(Resource.duplicateFileRestrictionSingleInfo, rrPair.Restriction);
            }
            else
            {
                title = Resource.duplicateFileRestrictionTitlePlural;
                info = Resource.duplicateFileRestrictionInfoPlural;
            }
            string warning = Resource.duplicateFileRestrictionWarning;
            string restrictionsListing = Resource.duplicateFileRestrictionListing;

            // Set the messages
            rDialog.SetMessagesExplicit(title,
                                        info,
                                        warning,
                                        restrictionsListing);

            // Show the dialog
            rDialog.ShowDialog();

            // Dispose the Dialog
            rDialog.Dispose();
            return;
        }
        #endregion

        #region DisplayInfoForm
        /// <summary>
        /// Displays the info Form for duplicate files
        /// </summary>
        /// <param name="rrList">The list of information items to display</param>
        public static void DisplayInfoForm(List<Restrictionsdialog.RestrictionReasonPair> rrList)
        {
            if (rrList == null)
            {
                // Null means no duplicates and produces a plain OK message instead of the dialog.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(Resource.duplicateFileNoDuplicatesMessage, Resource.duplicateFileNoDuplicatesCaption,
                    Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.OK);
                return;
            }

            // The dialog constructor takes an ArrayList, so the typed list is copied into one,
            // keeping its order.
            ArrayList genericList = new ArrayList(rrList.Count);

            foreach (Restrictionsdialog.RestrictionReasonPair rr in rrList)
            {
                genericList.Add(rr);
            }

            Restrictionsdialog rDialog = new Restrictionsdialog(genericList);
            rDialog.ItemsDisplay = rrList.Count > 1;
            // An informational view with no details pane, unlike the restriction form.
            rDialog.ShowDetails = false;
            rDialog.Type = DialogType.Information;

            string title;
            string info;
            if (rrList.Count == 1)
            {
                title = Resource.duplicateFileRestrictionTitlePlural;

                Restrictionsdialog.IRestrictionReasonPair rrPair = rrList[0];
                info = string.Format(Resource.duplicateFileRestrictionInfo, rrPair.Restriction);
            }
            else
            {
                title = Resource.duplicateFileRestrictionTitlePlural;
                info = Resource.duplicateFileInfoPlural;
            }

            string warning = Resource.duplicateFileRestrictionWarning;
            string restrictionsListing = Resource.duplicateFileRestrictionListing;

            // Set the messages
            rDialog.SetMessagesExplicit(title,
                                        info,
                                        warning,
                                        restrictionsListing);

            // Show the dialog
            rDialog.ShowDialog();

            // Dispose the Dialog
            rDialog.Dispose();
            return;
        }
        #endregion

        #region DisplayRestrictionsFormWithOption
        /// <summary>
        /// Displays the restrictions form for duplicate files
        /// </summary>
        /// <param name="rrList">The list of restrictions to be displayed</param>
        /// <param name="optionQuestion">The option question to ask; no question is asked if null or empty</param>
        public static bool DisplayRestrictionsFormWithOption(ArrayList rrList, string optionQuestion)
        {
            if (rrList == null)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(Resource.duplicateFileNoDuplicatesMessage, Resource.duplicateFileNoDuplicatesCaption,
                    Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.OK);
                // With nothing gathered, the caller is told to continue, as if Yes had been
                // chosen.
                return true;
            }

            Restrictionsdialog rDialog = new Restrictionsdialog(rrList);
            rDialog.ItemsDisplay = rrList.Count > 1;
            rDialog.ShowDetails = false;

            // Only a non-empty question turns the dialog into a Yes/No warning. Otherwise the
            // dialog's default buttons are kept and the result below can never be Yes.
            if (!Common.StringUtils.IsNullOrEmpty(optionQuestion))
            {
                rDialog.Type = DialogType.WarningQuestion;
                rDialog.Buttons = DialogButtonConfiguration.YesNo;
            }

            string title;
            string info;
            if (rrList.Count == 1)
            {
                title = Resource.duplicateFileRestrictionTitlePlural;

                Restrictionsdialog.IRestrictionReasonPair rrPair = rrList[0] as Restrictionsdialog.IRestrictionReasonPair;
                info = string.Format(Resource.duplicateFileRestrictionInfo, rrPair.Restriction);
            }
            else
            {
                title = Resource.duplicateFileRestrictionTitlePlural;
                info = Resource.duplicateFileInfoPlural;
            }
            string restrictionsListing = Resource.duplicateFileRestrictionListing;

            // Set the messages
            rDialog.SetMessagesExplicit(title,
                                        info,
                                        optionQuestion,
                                        restrictionsListing);

            // Show the dialog
            bool yesSelected = (rDialog.ShowDialog() == System.Windows.Forms.DialogResult.Yes);

            // Dispose the Dialog
            rDialog.Dispose();
            return yesSelected;
        }
        #endregion

        /// <summary>
        /// The same for operation nodes held in an ArrayList.
        /// </summary>
        public static ArrayList GetDuplicatePluginOperationNodesRestrictions(ArrayList opNodesToCheckin)
        {
            return GetDuplicatePluginOperationNodesRestrictions(opNodesToCheckin.OfType<Connectivity.Explorer.Document.PluginOperationNode>().ToList());
        }

        /// <summary>
        /// Gets the plugin op nodes that will not actually get checked in but can potentially add a file to vault
        /// </summary>
        /// <param name="opNodesToCheckin">The files that are going to be checked back in</param>
        /// <returns>The duplicate restrictions for the opNodesToCheckin</returns>
        public static ArrayList GetDuplicatePluginOperationNodesRestrictions(
                    List<Connectivity.Explorer.Document.PluginOperationNode> opNodesToCheckin)
        {
            List<string> newNameCheckinPaths = new List<string>();
            List<string> oldNameCheckinPaths = new List<string>();
            List<string> newNameRestrictionPaths = new List<string>();
            List<string>  oldNameRestrictionPaths = new List<string>();
            List<Connectivity.Services.Document.File> filesToCheckin = new List<Connectivity.Services.Document.File>();

            foreach (var node in opNodesToCheckin)
            {
                // An empty new name, or one equal to the current version name under an ordinal,
                // case-sensitive compare, counts as checking in under the old name. Only those
                // nodes need the parent-folder exclusion done for check-ins.
                if (node.NewFileName == string.Empty || string.Compare(node.NewFileName, node.FileVersion.Name) == 0)
                {
                    // These three lists grow together, so index i refers to the same node in each,
                    // as GatherCheckInFilesRestrictionsList requires.
                    oldNameCheckinPaths.Add(node.FileVersion.Name);
                    oldNameRestrictionPaths.Add(node.VirtualPath.ToString());
                    filesToCheckin.Add(node.FileVersion.File);
                }
                else
                {
                    // A renamed node behaves like a new file, so it is checked the way added files
                    // are.
                    newNameCheckinPaths.Add(node.NewFileName);
                    newNameRestrictionPaths.Add(node.VirtualPath.ToString());

                }
            }

            // Get the new name duplicate files list
            ArrayList rrList = new ArrayList();
            if (newNameCheckinPaths.Count > 0)
            {
                // This path uses the unfiltered name lookup; excluded folders and extensions are
                // not applied here.
                List<List<Connectivity.Services.Document.FileVersion.Path>> newNameDuplicateVersionPaths =
                    RequestWrapper.GetLatestVersionPathsByNamesRequestWrapper(newNameCheckinPaths.ToArray());
                rrList.AddRange(GatherAddFilesRestrictionsList(newNameRestrictionPaths.ToArray(), newNameDuplicateVersionPaths));
            }

            // Get the old name duplicate files list
            if (oldNameCheckinPaths.Count > 0)
            {
                List<List<Connectivity.Services.Document.FileVersion.Path>> oldNameDuplicateVersionPaths =
                    RequestWrapper.GetLatestVersionPathsByNamesRequestWrapper(oldNameCheckinPaths.ToArray());
                rrList.AddRange(Connectivity.Explorer.Document.DuplicateFileUtil.GatherCheckInFilesRestrictionsList(filesToCheckin, oldNameRestrictionPaths.ToArray(), oldNameDuplicateVersionPaths));
            }

            return rrList;
        }

        /// <summary>
        /// Gets the plugin op nodes that will not actually get checked in but can potentially add a file to vault
        /// </summary>
        /// <param name="ehiFilesToCheckin">The files that are going to be checked back in</param>
        /// <returns>The duplicate restrictions for the opNodesToCheckin</returns>
        public static ArrayList GetDuplicateEnhancedHierarchyItemsRestrictions(
                    List<EnhancedHierarchyItem> ehiFilesToCheckin)
        {
            List<string> newNameCheckinPaths = new List<string>();
            List<string> oldNameCheckinPaths = new List<string>();
            List<string> newNameRestrictionPaths = new List<string>();
            List<string> oldNameRestrictionPaths = new List<string>();
            List<Connectivity.Services.Document.File> filesToCheckin = new List<Connectivity.Services.Document.File>();

            // Fetched once per call, so every item is checked against the same server settings.
            List<Connectivity.Services.Document.Folder> excludedFolders = GetUniqueFileNameExcludedFolders();
            string[] excludedExtensions = GetUniqueFileNameExcludedExts();

            foreach (var node in ehiFilesToCheckin)
            {
                // Items whose extension or folder is exempt from unique-name checks are dropped
                // before any lookup, and they appear in no list.
                if (Connectivity.Common.Utilities.DoesFileExtensionExistInGivenExtList(node.Name, excludedExtensions) ||
                    Connectivity.Common.Utilities.DoesPathExistInGivenVaultFolders(node.VirtualPath, excludedFolders))
                    continue;

                // Ordinal, case-sensitive compare: a case-only rename counts as a new name.
                if (string.Compare(node.CheckInName, node.FileVersion.Name) == 0)
                {
                    // The check-in name equals the version name here, so either could serve as the
                    // lookup key.
                    oldNameCheckinPaths.Add(node.CheckInName);
                    oldNameRestrictionPaths.Add(node.VirtualPath);
                    filesToCheckin.Add(node.File);
                }
                else
                {
                    newNameCheckinPaths.Add(node.CheckInName);
                    newNameRestrictionPaths.Add(node.VirtualPath);

                }
            }

            // Get the new name duplicate files list
            ArrayList rrList = new ArrayList();
            if (newNameCheckinPaths.Count > 0)
            {
                // Matches inside excluded folders are removed before the restrictions are built.
                List<List<Connectivity.Services.Document.FileVersion.Path>> newNameDuplicateVersionPaths =
                    GetRealDuplicateFilePathLists(newNameCheckinPaths.ToArray(), excludedFolders);
                rrList.AddRange(GatherAddFilesRestrictionsList(newNameRestrictionPaths.ToArray(), newNameDuplicateVersionPaths));
            }

            // Get the old name duplicate files list
            if (oldNameCheckinPaths.Count > 0)
            {
                List<List<Connectivity.Services.Document.FileVersion.Path>> oldNameDuplicateVersionPaths =
                    GetRealDuplicateFilePathLists(oldNameCheckinPaths.ToArray(), excludedFolders);
                rrList.AddRange(Connectivity.Explorer.Document.DuplicateFileUtil.GatherCheckInFilesRestrictionsList(filesToCheckin, oldNameRestrictionPaths.ToArray(), oldNameDuplicateVersionPaths));
            }

            return rrList;
        }

        /// <summary>
        /// Checks an enhanced hierarchy item collection for duplicates
        /// </summary>
        /// <param name="ehiFilesToCheckin">The files that are going to be checked back in</param>
        /// <returns>Whether or not no duplicates were found</returns>
        public static bool DuplicateCheckEnhancedHierarchyItems(List<EnhancedHierarchyItem> ehiFilesToCheckin)
        {
            bool noDups = true;
            // An empty result means every item passed, and no dialog is shown.
            ArrayList rrList = GetDuplicateEnhancedHierarchyItemsRestrictions(ehiFilesToCheckin);

            //
            //  Display the duplicate list for the items that really
            //  didn't check back in
            //
            if (rrList.Count > 0)
            {
                // Shows the plain restriction form, which offers no option to continue. Any
                // duplicate therefore fails the check.
                DisplayRestrictionsForm(rrList);
                noDups = false;
            }

            return noDups;
        }
    }
    #endregion
    #region SaveFileEventArgs
    /// <summary>
    /// Provides the saving arguments used in firing Vault Saving events
    /// </summary>
    public class SaveFileEventArgs:EventArgs
    {

        /// <summary>
        /// An event controlled flag denoting whether or not the save action
        /// was restricted
        /// </summary>
        public bool Restricted { get; set; }

        /// <summary>
        /// The current folder (may be the root folder) 
        /// in which the file name is to be saved
        /// </summary>
        public Connectivity.Services.Document.Folder CurrentFolder { get; private set; }

        /// <summary>
        /// The file name as it currently exists
        /// before the save event triggers
        /// </summary>
        public string FileName { get; private set; }


        /// <summary>
        /// Initializes a new instance of the SaveFileEventArgs class
        /// with the appropriate parameters
        /// </summary>
        /// <param name="folder">The folder in which the file save is taking place</param>
        /// <param name="fileName">The original file name given by the user</param>
        public SaveFileEventArgs(Connectivity.Services.Document.Folder folder, string fileName)
        {
            // Starts unrestricted. Event handlers set it to veto the save.
            Restricted = false;
            // The folder and name are fixed at construction; handlers can only read them.
            CurrentFolder = folder;
            FileName = fileName;
        }

    }
    #endregion
}
