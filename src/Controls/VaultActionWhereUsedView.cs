/*
 * Builds a where-used tree in which each top-level row is a file from the model and its children
 * are the files that depend on it, one level deep. A checkbox, checked by default, hides files
 * that no other file depends on. Toggling it clears and rebuilds the whole tree through
 * PopulateViewModel. Each row keeps its operation node in Tag and is registered in the item map
 * for later lookup.
 */
using System;
using System.Windows.Forms;

using Autodesk.Connectivity.WebServices;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency.ExtensionHandler;

namespace Connectivity.Explorer.Document.Controls
{
    public class VaultActionWhereUsedView : VaultActionTreePlugin
    {
        private CheckBox m_hideFilesCheckBox;

        public VaultActionWhereUsedView()
        {
            InitializeComponent();
        }

		protected override void PopulateViewModel()
		{
			if (this.ModelProvider == null)
				return;

			m_treeView.VertScrollVisibility = ScrollVisibility.Never;
			m_treeView.BeginUnboundLoad();

			ClearData();

			foreach (PluginOperationNode node in ModelProvider.ModelData)
			{
				// With the checkbox checked, a file with zero parent dependencies gets no row at
				// all; unchecked, every file that is not a wrapper is shown, even one with no
				// children.
				if (m_hideFilesCheckBox.Checked && node.ParentDependencies.Count == 0)
				{
					continue;
				}

				// wrapper around a WhereUsed used to allow admins to run a
				// autopublishing process with the closest translation selected, but we don't
				// want to show it in this view
				if (RequestWrapper.IsAutoPublishingDocumentationRequestWrapper(node))
					continue;

				string virtualPath = GetVirtualPath(node);
				TreeListNode tln = AppendTreeNode(node.OriginalFileName,
					node.Revision, node.NewFileName, virtualPath, CopyUtils.OperationTypeToString(node.OperationType), null);
				int imageIndex = m_imageInfoList.GetImageIndex(((IExplorerObject)node.FileVersion).GetImage());
				tln.ImageIndex = imageIndex;
				tln.SelectImageIndex = imageIndex;
				// Tag must be set before ProcessParents, which reads the operation node back from
				// Tag to find the parents to list.
				tln.Tag = node;
				AddNodeItemMap(node.FileVersion, tln);
				ProcessParents(tln);
			}

			m_treeView.ExpandAll();

			m_treeView.EndUnboundLoad();
			m_treeView.VertScrollVisibility = ScrollVisibility.Auto;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VaultActionWhereUsedView));
			this.m_hideFilesCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.m_treeView)).BeginInit();
			this.SuspendLayout();
			// 
			// m_treeView
			// 
			this.m_treeView.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_treeView.Anchor")));
			this.m_treeView.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_treeView.Dock")));
			this.m_treeView.Size = ((System.Drawing.Size)(resources.GetObject("m_treeView.Size")));
			// 
			// m_hideFilesCheckBox
			// 
			this.m_hideFilesCheckBox.AccessibleDescription = resources.GetString("m_hideFilesCheckBox.AccessibleDescription");
			this.m_hideFilesCheckBox.AccessibleName = resources.GetString("m_hideFilesCheckBox.AccessibleName");
			this.m_hideFilesCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_hideFilesCheckBox.Anchor")));
			this.m_hideFilesCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_hideFilesCheckBox.Appearance")));
			this.m_hideFilesCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_hideFilesCheckBox.BackgroundImage")));
			this.m_hideFilesCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_hideFilesCheckBox.CheckAlign")));
			this.m_hideFilesCheckBox.Checked = true;
			this.m_hideFilesCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_hideFilesCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_hideFilesCheckBox.Dock")));
			this.m_hideFilesCheckBox.Enabled = ((bool)(resources.GetObject("m_hideFilesCheckBox.Enabled")));
			this.m_hideFilesCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_hideFilesCheckBox.FlatStyle")));
			this.m_hideFilesCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("m_hideFilesCheckBox.Font")));
			this.m_hideFilesCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("m_hideFilesCheckBox.Image")));
			this.m_hideFilesCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_hideFilesCheckBox.ImageAlign")));
			this.m_hideFilesCheckBox.ImageIndex = ((int)(resources.GetObject("m_hideFilesCheckBox.ImageIndex")));
			this.m_hideFilesCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_hideFilesCheckBox.ImeMode")));
			this.m_hideFilesCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("m_hideFilesCheckBox.Location")));
			this.m_hideFilesCheckBox.Name = "m_hideFilesCheckBox";
			this.m_hideFilesCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_hideFilesCheckBox.RightToLeft")));
			this.m_hideFilesCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("m_hideFilesCheckBox.Size")));
			this.m_hideFilesCheckBox.TabIndex = ((int)(resources.GetObject("m_hideFilesCheckBox.TabIndex")));
			this.m_hideFilesCheckBox.Text = resources.GetString("m_hideFilesCheckBox.Text");
			this.m_hideFilesCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_hideFilesCheckBox.TextAlign")));
			this.m_hideFilesCheckBox.Visible = ((bool)(resources.GetObject("m_hideFilesCheckBox.Visible")));
			this.m_hideFilesCheckBox.CheckedChanged += new System.EventHandler(this.m_hideFilesCheckBox_CheckedChanged);
			// 
			// VaultActionWhereUsedView
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.m_hideFilesCheckBox);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "VaultActionWhereUsedView";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Controls.SetChildIndex(this.m_hideFilesCheckBox, 0);
			this.Controls.SetChildIndex(this.m_treeView, 0);
			((System.ComponentModel.ISupportInitialize)(this.m_treeView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Adds the node's direct parents as leaf children without recursing, so each branch is
        /// only two levels deep.
        /// </summary>
        private void ProcessParents(TreeListNode parentNode)
        {
            PluginOperationNode parentOpNode = parentNode.Tag as PluginOperationNode;

            // Iterate through the parent dependencies
            foreach (PluginOperationNode node in parentOpNode.ParentDependencies)
            {
				// wrapper around a WhereUsed used to allow admins to run a
				// autopublishing process with the closest translation selected, but we don't
				// want to show it in this view
				if (RequestWrapper.IsAutoPublishingDocumentationRequestWrapper(node))
					continue;

				string virtualPath = GetVirtualPath(node);
				TreeListNode tln = AppendTreeNode(node.OriginalFileName,
					node.Revision, node.NewFileName, virtualPath, CopyUtils.OperationTypeToString(node.OperationType), parentNode);
				int imageIndex = m_imageInfoList.GetImageIndex(((IExplorerObject)node.FileVersion).GetImage());
				tln.ImageIndex = imageIndex;
				tln.SelectImageIndex = imageIndex;
				tln.Tag = node;
				AddNodeItemMap(node.FileVersion, tln);
			}
        }

        /// <summary>
        /// Any change of the checkbox rebuilds the tree from scratch, since PopulateViewModel
        /// clears the existing data first.
        /// </summary>
        private void m_hideFilesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            PopulateViewModel();
        }
    }
}
