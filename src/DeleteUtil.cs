using System.Collections;
using Connectivity.Application.VaultBase;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Utility class for Delete.
    /// </summary>
    public class DeleteUtil
    {
        /// <summary>
        /// Permission id for overriding delete restrictions.
        /// </summary>
        public const long DELETE_OVERRIDE = 13L;

        /// <summary>
        /// Prompt delete confirmation dialog.
        /// </summary>
        /// <param name="selections">ArrayList of selections</param>
        /// <returns>true if confirmed.</returns>
        public static bool IsConfirmed(ArrayList selections)
        {
            // Controls which wording the confirmation dialog uses; it depends on the server's
            // trash bin setting.
            bool usesTrashBin = GetTrashBinEnabled();

            using (DeleteConfirmForm confirmDlg = new DeleteConfirmForm(selections, usesTrashBin))
            {
                return (confirmDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK);
            }
        }

        /// <summary>
        /// Prompt delete confirmation with the permanent delete.
        /// </summary>
        /// <param name="selections">ArrayList of selections</param>
        /// <returns>true if confirmed.</returns>
        public static bool ConfirmPermanentDelete(ArrayList selections)
        {
            // Passing false for the trash bin makes the dialog present the delete as permanent,
            // whatever the server setting is.
            using (DeleteConfirmForm confirmDlg = new DeleteConfirmForm(selections, false))
            {
                return (confirmDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK);
            }
        }

        /// <summary>
        /// Returns whether the trash bin is enabled on the server.
        /// </summary>
        /// <returns></returns>
        private static bool GetTrashBinEnabled()
        {
            // Only Professional and Office ask the server; every other edition is treated as
            // having no trash bin.
            if (ExplorerApp.IsVaultProfessional || ExplorerApp.IsVaultOffice)
            {
                Connection connection = ConnectionManager.Instance.Connection;
                // With no connection or service, the result is false (no trash bin) instead of an
                // exception.
                return connection?.WebServiceManager?.DocumentService?.GetTrashBinEnabled() ?? false;
            }

            return false;
        }

        /// <summary>
        /// Return true if it's trash bin
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static bool IsItTrashBin(ExplorerCommandContext context)
        {
            Connectivity.Explorer.Framework.ExplorerPanel panel = context.ActiveControl as Connectivity.Explorer.Framework.ExplorerPanel;
            // True only when the active control is an explorer panel showing the trash bin view.
            return (panel != null && (panel.ExplorerControl is TrashBinMasterControl));
        }
    }
}
