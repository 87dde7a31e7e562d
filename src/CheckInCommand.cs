using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Document.Request.ExtensionHandler.CommandValidator;
using Connectivity.Request.Document.Request.File;
using Connectivity.Request.Document.Request.Folder;
using Connectivity.Request.Foundation.Requests.Links;
using Connectivity.Services.Document;
using EntityClass = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass;

namespace Connectivity.Explorer.Document
{
    #region Command

    /// <summary>
    /// Explorer command that checks in the files reachable from the selection, whether picked
    /// directly or found under selected folders or custom objects, and then pushes the resulting
    /// changes into the tree.
    /// </summary>
    public class CheckInCommand : ExplorerCommand
    {
        /// <summary>
        /// Runs in order: validate the selection, gather relationships, show the dialog and check
        /// in, then update the tree. Every early return leaves the tree untouched.
        /// </summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            PerformanceLoggingUtil.LogPerformanceMessage("CheckInCommand_OnExecute_Start");

            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
            if (selectionSet == null || selectionSet.Objects.Count == 0)
            {
                return;
            }

            List<FileVersion> fvSelectionList = null;
            List<Folder> folderList = CommandUtils.GetFolderList(selectionSet);
            List<CustomEntity> customEntityList = CommandUtils.GetCustomEntityList(selectionSet);

            // A false result means an error or prompt was already shown to the user, so this
            // returns without another message.
            if (!CheckForBadData(context, folderList, customEntityList, out fvSelectionList))
                return;
            if (fvSelectionList == null)
                return;

            using (new CurrentCursorChanger(Cursors.WaitCursor))
            {
                // Cache some initial data and get the change list - just like Custent
                List<UpdateItem> items = null;
                // Folders and custom objects go to the gatherer alongside the explicit file
                // versions, so files under them are resolved here rather than in CheckForBadData.
                FileRelationshipGatherer gatherer
                    = new VersionRelationshipGatherer(folderList, fvSelectionList, customEntityList);
                DoCheckinOperation(gatherer, out items);

                // update the tree - CSK version FWIW
                try
                {
                    // items stays null when the dialog is cancelled, restrictions are found, or a
                    // warning is declined; in those cases there is nothing to apply.
                    if (items != null)
                    {
                        foreach (UpdateItem item in items)
                        {
                            // An item marked neither Addition nor Update is skipped. DoCheckin
                            // always builds items with Addition false, so they take the OnUpdate
                            // branch.
                            if (item.Addition)
                                context.ChangeList.OnAddition(item.Child, item.Parent);
                            else if (item.Update)
                                context.ChangeList.OnUpdate(item.Child, true);
                        }
                    }
                }
                catch
                {
                    // If any per-item tree update throws, the whole form is refreshed instead, so
                    // the view does not keep partially applied or stale state.
                    ExplorerApp.Application.RefreshForm(); // cached data might be wrong
                }
            }
        }

        /// <summary>
        /// Configures the state of the command based on the state of the context selection sets.
        /// </summary>
        /// <param name="context">The command's context</param>
        /// <param name="commandState">The command state object to populate</param>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            // Starts disabled so that every early return leaves the command unavailable.
            commandState.Enabled = false;

            if (context == null || context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects == null
                || context.CurrentSelectionSet.Objects.Count == 0)
                return;

            // Passing true here differs from the false used in CheckForBadData, so the visibility
            // test and the execution path may resolve entities differently.
            List<Request.Foundation.Currency.IEntity> entities = CommandUtils.GetEntitiesFromSelectionSet(context.CurrentSelectionSet, true);

            SupportsCheckinEntities supportsRequest =
                new SupportsCheckinEntities(ConnectionManager.Instance.Connection, entities);

            RequestRuntimeManager.Instance.RequestExecutor.Execute(supportsRequest);

            // If atleast one file in the selection set supports checkin, make the button visible.
            if (!supportsRequest.Result)
            {
                // The command is hidden, not just greyed out, when nothing in the selection
                // supports check-in at all.
                commandState.Visible = false;
                return;
            }
            else
            {
                commandState.Visible = true;
            }

