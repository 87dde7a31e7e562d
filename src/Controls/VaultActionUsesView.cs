using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Connectivity.WebServices;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency.ExtensionHandler;

namespace Connectivity.Explorer.Document.Controls
{
	public class VaultActionUsesView : VaultActionTreePlugin 
	{
		private int m_initialNodeThreshold;

		public VaultActionUsesView()
		{
            m_treeView.CompareNodeValues += new CompareNodeValuesEventHandler(m_treeView_CompareNodeValues);
            // Once the tree holds this many nodes (5000 unless the DesignView preference sets
            // another), a file already in the tree is added as a collapsed copy and its subtree is
            // not built.
            m_initialNodeThreshold = Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Get("DesignView", "InitialNodeThreshold", 5000);
		}

		protected override void PopulateViewModel()
		{
			if (this.ModelProvider == null)
				return;

			if (ModelProvider.ModelData.Count < 1)
				return;

			m_treeView.BeginUnboundLoad();

			ClearData();

			// get the selected (parent) object
			PluginOperationNode op = this.ModelProvider.SelectedObject as PluginOperationNode;

			// SelectedObject must be a PluginOperationNode whenever ModelData is non-empty,
			// because the cast result is used without a null check.
			if (op.ProjectFile != null)
			{
				// The project file becomes its own root, and sorting later moves it ahead of the
				// selected file.
				AppendOpNode(op.ProjectFile, null);
			}

			TreeListNode parentNode = AppendOpNode(op, null);

			// We want to place the Design Documentation nodes above
			// the dependencies of the root-level node. Therefore
			// process the Design Documentation nodes first, then
			// continue processing the dependency nodes.
			ProcessDocumentation(parentNode);
			ProcessChildren(parentNode);
			parentNode.Expanded = true;

			// Sort the Root Node
			m_treeView.BeginSort();
			// Sorting runs m_treeView_CompareNodeValues, which puts untagged nodes such as the
			// documentation folder first and project files ahead of other files.
			m_treeView.Columns[0].SortOrder = System.Windows.Forms.SortOrder.Ascending;
            m_treeView.EndSort();

			m_treeView.EndUnboundLoad();
		}

		/// <summary>
		/// Appends a new node and sets its image based on the file's icon.
		/// </summary>
		/// <param name="opNode"></param>
		/// <param name="parentNode"></param>
		/// <returns></returns>
		private TreeListNode AppendOpNode(PluginOperationNode opNode, TreeListNode parentNode)
		{
			string virtualPath = GetVirtualPath(opNode);

			TreeListNode newNode = AppendTreeNode(
				opNode.OriginalFileName,
				opNode.Revision,
				opNode.NewFileName,
				virtualPath,
				CopyUtils.OperationTypeToString(opNode.OperationType), 
				parentNode);

			int imageIndex = GetImageIndexFromFileVersion(opNode.FileVersion);
			newNode.ImageIndex = imageIndex;
			newNode.SelectImageIndex = imageIndex;
			newNode.Tag = opNode;
			newNode.Expanded = true;
			AddNodeItemMap(opNode.FileVersion, newNode);

			return newNode;
		}

		/// <summary>
		/// Only DesignRepresentation and Presentation files from ParentDependencies are kept. They
		/// share one folder node that is created at the first match, so a file with no drawings
		/// gets no folder.
		/// </summary>
		private void ProcessDocumentation(TreeListNode parentNode)
		{
			TreeListNode docFolderNode = null;
			string docFolderName = Resource.copyDesignDocFolderName;

			PluginOperationNode parentOpNode = parentNode.Tag as PluginOperationNode;
			foreach (PluginOperationNode opNode in parentOpNode.ParentDependencies)
			{
				if (opNode.FileVersion.FileClass == FileClassification.DesignRepresentation
					|| opNode.FileVersion.FileClass == FileClassification.Presentation)
				{
					// Create a folder node for all documentation
					if (null == docFolderNode)
					{
						// The folder node gets no Tag. CircularReferenceCheck stops at it, and
						// sorting places it before file nodes.
						docFolderNode = AppendTreeNode( docFolderName, 
														string.Empty,
														string.Empty,
														string.Empty,
														string.Empty,
														parentNode ); 
						// set the folder icon
						docFolderNode.ImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList, FrameworkImages.ImageIds16.iFolderClosed);
						docFolderNode.SelectImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList, FrameworkImages.ImageIds16.iFolderClosed);
					}

					// Check whether the file class is a Design Representation (IDW) 
					// or a Presentation Drawing (IPN)
					TreeListNode dupNode = null;
					if ( null != parentNode )
					{
						dupNode = FindTreeListNode(opNode.FileVersion, true);
					}

					TreeListNode newNode = null;
					if ( null != dupNode )
					{
						// A drawing already in the tree is copied instead of rebuilt, and the copy
						// is also registered under its file version.
						newNode = m_treeView.CopyNode(dupNode, docFolderNode, false);
						AddNodeItemMap(opNode.FileVersion, newNode);
					}
					else
					{
						newNode = AppendOpNode( opNode, docFolderNode );
					}

					// The subtree is built for the first occurrence, or for a repeat while the
					// tree is below the threshold. Otherwise the copy stays collapsed.
					if (dupNode == null || m_treeView.AllNodesCount < m_initialNodeThreshold)
					{
						ProcessDocChildren(newNode);
						newNode.Expanded = true;
					}
					else
					{
						newNode.Expanded = false;
					}

				} 
				// else Ignore this node
			} // foreach

