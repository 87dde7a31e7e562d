/*
 * Lets the user open a drawing associated with the single selected file. OnUpdate enables the menu
 * item unless the selection's file class is DesignDocument. OnExecute fetches the associated
 * design documents. It shows an error when there are none, takes the only one directly, or lets
 * the user pick one through SelectDrawing. In Vault Office the chosen drawing is shown in a view
 * window. Otherwise the latest version is fetched and handed to the shared OpenDRWCommand, and the
 * files that command reports as changed are then pushed into the explorer's change list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Autodesk.Connectivity.WebServices;
using Connectivity.Explorer.Document.Services;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Interfaces;
using Autodesk.DataManagement.Client.Framework.Vault.Library;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Results;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Connectivity.Application.VaultBase;
using IFolder = Autodesk.Connectivity.WebServices.Folder;
using File = Connectivity.Services.Document.File;
using FileIteration = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration;
using ConnectionManager = Connectivity.Application.VaultBase.ConnectionManager;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// OpenDrawingCommand.
    /// Command when user select a Inventor part file，click the OpenDrawing menu item wit Context Menu item,
    /// then could open all the drawings associated with this part.
    /// </summary>
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    public class OpenDrawingCommand : ExplorerCommand
    {     
        /// <summary>
        /// Specialised open command for drawings: it skips the version number check and narrows
        /// when the check-out prompt is offered.
        /// </summary>
        private class OpenDRWCommand : OpenCommand
        {
            /// <summary>
            /// Returning false turns off the base class's version number check, so the drawing
            /// opens whichever version was chosen without that check.
            /// </summary>
            protected override bool NeedToCheckVersionNumber()
            {
                return false;
            }

            /// <summary>
            /// Starts from the base decision and can only turn it off, never on: in Vault Office
            /// design documents are excluded, and in every edition the prompt also needs the
            /// current version to be the tip version of the tip revision.
            /// </summary>
            protected override bool NeedToShownCheckOutPromptDialog(FileVersion latestFv, FileVersion currentFv)
            {
                bool bshow = base.NeedToShownCheckOutPromptDialog(latestFv, currentFv);

                // For Vault Office, do not check out autodesk file.
                if (ExplorerApp.IsVaultOffice)
                {
                    // Outside Vault Office this line is skipped and the base decision stands for
                    // design documents too.
                    bshow = bshow && !ExplorerApp.IsDesiginDocument(latestFv.Name);
                }

                // An older version or revision therefore never triggers the check-out prompt, even
                // when the base logic would show it.
                return bshow && currentFv.RevisionInfo.IsTipVersionOfTipRevision;
            }
        }

        /// <summary>
        /// One instance is reused across executions; GetUpdateList is read right after Execute, so
        /// it reflects the most recent open only.
        /// </summary>
        private OpenDRWCommand m_openCommand = new OpenDRWCommand();

        /// <summary>Constructor.</summary>
        public OpenDrawingCommand() { }

        /// <summary>
        /// OnExecute
        /// </summary>
        /// <param name="context">the ExplorerCommandContext</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                // Multi-selection and empty selection both end the command silently, before any
                // server call.
                if (context.CurrentSelectionSet.Objects.Count != 1)
                    return;

                // Get the selected as fileVersion.
                var selected = CommandUtils.GetSingleSelectedFileVersion(context, true);
                if (selected == null)
                    return;

                FileVersion drwFileVersion = null;
                // The count picks the path: zero shows an error and stops, one opens directly, two
                // or more go through the selection dialog.
                List<FileVersion> associatedDrawingList = Open.GetAssociatedDesignDocuments(selected);
                if (associatedDrawingList.Count == 0)
                {
                    Library.ShowError(Resource.OpenDrawingNoFiles, Resource.openDrawingError);
                    return;
                }
                else if (associatedDrawingList.Count == 1)
                {
                    // Only one associated drawings.
                    // Open this drawing directly
                    drwFileVersion = associatedDrawingList[0];
                }
                else
                {
                    // Returns null when the user cancels or picks something that is not a file
                    // iteration.
                    drwFileVersion = SelectDrawing(associatedDrawingList);
                }
                // Covers a cancelled dialog, so no error is shown in that case.
                if (drwFileVersion == null)
                    return;

                // The folder is only passed to the open command in the non-Office branch below.
                Connectivity.Services.Document.Folder drwFolder = Connectivity.Common.Utilities.GetFolderForSelectedFile(context, drwFileVersion.File, true);

                // Vault Office views the chosen version in a window instead of opening it, so no
                // check-out or change-list update happens on that path.
                if (ExplorerApp.IsVaultOffice)
                {
                    // Add open file in view.
                    ViewInWindowCommand viewInWindowCommand = new ViewInWindowCommand(
                        new ViewModel.View(drwFileVersion));
                    viewInWindowCommand.ViewFileVersion();
                }
                else
                {
                    // Open the selected fileVersion.
                    List<Connectivity.Services.Document.File> files = new List<Connectivity.Services.Document.File>();
                    files.Add(drwFileVersion.File);
                    // Asks the server for the latest state of the drawing's file, so the open
                    // command can compare the latest version with the version that was selected.
                    files = RequestWrapper.GetLatestFilesRequestWrapper(files);
                    // A null or empty reply means the drawing could not be resolved, and the user
                    // gets an error instead of an exception.
                    if (files == null || files.Count == 0)
                    {
                        Library.ShowError(Resource.cannotOpenFile, Resource.openError);
                        return;
                    }

                    FileVersion latestVersionFile = files[0].FileVersion;
                    // The last argument is true only when the selected node is a file node rather
                    // than, for example, a file version node.
                    m_openCommand.Execute(context, latestVersionFile, drwFileVersion, drwFolder,
                        context.CurrentSelectionSet.Objects[0] is FileExplorerObject);

                    try
                    {
                        // Each file the open command changed is refreshed in the explorer; the
                        // argument true is passed with each update.
                        List<File> updateFiles = m_openCommand.GetUpdateList();
                        foreach (File file in updateFiles)
                        {
                            context.ChangeList.OnUpdate(new FileExplorerObject(file), true);
                        }
                    }
                    catch
                    {
                        // If refreshing individual items fails, the whole form is refreshed
                        // instead, so the error is not shown to the user.
                        ExplorerApp.Application.RefreshForm();
                    }
                }
            }
            catch (Exception e)
            {
                // Any other failure during execution is reported in an error dialog instead of
                // propagating.
                Library.ShowError(e);
            }
        }

        /// <summary>
        /// OnUpdate
        /// </summary>
        /// <param name="context">the ExplorerCommandContext</param>
        /// <param name="commandState">CommandState</param>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            //Always show this item in context menu.
            commandState.Visible = true;

            // Disable if there are not single selection.
            commandState.Enabled = false;
            // With zero or several selected objects the item stays visible but disabled.
            if (context != null && context.CurrentSelectionSet != null
                && context.CurrentSelectionSet.Objects != null
                && context.CurrentSelectionSet.Objects.Count == 1)
            {
                //the slected object could be an IEntity, not always a FileExplorerObject.
                //So, here need to check. Only show openAssociated in a vault FileVersion node.
                IExplorerObject wrappedEntity = context.CurrentSelectionSet.GetSingleSelection();

                // Initialize to an invalid state.
                Autodesk.Connectivity.WebServices.FileClassification fcVersion = Autodesk.Connectivity.WebServices.FileClassification.None;

                // A version node and a file node are both mapped to a file class; any other entity
                // keeps None.
                var selectedVersion = wrappedEntity as FileVersionExplorerObject;
                if (selectedVersion != null)
                {
                    fcVersion = selectedVersion.FileVersion.FileClass;
                }
                else
                {
                    var selectedFile = wrappedEntity as FileExplorerObject;
                    if (selectedFile != null)
                    {
                        fcVersion = selectedFile.File.FileVersion.FileClass;
                    }
                }

                // Neither drawing nor detailed description support associated drawing in VDS.
                bool enable = (fcVersion != Autodesk.Connectivity.WebServices.FileClassification.DesignDocument);

                // The item is disabled only when the class is DesignDocument; for example, a
                // selected drawing disables it, while a part or an unrecognised entity (None)
                // enables it.
                commandState.Enabled = enable;
            }
        }

        /// <summary>
        /// Open the Select entity dialog and let the user select the drawing.
        /// </summary>
        /// <param name="documentList"></param>
        /// <returns>A FileVersion representing the selected file.</returns>
        private FileVersion SelectDrawing(List<FileVersion> documentList)
        {
            // The SEARCHMASTER provider is registered only if absent, so repeated calls do not add
            // it twice.
            IEntityOperationProvider provider = EntityOperationRegistration.GetProvider("SEARCHMASTER");
            if (provider == null)
            {
                EntityOperationRegistration.AddProvider(new Document.Services.SearchMasterEntityProvider());
            }
            // Search entities are initialised before the dialog is configured.
            SearchEntity.InitializeSearchEntities();

            // Prepare the SelectEntitySettings object
            SelectEntitySettings selectDrawingSettings = new SelectEntitySettings();
            // Configures a single-select dialog where only FILE entities can be acted on, with no
            // folder view and revision options turned off; the persistence key keeps the dialog
            // options between uses.
            selectDrawingSettings.ActionableEntityClassIds.Add("FILE");
            selectDrawingSettings.ActionButtonEnablementRule = SelectEntitySettings.ActionButtonEnablementRules.None;
            selectDrawingSettings.ActionButtonNavigatesContainers = false;
            selectDrawingSettings.ClearTextBoxOnNonActionableEntity = false;
            selectDrawingSettings.DialogCaption = Resource.SelectDrawingDialogCaption;
            selectDrawingSettings.MultipleSelect = false;
            selectDrawingSettings.HelpContext = "ID_OPENDRAWINGFROMVAULT";
            selectDrawingSettings.PersistenceKey = "OpenAssociatedDrawingDialogOptions";
            selectDrawingSettings.ShowFolderView = false;
            selectDrawingSettings.ConfigureRevisions(false, false, false);

            String name = Resource.OpenDrawingDisplayName;
            Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection = ConnectionManager.Instance.Connection;
            SearchFolderMasterEntityImage entityImage = SearchFolderMasterEntityImage.AssociatedDrawing;
            var initialEntities = new List<IEntity>();
            // A virtual search folder holds the candidate drawings as child entities; it is both
            // the initial browse location and the only top-level entity, so navigation stays
            // within these candidates.
            var initialBrowseLocation = new SearchFolderMasterEntity(name, entityImage);
            initialEntities.Add(initialBrowseLocation);
            // Get the results for the matching file name.
            initialBrowseLocation.AddChildSearchFolders(documentList.Select(t => t.ConvertToVdfIEntity(connection)).ToList());

            // Set navigation path settings
            selectDrawingSettings.InitialBrowseLocation = initialBrowseLocation;
            var navPathSettings = new VaultNavigationPathSettings();
            navPathSettings.TopLevelEntities = initialEntities;
            selectDrawingSettings.NavigationPathSettings = navPathSettings;
            // The dialog runs modally on the current connection and returns null or an empty
            // selection when nothing is chosen.
            SelectEntityResults results = Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.SelectEntity(connection, selectDrawingSettings);

            if (results != null && results.SelectedEntities != null && results.SelectedEntities.Any())
            {
                // Only the first selected entity is used; anything that is not a FileIteration
                // yields null, just like a cancel.
                IEntity result = results.SelectedEntities.FirstOrDefault();
                if (result is FileIteration)
                    return new FileVersion(result as FileIteration);
            }
            return null;
        }
    }
}
