/*
 * Shows the model's plugin operation nodes as a folder tree. PopulateViewModel reads the entries
 * from ModelProvider and asks FindCommonRootPath for the longest folder path they all share. It
 * makes that path the root node, builds folder nodes beneath it as entries need them, and adds one
 * node for each file entry. A dictionary from VirtualFolder to tree node lives only for one
 * rebuild and lets entries in the same folder reuse nodes already made. Folder nodes carry no Tag
 * while file nodes carry their PluginOperationNode, and the CompareNodeValues handler wired in the
 * constructor uses that difference to sort folders ahead of files.
 */
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document.Controls
{
    /// <summary>
    /// Builds on members of VaultActionTreePlugin such as m_treeView, m_imageInfoList,
    /// ModelProvider, AppendTreeNode, ClearData and AddNodeItemMap.
    /// </summary>
    public class VaultActionFolderView : VaultActionTreePlugin
    {

        #region Private Member Variables

        private IContainer components;

        #endregion //Private Member Variables

        #region Constructors

        public VaultActionFolderView()
        {
            InitializeComponent();
            // Hooked once here, so every later sort of the tree passes through the
            // folder-before-file rule, including the sort at the end of PopulateViewModel.
            m_treeView.CompareNodeValues += m_treeView_CompareNodeValues;
        }

        #endregion //Constructors

        #region Protected Methods
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion //Protected Methods

        #region Private Methods
        /// <summary>
        /// Designer-generated: applies this control's own properties from the VaultActionFolderView
        /// resources, bracketed by BeginInit/EndInit on the inherited tree and by
        /// SuspendLayout/ResumeLayout.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VaultActionFolderView));
            ((System.ComponentModel.ISupportInitialize)(this.m_treeView)).BeginInit();
            this.SuspendLayout();
            // 
            // $this
            // 
            this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
            this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "VaultActionFolderView";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            ((System.ComponentModel.ISupportInitialize)(this.m_treeView)).EndInit();
            this.ResumeLayout(false);

        }
        protected override void PopulateViewModel()
        {
            // With no provider or no entries the method returns before ClearData, so whatever the
            // tree showed before stays in place.
            if (ModelProvider == null || ModelProvider.ModelData.Count < 1)
                return;

            string commonRootPath = FindCommonRootPath(ModelProvider.ModelData);
            // A null result (no shared leading segment) or an empty one (a single entry that is
            // not a PluginOperationNode) also leaves the tree untouched. Both checks come before
            // BeginUnboundLoad, so no load is left open.
            if (commonRootPath == null || commonRootPath.Length == 0)
                return;

            // Compared below against each folder's Length to tell folders at or above the common
            // root from those beneath it.
            int rootLength = commonRootPath.Length;

            // The vertical scroll bar stays hidden while the tree is cleared and refilled, and is
            // set back to Auto after EndUnboundLoad.
            this.m_treeView.VertScrollVisibility = ScrollVisibility.Never;
            this.m_treeView.BeginUnboundLoad();
            this.ClearData();
            // Maps each folder already placed in the tree to its node; it is made anew on every
            // call, so it only holds nodes from this pass.
            Dictionary<VirtualFolder, TreeListNode> fileFolderMapping = new Dictionary<VirtualFolder, TreeListNode>();

            //root Folder
            TreeListNode parentFolder = AppendTreeNode(commonRootPath, String.Empty, String.Empty, String.Empty, String.Empty, null);
            // Seeding the map with the root path lets entries that sit directly in the common root
            // find their parent without walking subfolders.
            fileFolderMapping.Add(VirtualFolder.FromVirtualFolderPath(commonRootPath), parentFolder);
            TreeListNode rootFolder = parentFolder;

            parentFolder.ImageIndex = this.m_imageInfoList.GetImageIndex(FrameworkImages.ImageIds16.RoughWorkItem);
            parentFolder.SelectImageIndex = this.m_imageInfoList.GetImageIndex(FrameworkImages.ImageIds16.RoughWorkItem);
            
            //other folders
            foreach (PluginOperationNode pn in this.ModelProvider.ModelData)
            {
                VirtualFolder origVp = pn.OrigVirtualPath;
                if (fileFolderMapping.ContainsKey(origVp))
                {
                    parentFolder = fileFolderMapping[origVp];
                }
                else
                {
                    // GetSubFolderPaths supplies the chain of folders for this path, and new
                    // folder nodes are hung under newParentNode, which starts at the root.
                    List<VirtualFolder> folderList = origVp.GetSubFolderPaths();
                    TreeListNode newParentNode = rootFolder;
                    foreach (VirtualFolder folder in folderList)
                    {
                        //hint that we actually need to create a new folder
                        if (folder.Length >= rootLength + 1)
                        {
                            // A folder reached again through another entry reuses its node instead
                            // of getting a duplicate.
                            if (!fileFolderMapping.ContainsKey(folder))
                            {
                                string folderNameString = folder.GetFolderName();
                                parentFolder = AppendTreeNode(folderNameString, String.Empty, String.Empty, String.Empty, String.Empty, newParentNode);
                                fileFolderMapping[folder] = parentFolder;
                                parentFolder.ImageIndex = this.m_imageInfoList.GetImageIndex(FrameworkImages.ImageIds16.RoughWorkItem);
                                parentFolder.SelectImageIndex = this.m_imageInfoList.GetImageIndex(FrameworkImages.ImageIds16.RoughWorkItem);
                                
                            }
                            // Whether just made or found, this folder becomes the parent for the
                            // next, deeper folder in the list.
                            newParentNode = fileFolderMapping[folder];
                        }
                    }
                }

                // Entries for which IsAutoPublishingDocumentationRequestWrapper is true still have
                // their folders built above, but get no file node.
                if (!RequestWrapper.IsAutoPublishingDocumentationRequestWrapper(pn))
                {
                    //file
                    TreeListNode node = AppendTreeNode(pn.OriginalFileName, pn.Revision, pn.NewFileName, pn.VirtualPath.ToString(), CopyUtils.OperationTypeToString(pn.OperationType), parentFolder);

                    IExplorerObject eo = new FileVersionExplorerObject(pn.FileVersion);

                    int imageIndex = this.m_imageInfoList.GetImageIndex(eo.GetImage());

                    node.ImageIndex = imageIndex;
                    node.SelectImageIndex = imageIndex;
                    // The Tag marks this as a file node for m_treeView_CompareNodeValues and
                    // carries the operation node behind the row.
                    node.Tag = pn;

                    // Registers the node against its file version through the base class.
                    this.AddNodeItemMap(pn.FileVersion, node);
                }
            }

            // Sorts on the first column only after all nodes exist. The compare handler decides
            // only folder-versus-file pairs.
            this.m_treeView.BeginSort();
            this.m_treeView.Columns[0].SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.m_treeView.EndSort();
            this.m_treeView.ExpandAll();

            this.m_treeView.EndUnboundLoad();
            this.m_treeView.VertScrollVisibility = ScrollVisibility.Auto;
        }

        /// <summary>
        /// Thin wrapper; the work is done in FindCommonRootPathHelper.
        /// </summary>
        private string FindCommonRootPath(ArrayList vhItems)
        {
            return FindCommonRootPathHelper(vhItems);
        }
        /// <summary>
        /// Returns the leading '/'-separated segments that the entries' original virtual paths
        /// share, joined back with '/'. Example: '$/Designs/A/x' and '$/Designs/B' split into four
        /// and three pieces. commonItems drops from 4 to 3 on the shorter split, then to 2 at the
        /// mismatch 'A' versus 'B', giving '$/Designs'. Segments are compared ordinally, so a
        /// difference in case ends the shared part.
        /// </summary>
        private string FindCommonRootPathHelper(ArrayList vhItems)
        {
            if (vhItems == null || vhItems.Count == 0)
                return null;

            // A single entry returns its VirtualPath, not OrigVirtualPath, whole and unsplit; an
            // entry of another type yields an empty string.
            if (vhItems.Count == 1)
            {
                PluginOperationNode temp = vhItems[0] as PluginOperationNode;
                if (temp != null)
                {
                    return temp.VirtualPath.ToString();
                }
                else
                {
                    return String.Empty;
                }
            }

            // The first entry sets the starting segments whether or not its file is cloaked; later
            // entries can only shorten the shared prefix.
            VirtualFolder firstItem = (vhItems[0] as PluginOperationNode).OrigVirtualPath;
            // Path.AltDirectorySeparatorChar is '/', so paths are split on forward slashes.
            char[] sep = new char[] { Path.AltDirectorySeparatorChar };
            string[] indivNames = firstItem.ToString().Split(sep);
            int commonItems = indivNames.Length;

            for (int j = 1; j < vhItems.Count; j++)
            {
                PluginOperationNode tempNode = vhItems[j] as PluginOperationNode;
                // Entries whose file is cloaked are left out of the comparison, so they cannot
                // shorten the root.
                if (!tempNode.FileVersion.File.Cloaked)
                {
                    string otherString = tempNode.OrigVirtualPath.ToString();
                    // Limiting the split to commonItems + 1 pieces leaves anything past the
                    // compared segments in the last piece, since only the first commonItems
                    // segments are ever compared.
                    string[] indivOtherNames = otherString.Split(sep, commonItems + 1);
                    // A path with fewer segments caps the prefix at its own segment count before
                    // any comparison, which keeps the index in the loop below in range.
                    if (indivOtherNames.Length < commonItems)
                        commonItems = indivOtherNames.Length;
                    int messingCriteria;
                    for (messingCriteria = 0; messingCriteria < commonItems; messingCriteria++)
                    {
                        if (indivNames[messingCriteria] != indivOtherNames[messingCriteria])
                            break;
                    }
                    // The index of the first mismatch is the number of leading segments still
                    // shared.
                    if (messingCriteria < commonItems)
                        commonItems = messingCriteria;

                    // Returns as soon as nothing is shared, since no later entry can bring
                    // segments back.
                    if (commonItems == 0)
                        return null;
                }
            }

            //no common items
            if (commonItems == 0)
                return null;

            // Rejoins the first commonItems segments of the first entry with '/'.
            string commonName = indivNames[0];
            for (int i = 1; i < commonItems; i++)
            {
                commonName += Path.AltDirectorySeparatorChar;
                commonName += indivNames[i];
            }

            return commonName;

        }


        /// <summary>
        /// custom sort for sub folder File
        /// </summary>
        private void m_treeView_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
        {
            // A node with no Tag counts as a folder; in PopulateViewModel only file nodes get a
            // Tag.
            bool n1 = e.Node1.Tag == null;
            bool n2 = e.Node2.Tag == null;

            // Folder before file gives -1 and file before folder gives 1. For two folders or two
            // files, e.Result is not touched.
            if (n1 && !n2)
            {
                e.Result = -1;
            }
            else
            {
                if (!n1 && n2)
                {
                    e.Result = 1;
                }
            }
        }

        #endregion //Private Methods

    }
}
