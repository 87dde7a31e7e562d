namespace Connectivity.Explorer.Document
{
	using System.Web.Services.Protocols;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using Connectivity.Common;
	using Connectivity.Explorer.Framework;
	using Connectivity.Explorer.Admin;

	/// <summary>
	/// This Command is called when you right-click a file and select unlock.
	/// </summary>
	public class FileUnlockCommand : ExplorerCommand
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public FileUnlockCommand()
		{
		}

		/// <summary>
		/// Called when the command is executed.
		/// </summary>
		/// The context.
		public override void OnExecute(ExplorerCommandContext context)
		{
			// If there is no current selection set it is from Nav.
			if (context.CurrentSelectionSet == context.NavSelectionSet)
				return;

			// Bail out if there are no selections.
			if (context.CurrentSelectionSet.Objects.Count == 0)
				return;

			// Collects master ids from both File and FileVersion selections. Other object types in
			// the selection are skipped.
			ArrayList masteridArray = new ArrayList();
			IEnumerator filesEnum = context.CurrentSelectionSet.Objects.GetEnumerator();
			Connectivity.Services.Document.File curFile;
			Connectivity.Services.Document.FileVersion curFileVer;
			while (filesEnum.MoveNext())
			{
				curFile = filesEnum.Current as Connectivity.Services.Document.File;
				if (null != curFile)
				{
					masteridArray.Add(curFile.MasterId);
				}
				else
				{
					curFileVer = filesEnum.Current as Connectivity.Services.Document.FileVersion;
					if(null != curFileVer)
					{
						masteridArray.Add(curFileVer.File.MasterId);
					}
				}
			}

            ArrayList returnArray = null;

            try
            {
                // Now unlock the files.
                returnArray = Files.LockFilesByMasterIds((long[])masteridArray.ToArray(typeof(long)), false);
            }
            catch (SoapException ex)
            {
                CommonMessageBox.Show(ex);
                ExplorerApp.Application.RefreshForm();
                return;
            }

            // Check to see if the unlock worked.
            if (returnArray != null && returnArray.Count > 0)
            {
                try
                {
                    // Each returned file is pushed to the change list so the views show its new
                    // lock state. Any failure falls back to a full form refresh.
                    foreach (Connectivity.Services.Document.File file in returnArray)
                    {
                        // Update the changelist and let people know they have been modified.
                        context.ChangeList.OnUpdate(file as IExplorerObject, true);
                    }
                }
                catch
                {
                    ExplorerApp.Application.RefreshForm();
                }
            }
		}

		/// <summary>
		/// Called when the command needs to check if it can be enabled.
		/// </summary>
		/// The context.
		/// The command state.
		public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
		{
			// The command is always visible and is only enabled for a non-empty selection without
			// invalid objects.
			commandState.Visible = true;

			// Bail out if there are no selections.
			if (context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects == null || context.CurrentSelectionSet.Objects.Count == 0)
			{
				commandState.Enabled = false;
				return;
			}
			if(Connectivity.Common.Utilities.HasInvalidObjsInSelectionList(context))
			{
				commandState.Enabled = false;
				return;
			}          
			
			commandState.Enabled = true;
		}
	}
}
