/*
 * Restores the files recorded by a Label. OnExecute passes the stored label to the static
 * RestoreLabel, which looks up the label's file paths and hands them to RestoreLabelUtil. It also
 * passes a comment built from the label name and the current connection's user ID, and returns the
 * restored file versions. While the restore runs, a multi-site sync provider built from the
 * command context is placed on VaultUtils. Afterwards the navigation control is refreshed and each
 * restored file is reported to the context's change list. If that UI work throws, the whole
 * explorer form is refreshed instead.
 */
using System;
using System.Collections.Generic;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Common.Vault.Interfaces;
namespace Connectivity.Explorer.Document
{
    public class RestoreLabelCommand : ExplorerCommand
    {
        /// <summary>
        /// Label to restore; it must be set before OnExecute runs, because RestoreLabel throws when
        /// given null.
        /// </summary>
        Label m_label;
        public Label Label
        {
            get { return m_label; }
            set { m_label = value; }
        }

        public RestoreLabelCommand()
        {
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);
            List<FileVersion> fileVersions = RestoreLabelCommand.RestoreLabel(m_label);
            // The provider lives in shared static state on VaultUtils, so it is reset as soon as
            // RestoreLabel returns.
            VaultUtils.CommandMultiSiteSyncProvider = null;

            // A null result ends the command without touching the UI.
            if (fileVersions == null)
            {
                return;
            }
            try
            {
                ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
                long[] fileIds = new long[fileVersions.Count];

                for (int i = 0; i < fileVersions.Count; i++)
                {
                    FileVersion fileVersion = fileVersions[i];

                    // signal a 'view update' to get the UI to update properly
                    context.ChangeList.OnUpdate(new FileExplorerObject(fileVersion.File), true);
                }
            }
            catch
            {
                ExplorerApp.Application.RefreshForm();
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = true;
        }

        public static List<FileVersion> RestoreLabel(Label label)
        {
            if (null == label)
            {
                // A null label is rejected with an exception carrying the resource message instead
                // of failing inside the path lookup.
                throw new Exception(Resource.restoreLabelErrorNoLabel);
            }

            List<FileVersion> fileVersions;
            List<FilePath> filePaths = RequestWrapper.GetFilePathsForLabelRequestWrapper(label);

            RestoreLabelUtil restoreLabelUtil = new RestoreLabelUtil();
            string comment = string.Format(Resource.labelRestoreComment, label.Name);

            fileVersions = restoreLabelUtil.Restore(filePaths, comment,
                                                    Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection.UserID);

            return fileVersions;
        }
    }
}
