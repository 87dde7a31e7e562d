/*
 * Runs the explorer's check-out command. OnExecute turns the current selection, or every file not
 * yet checked out under the navigated folder, into a file-version list. It wraps that list in a
 * CheckOutDataModel and hands it to DoCheckOut. The model expands the list through
 * IGetDependencies, drops cloaked items and maps vault paths onto a local directory. DoCheckOut
 * optionally shows CheckOutForm, lets LoadSelectedFilesList set aside files that cannot be checked
 * out, and has CheckoutManager check out the rest, after which the set-aside files are downloaded
 * read-only. VaultUtils.CommandMultiSiteSyncProvider is a static value that OnExecute sets before
 * DoCheckOut and clears after it, and the check-out and download calls read it.
 */
namespace Connectivity.Explorer.Document
{
	using System;
	using System.Windows.Forms;
	using System.IO;
	using System.Collections;
	using System.Text;

	using Connectivity.Common;
	using Connectivity.Explorer.Framework;
	using Connectivity.Explorer.Admin;
	using Connectivity.Explorer.User;
	using Connectivity.Services.Document;
	using Connectivity.Services.Document.Acquisition;
	using Connectivity.Proxies.Security;
	using System.Xml.Serialization;
	using Connectivity.Application.VaultBase;

	/// <summary>
	/// Explorer command that runs the check-out flow. m_loadFolder decides whether the input is the
	/// current selection or the contents of the navigated folder.
	/// </summary>
	public class CheckOutCommand : ExplorerCommand
	{
		/// <summary>
		/// Holds the inputs and outcome of one check-out: the expanded item list, the directories
		/// it maps onto, the user's options and the files set aside. The constructor loads the data
		/// at once, so a model is ready for CheckOutForm as soon as it exists.
		/// </summary>
		public class CheckOutDataModel
		{
			private IGetDependencies m_iGetDependencies;

			private Folder m_folder;

			private bool m_loadFromFolder;

			/// <summary>
			/// After Init this is the same ArrayList object as m_ehiList. Removals made by
			/// LoadSelectedFilesList are therefore seen through EHIList too, until either property
			/// is given a new list.
			/// </summary>
			private ArrayList m_selectedFiles;

			private ArrayList m_cloakedFiles;

			/// <summary>
			/// Maps the shared-file groups found in m_ehiList. It stays null when the dependency
			/// list is null or empty.
			/// </summary>
			private Hashtable m_sharedFilesHt;

			private bool m_dontGetLocalCopy;

			private ArrayList m_ehiList;

			private FileVersion.DependencyRelationEnum m_relations;

			/// <summary>
			/// Files dropped by LoadSelectedFilesList for a reason shown to the user. DoCheckOut
			/// later downloads them read-only, and OnExecute reports them to the change list.
			/// </summary>
			private ArrayList m_restrictedFiles = new ArrayList();

			private bool m_recurseChildren = true;

			private bool m_recurseParents = true;

			private bool m_specifyCheckoutFolder = true;

			private string m_virtualRootDir = string.Empty;

			private string m_checkOutDir = string.Empty;

			private string m_comment = string.Empty;

			/// <summary>
			/// initFolder must not be null, because its FullName is read here. Init then runs the
			/// dependency query, so constructing a model does server work.
			/// </summary>
			public CheckOutDataModel(IGetDependencies iGetDependencies, Folder initFolder, bool fromFolder,
				bool bSpecifyCheckOutDirectory)
			{
				this.m_iGetDependencies = iGetDependencies;
				this.m_folder = initFolder;
				this.m_loadFromFolder = fromFolder;
                this.m_specifyCheckoutFolder = bSpecifyCheckOutDirectory;

				this.m_virtualRootDir = initFolder.FullName;

				if(m_loadFromFolder)
				{
                    this.m_relations = ~FileVersion.DependencyRelationEnum.None;
				}
				else 
				{
					// we'll only continue checking the dependencies that were explicitly asked for
                    this.m_relations = FileVersion.DependencyRelationEnum.None; 
				}

				// Load the data			
				Init();
			}

		
				public Folder InitialFolder
			{
				get
				{
					return m_folder;
				}
			}

            public bool SpecifyCheckoutDirectory
            {
                get
                {
                    return m_specifyCheckoutFolder;
                }
            }

			public IGetDependencies GetDependencies
			{
				get 
				{
					return m_iGetDependencies;
				}
			}
		
			public ArrayList EHIList
			{
				get 
				{
					return m_ehiList;
				}
				set 
				{
					m_ehiList = value;
				}
			}

			public ArrayList CloakedFiles
			{
				get
				{
					return m_cloakedFiles;
				}
			}
		
			/// <summary>
			/// Changes to Relations, RecurseChildren and RecurseParents take effect only at the
			/// next RefreshData.
			/// </summary>
			public FileVersion.DependencyRelationEnum Relations
			{
				get
				{
					return m_relations;
				}
				set 
				{ 
					m_relations = value;
				}
			}

			public bool RecurseChildren
			{
				get 
				{
					return m_recurseChildren;
				}
				set 
				{ 
					m_recurseChildren = value;
				}
			}

