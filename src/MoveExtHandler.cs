/*
 * Implements the move-extension hooks with fixed answers: references are never updated,
 * restrictions and messages come back empty, and the gather and update calls succeed with empty
 * results. The real logic is in two places. CanUpdateReferences(opNode) judges an operation node
 * by how its child dependencies are moving. The static GetMoveDependencies walks each file's
 * children and parents through one shared GetFileVersionDependentsHelper and fills a Hashtable
 * that maps a File to its list of operation nodes. ProcessChildren and ProcessParents store a key
 * only when GetChildDependents returns a non-empty list, and a final pass gives a one-node list to
 * any listed file the helper has not built a node for.
 */
using System;
using System.Collections;
using Connectivity.Common;
using Connectivity.Services.User.Out;
using Explorer = Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Proxies.Document;
using System.Web.Services.Protocols;
using System.Web.Services;

namespace Connectivity.Explorer.Document
{
    public class MoveExtHandler : IMoveExtensionHandler
    {
        #region IMoveExtensionHandler Members

        public bool FileNeedsUpdateReferences(FileVersion.Path vp)
        {
            return false;
        }

        public bool ParentNeedsUpdateReferences(FileVersion.Path parentVp, string selectFolder)
        {
            return false;
        }

        public ArrayList GatherAdditionalDependencies(ArrayList moveDependencies, string targetFolder, out string restriction)
        {
            restriction = string.Empty;
            return new ArrayList();
        }
 
        public bool GatherReferences(ArrayList filesList,
            IProgressNotifier progressNotifier, out ArrayList results)
        {
            results = new ArrayList();
            return true;
        }

        public bool UpdateReferences(ArrayList filesList,
            IProgressNotifier progressNotifier, out ArrayList results)
        {
            results = new ArrayList();
            return true;
        }

        public bool IsPrecheckRequired(string fileName)
        {
            return false;
        }

        public void GetVaultMoveRestrictions(ArrayList fileList, Folder targetFolder, bool shareFile, ArrayList restrictions)
        {
        }

        public string GetMoveRestrictions(FileVersion fv, string fileName)
        {
            return string.Empty;
        }

        public void CheckMoveValidity(ArrayList opNodes, ArrayList issues)
        {
        }

        public bool PostVaultMove(FileVersion fv, Folder sourceFolder, Folder destFolder)
        {
            return false;
        }


        public string IsTargetLocationValid(Folder targetFolder)
        {
            return string.Empty;
        }

        public bool CanUpdateReferences()
        {
            return false;
        }

