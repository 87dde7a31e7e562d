using System.Windows.Forms;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Command that opens the edit form for one label fixed at construction.
    /// </summary>
    public class EditLabelCommand : Connectivity.Explorer.Framework.ExplorerCommand
    {
        private Connectivity.Services.Document.Label m_label;

        /// <summary>
        /// Constructor for EditLabelCommand.
        /// </summary>
        /// <param name="labelToEdit">The label we will be editing.</param>
        public EditLabelCommand(Connectivity.Services.Document.Label labelToEdit)
        {
            m_label = labelToEdit;
        }

        /// <summary>
        /// Executes the edit label control.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            EditLabel(m_label);
        }

        /// <summary>
        /// Sets the state of the command.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        /// <param name="commandState">Current state of the command(GRAYED, ENABLED or REMOVED).
        /// New state of the command is returned in this variable.</param>
        public override void OnUpdate(ExplorerCommandContext context, ref Connectivity.Explorer.Framework.ExplorerCommand.CommandState commandState)
        {
            // With no navigation selection, the state passed in is left unchanged.
            if (context.NavSelectionSet == null) return;

            // Set command state to visible.
            commandState.Visible = true;
            commandState.Enabled = true;
        }

        /// <summary>
        /// Modal; the form is disposed once it closes, whatever the result.
        /// </summary>
        public static void EditLabel(Connectivity.Services.Document.Label label)
        {
            using (EditLabelForm form = new EditLabelForm(label))
            {
                form.ShowDialog();
            }
        }
    }
}