			public bool RecurseParents
			{
				get 
				{
					return m_recurseParents;
				}
				set 
				{ 
					m_recurseParents = value;
				}
			}

			public string CheckOutDirectory
			{
				get 
				{
					return m_checkOutDir;
				}
				set 
				{ 
					m_checkOutDir = value;
				}
			}

			public string VirtualRootDirectory
			{
				get 
				{
					return m_virtualRootDir;
				}
				set 
				{
					m_virtualRootDir = value;
				}
			}

			public ArrayList SelectedFiles
			{
				get 
				{
					return m_selectedFiles;
				}
				set 
				{ 
					m_selectedFiles = value;
				}
			}

			public string Comment
			{
				get 
				{
					return m_comment;
				}
				set 
				{ 
					m_comment = value;
				}
			}

			/// <summary>
			/// When true, files are checked out without downloading, and LoadSelectedFilesList
			/// skips the local write-access check.
			/// </summary>
			public bool DontGetLocalCopyState
			{
				get
				{
					return m_dontGetLocalCopy;
				}
				set
				{
					m_dontGetLocalCopy = value;
				}
			}

			public ArrayList FilesRemovedDueToRestricions
			{
				get
				{
					return m_restrictedFiles;
				}
			}

			public Hashtable SharedFiles
			{
				get 
				{ 
					return m_sharedFilesHt;
				}
			}						
		
			private void Init()
			{
				// When the check-out dialog is suppressed, its saved options stand in for what the
				// user would have chosen on CheckOutForm. Otherwise the relation set starts empty
				// and the form may change it.
				if (ExplorerCheckOutDialogOptions.Suppressed)
				{
					this.m_relations = ExplorerCheckOutDialogOptions.DependencyRelation;
					this.m_recurseParents = ExplorerCheckOutDialogOptions.RecurseParents;
					this.m_dontGetLocalCopy = !ExplorerCheckOutDialogOptions.GetLatestVersion;
				}
				else
				{
					this.m_relations = FileVersion.DependencyRelationEnum.None;
				}
                
				// RefreshData must run before the next lines, which derive the root path and the
				// working folder from the loaded list.
				RefreshData();

				this.m_virtualRootDir = EnhancedHierarchyItem.GetRootVirtualPath(m_ehiList);
				// The local check-out directory is whatever the current working-folder mapping
				// returns for the common root of the list.
				this.m_checkOutDir = VaultExplorerAppBase.Instance.CurrentWorkingFolder.Retrieve(this.m_virtualRootDir);
				this.m_selectedFiles = m_ehiList;
			}

			/// <summary>
			/// Rebuilds m_ehiList from the dependency provider using the current relations and
			/// recursion flags. A caller can change those flags and call RefreshData to see the new
			/// set.
			/// </summary>
			private void ReloadFileVersionRelationshipView()
			{							
				ArrayList ehiList = null;
				m_sharedFilesHt = null;

				ehiList = m_iGetDependencies.GetDependencyList(this.m_relations, true, this.m_recurseChildren, this.m_recurseParents, 
					HiddenFilesVisibility.Setting);
				if (ehiList != null && ehiList.Count > 0) 
				{
					m_sharedFilesHt = EnhancedHierarchyItem.FindSharedFilesInList(ehiList);
				}
				
				this.m_ehiList = ehiList;
			}
		
