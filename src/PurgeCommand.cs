/*
 * Purges old versions of the selected files through a wizard, then reports the results to the
 * explorer's change list. Selected objects are grouped by master id. Cloaked files are collected
 * as restrictions the user may cancel on, and the remaining versions go to a Purge data model that
 * also drives the wizard pages. The wizard opens only when that model reports purge permissions.
 * After it closes, each successfully purged version is reported as removed, and each affected file
 * is refreshed once to its latest version and reported as updated.
 */
using System;
using System.Collections.Generic;

using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Explorer.Document.ViewModel;
using Autodesk.DataManagement.Client.Framework.Forms;
using System.Collections;
using System.Windows.Forms;
using Connectivity.Services.Document.Purge;

namespace Connectivity.Explorer.Document
{
    #region Command Object
    [AssociatedObjectType(typeof (FileExplorerObject))]
    [AssociatedObjectType(typeof(FileVersionExplorerObject))]
    public class PurgeCommand : ExplorerCommand
    {
        #region Overrides
        public PurgeCommand()
        {
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            Purge purgeDataComponent = new Purge();
            #region Component Initialization/Declaration
            
            // Set by GetFileversionsToMasterID; when true, the wizard uses the shorter two-page
            // sequence.
            bool bPurgeMinorVersions = false;
            // Maps each file master id to its selected versions; replaced by the grouping result
            // whenever there is a selection.
            Dictionary<long, List<Connectivity.Services.Document.FileVersion>> fileversionsMasterIDTable = new Dictionary<long, List<Connectivity.Services.Document.FileVersion>>();
            HashSet<Connectivity.Services.Document.FileVersion> fileversionsToPurge = null;
            // Holds restriction/reason pairs for the restrictions dialog, one per cloaked file.
            ArrayList restrictedFilesFV = new ArrayList();

            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
            if (selectionSet != null && selectionSet.Objects.Count >= 1)
            {
                fileversionsToPurge = new HashSet<Connectivity.Services.Document.FileVersion>();

                fileversionsMasterIDTable = purgeDataComponent.GetFileversionsToMasterID(selectionSet.Objects, out bPurgeMinorVersions);
                // Files are refreshed from the server so the Cloaked flag reflects current access.
                // Each refreshed file's master id picks its versions from the grouping table.
                List<Connectivity.Services.Document.File> files = CommandUtils.RefreshFileListFromSelectionSet(selectionSet);
                foreach (Connectivity.Services.Document.File file in files)
                {
                    if (file.Cloaked)
                    {
                        RestrictionsDialog.RestrictionReasonPair rrp = new RestrictionsDialog.RestrictionReasonPair(Resource.cloakedFile, Resource.fileIsInaccessible);
                        restrictedFilesFV.Add(rrp);
                    }
                    else
                    {
                        // Merging into a HashSet keeps a version only once, even if it arrives
                        // through more than one file.
                        fileversionsToPurge.UnionWith(fileversionsMasterIDTable[file.MasterId]);
                    }
                }

                if (restrictedFilesFV.Count > 0)
                {
                    // Example: one cloaked file out of four selected objects formats the complex
                    // message with 1 and 4.
                    int numItems = context.CurrentSelectionSet.Objects.Count;
                    string title = Resource.purgeRestrictionTitle;
                    string doubleSubject = string.Format(Resource.purgeRestrictionInfo, (restrictedFilesFV[0] as RestrictionsDialog.IRestrictionReasonPair).Restriction);
                    string singleSubject = Resource.purgeRestrictionInfoPlural;
                    string warning = Resource.purgeRestrictionWarning;
                    string listing = Resource.purgeRestrictionListing;
                    string complexInfo = string.Format(Resource.purgeRestrictionInfoComplex, restrictedFilesFV.Count, numItems);
                    string complexQuestion = Resource.purgeRestrictionQuestion;

                    using (RestrictionsDialog dlg = RestrictionUtil.BuildRestrictionsFormExt(restrictedFilesFV, title, doubleSubject, singleSubject, warning, listing, complexInfo, complexQuestion, numItems))
                    {
                        // The item list is shown only when more than one restriction exists.
                        dlg.ItemsDisplay = restrictedFilesFV.Count > 1;
                        DialogResult result = dlg.ShowDialog();
                        // Cancel or No abandons the purge before the permission check or wizard
                        // runs.
                        if (result == DialogResult.Cancel || result == DialogResult.No)
                            return;
                    }
                }

                if (bPurgeMinorVersions)
                {
                    purgeDataComponent.PurgeVersions = true;
                }

                Connectivity.Services.Document.FileVersion[] versionsSelection = new List<Connectivity.Services.Document.FileVersion>(fileversionsToPurge).ToArray();
                purgeDataComponent.AddFileVersionsToSelectionSet(versionsSelection);
            }
            #endregion

            // Without purge permissions the command ends here, after any restrictions dialog has
            // already been shown.
            if (!purgeDataComponent.HasPurgePermissions())
                return;
            // The root folder serves as the parent for every removal reported below.
            DocFolder docFolder = new DocFolder(purgeDataComponent.GetRootFolder());

            #region Purge Wizard
            using (ThemedWizardDialog wizard = new ThemedWizardDialog())
            {
                wizard.HelpKey = "ID_exppurgeref.htm";
                wizard.DataModel = purgeDataComponent;

                wizard.Text = Resource.purgeWizardTitle;
                // With PurgeVersions set, the file and version selection pages are skipped, and
                // restrictions are updated before the wizard is shown.
                if (purgeDataComponent.PurgeVersions)
                {
                    wizard.AddPage(Resource.purgeWizardSpecifyRestrictedFileVersions, typeof(PurgeWizardRestrictions));
                    wizard.AddPage(Resource.purgeWizardSpecifyViewResults, typeof(PurgeWizardResults));
                    purgeDataComponent.UpdateFilePurgeRestrictions();
                }
                else
                {
                    wizard.AddPage(Resource.purgeWizardSpecifyFiles, typeof(PurgeWizardFileSelection));
                    wizard.AddPage(Resource.purgeWizardSpecifyVersions, typeof(PurgeWizardVersionSelection));
                    wizard.AddPage(Resource.purgeWizardSpecifyRestrictedFileVersions, typeof(PurgeWizardRestrictions));
                    wizard.AddPage(Resource.purgeWizardSpecifyViewResults, typeof(PurgeWizardResults));
                }
                wizard.ShowDialog();
            }
            #endregion

            #region Update Change List
            // Only a non-null status collection leads to change list updates. Null entries,
            // entries without a file and unsuccessful purges are skipped.
            if (purgeDataComponent.PurgeStatusCollection != null)
            {
                Dictionary<long, Connectivity.Services.Document.File> prunedFiles = new Dictionary<long, Connectivity.Services.Document.File>();

                foreach (Connectivity.Services.Document.Purge.Status purgeStatus in purgeDataComponent.PurgeStatusCollection)
                {
                    if (purgeStatus != null && purgeStatus.File != null && purgeStatus.SuccessfullyPurged)
                    {
                        context.ChangeList.OnRemoval(new FileVersionExplorerObject(purgeStatus.File.FileVersion), docFolder);
                        // Keying by master id means a file with, say, three purged versions gets
                        // three removals but only one refresh.
                        if (!prunedFiles.ContainsKey(purgeStatus.File.MasterId))
                        {
                            prunedFiles.Add(purgeStatus.File.MasterId, purgeStatus.File);
                        }
                    }
                }

                List<Connectivity.Services.Document.File> updateList = new List<Connectivity.Services.Document.File>(prunedFiles.Values);
                try
                {
                    if (updateList.Count > 0)
                    {
                        // The latest versions are fetched once for all affected files and each is
                        // reported as an update flagged Purged.
                        List<Connectivity.Services.Document.File> latestFiles= RequestWrapper.GetLatestFilesRequestWrapper(updateList, true);
                        foreach (var updateFile in latestFiles)
                        {
                            FileExplorerObject new_object = new FileExplorerObject(updateFile) { Purged = true };
                            context.ChangeList.OnUpdate(new_object, true);
                        }
                    }
                }
                catch { }
            }
            #endregion
        }

        /// <summary>
        /// The command stays hidden unless the selection is non-empty and contains no objects that
        /// CommandUtils deems invalid.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = false;
            commandState.Enabled = false;

            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
            if (selectionSet == null || selectionSet.Objects.Count == 0)
                return;

            if (CommandUtils.HasInvalidObjsInSelectionList(context))
                return;

            commandState.Visible = true;
            commandState.Enabled = true;
        }

        #endregion
    }
    #endregion
}