            //Setting this to check if a firstclass file can be checkedin.
            //If an xref file is checkedout in another workspace or it is exclusively checked out by another user,
            //The entities in context should be restricted for checkin.
            CanCheckinEntities request = new CanCheckinEntities(ConnectionManager.Instance.Connection, entities);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            // Being visible does not mean enabled: a second request can still block check-in, for
            // example because of how a related file is checked out.
            commandState.Enabled = request.Result;
        }

        // there's no vault fwd way to support the concept of "MustUpdateAsmBom".  Thus, this simplistic
        // prefilter to avoid that funky dialog.
        private bool CheckForBadDataForFolder(Folder selectedFolder, out List<FileVersion> fvSelectionList)
        {
            // Assigned first so the out parameter is a non-null list even on the false returns.
            fvSelectionList = new List<FileVersion>();

            // get all files in current folder
            GetFiles request = new GetFiles(ConnectionManager.Instance.Connection, selectedFolder,
                HiddenFilesVisibility.Setting, true); // folders only get current files
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            List<File> files = request.Result;

            // get list of files that are checked out by current user
            ExplorerSelectionSet ess = new ExplorerSelectionContainer();
            foreach (File file in files)
            {
                // Only files checked out to the current user count; files checked out by others
                // are skipped silently.
                if (file.CheckedOut && FileUtils.IsFileCheckedOutToCurrentUser(file))
                    ess.Objects.Add(new FileExplorerObject(file));
            }
            if (ess.Objects.Count == 0)
            {
                CriticalError(Resource.checkInNoFilesToCheckIn);
                return false;
            }

            fvSelectionList = CommandUtils.RefreshFileVersionListFromSelectionSet(ess);
            // If refreshing returns fewer versions than were collected, some files disappeared in
            // between; that is reported and the operation stops.
            if (ess.Objects.Count != fvSelectionList.Count)
            {
                CriticalError(Resource.itemsLostFromSelectionSet);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the context selection sets for various conditions that will prevent the command from executing.
        /// If an error condition is found, a message will be displayed.
        /// </summary>
        /// <param name="context">The command's context</param>
        /// <returns>True if the command can execute, false otherwise</returns>
        public virtual bool CheckForBadData(ExplorerCommandContext context, List<Folder> initialFolders,
            List<CustomEntity> initialCustomEntities, out List<FileVersion> fvSelectionList)
        {
            fvSelectionList = null;

            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
            if (selectionSet == null)
                return false;

            // The root-folder warning is asked once per root folder in the selection. A No answer
            // aborts before any server request is made.
            foreach (IExplorerObject explorerObj in selectionSet.Objects)
            {
                // We have a DocFolder target
                DocFolder folderObj = explorerObj as DocFolder;
                if (folderObj != null && folderObj.Folder.IsVaultRoot)
                {
                    bool proceed = Autodesk.DataManagement.Client.Framework.Forms.Library.GetAnswer(
                        Prompts.GetRootFolderWarning) == PromptAnswer.YES;
                    if (proceed == false)
                        return false;
                }
            }

            // From here on the list is never null, so callers can rely on that whenever this
            // returns true.
            fvSelectionList = new List<FileVersion>(); // not null!
            List<Request.Foundation.Currency.IEntity> entitiesToCheckIn
                = CommandUtils.GetEntitiesFromSelectionSet(selectionSet, false);

            if (entitiesToCheckIn != null && entitiesToCheckIn.Count > 0)
            {
                // Hidden files are included only when the visibility setting equals Hidden.
                bool includeHiddenFiles = (HiddenFilesVisibility.Setting == File.Attributes.Hidden);
                GetCheckinVersionsFromEntities getCheckInfoRequest =
                    new GetCheckinVersionsFromEntities(ConnectionManager.Instance.Connection, entitiesToCheckIn,
                    includeHiddenFiles);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(getCheckInfoRequest);

                // CSK wants to do their relationship stuff on the latest, sometimes uninstalled, version, not the workspace
                // version.
                if (getCheckInfoRequest.Result != null && getCheckInfoRequest.Result.FileVersions.Count > 0)
                {
                    fvSelectionList.AddRange(getCheckInfoRequest.Result.FileVersions);
                }

                // Result is checked for null here as well, like the guard just above.
                if (getCheckInfoRequest.Result != null && getCheckInfoRequest.Result.FilesLostFromSourceData)
                {
                    CriticalError(Resource.itemsLostFromSelectionSet);
                    return false;
                }

                // Having no direct file versions is an error only when there are also no folders
                // or custom objects, because the gatherer handles those later.
                if ((initialFolders == null || initialFolders.Count == 0) && // folders always handled below
                    (initialCustomEntities == null || initialCustomEntities.Count == 0) &&
                    fvSelectionList.Count == 0)
                {
                    CriticalError(Resource.checkInNoFilesToCheckIn);
                    return false;
                }
            }
            else
            {
                CriticalError(Resource.checkInNoFilesToCheckIn);
                return false;
            }

            return true;
        }

        public static void CriticalError(string msg)
        {
            Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(msg, Resource.checkInErrorDlgTitle);
        }

        /// <summary>
        /// The same for a set of file versions (the selection list of fileSet) and the folder they
        /// were gathered from; with loadFolder the folder is taken as selected too, as when the
        /// user selects the folder itself. The tree updates come back as an ArrayList of
        /// UpdateItem, or null when nothing was checked in.
        /// </summary>
        public static void DoCheckinOperation(IGetDependencies fileSet, Folder targetFolder, bool loadFolder, out ArrayList checkedInItems)
        {
            List<FileVersion> fvSelectionList = new List<FileVersion>();
            foreach (object item in fileSet.GetSelectionList())
            {
                FileVersion fileVersion = item as FileVersion;
                if (fileVersion != null)
                    fvSelectionList.Add(fileVersion);
            }

            List<Folder> folderList = new List<Folder>();
            if (loadFolder && targetFolder != null)
                folderList.Add(targetFolder);

            List<UpdateItem> items;
            DoCheckinOperation(new VersionRelationshipGatherer(folderList, fvSelectionList, new List<CustomEntity>()), out items);
            checkedInItems = (items == null) ? null : new ArrayList(items);
        }

        /// <summary>
        /// Creates a CheckInForm instance to gather user input, then issues the request to perform the action.
        /// </summary>
        /// <param name="gatherer">The gatherer that collects the files and their relationships.</param>
        /// <param name="checkedInItems">The items to update in the tree, or null if nothing was checked in.</param>
        public static void DoCheckinOperation(FileRelationshipGatherer gatherer, out List<UpdateItem> checkedInItems)
        {
            checkedInItems = null;

            bool keepOut;
            bool deleteWorkingCopy;
            RelationshipConfiguration relationshipConfig = new RelationshipConfiguration();
            // When the dialog is suppressed, stored options are used and no form is shown.
            // Otherwise the defaults are keep-out off, delete off, dependents and attachments
            // included, plus every entity class that supports links.
            if (ExplorerCheckInDialogOptions.Suppressed)
            {
                keepOut = ExplorerCheckInDialogOptions.KeepFilesCheckedOut;
                deleteWorkingCopy = ExplorerCheckInDialogOptions.DeleteWorkingCopy;
                relationshipConfig = new RelationshipConfiguration(ExplorerCheckInDialogOptions.RelationshipConfiguration);
            }
            else
            {
                keepOut = false;
                deleteWorkingCopy = false;
                relationshipConfig.RelationshipOptions =
                    RelationshipOptions.IncludeDependents | RelationshipOptions.IncludeAttachments;
                GetDerivedEntityClassesThatSupportLinks request =
                    new GetDerivedEntityClassesThatSupportLinks(ConnectionManager.Instance.Connection, false);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                foreach (EntityClass item in request.Result)
                    relationshipConfig.EntityClassesToRetrieveLinksFor.Add(item);
                // Saved user preferences for this key override the defaults built above.
                relationshipConfig = RelationshipOptionsPreferences.Get(RelationshipOptionsPerferenceCategory.CheckInDialog, relationshipConfig, false);
            }

            CheckIn viewModel
                = new CheckIn(gatherer, keepOut, deleteWorkingCopy, relationshipConfig);

            #region Show Dialog and Eval Data
            //Only throw up the form if the switches are not supressed.
            if (!ExplorerCheckInDialogOptions.Suppressed)
            {
                CheckInForm form = new CheckInForm(viewModel);
                DialogResult formResult = form.ShowDialog();
                form.Dispose();
                if (formResult != DialogResult.OK)
                    return;
            }
            else
            {
                // Without a dialog there is no chance for the user to notice lost items, so the
                // check is made explicitly and every file in CheckInList is selected.
                if (!viewModel.CheckForLostItems())
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.itemsLostFromSelectionSet,
                        Resource.checkInErrorDlgTitle);
                    return;
                }
                viewModel.SelectedFiles = viewModel.CheckInList;
            }
            #endregion

            #region Restrictions Check
            List<RestrictionReasonPair> restrictionsList;
            restrictionsList = viewModel.CheckForRestrictions();
            // Any restriction at all blocks the whole check-in. The dialog is informational only,
            // and the method returns afterwards whatever the user clicks.
            if (restrictionsList.Count != 0)
            {
                ArrayList pairs = new ArrayList(restrictionsList.Count);
                foreach (RestrictionReasonPair pair in restrictionsList)
                {
                    pairs.Add(
                        new RestrictionsDialog.RestrictionReasonPair(pair.Restriction, pair.Reason));
                }
                RestrictionsDialog dlg = new RestrictionsDialog(pairs);
                // The item list is shown only for two or more restrictions; a single restriction
                // is named inside the info message instead.
                dlg.ItemsDisplay = pairs.Count > 1 ? true : false;
                string titleMessage;
                string infoMessage;
                if (pairs.Count == 1)
                {
                    titleMessage = Resource.checkInRestrictionTitle;
                    RestrictionsDialog.IRestrictionReasonPair pair =
                                    (pairs[0] as RestrictionsDialog.IRestrictionReasonPair);
                    infoMessage = string.Format(Resource.checkInRestrictionInfo, pair.Restriction);
                }
                else
                {
                    titleMessage = Resource.checkInRestrictionTitlePlural;
                    infoMessage = Resource.checkInRestrictionInfoPlural;
                }
                string warningMessage = Resource.checkInRestrictionWarning;
                string listingMessage = Resource.checkInRestrictionListing;
                dlg.SetMessagesExplicit(titleMessage, infoMessage, warningMessage, listingMessage);
                dlg.Buttons = RestrictionsDialog.ButtonConfiguration.Ok;
                dlg.ShowDialog();
                dlg.Dispose();
                return;
            }
            #endregion

            // A failed duplicate-name check aborts the check-in.
            if (viewModel.UniqueFileNameRequired &&
                !DuplicateFileUtil.DuplicateCheckEnhancedHierarchyItems(viewModel.SelectedFiles))
            {
                return;
            }

            //Pop a dialog for checkout actions associated with the CheckIn.
            if (!ShowRelationsWarning(viewModel))
                return;

            checkedInItems = DoCheckin(viewModel);
        }

        private static bool ShowRelationsWarning(CheckIn viewModel)
        {
            // The loop stops at the first file that fails validation. Yes on that warning accepts
            // every remaining file without validating them, and any other answer cancels.
            foreach (EnhancedHierarchyItem item in viewModel.SelectedFiles)
            {
                ValidateCheckinFile.RequestResult result = RequestWrapper.ValidateCheckinFileRequestWrapper(item.File, item.LocalPath);

                if (!result.Validate)
                {
                    using (GenericWarningForm form = new GenericWarningForm())
                    {
                        form.Message = result.LongResultMessage;
                        form.ShowDontShowAgainOption = false;
                        DialogResult dialogResult = form.ShowDialog();
                        if (dialogResult != DialogResult.Yes)
                        {
                            return false; //Exit from the dialog box.
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return true;
        }

        private static List<UpdateItem> DoCheckin(CheckIn viewModel)
        {
            List<UpdateItem> items = new List<UpdateItem>();
            CheckInUtil ciUtil = new CheckInUtil();
            bool breakLink = BreakLinkCmdsCache.Instance.BreakLink(CommandId.CheckIn);
            // The break-link flag is read from a cache keyed by the CheckIn command id.
            List<FileVersion> cldList = ciUtil.ExecuteCheckinUsingEnhancedHierarchyItems(viewModel.SelectedFiles,
                viewModel.Comment, viewModel.KeepCheckedOutState, viewModel.DeleteLocalCopyState, true, viewModel.CreateRevision, breakLink);
            foreach (FileVersion fv in cldList)
            {
                // Every returned version becomes a tree update with no parent.
                items.Add(new UpdateItem(new FileExplorerObject(fv.File), null, false, false, true));
            }
            return items;
        }
        #endregion
    }
}