			/// <summary>
			/// Prepares m_selectedFiles for the actual check-out. It assigns local paths, sorts out
			/// files that cannot be checked out, asks the user about shared files and restrictions,
			/// and removes rejected entries. abortCommand comes back true only when the user
			/// cancels the restrictions dialog.
			/// </summary>
			public void LoadSelectedFilesList(out bool abortCommand)
			{
		
				abortCommand = false;
				
				m_restrictedFiles.Clear();

				string localDirPath = this.m_checkOutDir;

				ExplorerModelEventManager.Release();

				// A null check-out directory leaves each item's existing LocalPath untouched.
				if(localDirPath != null)
				{
					// calculate the local path where these files will be checked out
					foreach(EnhancedHierarchyItem ehi in m_selectedFiles)
					{
						// The item's path below the virtual root is placed below localDirPath.
						ehi.LocalPath = VaultHierarchyItem.FormLocalPathFromVirtualPath(
											ehi.VirtualPath, this.m_virtualRootDir, localDirPath);
					}

				}
				
				// An empty selection has nothing to classify, and abortCommand stays false.
				if (m_selectedFiles.Count > 0) 
				{
					ArrayList filesSelf = new ArrayList();
					ArrayList filesSelfWrongDirectory = new ArrayList();
					ArrayList filesOthers = new ArrayList();
					ArrayList filesShared = new ArrayList();
					ArrayList filesLocked = new ArrayList();
					ArrayList filesNoPermDestination = new ArrayList();
					EnhancedHierarchyItem.CheckedOutToEnum checkedOutState;

					// sort out the files based on their check out state
					foreach(EnhancedHierarchyItem ehi in m_selectedFiles) 
					{
						// Locked files go only to filesLocked. Their check-out state and local
						// write access are not examined.
						if (ehi.File.Locked)
						{
							filesLocked.Add(ehi);
						}
						else
						{
							// sort out the checkout info and fill them into the arrays
							checkedOutState = ehi.QueryFileCheckedOutTo();
							switch (checkedOutState) 
							{
								case EnhancedHierarchyItem.CheckedOutToEnum.SELF :
								{
									filesSelf.Add(ehi);
									break;
								}
								case EnhancedHierarchyItem.CheckedOutToEnum.SELF_WRONG_DIR :
								{
									filesSelfWrongDirectory.Add(ehi);
									break;
								}
								case EnhancedHierarchyItem.CheckedOutToEnum.SOMEONE_ELSE :
								{
									filesOthers.Add(ehi);
									break;
								}
								case EnhancedHierarchyItem.CheckedOutToEnum.NO_ONE :
								{
									// Files checked out to no one stay in the selection with no
									// further action.
									break;
								}
							}

							// This local write check runs only when the file will be downloaded,
							// and apart from the switch above. One item can therefore sit in both
							// filesOthers and filesNoPermDestination.
							if (!DontGetLocalCopyState && FolderUtils.IsFileLocked(ehi.LocalPath, FileAccess.Write))
							{
								filesNoPermDestination.Add(ehi);
							}
						}
					}
					
					// remove the filesSelf from the original list
					foreach(EnhancedHierarchyItem ehi in filesSelf)
					{
						// Files already checked out to the current user in this location are
						// dropped silently. They are neither reported nor recorded as restricted.
						m_selectedFiles.Remove(ehi);
					}

					// find if there are any shares
					Hashtable shareHt = EnhancedHierarchyItem.FindSharedFilesInList(m_selectedFiles);

					// Share groups the user declines to resolve are collected here and later
					// reported as restrictions.
					Hashtable keepShareHt = new Hashtable();

					// all these files can be checked out into the same folder
					if (shareHt.Count > 0)
					{	
						IDictionaryEnumerator ide = shareHt.GetEnumerator();
						while (ide.MoveNext())
						{

							ArrayList shareGroup = ide.Value as ArrayList;
							ArrayList sameDirFiles = new ArrayList();

							// choose the first file from the shareGroup
							Connectivity.Services.Document.File shareFile = null;
							// Takes the first member's file, used only to list the folders the
							// shared file lives in.
							foreach(EnhancedHierarchyItem shareEhi in shareGroup)
							{
								if (shareFile == null)
								{
									shareFile = shareEhi.File;
									break;
								}
							}

							SelectFolder dlgOldFolder = 
								new SelectFolder(shareFile, shareFile.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection));


							DialogResult result = dlgOldFolder.ShowDialog();

							if (result == DialogResult.OK)
							{
								// remove incompatible files from the selection list
								foreach(EnhancedHierarchyItem shareEhi in shareGroup)
								{	
									// The folder is the virtual path up to its last slash, so
									// "$/Designs/Parts/bolt.ipt" gives "$/Designs/Parts". Members
									// in any other folder, compared ignoring case, leave the
									// selection, so one copy of the shared file remains.
									string shareEhiFolder = shareEhi.VirtualPath.Substring(0, shareEhi.VirtualPath.LastIndexOf("/"));
									if (string.Compare(dlgOldFolder.SelectedFolder.FullName, shareEhiFolder, true) != 0)
									{
										m_selectedFiles.Remove(shareEhi);
									}
								}
							}
							else
							{
								// Cancelling the folder choice keeps the whole group, and then
								// every one of its members is blocked.
								keepShareHt.Add(ide.Key, ide.Value);
							}
						}
					}

					// announce the ones which are not candidate to be checked out
					shareHt = keepShareHt;
					// The rest runs only if at least one category holds a file. Otherwise the
					// selection stays as trimmed so far.
					if (filesOthers.Count > 0 || filesSelfWrongDirectory.Count > 0 || shareHt.Count > 0 || filesNoPermDestination.Count > 0 || filesLocked.Count > 0)
					{
						ArrayList restrictedPairsList = new ArrayList();
						StringBuilder sb;

						foreach (EnhancedHierarchyItem ehi in filesSelfWrongDirectory)
						{
							sb = new StringBuilder();
							sb.Append(Utilities.ResourceUtil.GetString("checkOutFileIsAlreadyCheckedOutInAnotherDirectory"));
							sb.Append(Environment.NewLine);
							// The reason text names where the file is already checked out, when
							// that is known.
							if (ehi.File.CheckedOutSpec != null)
							{
								sb.Append("    ");	
								sb.Append(ehi.File.CheckedOutSpec);
							}
							restrictedPairsList.Add(
								new RestrictionsDialog.RestrictionReasonPair(ehi.File.Name, sb.ToString())
								);
						}

						foreach (EnhancedHierarchyItem ehi in filesOthers)
						{
							sb = new StringBuilder();
							sb.Append(Utilities.ResourceUtil.GetString("checkOutFileIsCheckedOutTo"));
							sb.Append(Environment.NewLine);
							// The reason shows the user name taken from the file's current
							// version.
							FileVersion fv = ehi.File.FileVersion;
							if (fv != null)
							{
								sb.Append("    ");
								sb.Append(fv.CreateUserName);
							}
							restrictedPairsList.Add(
								new RestrictionsDialog.RestrictionReasonPair(ehi.File.Name, sb.ToString())
								);
						}

						foreach (EnhancedHierarchyItem ehi in filesNoPermDestination)
						{
							string errorItemString = Utilities.ResourceUtil.Format("noFilePermission", ehi.File.Name);
							restrictedPairsList.Add(
								new RestrictionsDialog.RestrictionReasonPair(ehi.File.Name, errorItemString)
								);
						}

						foreach (EnhancedHierarchyItem ehi in filesLocked)
						{
							string errorItemString = Utilities.ResourceUtil.Format("specificFileIsLocked", ehi.File.Name);
							restrictedPairsList.Add(
								new RestrictionsDialog.RestrictionReasonPair(ehi.File.Name, errorItemString)
								);
						}

						IDictionaryEnumerator ide = shareHt.GetEnumerator();
						while (ide.MoveNext())
						{
							ArrayList shareGroup = ide.Value as ArrayList;

							sb = new StringBuilder();
							sb.Append(Utilities.ResourceUtil.GetString("checkOutFileMultipleShareCheckout"));
							sb.Append(Environment.NewLine);							
							string firstFileName = null;

							// One reason pair covers a whole share group. It is titled with the
							// first file's name and lists every member's virtual path.
							foreach (EnhancedHierarchyItem ehi in shareGroup)
							{
								if (firstFileName == null)
								{
									firstFileName = ehi.File.Name;
								}
								sb.Append("    ");
								sb.Append(ehi.VirtualPath);
								sb.Append(Environment.NewLine);

								// we will restrict all of these files from being checked out
								filesShared.Add(ehi);
							}
							restrictedPairsList.Add(
								new RestrictionsDialog.RestrictionReasonPair(firstFileName, sb.ToString())
								);

						}

						// outputList is a copy, so the files that would still be checked out can
						// be counted without touching m_selectedFiles before the user answers.
						ArrayList outputList = m_selectedFiles.Clone() as ArrayList;

						// output files displayed by output file dialog
						foreach (EnhancedHierarchyItem ehi in filesSelfWrongDirectory)
						{
							outputList.Remove(ehi);
						}
						foreach (EnhancedHierarchyItem ehi in filesOthers)
						{
							outputList.Remove(ehi);
						}
						// just to make sure we don't include local file permissions issues on restricted checkout moves
						foreach (EnhancedHierarchyItem ehi in filesNoPermDestination)
						{
							outputList.Remove(ehi);
						}
						foreach (EnhancedHierarchyItem ehi in filesLocked)
						{
							outputList.Remove(ehi);
						}

						foreach (EnhancedHierarchyItem ehi in filesShared)
						{
							outputList.Remove(ehi);
						}

						RestrictionsDialog restrictedMsg = new RestrictionsDialog(restrictedPairsList);
                        // The item list is shown unless there is exactly one reason and it covers
                        // the whole selection. For example, one reason with three files selected
                        // shows the list, but one reason with one file selected does not. A share
                        // group counts as one reason however many files it holds.
                        restrictedMsg.ItemsDisplay = restrictedPairsList.Count > 1 || !(restrictedPairsList.Count == m_selectedFiles.Count);

						// ask whether user should proceed with the check out operation
						string titleString;
						string infoString;
						string warningString;
						string listingString;

						// If some files remain, the dialog is a warning with OK and Cancel. If
						// none remain, it only informs and offers OK, and the command then goes on
						// with an empty selection.
						if (outputList.Count > 0) 
						{
							if (restrictedPairsList.Count == 1)
							{
								titleString = Utilities.ResourceUtil.GetString("checkOutRestrictionTitle");
								RestrictionsDialog.IRestrictionReasonPair pair = restrictedPairsList[0] as RestrictionsDialog.IRestrictionReasonPair;
								infoString = Utilities.ResourceUtil.Format("checkOutRestrictionInfo", pair.Restriction);
							}
							else
							{
								// plural case
								titleString = Utilities.ResourceUtil.GetString("checkOutRestrictionTitlePlural");
								infoString = Utilities.ResourceUtil.GetString("checkOutRestrictionInfoPlural");
							}
							warningString = Utilities.ResourceUtil.GetString("checkOutRestrictionWarning");
							listingString = Utilities.ResourceUtil.GetString("checkOutRestrictionListing");

							restrictedMsg.Buttons = RestrictionsDialog.ButtonConfiguration.OkCancel;
							restrictedMsg.Type = RestrictionsDialog.DialogType.Warning;
						}
						else 
						{
							if (restrictedPairsList.Count == 1)
							{
								titleString = Utilities.ResourceUtil.GetString("checkOutRestrictionTitle");
								RestrictionsDialog.IRestrictionReasonPair pair = restrictedPairsList[0] as RestrictionsDialog.IRestrictionReasonPair;
								infoString = Utilities.ResourceUtil.Format("checkOutRestrictionInfo", pair.Restriction);
							}
							else
							{
								// plural case
								titleString = Utilities.ResourceUtil.GetString("checkOutRestrictionTitlePlural");
								infoString = Utilities.ResourceUtil.GetString("checkOutRestrictionInfoPlural");
							}
							warningString = string.Empty;
							listingString = Utilities.ResourceUtil.GetString("checkOutRestrictionListing");

							restrictedMsg.Buttons = RestrictionsDialog.ButtonConfiguration.Ok;
							restrictedMsg.Type = RestrictionsDialog.DialogType.Default;
						}

						restrictedMsg.SetMessagesExplicit(titleString, infoString, warningString, listingString);
						DialogResult response = restrictedMsg.ShowDialog();
						
						// Cancel or No ends the command with nothing removed from the selection
						// and m_restrictedFiles still empty.
						if (response == DialogResult.Cancel ||
							response == DialogResult.No)
						{
							restrictedMsg.Dispose();
							abortCommand = true;

							if (!ExplorerCheckOutDialogOptions.Suppressed)
							{
								// reopen the current object in case we destroy it and release it,
								// since we're in a redirected window, and it's probably not going to 
								// be the current object.
								ExplorerModelEventManager.EventManager.BeginTransaction();
								ExplorerModelEventManager.EventManager.EndTransaction();
							}

							return;
						}
						// From here the restricted groups are taken out of the selection for good.
						restrictedMsg.Dispose();

						// remove restricted types from select list
                        foreach (EnhancedHierarchyItem ehi in filesSelfWrongDirectory)
                        {
                            m_selectedFiles.Remove(ehi);
                            m_restrictedFiles.Add(ehi);
                        }

                        foreach (EnhancedHierarchyItem ehi in filesOthers)
                        {
                            m_selectedFiles.Remove(ehi);
                            m_restrictedFiles.Add(ehi);
                        }

                        // just to make sure we don't include local file permissions issues on restricted checkout moves
                        foreach (EnhancedHierarchyItem ehi in filesNoPermDestination)
                        {
                            // These files are removed but not added to m_restrictedFiles.
                            // DoCheckOut therefore does not download over them, and OnExecute does
                            // not notify the change list for them.
                            m_selectedFiles.Remove(ehi);
                        }

                        foreach (EnhancedHierarchyItem ehi in filesLocked)
                        {
                            m_selectedFiles.Remove(ehi);
                            m_restrictedFiles.Add(ehi);
                        }

                        foreach (EnhancedHierarchyItem ehi in filesShared)
						{
							m_selectedFiles.Remove(ehi);
							m_restrictedFiles.Add(ehi);
						}
					}
				}
			}

