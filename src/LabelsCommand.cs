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
        private ExplorerCommandContext m_context;

        public LabelsCommand() { }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // The sync provider is set for the whole dialog lifetime so that restore and
            // pack-and-go started from it use it; it is cleared afterwards.
            VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);
            // Kept so the form's event handlers can pass this same context to the sub-commands.
            m_context = context;
            using (var restoreForm = new LabelsForm())
            {
                restoreForm.RestoreLabelsEventHandler += labelsForm_RestoreLabelsEventHandler;
                restoreForm.PackAndGoLabelsEventHandler += labelsForm_PackAndGoLabelsEventHandler;
                restoreForm.ShowDialog();
            }
            VaultUtils.CommandMultiSiteSyncProvider = null;
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // With no connection object, Visible keeps whatever state it already had; Enabled is
            // always set.
            if (ConnectionManager.Instance.Connection != null)
            {
                commandState.Visible = ConnectionManager.Instance.Connection.IsConnected;
            }
            commandState.Enabled = true;
        }

        private void labelsForm_RestoreLabelsEventHandler(Label selectedLabel)
        {
            // Runs synchronously inside the dialog, while the sync provider is still set.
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