			if ( null != docFolderNode )
			{
				docFolderNode.Expanded = true;
			}
		}

		/// <summary>
		/// This follows a drawing's child dependencies. It keeps drawings and manually added files
		/// other than auto-publishing wrappers. Manually added files get full dependency
		/// processing; drawings recurse here.
		/// </summary>
		private void ProcessDocChildren(TreeListNode parentNode)
		{
			PluginOperationNode parentOpNode = parentNode.Tag as PluginOperationNode;

			foreach (PluginVersionDependency versDep in parentOpNode.ChildDependencies)
			{
				PluginOperationNode opNode = versDep.OperationNode;
				if (opNode.FileVersion.FileClass == FileClassification.DesignRepresentation
					|| opNode.FileVersion.FileClass == FileClassification.Presentation ||
					(versDep.ManualAdd && !RequestWrapper.IsAutoPublishingDocumentationRequestWrapper(opNode)))
				{
					// Check for infinite loop
					if (!CircularReferenceCheck(opNode.FileVersion.EntityIterationId, parentNode))
					{
						TreeListNode dupNode = FindTreeListNode(opNode.FileVersion, true);
						TreeListNode newNode = null;
						if (dupNode != null)
						{
							newNode = m_treeView.CopyNode(dupNode, parentNode, false);
							AddNodeItemMap(opNode.FileVersion, newNode);
						}
						else
						{
							newNode = AppendOpNode(opNode, parentNode);
						}

						if (dupNode == null || m_treeView.AllNodesCount < m_initialNodeThreshold)
						{
							if (versDep.ManualAdd)
								ProcessChildren(newNode);
							else
								ProcessDocChildren(newNode);
							newNode.Expanded = true;
						}
						else
						{
							newNode.Expanded = false;
						}
					}
					else
					{
						m_circularReference = true;
					}
				}
				// else Ignore this node
			} // foreach
		}


		/// <summary>
		/// All children of parentNode are appended first, and each one is descended into only in
		/// the second loop. Recursing inside the first loop would put grandchildren before later
		/// siblings had been added.
		/// </summary>
		private void ProcessChildren(TreeListNode parentNode)
		{
			PluginOperationNode parentOpNode = parentNode.Tag as PluginOperationNode;

			List<TreeListNode> childrenToExpand = new List<TreeListNode>();
			// Iterate through the components in an assembly
			foreach (PluginVersionDependency versDep in parentOpNode.ChildDependencies)
			{
				PluginOperationNode opNode = versDep.OperationNode;

				// filter out "AutoPublishingDocumentationRequestWrapper"
				if (RequestWrapper.IsAutoPublishingDocumentationRequestWrapper(opNode))
					continue;

				// Check for infinite loop
				if (!CircularReferenceCheck(opNode.FileVersion.EntityIterationId, parentNode))
				{
					TreeListNode dupNode = FindTreeListNode(opNode.FileVersion, false);
					TreeListNode newNode = null;
					if (dupNode != null)
					{
						newNode = m_treeView.CopyNode(dupNode, parentNode, false);
						AddNodeItemMap(opNode.FileVersion, newNode);
					}
					else
					{
						newNode = AppendOpNode(opNode, parentNode);
					}

					// This uses the same threshold rule as the documentation branch. A collapsed
					// repeat gets no documentation folder and no children here.
					if (dupNode == null || m_treeView.AllNodesCount < m_initialNodeThreshold)
					{
						ProcessDocumentation(newNode);
						childrenToExpand.Add(newNode);
					}
					else
					{
						newNode.Expanded = false;
					}
				}
				else
				{
					m_circularReference = true;
				}
			} // foreach

			// Expand last so parent nodes will be expanded
			foreach (TreeListNode childNode in childrenToExpand)
			{
				ProcessChildren(childNode);
				childNode.Expanded = true;
			}
		}

		/// <summary>
		/// This fills parentNode by copying the children of the node found for the same file
		/// version. Children that would repeat one of parentNode's ancestors are skipped. Copies
		/// stay collapsed.
		/// </summary>
		protected override void CreateChildNodes(TreeListNode parentNode)
		{
			// Return if the parent node has no Tag to identify the operation node
			PluginOperationNode parentOpNode = parentNode.Tag as PluginOperationNode;
			if (null == parentOpNode)
				return;

			bool nodeInDesignDocBranch = NodeInDesignDocBranch(parentNode);
			TreeListNode matchingNode = FindTreeListNode(parentOpNode.FileVersion, nodeInDesignDocBranch);

			if (matchingNode == null)
				return;

			// Copy the nodes from its duplicate def and attach the children
			foreach (TreeListNode childNode in matchingNode.Nodes)
			{
				PluginOperationNode childOpNode = childNode.Tag as PluginOperationNode;
				if (childOpNode != null)
				{
					// Check for infinite loop
					if (CircularReferenceCheck(childOpNode.FileVersion.EntityIterationId, parentNode))
					{
						m_circularReference = true;
						continue;
					}
				}

				TreeListNode dupChildNode = m_treeView.CopyNode(childNode, parentNode, false);
				if (m_bInExpandAll)
				{
					m_expandAllNodeCount++;
				}

				// When the dupNode does not have a Tag, that means it only represents the assembly,
				//   and not the actual file.
				if (dupChildNode.Tag == null)
				{
					foreach (TreeListNode grandChildNode in childNode.Nodes)
					{
						PluginOperationNode grandChildOpNode = grandChildNode.Tag as PluginOperationNode;
						if (grandChildOpNode != null)
						{
							// Check for infinite loop
							if (CircularReferenceCheck(grandChildOpNode.FileVersion.EntityIterationId, parentNode))
							{
								m_circularReference = true;
								continue;
							}
						}

						TreeListNode dupGrandChildNode = m_treeView.CopyNode(grandChildNode, dupChildNode, false);
						if (m_bInExpandAll)
						{
							m_expandAllNodeCount++;
						}

						dupGrandChildNode.Expanded = false;
						AddNodeItemMap(grandChildOpNode.FileVersion, dupGrandChildNode);
					}

					// To overcome the MinWidth to the Columns,
					//   the empty node cannot be added using dupParentNode.Nodes.Add().
					//   The .Add() will return null.
					// Hence, the child node that only represents the assembly (without children)
					//   should be removed.
					if (dupChildNode.Nodes.Count == 0)
						parentNode.Nodes.Remove(dupChildNode);
					else
						dupChildNode.Expanded = false;
				}
				else // the child node represents an actual file.
				{
					// In order to improve its error handling for missing files,
					//   CreateChildNode() of VaultActionUse is re-written to copy the child nodes.
					// A node can only be removed when none of its child nodes are expanded.
					//   Thus, child nodes must not be expanded here.
					dupChildNode.Expanded =  false;
					AddNodeItemMap(childOpNode.FileVersion, dupChildNode);
				}
			} // foreach
		}

		/// <summary>
		/// This walks from parentNode toward the root and returns true if an ancestor has the same
		/// EntityIterationId. It returns false at the first untagged node. Example: adding A under
		/// B under A finds A two steps up.
		/// </summary>
		private bool CircularReferenceCheck(long entIterationId, TreeListNode parentNode)
		{
			while (null != parentNode)
			{
				if (null == parentNode.Tag)
					return false;
				PluginOperationNode grandParentOpNode = parentNode.Tag as PluginOperationNode;
				if ((null != grandParentOpNode) && (grandParentOpNode.FileVersion.EntityIterationId == entIterationId)) 
					return true;

				parentNode = (TreeListNode)parentNode.ParentNode;
			}

			return false;
		}

	    /// <summary>
	    /// Untagged nodes sort before tagged ones. Among tagged nodes, project files come first.
	    /// Any other pair leaves e.Result unchanged.
	    /// </summary>
	    private void m_treeView_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
	    {
		    bool Node1Val = ((e.Node1.Tag != null)  ? false : true );
		    bool Node2Val = ((e.Node2.Tag != null) ? false : true);

		    // check for design docs (these end up in the first column, but contain null node tags)
		    if (Node1Val == true && Node2Val == false)
		    {
			    e.Result = -1;
		    }
		    else if (Node1Val == false && Node2Val == true)
		    {
			    e.Result = 1;
		    }
		    else if (Node1Val == false && Node2Val == false)
		    {
			    // both are files; project files go first
			    PluginOperationNode Node1 = e.Node1.Tag as PluginOperationNode;
			    PluginOperationNode Node2 = e.Node2.Tag as PluginOperationNode;

			    bool pjFile1 = RequestWrapper.IsProjectFileRequestWrapper(CopyContext, Node1.OriginalFileName);
			    bool pjFile2 = RequestWrapper.IsProjectFileRequestWrapper(CopyContext, Node2.OriginalFileName);

			    if (pjFile1 == true && pjFile2 != true)
			    {
				    e.Result = -1;
			    }
			    else if (pjFile1 != true && pjFile2 == true)
			    {
				    e.Result = 1;
			    }
		    }
	    }

	}
}
