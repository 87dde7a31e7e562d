using Autodesk.Connectivity.WebServices;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using Connectivity.Request.Document.Currency.ExtensionHandler;

namespace Connectivity.Explorer.Document.Controls
{
	public class VaultActionListView : VaultActionTreePlugin
	{
		protected override void PopulateViewModel()
		{
			if (this.ModelProvider == null)
				return;

			// The scrollbar is off during the load and set back to Auto after EndUnboundLoad, so
			// it only appears for the finished list.
			m_treeView.VertScrollVisibility = ScrollVisibility.Never;

			// suppress the expand button
			HideExpandCollapseCommand();

			m_treeView.BeginUnboundLoad();

			ClearData();
			// Every node is appended at root level, so without tree lines the view reads as a flat
			// list.
			m_treeView.TreeLineStyle = LineStyle.None;

			foreach (PluginOperationNode node in ModelProvider.ModelData)
			{
				// wrapper around a WhereUsed used to allow admins to run a
				// autopublishing process with the closest translation selected, but we don't
				// want to show it in this view
				if (RequestWrapper.IsAutoPublishingDocumentationRequestWrapper(node))
					continue;

				string virtualPath = GetVirtualPath(node);
				TreeListNode tln = AppendTreeNode(node.OriginalFileName,
					node.Revision, node.NewFileName, virtualPath, CopyUtils.OperationTypeToString(node.OperationType), null);
				int imageIndex = GetImageIndexFromFileVersion(node.FileVersion);
				tln.ImageIndex = imageIndex;
				tln.SelectImageIndex = imageIndex;
				tln.Tag = node;
				AddNodeItemMap(node.FileVersion, tln);
			}

			// The nodes have no children, so expanding them opens nothing.
			m_treeView.ExpandAll();

			m_treeView.EndUnboundLoad();

			m_treeView.VertScrollVisibility = ScrollVisibility.Auto;

		}
	}
}
