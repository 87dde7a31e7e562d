using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Handles business logic associated with Checking out the latest version of selected file
	/// versions and downloading the corresponding FileVersions
	/// </summary>
	public class RestoreFilesWorkflow
	{
		#region methods
		/// <summary>
		/// Entry point for restoring set of files
		/// </summary>
		/// <param name="filePathList"></param>
		/// <param name="restoreComment"></param>
		/// <param name="userId"></param>
		/// <returns></returns>
		public virtual List<FileVersion> Restore(List<FilePath> filePathList, string restoreComment, long userId)
		{
			List<FileVersion> restoredFileVersionList = null;
			ArrayList fileNameProspects = new ArrayList();
			var fileList = new List<File>();
            string[] filenames = new string[filePathList.Count];
            string[] filepaths = new string[filePathList.Count];
			// An empty list returns null, and so do blocked restores; callers must handle null.
			if (filePathList.Count == 0)
			{
				return restoredFileVersionList;
			}
			for (int i = 0; i < filePathList.Count;i++ )
			{
					FilePath fp = filePathList[i];
					File file = fp.File;
					string newPath = fp.Folder.FullName + Path.AltDirectorySeparatorChar + fp.File.Name;

					//walk the checkedouts
					if (file.CheckedOut)
					{
                        List<FileVersion> versionList = RequestWrapper.GetFileVersionsRequestWrapper(file, false);
						// Assumes the version list is ordered oldest first, so the last entry is
						// the latest; its creator is named in the checked-out message.
						FileVersion latestVersion = versionList[versionList.Count - 1];
						fileNameProspects.Add(new RestrictionReasonPair(newPath,
										String.Format(Resource.labelRestoreCheckedoutRestrictionReason, latestVersion.CreateUserName)));
					}
					// The restore name comes from the selected old version, which may differ from
					// the file's current name.
					filenames[i] = file.FileVersion.Name;
					filepaths[i] = newPath;
					fileList.Add(file.FileVersion.File);
			}

			// When unique names are required vault-wide, names are checked against the latest
			// paths across the vault. Otherwise only the files in each target folder are compared.
			if(RequestWrapper.GetUniqueFileNameRequiredRequestWrapper())
			{
                List<List<FileVersion.Path>> pathlists = RequestWrapper.GetLatestVersionPathsByNamesRequestWrapper(filenames);
				if (pathlists.Count > 0)
				{
							// filepaths is indexed in the same order as fileList, which both
							// follow filePathList.
							ArrayList restrictions = DuplicateFileUtil.GatherCheckInFilesRestrictionsList(fileList, filepaths, pathlists);
							if (restrictions.Count > 0)
							{
								foreach (RestrictionReasonPair pair in restrictions)
								{
									fileNameProspects.Add(pair);
								}
							}
				}
			}
			else
			{
					Dictionary<Folder, List<File>> folderFiles = new Dictionary<Folder, List<File>>();
					int fileRecordCount = 0;
					bool cloakFile = false;
					foreach (File file in fileList)
					{
							string filepath = filepaths[fileRecordCount];
						Folder folder = filePathList[fileRecordCount].Folder;
						List<File> candidateFileList = null;
							if(folderFiles.ContainsKey(folder))
							{
								candidateFileList = folderFiles[folder];
							}
							else
							{
								// Folder contents are fetched once per folder and cached, so
								// several selected files in one folder cost a single request.
								candidateFileList = RequestWrapper.GetFilesRequestWrapper(folder, File.Attributes.Filesize, false);
								folderFiles.Add(folder, candidateFileList);
							}
							foreach (File candidateFile in candidateFileList)
							{
								if (candidateFile.Cloaked)
								{
									// A cloaked file is reported only once, however many are
									// found, and its name is not shown.
									if (!cloakFile)
									{
										string reason = Resource.someFilesAreInaccessibleDueToSecurityRestrictions;
										fileNameProspects.Add(new RestrictionReasonPair(Resource.cloakedFiles, reason));
										cloakFile = true;
									}
								}
								else
								{
									// A case-insensitive name match on a different master id means
									// another file already uses this name in the folder.
									if ((string.Compare(candidateFile.Name, filenames[fileRecordCount], true) == 0)
										&& (candidateFile.MasterId != file.MasterId))
									{
										string reason = String.Format(Resource.renameAlreadyExistInVault, filepath);
										fileNameProspects.Add(new RestrictionReasonPair(filenames[fileRecordCount], reason));
									}
								}
							}
							fileRecordCount++;
					}
			}

			// Any blocker stops the whole restore before anything is checked out or downloaded;
			// the handler receives the full list and the method returns null.
			if (fileNameProspects.Count > 0)
			{
				if (RestoreErrorHandler != null)
				{
					RestoreErrorHandler.Invoke(fileNameProspects);
				}
				return restoredFileVersionList;
			}

			// A unique subfolder per restore keeps local downloads from separate runs apart.
			DirectoryInfo tempDirectory = RequestWrapper.GetTemporaryDirectoryRequestWrapper(Guid.NewGuid().ToString());
			List<FilePathLocalPathPair> fpList = new List<FilePathLocalPathPair>();
			try
			{
				if (PreProcessRestoreOperationHandler != null)
				{
					PreProcessRestoreOperationHandler.Invoke(filePathList);
				}

                FileResolutionSettings m_resolutionSettings = new FileResolutionSettings();
				// Reference resolution is skipped for both the checkout and the downloads.
				m_resolutionSettings.IgnoreResolve = true;

				//checkout from a tunneled object
				foreach (FilePath fp in filePathList)
				{
					if (PreProcessRestoreStepHandler != null)
					{
						PreProcessRestoreStepHandler.Invoke(fp);
					}

					//remove any filesystem attributes that would prevent a download of this file
					string path = fp.Folder.FullName.Substring(1, fp.Folder.FullName.Length - 1);
					path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
					// The folder's full name starts with a separator, so the first character is
					// dropped and the rest is appended under the temporary directory. For example,
					// folder "$/Designs/Parts" with file "a.ipt" becomes
					// "<temp>/Designs/Parts/a.ipt" in local separators.
					path = tempDirectory.FullName + path + Path.DirectorySeparatorChar + fp.File.FileVersion.Name;
					FileInfo fileInfo = new FileInfo(path);
					// A leftover local copy from an earlier run may be read-only, which would
					// block the download, so its attributes are reset first.
					if (fileInfo.Exists)
					{
						//clear attributes on file
                        RequestWrapper.SetFileAttributesRequestWrapper(path, FileAttributes.Normal);
					}

					fpList.Add(new FilePathLocalPathPair(fp, path));

					//make sure the latest version of this file is checked out
					try
					{
						RequestWrapper.CheckoutLatestFileVersionRequestWrapper(fp.File,
																				 fp.Folder,
																				 System.Environment.MachineName,
																				 fp.File.CheckedOutSpec,
																				 Resource.labelRestoreCheckoutComment,
																				 string.Empty,
																				 VaultUtils.CommandMultiSiteSyncProvider, m_resolutionSettings);
					}
					catch (Exception ex)
					{
                        // A failed checkout is tolerated only when the file is already checked out
                        // to this same user; any other failure is rethrown and triggers the
                        // rollback below.
                        if (!RequestWrapper.GetLatestFileRequestWrapper(fp.File).CheckedOut || fp.File.CheckedOutUserId != userId)
						{
							throw ex;
						}
						//if the file has already been checked out to us we can continue
					}

					if (PostProcessRestoreStepHandler != null)
					{
						PostProcessRestoreStepHandler.Invoke(fp);
					}
				}

				//download the files
				foreach (FilePathLocalPathPair fplp in fpList)
				{
					if (PreProcessRestoreDownloadStepHandler != null)
					{
						PreProcessRestoreDownloadStepHandler.Invoke(fplp);
					}
                    RequestWrapper.DownloadFileVersionRequestWrapper(fplp.OriginalFileVersion, fplp.LocalPath, VaultUtils.CommandMultiSiteSyncProvider, m_resolutionSettings);
                    // The parts list of the old version is attached so the check-in carries it
                    // with the restored content.
                    fplp.OriginalFileVersion.BOMData(RequestWrapper.GetBOMDataByFileVersionRequestWrapper(fplp.OriginalFileVersion));
					if (PostProcessRestoreDownloadStepHandler != null)
					{
						PostProcessRestoreDownloadStepHandler.Invoke(fplp);
					}
				}

				List<EnhancedHierarchyItem> workingHierarchyItems = new List<EnhancedHierarchyItem>();
				foreach (FilePathLocalPathPair fplp in fpList)
				{

					EnhancedHierarchyItem item = new EnhancedHierarchyItem(fplp.Path, fplp.OriginalFileVersion);
					// When the chosen old version had a different name, the check-in is forced to
					// use that older name.
					if (fplp.FilePathObject.File.Name != fplp.OriginalFileVersion.Name)
					{
						item.ForceCheckinName = fplp.OriginalFileVersion.Name;
					}
					item.LocalPath = fplp.LocalPath;
					item.Tag = fplp.OriginalFileVersion;

                    // Keeps only the first item for each file id, so a file selected twice is
                    // checked in once.
                    if (EnhancedHierarchyItem.SearchEhiListByFileID(workingHierarchyItems, item.File.Id) == null)
					{
						workingHierarchyItems.Add(item);
					}
				}

				//Perform check in
				CheckInWorkflow checkInWorkflow;
				if (GetCheckInWorkflowHandler != null)
				{
					checkInWorkflow = GetCheckInWorkflowHandler.Invoke();
				}
				else
				{
					checkInWorkflow = new CheckInWorkflow();
				}
				// Returns the versions created by the check-in; an exception here still undoes the
				// checkouts.
				restoredFileVersionList = checkInWorkflow.Checkin(workingHierarchyItems, restoreComment, false, true, false);
			}
			catch (Exception ex)
			{
				foreach (FilePathLocalPathPair fplp in fpList)
				{
					File file = fplp.FilePathObject.File;
					// Refreshes the file to its latest version first, so the checkout test reads
					// current state rather than the state captured before the failure.
					RequestWrapper.UpdateToLatestFileVersionRequestWrapper(file, false);
					//ensure the file is not checked out to us
					if (fplp.FilePathObject.File.CheckedOut && file.CheckedOutUserId == userId)
					{
                        RequestWrapper.UndoCheckoutRequestWrapper(file, string.Empty);
					}
				}
				// Rethrows after the rollback so the caller still sees the failure.
				throw ex;
			}
			return restoredFileVersionList;
		}
		#endregion methods

		#region types
		public delegate void RestoreErrorDelegate(ArrayList errorList);

		/// <summary>
		/// Allows for the customization of the restore process when it runs
		/// </summary>
		public RestoreErrorDelegate RestoreErrorHandler;

		/// <summary>
		/// Allows pre-processing of the restore operation
		/// </summary>
		/// <param name="filePathList"></param>
		public delegate void PreProcessRestoreOperationDelegate(List<FilePath> filePathList);

		/// <summary>
		/// Allows for the pre-process of each restore operation
		/// </summary>
		/// <param name="fp"></param>
		public delegate void PreProcessRestoreStepDelegate(FilePath fp);

		/// <summary>
		/// Allows for the post-process of each restore operation
		/// </summary>
		/// <param name="fp"></param>
		public delegate void PostProcessRestoreStepDelegate(FilePath fp);

		/// <summary>
		/// Allows for the the pre-process of each file restore step
		/// </summary>
		/// <param name="fplp"></param>
		public delegate void PreProcessRestoreDownloadStepDelegate(FilePathLocalPathPair fplp);

		/// <summary>
		/// Allows the for the the post-process of each fie restore step
		/// </summary>
		/// <param name="fplp"></param>
		public delegate void PostProcessRestoreDownloadStepDelegate(FilePathLocalPathPair fplp);

		/// <summary>
		/// Supplies the check-in workflow used to check in the restored files
		/// </summary>
		public delegate CheckInWorkflow GetCheckInWorkflowDelegate();

		/// <summary>
		/// Allows the for the pre-process of each file restore operation
		/// </summary>
		public PreProcessRestoreOperationDelegate PreProcessRestoreOperationHandler;

		/// <summary>
		/// Allows the for the pre-process of each file restore step
		/// </summary>
		public PreProcessRestoreStepDelegate PreProcessRestoreStepHandler;

		/// <summary>
		/// Allows the for the post-process of each file restore step
		/// </summary>
		public PostProcessRestoreStepDelegate PostProcessRestoreStepHandler;

		/// <summary>
		/// Allows the for the the pre-process of each file restore step
		/// </summary>
		public PreProcessRestoreDownloadStepDelegate PreProcessRestoreDownloadStepHandler;

		/// <summary>
		/// Allows the for the the post-process of each file restore step
		/// </summary>
		public PostProcessRestoreDownloadStepDelegate PostProcessRestoreDownloadStepHandler;

        ///
        /// Specifies the check-in plugin to use.
        /// 
        public GetCheckInWorkflowDelegate GetCheckInWorkflowHandler;
        #endregion types
    }
}
