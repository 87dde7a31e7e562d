/*
 * Shows file-extension groups as a checkable tree, with a one-row "select all" tree above it, and
 * lets the user add, remove or reset user-defined extensions. On Load the control fetches a
 * DesignFileListModel and binds its groups to the extension tree. Each later edit goes through
 * that model and is followed by RefreshDataSource. Check changes flow upward from a node to its
 * ancestors and then into the select-all row. Selection changes decide IsRemoveButtonEnabled,
 * which is announced through PropertyChanged and IsRemoveButtonEnabledChanged. Both trees share
 * one column instance and read and write node text under the same field name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Framework;
using Connectivity.IO;
using Connectivity.IO.Vault;
using Connectivity.Request.Document;
using Connectivity.Services.Document;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Path = System.IO.Path;

namespace Connectivity.Explorer.Document.Admin
{
    public class DesignFilesOptionsControl : UserControl, IAdminInitializer, INotifyPropertyChanged
    {
        /// <summary>
        /// Used both as the shared column's FieldName and as the key for every GetValue, SetValue
        /// and FindNodeByFieldValue call, so the node lookups depend on this name matching the
        /// bound model's property.
        /// </summary>
        private const string TreeListColumnName = "Name";

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Passed into each CustomTreeList constructor inside InitializeComponent, so it must be
        /// assigned before that call; the parameterless constructor leaves it false.
        /// </summary>
        private bool m_isReadOnly;
        private CustomTreeList m_filesExtensionTreeView;
        private CustomTreeList m_selectAllTreeView;
        private TreeListColumn m_treeListColumn;

        /// <summary>
        /// Recomputed by SetIsRemoveButtonEnabled each time the selection or the Enabled state
        /// changes.
        /// </summary>
        public bool IsRemoveButtonEnabled { get; private set; }
        /// <summary>
        /// Stays null until the Load handler runs LoadTree, so the add, remove and reset methods
        /// need the control to have loaded first.
        /// </summary>
        public DesignFileListModel m_treeViewModel { get; private set; }

        public DesignFilesOptionsControl()
        {
            InitializeComponent();
        }

        public DesignFilesOptionsControl(bool isReadOnly)
        {
            // Assigned before InitializeComponent because the tree lists read it once in their
            // constructors.
            m_isReadOnly = isReadOnly;
            InitializeComponent();
        }

        /// <summary>
        /// Returns true for every rights type; this control has no rights-dependent setup.
        /// </summary>
        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignFilesOptionsControl));
            m_treeListColumn = new TreeListColumn();
            m_filesExtensionTreeView = new CustomTreeList(m_treeListColumn, m_isReadOnly);
            m_selectAllTreeView = new CustomTreeList(m_treeListColumn, m_isReadOnly);
            ((System.ComponentModel.ISupportInitialize)(m_filesExtensionTreeView)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this.m_filesExtensionTreeView, "m_filesExtensionTreeView");
            this.m_filesExtensionTreeView.Name = "m_filesExtensionTreeView";
            this.m_filesExtensionTreeView.ChildListFieldName = "Providers";
            this.m_filesExtensionTreeView.CheckBoxFieldName = "IsChecked";
            m_filesExtensionTreeView.OptionsMenu.ShowExpandCollapseItems = true;
            m_filesExtensionTreeView.OptionsBehavior.AllowRecursiveNodeChecking = true;
            m_filesExtensionTreeView.OptionsSelection.MultiSelect = true;
            m_filesExtensionTreeView.AfterCheckNode += new NodeEventHandler(m_filesExtensionTreeView_AfterCheckNode);
            m_filesExtensionTreeView.SelectionChanged += RemoveButtonStateChanged;
            resources.ApplyResources(m_selectAllTreeView, "m_selectAllTreeView");
            m_selectAllTreeView.OptionsView.ShowButtons = false;
            this.m_selectAllTreeView.Name = "m_selectAllTreeView";
            m_selectAllTreeView.CustomDrawRow += m_selectAllTreeView_CustomDrawRow;
            m_selectAllTreeView.AfterCheckNode += m_selectAllTreeView_AfterCheckNode;
            resources.ApplyResources(this.m_treeListColumn, "m_treeListColumn");
            this.m_treeListColumn.Name = "m_treeListColumn";
            this.m_treeListColumn.FieldName = TreeListColumnName;
            this.m_treeListColumn.OptionsColumn.AllowFocus = false;
            this.m_treeListColumn.OptionsColumn.AllowMove = false;
            this.m_treeListColumn.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.m_treeListColumn.OptionsColumn.AllowSize = false;
            this.m_treeListColumn.OptionsColumn.AllowSort = false;
            this.m_treeListColumn.OptionsColumn.ShowInCustomizationForm = false;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(m_filesExtensionTreeView);
            this.Controls.Add(m_selectAllTreeView);
            this.Name = "DesignFilesOptionsControl";
            Load += DesignFilesOptionsControl_Load;
            EnabledChanged += RemoveButtonStateChanged;
            ((System.ComponentModel.ISupportInitialize)(m_filesExtensionTreeView)).EndInit();
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Runs in this order: ancestors are updated from the new check state, the select-all row
        /// is then synced against the full tree, and focus finally moves to the changed node.
        /// </summary>
        void m_filesExtensionTreeView_AfterCheckNode(object sender, NodeEventArgs e)
        {
            CheckParentState(e.Node);
            CheckSelectAll();
            FocusTreeNode(m_filesExtensionTreeView, e.Node);
        }

        void m_selectAllTreeView_CustomDrawRow(object sender, CustomDrawRowEventArgs e)
        {
            // Sizes the select-all list to exactly one row: the first row's height plus the border
            // height, so for a 20-pixel row and a 2-pixel border the list becomes 22 pixels tall.
            var height = ((GraphicsInfoArgs)m_selectAllTreeView.ViewInfo.RowsInfo[0]).Bounds.Height + m_selectAllTreeView.ViewInfo.BorderSize.Height;
            if (m_selectAllTreeView.Height != height)
            {
                m_selectAllTreeView.Height = height;
            }
        }

        /// <summary>
        /// The select-all row checks or unchecks every node in the extension tree, then takes focus
        /// and clears the other tree's selection.
        /// </summary>
        private void m_selectAllTreeView_AfterCheckNode(object sender, NodeEventArgs e)
        {
            if (e.Node.Checked)
            {
                m_filesExtensionTreeView.CheckAll();
            }
            else
            {
                m_filesExtensionTreeView.UncheckAll();
            }
            FocusTreeNode(m_selectAllTreeView, e.Node);
        }

        void DesignFilesOptionsControl_Load(object sender, EventArgs e)
        {
            // The select-all node is appended before LoadTree, because LoadTree calls
            // CheckSelectAll, which checks or unchecks this node.
            m_selectAllTreeView.AppendNode(Resource.selectAll, null).SetValue(TreeListColumnName, Resource.selectAll);
            LoadTree();
        }

        /// <summary>
        /// Handles both SelectionChanged on the extension tree and this control's EnabledChanged.
        /// </summary>
        void RemoveButtonStateChanged(object sender, EventArgs e)
        {
            SetIsRemoveButtonEnabled();
        }

        public void RemoveCustomFileExtensionClick(object sender, EventArgs e)
        {
            // Collects the display names of every selected node; a node without a value
            // contributes a null entry.
            var groupNamesToRemove = m_filesExtensionTreeView.Selection.Select(node => node.GetValue(TreeListColumnName)?.ToString()).ToList();
            m_treeViewModel.RemoveExtension(groupNamesToRemove);
            m_filesExtensionTreeView.RefreshDataSource();
            ClearSelection();
            CheckSelectAll();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private

        /// <summary>
        /// A parent counts as checked when at least one child is checked. The same rule is then
        /// applied one level up, recursively, until a root is reached. For a group with three
        /// children where only one is checked, the group is checked; when that last child is
        /// unchecked, the group becomes unchecked.
        /// </summary>
        void CheckParentState(TreeListNode node)
        {
            if (node == null || node.ParentNode == null)
            {
                return;
            }

            node.ParentNode.Checked = node.ParentNode.Nodes.Where(x => x.Checked).Count() > 0;
            CheckParentState(node.ParentNode);
        }

        void CheckSelectAll()
        {
            // Counts group nodes as well as extension nodes. With two groups holding three
            // extensions in total, all five nodes must be checked before the select-all row is
            // checked.
            if (m_filesExtensionTreeView.GetAllCheckedNodes().Count == m_filesExtensionTreeView.AllNodesCount)
            {
                m_selectAllTreeView.CheckAll();
            }
            else
            {
                m_selectAllTreeView.UncheckAll();
            }
        }

        void SetIsRemoveButtonEnabled()
        {
            // An empty selection disables removal; otherwise the loop below decides.
            IsRemoveButtonEnabled = m_filesExtensionTreeView.Selection.Count != 0;

            foreach (var node in m_filesExtensionTreeView.Selection)
            {
                // A root node, meaning a group itself, cannot be removed, so one selected root
                // disables removal for the whole selection.
                if (node == null || node.ParentNode == null)
                {
                    IsRemoveButtonEnabled = false;
                    break;
                }

                // Only extensions whose parent group is the user-defined group are removable; the
                // loop stops at the first selected node outside that group.
                IsRemoveButtonEnabled = node.ParentNode.GetValue(TreeListColumnName).ToString().Equals(Connectivity.Request.Document.Resource.userDefinedGroupName);

                if (!IsRemoveButtonEnabled)
                {
                    break;
                }
            }

            // PropertyChanged reports the property by name for binding listeners.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsRemoveButtonEnabled"));
            // Bindings under Mono take a change only from the property's own Changed event.
            IsRemoveButtonEnabledChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler IsRemoveButtonEnabledChanged;

        void LoadTree()
        {
            // Replaces the model with a fresh one from the request wrapper and rebinds the tree to
            // its groups.
            m_treeViewModel = RequestWrapper.GetDesignFileListRequestWrapper();
            m_filesExtensionTreeView.DataSource = m_treeViewModel.GetAllGroups();

            m_filesExtensionTreeView.ExpandAll();
            CheckSelectAll();
            // Selection is cleared last so that the freshly loaded tree opens with nothing
            // highlighted.
            ClearSelection();
        }

        private void ClearSelection()
        {
            m_filesExtensionTreeView.ClearSelection();
            m_selectAllTreeView.ClearSelection();
        }

        /// <summary>
        /// Turns user input into "*.ext" patterns. For example, "DWG, ipt ,a/b" becomes "dwg, ipt
        /// ,a/b". Splitting on commas and stripping whitespace gives "dwg", "ipt" and "a/b". "a/b"
        /// is dropped because it holds an invalid file-name character, so the result is "*.dwg" and
        /// "*.ipt".
        /// </summary>
        List<string> CheckExtension(string extension)
        {
            extension = extension.ToLowerInvariant();
            List<string> extenstions = new List<string>();

            // Builds a character class of every invalid file-name character, escaped so that none
            // of them acts as a regex metacharacter.
            var regexSearch = new Regex(string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars()))));

            if (extension.Contains(","))
            {
                extenstions = extension.Split(',').Select(str => Regex.Replace(str, @"\s+", ""))
                                            .Where(str => !regexSearch.IsMatch(str)).ToList();
            }
            else
            {
                // Without a comma the input is tested before its whitespace is removed, whereas
                // the comma branch tests after removal.
                if (!regexSearch.IsMatch(extension))
                {
                    extenstions.Add(Regex.Replace(extension, @"\s+", ""));
                }
            }

            // Entries that are empty after whitespace removal, such as from "dwg,,", are discarded
            // before the prefix is added.
            return extenstions.Where(str => str.Length != 0).Select(str => "*." + str).ToList();
        }

        /// <summary>
        /// Each node's root is expanded, along with its parent or, for a root, its own subtree, so
        /// every selected node is visible. Focus then goes to the last node in the selection.
        /// </summary>
        void SelectTreeNode(CustomTreeList treeList, List<TreeListNode> nodes)
        {
            if (nodes.Count == 0)
            {
                return;
            }

            foreach (var node in nodes)
            {
                node.RootNode.Expand();

                if (node.ParentNode != null)
                {
                    node.ParentNode.ExpandAll();
                }
                else
                {
                    node.ExpandAll();
                }

                treeList.SelectNode(node);
            }
            FocusTreeNode(treeList, treeList.Selection.Last());
        }

        /// <summary>
        /// Clears selection in whichever tree is not being focused, so only one of the two lists
        /// shows a selection at a time.
        /// </summary>
        void FocusTreeNode(CustomTreeList treeList, TreeListNode node)
        {
            if (treeList.Equals(m_filesExtensionTreeView))
            {
                m_selectAllTreeView.ClearSelection();
            }
            else
            {
                m_filesExtensionTreeView.ClearSelection();
            }

            treeList.FocusedNode = node;
            treeList.Focus();
        }
        #endregion

        /// <summary>
        /// Does nothing when no valid pattern survives. Otherwise the patterns are added to the
        /// model, the user-defined group is re-sorted ascending, and the new nodes are found again
        /// and selected. Last, the select-all row is synced.
        /// </summary>
        public void AddCustomFileExtension(string extension)
        {
            var extensions = CheckExtension(extension);
            if (extensions.Count == 0)
            {
                return;
            }

            m_treeViewModel.AddExtension(extensions);
            m_filesExtensionTreeView.RefreshDataSource();
            var parentNod = m_filesExtensionTreeView.FindNodeByFieldValue(TreeListColumnName, Connectivity.Request.Document.Resource.userDefinedGroupName);
            parentNod.Sort(m_treeListColumn, SortOrder.Ascending, false);
            m_filesExtensionTreeView.ClearSelection();

            // Matches node names against the new patterns ignoring case, so an existing "*.DWG"
            // node would also be selected for "*.dwg".
            var nodes = m_filesExtensionTreeView.FindNodes( node => extensions.Any(str => str.Equals((node.GetValue(TreeListColumnName))?.ToString(), StringComparison.OrdinalIgnoreCase))).ToList();

            SelectTreeNode(m_filesExtensionTreeView, nodes);

            CheckSelectAll();
        }

        /// <summary>
        /// Restores the model's defaults, then refreshes, expands and re-syncs the view to match
        /// it.
        /// </summary>
        public void ResetTreeView()
        {
            m_treeViewModel.ResetToDefaults();
            m_filesExtensionTreeView.RefreshDataSource();
            m_filesExtensionTreeView.ClearSelection();
            m_filesExtensionTreeView.ExpandAll();
            CheckSelectAll();
        }
    }

    /// <summary>
    /// Tree list with a fixed single-column, header-less look. Checking is blocked when it is
    /// read-only, and focus highlighting is toggled on focus changes.
    /// </summary>
    class CustomTreeList : TreeList
    {
        public CustomTreeList(TreeListColumn treeListColumn, bool isReadOnly)
            : base()
        {
            this.BorderStyle = BorderStyles.Default;
            this.Columns.AddRange(new[] { treeListColumn });
            this.OptionsBehavior.AutoChangeParent = false;
            this.OptionsBehavior.AutoSelectAllInEditor = false;
            this.OptionsBehavior.CloseEditorOnLostFocus = false;
            this.OptionsBehavior.Editable = false;
            this.OptionsNavigation.MoveOnEdit = false;
            this.OptionsBehavior.ResizeNodes = false;
            this.OptionsBehavior.ReadOnly = isReadOnly;
            this.OptionsMenu.EnableColumnMenu = false;
            this.OptionsMenu.EnableFooterMenu = false;
            this.OptionsMenu.ShowExpandCollapseItems = false;
            this.OptionsView.AutoCalcPreviewLineCount = true;
            this.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.OptionsView.CheckBoxStyle = DefaultNodeCheckBoxStyle.Check;
            this.OptionsView.FocusRectStyle = DrawFocusRectStyle.None;
            this.OptionsView.ShowColumns = false;
            this.OptionsView.ShowHorzLines = false;
            this.OptionsView.ShowIndentAsRowStyle = true;
            this.OptionsView.ShowIndicator = false;
            this.OptionsView.ShowVertLines = false;
            this.EnableDynamicLoading = false;
            this.CustomDrawNodeCell += treeView_CustomDrawNodeCell;
            this.BeforeCheckNode += treeView_BeforeCheckNode;
            GotFocus += treeView_GotFocus;
            LostFocus += treeView_LostFocus;
        }

        void treeView_BeforeCheckNode(object sender, CheckNodeEventArgs e)
        {
            // Cancels every check change while the list is read-only.
            e.CanCheck = !this.OptionsBehavior.ReadOnly;
        }

        void treeView_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            CustomTreeList treeList = sender as CustomTreeList;

            if (treeList == null)
            {
                return;
            }

            // by default Null values are shown as "NULL", to overcome this property getter is called in an infinite recursion. 
            if (e.CellValue == null && treeList.DataSource != null)
            {
                treeList.RefreshDataSource();
            }
        }

        void treeView_GotFocus(object sender, EventArgs e)
        {
            CustomTreeList treeList = sender as CustomTreeList;

            if (treeList == null)
            {
                return;
            }

            // Focus highlighting is turned on only for editable lists; read-only lists never show
            // it.
            if (!treeList.OptionsBehavior.ReadOnly)
            {
                treeList.OptionsSelection.EnableAppearanceFocusedCell = true;
                treeList.OptionsSelection.EnableAppearanceFocusedRow = true;
            }
        }

        void treeView_LostFocus(object sender, EventArgs e)
        {
            CustomTreeList treeList = sender as CustomTreeList;

            if (treeList == null)
            {
                return;
            }

            if (!treeList.OptionsBehavior.ReadOnly)
            {
                treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
                treeList.OptionsSelection.EnableAppearanceFocusedRow = false;
            }

            // Selection is dropped on every focus loss, read-only or not.
            treeList.ClearSelection();
        }
    }
}
