/*
 * Runs the explorer's edit action on one selected file version. OnExecute checks the file's
 * current restrictions, finds its folder, wraps both in an EditCommandHelper and passes that to
 * whatever edit extension handler is registered for the file's name and class. While it runs, a
 * MultiSiteSyncProvider sits in the static VaultUtils.CommandMultiSiteSyncProvider and is cleared
 * in a finally block, so a remote-download prompt during the edit can abort it. Failures undo any
 * check-outs the helper recorded, and the files the helper reports are then pushed to the change
 * list. OnUpdate and UpdateCommandState decide separately whether the command is enabled.
 */
using System;
using System.Collections;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.Controls;
using Connectivity.Services.Document;
using Connectivity.Proxies;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for EditCommand.
    /// </summary>
    public class EditCommand : ExplorerCommand
    {
        /// <summary>
        /// Set by OnExecute on each run that gets past the restriction and folder checks, and read
        /// again after the main try block to build the refresh list.
        /// </summary>
        private EditCommandHelper m_cmdHelper;

        public EditCommand() 
            : base()
        {
            this.UsesNavContainment = true;
        }

        /// <summary>
        /// Check-outs the selected file or the folder based on the selection set.
        /// </summary>
        public override void OnExecute( ExplorerCommandContext context)
        {
            // The true flag makes the provider throw MultiSyncException when the user declines or
            // cancels a remote download prompt; that exception is caught below and turned into an
            // undo plus an error message.
            VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);

            try
            {	
                // Only a single-object selection is handled; returning here still runs the finally
                // block but skips the refresh section at the end of the method.
                if(context.CurrentSelectionSet.Objects.Count != 1)
                    return;
            
                FileVersion fileVersion = Connectivity.Common.Utilities.GetSingleSelectedFileVersion(context, true);
                // Restrictions are checked before the folder lookup, so a file checked out by
                // another user, locked or cloaked never gets a helper.
                if (!CheckForRestrictions(fileVersion))
                    return;

                Folder folder = Connectivity.Common.Utilities.GetFolderForSelectedFile(context, fileVersion.File, true);
                if(folder == null)
                    return;

                m_cmdHelper = new EditCommandHelper(fileVersion, folder);

                try
                {
                    EditFileVersion(m_cmdHelper);
                }
                catch(MultiSyncException)
                {
                    // Undo runs only when the helper recorded check-outs, so a handler that failed
                    // before checking anything out triggers no undo.
                    if(m_cmdHelper.CheckedoutFilesList.Count > 0)
                        m_cmdHelper.UndoCheckoutEditFile();
                    CommonMessageBox.Show(Utilities.ResourceUtil.GetString("requiredFileNotDownloaded"), Utilities.ResourceUtil.GetString("editError"));
                }
                catch (Exception e)
                {
                    if (m_cmdHelper.CheckedoutFilesList.Count > 0)
                        m_cmdHelper.UndoCheckoutEditFile();
                    CommonMessageBox.Show(e);
                }
            }
            catch (Exception e)
            {	
                CommonMessageBox.Show(e);
            }
            finally
            {
                VaultUtils.CommandMultiSiteSyncProvider = null;
            }

            // Notify explorer of updated files
            //---
            //	Wrap this section in a try/catch block because deleted references break this process.
            //	the error is difficult to track down, so we'll just ignore it and force a refresh instead.
            //---
            try
            {
                // Any exception while collecting or announcing the updated files, including one
                // from m_cmdHelper being null, falls back to refreshing the whole form.
                ArrayList refreshFileList = m_cmdHelper.GetRefreshList();
                foreach (File file in refreshFileList)
                    context.ChangeList.OnUpdate(file as IExplorerObject, true);
            }
            catch
            {
                ExplorerApp.Application.RefreshForm();
            }
        }

        public static void EditFileVersion(EditCommandHelper cmdHelper)
        {
            IEditExtensionHandler handler = null;			
            // The lookup is keyed on the command id plus the file's name and file class, so
            // different file types can supply different edit behaviour; a null or empty result
            // means no handler applies and the edit does nothing.
            object[] args = ExplorerApp.Instance.ExtHandlerManager.GetCommandHandler("document.edit", cmdHelper.EditFileVersion.Name, cmdHelper.EditFileVersion.FileClass.ToString());
            if (args == null || args.Length < 1)
                return;
            
            handler = args[0] as IEditExtensionHandler;
            handler.OnExecute( cmdHelper);
        }

        static private Connectivity.Application.VaultBase.ApplicationClass VaultExplorerAppBase { get { return Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance; } }
        static private VaultConnection VaultConnection { get { return VaultExplorerAppBase.VaultManager.Connection; } }

        /// <summary>
		/// This function returns false if a restriction occurs, in which case, the command should not continue.
		/// </summary>
		public static bool CheckForRestrictions(FileVersion fileVersion)
		{
			// A null version counts as restricted, so OnExecute stops without showing any dialog.
			if(fileVersion == null)
				return false;

            File file = fileVersion.File;
            // Reloads the latest version first, so the checks use current check-out, lock and
            // cloak state; reassigning fileVersion here changes only the local parameter, not the
            // caller's reference.
            file.GetLatestFileVersion();
            fileVersion = file.FileVersion;
            fileVersion.File = file;

			ArrayList restrictionReasonPairList = new ArrayList();

            if (file.CheckedOut)
            {
                // Being checked out is not itself a restriction; only a check-out by a different
                // user ID blocks the edit.
                if (VaultConnection.SecurityContext.UserID != fileVersion.File.CheckedOutUserId)
                {
                    restrictionReasonPairList.Add(new RestrictionsDialog.RestrictionReasonPair(fileVersion.Name, Utilities.ResourceUtil.GetString("editFileAlreadyCheckedOut")));
                }
            }

			if(file.Locked)
			    restrictionReasonPairList.Add(new RestrictionsDialog.RestrictionReasonPair(fileVersion.Name, Utilities.ResourceUtil.GetString("editFileLocked")));		
			
			if(file.Cloaked)
				restrictionReasonPairList.Add(new RestrictionsDialog.RestrictionReasonPair(Utilities.ResourceUtil.GetString("cloakedFile"), Utilities.ResourceUtil.GetString("fileIsInaccessible")));
		
			// process the restrictions on check-out first and then eventually throw up the edit error to warn user
			if(ShowRestrictionsDialogForEdit( restrictionReasonPairList ))
				return false;
			
			return true;
		}

		/// <summary>
		///  This method dispalys a Restrictions dialog if we have list of files which
		/// can not be do some operation. E.g. Delete, CheckIn, CheckOut, UndoCheckOut etc
		/// </summary>
		public static bool ShowRestrictionsDialogForEdit( ArrayList restrictionReasonPairList )
		{
			// Returns false, meaning nothing was shown, for a null or empty list; otherwise the
			// dialog is shown modally and true is returned whatever the user chooses.
			if ( restrictionReasonPairList == null || restrictionReasonPairList.Count == 0 )
				return false;
			
			RestrictionsDialog restrictionsDialog = new RestrictionsDialog( restrictionReasonPairList );
			string message = Utilities.ResourceUtil.GetString("editError");
			RestrictionsDialog.IRestrictionReasonPair restriction = restrictionReasonPairList[0] as RestrictionsDialog.IRestrictionReasonPair;

			// The detail text names only the first pair's restriction, although the dialog
			// receives the whole list.
			string restrictionDetail = Utilities.ResourceUtil.Format("editRestrictionDetail", restriction.Restriction);

			restrictionsDialog.SetMessagesExplicit(message, restrictionDetail, string.Empty, string.Empty);
			
			restrictionsDialog.ShowDialog();
			return true;
		}
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            try
            {                
                // Starts visible and enabled; UpdateCommandState only switches Enabled off, and an
                // exception thrown before any check leaves it enabled.
                commandState.Visible = true;
                commandState.Enabled = true;
                
                FileVersion fileVersion = Connectivity.Common.Utilities.GetSingleSelectedFileVersion(context, true);

                UpdateCommandState(fileVersion, ref commandState);				
            }
            catch( Exception e )
            {
                CommonMessageBox.Show( e.Message, Utilities.ResourceUtil.GetString("editError"));
            }
        }

        public static void UpdateCommandState(FileVersion fileVersion, ref ExplorerCommand.CommandState commandState)
        {
            // These checks follow CheckForRestrictions, except that cloaking is not tested and the
            // file is not reloaded; .exe files are also excluded.
            if (fileVersion == null)
            {
                commandState.Enabled = false;
                return;
            }

            if (fileVersion.File.CheckedOut)
            {
                if (VaultConnection.SecurityContext.UserID != fileVersion.File.CheckedOutUserId)
                {
                    commandState.Enabled = false;
                }
            }
            if (fileVersion.File.Locked)
            {
                commandState.Enabled = false;
            }

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileVersion.Name);
            // The compare ignores case, so "Setup.EXE" gives Extension ".EXE", matches ".exe" and
            // disables the command.
            if (string.Compare(fileInfo.Extension, ".exe", true) == 0)
            {
                commandState.Enabled = false;
            }
        }
    }
}
