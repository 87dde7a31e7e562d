/*
 * Implements the copy extension as a largely inert plug-in. The explorer copy command is disabled,
 * and the documentation, dependency and copy hooks return empty lists, false or null. The root and
 * base folder names are both "$". The real logic is in two places. GetAvailableOperations offers
 * each of Copy, Reuse, Replace and Ignore that a node supports and is not already set to. The
 * static CopyFile performs a node's Copy operation on local disk once and returns a PluginStatus
 * only on failure.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using Utilities;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Copy extension handler.
	/// </summary>
	public class CopyExtHandler : ICopyExtensionHandler
	{
		#region ICommand Members
		public ExplorerExtensionHandlerResult OnExecute()
		{
			return ExplorerExtensionHandlerResult.HandledSuccessfully;
		}

		/// <summary>
		/// Switches the command off for every file version, whatever fv holds, while still
		/// reporting the update as handled.
		/// </summary>
		public ExplorerExtensionHandlerResult OnUpdate(FileVersion fv, 
			ref ExplorerCommand.CommandState commandState)
		{
			// copy command is not supported
			commandState.Enabled = false;
			return ExplorerExtensionHandlerResult.HandledSuccessfully;
		}

		#endregion

		#region Copy Plugin methods
		/*
		 * This extension is used by the Plugin Tool to do the copy operation requested by the user
		 * */
		public ArrayList IncludeDocumentation(ArrayList copyList)
		{
			// Both documentation hooks hand back a new empty list and never return or change
			// copyList.
			return new ArrayList();
		}

		public ArrayList RemoveDocumentation(ArrayList copyList)
		{
			return new ArrayList();
		}

		public ArrayList GetDependents(FileVersion fileVersion, 
											FileVersion.DependencyRelationEnum relation, 
											bool getLatest)
		{
			// No dependents are reported, whatever relation or getLatest is.
			return new ArrayList();
		}

		public bool DoCopy(ArrayList depNodes, IProgressNotifier progressNotifier, 
							out ArrayList copyResults)
		{
			// copyResults comes back null rather than empty, together with false, so callers must
			// test for null before walking it; PostCopy behaves the same way.
			copyResults = null;
			return false;
		}
		
		public bool PostCopy(out ArrayList copyResults)
		{
			copyResults = null;
			return false;
		}

		public string GetOperationStateRestriction(PluginOperationNode.FileOperationType newOpType,
													  PluginOperationNode opNode)
		{
			return string.Empty;
		}

		public void RecalculateAvailableOperations(ArrayList copyFilesList, 
			PluginOperationNode coneNode)
		{
		}

		/// <summary>
		/// Builds the list of operations a node may switch to: each of Copy, Reuse, Replace and
		/// Ignore, in that order, that the node supports and is not its current type. For a node
		/// currently on Copy that supports Copy, Reuse and Ignore, the result is [Reuse, Ignore].
		/// </summary>
		public PluginOperationNode.FileOperationType[] GetAvailableOperations(
			PluginOperationNode opNode)
		{
			PluginOperationNode.FileOperationType[] ops = null;
			
			ArrayList opList = new ArrayList();
			foreach (PluginOperationNode.FileOperationType opType 
				in new PluginOperationNode.FileOperationType[] {	PluginOperationNode.FileOperationType.Copy,
				PluginOperationNode.FileOperationType.Reuse,
				PluginOperationNode.FileOperationType.Replace,
				PluginOperationNode.FileOperationType.Ignore}
				)
			{
				if (opNode.IsOperationSupported(opType, true, this) &&
					(opNode.OperationType != opType))
				{
					opList.Add(opType);
				}
			}
			
			// Copies the ArrayList into a typed array in the same order; when nothing qualifies
			// the result is a zero-length array, not null.
			int i = 0;
			ops = new PluginOperationNode.FileOperationType[opList.Count];
			foreach (PluginOperationNode.FileOperationType opType in opList)
			{
				ops[i] = opType;
				i++;
			}
			return ops;
		}

		public string GetCopyRestrictions(string fullFileName,	PluginOperationNode rootOpNode)
		{
			// do not restrict
			return null;
		}
		
		public void MatchName(PluginOperationNode opNode)
		{
		}

		public bool IsFileAffectedByChildDeps(string fileName)
		{
			return false;
		}

		public PluginStateChangeAction GetStateChangeAction(
			PluginOperationNode.FileOperationType newOp, 
			PluginOperationNode opNode)
		{
			return PluginStateChangeAction.None;
		}

		public bool IsDocumentationAvailable()
		{
			return true;
		}

		public bool IsSupportingDocumentation(FileVersion fv)
		{
			return false;
		}

		public bool IsProjectFile(string fileName)
		{
			return false;
		}

		public string GetRootFolderName()
		{
			return "$";
		}

		public bool CopyToNewFolder()
		{
			return false;

		}

		public string GetBaseFolderName()
		{
			return "$";
		}

		public string GetDataLossWarnings(ArrayList parentsList,
											out ArrayList warningsList)
		{
			warningsList = null;
			return null;
		}

		public bool UpdatePartNumber
		{
			get {return false;}
			set {}
		}
		
		public bool SupportsPartNumber()
		{	
			return false;
		}		

		public bool HasCloakedFiles
		{
			get
			{
				return false;
			}
		}

		public bool ConifyChildren
		{	get	{ return false;	} }

		#endregion
		
		// method used by the Plugin Copy extenison
		public static PluginStatus CopyFile(PluginOperationNode opNode)
		{
			// A null status means no failure. It is returned when the node was already processed,
			// is not a Copy, targets its own path, or copies successfully.
			PluginStatus status = null;
			if(opNode.OperationProcessed)
			{
				return status;
			}
			// The flag is set before any other check, so a node is handled at most once even when
			// it is skipped or fails; a second call returns null straight away.
			opNode.OperationProcessed = true;
			
			// Only Copy nodes touch the disk; every other operation type falls through to a null
			// status. The destination is compared with the source ignoring case, so "C:\A\x.ipt"
			// against "c:\a\X.IPT" counts as the same file and nothing is copied.
			if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
			{
				// do the copy with fully qualified destination
				string newFullFile = opNode.FullyQualifiedNewFile;

				// do not perform "same file name" copies
				if (string.Compare(newFullFile, opNode.LocalPath, true) == 0)
					return status;

				try
				{
					// get src path
					FileInfo fi = new FileInfo(opNode.LocalPath);
					if (!fi.Exists)
					{
						// Error: source doesn't exist. we are not downloading first
						// since the src path may be invalid. we wish to halt.
                        string msg = System.String.Format(Utilities.ResourceUtil.GetString("copyFileSrcDoesntExist"),
							opNode.LocalPath);							

						status = new PluginStatus(opNode.LocalPath,
							PluginStatus.PluginStatusCode.FAIL, msg);
					}
					else
					{
						// get dest path
						FileInfo fiNew = new FileInfo(newFullFile);
						// The two-argument File.Copy does not overwrite, so an existing
						// destination is refused up front with the localized copyFileDestExist
						// text.
						if (!fiNew.Exists)
						{
							try
							{
								// get dest directory
								DirectoryInfo di = 
									new DirectoryInfo(Path.GetDirectoryName(newFullFile));
								// does destination directory exist?
								if (!di.Exists)
								{
									// create it and don't worry about failure.							
									Directory.CreateDirectory(di.FullName);
								}

								// do the copy		
								System.IO.File.Copy(opNode.LocalPath, newFullFile);

							}
							catch(Exception e)
							{
								// Failures from creating the folder or from the copy carry the
								// exception's own message; a folder created just before a failed
								// copy is left in place.
								status = new PluginStatus(opNode.LocalPath,
									PluginStatus.PluginStatusCode.FAIL, e.Message);		
							}
						}
						else
						{
							// file already exists, cannot change operation state to copy
                            string msg = System.String.Format(Utilities.ResourceUtil.GetString("copyFileDestExist"), newFullFile);
							status = new PluginStatus(opNode.LocalPath,
								PluginStatus.PluginStatusCode.FAIL, msg);
						}
					}
				}
				catch(Exception)
				{
                    // Any exception outside the inner block, for example from constructing
                    // FileInfo on a malformed path, is reported with the same source-missing
                    // message as a nonexistent source.
                    string msg = System.String.Format(Utilities.ResourceUtil.GetString("copyFileSrcDoesntExist"),
						opNode.LocalPath);							

					status = new PluginStatus(opNode.LocalPath,
						PluginStatus.PluginStatusCode.FAIL, msg);
				}
			}

			return status;
		}

		public string ValidateReplaceFile(Connectivity.Services.Document.File originalFile, Connectivity.Services.Document.File newFile)
		{
			return string.Empty;
		}
	}
}
