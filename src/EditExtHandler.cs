/*
 * Default edit handler that opens a vault file in its local editor. OnExecute refuses .exe files,
 * then lets the helper collect and download dependents and check the file out. It starts the local
 * copy with the shell's "edit" verb, falls back to the default open action, and undoes the
 * checkout if both launches fail.
 */
using System;
using System.IO;
using System.Diagnostics;

using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Common;

namespace Connectivity.Explorer.Document
{
	public class EditExtHandler : IEditExtensionHandler
	{
		public EditExtHandler()
		{
		}

		public string GetEditorName()
		{
            return Utilities.ResourceUtil.GetString("extHandlerEditDefaultDisplay");
		}

		void IEditExtensionHandler.OnExecute(EditCommandHelper editCmdHelper)
		{
			FileInfo file = new FileInfo(editCmdHelper.EditFileVersion.Name);
			// The comparison ignores case, so .EXE and .Exe are refused as well.
			if (string.Compare(file.Extension, ".exe", true) == 0)
			{
				//do not allow executable file to be executed from client.
                string s = string.Format(Utilities.ResourceUtil.GetString("cannotEditFile"), file.Name);
                CommonMessageBox.Show(s, Utilities.ResourceUtil.GetString("editError"));
				return;
			}
			bool res = editCmdHelper.GetDependents();
			if (res == false)
				return;

			res = editCmdHelper.DownloadDependents();
			if (res == false)
				return;

			string localFile = editCmdHelper.EditFileLocalPath;
			editCmdHelper.CheckoutEditFile();

			// An empty local path skips the launch, but the checkout above has already been made.
			if (localFile != string.Empty)
			{
				try
				{
					ProcessStartInfo info = new ProcessStartInfo(localFile);
					info.Verb = "edit";
					Process.Start(info);
				}
				catch
				{
					try
					{
						// Reached when the "edit" verb cannot be used, for example when no editor
						// is registered for the extension.
						Process.Start(localFile);
					}
					catch (System.Exception ex)
					{
						CommonMessageBox.Show(ex);
						editCmdHelper.UndoCheckoutEditFile();						
					}
				}
			}
		}
	}
}
