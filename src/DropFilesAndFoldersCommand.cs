using Connectivity.Common.Utils;
using Connectivity.Explorer.Document.Utils;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Derived ExplorerCommand class that implements the Drag and Drop command for Files and Folders.
    /// </summary>
    public class DropFilesAndFoldersCommand : Connectivity.Explorer.Framework.ExplorerCommand
    {
        private string[] m_filesAndFolders = null;
        private DocFolder m_targetFolder = null;
        private bool m_bRefreshState = false;

        /// <summary>
        /// Constructor for DropFilesAndFoldersCommand.
        /// </summary>
        /// <param name="target">Folder the files and folders are dropped on.</param>
        /// <param name="filesAndFolders">Paths of the dropped files and folders.</param>
        public DropFilesAndFoldersCommand(DocFolder target, string[] filesAndFolders)
        {

            m_targetFolder = target;
            // Paths are expanded to full (long) names once, when the command is built, not when it
            // runs.
            m_filesAndFolders = LongPathFileUtil.GetFullFileAndFolderNames(filesAndFolders);
        }

        /// <summary>
        /// Executes the drop command.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                // The final true argument is passed along for drop-driven adds; all errors are
                // shown, not rethrown.
                AddFilesCommand.DoAddFilesOperation(context, m_targetFolder.Folder, m_filesAndFolders, true);
            }
            catch (System.Exception exception)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(exception);
            }
        }

        /// <summary>
        /// Sets the state of the command.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        /// <param name="commandState">Current state of the command(GRAYED, ENABLED or REMOVED).
        /// New state of the command is returned in this variable.</param>
        public override void OnUpdate(ExplorerCommandContext context, ref Connectivity.Explorer.Framework.ExplorerCommand.CommandState commandState)
        {
            // update the state only
            // Set command state to visible.
            commandState.Visible = true;
            // Always enabled; the drop target was fixed when the command was created.
            commandState.Enabled = true;
        }

        /// <summary>
        /// Never set to true in this class, so it always reads false here.
        /// </summary>
        public bool RefreshState
        {
            get { return m_bRefreshState; }
        }
    }
}