            /// <summary>
            /// Reloads the dependency list and moves cloaked items out of it into CloakedFiles; the
            /// list is passed by ref, so m_ehiList itself may be replaced. SelectedFiles is not
            /// reassigned here; only Init links the two lists.
            /// </summary>
            public void RefreshData()
            {
				ReloadFileVersionRelationshipView();

                m_cloakedFiles = EnhancedHierarchyItem.RemoveCloakedFilesFromList(ref m_ehiList);
            }

		}	
	
		/// <summary>
		/// When true, OnExecute works on every file under the navigated folder that is not checked
		/// out, instead of the current selection, and the model is built in folder mode.
		/// </summary>
		private bool m_loadFolder;

		public CheckOutCommand()
		{
			UsesNavContainment = true;
		}
		
		public bool LoadFolder
		{
			get 
			{
				return m_loadFolder;
			}
			set 
			{
				m_loadFolder = value;
			}
		}
		
		/// <summary>
		/// Validates the selection and builds a CheckOutDataModel over the resolved file versions
		/// and the navigated folder. It then runs DoCheckOut and notifies the change list about
		/// checked-out and restricted files.
		/// </summary>
		public override void OnExecute(ExplorerCommandContext context)
		{
			// Runs before the checks below, so they see the trimmed selection.
			VaultUtils.RemoveDuplicateFileMastersFromFileVersionSelectionSet(context.CurrentSelectionSet);
						
			// sanity checks
			if (context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects.Count == 0)
			{
				CriticalError("itemsLostFromSelectionSet");
				return;
			}

			ArrayList selectionList;

			Folder parentFolder = null;

			if (!CheckForBadData(context, out selectionList))
			{
				return;
			}

			// The parent folder comes from a single navigated item when it is a folder. Otherwise
			// the vault root is used.
			if (context.NavSelectionSet != null 
				&& context.NavSelectionSet.Objects.Count == 1)
			{
				parentFolder = context.NavSelectionSet.Objects[0] as Folder;
			}

			if (parentFolder == null)
			{
				parentFolder = Folders.GetRootFolder();
			}
		
			// The check-out and download calls read this static provider. It is set for the span
			// of DoCheckOut and reset to null afterwards.
			VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, false);

