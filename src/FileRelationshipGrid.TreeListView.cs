/*
 * Shows file relationships as a DevExpress tree list: one fixed file-name column comes first, then
 * the extra property columns, and each file node's cells are filled from one batched property
 * request made through the customizer. The constructor's order matters. InitializeTreeList creates
 * m_treeList, InitializeContextMenu creates m_controller, theming uses both, and then the
 * customizer is built over the finished columns. Any change to the visible columns calls
 * LoadPropertyValues, which walks every entity node and writes values through SetNodeData and
 * GetRowData. Child nodes are created only when a node is first expanded. While a column error is
 * set, focus changes, collapsing and check-image clicks are all blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.XtraBars;

using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using Autodesk.DataManagement.Client.Framework.Vault.Library;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.Services;
using Connectivity.Request.Foundation.Currency;
using Newtonsoft.Json;
using SkinUtils = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;

namespace Connectivity.Explorer.Document
{
    public partial class FileRelationshipGrid : FileRelationshipControl
    {
        #region TreeListView

        private abstract partial class TreeListView : BaseView
        {
            #region Fields

            /// <summary>
            /// Set as the tree list's ColumnsImageList in InitializeTreeList. It is protected so
            /// derived views can reach the same list the headers use.
            /// </summary>
            protected System.Windows.Forms.ImageList m_treeListColumnsImageList = new System.Windows.Forms.ImageList();

            private Dictionary<long, List<TreeListNode>> m_entityIdToNodes = new Dictionary<long, List<TreeListNode>>();

            #endregion

            #region Constructors

            /// <summary>
            /// Wires the view up before the customizer exists, so the customizer sees the final
            /// column set when it applies and syncs grid state.
            /// </summary>
            public TreeListView(string baseContext, List<RelationshipGridColumn> columns, IEntityLookAndFeelCustomizer lookAndFeelCustomizer, GridDataModel gridDataModel, int primaryColumnWidth, bool bindDesignVisualizationFilesToParent, Form parentForm, PropertyProvider propertyProvider)
                : base(baseContext, columns, lookAndFeelCustomizer, gridDataModel, bindDesignVisualizationFilesToParent)
            {
                // Runs first because it creates m_treeList, which the theming calls and the
                // customizer constructor below both use.
                InitializeTreeList(primaryColumnWidth);
                // Creates m_controller, so it must come before
                // ApplyThemeToLookAndFeel(m_controller) in the themed branch.
                InitializeContextMenu(parentForm);

                // Caps how many nodes Expand All may create; it is checked in OnBeforeExpand. The
                // value comes from the DesignView preferences, and 5000 is used when none is set.
                m_expandAllNodeThreshold = ApplicationPreferences.Get("DesignView", "ExpandAllNodeThreshold", 5000);

                if (lookAndFeelCustomizer.IsThemed)
                {
                    // apply theming
                    WinFormsTheme.Instance.ApplyTheme(m_treeList);
                    WinFormsTheme.Instance.ApplyThemeToLookAndFeel(m_controller);
                }

                // Receives the tree list's current columns, meaning the file-name column plus any
                // extra columns added by InitializeTreeList.
                customizer = new RelationshipTreeDevExpressCustomizer(this.m_treeList, baseContext,
                    this.m_treeList.Columns);
                // Subscribed before Apply and SyncGridStates, so column visibility changes from
                // then on trigger a property reload.
                this.customizer.VisibleColumnsChanged += customizer_VisibleColumnsChanged;
                customizer.SetContext(propertyProvider, baseContext, true);
                customizer.Apply();
                customizer.SyncGridStates();
            }

            /// <summary>
            /// Ignores which columns were added or removed and refetches values for every placed
            /// column, so the lists in the arguments are never read.
            /// </summary>
            private void customizer_VisibleColumnsChanged(BaseDevExpressCustomizer sender, ArrayList addedColumns, ArrayList removedColumns)
            {
                LoadPropertyValues();
            }

            #endregion
            #region Custom Columns


            /// <summary>
            /// Rebuilds all property cells in one batch. It collects an explorer object for each
            /// entity node and a definition for each placed column, makes one GetPropertyValues
            /// call, and writes the results back. The work sits between BeginUnboundLoad and
            /// EndUnboundLoad so the tree is not refreshed cell by cell.
            /// </summary>
            public override void LoadPropertyValues()
            {
                m_treeList.BeginUnboundLoad();

                EntityToExplorerObjectService entityConverter = CommonApp.Instance.Services.Get<EntityToExplorerObjectService>();
                // Folder nodes are filtered out by the EntityTag test. The query is lazy and is
                // first enumerated by ToArray when the arguments are built.
                IEnumerable<IExplorerObject> explorerObjects = m_treeList.NodesIterator.All.Where(x => x.Tag is EntityTag).Select(y => entityConverter.GetExplorerObject((y.Tag as EntityTag).Entity));
                List<Connectivity.Request.Foundation.Currency.PropertyDefinition> definitions = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>();

                foreach (GridState.GridColumnData gridColumnData in this.customizer.State.Columns)
                {
                    // Columns whose state index is -1 are skipped, so only placed columns
                    // contribute definitions to the request.
                    if (gridColumnData.Index != -1)
                    {
                        // The null-conditional gives null when there is no PropertyProvider, and
                        // the null check then leaves that column out of the request.
                        var definition = customizer.PropertyProvider?.Definitions[gridColumnData.PropertyKey];
                        if (definition != null)
                            definitions.Add(definition); 
                    }
                }

                var values = new PropertyProvider.PropertyRetrievalValues();
                var args = new PropertyProvider.PropertyRetrievalArguments(explorerObjects.ToArray(), definitions);
                // A single request covers every entity node and every collected definition; its
                // result replaces the empty values object created above.
                values = customizer.PropertyProvider.ValueProvider.GetPropertyValues(args);

                // Passes the full node set again; SetNodeData skips nodes without an entity tag by
                // itself.
                SetNodeData(values, m_treeList.NodesIterator.All);
                m_treeList.EndUnboundLoad();
            }

            #endregion

            #region Protected Methods

            /// <summary>
            /// Matches each entity node to the returned values through its explorer object. A cell
            /// is written only when the column's FieldName is among that object's value keys, so
            /// cells for keys with no returned value keep their old content. Each value goes
            /// through GetRowData before it is stored.
            /// </summary>
            protected void SetNodeData(PropertyProvider.PropertyRetrievalValues explorerObjectProperties, IEnumerable<TreeListNode> nodes)
            {
                EntityToExplorerObjectService entityConverter = CommonApp.Instance.Services.Get<EntityToExplorerObjectService>();

                foreach (TreeListNode node in nodes)
                {
                    // Folder nodes and untagged nodes yield null and are passed over.
                    IEntity fileEntity = (node.Tag as EntityTag)?.Entity;
                    if (fileEntity != null)
                    {
                        // The same converter is used here as in LoadPropertyValues, so the lookup
                        // in the returned values uses the object the request was built from.
                        IExplorerObject explorerObject = entityConverter.GetExplorerObject(fileEntity);
                        if (explorerObject != null && explorerObjectProperties.HasValues(explorerObject))
                        {
                            ICollection<string> valueKeys = explorerObjectProperties.GetValueKeys(explorerObject);
                            foreach (TreeListColumn column in m_treeList.Columns)
                            {
                                // Column FieldName doubles as the property key, so a column only
                                // receives data whose key equals its FieldName exactly.
                                if (valueKeys.Contains(column.FieldName))
                                    node[column] = GetRowData(explorerObject, column.FieldName, explorerObjectProperties.GetValue(explorerObject, column.FieldName));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Turns a raw property value into a cell value. For columns whose metadata carries an
            /// ExplorerImageList, the cell always ends up holding a string tag into that list. For
            /// all other columns the value passes through unchanged, and null becomes DBNull.Value
            /// so the tree shows an empty cell.
            /// </summary>
            protected object GetRowData(IExplorerObject explorerObject, string property_key, object data_value)
            {
                // setup property meta information
                var ProperDefinitionresult = customizer.PropertyProvider?.Definitions[property_key];
                Connectivity.Request.Foundation.Currency.PropertyDefinition definition = ProperDefinitionresult as Connectivity.Request.Foundation.Currency.PropertyDefinition;
                {
                    // The as-cast gives null for a key with no ColumnMetaData entry, and such a
                    // column is treated as a plain value column.
                    GridState.ColumnMetaData metaData = this.customizer.State.ColumnSetupInfo[property_key] as GridState.ColumnMetaData;
                    if (metaData != null && metaData.ExplorerImageList != null)
                    {
                        if (data_value == null)
                            data_value = ExplorerApp.Application.ExplorerTypeManager[explorerObject.GetType()].Typename;

                        if (data_value != null)
                        {
                            if (data_value is ImageInfo image)
                            {
                                // The image is added only if its tag is not already in the list,
                                // so nodes with the same image share one entry; the cell then
                                // holds the tag, not the image.
                                metaData.ExplorerImageList.AddImageIfMissing(image.Image, image.Tag, image.Description);
                                data_value = image.Tag;
                            }
                            else metaData.ExplorerImageList.CheckTag(data_value.ToString());
                        }
                        else
                        {
                            // Reached only when the type-name fallback also gave null. The default
                            // value follows the property's managed type: an empty string for
                            // strings, otherwise an instance made through the type's parameterless
                            // constructor by reflection.
                            Type type = FoundationRequestWrapper.ConvertPropertyDefinitionDataTypeToManaged(definition.DataType);
                            if (type == typeof(string))
                                data_value = string.Empty;
                            else
                                data_value = type.InvokeMember(null,
                                    System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance |
                                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |
                                    System.Reflection.BindingFlags.CreateInstance, null, null, null);

                            metaData.ExplorerImageList.CheckTag(data_value.ToString());
                        }
                        // Every value in an image column is reduced to its string form, which
                        // matches the form passed to CheckTag and to the image list.
                        data_value = data_value.ToString();
                    }
                }
                // Values from columns without an image list arrive here unchanged, and only null
                // falls through to DBNull.
                if (data_value != null)
                    return data_value;

                return System.DBNull.Value;
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Creates the tree list, sets its options, adds the file-name column at position 0,
            /// and appends the extra columns after it. It then applies grid state and hooks every
            /// tree event used by this view. AutoWidth stays on only when there are no extra
            /// columns; with extra columns it is turned off so each column keeps its own width.
            /// </summary>
            private void InitializeTreeList(int primaryColumnWidth)
            {
                // Grid (Tree List) Setup

                m_treeList = new TreeList();
                // now create the columns, and the tree list it represents
                m_treeList.OptionsCustomization.AllowColumnMoving = true;
                // Tab moves focus out of the control rather than between cells.
                m_treeList.OptionsNavigation.UseTabKey = false;
                // The built-in column, footer and node menus are off because right-clicks are
                // handled by OnTreeListMouseUp with this view's own popup menus.
                m_treeList.OptionsMenu.EnableColumnMenu = false;
                m_treeList.OptionsMenu.EnableFooterMenu = false;
                m_treeList.OptionsMenu.EnableNodeMenu = false;
                m_treeList.OptionsPrint.PrintPageHeader = false;
                // The whole focused row is highlighted, not the single focused cell.
                m_treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
                m_treeList.OptionsSelection.EnableAppearanceFocusedRow = true;
                m_treeList.OptionsView.ShowIndicator = false;
                m_treeList.OptionsView.AutoWidth = true;
                // Editor buttons appear only while a cell is being edited.
                m_treeList.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowOnlyInEditor;
                // Icons come from the shared file image list; OnTreeListGetStateImage picks the
                // index per node.
                m_treeList.StateImageList = ImageUtils.FileImageInfoList.ImageList;
                // Check-state images come from the shared state list. OnTreeListGetSelectImage
                // picks them, and clicking them toggles checking.
                m_treeList.SelectImageList = ImageUtils.StateImageList;
                m_treeList.ColumnsImageList = m_treeListColumnsImageList;
                m_treeList.ToolTipController = m_toolTipController;

                // File Name column
                TreeListColumn fileNameTreeListColumn = new TreeListColumn();
                // Several handlers compare against this FieldName to exclude the file-name column
                // from editability checks, validation and changed-value bolding.
                fileNameTreeListColumn.FieldName = FileNameColumnName;
                fileNameTreeListColumn.Caption = FileNameColumnCaption;
                fileNameTreeListColumn.Width = primaryColumnWidth;
                fileNameTreeListColumn.MinWidth = 50;
                // VisibleIndex 0 together with AllowMove false keeps the file name first, even
                // though AllowColumnMoving is on for the other columns.
                fileNameTreeListColumn.VisibleIndex = 0;

                // turn off editing and column move for File Name column
                fileNameTreeListColumn.OptionsColumn.AllowEdit = false;
                fileNameTreeListColumn.OptionsColumn.AllowMove = false;

                m_treeList.Columns.AddRange(new TreeListColumn[] { fileNameTreeListColumn });

                if (m_extraColumns.Count > 0)
                {
                    // The extra columns start at visible index 1, straight after the file-name
                    // column at 0.
                    m_extraTreeListColumns = CreateTreeListColumns(m_extraColumns, fileNameTreeListColumn.VisibleIndex + 1);
                    m_treeList.Columns.AddRange(m_extraTreeListColumns);
                    m_treeList.OptionsView.AutoWidth = false;
                }

                // Runs only after all columns have been added, so the grid state can reach each
                // one.
                LoadGridState();

                // event handlers ...

                // set up to render the icons
                m_treeList.GetStateImage += new GetStateImageEventHandler(OnTreeListGetStateImage);
                // Select images are the check-state images, and clicking one goes to
                // OnTreeListSelectImageClick.
                m_treeList.GetSelectImage += new GetSelectImageEventHandler(OnTreeListGetSelectImage);

                // set up to manage check-box toggling
                m_treeList.SelectImageClick += new NodeClickEventHandler(OnTreeListSelectImageClick);

                // Decides per cell whether an editor may open; see OnTreeListShowingEditor.
                m_treeList.ShowingEditor += new System.ComponentModel.CancelEventHandler(OnTreeListShowingEditor);
                m_treeList.InvalidNodeException += new InvalidNodeExceptionEventHandler(OnTreeListInvalidNodeException);
                // This handler and the BeforeCollapse handler both hold the user on a row while a
                // column error from a failed edit is set.
                m_treeList.ValidateNode += new ValidateNodeEventHandler(OnTreeListValidateNode);
                m_treeList.KeyDown += new KeyEventHandler(OnTreeListKeyDown);
                m_treeList.CellValueChanged += new CellValueChangedEventHandler(OnTreeListCellValueChanged);
                m_treeList.BeforeCollapse += new BeforeCollapseEventHandler(OnTreeListBeforeCollapse);
                m_treeList.NodeCellStyle += new GetCustomNodeCellStyleEventHandler(OnTreeListNodeCellStyle);
                m_treeList.MouseUp += new MouseEventHandler(OnTreeListMouseUp);
                m_treeList.CustomDrawEmptyArea += new CustomDrawEmptyAreaEventHandler(OnCustomDrawEmptyArea);
                // Child nodes are created lazily the first time a node is expanded.
                m_treeList.BeforeExpand += new BeforeExpandEventHandler(OnBeforeExpand);
                m_treeList.CustomDrawColumnHeader += new CustomDrawColumnHeaderEventHandler(OnTreeCustomDrawColumnHeader);
            }

            /// <summary>
            /// Builds one BarManager, bound to the parent form, that owns the four popup menus and
            /// the six check and expand menu buttons, and connects each menu item's click to its
            /// handler. Which popup is shown is decided on each right-click in OnTreeListMouseUp.
            /// </summary>
            private void InitializeContextMenu(Form parentForm)
            {
                m_controller = new DevExpress.XtraBars.BarAndDockingController();

                m_barManager = new DevExpress.XtraBars.BarManager();
                m_barManager.Controller = m_controller;
                // Binding the manager to the parent form gives the popups a host form.
                m_barManager.Form = parentForm;

                m_folderContextMenuStrip =
                    new DevExpress.XtraBars.PopupMenu(m_barManager);

                m_compositeFileContextMenuStrip =
                    new DevExpress.XtraBars.PopupMenu(m_barManager);

                m_singleFileContextMenuStrip =
                    new DevExpress.XtraBars.PopupMenu(m_barManager);

                m_backgroundContextMenuStrip =
                    new DevExpress.XtraBars.PopupMenu(m_barManager);

                m_treeListCheckMenuItem =
                    new DevExpress.XtraBars.BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_Check);

                m_treeListUncheckMenuItem =
                    new DevExpress.XtraBars.BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_Uncheck);

                m_treeListCheckAllMenuItem =
                    new DevExpress.XtraBars.BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_CheckAll);

                m_treeListUncheckAllMenuItem =
                    new DevExpress.XtraBars.BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_UncheckAll);

                m_treeListExpandAllMenuItem =
                    new DevExpress.XtraBars.BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_Expand);

                m_treeListCollapseAllMenuItem =
                    new DevExpress.XtraBars.BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_CollapseAll);


                // Setup up the checkbox menu items
                m_treeListCheckMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(m_treeListCheckMenuItem_Click);
                m_treeListUncheckMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(m_treeListUncheckMenuItem_Click);
                m_treeListCheckAllMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(m_treeListCheckAllMenuItem_Click);
                m_treeListUncheckAllMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(m_treeListUncheckAllMenuItem_Click);
                m_treeListExpandAllMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(m_treeListExpandAllMenuItem_Click);
                m_treeListCollapseAllMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(m_treeListCollapseAllMenuItem_Click);
                // These three items use the WinForms Click event with EventArgs, not ItemClick
                // like the bar buttons above.
                m_showGridLineMenuItem.Click += new EventHandler(m_showGridLineMenuItem_Click);
                m_sortDescendMenuItem.Click += new EventHandler(m_sortDescendMenuItem_Click);
                m_sortAscendMenuItem.Click += new EventHandler(m_sortAscendMenuItem_Click);
            }

            /// <summary>
            /// Handles right-clicks by hit test. On a cell the node is focused first, so that menu
            /// actions apply to the clicked node, and then the file or folder menu is chosen by the
            /// node's tag. A click on the empty area gets the background menu, and any other
            /// region, such as headers, shows nothing.
            /// </summary>
            private void OnTreeListMouseUp(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Right)
                {
                    TreeListHitInfo inf = m_treeList.CalcHitInfo(new Point(e.X, e.Y));
                    PopupMenu contextMenu = null;
                    if (inf.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell)
                    {
                        if (inf.Node == null)
                            return;

                        m_treeList.FocusedNode = inf.Node;

                        if (inf.Node.Tag is EntityTag)
                        {
                            contextMenu = GetFileContextMenu(inf.Node);
                        }
                        else
                        {
                            contextMenu = GetFolderContextMenu(inf.Node);
                        }
                    }
                    else if (inf.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Empty)
                    {
                        contextMenu = GetBackgroudContextMenu();
                    }
                    
                    if (contextMenu != null)
                    {
                        // The theme is applied to the controller again before each popup, not only
                        // once in the constructor.
                        if (this.m_lookAndFeelCustomizer.IsThemed)
                        {
                            // apply theming
                            WinFormsTheme.Instance.ApplyThemeToLookAndFeel(m_controller);
                        }

                        // Hit coordinates are client-relative, so they are converted to screen
                        // coordinates for the popup.
                        contextMenu.ShowPopup(m_barManager, m_treeList.PointToScreen(new Point(e.X, e.Y)));
                    }
                }

            }

            /// <summary>
            /// Does nothing while a column error is set, so an invalid edit cannot be left by
            /// toggling a check. Folders always change recursively. Files recurse only when Ctrl
            /// alone is held, because Ctrl+Shift does not equal Keys.Control. The new state is the
            /// opposite of the tag's current IsChecked.
            /// </summary>
            private void OnTreeListSelectImageClick(object sender, NodeClickEventArgs e)
            {

                if (m_treeList.HasColumnErrors)
                    return;

                TagObject tagObj = e.Node.Tag as TagObject;
                bool bRecurse = false;

                // with multi-view, recursion should be the default
                if (tagObj is EntityTag)
                    bRecurse = (Control.ModifierKeys == Keys.Control);
                else if (tagObj is FolderTag)
                    bRecurse = true;

                ChangeNodeCheckState(e.Node, bRecurse, !tagObj.IsChecked);
            }

            /// <summary>
            /// Only a plain Space, with no modifiers, toggles the focused node. Folders toggle
            /// their subtree, while a file toggles just itself, unlike a Ctrl+click on its check
            /// image.
            /// </summary>
            private void OnTreeListKeyDown(object sender, KeyEventArgs e)
            {
                if (m_treeList.FocusedNode == null)
                    return;

                if (e.KeyData == Keys.Space)
                {
                    TagObject tagObj = m_treeList.FocusedNode.Tag as TagObject;
                    bool bRecurse = false;

                    if (tagObj is FolderTag)
                    {
                        bRecurse = true;
                    }
                    else if (tagObj is EntityTag)
                    {
                        bRecurse = false;
                        // with multi-view, never recursion on space key behavior
                    }

                    ChangeNodeCheckState(m_treeList.FocusedNode, bRecurse, !tagObj.IsChecked);
                }
            }

            /// <summary>
            /// Replaces DevExpress's default handling of invalid nodes so that no error dialog is
            /// shown.
            /// </summary>
            private void OnTreeListInvalidNodeException(object sender, InvalidNodeExceptionEventArgs e)
            {
                // Suppress error dialogs.
                e.ExceptionMode = ExceptionMode.NoAction;
            }

            private void OnTreeListValidateNode(object sender, ValidateNodeEventArgs e)
            {
                // Prevent the focused node from changing if the column is invalid
                if (m_treeList.HasColumnErrors)
                    e.Valid = false;
            }

            private void OnTreeListBeforeCollapse(object sender, BeforeCollapseEventArgs e)
            {
                // Prevent collapsing a node if the column is invalid
                if (m_treeList.HasColumnErrors)
                    e.CanCollapse = false;
            }

            /// <summary>
            /// Set special font for columns having different values in the vault, TreeList.
            /// </summary>
            private void OnTreeListNodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
            {
                // The look-and-feel customizer runs first for every entity cell, including cloaked
                // ones. Bolding is then added only for non-cloaked entities whose column reports a
                // changed value, and never for the file-name column.
                EntityTag tagObj = e.Node.Tag as EntityTag;
                if (tagObj != null)
                {
                    RelationshipGridColumn gridColumn = e.Column.Tag as RelationshipGridColumn;
                    m_lookAndFeelCustomizer.CustomizeAppearance(tagObj.Entity, e.Node.Focused, e.Appearance, gridColumn);

                    if (tagObj.Entity.IsCloaked)
                        return;

                    // Check columns other than FileName for modified values
                    if (gridColumn != null && gridColumn.FieldName != FileRelationshipGrid.FileNameColumnName && gridColumn.IsColumnValueChanged(tagObj.Entity, e.Node[e.Column]))
                    {
                        // Italic is kept when it is already present, so an italic font becomes
                        // bold italic.
                        FontStyle style = FontStyle.Bold;
                        if (e.Appearance.Font.Italic)
                            style |= FontStyle.Italic;
                        e.Appearance.Font = FontUtils.CreateDerivativeFont(e.Appearance.Font, style);
                    }
                }
            }

            /// <summary>
            /// Any node that is not an entity is treated as a folder; for a tag that is neither
            /// kind the as-cast passes null.
            /// </summary>
            private void OnTreeListGetSelectImage(object sender, GetSelectImageEventArgs e)
            {
                if (e.Node.Tag is EntityTag)
                {
                    e.NodeImageIndex = BaseView.ImageUtils.GetFileStateImageIndex(e.Node.Tag as EntityTag);
                    return;
                }
                e.NodeImageIndex = BaseView.ImageUtils.GetFolderStateImageIndex(e.Node.Tag as FolderTag);
            }

            /// <summary>
            /// An entry in m_entityIconCache takes priority over the default file image. Nodes that
            /// carry neither tag keep the tree's default image index.
            /// </summary>
            private void OnTreeListGetStateImage(object sender, GetStateImageEventArgs e)
            {
                if (e.Node.Tag is EntityTag)
                {
                    var tagObj = e.Node.Tag as EntityTag;
                    if (m_entityIconCache.ContainsKey(tagObj.Entity))
                    {                    
                        e.NodeImageIndex = BaseView.ImageUtils.GetImageIndex(m_entityIconCache[tagObj.Entity]);
                    }
                    else
                        e.NodeImageIndex = BaseView.ImageUtils.GetFileImageIndex(e.Node.Tag as EntityTag);
                }
                else if (e.Node.Tag is FolderTag)
                    e.NodeImageIndex = BaseView.ImageUtils.GetFolderImageIndex(e.Node.Tag as FolderTag);
            }

            /// <summary>
            /// Folder rows never open an editor. Other columns defer to
            /// RelationshipGridColumn.IsColumnEditable for the row's entity. The file-name column
            /// is not gated here because it already has AllowEdit off, and columns without a
            /// RelationshipGridColumn tag are not cancelled.
            /// </summary>
            private void OnTreeListShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
            {
                if (m_treeList.FocusedNode == null)
                    return;

                TagObject tagObj = m_treeList.FocusedNode.Tag as TagObject;
                if (tagObj is FolderTag)
                {
                    e.Cancel = true;
                    return;
                }

                EntityTag fileTagObj = tagObj as EntityTag;

                RelationshipGridColumn column = m_treeList.FocusedColumn.Tag as RelationshipGridColumn;
                if (column != null && column.FieldName != FileNameColumnName)
                {
                    e.Cancel = !column.IsColumnEditable(fileTagObj.Entity);
                }
            }

            /// <summary>
            /// Clears any earlier column error first, then validates the new value. If validation
            /// fails, a rollback value is written back when one is provided; otherwise a non-empty
            /// message is set as the column error, which blocks focus changes, collapsing and check
            /// clicks until it is cleared. The file-name column and untagged columns count as
            /// unvalidated, so they change nothing. A successful change refreshes the focused
            /// entity.
            /// </summary>
            private void OnTreeListCellValueChanged(object sender, CellValueChangedEventArgs e)
            {
                EntityTag fileTagObj = e.Node.Tag as EntityTag;
                if (fileTagObj != null)
                {
                    m_treeList.ClearColumnErrors();

                    object newValue = e.Value;
                    object valueToRollbackTo = null;
                    string errorMessage = null;
                    bool wasValidationSuccessful = false;

                    RelationshipGridColumn column = e.Column.Tag as RelationshipGridColumn;
                    if (column != null && column.FieldName != FileNameColumnName)
                    {
                        wasValidationSuccessful = column.ValidateNewValue(fileTagObj.Entity, newValue, out valueToRollbackTo, out errorMessage);
                    }

                    if (!wasValidationSuccessful)
                    {
                        if (valueToRollbackTo != null)
                        {
                            e.Node[e.Column] = valueToRollbackTo;
                        }
                        else if (!StringUtils.IsNullOrEmpty(errorMessage))
                        {
                            m_treeList.SetColumnError(e.Column, errorMessage);
                        }
                    }
                    else
                    {
                        RefreshFocusedEntity();
                    }
                }
            }

            /// <summary>
            /// Draws the background, then EmptyGridMessage centered horizontally and 3 pixels below
            /// the top. Setting Handled suppresses the default painting; the method is virtual so
            /// derived views can draw something else.
            /// </summary>
            protected virtual void OnCustomDrawEmptyArea(object sender, CustomDrawEmptyAreaEventArgs e)
            {
                e.Appearance.DrawBackground(e.Cache, e.Bounds);
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                e.Graphics.DrawString(EmptyGridMessage, e.Appearance.Font, SkinUtils.ThemeState.TextColorBrush, new RectangleF(e.Bounds.X, e.Bounds.Y + 3, e.Bounds.Width, (float)e.Bounds.Height), format);
                e.Handled = true;
            }

            /// <summary>
            /// Children are built only for nodes that have none yet, so expanding a node again does
            /// not rebuild them. During Expand All, once m_expandAllNodeCount is past the
            /// threshold, unpopulated nodes refuse to open. For example, with a threshold of 5000
            /// and a count of 5001, expansion is cancelled, while nodes that already have children
            /// still open.
            /// </summary>
            private void OnBeforeExpand(object sender, BeforeExpandEventArgs e)
            {
                if (e.Node.FirstNode == null)
                {
                    // if we are in Expand All mode we need to limit the node count
                    if (m_bInExpandAll &&
                        m_expandAllNodeCount > m_expandAllNodeThreshold)
                    {
                        e.CanExpand = false;
                        return;
                    }

                    CreateChildNodes(e.Node);
                }
            }

            /// <summary>
            /// When the property provider supplies a header image for the column's definition, the
            /// normal header is drawn first and the image is centered over it. Columns with
            /// VisibleIndex -1 are left to default drawing.
            /// </summary>
            private void OnTreeCustomDrawColumnHeader(object sender, CustomDrawColumnHeaderEventArgs e)
            {
                if (e.Column == null)
                    return;

                Image image = null;
                var definition = customizer.PropertyProvider?.Definitions[e.Column.FieldName];
                if (definition != null)
                {
                    Connectivity.Request.Foundation.Currency.PropertyDefinition vaultdefintion = definition as Connectivity.Request.Foundation.Currency.PropertyDefinition;
                    image = customizer.PropertyProvider.ValueProvider.GetPropertyHeaderImage(vaultdefintion);
                }

                if (image != null && e.Column.VisibleIndex != -1) // -1 if custom dialog column
                {
                    e.Painter.DrawObject(e.Info);
                    FrameworkUtils.DrawCenteredImage(e.Graphics, e.Bounds, image, false);
                    e.Handled = true;
                }
            }

            /// <summary>
            /// The column to sort is taken from the menu item's Tag; with no column there, nothing
            /// changes.
            /// </summary>
            private void m_sortAscendMenuItem_Click(object sender, EventArgs e)
            {
                TreeListColumn column = m_sortAscendMenuItem.Tag as TreeListColumn;
                if (column != null)
                {
                    column.SortOrder = System.Windows.Forms.SortOrder.Ascending;
                }
            }

            /// <summary>
            /// Sorts the column found in the Tag it reads in descending order; when that Tag holds
            /// no column, nothing changes.
            /// </summary>
            private void m_sortDescendMenuItem_Click(object sender, EventArgs e)
            {
                TreeListColumn column = m_sortAscendMenuItem.Tag as TreeListColumn;
                if (column != null)
                {
                    column.SortOrder = System.Windows.Forms.SortOrder.Descending;
                }
            }

            /// <summary>
            /// Horizontal and vertical lines each flip on their own, so if only one kind was
            /// showing they remain opposite after the toggle.
            /// </summary>
            private void m_showGridLineMenuItem_Click(object sender, EventArgs e)
            {
                m_treeList.OptionsView.ShowHorzLines = !m_treeList.OptionsView.ShowHorzLines;
                m_treeList.OptionsView.ShowVertLines = !m_treeList.OptionsView.ShowVertLines;
            }

            /// <summary>
            /// Checks just the node in the item's Tag, without recursion.
            /// </summary>
            private void m_treeListCheckMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
            {
                TreeListNode node = e.Item.Tag as TreeListNode;
                ChangeNodeCheckState(node, false, true);
            }

            private void m_treeListUncheckMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
            {
                TreeListNode node = e.Item.Tag as TreeListNode;
                ChangeNodeCheckState(node, false, false);
            }

            /// <summary>
            /// The item's Tag is either a node, whose subtree is then checked, or the whole
            /// TreeList, which checks every node when it has any. Both tests run, but only the one
            /// matching the Tag's type acts.
            /// </summary>
            private void m_treeListCheckAllMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
            {
                TreeListNode node = e.Item.Tag as TreeListNode;
                if (node != null)
                    ChangeNodeCheckState(node, true, true);

                TreeList treelist = e.Item.Tag as TreeList;
                if (treelist != null && treelist.Nodes != null && treelist.Nodes.Count > 0)
                    ChangeAllNodeCheckStates(treelist, true);
            }

            #endregion
        }

        #endregion
    }
}
