/*
 * Shows property definitions and property groups from an IPropertyManagementController in an
 * editable tree, where the user can regroup, rename and set a state on them, and then hands the
 * results back to the controller as lists of changes. On load, the controller's initial data fills
 * the tree: each non-default group becomes a top-level node with its properties as children, while
 * members of the default group and ungrouped properties become top-level nodes. Merge, unmerge and
 * drag-and-drop all go through MoveNode, which keeps each group's child list and usage total in
 * step with the tree. Groups left empty are removed by DeleteGroup, which records previously
 * stored groups in m_deletedGroups. Each node's Tag holds its data object and cell edits write
 * through to it, so OK only has to walk the tree, sort the objects into added, modified, removed
 * and renamed lists, and call ProcessChanges once. Loading and OK both call the controller
 * directly, so a controller is needed before the form is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

using Connectivity.Explorer.Framework;
using Connectivity.Common;
using PropertyUtils = Connectivity.Explorer.Framework.PropertyUtils;

namespace Connectivity.Explorer.Document
{

    /// <summary>
    /// Dialog that keeps no copy of the property data of its own: each row's Tag is the live
    /// IPropertyManagementPropDef or IPropertyManagementPropGroup, and most handlers read and
    /// update those objects through the Tag.
    /// </summary>
    public class PropertyManagementForm : ExplorerDialog
    {
        // Column indexes (AbsoluteIndex) of the tree list columns.
        private const int TREE_COLUMN_SYSTEM = 0;
        private const int TREE_COLUMN_PROPERTY = 1;
        private const int TREE_COLUMN_DISPLAYNAME = 2;
        private const int TREE_COLUMN_DATATYPE = 3;
        private const int TREE_COLUMN_USAGE = 4;
        /// <summary>
        /// The state column holds the controller's in-use or voided value, picked through the image
        /// combo box that Load fills with exactly those two values.
        /// </summary>
        private const int TREE_COLUMN_STATE = 5;

        // Merge error values
        private const int NO_ERROR = 0;
        /// <summary>
        /// Codes returned by CanMerge and CanMergeProperty and turned into messages by
        /// DisplayMergeError; zero (NO_ERROR) means the merge may go ahead.
        /// </summary>
        private const int ERROR_NO_GROUP_NODES = 1;
        private const int ERROR_INCOMPATIBLE_DATA_TYPES = 2;
        private const int ERROR_INVALID_DISPLAYNAME = 3;
        private const int ERROR_MERGE_INTRINSIC = 4;

        /// <summary>
        /// Groups removed from the tree whose Id is positive, passed as the first list to
        /// ProcessChanges on OK; DeleteGroup does not record groups with an Id of zero or less.
        /// </summary>
        List<IPropertyManagementPropGroup> m_deletedGroups = new List<IPropertyManagementPropGroup>();
        /// <summary>
        /// Node and column that the tooltip text was last built for; MouseMove only resets the
        /// tooltip when the pointer enters a different node or column.
        /// </summary>
        TreeListNode m_prevToolTipNode = null;
        TreeListColumn m_prevToolTipColumn = null;

        /// <summary>
        /// Source column text for non-default properties, taken from the controller's SourceName;
        /// it is an empty string when the form has no controller.
        /// </summary>
        String m_libSource = null;
        String m_systemSource = null;

        IPropertyManagementController m_controller = null;
        /// <summary>
        /// Editor foreground that SetNameStyle restores once a name becomes valid again; captured
        /// from the text edit style after the designer setup has run.
        /// </summary>
        private Color m_normalColor = Color.Black;

        private System.Windows.Forms.Button m_helpButton;
        private System.Windows.Forms.Button m_cancelButton;
        private System.Windows.Forms.Button m_okButton;
        private System.Windows.Forms.Button m_mergeButton;
        private System.Windows.Forms.Button m_unmergeButton;
        private DevExpress.XtraTreeList.TreeList m_treeList;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_propertyCol;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_displayNameCol;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_dataTypeCol;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_usageCol;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_stateCol;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_sourceCol;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox m_repositoryItemImageComboBox;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit m_repositoryItemTextEdit;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolTip m_toolTip;
        private System.ComponentModel.IContainer components;

        #region Constructors

        /// <summary>
        /// Builds the dialog without a controller, so the merge controls and the state and usage
        /// columns all stay visible and the library source is empty.
        /// </summary>
        public PropertyManagementForm()
        {
            ConstructorHelper(null);
        }

        public PropertyManagementForm(IPropertyManagementController controller)
        {
            ConstructorHelper(controller);
        }

        /// <summary>
        /// Shared by both constructors; InitializeComponent must run first, because every later
        /// step reads or hides controls that it creates.
        /// </summary>
        private void ConstructorHelper(IPropertyManagementController controller)
        {
            InitializeComponent();

            m_controller = controller;

            // Source text shown for default properties, loaded from resources.
            m_systemSource = Utilities.ResourceUtil.GetString("systemSource");
            m_libSource = (m_controller != null) ? m_controller.SourceName : string.Empty;

            // save normal text color
            m_normalColor = m_repositoryItemTextEdit.Style.ForeColor;

            // Hide merge ui if controller doesn't support it
            if (m_controller != null && !m_controller.SupportsMerge)
            {
                // Without merge support, both buttons are hidden and node dragging is turned off,
                // which leaves no way to change grouping in this dialog.
                m_mergeButton.Visible = false;
                m_unmergeButton.Visible = false;
                m_treeList.OptionsBehavior.DragNodes = false;
            }

            // Hide state column if controller doesn't support it
            if (m_controller != null && !m_controller.SupportsItemStates){
                // A VisibleIndex of -1 hides the column, and keeping it out of the customization
                // form stops the user from bringing it back.
                m_stateCol.VisibleIndex = -1;
                m_stateCol.OptionsColumn.ShowInCustomizationForm = false;
            }

            // Hide usage column if controller doesn't support it
            if (m_controller != null && !m_controller.SupportsUsageCount){
                // Same treatment as the state column, applied when the controller does not track
                // usage counts.
                m_usageCol.VisibleIndex = -1;
                m_usageCol.OptionsColumn.ShowInCustomizationForm = false;
            }
        }

 
        #endregion

        #region Dialog Overrides/Event Handlers
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: text, layout and help flags come from the form's resources, and
        /// the order in which columns are added (source, property, display name, data type, usage,
        /// state) fixes the AbsoluteIndex values that the TREE_COLUMN constants depend on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyManagementForm));
            this.m_helpButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_mergeButton = new System.Windows.Forms.Button();
            this.m_unmergeButton = new System.Windows.Forms.Button();
            this.m_treeList = new DevExpress.XtraTreeList.TreeList();
            this.m_sourceCol = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_propertyCol = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_repositoryItemTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.m_displayNameCol = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_dataTypeCol = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_usageCol = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_stateCol = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_repositoryItemImageComboBox = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_treeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_repositoryItemTextEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_repositoryItemImageComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.Name = "m_okButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_mergeButton
            // 
            resources.ApplyResources(this.m_mergeButton, "m_mergeButton");
            this.m_mergeButton.Name = "m_mergeButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_mergeButton, ((bool)(resources.GetObject("m_mergeButton.ShowHelp"))));
            this.m_mergeButton.Click += new System.EventHandler(this.m_mergeButton_Click);
            // 
            // m_unmergeButton
            // 
            resources.ApplyResources(this.m_unmergeButton, "m_unmergeButton");
            this.m_unmergeButton.Name = "m_unmergeButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_unmergeButton, ((bool)(resources.GetObject("m_unmergeButton.ShowHelp"))));
            this.m_unmergeButton.Click += new System.EventHandler(this.m_unmergeButton_Click);
            // 
            // m_treeList
            // 
            resources.ApplyResources(this.m_treeList, "m_treeList");
            this.m_treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.m_sourceCol,
            this.m_propertyCol,
            this.m_displayNameCol,
            this.m_dataTypeCol,
            this.m_usageCol,
            this.m_stateCol});
            this.m_treeList.Name = "m_treeList";
            this.m_treeList.OptionsBehavior.DragNodes = true;
            this.m_treeList.OptionsSelection.MultiSelect = true;
            this.m_treeList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_repositoryItemImageComboBox,
            this.m_repositoryItemTextEdit});
            this.m_helpProviderDialog.SetShowHelp(this.m_treeList, ((bool)(resources.GetObject("m_treeList.ShowHelp"))));
            this.m_treeList.SelectionChanged += new System.EventHandler(this.m_treeList_SelectionChanged);
            this.m_treeList.ShowTreeListMenu += new DevExpress.XtraTreeList.TreeListMenuEventHandler(this.m_treeList_ShowTreeListMenu);
            this.m_treeList.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.m_treeList_GetCustomNodeCellStyle);
            this.m_treeList.ShownEditor += new System.EventHandler(this.m_treeList_ShownEditor);
            this.m_treeList.CellValueChanged += new DevExpress.XtraTreeList.CellValueChangedEventHandler(this.m_treeList_CellValueChanged);
            this.m_treeList.CompareNodeValues += new DevExpress.XtraTreeList.CompareNodeValuesEventHandler(this.m_treeList_CompareNodeValues);
            this.m_treeList.BeforeCollapse += new DevExpress.XtraTreeList.BeforeCollapseEventHandler(this.m_treeList_BeforeCollapse);
            this.m_treeList.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.m_treeList_CustomDrawNodeCell);
            this.m_treeList.DragOver += new System.Windows.Forms.DragEventHandler(this.m_treeList_DragOver);
            this.m_treeList.BeforeDragNode += new DevExpress.XtraTreeList.BeforeDragNodeEventHandler(this.m_treeList_BeforeDragNode);
            this.m_treeList.DragDrop += new System.Windows.Forms.DragEventHandler(this.m_treeList_DragDrop);
            this.m_treeList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.m_treeList_MouseMove);
            this.m_treeList.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.m_treeList_ShowingEditor);
            // 
            // m_sourceCol
            // 
            resources.ApplyResources(this.m_sourceCol, "m_sourceCol");
            this.m_sourceCol.Name = "m_sourceCol";
            // 
            // m_propertyCol
            // 
            resources.ApplyResources(this.m_propertyCol, "m_propertyCol");
            this.m_propertyCol.ColumnEdit = this.m_repositoryItemTextEdit;
            this.m_propertyCol.Name = "m_propertyCol";
            // 
            // m_repositoryItemTextEdit
            // 
            resources.ApplyResources(this.m_repositoryItemTextEdit, "m_repositoryItemTextEdit");
            this.m_repositoryItemTextEdit.MaxLength = 60;
            this.m_repositoryItemTextEdit.Name = "m_repositoryItemTextEdit";
            this.m_repositoryItemTextEdit.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.m_repositoryItemTextEdit_EditValueChanging);
            this.m_repositoryItemTextEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_repositoryItemTextEdit_KeyDown);
            // 
            // m_displayNameCol
            // 
            resources.ApplyResources(this.m_displayNameCol, "m_displayNameCol");
            this.m_displayNameCol.ColumnEdit = this.m_repositoryItemTextEdit;
            this.m_displayNameCol.Name = "m_displayNameCol";
            // 
            // m_dataTypeCol
            // 
            resources.ApplyResources(this.m_dataTypeCol, "m_dataTypeCol");
            this.m_dataTypeCol.Name = "m_dataTypeCol";
            // 
            // m_usageCol
            // 
            resources.ApplyResources(this.m_usageCol, "m_usageCol");
            this.m_usageCol.Name = "m_usageCol";
            this.m_usageCol.OptionsColumn.AllowEdit = false;
            this.m_usageCol.OptionsColumn.AllowFocus = false;
            this.m_usageCol.OptionsColumn.AllowMove = false;
            this.m_usageCol.OptionsColumn.AllowMoveToCustomizationForm = false;
            // 
            // m_stateCol
            // 
            resources.ApplyResources(this.m_stateCol, "m_stateCol");
            this.m_stateCol.ColumnEdit = this.m_repositoryItemImageComboBox;
            this.m_stateCol.Name = "m_stateCol";
            // 
            // m_repositoryItemImageComboBox
            // 
            resources.ApplyResources(this.m_repositoryItemImageComboBox, "m_repositoryItemImageComboBox");
            this.m_repositoryItemImageComboBox.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_repositoryItemImageComboBox.Name = "m_repositoryItemImageComboBox";
            this.m_repositoryItemImageComboBox.EditValueChanged += new System.EventHandler(this.m_repositoryItemImageComboBox_EditValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.m_helpProviderDialog.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // PropertyManagementForm
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_treeList);
            this.Controls.Add(this.m_unmergeButton);
            this.Controls.Add(this.m_mergeButton);
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpKeyword = "ID_propmgmnt.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "PropertyManagementForm";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.VisibleChanged += new System.EventHandler(this.UpdateControlStyles);
            this.SystemColorsChanged += new System.EventHandler(this.UpdateControlStyles);
            this.Load += new System.EventHandler(this.PropertyManagementForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_treeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_repositoryItemTextEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_repositoryItemImageComboBox)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Walks the top-level nodes and their children and sorts their data objects into change
        /// lists, then passes everything to the controller in one call. The first top-level node
        /// with an invalid name is selected, an error is shown, and the dialog stays open without
        /// calling the controller.
        /// </summary>
        private void m_okButton_Click(object sender, System.EventArgs e)
        {
            // DialogResult is set before the walk and reset to None on the first invalid name,
            // which both keeps the dialog open and skips ProcessChanges below.
            DialogResult = DialogResult.OK;
            Cursor.Current = Cursors.WaitCursor;

            // This is our parsed list of data from the tree node for processing
            List<IPropertyManagementPropGroup> addedGroups = new List<IPropertyManagementPropGroup>();
            List<IPropertyManagementPropGroup> modifiedGroups = new List<IPropertyManagementPropGroup>();
            List<IPropertyManagementPropDef> removedProps = new List<IPropertyManagementPropDef>();
            List<IPropertyManagementPropDef> modifiedProps = new List<IPropertyManagementPropDef>();
            // A property goes into renamedProps in addition to removedProps or modifiedProps
            // whenever its display name differs from OriginalDisplayName.
            List<IPropertyManagementPropDef> renamedProps = new List<IPropertyManagementPropDef>();
        
            // Only top-level nodes are visited here; grouped properties are reached through their
            // group node's children further down.
            foreach (TreeListNode node in this.m_treeList.Nodes)
            {            
                bool invalids = false;

                IPropertyManagementPropDef propDef = node.Tag as IPropertyManagementPropDef;
                if (propDef != null)
                {
                    // Both the display name and the column name must pass ValidPropertyName; a
                    // failure adds nothing to any list for this node.
                    if (!PropertyUpdateUtils.ValidPropertyName(propDef.DisplayName)
                        || !PropertyUpdateUtils.ValidPropertyName(propDef.ColumnName))
                    {
                        invalids = true;
                    }
                    else
                    {
                        // A top-level property goes to removedProps or modifiedProps according to
                        // its own state.
                        if (m_controller.IsPropertyVoided(propDef))
                        {
                            removedProps.Add(propDef);
                        }
                        else
                        {
                            modifiedProps.Add(propDef);
                        }
                        if (propDef.OriginalDisplayName != propDef.DisplayName)
                        {
                            renamedProps.Add(propDef);
                        }
                    }
                }
                else
                {
                    // Rows whose Tag is neither a property nor a group contribute nothing.
                    IPropertyManagementPropGroup propGroup = node.Tag as IPropertyManagementPropGroup;
                    if (propGroup != null)
                    {
                        if (!PropertyUpdateUtils.ValidPropertyName(propGroup.DisplayName)
                            || !PropertyUpdateUtils.ValidPropertyName(propGroup.ColumnName))
                        {
                            invalids = true;
                        }
                        else if (propGroup.IsNewGroup)
                        {
                            addedGroups.Add(propGroup);
                        }
                        else
                        {
                            modifiedGroups.Add(propGroup);
                        }
                        // The group's child list is rebuilt from the tree, so it matches the final
                        // grouping whatever merges and moves happened earlier in the session.
                        propGroup.RemoveAllChildren();
                        // The group's state decides for all of its children: in a voided group
                        // every child property is sent to removedProps, and otherwise every child
                        // goes to modifiedProps, whatever the child's own state is.
                        if (m_controller.IsStateVoided(propGroup.State))
                        {
                            foreach (TreeListNode childNode in node.Nodes)
                            {
                                IPropertyManagementPropDef childPropDef = childNode.Tag as IPropertyManagementPropDef;
                                if (childPropDef != null)
                                {
                                    removedProps.Add(childPropDef);
                                    propGroup.AddChild(childPropDef);
                                    if (childPropDef.OriginalDisplayName != childPropDef.DisplayName)
                                    {
                                        renamedProps.Add(childPropDef);
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (TreeListNode childNode in node.Nodes)
                            {
                                IPropertyManagementPropDef childPropDef = childNode.Tag as IPropertyManagementPropDef;
                                if (childPropDef != null)
                                {
                                    modifiedProps.Add(childPropDef);
                                    propGroup.AddChild(childPropDef);
                                    if (childPropDef.OriginalDisplayName != childPropDef.DisplayName)
                                    {
                                        renamedProps.Add(childPropDef);
                                    }
                                }
                            }
                        }
                    }
                }

                // Prepare the error message
                if (invalids)
                {
                    // Selecting the offending node lets the user see which row to correct once the
                    // message closes.
                    SetSelectedNode(node);
                    string message = Utilities.ResourceUtil.GetString("invalidPropertyName");
                    string title = Utilities.ResourceUtil.GetString("invalidPropertyNameTitle");
                    CommonMessageBox.Show(message, title);
                    // Breaking here leaves the lists partly filled, but they are never used
                    // because DialogResult is no longer OK.
                    DialogResult = DialogResult.None;
                    break;
                }
            }

            if (DialogResult == DialogResult.OK)
            {
                // All changes reach the controller in this single call.
                m_controller.ProcessChanges(m_deletedGroups, addedGroups, modifiedGroups, removedProps, modifiedProps, renamedProps);
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Fills the state combo with two entries whose values are the controller's in-use and
        /// voided state values, so each state cell shows the matching text and icon. If loading the
        /// data throws, DialogResult is set to Abort and the exception is shown, and the selection
        /// and button setup below still run.
        /// </summary>
        private void PropertyManagementForm_Load(object sender, System.EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            // Set StatEquals image list and items
            m_repositoryItemImageComboBox.SmallImages = ExplorerApp.ImageManager.GetImageList("stock16x16");
            ImageComboBoxItem statEqItem = new ImageComboBoxItem(Utilities.ResourceUtil.GetString("propStateUsed"));
            statEqItem.ImageIndex = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Tick);
            // The combo matches cells against Value, so these must be the same numbers that the
            // data objects use for State.
            statEqItem.Value = m_controller.InUseStateValue;
            m_repositoryItemImageComboBox.Items.Add(statEqItem);
            ImageComboBoxItem statNEqItem = new ImageComboBoxItem(Utilities.ResourceUtil.GetString("propStateVoided"));
            statNEqItem.ImageIndex = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Void);
            statNEqItem.Value = m_controller.VoidedStateValue;
            m_repositoryItemImageComboBox.Items.Add(statNEqItem);

            try
            {
                InitializeModelData();
            }
            catch (System.Exception ex)
            {
                DialogResult = DialogResult.Abort;
                CommonMessageBox.Show(ex);
            }
            // Clears the selection and focuses the first row, then calls the selection handler
            // directly so the merge and unmerge buttons match the resulting selection.
            this.m_treeList.Selection.Clear();
            this.m_treeList.MoveFirst();
            m_treeList_SelectionChanged(this, new System.EventArgs());
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Asks the controller for groups and ungrouped properties and rebuilds the tree from
        /// scratch inside an unbound load. Either list may come back null and is then skipped.
        /// </summary>
        private void InitializeModelData()
        {
            List<IPropertyManagementPropGroup> propertyGroups;
            List<IPropertyManagementPropDef> propertyDefs;

            // Get data for property defs and property groups
            m_controller.GetInitialData(out propertyGroups, out propertyDefs);

            // initialize and populate the tree
            m_treeList.BeginUnboundLoad();
            // Removes any earlier rows, so the tree holds only the controller's current data.
            m_treeList.ClearNodes();

            if (propertyGroups != null)
            {
                // Add property groups & properties
                foreach (IPropertyManagementPropGroup propertyGroup in propertyGroups)
                {
                    TreeListNode propGroupNode;
                    // The default group gets no row of its own; its children are appended with a
                    // null parent and so appear at the top level.
                    if (propertyGroup.IsDefaultGroup)
                    {
                        propGroupNode = null;
                    }
                    else
                    {
                        // append the group node
                        propGroupNode = m_treeList.AppendNode(new object[] {
                            string.Empty,
                            propertyGroup.ColumnName,
                            propertyGroup.DisplayName,
                            string.Empty,
                            0,
                            propertyGroup.State}, null);

                        // A group row starts with an empty source and data type and zero usage;
                        // the real usage and type are filled in once its children have been added.
                        propGroupNode.Tag = propertyGroup;
                    }

                    foreach (IPropertyManagementPropDef child in propertyGroup.Children)
                    {
                        // addToPropertyGroup is false because the group object already lists these
                        // children.
                        AppendNode(child, propGroupNode, false);
                        // UsageCount is added to, not reset. Example: a group starting at 0 with
                        // children of 3 and 5 ends at 8, and voided children count too, although
                        // their own rows show 0.
                        propertyGroup.UsageCount += child.UsageCount;
                        // The group's DataType ends up as the data type of its last child; a group
                        // with no children keeps its own.
                        propertyGroup.DataType = child.DataType;
                    }

                    if (propGroupNode != null)
                    {
                        // Only real group rows get the totals; the default group's object is
                        // updated but has no row to show them.
                        propGroupNode.SetValue(TREE_COLUMN_USAGE, propertyGroup.UsageCount);
                        propGroupNode.SetValue(TREE_COLUMN_DATATYPE, PropertyUtils.GetPropertyDefinitionTypeName(propertyGroup.DataType));
                    }
                }
            }

            // Add independant properties
            if (propertyDefs != null)
            {
                foreach (IPropertyManagementPropDef propertyDef in propertyDefs)
                {
                    // Ungrouped properties are appended after all groups, at the top level.
                    AppendNode(propertyDef, null, false);
                }
            }

            // Expanding all rows makes every grouped property visible at once.
            m_treeList.ExpandAll();
            m_treeList.EndUnboundLoad();
        }

        /// <summary>
        /// Reparents one property row and keeps both group objects in step: the old group loses the
        /// child and its usage, the new group gains them, and the usage cells are refreshed unless
        /// the group is voided. Passing null as parentNode moves the row to the top level. Nothing
        /// happens when the row is already under parentNode, and an old group left empty stays in
        /// the tree for the caller to delete.
        /// </summary>
        private void MoveNode(TreeListNode childNode, TreeListNode parentNode)
        {
            // Get the data objects
            IPropertyManagementPropDef childProp = childNode.Tag as IPropertyManagementPropDef;

            // See if we're currently part of a group
            TreeListNode curGroupNode = childNode.ParentNode;
            // Also covers moving a top-level row to null, which changes nothing.
            if (curGroupNode == parentNode)
            {
                // We're already in the group so perform no updates
                return;
            }

            if (curGroupNode != null)
            {
                IPropertyManagementPropGroup curGroup = curGroupNode.Tag as IPropertyManagementPropGroup;
                if (curGroup != null)
                {
                    curGroup.RemoveChild(childProp);
                    // Example: a group at 12 losing a child with usage 5 drops to 12 - 5 = 7; the
                    // cell is only rewritten when the group is not voided.
                    curGroup.UsageCount = curGroup.UsageCount - childProp.UsageCount;
                    if (!m_controller.IsStateVoided(curGroup.State))
                    {
                        curGroupNode.SetValue(TREE_COLUMN_USAGE, curGroup.UsageCount);
                    }
                }
            }

            // Move the node
            m_treeList.MoveNode(childNode, parentNode);

            // Increment the new parent group
            if (parentNode != null)
            {
                // Only a group target updates data objects; if the parent's Tag is not a group,
                // the row is moved in the tree but no data object changes.
                IPropertyManagementPropGroup parentGroup = parentNode.Tag as IPropertyManagementPropGroup;
                if (parentGroup != null)
                {
                    parentGroup.AddChild(childProp);
                    // Adds the raw UsageCount even when the moved property is voided.
                    parentGroup.UsageCount = parentGroup.UsageCount + childProp.UsageCount;
                    if (!m_controller.IsStateVoided(parentGroup.State))
                    {
                        parentNode.SetValue(TREE_COLUMN_USAGE, parentGroup.UsageCount);
                        // Under an in-use group the child shows its own usage, and under a voided
                        // group it shows 0.
                        childNode.SetValue(TREE_COLUMN_USAGE, childProp.UsageCount);
                    }
                    else
                    {
                        childNode.SetValue(TREE_COLUMN_USAGE, 0);
                    }
                }
            }
        }

        /// -------------------------------------------------------------------
        /// <summary>
        /// This method adds a single propertydef to a the tree list. It also
        /// increments the usage count accordingly and adds the property
        /// to the given property group if the addToPropertyGroup argument
        /// is true.
        /// </summary>
        /// -------------------------------------------------------------------
        private TreeListNode AppendNode(IPropertyManagementPropDef propDef, TreeListNode parent, bool addToPropertyGroup)
        {
            // Voided properties show 0 in the usage column, while the property's own UsageCount is
            // left unchanged so the count can come back when the state changes.
            long statePropDefUsage = 0;
            if (m_controller.IsPropertyVoided(propDef))
            {
                statePropDefUsage = 0;
            }
            else
            {
                statePropDefUsage = propDef.UsageCount;
            }

            if (parent != null)
            {
                // Only adds the child when asked and when the parent's Tag is a group; rows added
                // at the top level never touch a group object.
                if (addToPropertyGroup)
                {
                    IPropertyManagementPropGroup propGroup = parent.Tag as IPropertyManagementPropGroup;
                    if (propGroup != null)
                    {
                        propGroup.AddChild(propDef);
                    }
                }
            }

            // Row values follow the column order: source, column name, display name, type name,
            // displayed usage and state. Default properties are labelled with the system source
            // and all others with the controller's source name.
            TreeListNode childNode = m_treeList.AppendNode(
                new object[] { 
                    propDef.IsDefaultProperty ? m_systemSource : m_libSource,
                    propDef.ColumnName, 
                    propDef.DisplayName, 
                    PropertyUtils.GetPropertyDefinitionTypeName(propDef.DataType),
                    statePropDefUsage,
                    propDef.State }, parent);

            // The Tag links the row to its data object, and every handler depends on it to read or
            // update that object.
            childNode.Tag = propDef;

            return childNode;
        }

        /// <summary>
        /// Decides for each column whether an inline editor may open: the column name only on group
        /// rows, the display name only on top-level rows, and the state only when no selected row
        /// is grouped or a default property. Every other column is read-only.
        /// </summary>
        private void m_treeList_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Validate selection
            int col = this.m_treeList.FocusedColumn.AbsoluteIndex;
            // AbsoluteIndex follows the designer's column order, so hiding or moving a column does
            // not change which case is taken.
            switch (col)
            {
                case TREE_COLUMN_PROPERTY:
                    // Only groups have an editable column name; property column names stay fixed.
                    if (!IsGroupNode(this.m_treeList.FocusedNode))
                    {
                        e.Cancel = true;
                    }
                    break;
                case TREE_COLUMN_DISPLAYNAME:
                    // Grouped properties take their display name from the group, so their own cell
                    // is locked.
                    if (IsPartOfGroup(this.m_treeList.FocusedNode))
                    {
                        e.Cancel = true;
                    }
                    break;
                // A state edit applies to the whole selection, so the whole selection is checked
                // rather than only the focused row.
                case TREE_COLUMN_STATE:
                    // make sure none of the selected nodes are part of a group
                    foreach (TreeListNode node in this.m_treeList.Selection)
                    {
                        if (IsPartOfGroup(node))
                        {
                            e.Cancel = true;
                            break;
                        }
                        else if (IsDefaultProperty(node))
                        {
                            // The message only appears when a default property is reached before
                            // any grouped row, because the loop stops at the first row that blocks
                            // the edit.
                            MessageBox.Show(this, Utilities.ResourceUtil.GetString("cantChangeIntrinsicState"), Utilities.ResourceUtil.GetString("cantChangeIntrinsicStateTitle"));
                            // our state cannot be set
                            e.Cancel = true;
                            break;
                        }
                    }
                    break;
                default:
                    e.Cancel = true;
                    break;
            }
        }

        /// <summary>
        /// When an editor opens on a name cell, it is coloured from the cell's current value
        /// straight away, so a name that is already invalid shows red before any typing.
        /// </summary>
        private void m_treeList_ShownEditor(object sender, System.EventArgs e)
        {
            if (m_treeList.FocusedColumn.AbsoluteIndex == TREE_COLUMN_DISPLAYNAME
                || m_treeList.FocusedColumn.AbsoluteIndex == TREE_COLUMN_PROPERTY)
            {
                TextEdit edit = m_treeList.ActiveEditor as TextEdit;
                // Reads the stored cell value, because the editor has not changed anything yet.
                string newValue = m_treeList.FocusedNode.GetValue(m_treeList.FocusedColumn.AbsoluteIndex) as string;
                SetNameStyle(edit, newValue);
            }
        }

        /// <summary>
        /// A row counts as a group only when its Tag is a property group object.
        /// </summary>
        private bool IsGroupNode(TreeListNode node)
        {
            bool isGroup = false;
            IPropertyManagementPropGroup group = node.Tag as IPropertyManagementPropGroup;
            if (group != null)
            {
                isGroup = true;
            }
            return isGroup;
        }

        /// <summary>
        /// Any row with a parent counts as grouped; every parent the code creates is a group row.
        /// </summary>
        private bool IsPartOfGroup(TreeListNode node)
        {
            return node.ParentNode != null;
        }

        /// <summary>
        /// Rows whose Tag is not a property, such as groups, count as not default.
        /// </summary>
        private bool IsDefaultProperty(TreeListNode node)
        {
            bool isDefPropDef = false;
            IPropertyManagementPropDef propdef = node.Tag as IPropertyManagementPropDef;
            if (propdef != null)
            {
                isDefPropDef = propdef.IsDefaultProperty;
            }
            return isDefPropDef;
        }

        /// <summary>
        /// Checks a proposed group column name against the top-level group rows, ignoring case and
        /// skipping modifiedGroup so that a group can keep its own name. It is public and is passed
        /// as a delegate to NewPropertyGroupForm. Example: 'Cost' clashes with an existing 'COST'
        /// unless that group is the one being renamed.
        /// </summary>
        public bool IsDuplicateGroupName(string newGroupName, IPropertyManagementPropGroup modifiedGroup)
        {
            bool res = false;
            // Use ignore case
            string groupName = newGroupName.ToLower();

            // Walk nodes looking for the given property group
            foreach (TreeListNode node in this.m_treeList.Nodes)
            {
                // Only group rows are compared; property column names are not considered.
                IPropertyManagementPropGroup testItem = node.Tag as IPropertyManagementPropGroup;
                if (testItem != null
                    && testItem.ColumnName.ToLower() == groupName
                    && testItem != modifiedGroup)
                {
                    res = true;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Merge needs at least two selected rows. Unmerge is enabled for a single group or a
        /// single grouped property, and for several rows only when every one is grouped; with
        /// nothing selected the loop finds no row to reject, so unmerge stays enabled.
        /// </summary>
        private void m_treeList_SelectionChanged(object sender, System.EventArgs e)
        {
            m_mergeButton.Enabled = this.m_treeList.Selection.Count > 1;

            // With exactly one row selected, the choice depends on whether it is a group, a
            // grouped property or a top-level property.
            if (this.m_treeList.Selection.Count == 1)
            {
                TreeListNode node = this.m_treeList.Selection[0];
                if (!IsGroupNode(node))
                {
                    if (IsPartOfGroup(node))
                    {
                        this.m_unmergeButton.Enabled = true;
                    }
                    else
                    {
                        this.m_unmergeButton.Enabled = false;
                    }
                }
                else
                {
                    this.m_unmergeButton.Enabled = true;
                }
            }
            else
            {
                // Starts enabled and is turned off at the first top-level row.
                this.m_unmergeButton.Enabled = true;
                foreach (TreeListNode node in this.m_treeList.Selection)
                {
                    if (!IsPartOfGroup(node))
                    {
                        this.m_unmergeButton.Enabled = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first error found in the selection, or NO_ERROR; fewer than two rows always
        /// pass. The first row's data type becomes the reference, so the first row is compared with
        /// itself, which only tests its name and default status.
        /// </summary>
        private int CanMerge(IList selList)
        {
            int res = NO_ERROR;
            if (selList.Count > 1)
            {
                // Set from the first property row, and compatibility is always checked against it
                // rather than against the previous row.
                string dataType = null;
                foreach (TreeListNode node in selList)
                {
                    // if at any point a group node is included, stop and return
                    if (IsGroupNode(node))
                    {
                        // Any group in the selection blocks the merge, and the rows after it are
                        // not checked.
                        res = ERROR_NO_GROUP_NODES;
                        break;
                    }
                    IPropertyManagementPropDef propDef = node.Tag as IPropertyManagementPropDef;
                    if (dataType == null)
                    {
                        dataType = propDef.DataType;
                    }
                    // Stops at the first error, so only one message is ever shown.
                    res = CanMergeProperty(propDef, dataType);
                    if (res != NO_ERROR)
                    {
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Checks in a fixed order, so a property that is both incompatible and a default property
        /// reports the data type error. Used by merge and by drag-over with the target's data type;
        /// only the display name is checked, not the column name.
        /// </summary>
        private int CanMergeProperty(IPropertyManagementPropDef propDef, string dataType)
        {
            int res = NO_ERROR;
            if (!PropertyUtils.IsCompatiblePropertyType(propDef.DataType, dataType))
            {
                res = ERROR_INCOMPATIBLE_DATA_TYPES;
            }
            else if (!PropertyUpdateUtils.ValidPropertyName(propDef.DisplayName))
            {
                res = ERROR_INVALID_DISPLAYNAME;
            }
            else if (propDef.IsDefaultProperty)
            {
                res = ERROR_MERGE_INTRINSIC;
            }

            return res;
        }

        /// <summary>
        /// Validates the selection, asks NewPropertyGroupForm for a unique name, then creates a
        /// group through the controller with the first selected property's data type, appends it at
        /// the top level and moves every selected row under it. BeginUpdate and EndUpdate wrap all
        /// the steps so the tree repaints once.
        /// </summary>
        private void m_mergeButton_Click(object sender, System.EventArgs e)
        {
            this.m_treeList.BeginUpdate();
            int mergeError = CanMerge(this.m_treeList.Selection);
            if (mergeError != NO_ERROR)
            {
                DisplayMergeError(mergeError);
            }
            else
            {
                // The duplicate-name delegate lets the name dialog reject a name that another
                // group row already uses.
                NewPropertyGroupForm dlg = new NewPropertyGroupForm(new NewPropertyGroupForm.IsDuplicateGroupNameDelegate(IsDuplicateGroupName));
                if (dlg.ShowDialog() == DialogResult.OK)
                {

                    // Start by saving off the first node in the list.  This will be used for
                    // Inserting our new node in the tree.
                    TreeListMultiSelection selList = m_treeList.Selection;
                    // This count is of the live selection at this point; it is copied below before
                    // any row moves.
                    int totalRows = selList.Count;
                    if (totalRows > 0)
                    {
                        // Selection order decides which property sets the new group's data type.
                        IPropertyManagementPropDef firstPropDef = (selList[0].Tag as IPropertyManagementPropDef);

                        // Add a new group node to the group list 
                        IPropertyManagementPropGroup propGroup = m_controller.CreateGroup(dlg.GroupName, firstPropDef.DataType);
                        // New groups always start in use, whatever the states of the properties
                        // moved into them.
                        propGroup.State = m_controller.InUseStateValue;
                        TreeListNode groupNode = m_treeList.AppendNode(new object[] {
                                    string.Empty, 
                                    propGroup.ColumnName,
                                    propGroup.DisplayName,
                                    PropertyUtils.GetPropertyDefinitionTypeName(propGroup.DataType), 
                                    0, // This needs to be updated based on the moved property defs
                                    propGroup.State}, null);
                        // The Tag must be set before moving children, because MoveNode reads the
                        // parent's Tag to update the group object.
                        groupNode.Tag = propGroup;

                        // Collect the group usage stats along the way
                        long groupUsage = 0;

                        // Make a copy of our selection list
                        List<TreeListNode> selListCopy = new List<TreeListNode>();
                        // Moving rows changes the live selection, so iterating over a copy keeps
                        // every selected row in the loop.
                        foreach (TreeListNode selNode in selList)
                        {
                            selListCopy.Add(selNode);
                        }

                        // Clear our selection list so our selection object isn't modifying
                        // our list of nodes as we move them to the new parent.
                        this.m_treeList.Selection.Clear();

                        // Move all nodes including the first node in the list.
                        foreach (TreeListNode selNode in selListCopy)
                        {
                            TreeListNode oldParent = selNode.ParentNode;

                            // MoveNode also takes each row out of any group it was in before.
                            MoveNode(selNode, groupNode);

                            IPropertyManagementPropDef movedPropDef = selNode.Tag as IPropertyManagementPropDef;
                            if (movedPropDef != null)
                            {
                                // Voided properties are counted here too.
                                groupUsage += movedPropDef.UsageCount;
                            }

                            // If old parent was a node and now has no children it
                            // is our responsibility to remove it from the tree.
                            // note: we don't have to remove it from our property group list
                            // because this method will only be called on property
                            // group nodes that no longer exist in the .xml file
                            if ((oldParent != null) && oldParent.Nodes.Count == 0)
                            {
                                // A previous group left with no rows is deleted and the user is
                                // told about it.
                                DeleteGroup(oldParent, true);
                            }
                        }

                        // Update usage stats
                        propGroup.UsageCount = groupUsage;
                        // Overwrites the running total that MoveNode kept with the sum of the
                        // moved rows; example: moving rows with usage 4 and 6 gives 10.
                        groupNode.SetValue(TREE_COLUMN_USAGE, groupUsage);

                        // Select the first node in the list
                        SetSelectedNode(groupNode);
                        // Expanding the new group shows its members right after the merge.
                        groupNode.Expanded = true;
                    }
                }
            }
            this.m_treeList.EndUpdate();
        }

        /// <summary>
        /// Turns each merge code into its resource message and title; NO_ERROR or any other value
        /// shows nothing.
        /// </summary>
        private void DisplayMergeError(int mergeError)
        {
            if (mergeError == ERROR_NO_GROUP_NODES)
            {
                string msg = Utilities.ResourceUtil.GetString("groupNodesCannotMerge");
                string title = Utilities.ResourceUtil.GetString("groupNodesCannotMergeTitle");
                CommonMessageBox.Show(msg, title, ButtonType.Ok);
            }
            else if (mergeError == ERROR_INCOMPATIBLE_DATA_TYPES)
            {
                string msg = Utilities.ResourceUtil.GetString("mixedDataTypes");
                string title = Utilities.ResourceUtil.GetString("mixedDataTypesTitle");
                CommonMessageBox.Show(msg, title, ButtonType.Ok);
            }
            else if (mergeError == ERROR_INVALID_DISPLAYNAME)
            {
                string msg = Utilities.ResourceUtil.GetString("invalidPropertyName");
                string title = Utilities.ResourceUtil.GetString("invalidPropertyNameTitle");
                CommonMessageBox.Show(msg, title);
            }
            else if (mergeError == ERROR_MERGE_INTRINSIC)
            {
                string msg = Utilities.ResourceUtil.GetString("cannotMergeIntrinsic");
                string title = Utilities.ResourceUtil.GetString("cannotMergeIntrinsicTitle");
                CommonMessageBox.Show(msg, title);
            }
        }

        /// <summary>
        /// Moves the selected grouped properties to the top level and breaks up the selected
        /// groups. A property row is moved with MoveNode; for a group, each child is appended at
        /// the top level as a new row, then the group's rows are cleared and the group is removed
        /// without a notice. Node reloads are locked during the work, and the last row handled is
        /// selected at the end.
        /// </summary>
        private void m_unmergeButton_Click(object sender, System.EventArgs e)
        {

            // Paired with the unlock at the end so the tree does not reload nodes partway through.
            this.m_treeList.LockReloadNodes();
            TreeListMultiSelection selList = this.m_treeList.Selection;

            // Make a copy of our selection list
            List<TreeListNode> selListCopy = new List<TreeListNode>();
            // The selection is copied because moving and deleting rows changes it.
            foreach (TreeListNode selNode in selList)
            {
                selListCopy.Add(selNode);
            }

            // Clear our selection list so our selection object isn't modifying
            // our list of nodes as we move them to the new parent.
            this.m_treeList.Selection.Clear();

            // Remains null when no row was handled, including a group with no property children.
            TreeListNode lastNode = null;
            foreach (TreeListNode node in selListCopy)
            {
                if (!IsGroupNode(node))
                {
                    lastNode = node;

                    // Read before the move, because afterwards the row's parent is null.
                    TreeListNode oldParent = node.ParentNode;
                    MoveNode(node, null);

                    // If old parent was a node and now has no children it
                    // is our responsibility to remove it from the tree.
                    // note: we don't have to remove it from our property group list
                    // because this method will only be called on property
                    // group nodes that no longer exist in the .xml file
                    if (oldParent.Nodes.Count == 0)
                    {
                        // A group emptied by moving out its last property is deleted, and the user
                        // is told.
                        DeleteGroup(oldParent, true);
                    }
                }
                else
                {
                    // move the child nodes of this group to the root
                    int childCount = node.Nodes.Count;
                    // The count is taken first; the children are only read here and are cleared
                    // after the loop, so the indexes stay valid.
                    for (int i = 0; i < childCount; i++)
                    {
                        TreeListNode childNode = node.Nodes[i];

                        // add the node back into the list
                        IPropertyManagementPropDef propDef = childNode.Tag as IPropertyManagementPropDef;
                        if (propDef != null)
                        {
                            // New top-level rows are built from the data objects rather than
                            // moving the old rows, so their usage and state cells are rebuilt from
                            // the property values.
                            lastNode = AppendNode(propDef, null, true);
                        }
                    }

                    // remove all the child nodes
                    node.Nodes.Clear();

                    // remove the property group
                    DeleteGroup(node, false);
                }
            }

            // Makes the last handled row the only selection and refreshes the buttons.
            SetSelectedNode(lastNode);

            this.m_treeList.UnlockReloadNodes();
        }

        /// <summary>
        /// Removes a group row from the tree, optionally telling the user first. Only groups with a
        /// positive Id are added to m_deletedGroups; a group with an Id of zero or less is dropped
        /// without being reported to the controller.
        /// </summary>
        private void DeleteGroup(TreeListNode groupNode, bool showMessage)
        {
            if (showMessage)
            {
                // The message names the group by the text in its property column.
                string message = Utilities.ResourceUtil.Format("removePropertyGroupPrompt", groupNode.GetValue(TREE_COLUMN_PROPERTY));
                string title = Utilities.ResourceUtil.GetString("removePropertyGroupPromptTitle");
                MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            IPropertyManagementPropGroup group = groupNode.Tag as IPropertyManagementPropGroup;
            if (group != null && group.Id > 0)
            {
                m_deletedGroups.Add(group);
            }

            // Clear selection so that the selection object isn't attempting to remove
            // the node that we are deleting.
            this.m_treeList.Selection.Clear();

            // The selection is cleared just before this, so the selection object does not try to
            // remove the row being deleted.
            this.m_treeList.DeleteNode(groupNode);
        }

        private void m_treeList_BeforeCollapse(object sender, DevExpress.XtraTreeList.BeforeCollapseEventArgs e)
        {
        }

        /// <summary>
        /// Runs before a drag starts and only ever turns CanDrag off; otherwise the tree's default
        /// decision stands.
        /// </summary>
        private void m_treeList_BeforeDragNode(object sender, DevExpress.XtraTreeList.BeforeDragNodeEventArgs e)
        {
            foreach (TreeListNode node in this.m_treeList.Selection)
            {
                if (IsGroupNode(node))
                {
                    e.CanDrag = false;
                    break;
                }

                // Checks each selected node, so an intrinsic property anywhere in the selection
                // cancels the drag. Any selected group also cancels the drag.
                IPropertyManagementPropDef propDef = node.Tag as IPropertyManagementPropDef;
                if (propDef != null && propDef.IsDefaultProperty)
                {
                    e.CanDrag = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Chooses the drop effect from the cell under the pointer. Over a group or grouped row,
        /// dropping is allowed when every selected property passes CanMergeProperty against that
        /// row's data type; over a top-level property, it is allowed only when every selected row
        /// is grouped. Anywhere else the effect stays None.
        /// </summary>
        private void m_treeList_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            // DragEventArgs carries screen coordinates, so they are converted to tree client
            // coordinates before the hit test.
            Point pt = this.m_treeList.PointToClient(new Point(e.X, e.Y));
            TreeListHitInfo info = this.m_treeList.CalcHitInfo(pt);

            if (info.HitInfoType == HitInfoType.Cell)
            {
                if (IsGroupNode(info.Node) || IsPartOfGroup(info.Node))
                {
                    // Get targetDataType
                    string targetDataType = string.Empty;
                    // A grouped property gives its own data type, and a group row gives the
                    // group's data type.
                    if (info.Node.Tag is IPropertyManagementPropDef)
                    {
                        targetDataType = (info.Node.Tag as IPropertyManagementPropDef).DataType;
                    }
                    else if (info.Node.Tag is IPropertyManagementPropGroup)
                    {
                        targetDataType = (info.Node.Tag as IPropertyManagementPropGroup).DataType;
                    }


                    // See if the target group can be moved into the target node
                    e.Effect = DragDropEffects.Move;
                    // Each selected property must be compatible with the target and must not be a
                    // default property or have an invalid display name.
                    foreach (TreeListNode node in this.m_treeList.Selection)
                    {
                        IPropertyManagementPropDef propDef = node.Tag as IPropertyManagementPropDef;
                        if (CanMergeProperty(propDef, targetDataType) != NO_ERROR)
                        {
                            e.Effect = DragDropEffects.None;
                            break;
                        }
                    }
                }
                else
                {
                    // See if we're just moving individual properties, allow drag and drop.
                    // If any of these properties are part of a group, disable
                    e.Effect = DragDropEffects.Move;
                    // A top-level target only accepts rows that are being pulled out of a group.
                    foreach (TreeListNode node in this.m_treeList.Selection)
                    {
                        if (!IsPartOfGroup(node))
                        {
                            e.Effect = DragDropEffects.None;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves each selected row according to the drop target: onto a grouped property it joins
        /// that group at the target's index, onto a group row it is added under it, and onto a
        /// top-level property a grouped row moves out to the top level at the target's index. A
        /// top-level row dropped on a top-level property does not move. Groups left empty are
        /// deleted without a message, and the buttons are refreshed.
        /// </summary>
        private void m_treeList_DragDrop(object sender, DragEventArgs e)
        {
            Point pt = this.m_treeList.PointToClient(new Point(e.X, e.Y));
            TreeListHitInfo info = this.m_treeList.CalcHitInfo(pt);

            if (info.HitInfoType == HitInfoType.Cell)
            {
                // Drops outside a cell do nothing.
                e.Effect = DragDropEffects.None;

                // This is where we're going to put the stuff we're dragging
                TreeListNode targetNode = info.Node;

                // Move all the nodes in our list.
                foreach (TreeListNode node in this.m_treeList.Selection)
                {
                    // Read before the move so an emptied group can be found afterwards.
                    TreeListNode oldParent = node.ParentNode;

                    // If target node is a list node, we move into the parent group
                    if (!IsGroupNode(targetNode))
                    {
                        // Is this a part of a group?
                        if (IsPartOfGroup(targetNode))
                        {
                            // We're dragging into a group.  We dragged onto a child node which indicates
                            // that we want to put this node into a group but before the
                            // target node that we've dragged onto.  We need to preserve
                            // the position of that node.
                            int targetIndex = this.m_treeList.GetNodeIndex(targetNode);
                            // The index is read before the move, so the dropped row takes the
                            // target's old position and the target moves one place down.
                            this.MoveNode(node, targetNode.ParentNode);
                            this.m_treeList.SetNodeIndex(node, targetIndex);
                            // Update the state (in case we're moving into a group where isStateVoided == true */
                            IPropertyManagementPropDef propDefItem = node.Tag as IPropertyManagementPropDef;
                            // A non-default property takes the state of the row it was dropped on,
                            // so it matches the rest of the group.
                            if (propDefItem != null  && !propDefItem.IsDefaultProperty)
                                propDefItem.State = Convert.ToInt32(targetNode.GetValue(TREE_COLUMN_STATE));
                        }
                        else if (IsPartOfGroup(node))
                        {
                            // We dragged a grouped node onto an individual node, which orphans it
                            // while preserving the position of the node that we dropped onto.
                            int targetIndex = this.m_treeList.GetNodeIndex( targetNode);
                            // Moving to null makes the row top level, and it is then placed at the
                            // target's position.
                            this.MoveNode(node, null);
                            this.m_treeList.SetNodeIndex(node, targetIndex);
                        }
                    }
                    else
                    {
                        // We're dropping into a group node.  No need to update the target index.
                        this.MoveNode(node, targetNode);
                        // Update the state (in case we're moving into a group where isStateVoided == true */
                        IPropertyManagementPropDef propDefItem = node.Tag as IPropertyManagementPropDef;
                        // Default properties keep their own state even inside a group.
                        if (propDefItem != null && !propDefItem.IsDefaultProperty)
                        {
                            propDefItem.State = Convert.ToInt32(targetNode.GetValue(TREE_COLUMN_STATE));
                            // The state cell is updated as well as the data object, so the row
                            // shows the group's state.
                            node.SetValue(TREE_COLUMN_STATE, targetNode.GetValue(TREE_COLUMN_STATE));
                        }
                    }

                    // If old parent was a node and now has no children it
                    // is our responsibility to remove it from the tree.
                    // note: we don't have to remove it from our property group list
                    // because this method will only be called on property
                    // group nodes that no longer exist in the .xml file
                    if (oldParent != null && oldParent.Nodes.Count == 0)
                    {
                        // Unlike merge and unmerge, this deletion shows no message.
                        DeleteGroup(oldParent, false);
                    }
                }

                // Update our selection
                this.m_treeList_SelectionChanged(this, null);
            }
        }

        /// <summary>
        /// Only the two name columns are handled; the state column is handled by the combo box's
        /// own event.
        /// </summary>
        private void m_treeList_CellValueChanged(object sender, DevExpress.XtraTreeList.CellValueChangedEventArgs e)
        {
            if (e.Column.AbsoluteIndex == TREE_COLUMN_DISPLAYNAME)
            {
                OnDisplayNameChanged(e);
            }
            else if (e.Column.AbsoluteIndex == TREE_COLUMN_PROPERTY)
            {
                OnColumnNameChanged(e);
            }
        }

        /// <summary>
        /// Trims the edited display name and writes it to the row's data object. A blank result
        /// puts back the object's current name; if trimming changed the text, the cell is
        /// rewritten; an invalid but non-blank name is still kept and a message is queued. Example:
        /// '  Cost ' is stored as 'Cost'.
        /// </summary>
        private void OnDisplayNameChanged(DevExpress.XtraTreeList.CellValueChangedEventArgs e)
        {
            // Trimming happens before the blank check, so a name of only spaces counts as blank.
            string displayName = ((string)e.Value).Trim();
            IPropertyManagementPropDef propDef = e.Node.Tag as IPropertyManagementPropDef;
            IPropertyManagementPropGroup group = e.Node.Tag as IPropertyManagementPropGroup;

            // The data object is not touched on this path, so the earlier name stays in effect.
            if (displayName == null || displayName.Length == 0)
            {
                if (propDef != null)
                {
                    e.Node.SetValue(e.Column.AbsoluteIndex, propDef.DisplayName);
                }
                else
                {
                    e.Node.SetValue(e.Column.AbsoluteIndex, group.DisplayName);
                }

                return;
            }
            else
            {
                // Comparing lengths detects whether the trim removed anything. Example: ' Cost'
                // (5) against 'Cost' (4) rewrites the cell.
                if (displayName.Length != ((string)e.Value).Length)
                {
                    e.Node.SetValue(e.Column.AbsoluteIndex, displayName);
                }
                // set the value in our node
                if (propDef != null)
                {
                    propDef.DisplayName = displayName;
                }
                else
                {
                    group.DisplayName = displayName;
                }

                // The invalid name stays in place; it is shown in red and blocks OK until it is
                // corrected.
                if (!PropertyUpdateUtils.ValidPropertyName(displayName))
                {
                    // The message is queued through DelayedInvoke instead of being shown directly
                    // from inside the cell change event.
                    ExplorerApp.Application.DelayedInvoke(new MethodInvoker(DisplayInvalidNameError), null, 1);
                }
            }
        }

        /// <summary>
        /// Shared by display and column name edits that fail ValidPropertyName.
        /// </summary>
        private void DisplayInvalidNameError()
        {
            string message = Utilities.ResourceUtil.GetString("invalidPropertyName");
            string title = Utilities.ResourceUtil.GetString("invalidPropertyNameTitle");
            CommonMessageBox.Show(message, title);
        }

        /// <summary>
        /// Used when a group's column name is edited to an empty or all-space value.
        /// </summary>
        private void DisplayBlankNameError()
        {
            string message = Utilities.ResourceUtil.GetString("emptyPropertyName");
            string title = Utilities.ResourceUtil.GetString("invalidPropertyNameTitle");
            CommonMessageBox.Show(message, title);
        }

        /// <summary>
        /// Used when a group's column name matches another group's, ignoring case.
        /// </summary>
        private void DisplayDuplicateGroupNameError()
        {
            string message = Utilities.ResourceUtil.GetString("duplicateGroupName");
            string title = Utilities.ResourceUtil.GetString("duplicateGroupNameTitle");

            CommonMessageBox.Show(message, title);
        }

        /// <summary>
        /// Handles edits to a group's column name. A blank name, or one already used by another
        /// group, is rejected with a queued message and the cell is reset to the stored name; any
        /// other value is stored on the group, with a queued warning if it fails ValidPropertyName.
        /// Rows that are not groups are ignored.
        /// </summary>
        private void OnColumnNameChanged(DevExpress.XtraTreeList.CellValueChangedEventArgs e)
        {
            string columnName = e.Value as string;
            columnName = columnName.Trim();
            IPropertyManagementPropGroup group = e.Node.Tag as IPropertyManagementPropGroup;
            if (group == null)
            {
                return;
            }

            if (columnName == null || columnName.Length == 0)
            {
                ExplorerApp.Application.DelayedInvoke(new MethodInvoker(DisplayBlankNameError), null, 1);
                e.Node.SetValue(e.Column.AbsoluteIndex, group.ColumnName);
            }
            else if (IsDuplicateGroupName(columnName, group))
            {
                // The duplicate check skips this group, so re-entering the same name passes.
                ExplorerApp.Application.DelayedInvoke(new MethodInvoker(DisplayDuplicateGroupNameError), null, 1);
                e.Node.SetValue(e.Column.AbsoluteIndex, group.ColumnName);
            }
            else
            {
                // The trimmed value is stored on the group object, so that object holds the name
                // used on OK.
                group.ColumnName = columnName;
                if (!PropertyUpdateUtils.ValidPropertyName(columnName))
                {
                    ExplorerApp.Application.DelayedInvoke(new MethodInvoker(DisplayInvalidNameError), null, 1);
                }
            }
        }

        /// <summary>
        /// Colours cells as they are drawn: every cell of a grouped row is gray, and an invalid
        /// display or column name on a top-level row is red. Rows no longer in the tree are
        /// skipped, and exceptions while reading the value are swallowed so they do not interrupt
        /// painting.
        /// </summary>
        private void m_treeList_GetCustomNodeCellStyle(object sender, DevExpress.XtraTreeList.GetCustomNodeCellStyleEventArgs e)
        {
            // Bail if our treeList no longer contains our node. This happens when you delete a node
            // because we stop navigating the node once it has been deleted.
            if (e.Node.TreeList == null || this.m_treeList.GetNodeIndex(e.Node) == -1)
            {
                return;
            }
            // Gray comes first, so an invalid name inside a group is not shown in red.
            if (IsPartOfGroup(e.Node))
            {
                e.Appearance.ForeColor = Color.Gray;
                return;
            }

            // Only the two name columns are checked for red.
            if ((e.Column.AbsoluteIndex != TREE_COLUMN_DISPLAYNAME) && (e.Column.AbsoluteIndex != TREE_COLUMN_PROPERTY))
            {
                return;
            }

            try
            {
                string strVal = null;
                try
                {
                    int colIdx = e.Column.AbsoluteIndex; 
                    object val = e.Node.GetValue(colIdx);
                    // A null cell value throws here and is caught, which leaves strVal null so the
                    // cell keeps its default colour.
                    strVal = val.ToString();
                }
                catch
                {
                   
                }

                if (strVal == null)
                {
                    return;
                }
                 if (!PropertyUpdateUtils.ValidPropertyName(strVal))
                {
                    e.Appearance.ForeColor = Color.Red;
                }
            }
            catch (System.Exception) { }
            
        }

        /// <summary>
        /// Recolours the inline editor on each keystroke from the proposed value, before it is
        /// committed.
        /// </summary>
        private void m_repositoryItemTextEdit_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            TextEdit edit = sender as TextEdit;
            string newValue = e.NewValue as string;
            SetNameStyle(edit, newValue);
        }

        /// <summary>
        /// A null value counts as valid and restores the normal colour; a null editor is ignored.
        /// </summary>
        private void SetNameStyle(TextEdit edit, string newValue)
        {
            if (edit != null)
            {
                if (newValue != null && !PropertyUpdateUtils.ValidPropertyName(newValue))
                {
                    edit.ForeColor = Color.Red;
                }
                else
                {
                    edit.ForeColor = m_normalColor;
                }
            }
        }

        /// <summary>
        /// Applies the chosen state to every selected row. Usage cells become 0 for voided rows and
        /// return to UsageCount for in-use properties; a group also passes the state to all its
        /// children and, when in use, recomputes its usage from theirs. Default properties keep
        /// their state, but their usage cell still follows the chosen value.
        /// </summary>
        private void m_repositoryItemImageComboBox_EditValueChanged(object sender, System.EventArgs e)
        {
            ImageComboBoxEdit edit = sender as
                    ImageComboBoxEdit;

            if (edit == null)
            {
                return;
            }

            // The edit value is one of the two numbers Load gave the combo items.
            int val = Convert.ToInt32(edit.EditValue);

            // The count is read once; the loop changes values but not the selection.
            int selectedCount = this.m_treeList.Selection.Count;
            for (int selectedCounter = 0; selectedCounter < selectedCount; selectedCounter++)
            {
                TreeListNode node = this.m_treeList.Selection[selectedCounter];

                // The usage cell is set before the row type is checked, so group rows and default
                // properties get 0 too when voided.
                if (m_controller.IsStateVoided(val))
                {
                    // Always set usage column to 0 for Voided
                    node.SetValue(TREE_COLUMN_USAGE, 0);
                }
                else
                {
                    // Update group or property node
                    IPropertyManagementPropDef curPropDef = node.Tag as IPropertyManagementPropDef;
                    if (curPropDef != null)
                    {
                        // Group rows have no property object here; their in-use total is set
                        // further down.
                        node.SetValue(TREE_COLUMN_USAGE, curPropDef.UsageCount);
                    }
                }

                // Update state via node type
                if (IsGroupNode(node))
                {
                    IPropertyManagementPropGroup groupDef = node.Tag as IPropertyManagementPropGroup;
                    // The group object is updated as well as its cell, because OK reads State from
                    // the object.
                    groupDef.State = val;
                    node.SetValue(TREE_COLUMN_STATE, val);

                    // Update group and permute changes to sub-properties

                    //reset usage count, recalc from propDef totals
                    long grpUsage = 0;

                    // Also update the children
                    int childCount = node.Nodes.Count;
                    for (int i = 0; i < childCount; i++)
                    {
                       TreeListNode childNode = node.Nodes[i];
                       // Checked for each child, though it depends only on val.
                       bool inUseStateVoided = m_controller.IsStateVoided(val);

                        IPropertyManagementPropDef childPropDef = childNode.Tag as IPropertyManagementPropDef;
                        // Children take the group's state even if they are default properties,
                        // unlike top-level rows below.
                        childPropDef.State = val;
                        childNode.SetValue(TREE_COLUMN_STATE, val);
                        if (!inUseStateVoided)
                            childNode.SetValue(TREE_COLUMN_USAGE, childPropDef.UsageCount);  
                        else
                            childNode.SetValue(TREE_COLUMN_USAGE, 0);

                        // Summed whatever the state. Example: children with counts 2 and 3 give 5,
                        // which is used only when the group is in use.
                        grpUsage = grpUsage + childPropDef.UsageCount;
                    }
                    //update group props for usage count and state field
                    if (!m_controller.IsStateVoided(val))
                    {
                        // A voided group keeps its earlier UsageCount, while its cell was already
                        // set to 0 above.
                        groupDef.UsageCount = grpUsage;
                        node.SetValue(TREE_COLUMN_USAGE, groupDef.UsageCount);
                    }

                }
                else
                {
                    // Don't adjust the state on non-user properties
                    IPropertyManagementPropDef item = node.Tag as IPropertyManagementPropDef;
                    // Default properties keep their state, so neither the object nor the cell
                    // changes.
                    if (!item.IsDefaultProperty)
                    {
                        item.State = val;
                        node.SetValue(TREE_COLUMN_STATE, val);
                    }
                }
            }
        }

        /// <summary>
        /// Makes selNode the only selected and focused row, then refreshes the merge and unmerge
        /// buttons by calling the selection handler directly.
        /// </summary>
        private void SetSelectedNode(TreeListNode selNode)
        {
            TreeListMultiSelection selList = this.m_treeList.Selection;
            selList.Set(selNode);
            this.m_treeList.SetFocusedNode(selNode);
            this.m_treeList_SelectionChanged(this, null);
        }

        /// <summary>
        /// On a column header, trims the tree's built-in header menu by position: item 3 starts a
        /// new group, then item 4 is removed before item 2, so the first removal does not shift the
        /// index of the second.
        /// </summary>
        private void m_treeList_ShowTreeListMenu(object sender, DevExpress.XtraTreeList.TreeListMenuEventArgs e)
        {
            TreeListHitInfo mouseOver = m_treeList.CalcHitInfo(e.Point);

            if (mouseOver.HitInfoType == HitInfoType.Column)
            {
                e.Menu.Items[3].BeginGroup = true;
                e.Menu.Items.RemoveAt(4);
                e.Menu.Items.RemoveAt(2);
            }
        }

        /// <summary>
        /// Keeps Left and Right inside the name editor instead of letting them move to another
        /// column. At either end of the text the key is swallowed; with all text selected, an
        /// unshifted key clears the selection, Shift+Left shrinks it by one and Shift+Right moves
        /// the caret to the end.
        /// </summary>
        private void m_repositoryItemTextEdit_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Keys pressed when no editor is open are left to the tree.
            if (m_treeList.ActiveEditor == null)
            {
                return;
            }

            //Disable cursor keys from bleeding to the column instead of the inline editor
            if (m_treeList.FocusedColumn.AbsoluteIndex == TREE_COLUMN_DISPLAYNAME
                || m_treeList.FocusedColumn.AbsoluteIndex == TREE_COLUMN_PROPERTY)
            {
                if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
                {
                    TextEdit edit = m_treeList.ActiveEditor as TextEdit;
                    if (edit != null)
                    {
                        // Left is swallowed when the caret sits at position 0 with nothing
                        // selected, and Right when the selection starts at the end of the text;
                        // empty text is always caught by one of these two tests.
                        if (e.KeyCode == Keys.Left 
                            && (edit.SelectionStart + edit.SelectionLength == 0))
                        {
                            e.Handled = true;
                        }
                        else if (e.KeyCode == Keys.Right 
                            && edit.SelectionStart == edit.Text.Length)
                        {
                            e.Handled = true;
                        }
                        else if (edit.SelectedText.Length == edit.Text.Length)
                        {
                            // Example: 'Cost' fully selected, then Left clears the selection and
                            // puts the caret at 4 - 1 = 3.
                            if (!e.Shift)
                            {
                                edit.DeselectAll();
                                if (e.KeyCode == Keys.Left)
                                {
                                    // trigger side- it behaves odd otherwise
                                    edit.SelectionStart = edit.Text.Length - 1;
                                }
                            }
                            else if (e.KeyCode == Keys.Left)
                            {
                                // Example: 'Cost' fully selected, then Shift+Left leaves the first
                                // three characters selected.
                                edit.SelectionLength = edit.SelectionLength - 1;
                            }
                            else
                            {
                                edit.SelectionStart = edit.Text.Length;
                            }
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        private void m_helpButton_Click(object sender, System.EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Builds tooltip text for whatever is under the pointer: the header caption, the state
        /// text for a property's state cell, or else the cell's display text; anywhere else the
        /// text is empty. The tooltip is only reset when the node or column changes, and it is
        /// switched off and on around the new text.
        /// </summary>
        private void m_treeList_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            TreeListHitInfo info = this.m_treeList.CalcHitInfo(pt);

            string toolTipText = string.Empty;
            if (info.HitInfoType == HitInfoType.Column)
            {
                toolTipText = info.Column.Caption;
            }
            else if (info.HitInfoType == HitInfoType.Cell)
            {
                // A group's state cell gets empty text, because its Tag is not a property.
                if (info.Column.AbsoluteIndex == TREE_COLUMN_STATE)
                {
                    IPropertyManagementPropDef curPropDef = info.Node.Tag as IPropertyManagementPropDef;
                    if (curPropDef != null)
                    {
                        if (m_controller.IsPropertyVoided(curPropDef))
                        {
                            toolTipText = Utilities.ResourceUtil.GetString("propStateVoided");
                        }
                        else
                        {
                            toolTipText = Utilities.ResourceUtil.GetString("propStateUsed");
                        }
                    }
                }
                else
                {
                    object displayObj = info.Node.GetDisplayText(info.Column);
                    if (displayObj != null)
                    {
                        toolTipText = displayObj.ToString();
                    }
                }
            }
            
            // Display
            if (m_prevToolTipNode != info.Node || m_prevToolTipColumn != info.Column)
            {
                // Saving the pair stops repeated resets while the pointer stays in the same cell.
                m_prevToolTipNode = info.Node;
                m_prevToolTipColumn = info.Column;
                this.m_toolTip.Active = false; // Reactivate for instant display
                this.m_toolTip.SetToolTip(this.m_treeList, toolTipText);
                this.m_toolTip.Active = true;
            }
        }

        /// <summary>
        /// Any comparison whose first node is grouped reports equal, so sorting by a column does
        /// not order a group's children by value.
        /// </summary>
        private void m_treeList_CompareNodeValues(object sender, DevExpress.XtraTreeList.CompareNodeValuesEventArgs e)
        {
            if (IsPartOfGroup(e.Node1))
            {
                e.Result = 0;
            }
        }

        /// <summary>
        /// Skips drawing for a row that has left the tree, using the same test as the style
        /// handler; all other rows are drawn normally.
        /// </summary>
        private void m_treeList_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
        {
            // Defeat rendering after node has been deleted
            if (e.Node.TreeList == null || this.m_treeList.GetNodeIndex(e.Node) == -1)
            {
                e.Handled = true;
                return;
            }

            e.Handled = false;
        }

        /// -------------------------------------------------------------------
        /// <summary>
        /// Updates the styles for each control. It is triggered by our "style changed"
        /// event. We can't call this method on each control directly because
        /// the styles cannot be updated when our form is not visible.
        /// </summary>
        /// -------------------------------------------------------------------
        private void UpdateControlStyles(object sender, System.EventArgs e)
        {
            // The same handler is attached to VisibleChanged and SystemColorsChanged, so returning
            // while hidden puts the work off until the form is shown.
            if (!this.Visible)
            {
                return;
            }
            // Update Labels to proper font
            Font newFont = Connectivity.Common.SystemFonts.IconTitleFont;
            // The label keeps its designer font when no icon title font is available.
            if (newFont != null)
            {
                label1.Font = newFont;
            }


            // The tree's styles and appearance get the application's standard font from
            // BaseDriver.
            BaseDriver.SetStyleFont(m_treeList.Styles);
            BaseDriver.SetAppearanceFont(m_treeList.Appearance);
        }
        #endregion
    }
}
