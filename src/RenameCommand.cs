/*
 * Renames the selected files through a four-page wizard that shares one RenameData model.
 * OnExecute drops duplicate masters, refreshes the selection, sets a multi-site sync provider for
 * the run and builds the model; the wizard's load pre-check then initializes that model and shows
 * any restrictions. After the wizard closes, each file reached through the model's relations is
 * reported to the change list once. The sync provider is then cleared, and reference-id migration
 * is requested for the parents the model collected.
 */
using System;
using System.Collections.Generic;

using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Services.Job;
using Connectivity.Request.Document;
using System.Windows.Forms;
using System.Collections;
using System.Linq;

using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document
{
    #region Command Object
    [AssociatedObjectType(typeof(FileExplorerObject))]
    [AssociatedObjectType(typeof(FileVersionExplorerObject))]
    [AssociatedObjectType(typeof(CustomEntityExplorerObject), AppliesToPreviewViewOnly = true)]
    public class RenameCommand : ExplorerCommand
    {
        #region Fields
        /// <summary>
        /// Both fields are assigned in OnExecute before the wizard opens and are read by
        /// wizard_LoadPreCheck; m_renameData is reset to null once cleanup finishes.
        /// </summary>
        private RenameData m_renameData = null;
        private ExplorerSelectionSet m_selectionSet = null;
        #endregion

        public RenameCommand()
        {
            this.UsesNavContainment = true;
        }
        #region Overrides
        public override void OnExecute(ExplorerCommandContext context)
        {
            PerformanceLoggingUtil.LogPerformanceMessage("RenameCommand_OnExecute_Start");
            
            // check that there's at least something to operate on
            if (context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects == null || context.CurrentSelectionSet.Objects.Count < 1)
                return;

            #region Purge selection list of file versions for the same files
            {
                // Reduces the selection to one entry per file master before the counts below are
                // compared.
                CommandUtils.RemoveDuplicateFileMastersFromFileVersionSelectionSet(context.CurrentSelectionSet);
                
            }
            #endregion

            #region Gather Selection List (current and latest versions)
            {
                m_selectionSet = context.CurrentSelectionSet;
                List<Connectivity.Services.Document.FileVersion> selection = CommandUtils.RefreshFileVersionListFromSelectionSet(m_selectionSet);

                // Any object that fails to refresh makes the counts differ, for example three
                // selected objects yielding two versions. The command then stops with an error
                // instead of renaming a partial set.
                if (m_selectionSet == null || (m_selectionSet.Objects.Count != selection.Count))
                {
                    Library.ShowError(Resource.itemsLostFromSelectionSet, Resource.errorDlgTitle);
                    return;
                }
                RequestWrapper.ClearInventorProjectFileCacheWrapper();
                // This provider is a static setting on VaultUtils that stays in place for the
                // whole wizard and is cleared during cleanup.
                VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);

                m_renameData = new RenameData(selection);
            }
            #endregion

            #region Rename Wizard
            ThemedWizardDialog wizard = new ThemedWizardDialog();
            // The handler runs when the wizard loads and needs m_selectionSet and m_renameData,
            // which is why both are set above.
            wizard.LoadPreCheck += wizard_LoadPreCheck;
            wizard.HelpKey = "ID_renamefiles.htm";
            wizard.DataModel = m_renameData;
            wizard.WizardName = Resource.renameTitle;
            wizard.AddPage(Resource.renameWizardPhaseOne, typeof(RenameWizardSpecifyFiles));
            wizard.AddPage(Resource.renameWizardPhaseTwo, typeof(RenameWizardRelatedFiles));
            wizard.AddPage(Resource.renameWizardPhaseThree, typeof(RenameWizardGenerateName));
            wizard.AddPage(Resource.renameWizardPhaseFour, typeof(RenameWizardViewResults));
            wizard.ShowDialog();
            #endregion


            #region Cleanup of resources
            {
                // Runs after ShowDialog returns, whatever the dialog result was.
                m_renameData.ClearReservedFiles();
                List<Connectivity.Services.Document.File> updatedFiles = new List<Connectivity.Services.Document.File>();
                foreach (List<PluginOperationNode> nodeList in m_renameData.Relations)
                {
                    foreach (PluginOperationNode node in nodeList)
                    {
                        Connectivity.Services.Document.File renamedFile = node.FileVersion.File;
                        // A file can appear in several relation lists; updatedFiles ensures each
                        // one is reported only once.
                        if (updatedFiles.Contains(renamedFile) == false)
                        {
                            bool isReserved = true;
                            // A file is reported as not reserved only when a rename failed and the
                            // file is checked out; every other file is reported as reserved.
                            if (m_renameData.RenameFailureOccured && renamedFile.CheckedOut == true)
                            {
                                isReserved = false;
                            }
                            // The file is reported as an addition before the update for the same
                            // object.
                            context.ChangeList.OnAddition(new FileExplorerObject(renamedFile), null);
                            context.ChangeList.OnUpdate(new FileExplorerObject(renamedFile), isReserved);
                            updatedFiles.Add(renamedFile);
                        }
                    }
                }
                VaultUtils.CommandMultiSiteSyncProvider = null;

                // The wizard is not in a using block, so it is disposed here, before reference
                // migration is requested for the parents the model gathered.
                wizard.Dispose();
                MigrateRefIdsManager.RequestMigrateRefIds(m_renameData.ParentsNeedingUpdateReferences);
                m_renameData = null;
            }
            #endregion
        }

        /// <summary>
        /// Always visible. Enabled only when the first object is not a DocFolder and every selected
        /// object is a file or file version, so a custom entity in the selection leaves it
        /// disabled.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = false;

            // the target of command must be a valid object, and not be a Root folder
            if (context.CurrentSelectionSet != null && context.CurrentSelectionSet.Objects.Count > 0 &&
               ((context.CurrentSelectionSet.Objects[0]) is DocFolder == false))
            {
                commandState.Enabled = true;
                foreach (IExplorerObject explorerObject in context.CurrentSelectionSet.Objects)
                {
                    if (((!(explorerObject is FileExplorerObject)) && (!(explorerObject is FileVersionExplorerObject))))
                    {
                        commandState.Enabled = false;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns false when there is no selection or the user answers Cancel or No to the
        /// restrictions dialog; otherwise returns true.
        /// </summary>
        private bool wizard_LoadPreCheck(object sender, EventArgs e)
        {
            if (m_selectionSet == null)
                return false;

            // Check for Restrictions
            int numUnrestrictedFiles, numFilesInSelectionSet;
            // Initialize returns the restriction list and, through its out values, how many files
            // were selected and how many are unrestricted.
            ArrayList restrictedFilesRenameData = m_renameData.Initialize(out numFilesInSelectionSet, out numUnrestrictedFiles);
            if (restrictedFilesRenameData.Count > 0)    // restrictions apply
            {
                string title = Resource.renameRestrictionTitle;

                RestrictionsDialog.IRestrictionReasonPair myFirst = restrictedFilesRenameData[0] as RestrictionsDialog.IRestrictionReasonPair;
                string infoDoubleSelection = string.Format(Resource.renameFileRestrictionInfo, myFirst.Restriction);
                string infoSingleSelection = Resource.renameFileRestrictionInfoPlural;
                string warning = Resource.renameFileRestrictionWarning;
                string listing = Resource.renameFileRestrictionListing;
                string complexInfo = String.Format(Resource.renameRestrictionInfo, numUnrestrictedFiles, numFilesInSelectionSet);
                string complexQuestion = Resource.renameRestrictionQuestion;

                RestrictionsDialog restrictForm = RestrictionUtil.BuildRestrictionsForm(restrictedFilesRenameData, title, infoDoubleSelection, infoSingleSelection, warning, listing);
                restrictForm.ItemsDisplay = restrictedFilesRenameData.Count > 1;

                // When some files are restricted, for example 2 unrestricted of 5, the dialog
                // becomes a single-type OK dialog whose message is formatted with 2 and 5.
                if (numUnrestrictedFiles < numFilesInSelectionSet)
                {
                    restrictForm.Type = RestrictionsDialog.DialogType.Single;
                    restrictForm.Buttons = RestrictionsDialog.ButtonConfiguration.Ok;
                    restrictForm.SetMessagesExplicit(title, complexInfo, complexQuestion, string.Empty);
                }

                DialogResult result = restrictForm.ShowDialog();
                if (result == DialogResult.Cancel || result == DialogResult.No)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
    #endregion
}
