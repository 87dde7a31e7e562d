using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Enums;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using File = Connectivity.Services.Document.File;
using FileVersion = Connectivity.Services.Document.FileVersion;
using Folder = Connectivity.Services.Document.Folder;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Opens a file version in its application: checks the restrictions, offers to check the
    /// file out when that makes sense, downloads it with what it uses, and hands it to the
    /// file's open handler. The files touched are kept for the explorer to refresh.
    /// </summary>
    public class OpenCommand : ExplorerCommand
    {
        private List<File> m_updateList = new List<File>();

        /// <summary>
        /// Whether an open of an older version must be refused; derived commands that open
        /// whichever version they are given say no.
        /// </summary>
        protected virtual bool NeedToCheckVersionNumber()
        {
            return true;
        }

        /// <summary>
        /// Whether to ask the user to check the file out before opening: only when it is not
        /// checked out yet, the dialog is not suppressed, and the version opened is the latest.
        /// </summary>
        protected virtual bool NeedToShownCheckOutPromptDialog(FileVersion latestFv, FileVersion currentFv)
        {
            if (latestFv == null || currentFv == null)
                return false;
            if (latestFv.File.CheckedOut || latestFv.File.Cloaked)
                return false;
            if (ExplorerCheckOutDialogOnFileOpenOptions.Suppressed)
                return false;
            return latestFv.Id == currentFv.Id;
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            commandState.Visible = true;
            FileVersion fileVersion = GetSelectedVersion(context);
            commandState.Enabled = fileVersion != null && Open.GetCommandState(fileVersion, NeedToCheckVersionNumber());
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            FileVersion current = GetSelectedVersion(context);
            if (current == null)
                return;
            FileVersion latest = RequestWrapper.GetLatestFileVersionRequestWrapper(current.File, true) ?? current;
            Folder folder = Connectivity.Common.Utilities.GetFolderForSelectedFile(context, current.File, true);
            Execute(context, latest, current, folder, context.CurrentSelectionSet.Objects[0] is FileExplorerObject);
            foreach (File file in GetUpdateList())
                context.ChangeList.OnUpdate(new FileExplorerObject(file), true);
        }

        private static FileVersion GetSelectedVersion(ExplorerCommandContext context)
        {
            if (context == null || context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects.Count != 1)
                return null;
            object selected = context.CurrentSelectionSet.Objects[0];
            if (selected is FileVersionExplorerObject)
                return ((FileVersionExplorerObject)selected).FileVersion;
            if (selected is FileExplorerObject)
                return ((FileExplorerObject)selected).File.FileVersion;
            return null;
        }

        /// <summary>
        /// Opens currentFv; latestFv is the file's latest version. isFileNode says the user picked
        /// the file rather than one of its versions, so the latest version is wanted.
        /// </summary>
        public void Execute(ExplorerCommandContext context, FileVersion latestFv, FileVersion currentFv, Folder folder, bool isFileNode)
        {
            m_updateList = new List<File>();
            if (currentFv == null)
                return;

            Open open = new Open();
            ArrayList restrictions = new ArrayList();
            if (!open.CheckForRestrictions(currentFv, ref restrictions))
            {
                ShowRestrictions(restrictions);
                return;
            }

            if (open.Editable != EditAbility.ReadWrite && NeedToShownCheckOutPromptDialog(latestFv, currentFv))
            {
                DialogResult answer = Library.ShowMessage(CheckOutPrompt(currentFv.Name),
                    Resource.openCommand, ButtonConfiguration.YesNoCancel);
                if (answer == DialogResult.Cancel)
                    return;
                if (answer == DialogResult.Yes)
                    open.Editable = EditAbility.ReadWrite;
            }

            open.GetLatest = isFileNode || (latestFv != null && latestFv.Id == currentFv.Id);
            try
            {
                open.GetProjectDepdents(currentFv, open.GetLatest, false, folder);
                open.DownloadFiles();
                var result = open.GetOpenFileArguments();
                if (result != null && !result.Success)
                {
                    open.UndoCheckoutEditFile();
                    Library.ShowError(string.IsNullOrEmpty(result.ErrorMessage) ? Resource.cannotOpenFile : result.ErrorMessage, Resource.openError);
                }
            }
            catch (Exception)
            {
                open.UndoCheckoutEditFile();
                throw;
            }
            finally
            {
                m_updateList = open.GetRefreshList();
            }
        }

        /// <summary>
        /// The files the last Execute downloaded or checked out.
        /// </summary>
        public List<File> GetUpdateList()
        {
            return m_updateList;
        }

        private static string CheckOutPrompt(string fileName)
        {
            string format = Utilities.ResourceUtil.GetString("openCheckOutPrompt");
            if (string.IsNullOrEmpty(format))
                format = "Check out '{0}' before opening it?";
            return string.Format(format, fileName);
        }

        private static void ShowRestrictions(ArrayList restrictions)
        {
            if (restrictions == null || restrictions.Count == 0)
                return;
            RestrictionsDialog dialog = RestrictionUtil.BuildRestrictionsForm(restrictions, Resource.openError, Resource.cannotOpenFile,
                Resource.cannotOpenFile, string.Empty, string.Empty);
            dialog.ItemsDisplay = restrictions.Count > 1;
            dialog.ShowDialog();
            dialog.Dispose();
        }
    }
}
