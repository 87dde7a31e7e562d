#region Using Directives

using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.IO;

using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document;

using Connectivity.Services.Document;
using Connectivity.Request.Document;
using Connectivity.Common;
using Connectivity.Application.VaultBase;

using Autodesk.DataManagement.Client.Framework.Forms;

using File = Connectivity.Services.Document.File;

#endregion

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// CheckInUtil is a helper class that handles all checkin utilities used by the Connectivity
	/// Explorers.
	/// </summary>
	public class CheckInUtil
	{
		/// <summary>
		/// Carries the arguments into the dialog's worker and carries the checked-in versions back
		/// out.
		/// </summary>
		private class CheckinUtilThreadData
		{
			public ICommonProgressReporter ProgressBar = null;

			public List<FileVersion> ReturnValue = null;

			public CheckInWorkflow Workflow = null;

			public List<EnhancedHierarchyItem> SelectedEnhancedHierarchyItems = null;

			public string Comment = null;

			public bool KeepCheckedOutState = false;

			public bool DeleteLocalCopyState = false;

			// added for create DWF related drawings
			public bool CreateRev = false;

			public bool BreakLinks = false;
		}

		private int m_itemCount = 0;

		/// <summary>
		/// The nodes of the last operation-node check-in on this instance.
		/// </summary>
		private List<Connectivity.Explorer.Document.PluginOperationNode> m_filesList = null;

		// The entire RelationsTable is available for caching.  The RelationsTable contains pending relations to be added.
		private Dictionary<long, FileVersion.Dependency> m_fIdToNewDepsTable = null;
		public Dictionary<long, FileVersion.Dependency> NewRelationsTable
		{
			set
			{
				m_fIdToNewDepsTable = value;
			}
		}

		private Dictionary<long, FileVersion.Dependency> m_fIdToDepsToBreakTable = null;
		public Dictionary<long, FileVersion.Dependency> RelationsToBreakTable
		{
			set
			{
				m_fIdToDepsToBreakTable = value;
			}
		}


		private ICommonProgressReporter m_progressDlg = null;
		private bool m_reuseOthersProgressDlg = false;
		private string m_oldProgressDlgTitle;
		private string m_oldProgressDlgText1;
		private string m_oldProgressDlgText2;
		private string m_oldProgressDlgText3;
		private int m_oldProgressDlgProgress;
		/// <summary>
		/// Takes over another caller's progress dialog. Its current title, texts and percent are
		/// saved so they can be restored after a checkin. A null value is ignored, so earlier state
		/// stays as it was.
		/// </summary>
		public ICommonProgressReporter ReuseProgressDialog
		{
			set
			{
				if (value == null)
				{
					return;
				}
				m_reuseOthersProgressDlg = true;
				m_progressDlg = value;
				m_oldProgressDlgProgress = m_progressDlg.PercentageComplete;
				m_oldProgressDlgTitle = m_progressDlg.DialogTitle;
				m_oldProgressDlgText1 = m_progressDlg.Text1;
				m_oldProgressDlgText2 = m_progressDlg.Text2;
				m_oldProgressDlgText3 = m_progressDlg.Text3;
			}
		}

		private List<File> m_updateIExplObjs = null;
		private List<FileVersion> m_checkedInFileVersions = null;


		#region Inventor Check-In

		public void ExecuteCheckinUsingOperationNodes(List<Connectivity.Explorer.Document.PluginOperationNode> filesList,
			ICommonProgressReporter progressBarReporter, string comment, bool updateBOM,
			bool breakDwfLinks)
		{
			Dictionary<Connectivity.Explorer.Document.PluginOperationNode, string> comments =
				new Dictionary<Connectivity.Explorer.Document.PluginOperationNode, string>();
			foreach (Connectivity.Explorer.Document.PluginOperationNode node in filesList)
			{
				comments[node] = comment;
			}

			// Every node gets the same comment.
			ExecuteCheckinUsingOperationNodes(filesList, progressBarReporter, comments, updateBOM,breakDwfLinks);
		}

		public void ExecuteCheckinUsingOperationNodes(List<Connectivity.Explorer.Document.PluginOperationNode> filesList,
			ICommonProgressReporter progressBarReporter, Dictionary<Connectivity.Explorer.Document.PluginOperationNode, string> comments, bool updateBOM,
			bool breakDwfLinks)
		{
			// Sort the operation nodes so child files are checked in before parents
			CopyUtils.SortOperationNodes(filesList);

			int totalFileCount = filesList.Count;
			int fileCountInProgress = 0;

			// Need to calc the sum of file sizes since operation nodes are being used
			long cumulativeSizeToCheckin = 0;
			long cumulativeSizeTransferred = 0;
			m_filesList = filesList;

			foreach (Connectivity.Explorer.Document.PluginOperationNode fileToCheckin in filesList)
			{
				// Size errors are swallowed, so an unreadable file only leaves its bytes out of
				// the total. It still counts in totalFileCount.
				try
				{
					// Skipped nodes are taken out of the total, so the "n of m" title counts only
					// files this method actually uploads. The upload loop below applies the same
					// test.
					if (!fileToCheckin.CheckedOutByOperation || fileToCheckin.FullyQualifiedNewFile == null)
					{
						totalFileCount -= 1;
						continue;
					}

					FileInfo fi = new FileInfo(fileToCheckin.FullyQualifiedNewFile);
					long sizeToCheckIn = fi.Length;
					cumulativeSizeToCheckin += sizeToCheckIn;
				}
				catch
				{
				}
			}

			CommonProgressDlg dlg = progressBarReporter as CommonProgressDlg;
			if (dlg != null)
			{
				// Cancel stays disabled for the whole upload loop and is turned back on after it.
				// The CancellationPending check below therefore only sees a cancel requested some
				// other way.
				dlg.AllowCancel = false;
			}

			string dialogTitle = string.Format(Resource.uploadProgressBarTitle, 0, 0, totalFileCount);
			string text2 = string.Empty;
			string text3 = string.Format(Resource.progressReporterTotalSizeLabel, Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(cumulativeSizeToCheckin));
			string text4 = Resource.uploadProgressBarLabel3;
			progressBarReporter.ReportProgress(0, dialogTitle, text2, text3,text4);

			foreach (Connectivity.Explorer.Document.PluginOperationNode node in filesList)
			{
				if (node.CheckedOutByOperation && node.FullyQualifiedNewFile != null)
				{
					int dependencyCount = 0;
					FileVersion.Dependency[] newDependencies = new FileVersion.Dependency[node.ChildDependencies.Count];
					foreach (Connectivity.Explorer.Document.PluginVersionDependency dep in node.ChildDependencies)
					{
						// If child file was Inventor "Replaced", then the dependency should be
						// reestablished using the node.FileVersion for the replaced version, not the OriginalFileVersion.
						if (dep.OperationNode.OperationType == Connectivity.Explorer.Document.PluginOperationNode.FileOperationType.Replace &&
							dep.OperationNode.NewFileInVault != null)
						{
							// Need to make the node.FileVersion the new (replaced) version.
							dep.OperationNode.FileVersion = dep.OperationNode.NewFileInVault;
						}
						newDependencies[dependencyCount++] = 
							new FileVersion.Dependency(node.FileVersion, dep.OperationNode.FileVersion, dep.ManualAdd, dep.LinkType, dep.RefId, dep.PathChanged, dep.OperationNode.VirtualPathPlusFileVersionName);
					}

					//Remove supressed components from bom and link table and get the updated bomData
					// set the default excludeUpdatingBomTable flag to false since Reference Keys won't work if bomData is not sent here
					// cannot test vs NULL here because bomData array may have Nulls if not loaded by the user
					bool excludeUpdatingBomTable = false;

					// bomData stays null when updateBOM is false. In that case
					// excludeUpdatingBomTable tells the checkin not to touch the BOM tables.
					Connectivity.Services.Document.BOMData bomData = null;
					if (updateBOM)
					{
						bomData = RequestWrapper.UpdateBOMDataRequestWrapper(node,node.UpdatePartNumber, m_filesList);
					}
					else
					{
						// Don't want to update the AffectedByTable when only adding a new link
						// for the drawing.  This check handle the issue of adding the first
						// link to a drawing.
						excludeUpdatingBomTable = true;
					}
					// Every node that gets this far must have an entry in comments, or the indexer
					// throws. The single-comment overload fills one for each node.
					// The node takes the version checked in, so the parents checked in after it use that version.
					node.FileVersion = RequestWrapper.CheckinFileVersionWithDependenciesRequestWrapper(node.FileVersion.File, comments[node],
						false, node.FullyQualifiedNewFile, newDependencies, node.NewFileName, bomData, false, excludeUpdatingBomTable,
						breakDwfLinks);

					// The node is cleared right after its upload. If the list is run again, this
					// file is skipped and is not uploaded twice.
					node.CheckedOutByOperation = false;
					FileInfo fi = new FileInfo(node.FullyQualifiedNewFile);
					long sizeToCheckIn = fi.Length;
					fileCountInProgress += 1;
					cumulativeSizeTransferred += sizeToCheckIn;
					int progressPerc = 100;
					// If no sizes were collected (all files skipped, or every size read failed),
					// the bar shows 100 instead of dividing by zero.
					if (cumulativeSizeToCheckin > 0)
					{
						// The percent is based on bytes, not file count. For example, 300 KB sent
						// of 1200 KB total gives 300 * 100 / 1200 = 25. The product is computed in
						// long before the cast to int.
						progressPerc = (int)(cumulativeSizeTransferred * 100 / cumulativeSizeToCheckin);
					}
					dialogTitle = string.Format(Resource.uploadProgressBarTitle, progressPerc, fileCountInProgress, totalFileCount);
					text2 = string.Format(Resource.uploadProgressBarLabel, node.VirtualPath);
					progressBarReporter.ReportProgress(progressPerc, dialogTitle, text2, progressBarReporter.Text2, progressBarReporter.Text3);
					if (progressBarReporter.CancellationPending)
					{
						// The cancel clean-up will take care of freeing the File Lock, checking the file back in, deleting 
						// its local copy and removing it from the view.
						break;
					}
				}
			}
			if (dlg != null)
			{
				dlg.AllowCancel = true;
			}
		}

		/// <summary>
		/// ExecuteCheckinUsingEnhancedHierarchyItems executes the checkin operation on the EnhancedHierarchyItems.
		/// The caller need to keep track of progress so caller can provide the target of the progress to be executed. 
		/// </summary>
		/// <param name="selectedEnhancedHierarchyItems">the EnhancedHierarchyItems to be checked-in</param>
		/// <param name="keepCheckedOutState">to keep checkout status</param>
		/// <param name="deleteLocalCopyState">to delete local copy</param>
		/// <returns></returns>
		public List<FileVersion> ExecuteCheckinUsingEnhancedHierarchyItems(List<EnhancedHierarchyItem> selectedEnhancedHierarchyItems,
           string comment, bool keepCheckedOutState, bool deleteLocalCopyState, bool createRev, bool breakDwfLinks)
		{
           // allowCancel is always true on this path.
           return ExecuteCheckinUsingEnhancedHierarchyItems(selectedEnhancedHierarchyItems, comment, keepCheckedOutState, deleteLocalCopyState, true, createRev,breakDwfLinks);
		}
		#endregion

        #region Inventor Check-In

        /// <summary>
        /// Returns the BOM component index for the node whose current or original version id equals
        /// phantomXRef, or -1. The original version is tried first. Only the first matching node is
        /// examined.
        /// </summary>
        private int FindPhantomComponent(Connectivity.Services.Document.BOMData bomData, long phantomXRef, string phantomName)
        {
            int componentIndex = -1;
            // The node list comes from the last ExecuteCheckinUsingOperationNodes call on this
            // instance.
            foreach (PluginOperationNode node in m_filesList)
            {
                if (node.FileVersion.Id == phantomXRef || node.OriginalFileVersion.Id == phantomXRef)
                {
                    componentIndex = bomData.FindComponentIndex(node.OriginalFileVersion.Id, node.OriginalFileVersion.MasterId, node.OriginalFileVersion.Name);
                    if (componentIndex != -1)
                    {
                        break;
                    }
                    componentIndex = bomData.FindComponentIndex(node.FileVersion.Id, node.FileVersion.MasterId, node.FileVersion.Name);
                    // The search stops at the first matching node even when its lookup returns -1.
                    break;
                }
            }
            return componentIndex;
        }
        #endregion

		#region Non-Inventor Check-In

		/// <summary>
		/// ExecuteCheckinUsingEnhancedHierarchyItems executes the checkin operation on the EnhancedHierarchyItems.
		/// This will bring up the progress bar to reflect the actual progress of the workflow.
		/// </summary>
		/// <param name="selectedEnhancedHierarchyItems">the EnhancedHierarchyItems to be checked-in</param>
		/// <param name="keepCheckedOutState">to keep checkout state</param>
		/// <param name="deleteLocalCopyState">to delete local copy state</param>
		/// <returns>FileVersion[] - the array of FileVersions that have been checked-in</returns>
		public List<FileVersion> ExecuteCheckinUsingEnhancedHierarchyItems(List<EnhancedHierarchyItem> selectedEnhancedHierarchyItems,
			string comment, bool keepCheckedOutState, bool deleteLocalCopyState, bool allowCancel, bool createRev, bool breakDwfLinks)
		{
			CheckInWorkflow wf = new CheckInWorkflow();

			//Check-in task delegates.
			wf.CheckInErrorHandler = new CheckInWorkflow.CheckInErrorDelegate(DoCheckinErrorHandling);
			wf.PreProcessCheckinOperationHandler = new CheckInWorkflow.PreProcessCheckinOperationDelegate(PreProcessCheckinOperation);
			wf.PreProcessCheckinStepHandler = new CheckInWorkflow.PreProcessCheckinStepDelegate(PreProcessCheckinStep);
			wf.ProcessCheckinGetFileVersionDependencyHandler = new CheckInWorkflow.ProcessCheckinGetFileVersionDependencyDelegate(ProcessCheckinGetFileVersionDependency);
			wf.PostProcessCheckinStepHandler = new CheckInWorkflow.PostProcessCheckinStepDelegate(PostProcessCheckinStep);
			wf.PostProcessCheckinOperationHandler = new CheckInWorkflow.PostProcessCheckinOperationDelegate(PostProcess);
			wf.ProcessEstablishOrderOfCheckInGetChildDepencenciesHandler = new CheckInWorkflow.ProcessEstablishOrderOfCheckInGetChildDepencenciesDelegate(ProcessEstablishOrderOfCheckInGetChildDepencencies);

			// Allocate space to save away the return value since it can only be set inside
			// PostProcess, but it must be returned outside of the thread execution
			// this approach is limited to single threaded for checkin utility usage.
			// NOTE:  worker thread is blocking caller until worker thread return from modal dialog, so this approach will work

			if (m_reuseOthersProgressDlg)
			{
				CommonProgressDlg dlg = m_progressDlg as CommonProgressDlg;
				if (dlg != null)
				{
					dlg.AllowCancel = allowCancel;
				}
				// The checkin runs on the calling thread, inside the dialog that is already
				// showing. No new dialog or worker is created.
				List<FileVersion> vfv = wf.Checkin(selectedEnhancedHierarchyItems, comment, keepCheckedOutState, deleteLocalCopyState, createRev, breakDwfLinks);
				// Puts back the borrowed dialog's saved state, so the owner's display is not left
				// showing checkin text.
				m_progressDlg.ReportProgress(m_oldProgressDlgProgress, m_oldProgressDlgTitle,
					m_oldProgressDlgText1, m_oldProgressDlgText2, m_oldProgressDlgText3);
				return vfv;
			}

			// The worker cannot return a value, so the result is passed back through
			// td.ReturnValue. This only works because ShowDialog blocks until the work finishes.
			CheckinUtilThreadData td = new CheckinUtilThreadData();
			td.ReturnValue = new List<FileVersion>();
			{
				td.SelectedEnhancedHierarchyItems = selectedEnhancedHierarchyItems;
				td.Comment = comment;
				td.KeepCheckedOutState = keepCheckedOutState;
				td.DeleteLocalCopyState = deleteLocalCopyState;
				td.Workflow = wf;
				td.CreateRev = createRev;
				td.BreakLinks = breakDwfLinks;
			}

			using (CommonProgressDlg progressBar = new CommonProgressDlg())
			{
				td.ProgressBar = progressBar;
				// The workflow delegates report through m_progressDlg, so it must point at this
				// dialog before ShowDialog starts the work.
				m_progressDlg = progressBar;
				progressBar.AllowCancel = allowCancel;
				progressBar.Argument = td;
				progressBar.DoWork += new DoWorkEventHandler(m_progressBar_DoWork);
				progressBar.ShowDialog();
			}
			// Cleared after the dialog is disposed so the delegates cannot reach a disposed
			// dialog.
			m_progressDlg = null;
			return td.ReturnValue;
		}
		#endregion

		#region Inventor Check-In Using Bill of Material Data
		/// <summary>
		/// The same for nodes and BOM data held in ArrayLists (index for index); whether
		/// visualization links break follows the edit-properties setting. Returns the checked-in
		/// versions as an ArrayList.
		/// </summary>
		public System.Collections.ArrayList ExecuteCheckinUsingOperationNodes(System.Collections.ArrayList opNodes,
			System.Collections.ArrayList bomData, string comment, bool keepCheckedOutState, bool deleteLocalCopyState, bool allowCancel)
		{
			List<Connectivity.Explorer.Document.PluginOperationNode> nodes = new List<Connectivity.Explorer.Document.PluginOperationNode>(opNodes.Count);
			foreach (Connectivity.Explorer.Document.PluginOperationNode node in opNodes)
				nodes.Add(node);
			List<Connectivity.Services.Document.BOMData> bomList = new List<Connectivity.Services.Document.BOMData>(bomData.Count);
			foreach (object bom in bomData)
				bomList.Add(bom as Connectivity.Services.Document.BOMData);

			bool breakDwfLinks = BreakLinkCmdsCache.Instance.BreakLink(CommandId.EditProperties);
			List<FileVersion> checkedIn = ExecuteCheckinUsingOperationNodes(nodes, bomList, comment, keepCheckedOutState, deleteLocalCopyState, allowCancel, breakDwfLinks);
			return (checkedIn == null) ? null : new System.Collections.ArrayList(checkedIn);
		}

		/// <summary>
		/// ExecuteCheckinUsingOperationNodes executes the checkin operation on the plugin operation nodes. Using the 
		/// specified bill of material data. This will bring up the progress bar to reflect the actual progress of
		/// the workflow.
		/// </summary>
		/// <param name="opNodes">OperationNodes array</param>
		/// <param name="keepCheckedOutState">to keep checkout state</param>
		/// <param name="deleteLocalCopyState">to delete local copy state</param>
		/// <returns>FileVersion[] - the array of FileVersions that have been checked-in</returns>
		public List<FileVersion> ExecuteCheckinUsingOperationNodes(List<Connectivity.Explorer.Document.PluginOperationNode> opNodes,
			List<Connectivity.Services.Document.BOMData> bomData, string comment, bool keepCheckedOutState, bool deleteLocalCopyState, bool allowCancel, bool breakDwfLinks)
		{
			// Only nodes that allow checkout are turned into items. pos still advances for every
			// node, so bomData must be aligned one-to-one with opNodes, including the skipped
			// ones.
			List<EnhancedHierarchyItem> ehis = new List<EnhancedHierarchyItem>();
			int pos = 0;
			foreach (Connectivity.Explorer.Document.PluginOperationNode pon in opNodes)
			{
				if (pon.CheckoutAllowed)
				{
					EnhancedHierarchyItem ehi = new EnhancedHierarchyItem((pon.VirtualPath).ToString(), pon.FileVersion);
					ehi.CheckInName = pon.NewFileName;
					ehi.LocalPath = pon.LocalPath;
					ehi.ForceCheckinComment = pon.CheckInComment;
					// bomData must have at least as many entries as opNodes. Otherwise the indexer
					// throws.
					ehi.FileVersion.BOMData(bomData[pos]);
					ehis.Add(ehi);
				}
				pos += 1;
			}

			// Since this routine had been used in the plugin operation node path
			// we do not need to specify the child and parent depndencies, since the
			// data is already available in the plugin operation node.
			return ExecuteCheckinUsingEnhancedHierarchyItems(ehis, comment, keepCheckedOutState, deleteLocalCopyState, allowCancel, false, breakDwfLinks);
		}

		#endregion //Inventor Check-In Using Bill of Material Data

		#region Check-In Task Delegates

		/// <summary>
		/// The check-in operation processes one item at a time, providing hooks for pre- and post-processing. For
		/// this check-in delegate, the operation is done via checkin task delegates. This delegate does the error
		/// handling for the check-in workflow.
		/// </summary>
		/// <param name="ex">The exception that was thrown</param>
		private void DoCheckinErrorHandling(Exception ex)
		{
			// Simply report problem
			Library.ShowError(ex, null);
		}

		/// <summary>
		/// The check-in operation processes one item at a time, providing hooks for pre- and post-processing. For
		/// this check-in delegate, the operation is done via checkin task delegates. This delegate does the pre-
		/// processing for the check-in workflow. The ordered list's items are provided for reference to a custom
		/// check-in utility subclass.
		/// </summary>
		/// <param name="orderedItemWithChildren">The ordered list of check-in items</param>
		private void PreProcessCheckinOperation(List<CheckInWorkflow.ItemWithChildren> orderedItemWithChildren)
		{
			// m_itemCount is the divisor in PostProcessCheckinStep, so it is set here before any
			// step runs.
			m_itemCount = orderedItemWithChildren.Count;

			string dialogTitle = string.Format(Resource.checkinBarTitle, "0", "1", m_itemCount.ToString());
			string text3 = Resource.checkinBarLabel3;
			m_progressDlg.ReportProgress(0, dialogTitle, m_progressDlg.Text1, m_progressDlg.Text2, text3);

			long cumulativeSizeOfUpload = 0;
			// The total is taken from the stored version sizes, not from the local files.
			foreach (CheckInWorkflow.ItemWithChildren iwc in orderedItemWithChildren)
			{
				cumulativeSizeOfUpload += iwc.m_ehi.FileVersion.FileSize;
			}
			string text2 = string.Format(Resource.checkinProgressBarTotalSizeLabel, Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(cumulativeSizeOfUpload));

			m_progressDlg.ReportProgress(0, dialogTitle, m_progressDlg.Text1, text2, m_progressDlg.Text3);

			// These lists are recreated on every operation, so results do not carry over between
			// checkins.
			m_updateIExplObjs = new List<File>(m_itemCount);
			m_checkedInFileVersions = new List<FileVersion>();
		}

		/// <summary>
		/// The check-in operation processes one item at a time, providing hooks for pre- and post-processing. For
		/// this check-in delegate, the operation is done via checkin task delegates. This delegate does the pre-
		/// processing duty for each step of the check-in workflow.
		/// </summary>
		/// <param name="itemWithChildren">The items and its children, etc., to be checked-in at this step</param>
		/// <returns>True if cancelled; false, otherwise</returns>
		private bool PreProcessCheckinStep(CheckInWorkflow.ItemWithChildren itemWithChildren)
		{
			// A pending cancel stops the workflow before this item starts, and the counter is not
			// advanced.
			if (m_progressDlg.CancellationPending)
			{
				return true;
			}
			// m_curItem is a field and is only ever incremented. PostProcessCheckinStep reads it
			// for the percent and the title.
			++m_curItem;
			string text1;
			text1 = string.Format(Resource.checkinBarLabel, itemWithChildren.m_ehi.VirtualPath);

			text1 = RequestWrapper.FormatUserReadablePath(text1, System.IO.Path.AltDirectorySeparatorChar);
			// The percent is kept as it is. Only the label changes until the item finishes.
			m_progressDlg.ReportProgress((int)m_progressDlg.PercentageComplete, text1);
			return false;
		}

		/// <summary>
		/// Passes each dependency through unchanged.
		/// </summary>
		private FileVersion.Dependency ProcessCheckinGetFileVersionDependency(FileVersion.Dependency fvd, CheckInWorkflow.ItemWithChildren itemWithChildren)
		{
			return fvd;
		}

		/// <summary>
		/// The check-in operation processes one item at a time, providing hooks for pre- and post-processing. For
		/// this check-in delegate, the operation is done via checkin task delegates. Here, the post-processing of
		/// the check-in workflow for each step is implemented by this delegate.
		/// </summary>
		/// <param name="itemWithChildren">the item and its children, etc., to be checked-in at this step</param>
		/// <param name="newFileVersion">the new version file</param>
		private void PostProcessCheckinStep(CheckInWorkflow.ItemWithChildren itemWithChildren, FileVersion newFileVersion)
		{
			m_updateIExplObjs.Add(newFileVersion.File);
			// Overall percent counts completed items, not bytes: with 3 of 4 items done, 3 * 100 /
			// 4 gives 75. Integer division rounds down, so 100 is reached only after the last
			// item.
			int totalPercentDone = m_curItem * 100 / m_itemCount;
			string dialogTitle = m_progressDlg.DialogTitle;
			// The title names the next item to be checked in, so it is rebuilt only while items
			// remain. After the last item, the existing title is kept.
			if (m_curItem < m_itemCount)
			{
				int curpos = m_curItem + 1;
				dialogTitle = string.Format(Resource.checkinBarTitle, totalPercentDone.ToString(), curpos.ToString(), m_itemCount.ToString());
			}

			m_progressDlg.ReportProgress(totalPercentDone, dialogTitle, m_progressDlg.Text1, m_progressDlg.Text2, m_progressDlg.Text3);
		}

		/// <summary>
		/// The check-in operation processes one item at a time, providing hooks for pre- and post-processing. For
		/// this check-in delegate, the operation is done via checkin task delegates. This delegate does the post-
		/// processing for the check-in workflow.
		/// </summary>
		private void PostProcessCheckinOperation()
		{
		}

		private void PostProcess()
		{
		}

		#endregion

		#region Check-In Worker Thread
		private int m_curItem;

		private void m_progressBar_DoWork(object sender, DoWorkEventArgs e)
		{
			CheckinUtilThreadData td = e.Argument as CheckinUtilThreadData;
			// The work is cancelled rather than run without data or a progress target.
			if (td == null || td.ProgressBar == null)
			{
				e.Cancel = true;
				return;
			}

			td.ReturnValue = td.Workflow.Checkin(td.SelectedEnhancedHierarchyItems,
                td.Comment, td.KeepCheckedOutState, td.DeleteLocalCopyState, td.CreateRev,td.BreakLinks);
		}
		#endregion

		#region Check-In Add Depdendency process

		// Returns a collection of all new file dependencies to add
		private List<FileVersion.Dependency> ProcessEstablishOrderOfCheckInGetChildDepencencies(EnhancedHierarchyItem ehi)
		{
			// Both tables are keyed by the file's master id and hold at most one dependency per
			// file.
			long lfId = ehi.File.MasterId;
			File theFile = ehi.FileVersion.File;
			List<FileVersion.Dependency> deps = new List<FileVersion.Dependency>();
			// consolidate all the dependencies that may need to be added
			if (m_fIdToNewDepsTable != null && m_fIdToNewDepsTable.Count > 0 && m_fIdToNewDepsTable.ContainsKey(lfId))
			{
				// A null entry in the table is skipped.
				FileVersion.Dependency newDep = m_fIdToNewDepsTable[lfId];
				if (newDep != null)
				{
					deps.Add(newDep);
				}
			}
			//Caching of Child dependencies
			FileVersion parentVersion = theFile.GetFileVersion(
				ConnectionManager.Instance.Connection,
				theFile.MaxCheckedInVersionNumber);

			// List any dangling 3rd party deps that do not make sense anymore.
			// This case happens as a part of ReWriting documents for relationships.
			deps.AddRange(RequestWrapper.GetChildDependenciesRequestWrapper(parentVersion,
				File.Attributes.NoFilter));

			if (m_fIdToDepsToBreakTable != null && m_fIdToDepsToBreakTable.Count > 0 && m_fIdToDepsToBreakTable.ContainsKey(lfId))
			{
				FileVersion.Dependency fvdToBreak = m_fIdToDepsToBreakTable[lfId];
				// Removal depends on Dependency equality. Only the first equal entry is removed.
				if (deps.Contains(fvdToBreak))
				{
					deps.Remove(fvdToBreak);
				}
			}
			return deps;
		}
	}
	#endregion Check-In Add Dependency PRocess
}
