/*
 * Sends the selected files and their dependencies through a Send view model after downloading them
 * locally. OnExecute re-reads the selection as file versions and stops if any item could not be
 * re-read. For each latest file it picks either the one version the user selected or the file's
 * current version; cloaked files are set aside as restrictions shown by ShowRestrictions.
 * Dependencies are added, and any visualization warnings must be confirmed by the user. The
 * hierarchy items are then acquired into the view model's common local root under a progress
 * dialog, and SendFiles runs only if every acquisition succeeded. OnUpdate enables the command
 * only for selections made entirely of file or file-version objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Vault.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using static Autodesk.DataManagement.Client.Framework.Vault.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Connectivity.Common.Vault.Presenter.Presenters;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Services.Document;
using Connectivity.Common.Vault.Interfaces;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Application.VaultBase;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using ButtonConfiguration = Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration;

namespace Connectivity.Explorer.Document
{
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    public class SendToCommand : ExplorerCommand
    {
        public SendToCommand()
        {
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // The count is taken before the refresh so lost items can be detected: with 3 objects
            // selected and 2 versions returned, the error is shown and nothing is sent.
            int selectedObjNum = context.CurrentSelectionSet.Objects.Count;
            ExplorerSelectionSet selectedSelectSet = context.CurrentSelectionSet;
            List<FileVersion> fileVersions = CommandUtils.RefreshFileVersionListFromSelectionSet(selectedSelectSet);

            if (fileVersions.Count != selectedObjNum)
            {
                Library.ShowError(Resource.itemsLostFromSelectionSet, Resource.errorDlgTitle);
                return;
            }

            Send sendVM = new Send();
            List<File> files = new List<File>();
            // The map is keyed by master ID and read below for each latest file to learn how many
            // versions of it were selected.
            var fileVersionMap = sendVM.MapMasterIdToVersions(selectedSelectSet.Objects, fileVersions, files);
            var latestFiles = sendVM.GetLatestFiles(files);

            ArrayList restrictions = new ArrayList();
            List<FileVersion> filesToSend = new List<FileVersion>();

            foreach (var f in latestFiles)
            {
                // A cloaked file contributes no version to the send list; it is only recorded as a
                // restriction for the dialog.
                if (f.Cloaked)
                {
                    RestrictionReasonPair restriction = new RestrictionReasonPair(Resource.cloakedFile,
                                                                                  Resource.fileIsInaccessible);
                    restrictions.Add(restriction);
                }
                else if (fileVersionMap[f.MasterId].Count == 1)
                {
                    filesToSend.Add(fileVersionMap[f.MasterId].FirstOrDefault());
                }
                else
                {
                    // Several selected versions of the same file fall back to the file's own
                    // version from the latest-file list.
                    filesToSend.Add(f.FileVersion);
                }
            }

            // If the user continues past the dialog, the cloaked files stay excluded and the rest
            // are sent.
            if (restrictions.Count > 0)
            {
                bool showDialog = ShowRestrictions(restrictions, selectedObjNum);
                if (showDialog == false) return;
            }

            Dictionary<FileVersion, FileVersion> compositionMap = new Dictionary<FileVersion, FileVersion>();
            // filesToSend is replaced by the returned list, so every later step works on the
            // selection plus its dependencies.
            filesToSend = sendVM.GetAllDependencies(filesToSend, compositionMap);

            List<IRestrictionReasonPair> warnings = new List<IRestrictionReasonPair>();
        
            sendVM.CheckVisualizationCompliance(warnings);


            // The warning dialog is shown only if the compliance check added entries; declining it
            // ends the command before any download.
            if (warnings != null && warnings.Count > 0)
            {
                bool sendResult = PropertyCheckingHelper.PromptWarningDialogWithDetailInfo(warnings);
                if (sendResult == false) return;
            }

            // The provider is set only after every early return, and is reset at the end of the
            // method once acquisition and sending are done.
            VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);

            List<EnhancedHierarchyItem> hierarchyItems = sendVM.GetEnhancedHierarchyItemList();
            ProgressAcquireFilesSettings settings = new ProgressAcquireFilesSettings(ConnectionManager.Instance.Connection, VaultExplorerAppBase.Instance.ExplorerForm.Handle,
                                                                   Resource.sendToDownloadProgressDialogCaption, false);
            // Everything is downloaded under the view model's common local root, so the hierarchy
            // items keep their relative layout for sending.
            settings.LocalPath = new Autodesk.DataManagement.Client.Framework.Currency.FolderPathAbsolute(sendVM.LocalCommonRoot.FullName);
            settings.AddEntityToAcquire(hierarchyItems.Select(file => new FileIteration(ConnectionManager.Instance.Connection, file.File.ServerState)));
            AcquireFilesResults result = Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.AcquireFiles(settings);

            if (!result.IsCancelled)
            {
                // One failed file among many is enough to show a single error and send nothing. A
                // cancelled acquisition shows no message.
                if (!result.FileResults.All(fileResult => fileResult.Status == FileAcquisitionResult.AcquisitionStatus.GetSuccess))
                {
                    Library.ShowMessage(Resource.sendErrorMessage, Resource.sendErrorTitle, ButtonConfiguration.Ok);
                }
                else
                {
                    sendVM.SendFiles(hierarchyItems);
                }
            }

            VaultUtils.CommandMultiSiteSyncProvider = null;
        }

        /// <summary>
        /// Fills the shared restrictions dialog and returns whether sending should go on. The
        /// singular title uses the first restriction's text. The description is formatted with the
        /// restriction count and the selection count, for example 2 and 5. restrictions must hold
        /// at least one entry, because index 0 is read.
        /// </summary>
        public bool ShowRestrictions(ArrayList restrictions, int selectedObjNum)
        {
            string caption = Resource.sendToRestrictionTitle;

            string sendToRestrictionTitle;
            string sendToRestrictionTitlePlural;
            string sendToRestrictionWarning;
            string sendToRestrictionListing;
            string sendToRestrictionDescription;
            string sendToRestrictionQuestion;

            IRestrictionReasonPair firstPair = restrictions[0] as IRestrictionReasonPair;

            sendToRestrictionTitle = string.Format(Resource.sendToRestrictionInfo, firstPair.Restriction);

            sendToRestrictionTitlePlural = Resource.sendToRestrictionInfoPlural;
            sendToRestrictionWarning = Resource.sendToRestrictionWarning;
            sendToRestrictionListing = Resource.sendToRestrictionListing;
            sendToRestrictionDescription = string.Format(Resource.sendToRestrictionInfoComplex, restrictions.Count, selectedObjNum);
            sendToRestrictionQuestion = Resource.sendToRestrictionQuestion;

            RestrictionsForm restrictionsForm = RestrictionUtil.BuildRestrictionsFormExt(restrictions, caption, sendToRestrictionTitle,
                                                       sendToRestrictionTitlePlural, sendToRestrictionWarning, sendToRestrictionListing, sendToRestrictionDescription, sendToRestrictionQuestion,
                                                       selectedObjNum);
            // The item list is shown only when there is more than one restriction; a single one is
            // already named in the title.
            restrictionsForm.ItemsDisplay = restrictions.Count > 1;
            System.Windows.Forms.DialogResult result = restrictionsForm.ShowDialog();

            // Only Cancel and No stop the send; any other dialog result, such as Yes or OK, lets
            // it proceed.
            if (result == System.Windows.Forms.DialogResult.Cancel || result == System.Windows.Forms.DialogResult.No)
            {
                return false;    //break here and don't do sent action
            }
            else
            {
                return true;     //continue to do send action
            }
        }

        /// <summary>
        /// The command is always visible but starts disabled. It is enabled for a non-empty
        /// selection whose first object is not a DocFolder, and is turned off again at the first
        /// object that is neither a file nor a file version.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = false;

            if (context.CurrentSelectionSet != null &&
                context.CurrentSelectionSet.Objects.Count > 0 &&
                !(context.CurrentSelectionSet.Objects[0] is DocFolder ))
            {
                commandState.Enabled = true;

                foreach (object o in context.CurrentSelectionSet.Objects)
                {
                    if (!(o is FileExplorerObject) && !(o is FileVersionExplorerObject))
                    {
                        commandState.Enabled = false;
                        break;
                    }
                }
            }
        }
    }
}