			FileGetDependencies dependencies = new FileGetDependencies(selectionList);
			// The check-out directory can be chosen on the form only when the vault does not
			// enforce working folders.
			CheckOutDataModel dataModel =
				new CheckOutDataModel(dependencies, parentFolder, m_loadFolder, !KnowledgeVaults.GetEnforceWorkingFolder());

			DoCheckOut(dataModel);
			
			VaultUtils.CommandMultiSiteSyncProvider = null;
			// set all of these files into the ChangeList so that others get the message
			if (dataModel.SelectedFiles != null && dataModel.SelectedFiles.Count > 0)
			{
				// Restricted files are notified only inside this block, so they go unreported when
				// nothing was checked out. Any exception while notifying falls back to refreshing
				// the whole form.
				try 
				{
					foreach (EnhancedHierarchyItem ehi in dataModel.SelectedFiles)
					{
						context.ChangeList.OnUpdate(ehi.File as IExplorerObject, true);
					}

					// just to force everyone to refresh their file's restricted state.
					foreach (EnhancedHierarchyItem ehi in dataModel.FilesRemovedDueToRestricions)
					{
						context.ChangeList.OnUpdate(ehi.File as IExplorerObject, true);
					}

				}
				catch 
				{
					ExplorerApp.Application.RefreshForm();
				}
			}
		}
		

		/// <summary>
		/// Public and static so other callers can run the flow on a model they built. Steps run in
		/// order: the optional form, LoadSelectedFilesList, the per-item check-out, then the
		/// download of restricted files. A cancel at the form or the restrictions dialog stops
		/// before any check-out call.
		/// </summary>
		public static void DoCheckOut(CheckOutDataModel dataModel)
		{
			if (!ExplorerCheckOutDialogOptions.Suppressed)
			{
				// first get the user input
				CheckOutForm checkForm = new CheckOutForm(dataModel);

				DialogResult result = checkForm.ShowDialog();

				// Disposed before its result is checked; the model already holds the user's
				// choices.
				checkForm.Dispose();

				if (result != DialogResult.OK)
				{
					// user canceled. Proceed no further
					return;
				}
			}

			// second: what files are available to check out?

			bool abortCommand = false;

			dataModel.LoadSelectedFilesList(out abortCommand);

			if (abortCommand)
			{
				return;
			}

			// The manager copies the comment and the download choice now, so both must be final
			// once the form has closed.
			CheckoutManager coMgr = new CheckoutManager(dataModel.Comment, dataModel.DontGetLocalCopyState);

			// do the check out of what is now displayed on the form			
			EnhancedHierarchyItem.FillInLocalFileStatus(dataModel.SelectedFiles);

			// When downloading, DownloadDirCreationHelper receives the list together with
			// coMgr.DoCheckout as a callback.
			if (!dataModel.DontGetLocalCopyState)
			{
				// create the local directory in case we had to provide new path
				if (!EnhancedHierarchyItem.DownloadDirCreationHelper(dataModel.SelectedFiles,coMgr.DoCheckout ))
				{
					// If the helper reports failure, every file is still checked out but with
					// downloading turned off. The method then returns before any restricted file
					// is downloaded.
					coMgr.DontDownLoad = true;
					foreach (EnhancedHierarchyItem ehi in dataModel.SelectedFiles)
					{
						coMgr.DoCheckout(ehi);
					}
					return;
				}
			}
			else 
			{
				foreach (EnhancedHierarchyItem ehi in dataModel.SelectedFiles)
				{
					coMgr.DoCheckout(ehi);
				}
			}

			// Skipped after Abort. Otherwise each restricted file gets its vault version
			// downloaded, and its local copy is made read-only because this command did not check
			// it out.
			if (!coMgr.OperationCancelled)
			{
				DownloadSettings downloadSettings = 
					new DownloadSettings(false, "downloadFileVersionCheckedOutFile", 
					"getLatestConfirmReplaceNewer");

				foreach (EnhancedHierarchyItem ehi in dataModel.FilesRemovedDueToRestricions)
				{
					EnhancedHierarchyItem.DownloadFileVersion(ehi, downloadSettings, VaultUtils.CommandMultiSiteSyncProvider);
					// in case let's force all the files to have the read only bit
					FileInfo file = new FileInfo(ehi.LocalPath);
					if (file.Exists)
					{
						file.Attributes = file.Attributes | FileAttributes.ReadOnly;
					}
				}

			}

		}

		/// <summary>
		/// Enables the command only for a non-empty file-list selection whose files are neither
		/// checked out nor locked. Each disabling case returns early, leaving Visible true.
		/// </summary>
		public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
		{
			// enabled unless one of the checks below fails
			commandState.Enabled = true;
			commandState.Visible = true;

			// if we have navigation highlight, then we should
			// only appear when the file list is the currently
			// selected view.
            if (context.NavSelectionSet != null)
			{
                if (context.CurrentSelectionSet == context.NavSelectionSet)
				{
					commandState.Enabled = false;
					commandState.Checked = false;
					return;
				}
				else 
				{
					ExplorerSelectionSet navSelection = context.NavSelectionSet;
					// otherwise, if nav is highlighted, then the selection
					// must be a folder, for us to be visible
					if (navSelection.Objects.Count == 1 && 
						!(navSelection.Objects[0] is Folder))
					{
						commandState.Enabled = false;
						commandState.Checked = false;
						return;
					}
				}
			}

			// we need something else to be selected
			ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
			if (selectionSet == null || selectionSet.Objects.Count < 1)
			{
				commandState.Enabled = false;
				return;
			}
            
			// File and FileVersion items are both checked through their file. Other object kinds
			// pass here and are judged by HasInvalidObjsInSelectionList.
			IEnumerator ie = selectionSet.Objects.GetEnumerator();
			while(ie.MoveNext())
			{
				Connectivity.Services.Document.File selFile = ie.Current as Connectivity.Services.Document.File;

				if (selFile != null)
				{
					if (selFile.CheckedOut || selFile.Locked) 
					{
						commandState.Enabled = false;
						return;
					}
				}
				else
				{
					FileVersion selFV = ie.Current as Connectivity.Services.Document.FileVersion;
					if (selFV != null)
					{
						if (selFV.File.CheckedOut || selFV.File.Locked) 
						{
							commandState.Enabled = false;
							return;
						}
					}
				}
			}


			// there should be _some_ file version selected
			if (Connectivity.Common.Utilities.HasInvalidObjsInSelectionList(context) == true) 
			{
				commandState.Enabled = false;
				return;
			}

			commandState.Checked = false;
		}

		
		/// <summary>
		/// Builds the file-version list that OnExecute passes to the dependency provider. It
		/// returns false, after showing a message, when there is nothing usable to check out. In
		/// folder mode the navigation selection's first item must be a Folder, because it is cast
		/// directly.
		/// </summary>
		private bool CheckForBadData(ExplorerCommandContext context, out ArrayList fvSelectionList)
		{
			ExplorerSelectionSet opSelectionSet = null;
			fvSelectionList = null;

			if (m_loadFolder) 
			{
				ArrayList fileList = 
					FolderUtils.GetAllFilesInFolderAndSubfolders((Folder)context.NavSelectionSet.Objects[0], HiddenFilesVisibility.Setting);

				opSelectionSet = new ExplorerSelectionContainer();

				foreach (Connectivity.Services.Document.File f in fileList)
				{
					// Files already checked out are left out of the folder sweep.
					if (!f.CheckedOut)
					{
						opSelectionSet.Objects.Add(f);
					}
				}				
			}
			else 
			{
				opSelectionSet = context.CurrentSelectionSet;
			}

			if (opSelectionSet == null)
			{
				CriticalError("checkOutInitError");
				return false;
			}

			// check for improper conditions
			if (m_loadFolder &&
				opSelectionSet.Objects.Count == 0)
			{
				// In folder mode an empty sweep ends here with the no-file message, before the
				// generic check below.
				if (fvSelectionList == null || fvSelectionList.Count == 0)
				{
					CommonMessageBox.Show(Utilities.ResourceUtil.GetString("checkOutNoFileToCheckOut"),
						Utilities.ResourceUtil.GetString("checkOutNoFileTitle"));
					return false;
				}
			}

			if (opSelectionSet.Objects.Count == 0)
			{
				CommonMessageBox.Show(Utilities.ResourceUtil.GetString("checkOutNoItemsSelectedError"),
					Utilities.ResourceUtil.GetString("checkOutNoFileTitle"));
				return false;
			}

			fvSelectionList = VaultUtils.RefreshFileVersionListFromSelectionSet(opSelectionSet);

			// A refreshed list of a different length means some items could not be resolved. A
			// null result skips this check and returns true with a null list.
			if (fvSelectionList != null && opSelectionSet.Objects.Count != fvSelectionList.Count)
			{					
				CriticalError("itemsLostFromSelectionSet");
				return false;
			}
			
			return true;			
		}

		/// <summary>
		/// Shows the resource text for resString under the shared check-out error title. It does
		/// not stop the caller, which must return on its own.
		/// </summary>
		static public void CriticalError(string resString)
		{
			CommonMessageBox.Show(Utilities.ResourceUtil.GetString(resString), Utilities.ResourceUtil.GetString("checkOutErrorDlgTitle"));
		}

		/// <summary>
		/// Checks out one item per call and carries state across items. That state is the cached
		/// answers to the overwrite prompts, the cancel flag that stops later items, and a cache of
		/// folder lookups by virtual path.
		/// </summary>
		internal class CheckoutManager
		{
			/// <summary>
			/// Last answers to the replace-newer and replace-older prompts. Once either is YesToAll
			/// or NoToAll, it is reused for every later file of that kind without asking.
			/// </summary>
			private EPromptResponse m_newerState;
			private EPromptResponse m_olderState;

			private string m_comment;
			private bool m_dontdownload;

			private bool m_cancel;
			private bool m_skipAll;
			
			private FolderPathCache m_folderPathCache = new FolderPathCache();
			
			public CheckoutManager(string comment, bool dontdownload)
			{
				m_comment = comment;
				m_dontdownload = dontdownload;
				m_cancel = false;
				m_skipAll = false;
			}
		
			public bool OperationCancelled
			{
				get 
				{
					return m_cancel;
				}
			}
		
			/// <summary>
			/// Write-only switch. DoCheckOut sets it after a failed directory creation, so later
			/// items are checked out without a download.
			/// </summary>
			public bool DontDownLoad
			{
				set 
				{
					m_dontdownload = value;
				}
			}

			/// <summary>
			/// Returns false when the command is cancelled, before or during this call, and true
			/// otherwise, even after an error the user chose to ignore.
			/// </summary>
			public bool DoCheckout(EnhancedHierarchyItem ehi)
			{
				if (m_cancel)
				{
					return false;
				}

				FileInfo fileInfo = null;
				FileAttributes savedAttributes = FileAttributes.Normal;

				try 
				{
					// downloadCurrent tells us whether or not to retrieve the
					// latest version or not. 
					bool noDownload = false; // assume not yes, below we determine
					bool downloadCurrent = !m_dontdownload;
					if (!m_dontdownload) // do we download anything?
					{
						fileInfo = new FileInfo(ehi.LocalPath);
						// The attributes are saved before the read-only bit is cleared, so the
						// catch block can restore them if the check-out fails.
						savedAttributes = fileInfo.Attributes;

						if (fileInfo.Exists)
						{
							if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
							{
								// Clearing read-only lets the download write over the existing
								// local file.
								fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
							}
					
							// compare the timestamps to determine what to do:
							if (ehi.LocalFileStatus == LocalFileState.Same)
							{
								// if the timestamps are the same, don't download
								noDownload = true;
								// A Same status sets noDownload, which forces the no-download
								// branch below whatever downloadCurrent says.
								downloadCurrent = false;
							}
							else if (ehi.LocalFileStatus == LocalFileState.Newer)
							{
								// Only NoToAll or EscapePressed keep the newer local copy. Any
								// other answer leaves downloadCurrent true, and the file is
								// replaced.
								if ((m_newerState != EPromptResponse.YesToAll && m_newerState != EPromptResponse.NoToAll))
								{
									m_newerState = ExplorerPromptManager.PromptManager.GetAnswer(
										"checkoutConfirmReplaceNewer", fileInfo.Name);
								}
								// else answer is cached from last round...
								if (m_newerState == EPromptResponse.NoToAll || m_newerState == EPromptResponse.EscapePressed)
								{
									downloadCurrent = false;
								}
							}
							else if (ehi.LocalFileStatus == LocalFileState.Older)
							{
								// Same rule as for newer files, with its own cached answer, so the
								// two prompts' "to all" choices do not affect each other.
								if ((m_olderState != EPromptResponse.YesToAll && m_olderState != EPromptResponse.NoToAll))
								{
									m_olderState = ExplorerPromptManager.PromptManager.GetAnswer(
										"checkoutConfirmReplaceOlder", fileInfo.Name);
								}
								// else answer is cached from last round...

								if (m_olderState == EPromptResponse.NoToAll || m_olderState == EPromptResponse.EscapePressed)
								{
									downloadCurrent = false;
								}
							}
						}
					}

					// The parent path is the virtual path up to its last slash. The cache saves
					// repeated lookups for items in the same folder.
					string virtualParentPath = 
						ehi.VirtualPath.Substring(0, ehi.VirtualPath.LastIndexOf('/'));
					
					Folder parentFolder = m_folderPathCache.GetFolderByPath(virtualParentPath);

					// The two calls differ only in the download target: null checks the file out
					// without fetching it, and ehi.LocalPath fetches into the mapped local file.
					if (!downloadCurrent || noDownload)
					{
						// Place the latest file in the vault into checkout state
						ehi.FileVersion.File.CheckoutLatestFileVersion(
							parentFolder,
							Environment.MachineName, 
							ehi.LocalPath, 
							m_comment,
							null,
                            VaultUtils.CommandMultiSiteSyncProvider
                            );
					}
					else
					{
						// Place the latest file in the vault into checkout state and download it
						ehi.FileVersion.File.CheckoutLatestFileVersion(
							parentFolder,
							Environment.MachineName,
							ehi.LocalPath,
							m_comment,
							ehi.LocalPath,
							VaultUtils.CommandMultiSiteSyncProvider);
								
					}
					
					// leave the read only bit clear on the checked out local file
                    fileInfo = new FileInfo(ehi.LocalPath);

					// Runs after either branch, so the checked-out local copy is writable whether
					// it was just downloaded or was already there.
					if (fileInfo.Exists)
					{
						fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
					}
				}
				catch (Exception ex)
				{
					// Abort sets m_cancel, so the remaining files are not attempted. Retry runs
					// this item again after the attributes are restored.
					bool retry = false;
					// No prompt appears once the command is cancelled, but the attributes below
					// are still restored.
					if (!m_cancel && !m_skipAll)
					{
						DialogResult response = CommonMessageBox.Show(ex, Utilities.ResourceUtil.GetString(
							"checkOutErrorDlgTitle"), ButtonType.AbortRetryIgnore);

						if (response == DialogResult.Abort)
						{
							m_cancel = true;
						}
						if (response == DialogResult.Retry)
						{
							retry = true;
						}
						// After m_cancel is set, every later call returns false at once.
						if (response == DialogResult.Cancel) 
						{
							m_cancel = true;
						}
					}
					
					// restore the previous attributes
					if (fileInfo != null && fileInfo.Exists)
					{
						// Undoes the read-only clearing made before the check-out attempt.
						fileInfo.Attributes = savedAttributes;
					}

					if (retry)
					{
						// Recurses with the same item, and repeats for as long as the user keeps
						// choosing Retry.
						return DoCheckout(ehi);
					}
				}

				if (!m_cancel)
				{
					return true;
				}
				else 
				{
					return false;
				}
				
			}

		}
	}
}
