using System;
using System.Windows.Forms;
using System.Collections;

using Connectivity.Services.Document;
using Connectivity.Common;
using Connectivity.Common.BatchPlot;
using Connectivity.Common.Vault;
using Connectivity.Common.Windows;
using Connectivity.Explorer.Admin;

using Connectivity.Explorer.Framework;

using AutodeskDesign = Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.User;


namespace Connectivity.Explorer.Document
{
	#region CheckInEntireFolderCommand
	/// <summary>
	/// Checks in every file under the navigation folder and its subfolders that the signed-in user
	/// has checked out. The root-folder warning comes first.
	/// </summary>
	public class CheckInEntireFolderCommand : ExplorerCommand
	{
		#region Private Members

		private const string m_showWarningDialogRegKey = "Show Get Root Folder Warning";
		private ExplorerCommandContext m_context;

		#endregion Private Members

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckInEntireFolderCommand"/> class.
		/// </summary>
		public CheckInEntireFolderCommand()
		{

		}

		#endregion Construction

		#region ExplorerCommand Overrides

		/// <summary>
		/// Method called when the command should execute.
		/// </summary>
		/// <param name="context">Command execution context.</param>
		public override void OnExecute(ExplorerCommandContext context)
		{
			m_context = context;
			string path = VaultUtils.PersistencePath();
			string key = VaultUtils.DialogSettingsKey();

			GlobalPreferences pref = ExplorerApp.GlobalPreferences;
			// The preference defaults to true, so the root-folder warning appears until the user
			// opts out.
			bool showGetRootWarning = pref.Get(VaultUtils.DialogSettingsKey(), m_showWarningDialogRegKey, true);
			if (showGetRootWarning)
			{
				if ((context.NavSelectionSet != null) && (context.NavSelectionSet.Objects.Count == 1))
				{
					Folder folder = context.NavSelectionSet.Objects[0] as Folder;
					// The warning is shown only when exactly one navigation object is selected and it is
					// the root folder.
					if (folder != null && folder.Id == Folders.GetRootFolder().Id)
					{
						AddFilesWarningForm oFilesWarning = new AddFilesWarningForm();
						oFilesWarning.Message = Utilities.ResourceUtil.GetString("getRootFolderWarning");
						DialogResult dlgRes = oFilesWarning.ShowDialog();
						showGetRootWarning = !oFilesWarning.DontShowAgain;
						// The "don't show again" choice is saved whether or not the user goes on.
						pref.Set(VaultUtils.DialogSettingsKey(), m_showWarningDialogRegKey, !oFilesWarning.DontShowAgain);
						// Any result other than Yes, including closing the dialog, stops before
						// any file is gathered.
						if (dlgRes != DialogResult.Yes)
						{
							return;
						}
					}
				}
			}
			ArrayList objectList;
			// CheckForBadData has already shown its own error message when it returns false.
			if (!CheckForBadData(context, out objectList))
			{
				return;
			}

			Folder targetNavSelection = null;
			if ((context.NavSelectionSet != null) && (context.NavSelectionSet.Objects.Count == 1))
			{
				targetNavSelection = context.NavSelectionSet.Objects[0] as Folder;
			}
			// If the navigation selection is not a single folder, files are checked in against the
			// root folder.
			if (targetNavSelection == null)
			{
				targetNavSelection = Folders.GetRootFolder();
			}

			Cursor.Current = Cursors.WaitCursor;

			ArrayList attachedItems = null;
			IGetDependencies fileSet = new FileGetDependencies(objectList);
			// attachedItems may come back null. Otherwise it holds the items to report to the
			// change list.
			CheckInCommand.DoCheckinOperation(fileSet, targetNavSelection, true, out attachedItems);

			try
			{
				if (attachedItems != null)
				{
					foreach (UpdateItem item in attachedItems)
					{
						// An item flagged as neither an addition nor an update is skipped.
						if (item.Addition)
						{
							context.ChangeList.OnAddition(item.Child, item.Parent);
						}
						else if (item.Update)
						{
							context.ChangeList.OnUpdate(item.Child, true);
						}
					}
				}
			}
			catch
			{
				// If updating the change list throws, the whole form is refreshed instead.
				ExplorerApp.Application.RefreshForm();
			}
			
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Called by the framework to determine whether the command is enabled and visible.
		/// </summary>
		/// <param name="context">Command execution context.</param>
		/// <param name="commandState">State of the command.</param>
		public override void OnUpdate(ExplorerCommandContext context, ref AutodeskDesign.ExplorerCommand.CommandState commandState)
		{
			if (context.NavSelectionSet == null)
            {
				return;
            }

            // The command is hidden unless the navigation selection is a single DocFolder. It is
            // enabled only when that one object is a Folder.
            if (context.NavSelectionSet.GetSingleSelection(typeof(DocFolder)) == null)
				return;

            commandState.Visible = true;

			ExplorerSelectionSet objectList = context.NavSelectionSet;
			if ((objectList != null) && (objectList.Objects.Count == 1))
			{

				commandState.Enabled = (objectList.Objects[0] is Folder);
			}
		}

		#endregion "ExplorerCommand Overrides"

		#region Private Helper Functions

		/// <summary>
		/// Checks if any of the objects selected within the folder are CheckedOut after refreshing and refiltering the selectionset.
		/// If a disparity exists between the original selectionset, we return false.
		/// This method calls RefreshFileVersionListFromSelectionSet() to retrieve the refreshed version of the selected files.
		/// </summary>
		public bool CheckForBadData(ExplorerCommandContext context, out ArrayList fvSelectionList)
		{
			// Recursively gets all files in the folder and its child folders before proceeding
			fvSelectionList = new ArrayList();
			ExplorerSelectionSet selectionSet = null;
			// The first navigation object must be a Folder, or this cast throws. OnUpdate enables
			// the command only in that case.
			ArrayList vaultFileList = FolderUtils.GetAllFilesInFolderAndSubfolders((Folder)(context.NavSelectionSet.Objects[0]), HiddenFilesVisibility.Setting);

			selectionSet = new ExplorerSelectionContainer();

			foreach (Connectivity.Services.Document.File vaultFile in vaultFileList)
			{
				// Only files checked out to the current user's ID are collected. Files checked out
				// by others are left alone.
				if (vaultFile.CheckedOut && vaultFile.CheckedOutUserId == VaultExplorerAppBase.Instance.VaultManager.Connection.SecurityContext.UserID)
					selectionSet.Objects.Add(vaultFile);

			}


			if (selectionSet == null)
			{
				CriticalError("checkInInitError");
				return false;
			}
			// An empty result, such as no checked-out files anywhere in the tree, aborts with a
			// message.
			if (selectionSet.Objects.Count == 0)
			{
				CriticalError("checkInNoFilesToCheckIn");
				return false;
			}

			fvSelectionList = VaultUtils.RefreshFileVersionListFromSelectionSet( selectionSet );

			// The refresh can drop files. Any drop aborts the whole operation, so nothing is
			// checked in partially.
			if ( selectionSet.Objects.Count != fvSelectionList.Count)
			{
				CriticalError("itemsLostFromSelectionSet");
				return false;
			}

			return true;
		}

		#endregion "Private Helper Functions"

		#region Private Utility Functions

		/// <summary>
		/// Shows the given resource string under the check-in error title.
		/// </summary>
		private void CriticalError(string resString)
		{
			CommonMessageBox.Show(Utilities.ResourceUtil.GetString(resString),
				Utilities.ResourceUtil.GetString("checkInErrorDlgTitle"));
		}

		#endregion "Private Utility Functions"
	}

	#endregion CheckInEntireFolderCommand
}
