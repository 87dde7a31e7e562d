/*
 * Lets the user download the latest versions of everything under a selected vault folder.
 * OnExecute may first warn when the folder is the vault root, then shows a form for picking files.
 * It then fills in each picked file's local status and downloads the files through a shared
 * download helper, with DoFileDownload called for each file. OnUpdate shows the command only when
 * a single document folder is selected in the navigator.
 */
using System.Collections;
using System.Windows.Forms;

using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using static Connectivity.Services.Document.File;
using Connectivity.Utilities;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Document.Utilities;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// The GetEntireFolderCommand class implements <see cref="Connectivity.Explorer.Framework.ExplorerCommand">ExplorerCommand</see>
	/// to display the Get Entire Folder form to allow users to select the latest versions of all
	/// child files and folders for the selected item in the navigator. The
	/// files are then downloaded to the user's working folder.
	/// 
	/// This command only handles folders.
	/// </summary>
	public class GetEntireFolderCommand : ExplorerCommand
	{
        /// <summary>Warning form preference setting for getting the root folder</summary>
        private const string m_showWarningDialogRegKey = "Show Get Root Folder Warning";
        /// <summary>Command context for the command</summary>
        private ExplorerCommandContext m_context;
        /// <summary>
        /// Download settings shared by every DoFileDownload call in a run. Their stored responses
        /// are reset at the start of each run.
        /// </summary>
        private DownloadSettings m_settings = new DownloadSettings(false,"downloadFileVersionCheckedOutFile", "getLatestConfirmReplaceNewer");

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public GetEntireFolderCommand() : base()
		{
		}
		#endregion
		#region ExplorerCommand overrides

        /// <summary>Override to provide code for the command</summary>
        /// <param name="context"><c>ExplorerCommandContext</c></param>
		public override void OnExecute(ExplorerCommandContext context)
		{
            m_context = context;
            GlobalPreferences gp = ExplorerApp.GlobalPreferences;
            // The preference defaults to true, so the root warning is checked until the user opts
            // out.
            bool showWarning = gp.Get(VaultUtils.DialogSettingsKey(), m_showWarningDialogRegKey, true);
            if (showWarning)
            {
                Connectivity.Services.Document.Folder topFolder = context.NavSelectionSet.GetSingleSelection(typeof(DocFolder)) as Connectivity.Services.Document.Folder;
                // This early return applies only while the warning is enabled. With the warning
                // off, a non-folder selection still reaches the form below.
                if (null == topFolder) { return; }

                if (topFolder.Id == Folders.GetRootFolder().Id)
                {
                    AddFilesWarningForm warningForm = new AddFilesWarningForm();
                    warningForm.Message = ResourceUtil.GetString("getRootFolderWarning");
                    System.Windows.Forms.DialogResult dr = warningForm.ShowDialog();
                    // The inverse of the checkbox is saved whatever the user answers. Ticking the
                    // box and then declining still turns the warning off next time.
                    gp.Set(VaultUtils.DialogSettingsKey(), m_showWarningDialogRegKey, !warningForm.DontShowAgain);
                    if (dr != DialogResult.Yes) { return; }
                }
            }

            Connectivity.Services.Document.Folder afolder = null;
            ExplorerSelectionSet ess = context.NavSelectionSet;
            // The form gets a folder only when exactly one navigator object is selected and it is
            // a Folder. Otherwise it gets null.
            if (ess != null && ess.Objects.Count == 1)
            {
                afolder = ess.Objects[0] as Connectivity.Services.Document.Folder;
            }

                GetEntireFolderForm form = new GetEntireFolderForm(afolder);
                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                {
                    ArrayList files = form.SelectedFiles;
                    form.Dispose();
                    form = null;
                    // Cancelling is not the only way to end here: OK with nothing selected also
                    // stops before any download.
                    if (files == null || files.Count == 0) { return; }
                    EnhancedHierarchyItem.FillInLocalFileStatus(files);

                    // The sync provider is held in a static slot on VaultUtils only for the length
                    // of the download pass. DoFileDownload reads it from there.
                    VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, false);
                    m_settings.ResetResponses();
                    EnhancedHierarchyItem.DownloadDirCreationHelper(files, new EnhancedHierarchyItemDownloadDelegate(this.DoFileDownload));
                    VaultUtils.CommandMultiSiteSyncProvider = null;

                    try
                    {
                        // Each downloaded item is reported to the change list so that views
                        // showing it update. If any report throws, the whole application form is
                        // refreshed instead.
                        foreach (EnhancedHierarchyItem item in files)
                            context.ChangeList.OnUpdate(item.File as IExplorerObject, true);
                    }
                    catch
                    {
                        Connectivity.Explorer.Framework.ExplorerApp.Application.RefreshForm();
                    }
                }
                else
                {
                    form.Dispose();
                }            
            return;
		}

        private bool DoFileDownload(EnhancedHierarchyItem ehi)
        {
            // Called once per file by DownloadDirCreationHelper. Its return value comes straight
            // from DownloadFileVersion.
            return EnhancedHierarchyItem.DownloadFileVersion(ehi, m_settings, VaultUtils.CommandMultiSiteSyncProvider);
        }

        /// <summary>Decide whether the command should be enabled for the folder
        /// <see cref="Connectivity.Explorer.Framework.ExplorerCommand.CommandState">state</see>.</summary>
        /// <param name="context"><c>ExplorerCommandContext</c>Current command context</param>
        /// <param name="commandState"><c>CommandState</c> Specify enabled/disabled</param>
		public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
		{
            // Without a single document-folder selection the state is left untouched, so the
            // command stays as the caller set it.
            if (context.NavSelectionSet == null || context.NavSelectionSet.GetSingleSelection(typeof(DocFolder)) == null)
                return;
            commandState.Visible = true;

            ExplorerSelectionSet ess = context.NavSelectionSet;
            if (ess != null && ess.Objects.Count == 1)
            {
                // This is enabled only when exactly one object is selected and it is a Folder.
                commandState.Enabled = (ess.Objects[0] is Connectivity.Services.Document.Folder);
            }
		}
		#endregion
	}
}
