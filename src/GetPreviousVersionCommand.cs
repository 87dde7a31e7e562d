/*
 * Command that fetches an earlier version of one selected file. OnUpdate enables it only when a
 * single selected file version is found. OnExecute finds that file, works out a parent folder and
 * shows GetPreviousVersionForm. After an OK with at least one chosen item, it checks
 * shared-sandbox restrictions, downloads through DoFileDownload with a multi-site sync provider
 * installed for the duration, and then refreshes each item's latest version in the change list.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Common;
using Connectivity.Common.Windows;
using Connectivity.Common.Vault;

namespace Connectivity.Explorer.Document
{
	public class GetPreviousVersionCommand : ExplorerCommand
	{
		ExplorerCommandContext m_context;
		/// <summary>
		/// One settings object is shared by every download of this command; ResetResponses is
		/// called before each batch so responses from an earlier run are not reused.
		/// </summary>
		DownloadSettings m_settings = new DownloadSettings(false, "downloadGetPreviousFileVersionCheckedOutFile", "getPreviousConfirmReplaceNewer");

		public GetPreviousVersionCommand()
		{}

		public override void OnExecute(ExplorerCommandContext context)
		{
			m_context = context;
			ArrayList selectionSet = context.CurrentSelectionSet.Objects;
			FileVersion file = GetSelectedFile(selectionSet);

			if (file == null)
				return;

			Folder parentFolder = null;

			//if calling this command from navigation window, get the parent folder from the list view.
			//otherwise call this from the list view, get the parent folder from the file property
			if (!Object.ReferenceEquals(context.CurrentSelectionSet, context.ViewSelectionSet))
			{
				parentFolder = file.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0];
			}
			else if (context.NavSelectionSet != null && context.NavSelectionSet.Objects.Count == 1)
			{
				parentFolder = context.NavSelectionSet.Objects[0] as Folder;
			}

			GetPreviousVersionForm dlg = new GetPreviousVersionForm(file, parentFolder);
			dlg.ShowDialog();

			if (dlg.DialogResult == DialogResult.OK)
			{
				ArrayList al = dlg.SelectedFiles;

				if (al == null || al.Count == 0)
					return;

				EnhancedHierarchyItem.FillInLocalFileStatus(al);
				m_settings.ResetResponses();
				ArrayList filesAlreadyCheckedOut = VaultUtils.FileListFromSelectionSet(m_context.CurrentSelectionSet);
				if (GetLatestVersionCommand.SharedSandboxGetRestrictions(filesAlreadyCheckedOut, al))
				{
					// When the restriction check returns true nothing is downloaded; the dialog is
					// disposed and nulled here so the dispose at the end is skipped.
					dlg.Dispose();
					dlg = null;
				}
				else
				{
	                // The provider is set on a static property only around the download so that
	                // DoFileDownload can read it, and it is cleared straight after.
	                VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, false);
					EnhancedHierarchyItem.DownloadDirCreationHelper(al, new EnhancedHierarchyItemDownloadDelegate(DoFileDownload));
	                VaultUtils.CommandMultiSiteSyncProvider = null;
				}

				try
				{
					// Runs whether or not a download happened: each item re-reads its latest
					// version and the change list is notified; any failure falls back to
					// refreshing the whole form.
					foreach (EnhancedHierarchyItem ehi in al)
					{
						ehi.File.GetLatestFileVersion();
						context.ChangeList.OnUpdate(ehi.File as IExplorerObject, true);
					}
				}
				catch
				{
					ExplorerApp.Application.RefreshForm();
				}
			}

			if (dlg != null)
			{
				dlg.Dispose();
			}
		}

		public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
		{
			// Starts visible and enabled, then disables the command when there is no selection set
			// or no single selected file version.
			commandState.Visible = true;

			commandState.Enabled = true;

			ExplorerSelectionSet set = context.CurrentSelectionSet;
			if (set == null)
			{
				commandState.Enabled = false;
				return;
			}

            FileVersion selFile = Connectivity.Common.Utilities.GetSingleSelectedFileVersion(context, true);
            if (selFile == null)
            {
                commandState.Enabled = false;
                return;
            }
		} // end of OnUpdate

		/// <summary>
		/// Get the selected file from the selection set.
		/// If more than one file selected, return null.
		/// </summary>
		/// <param name="selectionSet">The selectoin set returned from list view or navigation window</param>		
		/// <returns></returns>
		FileVersion GetSelectedFile(ArrayList selectionSet)
		{
			// Objects that are neither File nor FileVersion are skipped, and a File contributes
			// its FileVersion; for example a folder plus one file yields that file's version,
			// while two files or no files yield null.
			IEnumerator en = selectionSet.GetEnumerator();			
			FileVersion selFile = null;

			while (en.MoveNext())
			{
				if (en.Current is Connectivity.Services.Document.File)
				{
					//if more than onefile selected, return null
					if (selFile != null)
						return null;

					Connectivity.Services.Document.File file = en.Current as Connectivity.Services.Document.File;					
					selFile = file.FileVersion;
				}
				else if (en.Current is FileVersion)
				{
					//if more than onefile selected, return null
					if (selFile != null)
						return null;

					FileVersion fileVer = en.Current as FileVersion;
					selFile = fileVer;
				}
			}

			return selFile;
		}

		bool DoFileDownload(EnhancedHierarchyItem ehi)
		{
			// Matches EnhancedHierarchyItemDownloadDelegate so DownloadDirCreationHelper can call
			// it for each item, using the shared settings and the static provider set in
			// OnExecute.
			return EnhancedHierarchyItem.DownloadFileVersion(ehi, m_settings, VaultUtils.CommandMultiSiteSyncProvider);
		}
	}
}
#pragma warning restore 1591
