using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Derived ExplorerCommand class that implements the CreateFolder command.
    /// </summary>
    public class CreateFolderCommand : Connectivity.Explorer.Framework.ExplorerCommand
    {
        /// <summary>
        /// Never assigned in this class, so it keeps its default value unless a derived class sets
        /// it; it is passed to AddFolder for both the validity check and the dialog model.
        /// </summary>
        protected FolderTypeToCreate m_createType;
        protected bool m_operateOnNavTreeOnly = false;

        /// <summary>
        /// Constructor for CreateFolderCommand
        /// </summary>
        public CreateFolderCommand()
        {
        }

        /// <summary>
        /// Constructor for CreateFolderCommand with parameters.
        /// </summary>
        /// <param name="param"></param>
        public CreateFolderCommand(string param)
        {
            // A missing or unparsable parameter leaves the command working on any context, because
            // m_operateOnNavTreeOnly stays false.
            bool bValue = false;
            if (bool.TryParse(param, out bValue))
            {
                m_operateOnNavTreeOnly = bValue;
            }
        }

        /// <summary>
        /// Executes the add folder control.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            // Works from the navigation selection, not the view selection, so the folder created
            // is the one shown in the tree.
            DocFolder selectedFolder = AddFolder.GetSelectedDocFolder(context.NavSelectionSet);
            // With no folder selected the dialog is never shown.
            if (selectedFolder == null) return;

            AddFolder model = new AddFolder(selectedFolder, m_createType);
            using (CreateFolderForm dlg = new CreateFolderForm(model.CreatingLibrary))
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) model.Create(dlg.Folder);
            }
        }

        /// <summary>
        /// Sets the Create Folder menu item state (GRAYED/ENABLED/REMOVED).
        /// </summary>
        /// <param name="context">The ExplorerCommandContext context.</param>
        /// <param name="commandState">ref ExplorerCommand.CommandState object.</param>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            // Set to visible
            commandState.Visible = (context.NavSelectionSet != null);
            // Starts disabled, so every early return below leaves the command grayed (or hidden,
            // where Visible is cleared).
            commandState.Enabled = false;

            // The "ActiveExplorerTreeViewNode" key is present only when the request comes from the
            // navigation tree; tree-only instances are hidden everywhere else.
            if (m_operateOnNavTreeOnly && !context.DynamicContext.ContainsKey("ActiveExplorerTreeViewNode"))
            {
                // hide if the command is only for tree, and the contet is not from nav tree.
                commandState.Visible = false;
                return;
            }

            DocFolder selectedFolder = AddFolder.GetSelectedDocFolder(context.NavSelectionSet);
            if (selectedFolder == null) return;
            // Visible but grayed when the folder cannot take the requested folder type.
            if (!AddFolder.IsValidCreationContext(selectedFolder, m_createType)) return;

            // Enable 
            commandState.Enabled = true;
        }
    }
}
