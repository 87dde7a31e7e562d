namespace Connectivity.Explorer.Document
{
	using System;
	using System.IO;
	using System.Collections;
	using Connectivity.Services.Document;
	using Connectivity.Common;
	using DocumentProxy = Connectivity.Proxies.Document.DocumentServiceProxy;

	/// <summary>
	/// General utility class for making operations easier when performing Edit command.
	/// </summary>
	public class EditCommandHelper
	{
		#region Class Member Variables

		// File version for the file to be edited.
		protected FileVersion           m_fileVersion               = null;
		// folder object for the file version being edited
		protected Folder                m_folder                    = null;
		// List of downloaded files (EnhancedHierarchyItem)
		protected ArrayList             m_downloadList              = null;
		// List of checkedout files (EnhancedHierarchyItem)
		protected ArrayList             m_checkoutList              = null;
		// List of dependent items (EnhancedHierarchyItem)
		protected ArrayList             m_ehiDepList                = null;
		// The specific file to edit
		private EnhancedHierarchyItem   m_fileToEditRecord          = null;
		// Standard download settings.
		private DownloadSettings m_settings = new DownloadSettings(false,"downloadFileVersionCheckedOutFile",
																"getLatestConfirmReplaceNewer",
																"checkoutConfirmReplaceOlder");


		#endregion //Class Member Variables

		#region Constructor
		/// <summary>
		/// EditCommandHelper constructor, which takes the FileVersion being edited.
		/// </summary>
		/// <param name="fileVersion">FileVersion being edited.</param>
		/// <param name="folderForFV">Folder holding the FileVersion being edited.</param>
		public EditCommandHelper(FileVersion fileVersion, Folder folderForFV)
		{
			// m_ehiDepList stays null until GetDependents runs, so AddAdditionalDependent and
			// DownloadDependents must only be called after it.
			m_fileVersion       = fileVersion;
			m_folder            = folderForFV;
			m_downloadList      = new ArrayList();
			m_checkoutList      = new ArrayList();
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// accessor for the m_fileVersion to edit.
		/// </summary>
		/// <remarks>
		/// This is the initial fileversion used to construct the object.
		/// </remarks>
		public FileVersion EditFileVersion
		{
			get
			{
				return m_fileVersion;
			}
		}

		/// <summary>
		/// accessor for the local path of the file-to-edit or string.Empty if not initialized.
		/// </summary>
		public string EditFileLocalPath
		{
			get
			{
				// The record is set only by GetDependents, and only when a dependent has the edit
				// file's master id and sits in m_folder.
				if (m_fileToEditRecord == null)
				{
					return string.Empty;
				}
				return m_fileToEditRecord.LocalPath;
			}
		}

		/// <summary>
		/// accessor for the virtual folder path of the file-to-edit or string.Empty if not initialized.
		/// </summary>
		public string EditFileVirtualFolderPath
		{
			get
			{
				if (m_fileToEditRecord == null)
				{
					return string.Empty;
				}
				// The virtual path must contain a '/'. For example, "$/Designs/part.ipt" gives
				// "$/Designs".
				string fileVpath = m_fileToEditRecord.VirtualPath;
				return fileVpath.Substring(0,fileVpath.LastIndexOf("/"));
			}
		}


		#endregion //Properties

		#region Methods

		/// <summary>
		/// The  method collects all the dependents for the selection, performs some filltering.
		/// </summary>
		public bool GetDependents()
		{
			// Get all dependencies.
			m_ehiDepList = EnhancedHierarchyItem.GetDependencyList(m_fileVersion, 
				FileVersion.DependencyRelationEnum.All, true,true,true,Connectivity.Services.Document.File.Attributes.AllNonCloaked);

			// A null or empty dependency list is reported the same way as a lost selection.
			if (m_ehiDepList == null || m_ehiDepList.Count == 0)
			{
				CommonMessageBox.Show(Utilities.ResourceUtil.GetString("itemsLostFromSelectionSet"),Utilities.ResourceUtil.GetString("editError"));
				return false;
			}

			// check for any instances in structure where filename and fileversion don't match.
			ArrayList newList = new ArrayList();
			bool found = false;
			bool cloakedfile = false;

			// Cloaked files are skipped and remembered. Entries with the edit file's master id but
			// in another folder are dropped. Every other dependent is kept.
			foreach (EnhancedHierarchyItem ehiDeps in m_ehiDepList)
			{
				FileVersion ehiFileVersion = ehiDeps.FileVersion;
				if (ehiFileVersion.File.Cloaked == true)
				{
					cloakedfile = true;
					continue;
				}

				// does name match the fileversion specified.
				string ehiFilename = ehiDeps.VirtualPath;
				string ehiFileFolderPath = ehiFilename.Substring(0,ehiFilename.LastIndexOf("/"));
				bool addFVtoList = true;

				// first check is someone has switched the fileversion for this name.
				if (ehiFileVersion.MasterId == m_fileVersion.MasterId)
				{
					// file and fileversion match, check that folder is correct
					if (string.Compare(ehiFileFolderPath,m_folder.FullName, true, 
						System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						// If several entries match, the last one becomes the edit record, and each
						// one not checked out is added to m_checkoutList.
						m_fileToEditRecord = ehiDeps;
						found = true;
						// Don't checkout if its already checked-out.
						if (ehiFileVersion.File.CheckedOut == false)
						{
							// Check out to a temporary directory and undo the checkout right away,
							// so the file in the working folder is left untouched.
							ehiFileVersion.File.CheckoutLatestFileVersion(ehiFileVersion.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0],
								System.Environment.MachineName,
								Connectivity.Common.Utilities.GetTemporaryDirName(),Utilities.ResourceUtil.GetString("editCheckoutComment"),
								null, VaultUtils.CommandMultiSiteSyncProvider);
							ehiFileVersion.File.UndoCheckout(null);
							// CheckoutEditFile and UndoCheckoutEditFile act only when this record
							// is the first entry of m_checkoutList.
							m_checkoutList.Add(ehiDeps);
						}
					}
					else
					{
						// Don't add to download or checkout list because its not in the selected folder.
						addFVtoList = false;
					}
				}

				// added the item to list unless its not in the folder for the selection
				if (addFVtoList == true)
				{
					newList.Add(ehiDeps);
				}
			}

			// From here on, only the kept items are used for local paths and downloads.
			m_ehiDepList = newList;

			// This test comes before the cloaked-file test, so m_fileToEditRecord is non-null when
			// its name is formatted into the message below.
			if (!found)
			{
				CommonMessageBox.Show(Utilities.ResourceUtil.GetString("itemsLostFromSelectionSet"),Utilities.ResourceUtil.GetString("editError"));
				return false;
			}

			// check for unreadable files.
			if (cloakedfile == true)
			{
				string msg = string.Format(Utilities.ResourceUtil.GetString("editInAccessibleFile"),m_fileToEditRecord.Name);
				CommonMessageBox.Show(msg,Utilities.ResourceUtil.GetString("editError"));
				return false;
			}

			return true;
		}

		/// <summary>
		/// This method returns all the file and FileVersion objects for the dependencies checked out.
		/// </summary>
		/// <returns>List of realized instances set checked out recursively.</returns>
		public ArrayList CheckedoutFilesList
		{
			get
			{
				return m_checkoutList;
			}
		}

		/// <summary>
		/// This method adds an EnhancedHierarchyItem to the m_ehiDepList.
		/// </summary>
		/// <param name="fv">FileVersion to add.</param>
		/// <param name="fullVirtualPath">Virtual path containing file name.</param>
		public EnhancedHierarchyItem AddAdditionalDependent(FileVersion fv, string fullVirtualPath)
		{
			// The item joins m_ehiDepList only. It is considered for download only if this is
			// called before DownloadDependents.
			EnhancedHierarchyItem ehi = new EnhancedHierarchyItem( fullVirtualPath, fv);
			m_ehiDepList.Add(ehi);
			return ehi;
		}

		/// <summary>
		/// Application singleton accessor to allow use of	explorerapps machine verify method 
		/// </summary>
		private static Connectivity.Application.VaultBase.ApplicationClass VaultExplorerAppBase
		{
			get 
			{ 
				return Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance;
			}
		}

		/// <summary>
		/// The method downloads the files after setting the local folder.
		/// </summary>
		public bool DownloadDependents()
		{
			// Get the folder object from current working folder.
			string virtualPath = VaultHierarchyItem.FindCommonRootPath(m_ehiDepList);
			string srcLogRoot = VaultExplorerAppBase.CurrentWorkingFolder.Retrieve(virtualPath);
			if (srcLogRoot != null && !Common.Vault.CurrentWorkingFolder.ValidateDirectoryName(srcLogRoot))
			{
				CommonMessageBox.Show(Utilities.ResourceUtil.GetString("directoryErrorMessage"),
					Utilities.ResourceUtil.GetString("directoryErrorCaption"), ButtonType.OK);
				return false;
			}

			// verify source local path does exist.
			if (srcLogRoot == null)
			{
				string msg = string.Format(Utilities.ResourceUtil.GetString("workingFolderNotSet"), virtualPath);
				CommonMessageBox.Show(msg,Utilities.ResourceUtil.GetString("editError"));
				return false;
			}

			// Set the local path for the files.
			EnhancedHierarchyItem.FormLocalPathsFromVirtualPaths(m_ehiDepList, virtualPath, srcLogRoot);

			// An unchecked-out file is downloaded unless it is the edit file, which is left to
			// CheckoutEditFile. A file checked out by another user is always downloaded. A file
			// checked out by the current user is downloaded only when its local copy is missing,
			// so local edits are not overwritten.
			foreach(EnhancedHierarchyItem ehi in m_ehiDepList)
			{
				FileVersion fv = ehi.FileVersion;
				if (fv.File.CheckedOut == false)
				{
					if (fv.File.MasterId != m_fileToEditRecord.File.MasterId)
					{
						m_downloadList.Add(ehi);
					}
				}
				else
				{
					if (VaultExplorerAppBase.VaultManager.Connection.SecurityContext.UserID != fv.File.CheckedOutUserId)
					{
						m_downloadList.Add(ehi);
					}
					else
					{
						FileInfo fi = new FileInfo(ehi.LocalPath);
						if (fi.Exists == false)
						{
							m_downloadList.Add(ehi);
						}
					}
				}
			}

			// Initial synch push.
			if (m_downloadList.Count > 0)
			{
				// Check the different file states here
				EnhancedHierarchyItem.FillInLocalFileStatus(m_downloadList);

				// download files and cleanup on error.
				return EnhancedHierarchyItem.DownloadDirCreationHelper(m_downloadList,
																		new EnhancedHierarchyItemDownloadDelegate(this.DoFileDownload));
			}
			else
			{
				// Having nothing to download counts as success.
				return true;
			}
		}

		/// <summary>
		/// This method will do a checkout of the file that is to be edited using the existing
		/// local file if applicable to do so.
		/// </summary>
		public void CheckoutEditFile()
		{
			// This does nothing when GetDependents never found the edit record.
			if (m_fileToEditRecord != null)
			{
				// clear the read-only attribute.
				FileInfo fi = new FileInfo(m_fileToEditRecord.LocalPath);
				if (fi.Exists == true)
				{
					fi.Attributes &= (~FileAttributes.ReadOnly);
				}

				// check the file out - ignore downloads because we don't want to confuse the user
				// about initial checkout vs. getting the latest before the actual checkout took place.
				string virtPath = EditFileVirtualFolderPath;
				Folder folder = Folders.GetFolderByPath(virtPath);

				// The list is non-empty only when GetDependents saw an unchecked-out entry. An
				// edit file that was already checked out is left as it is.
				if (m_checkoutList.Count > 0)
				{
					// under certain conditions a checkout needs to be done with the give path
					// otherwise a download will be done during the checkout, leaving
					// the user with an extra prompt.
					EnhancedHierarchyItem.FillInLocalFileStatus(m_checkoutList);

					EnhancedHierarchyItem ehi = (EnhancedHierarchyItem)m_checkoutList[0];
					// Only the first list entry is tested, and by reference.
					if (ehi == this.m_fileToEditRecord)
					{
						// Absent passes the local path as the last path argument too. Same passes
						// null. Any status not handled below leaves the file not checked out.
						if (ehi.LocalFileStatus == LocalFileState.Absent)
						{
							this.m_fileToEditRecord.File.CheckoutLatestFileVersion(folder,
								System.Environment.MachineName, this.m_fileToEditRecord.LocalPath,
								Utilities.ResourceUtil.GetString("editCheckoutComment"), this.m_fileToEditRecord.LocalPath, VaultUtils.CommandMultiSiteSyncProvider);
						}
						else if (ehi.LocalFileStatus == LocalFileState.Same)
						{
							this.m_fileToEditRecord.File.CheckoutLatestFileVersion(folder,
								System.Environment.MachineName, this.m_fileToEditRecord.LocalPath,
								Utilities.ResourceUtil.GetString("editCheckoutComment"), null, VaultUtils.CommandMultiSiteSyncProvider);
						}
						else if (ehi.LocalFileStatus == LocalFileState.Newer)
						{
							object[] promptArgs = new object[1];
							promptArgs[0] = this.m_fileToEditRecord.Name;
							EPromptResponse response = ExplorerPromptManager.PromptManager.GetAnswer("checkoutConfirmReplaceNewer",promptArgs);
							// Accepting the prompt takes the Absent path, and refusing it takes
							// the Same path. The Older branch below works the same way.
							if( response == EPromptResponse.Ok || response == EPromptResponse.Yes )
							{
								this.m_fileToEditRecord.File.CheckoutLatestFileVersion(folder,
									System.Environment.MachineName, this.m_fileToEditRecord.LocalPath,
									Utilities.ResourceUtil.GetString("editCheckoutComment"), this.m_fileToEditRecord.LocalPath, VaultUtils.CommandMultiSiteSyncProvider);
							}
							else
							{
								this.m_fileToEditRecord.File.CheckoutLatestFileVersion(folder,
									System.Environment.MachineName, this.m_fileToEditRecord.LocalPath,
									Utilities.ResourceUtil.GetString("editCheckoutComment"), null, VaultUtils.CommandMultiSiteSyncProvider);
							}
						}
						else if (ehi.LocalFileStatus == LocalFileState.Older)
						{
							object[] promptArgs = new object[1];
							promptArgs[0] = this.m_fileToEditRecord.Name;
							EPromptResponse response = ExplorerPromptManager.PromptManager.GetAnswer("checkoutConfirmReplaceOlder",promptArgs);
							if( response == EPromptResponse.Ok || response == EPromptResponse.Yes )
							{
								this.m_fileToEditRecord.File.CheckoutLatestFileVersion(folder,
									System.Environment.MachineName, this.m_fileToEditRecord.LocalPath,
									Utilities.ResourceUtil.GetString("editCheckoutComment"), this.m_fileToEditRecord.LocalPath, VaultUtils.CommandMultiSiteSyncProvider);
							}
							else
							{
								this.m_fileToEditRecord.File.CheckoutLatestFileVersion(folder,
									System.Environment.MachineName, this.m_fileToEditRecord.LocalPath,
									Utilities.ResourceUtil.GetString("editCheckoutComment"), null, VaultUtils.CommandMultiSiteSyncProvider);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// This method will undo checkout on the edited file and set it back to read-only.
		/// </summary>
		public void UndoCheckoutEditFile()
		{
			if (m_fileToEditRecord != null)
			{
				// undo the checkout.
				if (m_checkoutList.Count > 0)
				{
					EnhancedHierarchyItem ehi = (EnhancedHierarchyItem)m_checkoutList[0];
					if (ehi == this.m_fileToEditRecord)
					{
						// GetLatestFileVersion runs before CheckedOut is tested, and the undo runs
						// only while the file is still checked out.
						ehi.File.GetLatestFileVersion();
						if (ehi.File.CheckedOut)
						{
							ehi.File.UndoCheckout(null);
						}
					}
				}

				// set the file back to read-only
				FileInfo fi = new FileInfo(m_fileToEditRecord.LocalPath);
				if (fi.Exists == true)
				{
					fi.Attributes |= FileAttributes.ReadOnly;
				}
			}
		}

		/// <summary>
		/// This method will return all the files which need to be refreshed in the Explorer.
		/// </summary>
		/// <returns>All files which need to be refreshed.</returns>
		public System.Collections.ArrayList GetRefreshList()
		{
			// Files from both lists are included, each only once, with download entries first.
			// Contains matches with Equals.
			System.Collections.ArrayList refreshList = new System.Collections.ArrayList();
			
			foreach (EnhancedHierarchyItem ehi in this.m_downloadList)
			{
				if (refreshList.Contains(ehi.File) == false)
				{
					refreshList.Add(ehi.File);
				}
			}

			foreach (EnhancedHierarchyItem ehi in this.m_checkoutList)
			{
				if (refreshList.Contains(ehi.File) == false)
				{
					refreshList.Add(ehi.File);
				}
			}

			return refreshList;
		}

		/// <summary>
		/// This method downloads the file version of a single EnhancedHierarchyItem.
		/// </summary>
		/// <param name="ehi">Item to download.</param>
		/// <returns>The result of the download.</returns>
		private bool DoFileDownload(EnhancedHierarchyItem ehi)
		{
			// Each download uses the same m_settings and its three prompt keys.
			return EnhancedHierarchyItem.DownloadFileVersion(ehi, m_settings, VaultUtils.CommandMultiSiteSyncProvider);
		}

		#endregion //Methods
	}
}
