/*
 * Shows the labels dialog and turns its restore and pack-and-go requests for a chosen label into
 * RestoreLabelCommand and PackAndGoLabelsCommand runs. Those runs share the context given to
 * OnExecute. A MultiSiteSyncProvider is installed as VaultUtils.CommandMultiSiteSyncProvider for
 * the time the dialog is open. Static helpers check whether a name can be given to a new label.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Common.Vault;
using Connectivity.Common.Vault.Interfaces;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Foundation;
using Connectivity.Foundation;
using Connectivity.Services.Document;
using Connectivity.Services.Job.Vault;
using ManualExecuteManager = Connectivity.Explorer.Framework.ManualExecuteManager;
using static Autodesk.Connectivity.WebServices.ACET;
using Label = Connectivity.Services.Document.Label;

namespace Connectivity.Explorer.Document
{
    [NavEnvironment(Type = typeof(DocFolder))]
    public class LabelsCommand : ExplorerCommand
    {
        /// <summary>
        /// Context of the latest OnExecute, kept because the dialog's handlers receive only the
        /// label yet must pass a context to the commands they start.
        /// </summary>
        private ExplorerCommandContext m_context;

        public LabelsCommand() { }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // Installed before the dialog opens, so it is in place while the dialog and any
            // command started from it run, and reset to null once the dialog closes.
            VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);
            m_context = context;
            using (var restoreForm = new LabelsForm())
            {
                // Handlers are attached before the blocking ShowDialog, so they fire only while
                // the form is open; using disposes the form afterwards.
                restoreForm.RestoreLabelsEventHandler += labelsForm_RestoreLabelsEventHandler;
                restoreForm.PackAndGoLabelsEventHandler += labelsForm_PackAndGoLabelsEventHandler;
                restoreForm.ShowDialog();
            }
            VaultUtils.CommandMultiSiteSyncProvider = null;
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // Visibility follows the connection state only when a connection exists; otherwise
            // Visible keeps its incoming value. Enabled is always set.
            if (ConnectionManager.Instance.Connection != null)
            {
                commandState.Visible = ConnectionManager.Instance.Connection.IsConnected;
            }
            commandState.Enabled = true;
        }

        /// <summary>
        /// The reason the name cannot be used for a new label, or null when it can: it is empty,
        /// holds a character a name may not hold, or another label already has it (compared
        /// without case). With showError the reason is also shown in a message box.
        /// </summary>
        public static string ValidateLabelNameAndGetErrorMessage(string labelName, bool showError)
        {
            string message = null;
            string caption = null;
            // Null is treated as empty and whitespace is trimmed, so "  " counts as empty and " A
            // " is checked as "A".
            string name = (labelName == null) ? string.Empty : labelName.Trim();
            if (name.Length == 0)
            {
                message = Resource.labelNameEmptyError;
                caption = Resource.invalidLabelNameCaption;
            }
            else if (name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                message = Resource.invalidChars;
                caption = Resource.invalidCharactersLabelNameCaption;
            }
            else
            {
                foreach (var label in RequestWrapper.GetAllLabelsRequestWrapper())
                {
                    // Ignores case, so "release" is rejected when "Release" exists; the loop stops
                    // at the first match.
                    if (string.Compare(label.Name, name, true) == 0)
                    {
                        message = Resource.labelNameError;
                        caption = Resource.labelNameExistsCaption;
                        break;
                    }
                }
            }

            // Only the first failing check is reported. showError adds just the message box, and
            // the message is returned either way.
            if (message != null && showError)
            {
                Connectivity.Common.CommonMessageBox.Show(message, caption);
            }
            return message;
        }

        /// <summary>
        /// True when the name can be used for a new label (see ValidateLabelNameAndGetErrorMessage).
        /// </summary>
        public static bool ValidateLabelName(string labelName, bool showError)
        {
            return ValidateLabelNameAndGetErrorMessage(labelName, showError) == null;
        }

        private void labelsForm_RestoreLabelsEventHandler(Label selectedLabel)
        {
            RestoreLabelCommand cmd = new RestoreLabelCommand();
            cmd.Label = selectedLabel;
            cmd.OnExecute(m_context);
        }

        private void labelsForm_PackAndGoLabelsEventHandler(Label selectedLabel)
        {
            PackAndGoLabelsCommand cmd = new PackAndGoLabelsCommand();
            cmd.SelectedLabel = selectedLabel;
            cmd.OnExecute(m_context);
        }
    }
}
