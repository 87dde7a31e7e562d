using System;
using System.IO;
using Connectivity.Common;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// A extension handler for viewing a file.
	/// </summary>
	public class ViewExtHandler : IViewExtensionHandler
	{
		/// <summary>
		/// Constructor that does nothing.
		/// </summary>
		public ViewExtHandler()
		{
		}

		/// <summary>
		/// The Vault Explorer view command handler implementation.
		/// </summary>
		/// <param name="fv">File version to view.</param>
		/// <param name="iViewLauncherExtHandler">Handler that launches the viewer.</param>
		void IViewExtensionHandler.View(FileVersion fv, IViewLauncherExtensionHandler iViewLauncherExtHandler)
		{
			try
			{
				// check for valid selection
				if (fv == null)
				{
					return;
				}

				// verify file type for viewer availability
				FileInfo fi = new FileInfo(fv.Name);

				// These extensions are refused, ignoring case, before anything is downloaded.
				if (string.Compare(fi.Extension,".exe",true) == 0 || string.Compare(fi.Extension,".bat",true) == 0 ||
					string.Compare(fi.Extension,".js",true) == 0)
				{
					CommonMessageBox.Show(Utilities.ResourceUtil.GetString("noViewerInstalled"),Utilities.ResourceUtil.GetString("viewError"));
					return;
				}

				// download a readonly copy of the file to the working folder.
				string tempWorkingPath = ViewUtils.GetViewerTempDir(fv);
				DirectoryInfo dir = new DirectoryInfo(tempWorkingPath);

				// create temp working folder is it doesn't exist
				if (dir.Exists == false)
				{
					dir.Create();
				}

				string fullTempFileName = Path.Combine(dir.FullName, fv.Name);
				fi = new FileInfo(fullTempFileName);

				// clear the read-only attribute if the file exists.
				if (fi.Exists == true)
				{
					// Lets a read-only copy left by an earlier view be replaced.
					fi.Attributes &= ~FileAttributes.ReadOnly;
				}

				try
				{
					fv.DownloadFileVersion(fullTempFileName, VaultUtils.CommandMultiSiteSyncProvider);
				}
				catch (MultiSyncException )
				{
					return;
				}
				catch (Exception e)
				{
					CommonMessageBox.Show(e);
					return;
				}
				
				// A new FileInfo is needed because the earlier instance holds file state from
				// before the download.
				fi = new FileInfo(fullTempFileName);
				if (fi.Exists == true)
				{
					// The viewer always receives a read-only copy.
					fi.Attributes |= FileAttributes.ReadOnly;
				}

                iViewLauncherExtHandler.LaunchViewer(fullTempFileName, null);
			}
			catch(Exception e)
			{
				CommonMessageBox.Show(e.Message,Utilities.ResourceUtil.GetString("viewError"));
			}
		}
	}
}