        /// <summary>
        /// A Move node can update references only while each child is a design visualization, is
        /// itself moving, or was added by hand. A Reuse node can do so only while no child that is
        /// neither a visualization nor manually added is moving. Any other operation type yields
        /// false. Example: a moved file with one auto-added, non-visualization child whose
        /// operation is not Move yields false.
        /// </summary>
        public bool CanUpdateReferences(PluginOperationNode opNode)
        {
			bool canUpdate = true;

			if (opNode.OperationType == PluginOperationNode.FileOperationType.Move)
			{
				foreach (PluginVersionDependency child in opNode.ChildDependencies)
				{
					if (child.OperationNode.FileVersion.FileClass != DocumentServiceProxy.FileClassification.DesignVisualization
						&& child.OperationNode.OperationType != PluginOperationNode.FileOperationType.Move
						&& !child.ManualAdd)
					{
						canUpdate = false;
						break;
					}
				}
			}
		    else if (opNode.OperationType != PluginOperationNode.FileOperationType.Reuse)
		    {
		        canUpdate = false;
		    }
		    else
		    {
				foreach (PluginVersionDependency child in opNode.ChildDependencies)
				{
					if (child.OperationNode.FileVersion.FileClass != DocumentServiceProxy.FileClassification.DesignVisualization
						&& child.OperationNode.OperationType == PluginOperationNode.FileOperationType.Move
						&& !child.ManualAdd)
					{
						canUpdate = false;
						break;
					}
				}
			}

			return canUpdate;
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// For each file, the first node with the same MasterId that has at least one parent adds a
		/// single FAIL status, with the message chosen by whether that node is a design
		/// visualization; the break keeps it to one status per file.
		/// </summary>
		private void CheckForMoveRestrictions(ArrayList filesList, ArrayList dependencies, ArrayList results)
		{
			foreach (File file in filesList)
			{
				foreach (PluginOperationNode node in dependencies)
				{
					if (node.FileVersion.File.MasterId == file.MasterId && node.ParentDependencies.Count > 0)
					{
                        string message;
                        if (node.FileVersion.FileClass != DocumentServiceProxy.FileClassification.DesignVisualization)
                        {
                            message = Utilities.ResourceUtil.Format("defaultMoveWithParent", file.Name);
                        }
                        else
                        {
                            message = Utilities.ResourceUtil.Format("defaultMoveDesignVisualization",
                                                file.Name);
                        }
						results.Add(new PluginStatus(file.Name,
							PluginStatus.PluginStatusCode.FAIL,
							message));
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty list when the helper gives no node or the node has no children.
		/// Otherwise the list holds the node first and then each child's node, and the helper's
		/// GetVirtualPaths is called on the whole list. ProcessChildren relies on the node sitting
		/// at index 0.
		/// </summary>
		private static ArrayList GetChildDependents(FileVersion fileVersion, GetFileVersionDependentsHelper fvdh)
		{
			PluginOperationNode node = fvdh.GetChildDependents(fileVersion, false, true,
				File.Attributes.Normal);

			ArrayList dependents = new ArrayList();

			if (node == null)
			{
				return dependents;
			}

			if (node.ChildDependencies.Count > 0)
			{
				bool hasOnlyDesignVis = true;

				if (node.ChildDependencies.Count == 0)
				{
					hasOnlyDesignVis = false;
				}

				if (hasOnlyDesignVis)
				{
					dependents.Add(node);
					foreach (PluginVersionDependency pvd in node.ChildDependencies)
					{
						dependents.Add(pvd.OperationNode);
					}
                    fvdh.GetVirtualPaths(dependents);
				}
			}

			return dependents;
		}

		/// <summary>
		/// This function will get the dependencies and actually go query on the server
		/// to see if they are to be moved or not
		/// </summary>
		public static bool GetMoveDependencies(IList filesList, string localRootFolder, Folder sourceFolder, out Hashtable opNodeFile)
		{
			// Becomes true if the dependency walk stored any entry; entries added by the final
			// pass do not change it.
			bool itemsToMove = false;
			opNodeFile = new Hashtable();
			GetFileVersionDependentsHelper fvdh = new GetFileVersionDependentsHelper();
			fvdh.ClearProcessed();

			foreach (File file in filesList)
			{
				// Children are walked only for files that are not yet a key, so a file already
				// reached as a parent keeps its existing list, while parents are walked for every
				// file.
				if (!opNodeFile.ContainsKey(file))
				{
					ProcessChildren(file, fvdh, sourceFolder, opNodeFile);
				}

				ProcessParents(file, fvdh, opNodeFile);

				if (file.FileVersion.FileClass == DocumentServiceProxy.FileClassification.DesignVisualizationAttachment)
				{
					// The attachment folder is the source folder's full name plus the file name
					// without extension, e.g. "Part1.dwf" under folder "X" gives "X/Part1".
					string folderPath = sourceFolder.FullName + '/' + System.IO.Path.GetFileNameWithoutExtension(file.Name);
					// Any SoapException from the folder lookup, the file listing or the walk below
					// is swallowed, so a missing attachment folder just skips this step for that
					// file and the outer loop carries on.
					try
					{
						Folder attachmentFolder = Folders.GetFolderByPath(folderPath);
						ArrayList filesIn = attachmentFolder.GetFiles(File.Attributes.Normal);
						foreach (File f in filesIn)
						{
							if (!opNodeFile.Contains(f))
							{
								ProcessFile(f, fvdh, attachmentFolder, opNodeFile);
							}
							else
							{
								ProcessParents(f, fvdh, opNodeFile);
							}

							// Each file in the attachment folder ends up with a first node whose
							// operation is Move, and a one-node list is created when the walk
							// stored none.
							ArrayList existing = opNodeFile[f] as ArrayList;
							PluginOperationNode node = (existing != null && existing.Count > 0) ? existing[0] as PluginOperationNode : null;
							if (node == null)
							{
								node = fvdh.BuildNode(f.FileVersion);
								ArrayList list = new ArrayList();
								list.Add(node);
								// The new node is stored under f, so f is added to the map as a
								// key.
								opNodeFile[f] = list;
							}
							node.OperationType = PluginOperationNode.FileOperationType.Move;
						}
					}
					catch (SoapException)
					{
					}
				}
			}

			if (opNodeFile.Count > 0)
			{
				itemsToMove = true;
			}

			ArrayList newNodes = new ArrayList();
			foreach (File file in filesList)
			{
                // Only files the helper holds no node for get a fresh single-node list, and only
                // these new nodes are passed to GetVirtualPaths.
                if (!fvdh.ContainsNode(file))
                {
                    PluginOperationNode node = fvdh.BuildNode(file.FileVersion);
                    ArrayList list = new ArrayList();
                    list.Add(node);
                    opNodeFile[file] = list;
                    newNodes.Add(node);
                }
            }
            fvdh.GetVirtualPaths(newNodes);

            return itemsToMove;
		}

		private static void ProcessFile(File file, GetFileVersionDependentsHelper fvdh, Folder sourceFolder, Hashtable opNodeFile)
		{
			ProcessChildren(file, fvdh, sourceFolder, opNodeFile);
			ProcessParents(file, fvdh, opNodeFile);
		}

		private static void ProcessParents(File file, GetFileVersionDependentsHelper fvdh, Hashtable opNodeFile)
		{
			// Each parent whose File is not yet a key is stored with the result of
			// GetChildDependents on the parent version, and only when that result is non-empty.
			ArrayList parentDependencies = file.FileVersion.GetParentDependencies(false, true, File.Attributes.Normal);
			foreach (FileVersion.Dependency d in parentDependencies)
			{
				if (!opNodeFile.ContainsKey(d.Parent.File))
				{
					ArrayList opNodes = GetChildDependents(d.Parent, fvdh);
					if (opNodes.Count > 0)
					{
						opNodeFile[d.Parent.File] = opNodes;
					}
				}
			}
		}

		private static void ProcessChildren(File file, GetFileVersionDependentsHelper fvdh, Folder sourceFolder, Hashtable opNodeFile)
		{
			ArrayList opNodes = GetChildDependents(file.FileVersion, fvdh);
			if (opNodes.Count > 0)
			{
				PluginOperationNode opNode = opNodes[0] as PluginOperationNode;
				// When the first node has more than one virtual path, the source folder's full
				// name is passed to SetPrimaryVirtualPath.
				if (opNode != null && opNode.VirtualPaths.Count > 1)
				{
					opNode.SetPrimaryVirtualPath(sourceFolder.FullName);
				}

				opNodeFile[file] = opNodes;
			}
		}
		#endregion
	}
}
