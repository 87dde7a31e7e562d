/*
 * Builds and runs the list-mode view of the file relationship grid. It creates a DevExpress grid
 * over a DataTable with icon, file-name, hidden tag and extra property columns, wires the grid and
 * context-menu events, and fills the property columns from the customizer's property provider.
 * InitializeListView must run first, because it creates m_gridControl, m_gridView and
 * m_gridDataSource, which every other method reads. LoadPropertyValues gathers the rows reachable
 * by visible index and the property definitions of the saved grid state, then makes one value
 * request; fillProperties adds any missing columns and writes each value through GetRowData. The
 * drawing and styling handlers read the EntityTag kept in each row's tag column, and isHidden,
 * cleared by LoadPropertyValues, makes the row filter show every row while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Forms;
using static Autodesk.DataManagement.Client.Framework.Vault.Forms.Library;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.Services;
using Connectivity.Explorer.Framework.Services.LinkManager;
using Connectivity.Explorer.Framework.Util;
using Connectivity.Request.Foundation.Currency;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraTreeList;
using Connectivity.Common;
using Path = Connectivity.Common.Utils.Path;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.Common.Vault.Explorer;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using Autodesk.DataManagement.Client.Framework.Vault.Services.Links;
using Autodesk.DataManagement.Client.Framework.Vault.Services;
using Connectivity.Services.Job.Models;
using static Connectivity.Explorer.Framework.PropertyProvider;
using static Connectivity.Explorer.Framework.GridState;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Request.Foundation.Shared;
using Environment = System.Environment;
using File = System.IO.File;

using FileAcquisitionArg = Autodesk.DataManagement.Client.Framework.Forms.Services.FileAcquisitionArg;
using IEntity = Connectivity.Request.Foundation.Currency.IEntity;

namespace Connectivity.Explorer.Document
{
    public partial class FileRelationshipGrid : FileRelationshipControl
    {
        #region Private view class

        private partial class ListView : BaseView
        {
            /// <summary>
            /// initialize the list view
            /// </summary>
            /// <param name="primaryColumnWidth"></param>
            private void InitializeListView(int primaryColumnWidth)
            {
                // create the grid control and grid view
                m_gridControl = new GridControl();
                // The view is created beside the control so it can be registered both as the main
                // view and in the view collection.
                m_gridView = new GridView();

                // Setting MainView makes this view the one the control displays, and adding it to
                // ViewCollection registers it with the control as well.
                m_gridControl.MainView = m_gridView;
                m_gridControl.ViewCollection.Add(m_gridView);

                // The grid shares the owning view's tooltip controller, so tooltips follow
                // whatever that controller is set up to show.
                m_gridView.GridControl = m_gridControl;
                m_gridControl.ToolTipController = m_toolTipController;
                m_gridView.OptionsBehavior.FocusLeaveOnTab = true;
                m_gridView.OptionsMenu.EnableColumnMenu = false;
                m_gridView.OptionsView.ShowGroupPanel = false;
                m_gridView.OptionsView.ShowIndicator = false;
                m_gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
                m_gridView.OptionsSelection.EnableAppearanceFocusedRow = true; // Note: If this is false, HtmlPreview control will be invisible when switch to another entity in FileDetails tab. This happens in Vault 2010.
                m_gridView.OptionsSelection.MultiSelect = true;
                m_gridView.OptionsCustomization.AllowColumnMoving = true;
                m_gridView.OptionsView.ColumnAutoWidth = true;
                m_gridView.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowOnlyInEditor;
                // Cells in the grid can draw images from the same image list that m_imageInfoList
                // holds.
                m_gridView.Images = this.m_imageInfoList.ImageList;
                // Each row is 20 pixels high, which leaves room for the 24-pixel-wide, fixed icon
                // columns added below.
                m_gridView.RowHeight = 20;

                //make datatable to the datasource of grid
                m_gridDataSource = new DataTable();

                //create data column
                DataColumn warningIconColumn = new DataColumn(WarningIconColumnName, typeof(bool));
                // The warning and state columns are typed bool, but their icons are painted in
                // OnGridViewCustomDrawCell rather than taken from the cell value. The tag column
                // holds the EntityTag that every handler uses to find the row's entity.
                DataColumn stateIconColumn = new DataColumn(StateImageColumnName, typeof(bool));
                DataColumn selectIconColumn = new DataColumn(SelectImageColumnName, typeof(string));
                DataColumn fileNameColumn = new DataColumn(FileNameColumnName, typeof(string));
                DataColumn tagColumn = new DataColumn(TagColumnName, typeof(EntityTag));

                // These five data columns are the fixed part of the table; extra and retrieved
                // property columns are appended to it later.
                m_gridDataSource.Columns.AddRange(new DataColumn[] { warningIconColumn, stateIconColumn, selectIconColumn, fileNameColumn, tagColumn });

                // The table is bound before the grid columns exist; each grid column then finds
                // its data through its FieldName.
                m_gridControl.DataSource = m_gridDataSource;

                // add warning grid column for warning image
                GridColumn warningColumn = new GridColumn();
                // The warning column starts hidden at visible index 0, fixed at 24 pixels, and
                // cannot be edited, resized or filtered.
                warningColumn.FieldName = WarningIconColumnName;
                warningColumn.Caption = string.Empty;
                warningColumn.Width = 24;
                warningColumn.OptionsColumn.FixedWidth = true;
                warningColumn.OptionsColumn.AllowEdit = false;
                warningColumn.OptionsColumn.AllowSize = false;
                warningColumn.OptionsFilter.AllowFilter = false;
                warningColumn.Visible = false;
                warningColumn.VisibleIndex = 0;
                m_gridView.Columns.Add(warningColumn);

                // add state image grid column for state imgae
                GridColumn stateImageColumn = new GridColumn();
                stateImageColumn.FieldName = StateImageColumnName;
                stateImageColumn.Caption = string.Empty;
                stateImageColumn.Width = 24;
                stateImageColumn.OptionsColumn.FixedWidth = true;
                stateImageColumn.OptionsColumn.AllowEdit = false;
                stateImageColumn.OptionsColumn.AllowSize = false;
                stateImageColumn.OptionsFilter.AllowFilter = false;
                stateImageColumn.Visible = true;
                // Each visible column takes the current column count as its visible index. With
                // the warning column already added, the count is 1, so the state column gets 1,
                // the entity icon 2 and the file name 3; without icon support the file name gets
                // 2.
                stateImageColumn.VisibleIndex = m_gridView.Columns.Count;
                m_gridView.Columns.Add(stateImageColumn);

                // The entity icon grid column exists only when the customizer supports the Icon
                // view option, but its data column is always in the table.
                if (m_lookAndFeelCustomizer.GetSupportedViewOptions().HasFlag(EViewOptions.Icon))
                {
                    // add entity icon image column for entity image
                    GridColumn entityImageColumn = new GridColumn();
                    entityImageColumn.FieldName = SelectImageColumnName;
                    entityImageColumn.Caption = string.Empty;
                    entityImageColumn.Width = 24;
                    entityImageColumn.OptionsColumn.FixedWidth = true;
                    entityImageColumn.OptionsColumn.AllowEdit = false;
                    entityImageColumn.OptionsColumn.AllowSize = false;
                    entityImageColumn.OptionsFilter.AllowFilter = false;
                    // The icon column uses custom sort mode rather than sorting by its cell value.
                    entityImageColumn.SortMode = ColumnSortMode.Custom;
                    entityImageColumn.Visible = true;
                    entityImageColumn.VisibleIndex = m_gridView.Columns.Count;
                    m_gridView.Columns.Add(entityImageColumn);
                }

                // add the file name column
                GridColumn fileNameGridColumn = new GridColumn();
                fileNameGridColumn.FieldName = FileNameColumnName;
                fileNameGridColumn.Caption = FileNameColumnCaption;
                fileNameGridColumn.OptionsColumn.AllowEdit = false;
                fileNameGridColumn.OptionsFilter.AllowFilter = false;
                fileNameGridColumn.Visible = true;
                fileNameGridColumn.VisibleIndex = m_gridView.Columns.Count;
                // The file name takes its starting width from the caller, and MinWidth stops it
                // from shrinking below 50 pixels.
                fileNameGridColumn.Width = primaryColumnWidth;
                fileNameGridColumn.MinWidth = 50;
                m_gridView.Columns.Add(fileNameGridColumn);

                // add the tag column
                GridColumn tagGridColumn = new GridColumn();
                tagGridColumn.FieldName = TagColumnName;
                tagGridColumn.Visible = false;
                // The tag column is bound but never shown, with Visible false and VisibleIndex -1,
                // so handlers can read the EntityTag without the user seeing it.
                tagGridColumn.VisibleIndex = -1;
                m_gridView.Columns.Add(tagGridColumn);

                // Create the extra grid columns
                if (m_extraColumns.Count > 0)
                {
                    // The extra property columns are placed right after the file name column, and
                    // matching data columns are added to the table on the next line so each grid
                    // column has a field to bind to.
                    m_gridView.Columns.AddRange(CreateGridColumns(m_extraColumns, fileNameGridColumn.VisibleIndex + 1));
                    m_gridDataSource.Columns.AddRange(CreateDataColumns(m_extraColumns));

                    // turn off column auto width because we already set the grid columns' widths when we load them
                    m_gridView.OptionsView.ColumnAutoWidth = false;
                }

                // load grid state
                LoadGridState();

                // event handler
                m_gridView.CustomDrawCell += OnGridViewCustomDrawCell;
                // Grouping is customized: groups are ordered by file extension in
                // OnCustomColumnGroup, and OnEndGrouping expands every group once grouping
                // finishes.
                m_gridView.CustomDrawGroupRow += OnCustomDrawGroupRow;
                m_gridView.CustomColumnGroup += OnCustomColumnGroup;
                m_gridView.EndGrouping += OnEndGrouping;
                m_gridView.CellValueChanged += OnGridViewCellValueChanged;
                m_gridView.KeyDown += OnGridViewKeyDown;
                m_gridView.MouseDown += OnGridViewMouseDown;
                m_gridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(OnGridViewShowingEditor);
                m_gridView.FocusedRowChanged += OnGridViewFocusedRowChanged;
                m_gridView.RowCellStyle += OnGridViewRowCellStyle;
                m_gridView.MouseUp += OnGridViewMouseUp;
                m_gridView.CustomDrawColumnHeader += OnGridCustomDrawColumnHeader;
                m_gridView.CustomDrawEmptyForeground += OnCustomDrawEmptyForeground;
                // OnGridViewRowFilter can override the grid's filtering, depending on the isHidden
                // flag.
                m_gridView.CustomRowFilter += OnGridViewRowFilter;
            }

            /// <summary>
            /// custom sort the groups by the file extension
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void OnCustomColumnGroup(object sender, CustomColumnSortEventArgs e)
            {
                // Either row object that is not a DataRowView whose tag cell holds an EntityTag
                // gives a null entity here.
                IEntity entity1 = (e.RowObject1 as DataRowView)?.Row[TagColumnName] is EntityTag tag1 ? tag1.Entity : null;
                IEntity entity2 = (e.RowObject2 as DataRowView)?.Row[TagColumnName] is EntityTag tag2 ? tag2.Entity : null;

                // There may be other gorups, e.g. Part & Drawing
                if (entity1 == null || entity2 == null) return;

                // Groups are compared by the extension of each entity name, without the dot.
                string ext1 = Path.GetFileExtensionWithoutDot(entity1.EntityName);
                string ext2 = Path.GetFileExtensionWithoutDot(entity2.EntityName);

                // The comparison is reversed for an ascending column. For example, with ext1 "ipt"
                // and ext2 "idw", "idw".CompareTo("ipt") is negative, so the "ipt" group comes
                // first.
                e.Result = e.Column.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending ? ext2.CompareTo(ext1) : ext1.CompareTo(ext2);
                // Handled is set only when both entities were found; otherwise the handler returns
                // early and the grid uses its default group comparison.
                e.Handled = true;
            }

            private void OnEndGrouping(object sender, EventArgs e)
            {
                // Every group is expanded after each grouping pass, so no rows start out
                // collapsed.
                m_gridView.ExpandAllGroups();
            }

            private void OnGridViewRowFilter(object sender, RowFilterEventArgs e)
            {
                // For custom grouping collapse and expand
                if (isHidden)
                {
                    // While isHidden is true, every row is forced visible and the grid's own
                    // filter is skipped; when it is false the handler leaves e alone and normal
                    // filtering applies.
                    e.Visible = true;
                    e.Handled = true;
                }
            }

            /// <summary>
            /// prepare the popmenu
            /// </summary>
            /// <param name="parentForm"></param>
            private void InitializeContextMenu(Form parentForm)
            {
                // The bar manager is bound to the parent form, and the popup menus need it to be
                // created and shown.
                m_controller = new BarAndDockingController();
                m_barManager = new BarManager();
                m_barManager.Controller = m_controller;
                m_barManager.Form = parentForm;

                // Both popup menus share the one bar manager; no items are added to the background
                // menu in this method.
                m_listViewPopupMenu = new PopupMenu(m_barManager);
                m_backgroundPopupMenu = new PopupMenu(m_barManager);

                // Five menu items are created, but only Check, Uncheck and Select All are linked
                // into the list menu here.
                m_gridCheckMenuItem = new BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_Check);
                m_gridUncheckMenuItem = new BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_Uncheck);
                m_gridSelectAllMenuItem = new BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_SelectAll);
                m_gridCheckAllMenuItem = new BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_CheckAll);
                m_gridUncheckAllMenuItem = new BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_UncheckAll);

                //add mene item to popmenu
                m_listViewPopupMenu.AddItems(new BarItem[] { m_gridCheckMenuItem, m_gridUncheckMenuItem });
                (m_listViewPopupMenu as BarLinksHolder).AddItem(m_gridSelectAllMenuItem, new LinkPersistInfo(m_gridSelectAllMenuItem, true));

                //registe handler
                m_gridCheckMenuItem.ItemClick += new ItemClickEventHandler(m_gridCheckMenuItem_Click);
                // Each menu item is routed to its own click handler through ItemClick.
                m_gridUncheckMenuItem.ItemClick += new ItemClickEventHandler(m_gridUncheckMenuItem_Click);
                m_gridSelectAllMenuItem.ItemClick += new ItemClickEventHandler(m_gridSelectAllMenuItem_Click);
                m_gridCheckAllMenuItem.ItemClick += new ItemClickEventHandler(m_gridCheckAllMenuItem_Click);
                m_gridUncheckAllMenuItem.ItemClick += new ItemClickEventHandler(m_gridUncheckAllMenuItem_Click);

                // These three items are subscribed through Click rather than ItemClick, and they
                // must already exist when this method runs.
                m_showGridLineMenuItem.Click += m_showGridLineMenuItem_Click;
                m_sortDescendMenuItem.Click += m_sortDescendMenuItem_Click;
                m_sortAscendMenuItem.Click += m_sortAscendMenuItem_Click;
            }

            /// <summary>
            /// handle the event when visible columns changed
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="addedColumns"></param>
            /// <param name="removedColumns"></param>
            private void customizer_VisibleColumnsChanged(BaseDevExpressCustomizer sender, ArrayList addedColumns, ArrayList removedColumns)
            {
                // Any change to the set of visible columns reloads property values for all rows,
                // so newly shown columns get filled.
                LoadPropertyValues();
            }

            public override void LoadPropertyValues()
            {
                // This service maps each grid entity to the explorer object that the property
                // provider works with.
                EntityToExplorerObjectService objectService = CommonApp.Instance.Services.Get<EntityToExplorerObjectService>();
                int index = 0;
                // Rows are walked by visible index from 0 until the handle is no longer valid, so
                // only rows the grid can reach by visible index are collected.
                int rowHandle = m_gridView.GetRowHandle(index);
                List<IExplorerObject> explorerObjects = new List<IExplorerObject>();
                List<DataRow> rows = new List<DataRow>();

                while (m_gridView.IsValidRowHandle(rowHandle))
                {
                    DataRow row = (m_gridView.GetRow(rowHandle) as DataRowView)?.Row;
                    // The handle is advanced before the row is checked, so a row that is skipped
                    // does not stall the loop.
                    rowHandle = m_gridView.GetRowHandle(++index);
                    if (row != null)
                    {
                        EntityTag tag = row[TagColumnName] as EntityTag;
                        if (tag != null)
                        {
                            // rows and explorerObjects are filled in step, one entry each per
                            // tagged row, so they stay the same length and order.
                            rows.Add(row);
                            explorerObjects.Add(objectService.GetExplorerObject(tag.Entity));
                        }
                    }
                }

                List<Connectivity.Request.Foundation.Currency.PropertyDefinition> retrievalProperties = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>();

                GridColumns gridColumns = new GridColumns();
                // The saved state's columns are copied, so adding the preview column below does
                // not change the saved grid state.
                gridColumns.AddRange(customizer.State.Columns); // make a copy
                bool hasPreview = m_gridView.OptionsView.ShowPreview
                                  && !string.IsNullOrEmpty(customizer.State.PreviewColumn);
                // The preview column is added with index -1 only when preview is on and the column
                // is not already in the state.
                if (hasPreview && gridColumns.Find(customizer.State.PreviewColumn) == null)
                {
                    // The preview column needs to be loaded in the information list and not the grid
                    GridColumnData column = new GridColumnData();
                    column.PropertyKey = customizer.State.PreviewColumn;
                    column.Index = -1;
                    gridColumns.Add(column);
                }

                foreach (GridColumnData column in gridColumns)
                {
                    // An index of -1 marks a column that is not shown, and it is skipped unless it
                    // is the preview column. For example, a hidden "Comment" column is fetched
                    // only when it is also the preview column.
                    if (column.Index != -1 || (hasPreview && column.PropertyKey == customizer.State.PreviewColumn))
                    {
                        // Property keys the provider has no definition for are dropped from the
                        // request.
                        Connectivity.Request.Foundation.Currency.PropertyDefinition definition = customizer.PropertyProvider?.Definitions[column.PropertyKey];
                        if (!(definition == null))
                        {
                            retrievalProperties.Add(definition);
                        }
                    }
                }

                PropertyRetrievalValues retrievalValue = new PropertyRetrievalValues();

                PropertyRetrievalArguments retrievalArg = new PropertyRetrievalArguments(explorerObjects.ToArray(), retrievalProperties);

                // All rows and all properties are fetched in one request, not one request per row.
                retrievalValue = customizer.PropertyProvider.ValueProvider.GetPropertyValues(retrievalArg);

                // isHidden is cleared before the values are written, so the row filter goes back
                // to the grid's normal filtering.
                isHidden = false;
                fillProperties(retrievalValue, retrievalProperties, rows);
            }


            protected void fillProperties(PropertyRetrievalValues results, IEnumerable<Connectivity.Request.Foundation.Currency.PropertyDefinition> retrievalProperties, IEnumerable<DataRow> rows)
            {
                // An empty result leaves the grid unchanged: no columns are added and no rows are
                // touched.
                if (results.ExplorerObjects.Count() == 0)
                {
                    return;
                }
                // Locking on this instance keeps two fills from adding columns or writing rows at
                // the same time.
                lock (this)
                {
                    EntityToExplorerObjectService objectService = CommonApp.Instance.Services.Get<EntityToExplorerObjectService>();

                    // Column checks go through the control's current main view, which may be a
                    // different ColumnView than m_gridView.
                    var gridView = m_gridControl.MainView as ColumnView;
                    if (gridView == null)
                        return;

                    // The hidden entity-weight grid column is added only once; it sorts by value
                    // and does not appear in the customization form.
                    if (gridView.Columns.ColumnByFieldName(EntityWeightFieldName) == null)
                    {
                        GridColumn entityWeightColumn = gridView.Columns.AddField(EntityWeightFieldName);
                        entityWeightColumn.OptionsColumn.AllowSort = DefaultBoolean.True;
                        entityWeightColumn.OptionsColumn.ShowInCustomizationForm = false;
                        entityWeightColumn.Visible = false;

                        if (entityWeightColumn.SortMode != ColumnSortMode.Value)
                        {
                            entityWeightColumn.SortMode = ColumnSortMode.Value;
                        }
                    }

                    DataTable dataSource = m_gridControl.DataSource as DataTable;

                    // we need to add the field here to retrieve the entity weight when the grid loads
                    if (!dataSource.Columns.Contains(EntityWeightFieldName))
                    {
                        DataColumn entityWeightColumn = new DataColumn(EntityWeightFieldName, typeof(int));
                        dataSource.Columns.Add(entityWeightColumn);
                    }

                    // add new retrieval column to the grid datasource
                    foreach (Connectivity.Request.Foundation.Currency.PropertyDefinition definition in retrievalProperties)
                    {
                        // A retrieved property gets a data column only the first time it is seen.
                        // The column is typed string when its metadata has an image list and the
                        // property is not a label, because GetRowData turns those values into
                        // image tag strings; otherwise the definition's data type is converted to
                        // a managed type.
                        if (!dataSource.Columns.Contains(definition.SystemName))
                        {
                            Type dataType = typeof(string);
                            ColumnMetaData columnMetaData = customizer.State.ColumnSetupInfo[definition.SystemName] as ColumnMetaData;
                            if (columnMetaData == null || columnMetaData.ExplorerImageList == null || definition.DataType == Connectivity.Request.Foundation.Currency.PropertyDefinition.EDataType.Label)
                            {
                                dataType = FoundationRequestWrapper.ConvertPropertyDefinitionDataTypeToManaged(definition.DataType);
                            }
                            DataColumn dataColumn = new DataColumn(definition.SystemName, dataType);
                            dataSource.Columns.Add(dataColumn);
                        }

                        // A grid column bound by SystemName is added only when the view has none
                        // for that field.
                        if (gridView.Columns.ColumnByFieldName(definition.SystemName) == null)
                        {
                            GridColumn gridColumn = gridView.Columns.AddField(definition.SystemName);
                        }
                    }

                    // BeginDataUpdate holds off grid refreshes during the row writes; the finally
                    // block always calls EndDataUpdate, even after an error.
                    m_gridControl.Update();
                    gridView.BeginDataUpdate();

                    try
                    {
                        DataTable dataSourceTable = m_gridControl.DataSource as DataTable;
                        foreach (DataRow dataRow in rows)
                        {
                            // Rows come from the caller in the order LoadPropertyValues collected
                            // them; rows with no tag or entity are skipped.
                            EntityTag tag = dataRow[TagColumnName] as EntityTag;

                            IEntity entity = tag?.Entity;
                            if (entity != null)
                            {
                                IExplorerObject explorerObject = objectService.GetExplorerObject(entity);
                                // Rows whose explorer object has no values in the result keep
                                // their current cells.
                                if (results.HasValues(explorerObject))
                                {
                                    // disable event fire
                                    dataRow.BeginEdit();

                                    foreach (Connectivity.Request.Foundation.Currency.PropertyDefinition definition in retrievalProperties)
                                    {
                                        GridColumn gridColumn = gridView.Columns[definition.SystemName];

                                        // Label properties whose managed type is byte[] are image
                                        // cells, and they are always given PNG bytes.
                                        if (definition.DataType == Connectivity.Request.Foundation.Currency.PropertyDefinition.EDataType.Label &&
                                            FoundationRequestWrapper.ConvertPropertyDefinitionDataTypeToManaged(definition.DataType) == typeof(byte[]))
                                        {
                                            //  convert the Icon and Image to byte[]
                                            object rowObject = this.GetRowData(explorerObject, definition.SystemName, results.GetValue(explorerObject, definition.SystemName));

                                            // Bytes are stored as they are, an Image is encoded to
                                            // PNG, and anything else, including no value, stores
                                            // the framework's error image as PNG.
                                            if (rowObject is byte[])
                                            {
                                                dataRow[definition.SystemName] = rowObject as byte[];
                                            }
                                            else if (rowObject is Image)
                                            {
                                                Image icon =
                                                    rowObject as Image;
                                                MemoryStream ms = new System.IO.MemoryStream();
                                                icon.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                                dataRow[definition.SystemName] = ms.ToArray();
                                            }
                                            else
                                            {
                                                // there is no value for the image, use the error image instead
                                                Image errorIcon = Explorer.Framework.FrameworkImages.GetImage(Explorer.Framework.FrameworkImages.ImageIds16.ImageError);
                                                MemoryStream ms = new System.IO.MemoryStream();
                                                errorIcon.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                                dataRow[definition.SystemName] = ms.ToArray();
                                            }
                                        }
                                        else
                                        {
                                            // A value is read only when the result has that key
                                            // for this object; otherwise the cell is set to
                                            // DBNull.
                                            object rowData = null;
                                            if (results.GetValueKeys(explorerObject).Contains(definition.SystemName))
                                            {
                                                rowData = this.GetRowData(explorerObject, definition.SystemName, results.GetValue(explorerObject, definition.SystemName));
                                            }

                                            if (rowData == null)
                                            {
                                                rowData = DBNull.Value;
                                            }

                                            // The cell is written only if the row's table has a
                                            // column for the property.
                                            if (dataRow.Table.Columns.Contains(definition.SystemName))
                                            {
                                                dataRow[definition.SystemName] = rowData;
                                            }
                                        }
                                    }

                                    // enabble event fire
                                    dataRow.EndEdit();
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // An exception shows an error dialog and skips the remaining rows, but the
                        // finally block still ends the data update.
                        Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(exception, null);
                    }
                    finally
                    {
                        gridView.EndDataUpdate();

                        // A layout view also needs an explicit Refresh to show the new values;
                        // other views are left as they are.
                        DevExpress.XtraGrid.Views.Layout.LayoutView layoutView = m_gridControl.MainView as DevExpress.XtraGrid.Views.Layout.LayoutView;
                        if (layoutView != null)
                        {
                            layoutView.Refresh();
                        }
                    }
                }
            }

            protected object GetRowData(IExplorerObject explorerObject, string property_key, object data_value)
            {
                // The definition is looked up by property key; it is used only when a value has to
                // be built from its data type.
                object definition = customizer.PropertyProvider?.Definitions[property_key];

                Connectivity.Request.Foundation.Currency.PropertyDefinition propertyDefinition = definition as Connectivity.Request.Foundation.Currency.PropertyDefinition;

                // Column metadata with an image list means the cell shows an image picked by a
                // string tag, so the value is turned into that tag.
                ColumnMetaData columnMetaData = customizer.State.ColumnSetupInfo[property_key] as ColumnMetaData;
                //Check if image list is available
                if (columnMetaData != null && columnMetaData.ExplorerImageList != null)
                {
                    //Check if property value is null
                    if (data_value == null)
                    {
                        //Retrieve typename from entity
                        data_value = ExplorerApp.Application.ExplorerTypeManager[explorerObject.GetType()].Typename;
                    }

                    //Check if data value has valid value
                    if (data_value != null)
                    {
                        // When the value is an ImageInfo, its image is added to the column's list
                        // if missing and the cell holds its Tag; any other value is passed to
                        // CheckTag as a string.
                        ImageInfo imageInfo = data_value as ImageInfo; //If image info returned from typename method then add image
                        if (imageInfo != null)
                        {
                            columnMetaData.ExplorerImageList.AddImageIfMissing(imageInfo.Image, imageInfo.Tag, imageInfo.Description);
                            data_value = imageInfo.Tag;
                        }
                        else
                            columnMetaData.ExplorerImageList.CheckTag(data_value.ToString());
                    }
                    else
                    {
                        // When there is still no value, a default is built from the property's
                        // managed type: an empty string for string, otherwise an instance created
                        // through its constructor by reflection.
                        Type searchType = FoundationRequestWrapper.ConvertPropertyDefinitionDataTypeToManaged(propertyDefinition.DataType);
                        if (searchType == typeof(string))
                        {
                            data_value = string.Empty;
                        }
                        else
                        {
                            data_value = searchType.InvokeMember(null,
                                 System.Reflection.BindingFlags.DeclaredOnly |
                                 System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |
                                 System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.CreateInstance, null, null, null);

                        }

                        columnMetaData.ExplorerImageList.CheckTag(data_value.ToString());
                    }


                    //We end up with strings only
                    data_value = data_value.ToString();
                }

                // Null is replaced by DBNull.Value so it can be stored in a DataRow cell.
                if (data_value != null)
                {
                    return data_value;
                }
                else
                {
                    return DBNull.Value;
                }

            }

            /// <summary>
            /// Handles the MouseUp event of the m_gridView control.
            /// popup the menu while right click mouse button
            /// </summary>
            /// <param name="sender">The source of the event.</param>
            /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
            private void OnGridViewMouseUp(object sender, MouseEventArgs e)
            {
                // Only right-button releases can open a menu.
                if (e.Button == MouseButtons.Right)
                {
                    GridHitInfo info = m_gridView.CalcHitInfo(e.X, e.Y);
                    PopupMenu menu = null;

                    // A click on a cell first focuses that row, so the grid menu acts on the row
                    // under the pointer.
                    if (info.InRowCell)
                    {
                        m_gridView.FocusedRowHandle = info.RowHandle;
                        menu = GetGridContextMenu();
                    }
                    else if (!info.InColumn && info.IsValid && !info.InGroupPanel)
                    {
                        menu = GetBackgroudContextMenu();
                    }

                    if (menu != null)
                    {
                        // When the look and feel is themed, the theme is applied to the bar
                        // controller before showing, so the menu matches the themed look.
                        if (m_lookAndFeelCustomizer.IsThemed)
                        {
                            WinFormsTheme.Instance.ApplyThemeToLookAndFeel(m_controller);
                        }
                        // Grid client coordinates are converted to screen coordinates for the
                        // popup position.
                        menu.ShowPopup(m_barManager, m_gridControl.PointToScreen(new Point(e.X, e.Y)));
                    }
                }
            }

            /// <summary>
            /// change the appearance of the content in grid 
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void OnGridViewRowCellStyle(object sender, RowCellStyleEventArgs e)
            {
                // The invalid row handle has no data row to style.
                if (e.RowHandle == GridControl.InvalidRowHandle)
                    return;

                DataRow dataRow = m_gridView.GetDataRow(e.RowHandle);
                // Rows without an EntityTag keep the grid's default appearance.
                EntityTag tag = dataRow[TagColumnName] as EntityTag;
                if (tag != null)
                {
                    RelationshipGridColumn column = e.Column.Tag as RelationshipGridColumn;
                    // The customizer sets the cell appearance from the entity, whether it is the
                    // focused entity, and the column.
                    m_lookAndFeelCustomizer.CustomizeAppearance(tag.Entity, tag.Entity.Equals(FocusedEntity), e.Appearance, column);

                    // Cloaked entities keep only the customizer's appearance and are never bolded.
                    if (tag.Entity.IsCloaked)
                    {
                        return;
                    }

                    // A value the column reports as changed is drawn bold, and italic is kept. For
                    // example, an italic cell becomes Bold plus Italic.
                    if (column != null && column.FieldName != FileNameColumnName && column.IsColumnValueChanged(tag.Entity, dataRow[column.FieldName]))
                    {
                        FontStyle style = FontStyle.Bold;
                        if (e.Appearance.Font.Italic)
                        {
                            style |= FontStyle.Italic;
                        }

                        e.Appearance.Font = FontUtils.CreateDerivativeFont(e.Appearance.Font, style);
                    }
                }
            }

            /// <summary>
            /// handle the event while the grid view redraw the cell
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void OnGridViewCustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
            {
                // The invalid row handle is left to the grid's default drawing.
                if (e.RowHandle == GridControl.InvalidRowHandle)
                    return;

                DataRow dataRow = m_gridView.GetDataRow(e.RowHandle);
                // The tag is used without a null check in the icon branches below.
                EntityTag tag = dataRow[TagColumnName] as EntityTag;
                Image image = null;
                // The warning column shows the warning image when the customizer has a non-empty
                // tooltip for the entity, and the blank image otherwise.
                if (e.Column.FieldName == WarningIconColumnName)
                {
                    string toolTip = m_lookAndFeelCustomizer.GetToolTip(tag.Entity);
                    if (!StringUtils.IsNullOrEmpty(toolTip))
                    {
                        image = ImageUtils.WarningImage;
                    }
                    else
                    {
                        image = ImageUtils.BlankImage;
                    }
                }
                else if (e.Column.FieldName == SelectImageColumnName)
                {
                    // The entity icon comes only from m_entityIconCache; an entity not in the
                    // cache gets no image, and the cell is drawn by default.
                    if (m_entityIconCache.ContainsKey(tag.Entity))
                    {
                        image = m_entityIconCache[tag.Entity].Image;
                    }
                }
                else if (e.Column.FieldName == StateImageColumnName)
                {
                    // The state column's image is chosen by ImageUtils from the row's tag.
                    image = ImageUtils.GetFileStateImage(tag);
                }

                // Handled is set only when an image was drawn, which stops the grid painting the
                // cell's own value; every other cell is painted normally.
                if (image != null)
                {
                    // ImageUtils fits the image's size into the cell bounds, and the image is
                    // drawn at the resulting rectangle.
                    Rectangle imageBounds = ImageUtils.GetImageBound(e.Bounds, image.Size);
                    e.Graphics.DrawImage(image, imageBounds.Left, imageBounds.Top, imageBounds.Width, imageBounds.Height);
                    e.Handled = true;
                }
            }
        }
        #endregion
    }
}
