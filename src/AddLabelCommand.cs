/*
 * Opens the label editor for a selected document folder, falling back to the vault root folder
 * when no folder is selected.
 */
using System.Windows.Forms;

using Autodesk.Connectivity.Extensibility.Framework;

using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    public class AddLabelCommand : ExplorerCommand
    {

        public AddLabelCommand() { }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // A missing selection, or a DocFolder without a Folder, falls back to the root folder
            // from RequestWrapper.
            DocFolder selection = context.CurrentSelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;
            if (selection == null || selection.Folder == null)
            {
                selection = new DocFolder(RequestWrapper.GetRootFolderRequestWrapper());
            }
            AddLabel(selection.Folder);
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            //By default the 'Add Labels' command is disabled and invisible.
            commandState.Visible = false;
            commandState.Enabled = false;
            if (null == context.CurrentSelectionSet)
                return;

            DocFolder selection = context.CurrentSelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;

            // Visibility and enablement follow the same test: GetSingleSelection must yield a
            // DocFolder.
            commandState.Visible = selection != null;
            commandState.Enabled = selection != null;
        }

        public static void AddLabel(Folder selectedFolder)
        {
            // The using block disposes the editor after its modal dialog closes.
            using (EditLabelForm efl = new EditLabelForm(selectedFolder))
            {
                efl.ShowDialog();
            }
        }
    }
}
