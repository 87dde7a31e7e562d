/*
 * Provides two explorer commands that fetch vault files and check them out. GetCheckoutCommand
 * seeds an interactive acquire dialog from saved preferences, runs it, writes the user's choices
 * back, and pushes the resulting file iterations into the context's change list.
 * QuickCheckoutCommand shows no dialog. It builds progress settings, lets the acquire model expand
 * them into per-file operations, drops the operations whose local status is not current, checks
 * each remaining file out directly through the document service, and gathers any failure
 * restrictions into one dialog. Both commands are enabled only when a CanGetCheckoutEntities
 * request over the selection succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using ACWS = Autodesk.Connectivity.WebServices;
using VDFCon = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using VDFEnt = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using VDF = Autodesk.DataManagement.Client.Framework.Vault;
using VDFForms = Autodesk.DataManagement.Client.Framework.Forms;
using VDFCurrency = Autodesk.DataManagement.Client.Framework.Currency;
using VDFVault = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using VDFRes = Autodesk.DataManagement.Client.Framework.Vault.Results;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Common;
using Connectivity.Request.Document.Request.File;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Job;
using Connectivity.Request.Document.Request;
using Connectivity.Resolve.ResolveHelper;
using System.Linq;
using Connectivity.ClientShared.Doc.API.DocSettings;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Retrieves the latest version of the file and marks it as checked out.
    /// </summary>
    public class GetCheckoutCommand : ExplorerCommand
    {
        /// <summary>
        /// Preference section and key names used both when Execute reads saved choices before the
        /// dialog and when it writes them after, so the two sides must use the same constants or
        /// saved choices are lost.
        /// </summary>
        private const string AcquireFilesSettingsSectionName = "AcquireFilesDialog-Settings";
        private const string PropertyLocalPath = "LocalPath";
        private const string PropertyDefaultAcquisitionOption = "DefaultAcquisitionOption";
        private const string PropertyOverwriteOption = "OverwriteOption";

        /// <summary>
        /// An empty or null selection does nothing. One file-version object anywhere in the
        /// selection switches the whole run to historical mode.
        /// </summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            PerformanceLoggingUtil.LogPerformanceMessage("GetCheckoutCommand_OnExecute_Start");
            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;

            if (selectionSet != null && selectionSet.Objects.Count > 0)
            {
                bool historicalMode = false;
                // Stops at the first version object, since one is enough to set the mode.
                foreach (IExplorerObject exObject in selectionSet.Objects)
                {
                    if (exObject is FileVersionExplorerObject)
                    {
                        historicalMode = true;
                        break;
                    }
                }

                List<IEntity> entities = CommandUtils.GetEntitiesFromSelectionSet(selectionSet);
                // The refresh flag is the inverse of historicalMode, so a plain file selection is
                // refreshed with the flag set and a version selection with it cleared.
                Execute(context, historicalMode, CommandUtils.RefreshFileVersions(entities, !historicalMode));
            }
        }

        /// <summary>
        /// Builds the dialog title and settings, applies saved preferences, runs the acquire
        /// dialog, saves the final choices, then updates the explorer from the per-file results.
        /// </summary>
        public void Execute(ExplorerCommandContext context, bool historicalMode, IEnumerable<IEntity> entities)
        {
            String actionType = String.Empty;
            var firstEntity = entities.FirstOrDefault();
            // The title names the file only for exactly one entity of class "FILE". Two files, or
            // a single folder, get the multiple-files text instead.
            if (entities.Count() == 1 && firstEntity != null && firstEntity.EntityClassId.Equals("FILE"))
            {
                actionType = String.Format(Resource.GetCheckoutDialog_Title, firstEntity.EntityName);
            }
            else
            {
                actionType = String.Format(Resource.GetCheckoutDialog_Title, Resource.GetCheckoutDialog_MultipleFiles);
            }

            
            // create settings for the get/checkout dialog.
            var interactiveSettings = new VDF.Forms.Settings.InteractiveAcquireFileSettings(
                ExplorerApp.Application.GetVdfConnection(),
                ExplorerApp.Instance.ExplorerForm.Handle, actionType, true);
            interactiveSettings.HistoricalMode = historicalMode;
            interactiveSettings.AllowLocalPathChanges = true;
            interactiveSettings.OptionsResolution.SyncWithRemoteSiteSetting = VDF.Settings.AcquireFilesSettings.SyncWithRemoteSite.Active;
            interactiveSettings.OptionsResolution.UpdateReferencesModel.UpdateVaultStatus = true;
            // Hidden entities are gathered only when the hidden-files setting equals AllFilesOn.
            interactiveSettings.OptionsRelationshipGathering.FileRelationshipSettings.IncludeHiddenEntities = HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.AllFilesOn;

            // Each entity is converted with the application's current connection before it is
            // queued for acquisition.
            interactiveSettings.AddEntityToAcquire(entities.Select(entity => entity.ConvertToVdfIEntity(ExplorerApp.Application.GetVdfConnection())));

            // In Vault Office mode both hooks veto checkout and download of any file that
            // IsDesiginDocument reports true for.
            if (ExplorerApp.IsVaultOffice)
            {
                interactiveSettings.OptionsExtensibility.CanCheckoutFile += CanCheckout;
                interactiveSettings.OptionsExtensibility.OnCanDownload = CanDownload;
            }

            // These are library-wide events, so they are removed again after the dialog returns.
            // Otherwise each run would add one more subscription and log every marker repeatedly.
            VDF.Forms.Library.GetCheckoutDialog_Shown += GetCheckoutDialog_Shown;
            VDF.Forms.Library.GetCheckoutDialog_OKButtonClicked += GetCheckoutDialog_OKButtonClicked;
            // Saved choices apply in a fixed order. A saved local path wins outright. Without one,
            // a saved OnlyDownload option sets the default action. Failing both, only the
            // overwrite option is restored.
            var savedLocalPath = VDFForms.Library.ApplicationPreferences.Get(AcquireFilesSettingsSectionName, PropertyLocalPath, null);
            var savedAcquisitionOption = VDFForms.Library.ApplicationPreferences.Get(AcquireFilesSettingsSectionName, PropertyDefaultAcquisitionOption, null);
            if (!string.IsNullOrEmpty(savedLocalPath))
            {
                interactiveSettings.LocalPath = new VDFCurrency.FolderPathAbsolute(savedLocalPath);
            }
            else if (!string.IsNullOrEmpty(savedAcquisitionOption) &&
                savedAcquisitionOption == VDF.Settings.AcquireFilesSettings.AcquisitionOption.OnlyDownload.ToString())
            {
                // Any saved acquisition option other than OnlyDownload is ignored here, and the
                // dialog's own default is used.
                interactiveSettings.DefaultAcquisitionOption = VDF.Settings.AcquireFilesSettings.AcquisitionOption.OnlyDownload;
            }
            else
            {
                // A missing overwrite key yields the name of NotOverwriteFilesOlder, so a first
                // run parses straight to that default.
                var savedOverwriteOption = VDFForms.Library.ApplicationPreferences.Get(
                    AcquireFilesSettingsSectionName,
                    PropertyOverwriteOption,
                    VDF.Settings.AcquireFilesSettings.AcquireFileResolutionOptions.OverwriteOptions.NotOverwriteFilesOlder.ToString());

                VDF.Settings.AcquireFilesSettings.AcquireFileResolutionOptions.OverwriteOptions overwriteOption;

                // Unparsable stored text falls back to the same NotOverwriteFilesOlder default, so
                // OptionsResolution.OverwriteOption is set on every pass through this branch.
                if (Enum.TryParse(savedOverwriteOption, out overwriteOption))
                {
                    interactiveSettings.OptionsResolution.OverwriteOption = overwriteOption;
                }
                else
                {
                    interactiveSettings.OptionsResolution.OverwriteOption =
                        VDF.Settings.AcquireFilesSettings.AcquireFileResolutionOptions.OverwriteOptions.NotOverwriteFilesOlder;
                }
            }

            // call the dialog and perform operation on OK (only if files were found).
            VDFRes.AcquireFilesResults results = VDF.Forms.Library.AcquireFiles(interactiveSettings);

            // save the settings.
            if (!String.IsNullOrEmpty(interactiveSettings.LocalPath?.FullPath))
            {
                // When a path is set, only the path is saved and the stored acquisition and
                // overwrite options keep their old values. This mirrors the read side, where a
                // path makes them irrelevant.
                VDFForms.Library.ApplicationPreferences.Set(AcquireFilesSettingsSectionName, PropertyLocalPath, interactiveSettings.LocalPath);
            }
            else
            {
                // The path is cleared to an empty string so that the next run skips the path
                // branch and restores the two options saved below.
                VDFForms.Library.ApplicationPreferences.Set(AcquireFilesSettingsSectionName, PropertyLocalPath, string.Empty);
                VDFForms.Library.ApplicationPreferences.Set(AcquireFilesSettingsSectionName, PropertyDefaultAcquisitionOption, interactiveSettings.DefaultAcquisitionOption);
                VDFForms.Library.ApplicationPreferences.Set(AcquireFilesSettingsSectionName, PropertyOverwriteOption, interactiveSettings.OptionsResolution.OverwriteOption);
            }

            VDF.Forms.Library.GetCheckoutDialog_Shown -= GetCheckoutDialog_Shown;
            VDF.Forms.Library.GetCheckoutDialog_OKButtonClicked -= GetCheckoutDialog_OKButtonClicked;

            // Only the explorer update is guarded. Any failure here falls back to refreshing the
            // whole explorer form.
            try
            {
                // Refresh the Explorer Object of each file.
                List<Connectivity.Services.Document.File> filesToRefresh = new List<Connectivity.Services.Document.File>();
                for (int i = 0; i < results.FileResults.Count; ++i)
                {
                    VDF.Results.FileAcquisitionResult fileResult = results.FileResults[i];

                    // Results with any status other than Success leave their explorer objects
                    // untouched.
                    if (fileResult.Status == VDF.Results.FileAcquisitionResult.AcquisitionStatus.Success)
                    {
                        VDFEnt.FileIteration refreshedFile = null;

                        // There are three outcomes. A checkout yields a new iteration, which is
                        // shown directly. A download of the latest version shows the file itself.
                        // A download of an older version is collected so that its latest version
                        // can be fetched in one batch below.
                        if (fileResult.NewFileIteration != null)
                        {
                            // The file was successfully checked out.
                            refreshedFile = fileResult.NewFileIteration;
                        }
                        else if (fileResult.File.IsLatestVersion)
                        {
                            // The latest file is already downloaded.
                            refreshedFile = fileResult.File;
                        }
                        else
                        {
                            filesToRefresh.Add(new Connectivity.Services.Document.File(fileResult.File));
                        }

                        if (refreshedFile != null)
                        {
                            context.ChangeList.OnUpdate(new FileExplorerObject(new Connectivity.Services.Document.File(refreshedFile)), true);
                        }
                    }
                }

                if (filesToRefresh.Any())
                {
                    // One request fetches the latest iteration for every collected file, rather
                    // than one call per file.
                    List<Connectivity.Services.Document.File> refreshedLatestFiles = RequestWrapper.GetLatestFilesRequestWrapper(filesToRefresh);
                    foreach (Connectivity.Services.Document.File refreshedFile in refreshedLatestFiles)
                    {
                        context.ChangeList.OnUpdate(new FileExplorerObject(refreshedFile), true);
                    }
                }
            }
            catch
            {
                ExplorerApp.Application.RefreshForm();
            }
        }

        /// <summary>
        /// The command is always visible but starts disabled. It is enabled only for a non-empty
        /// selection, and only if the CanGetCheckoutEntities request's Result, read right after
        /// Execute returns, is true.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = false;

            if (context == null || context.CurrentSelectionSet == null ||
                context.CurrentSelectionSet.Objects == null || context.CurrentSelectionSet.Objects.Count == 0)
            {
                return;
            }

            List<IEntity> entities = CommandUtils.GetEntitiesFromSelectionSet(context.CurrentSelectionSet, true);
            CanGetCheckoutEntities request = new CanGetCheckoutEntities(entities);
            Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            commandState.Enabled = request.Result;
        }

        /// <summary>
        /// Handler for the library's checkout query. It only ever clears CanCheckoutFile and never
        /// sets it, so a decision made elsewhere to allow or forbid checkout is otherwise kept.
        /// </summary>
        static void CanCheckout(
            object sender,
            VDF.Forms.Settings.AcquireFileExtensibilityOptions.CanCheckoutFileEventArgs args)
        {
            if (ExplorerApp.IsVaultOffice
                && (ExplorerApp.IsDesiginDocument(args.FileIteration.EntityName)))
            {
                args.CanCheckoutFile = false;
            }
        }

        /// <summary>
        /// Download callback that returns false only for design documents in Vault Office mode, and
        /// true for every other file.
        /// </summary>
        static bool CanDownload(VDF.Currency.Entities.FileIteration fileIteration)
        {
            return !(ExplorerApp.IsVaultOffice
                && (ExplorerApp.IsDesiginDocument(fileIteration.EntityName)));
        }

        /// <summary>
        /// Event handler when ok button is clicked on get and check out dialog, signifies the beginning of checkout/download start point.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        void GetCheckoutDialog_OKButtonClicked(object sender, EventArgs e)
        {
            PerformanceLoggingUtil.LogPerformanceMessage("GetCheckoutDialog_OKButtonClicked");
        }

        /// <summary>
        /// Event handler when get and check out dialog is shown, signifies the end of dialog loading
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        void GetCheckoutDialog_Shown(object sender, EventArgs e)
        {
            PerformanceLoggingUtil.LogPerformanceMessage("GetCheckoutDialog_Shown");
        }
    }

    /// <summary>
    /// Retrieves the latest version of the file and marks it as checked out.
    /// </summary>
    public class QuickCheckoutCommand : ExplorerCommand
    {
        /// <summary>
        /// Unlike the dialog command, this always refreshes with the flag set and never uses
        /// historical mode.
        /// </summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;

            if (selectionSet != null && selectionSet.Objects.Count > 0)
            {
                List<IEntity> entities = CommandUtils.GetEntitiesFromSelectionSet(selectionSet);
                OnExecute(context, CommandUtils.RefreshFileVersions(entities, true));
            }
        }

        public void OnExecute(ExplorerCommandContext context, List<IEntity> entities)
        {
            try
            {
                String actionType = "";

                // create settings for the get/checkout dialog.
                var settings = new VDF.Forms.Settings.ProgressAcquireFilesSettings(
                    ExplorerApp.Application.GetVdfConnection(),
                    ExplorerApp.Instance.ExplorerForm.Handle, actionType, false);

                // The action is fixed to download-and-checkout, since no dialog lets the user
                // choose.
                settings.DefaultAcquisitionOption = VDF.Settings.AcquireFilesSettings.AcquisitionOption.DownloadAndCheckout;
                settings.OptionsResolution.SyncWithRemoteSiteSetting = VDF.Settings.AcquireFilesSettings.SyncWithRemoteSite.Active;
                settings.AddEntityToAcquire(entities.Select(entity => entity.ConvertToVdfIEntity(ExplorerApp.Application.GetVdfConnection())));

                // Attaching the model must come before CheckoutFiles, which reads settings.Model
                // to obtain the expanded file operations.
                VDF.Models.AcquireFilesModel.AttachToSettings(settings);

                // Any exception escaping CheckoutFiles, not only inside its per-file loop, reaches
                // the catch below.
                CheckoutFiles(context, settings);
            }
            catch
            {
                // Just refresh the whole form.
                ExplorerApp.Application.RefreshForm();
            }
        }

        /// <summary>
        /// Determines if the command should be displayed/enabled.
        /// </summary>
        /// <param name="context">The client context containing the selected objects.</param>
        /// <param name="commandState">The client requested state.</param>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = false;

            if (context == null || context.CurrentSelectionSet == null ||
                context.CurrentSelectionSet.Objects == null || context.CurrentSelectionSet.Objects.Count == 0)
            {
                return;
            }

            List<IEntity> entities = CommandUtils.GetEntitiesFromSelectionSet(context.CurrentSelectionSet, true);
            CanGetCheckoutEntities request = new CanGetCheckoutEntities(entities);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            commandState.Enabled = request.Result;
        }

        /// <summary>
        /// Restrictions apply only in Vault Office mode with DisableForDesignDocInVO set.
        /// Otherwise, and for a null selection, the command is supported. Folders are skipped. A
        /// file that is checked out, checked out to the current user, or checked out on this
        /// machine (compared case-insensitively) makes it unsupported. Every other object must also
        /// pass the per-object IsSupported check.
        /// </summary>
        public override bool IsSupported(ExplorerSelectionSet selectionSet)
        {
            if (ExplorerApp.IsVaultOffice && DisableForDesignDocInVO)
            {
                if (selectionSet != null)
                {
                    foreach (IExplorerObject selectedObjectFile in selectionSet.Objects)
                    {
                        var item = selectedObjectFile.ConvertToVdfIEntity(ExplorerApp.Application.GetVdfConnection());
                        if (item != null && !(item is VDFVault.Folder))
                        {
                            VDFVault.FileIteration file = item as VDFVault.FileIteration;
                            if (file != null)
                            {
                                if (file.IsCheckedOut || file.IsCheckedOutToCurrentUser ||
                                    string.Equals(file.CheckedOutMachine, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    return false;
                                }
                            }
                            if (!IsSupported(selectedObjectFile))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        #region internal
        /// <summary>
        /// Performs the checkout of the specified files. The client settings are used to determine what processing is done before the checkout.
        /// </summary>
        /// <param name="context">The client context containing the selected objects.</param>
        /// <param name="settings">User settings for the checkout.</param>
        private void CheckoutFiles(ExplorerCommandContext context, VDF.Forms.Settings.ProgressAcquireFilesSettings settings)
        {
            // Get restrictions list
            List<IEntity> fileEntities = CommandUtils.GetEntitiesFromSelectionSet(context.CurrentSelectionSet, true);
            // The change-state service is chosen by the class id of the first selected entity.
            // First() throws on an empty selection, and the caller's catch then refreshes the
            // form.
            Connectivity.Explorer.Foundation.Services.IChangeStateService changeService = Common.CommonApp.Instance.Services.Get<Connectivity.Explorer.Foundation.Services.IChangeStateService, string>(fileEntities.First().EntityClassId);

            // Restrictions list
            ArrayList restrictions = null;

            // Get the list of current operations. 
            // Note that at this point the original user selection has been converted to explicit relationships.
            IEnumerable<VDF.Currency.IFileAcquisitionOperation> checkoutList = ((VDF.Settings.AcquireFilesSettings)settings).Model.GetFileOperations().Cast<VDF.Currency.IFileAcquisitionOperation>();

            // Convert headless operation into an interactive operation with a graphical rendering.
            Connectivity.Explorer.Framework.Services.EntityToExplorerObjectService entityToExplorerObjectService = Common.CommonApp.Instance.Services.Get<Connectivity.Explorer.Framework.Services.EntityToExplorerObjectService>();
            // Collects only file explorer objects, and only for operations whose entity the
            // service can map to one, as input for the status lookup below.
            List<IExplorerObject> selectedFiles = new List<IExplorerObject>();

            foreach (VDF.Currency.IFileAcquisitionOperation op in checkoutList)
            {
                Request.Foundation.Currency.IEntity requestEntity = Request.Foundation.Services.VdfEntToReqEnt.Instance.GetRequestEntity(op.File, false);
                IExplorerObject exObject = entityToExplorerObjectService.GetExplorerObject(requestEntity);
                if (exObject != null)
                {
                    if (exObject is FileExplorerObject)
                    {
                        selectedFiles.Add(exObject);
                    }
                }
            }
            // Fetches only the File!VaultStatus property for those files. The result is a
            // Hashtable keyed by explorer object, each value being a Hashtable of property key to
            // value.
            FileObjectTypePropertyProvider fileProvider = ExplorerApp.PropertyManager.GetProviderCache(typeof(FileExplorerObject)) as FileObjectTypePropertyProvider;
            Hashtable propertyValues = new Hashtable();

            List<string> defKeys = new List<string>() { "File!VaultStatus" };
            List<Connectivity.Request.Foundation.Currency.PropertyDefinition> propDefs = defKeys.ConvertAll((key) => fileProvider.Definitions[key]);
            fileProvider.GetExplorerObjectProperties(selectedFiles, propDefs, propertyValues);
            // The operation sequence is a lazy cast over the model, so it is copied into a list
            // that can have operations removed.
            var ocheckoutList = checkoutList.ToList();

            foreach (DictionaryEntry item in propertyValues)
            {
                IExplorerObject explorerObject = (IExplorerObject)item.Key;
                VDFEnt.FileIteration vdfFile = explorerObject.ConvertToVdfIEntity(ExplorerApp.Application.GetVdfConnection()) as VDFEnt.FileIteration;
                Hashtable properties = (Hashtable)item.Value;
                foreach (DictionaryEntry pair in properties)
                {
                    if (pair.Key.ToString() == "File!VaultStatus")
                    {
                        FileStatus vaultStatus = pair.Value as FileStatus;
                        // Any version state other than LatestVersion or
                        // UnlinkedDownloadedNewestVersion removes the file from checkout. For
                        // example, a local copy holding an older version is shown as refreshed but
                        // not checked out. A null status leaves the operation in place.
                        if (vaultStatus != null && vaultStatus.VersionState != FileStatus.VersionStateEnum.LatestVersion && vaultStatus.VersionState != FileStatus.VersionStateEnum.UnlinkedDownloadedNewestVersion)
                        {
                            // Matching is by File equality. A file with no operation left in the
                            // list is neither removed nor refreshed.
                            var op = ocheckoutList.Find(e => e.File.Equals(vdfFile));
                            if (op != null)
                            {
                                ocheckoutList.Remove(op);
                                context.ChangeList.OnUpdate(new FileExplorerObject(new Connectivity.Services.Document.File(vdfFile)), true);
                            }

                        }
                    }
                }
            }

            // Check out files
            PerformanceLoggingUtil.LogPerformanceMessage("QuickCheckoutCommand.CheckoutFiles_Start");
            // One ticket object is passed to every CheckoutFile call in this loop.
            ACWS.ByteArray downloadTicket = new ACWS.ByteArray();
            VDFVault.FileIteration fileResult = null;
            foreach (VDF.Currency.IFileAcquisitionOperation op in ocheckoutList)
            {

                // Each file has its own try, so one failed checkout does not stop the rest of the
                // list.
                try
                {
                    fileResult = CheckoutFile(op, downloadTicket, settings);
                    if (fileResult != null)
                    {
                        // The new iteration is updated with true and the previous iteration with
                        // false, so the explorer moves from the old version to the checked-out
                        // one.
                        context.ChangeList.OnUpdate(new FileExplorerObject(new Connectivity.Services.Document.File(fileResult)), true);
                        context.ChangeList.OnUpdate(new FileExplorerObject(new Connectivity.Services.Document.File(op.File)), false);
                    }
                }
                catch (Exception error)
                {
                    // Problem checking out the selected file, show message to user.
                    IList<VDFCurrency.ExceptionRestriction> restrictionsList = Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetRestrictions(error);

                    // Only failures from which the parser extracts restrictions are reported. Any
                    // other exception adds nothing to the dialog.
                    if (restrictionsList != null && restrictionsList.Count > 0)
                    {
                        foreach (VDFCurrency.ExceptionRestriction r in restrictionsList)
                        {
                            string fileName = null;
                            string restriction = null;

                            // Get a user friendly dialog for generic restrictions.
                            if (r.RestrictionCode == 9999)
                            {

                                // For restriction code 9999, the file name comes from the
                                // operation and the reason text from the second restriction
                                // parameter.
                                fileName = op.File.EntityName;
                                restriction = r.Params[1];
                            }
                            else
                            {
                                // Every other code is turned into a file name and reason by the
                                // change-state service.
                                changeService.BuildRestrictionAndReason(r, ref fileName, ref restriction);
                            }

                            // A pair with an empty file name or empty reason is dropped.
                            if (!StringUtils.IsNullOrEmpty(fileName) && !StringUtils.IsNullOrEmpty(restriction))
                            {
                                // The list is created on first use, so a null list means no
                                // failures and no dialog.
                                if (restrictions == null)
                                {
                                    restrictions = new ArrayList();
                                }
                                restrictions.Add(new RestrictionsDialog.RestrictionReasonPair(fileName, restriction));
                            }
                        }
                    }
                }
            }
            PerformanceLoggingUtil.LogPerformanceMessage("QuickCheckoutCommand.CheckoutFiles_End");

            // Show restrictions dialog
            if (restrictions != null)
            {
                // One dialog after the loop lists every collected restriction, instead of one
                // message per failed file.
                using (Explorer.Framework.RestrictionsDialog dlg = new Explorer.Framework.RestrictionsDialog(restrictions))
                {
                    dlg.SetMessagesExplicit(Resource.checkOutErrorWarningText,
                    Resource.RestrictionsDialog_promptText, null, string.Empty);
                    dlg.ShowDetails = true;
                    dlg.ShowDialog();
                }
            }
        }


        /// <summary>
        /// Checks out the specified file and makes the local copy writable.
        /// </summary>
        /// <param name="fileOp">The file operation details.</param>
        /// <param name="downloadTicket">The download ticket.</param>
        /// <returns>The newly checked out file.</returns>
        private VDFEnt.FileIteration CheckoutFile(VDF.Currency.IFileAcquisitionOperation fileOp, ACWS.ByteArray downloadTicket, VDF.Settings.AcquireFilesSettings settings)
        {
            // user select destination path 
            VDFCurrency.FilePathAbsolute dlLocation = fileOp.LocalPath;
            // The normalized path is used for the already-checked-out test, for the checkout call
            // and for clearing the read-only flag, so all three agree on the same location.
            string cleanedLocalPath = VDF.Internal.FileSystemUtils.GetNormalizedPath(dlLocation.FullPath);
            VDFCurrency.FilePathAbsolute dlCleanedLocation = new VDFCurrency.FilePathAbsolute(cleanedLocalPath);
            // A null return tells CheckoutFiles to skip its explorer updates for this operation.
            if (!this.CanCheckout(fileOp.File, dlCleanedLocation))
            {
                return null;
            }

            // Checkout the file from vault
            VDFCon.Connection conn = fileOp.File.VaultConnection;
            Autodesk.Connectivity.WebServicesTools.WebServiceManager wsMgr = conn.WebServiceManager;

            // The checkout records this machine's name and the normalized local path with an empty
            // comment. The call does not itself write the local file, which the later step only
            // makes writable.
            ACWS.File file = wsMgr.DocumentService.CheckoutFile(fileOp.File.EntityIterationId, ACWS.CheckoutFileOptions.None, Environment.MachineName, cleanedLocalPath, string.Empty, out downloadTicket);

            // Wraps the returned web-service file into an iteration on the same connection as the
            // operation's file.
            VDFEnt.FileIteration newFile = new VDFVault.FileIteration(fileOp.File.VaultConnection, file);

            // Make file read-write after checkout
            VDF.Internal.FileSystemUtils.SetFileReadOnlyStatus(dlCleanedLocation, false);
            // Only the local file's read-only flag is changed; its contents are left as they were.
            return newFile;
        }

        /// <summary>
        /// Returns false for design documents in Vault Office mode, judged by the local path.
        /// Otherwise it returns true unless the file is already checked out to the current user on
        /// this machine at the same path, compared case-insensitively. For example, a file already
        /// checked out here to a folder path differing from dlLocation only in letter case returns
        /// false, so the checkout is skipped.
        /// </summary>
        private bool CanCheckout(VDFEnt.FileIteration file, VDFCurrency.FilePathAbsolute dlLocation)
        {
            if (ExplorerApp.IsVaultOffice && ExplorerApp.IsDesiginDocument(dlLocation.FullPath))
            {
                return false;
            }
            if (file == null || !file.IsCheckedOut || !file.IsCheckedOutToCurrentUser ||
                !string.Equals(file.CheckedOutMachine, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase) ||
                string.Compare(file.CheckedOutSpec, dlLocation.FullPath, true) != 0)   // This asssumes that the the file passed dlLocation has had any desired removal of slashes, etc. and had the paths have been converted to an absolute path.
            {
                return true;
            }
            return false;
        }
        #endregion


    }
}
