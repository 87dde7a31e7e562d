/*
 * Hosts a folder tree view and a list view over one list of vault hierarchy items, switched by two
 * grouped check buttons, and acts as the model provider both views read from. The views are built
 * lazily in OnLoad, only at run time, and the tree view is shown first. Setting HierarchyItemList
 * copies the items into ModelData, asks GetLocalPathDelegate for each item's local path, and
 * writes a file count and size summary to the status bar. OnModelDataChanged then assigns this
 * control again as each view's ModelProvider. Setting ActiveFolder derives the folder's root name
 * and also overwrites VirtualRootDirectoryName with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Connectivity.Common;
using Connectivity.Explorer.Document.Controls;
using Autodesk.DataManagement.Client.Library;
using Resource = Connectivity.Explorer.Document.Properties.Resources;

using Autodesk.DataManagement.Client.Framework.Vault.Currency.Extensibility.FileExplorer;
using static Connectivity.Explorer.Document.AddFilesForm;
using Connectivity.Services.Document;
using Connectivity.Request.Document;
using DevExpress.XtraEditors;


namespace Connectivity.Explorer.Document
{
    #region VaultHierarchyViewControl

    public class VaultHierarchyViewControl : ExplorerViewControl
    {
        /// <summary>
        /// Filled in by a NodeAttributeHandler to give the colours, tooltip and font style for
        /// drawing one item's node.
        /// </summary>
        public class NodeAttributes
        {
            public Color foreColor;
            public Color backColor;
            public string toolTip;
            public FontStyle fontStyle;
        }
        /// <summary>
        /// Returns the local path shown for an item; RefreshLocalPaths calls it once per non-null
        /// item and stores the result.
        /// </summary>
        public delegate string GetLocalPathHandler(object sender, VaultHierarchyItem vhItem);
        /// <summary>
        /// The handler fills in the NodeAttributes it receives for the item rather than returning a
        /// value.
        /// </summary>
        public delegate void NodeAttributeHandler(object sender, VaultHierarchyItem vhItem, NodeAttributes nodeAttributes);

        #region Fields

        // Caching the folder contents views so we don't continuously construct
        // list views while using the forms.

        private VaultHierarchyListView m_listView = null;
        private VaultHierarchyFolderView m_treeView = null;

        // tooltip for the button on top of the dialog.
        private ToolTip m_toolTip;

        private bool m_removeOutOfConeLibraries = false;

        private NodeAttributeHandler m_nodeAttributeDelegate = null;

        // The name of the active folder's root (e.g., "$" or "logo corp").
        private string m_activeFolderRootName = null;

        private CheckButton m_displayTreeButton;
        private CheckButton m_displayListButton;
        private IContainer components;
        /// <summary>
        /// Kept here so it can be passed to the tree view when OnLoad builds it, since
        /// ProgressReporter may be set before that view exists.
        /// </summary>
        private SteppedProgressReporter m_progressReporter;
        private Folder m_activeFolder;
        private GetLocalPathHandler m_getLocalPathDelegate = null;
        // Local path per item from the last RefreshLocalPaths.
        private Dictionary<VaultHierarchyItem, string> m_localPaths = new Dictionary<VaultHierarchyItem, string>();

        #endregion Fields

        #region events

        #region Query Events (Query for Node Specific Actions)

        #endregion Query Events (Query for Node Specific Actions)

        #region Action Events
        // NONE
        #endregion Action Events

        #endregion events

        #region Constructors

        public VaultHierarchyViewControl()
            : base()
        {
            InitializeComponent();
        }

        #endregion

        #region Method Overrides

        protected override void OnLoad(EventArgs e)
        {
            // The views are only built at run time, so the designer shows just the buttons.
            if (!CommonApp.DesignMode)
            {
                // These null checks keep a second OnLoad from creating and registering a view
                // twice.
                if (m_treeView == null)
                {
                    m_displayTreeButton.Image = Connectivity.Explorer.Document.DocImages.GetImage(Connectivity.Explorer.Document.DocImages.ImageIds16.FolderView);

                    m_toolTip.SetToolTip(m_displayTreeButton, Resource.FileRelationshipControl_Tooltip_FolderView);
                    m_treeView = new VaultHierarchyFolderView(this);
                    m_treeView.ProgressReporter = m_progressReporter;
                    // AddView ties the button to its view; the two buttons share GroupIndex 1, so
                    // checking one unchecks the other.
                    AddView(m_displayTreeButton, (VaultActionBasePlugin)m_treeView);
                }

                if (m_listView == null)
                {
                    m_displayListButton.Image = Connectivity.Explorer.Document.DocImages.GetImage(Connectivity.Explorer.Document.DocImages.ImageIds16.ListView);

                    m_toolTip.SetToolTip(m_displayListButton, Resource.FileRelationshipControl_Tooltip_ListView);
                    m_listView = new VaultHierarchyListView(this);
                    // Unlike the tree view, the list view is given no progress reporter.
                    AddView(m_displayListButton, (VaultActionBasePlugin)m_listView);
                }
                m_toolTip.ShowAlways = true;
                // Tooltips appear after 100 milliseconds.
                m_toolTip.InitialDelay = 100;
                // Shows the tree view first; see LoadDefaultView.
                LoadDefaultView(new EventArgs());

            }
            base.OnLoad(e);
        }

        protected override void Dispose(bool disposing)
        {
            // This runs on every Dispose call, whether or not disposing is true, and before the
            // child components are disposed.
            ExplorerModelEventManager.Release();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Public Properties


        /// <summary>
        /// A list of hierarchy items to populate this object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList HierarchyItemList
        {
            set
            {
                // Copies the typed list into an untyped ArrayList for ModelData; the local paths
                // and file totals are recomputed right after, so the view matches the new list. Null (as a
                // designer resource gives) leaves the view empty.
                ArrayList modelList = new ArrayList(value == null ? 0 : value.Count);
                if (value != null)
                    foreach (VaultHierarchyItem item in value) modelList.Add(item);
                ModelData = modelList;
                RefreshLocalPaths();
                SetStatusText(GetFileTotalsLabelString());
            }
        }

        private string m_virtualRootDirectoryName = string.Empty;
        /// <summary>
        /// At run time, each set of ActiveFolder overwrites this with the root name, so a value set
        /// earlier does not survive that.
        /// </summary>
        public string VirtualRootDirectoryName
        {
            get { return m_virtualRootDirectoryName; }
            set { m_virtualRootDirectoryName = value; }
        }

        /// <summary>
        /// The name of the active folder's root (e.g., "$" or "logo corp").
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ActiveFolderRootName
        {
            get
            {
                return m_activeFolderRootName;
            }
        }

        /// <summary>
        /// A delegate in charge of providing rules for how tree nodes
        /// appear based on their VaultNode reference.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public NodeAttributeHandler NodeAttributeDelegate
        {
            get { return m_nodeAttributeDelegate; }
            set { m_nodeAttributeDelegate = value; }
        }

        /// <summary>
        /// Asked by RefreshLocalPaths for the local path shown for an item (the form knows the
        /// target directory); null shows none.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GetLocalPathHandler GetLocalPathDelegate
        {
            get { return m_getLocalPathDelegate; }
            set { m_getLocalPathDelegate = value; }
        }

        public bool RemoveOutOfConeLibraries
        {
            get { return m_removeOutOfConeLibraries; }

            set { m_removeOutOfConeLibraries = value; }
        }

        public SteppedProgressReporter ProgressReporter
        {
            get { return m_progressReporter; }
            set
            {
                m_progressReporter = value;
                // If the tree view does not exist yet, OnLoad hands it the stored reporter when it
                // is built.
                if (m_treeView != null)
                    m_treeView.ProgressReporter = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Folder ActiveFolder
        {
            get
            {
                return m_activeFolder;
            }
            set
            {
                m_activeFolder = value;
                if (!CommonApp.DesignMode)
                {

                    // A null folder falls back to the vault root folder from the request wrapper.
                    if (m_activeFolder == null)
                    {
                        m_activeFolder = RequestWrapper.GetRootFolderRequestWrapper();
                    }
                    if (m_activeFolder != null)
                    {
                        m_activeFolderRootName = m_activeFolder.FullName;
                        // The root name is FullName cut at the first '/' found from index 2 on,
                        // e.g. "$/Designs/Parts" gives "$/Designs"; a name of two characters or
                        // fewer, or with no '/' at index 2 or later, is kept whole.
                        if (m_activeFolderRootName.Length > 2)
                        {
                            int i = m_activeFolderRootName.IndexOf(Path.AltDirectorySeparatorChar, 2);
                            if (i != -1)
                            {
                                m_activeFolderRootName = m_activeFolderRootName.Substring(0, i);
                            }                    
                        }
                        m_virtualRootDirectoryName = m_activeFolderRootName;
                    }
                    else
                        m_activeFolderRootName = null;

                }            

            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Asks GetLocalPathDelegate again for the local path of every item (after the target
        /// directory changed) and lets the views reload, so they show the new paths. The items'
        /// own LocalPath is left alone.
        /// </summary>
        public void RefreshLocalPaths()
        {
            // Cleared first so items no longer in ModelData, or a delegate that was removed, leave
            // no stale paths behind.
            m_localPaths.Clear();
            if (ModelData != null && m_getLocalPathDelegate != null)
            {
                foreach (VaultHierarchyItem item in ModelData)
                {
                    // Null entries are skipped; a null path from the delegate is stored as is and
                    // read back as an empty string by GetLocalPath.
                    if (item != null)
                        m_localPaths[item] = m_getLocalPathDelegate(this, item);
                }
            }
            // Assigns this control again as each view's model provider so they read the new paths.
            OnModelDataChanged();
        }

        /// <summary>
        /// The local path shown for the item, as GetLocalPathDelegate gave it at the last
        /// RefreshLocalPaths; an empty string before that.
        /// </summary>
        public string GetLocalPath(VaultHierarchyItem item)
        {
            string localPath;
            if (item != null && m_localPaths.TryGetValue(item, out localPath) && localPath != null)
                return localPath;
            return string.Empty;
        }

        /// <summary>
        /// Rewrites the status bar summary from the items' current Checked and Excluded flags;
        /// apart from the HierarchyItemList setter, this is the only call in this control that does
        /// so.
        /// </summary>
        public void RecalculateFileTotals()
        {
            SetStatusText(GetFileTotalsLabelString());
        }

        private string GetFileTotalsLabelString()
        {
            if (ModelData == null) return string.Empty;

            int checkedCount = 0;
            long size = 0;
            int totalCount = 0;

            foreach (VaultHierarchyItem item in ModelData)
            {
                // Only files count here: directories and excluded items are left out of both
                // totals, and only checked files add to the size.
                if (item != null && !item.IsDirectory && !item.Excluded)
                {
                    if (item.Checked)
                    {
                        ++checkedCount;
                        size += item.Size;
                    }
                    ++totalCount;
                }
            }

            // When every file is checked, including the 0-of-0 case with no files at all, the
            // plain count labels are used; otherwise the "selected of total" labels are used.
            if (checkedCount == totalCount)
            {
                if (size == 0)
                {
                    if (checkedCount == 1)
                        return string.Format(Resource.filesCountLabelOneFile, checkedCount);
                    else
                        return string.Format(Resource.filesCountLabel, checkedCount);
                }
                else
                {
                    // Integer division to kilobytes truncates, e.g. 4100 bytes shows as 4, and a
                    // nonzero total under 1024 bytes shows as 0.
                    size /= 1024;
                    if (checkedCount == 1)
                        return string.Format(Resource.filesCountAndSizeLabelOneFile, checkedCount, size);
                    else
                        return string.Format(Resource.filesCountAndSizeLabel, checkedCount, size);
                }
            }
            else
            {
                if (size == 0)
                    return string.Format(Resource.selectedFilesCountLabel, checkedCount, totalCount);
                else
                {
                    // E.g. 3 files with 2 checked, of 1500 and 2600 bytes, give
                    // selectedFilesCountAndSizeLabel filled with 2, 3 and 4.
                    size /= 1024;
                    return string.Format(Resource.selectedFilesCountAndSizeLabel, checkedCount, totalCount, size);
                }
            }
        }

        /// <summary>
        /// The selection comes only from the tree view; before OnLoad builds that view, an empty
        /// list is returned.
        /// </summary>
        public List<VaultHierarchyItem> GetSelectedItems()
        {
            List<VaultHierarchyItem> items;
            if (m_treeView != null)
            {
                items = m_treeView.GetSelectedItems();
            }
            else
            {
                items = new List<VaultHierarchyItem>();
            }
            return items;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Creates the tooltip and the two view buttons and applies their text and layout from the
        /// control's resources. It then moves the status bar and both buttons to the front of the
        /// z-order, so the list button ends up topmost, then the tree button, then the status bar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VaultHierarchyViewControl));
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_displayTreeButton = new DevExpress.XtraEditors.CheckButton();
            this.m_displayListButton = new DevExpress.XtraEditors.CheckButton();
            this.SuspendLayout();
            //
            // m_displayTreeButton
            //
            this.m_displayTreeButton.GroupIndex = 1;
            this.m_displayTreeButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            resources.ApplyResources(this.m_displayTreeButton, "m_displayTreeButton");
            this.m_displayTreeButton.Name = "m_displayTreeButton";
            //
            // m_displayListButton
            //
            this.m_displayListButton.GroupIndex = 1;
            this.m_displayListButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            resources.ApplyResources(this.m_displayListButton, "m_displayListButton");
            this.m_displayListButton.Name = "m_displayListButton";
            //
            // VaultHierarchyViewControl
            //
            this.Controls.Add(m_displayListButton);
            this.Controls.Add(m_displayTreeButton);
            this.Name = "VaultHierarchyViewControl";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.m_viewStatusBar, 0);
            this.Controls.SetChildIndex(this.m_displayTreeButton, 0);
            this.Controls.SetChildIndex(this.m_displayListButton, 0);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// load the default view
        /// </summary>
        /// <param name="e"></param>
        public void LoadDefaultView(EventArgs e)
        {
            // Runs the click handler directly so the tree view is shown, then sets Checked so the
            // button state matches.
            ViewCheckButtonClick(m_displayTreeButton, e);
            m_displayTreeButton.Checked = true;
        }

        #endregion


        protected override void OnModelDataChanged()
        {
            // Views not yet built are skipped; a view created later gets ModelData on the next
            // change.
            if (m_treeView != null)
                m_treeView.ModelProvider = this;
            if (m_listView != null)
                m_listView.ModelProvider = this;

            base.OnModelDataChanged();
        }
    }
    #endregion VaultHierarchyViewControl
}
