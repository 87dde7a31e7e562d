using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

using Autodesk.DataManagement.Client.Framework.Forms;

using System.Collections.Generic;
using Connectivity.Common;
using Connectivity.Common.Telemetry;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This class represents the share view operation, 
    /// which involves generating SDK artifacts and 
    /// copying source files to the CIP staging area. 
    /// The operation is kicked off from Vault Explorer.
    /// </summary>
    public class ShareViewCommand : ExplorerCommand
    {
        /// <summary>
        /// The file version to be shared (and the containing file version history for packaging).
        /// </summary>
        private FileVersion m_specifiedFileVersion;

        /// <summary>
        /// Contains all the state that will be shared between the GUI thread and the worker thread.
        /// </summary>
        private Connectivity.Explorer.Document.ViewModel.ShareView m_viewModel;

        /// <summary>
        /// Runs the share view operation.
        /// </summary>
        /// <param name="context">The command context.</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            if (context != null && context.CurrentSelectionSet != null)
            {
                // The selected version may be replaced below by the refreshed latest version.
                m_specifiedFileVersion = CommandUtils.GetSingleSelectedFileVersion(context, true);
                List<File> files = CommandUtils.RefreshFileListFromSelectionSet(context.CurrentSelectionSet);
                
                // An empty refresh means the selected items are gone from the vault, so the user
                // is told and nothing is shared.
                if (files == null || files.Count == 0)
                {
                    Library.ShowError(Document.Resource.itemsLostFromSelectionSet, Document.Resource.errorDlgTitle);
                    return;
                }

                FileVersion latest = files[0].FileVersion;

                // Selecting a file, or selecting a version that matches the latest number, uses
                // the freshly read latest version, so newer data is shared.
                if (m_specifiedFileVersion.VersionNumber == latest.VersionNumber || context.CurrentSelectionSet.Objects[0] is FileExplorerObject)
                {
                    m_specifiedFileVersion = latest;
                }
                
                m_viewModel = new ShareView(m_specifiedFileVersion);

                if (!ShareView.IsFileFormatSupported(m_specifiedFileVersion.EntityName) || m_viewModel.Context == null)
                {
                    Library.ShowError(Document.Resource.ShareViewFileFormatUnsupportedError, Document.Resource.ShareViewFeatureName, Document.Resource.ShareViewHelpTopicToShareAView, "ID_SHAREVIEWFILETYPES");
                    m_viewModel.CIPAddAttributes("helpId", "ID_SHAREVIEWFILETYPES");
                    return;
                }

                // The cache is cleared so the enabled check reads the current setting and not a
                // stale cached value.
                CollaborateOptionsCache.ClearCache();
                if (CollaborateOptionsCache.Instance.SharedViewsEnabled == false)
                {
                    // Hide the shared views panel if it is visible while the feature has been disabled
                    if (Connectivity.Explorer.Framework.DockPanelUtils.IsPanelVisible(SharedViewsVisibilityCommand.DockPanelId))
                    {
                        Connectivity.Explorer.Framework.DockPanelUtils.HidePanel(SharedViewsVisibilityCommand.DockPanelId);
                    }
                    Library.ShowError(Resource.SharedViewsDisabledError, Resource.ShareViewFeatureName);
                    return;
                }

                m_viewModel.MultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);
                ShareDesignManager shareDesignManager = new ShareDesignManager(m_viewModel);
                bool completed = shareDesignManager.ShareView();
                m_viewModel.CIPAddAttributes("Completion", completed.ToString());
                m_viewModel.RecordCustomWaypoint();
            }
        }

        /// <summary>
        /// Refreshes the share view button's enabled/disabled status.
        /// </summary>
        /// <param name="context">The command context.</param>
        /// <param name="commandState">The button data.</param>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = false;
            commandState.Enabled = false;
            if (ExplorerApp.IsVaultOffice)
            {
                return;
            }
            commandState.Visible = true;
            Connectivity.Services.Document.FileVersion selectedFv = CommandUtils.GetSingleSelectedFileVersion(context, true);
            // Enabled only for a single version at or above the highest checked-in version number,
            // and only while shared views are enabled.
            commandState.Enabled = selectedFv != null && selectedFv.VersionNumber >= selectedFv.File.MaxCheckedInVersionNumber && CollaborateOptionsCache.Instance.SharedViewsEnabled;
        }
    }
}
