/*
 * Fills a DataTable from the data model's list data, with one row per entity that is not cloaked,
 * and lets the user toggle each row's check state by clicking the state-image column, pressing
 * Space, or using the context menus. Each toggle path writes IsChecked on the row's EntityTag and
 * the boolean in the state column, and can mirror the change onto a bound design visualization
 * row. It then collects the changed iteration ids into a dictionary and raises the change event.
 * Last, it recomputes per-entity error flags, kept in m_entityErrorStatus, and whether the warning
 * column is shown. Row validation errors block both toggling and leaving the row.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using Connectivity.Explorer.Document.Properties;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.Events;
using Connectivity.Request.Foundation;
using System.Data;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Explorer.Framework.Util;
using Connectivity.Request.Vault;
using Autodesk.DataManagement.Client.Framework.Forms;
using SkinUtils = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;

namespace Connectivity.Explorer.Document
{
	public partial class FileRelationshipGrid
	{
		private partial class ListView : BaseView
		{
			/// <summary>
			/// Draws an icon into a group row when the grid is grouped by one of the icon columns.
			/// GroupedColumns is indexed by the row's nesting level, so level 0 maps to the
			/// outermost grouping column. The warning column gets the warning image or a blank one,
			/// depending on whether the entity's tooltip text is empty. The select column uses the
			/// cached entity icon only when the entity is in the cache. When no image results, the
			/// grid's default drawing is left untouched.
			/// </summary>
			private void OnCustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
			{
				int groupRowLevel = m_gridView.GetRowLevel(e.RowHandle);
				DataRow row = m_gridView.GetDataRow(e.RowHandle);

				GridColumn column = m_gridView.GroupedColumns[groupRowLevel];
				if (column == null)
				{
					return;
				}

				EntityTag tag = row[TagColumnName] as EntityTag;
				Image image = null;
				if (column.FieldName == WarningIconColumnName)
				{
					string errorString = m_lookAndFeelCustomizer.GetToolTip(tag.Entity);
					if (!StringUtils.IsNullOrEmpty(errorString))
					{
						image = ImageUtils.WarningImage;
					}
					else
					{
						image = ImageUtils.BlankImage;
					}
				}
				else if (column.FieldName == SelectImageColumnName)
				{
					if (m_entityIconCache.ContainsKey(tag.Entity))
					{
						image = m_entityIconCache[tag.Entity].Image;
					}
				}
				else if (column.FieldName == StateImageColumnName)
				{
					image = ImageUtils.GetFileStateImage(tag);
				}

				if (image == null)
				{
					return;
				}
				GridGroupRowInfo info = e.Info as GridGroupRowInfo;

				// ['1]-test[/']\r\n['2]-test2\r\n  
				// remove the brackets as in above string and leave only the test and test2
				info.GroupText = System.Text.RegularExpressions.Regex.Replace(info.GroupText, @".*?\]", string.Empty).Trim(); 

				// The position is measured against the stripped group text, so the icon is placed
				// relative to the text that is actually painted within the button bounds.
				Point location = ImageUtils.GetImagePosition(
					info.Graphics, info.Appearance.Font, 
					info.GroupText, info.ButtonBounds, 
					image.Size);
				// Default drawing runs first so the icon lands on top of it; setting Handled
				// afterwards keeps the grid from painting the row a second time.
				e.DefaultDraw();
				info.Graphics.DrawImage(image, location.X, location.Y, image.Width, image.Height);

				e.Handled = true;
			}

			/// <summary>
			/// Any row error anywhere in the table blocks toggling. Only a left click inside a cell
			/// of the state-image column flips the check state.
			/// </summary>
			private void OnGridViewMouseDown(object sender, MouseEventArgs e)
			{
				// enable/disable check box based on error status
				DataRow[] rowsInError = m_gridDataSource.GetErrors();
				if (rowsInError != null && rowsInError.Length > 0)
				{
					return; // bad value entered
				}
				GridHitInfo hitInfo = m_gridView.CalcHitInfo(e.X, e.Y);
				if (e.Button == MouseButtons.Left && 
					hitInfo.Column != null && hitInfo.Column.FieldName == StateImageColumnName && hitInfo.InRowCell)
				{
					Dictionary<long, bool> updatedFiles = new Dictionary<long, bool>();
					SetGridViewNodeCheckState(hitInfo.RowHandle, updatedFiles);
					RaiseEntityCheckStateChangedEvent(updatedFiles);
					// Row handles follow the current sort and grouping, so they are mapped to a
					// data-source index before indexing Rows directly.
					int dataSourceIndex = m_gridView.GetDataSourceRowIndex(hitInfo.RowHandle);
					UpdateFileErrorStates(m_gridDataSource.Rows[dataSourceIndex]);
					SetWarningColumnVisibility();
				}
			}

			/// <summary>
			/// The Space-key counterpart of the mouse toggle; it acts on the focused row and is
			/// skipped when there is none.
			/// </summary>
			private void OnGridViewKeyDown(object sender, KeyEventArgs e)
			{
				if (m_gridView.FocusedRowHandle == GridControl.InvalidRowHandle)
				{
					return;
				}

				// enable/disable check box based on error status
				DataRow[] rowsInError = m_gridDataSource.GetErrors();
				if (rowsInError != null && rowsInError.Length > 0)
				{
					return; // bad value entered
				}

				if (e.KeyData == Keys.Space)
				{
					Dictionary<long, bool> updatedFiles = new Dictionary<long, bool>();
					SetGridViewNodeCheckState(m_gridView.FocusedRowHandle, updatedFiles);
					RaiseEntityCheckStateChangedEvent(updatedFiles);
					int dataSourceIndex = m_gridView.GetDataSourceRowIndex(m_gridView.FocusedRowHandle);
					UpdateFileErrorStates(m_gridDataSource.Rows[dataSourceIndex]);
					SetWarningColumnVisibility();
				}
			}

			/// <summary>
			/// Columns without a RelationshipGridColumn tag, and the file name column, are never
			/// cancelled here. Every other column asks its definition whether this row's entity may
			/// be edited.
			/// </summary>
			private void OnGridViewShowingEditor(object sender, CancelEventArgs e)
			{
				if (m_gridView.FocusedRowHandle == GridControl.InvalidRowHandle)
				{
					return;
				}

				DataRow row = m_gridView.GetDataRow(m_gridView.FocusedRowHandle);
				EntityTag tag = row[TagColumnName] as EntityTag;
				RelationshipGridColumn relationshipGridColumn = m_gridView.FocusedColumn.Tag as RelationshipGridColumn;

				if (relationshipGridColumn != null && relationshipGridColumn.FieldName != FileNameColumnName)
					e.Cancel = !relationshipGridColumn.IsColumnEditable(tag.Entity);
			}

			/// <summary>
			/// Validates an edited cell through its column definition. All existing errors on the
			/// row are cleared first, so a corrected value also clears earlier messages. For the
			/// file name column or an untagged column, isValidated stays false while both the value
			/// and the message stay null, so neither branch below runs.
			/// </summary>
			private void OnGridViewCellValueChanged(object sender, CellValueChangedEventArgs e)
			{
				if (e.RowHandle == GridControl.InvalidRowHandle)
				{
					return;
				}

				DataRow row = m_gridView.GetDataRow(e.RowHandle);
				EntityTag tag = row[TagColumnName] as EntityTag;
				if (tag != null)
				{
					row.ClearErrors();

					object newValue = e.Value;
					object newValidatedValue = null;
					string msg = null;
					bool isValidated = false;
					RelationshipGridColumn relationshipGridColumn = e.Column.Tag as RelationshipGridColumn;
					if (relationshipGridColumn != null && relationshipGridColumn.FieldName != FileNameColumnName)
					{
						isValidated = relationshipGridColumn.ValidateNewValue(tag.Entity, newValue, out newValidatedValue, out msg);
					}
					if (!isValidated)
					{
						// A rejected value that the definition can coerce is replaced by the
						// corrected value. Otherwise a non-empty message becomes a column error,
						// which then blocks focus changes and check toggles.
						if (newValidatedValue != null)
						{
							row[relationshipGridColumn.FieldName] = newValidatedValue;
						}
						else if (!StringUtils.IsNullOrEmpty(msg))
						{
							row.SetColumnError(relationshipGridColumn.FieldName, msg);
						}
					}
				}
			}

			/// <summary>
			/// Keeps focus on a row that still carries validation errors by restoring the previous
			/// handle.
			/// </summary>
			private void OnGridViewFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
			{
				DataRow prevFocusedDataRow = m_gridView.GetDataRow(e.PrevFocusedRowHandle);
				if (prevFocusedDataRow != null && prevFocusedDataRow.HasErrors)
				{
					// stop the focus change, since the prev value was bad
					m_gridView.FocusedRowHandle = e.PrevFocusedRowHandle;
					return;
				}
			}

			/// <summary>
			/// Replaces the header caption of icon columns with a centered image. The warning,
			/// select and state columns use fixed framework images. Any other column gets an image
			/// only when its field name matches a property definition from the customizer's
			/// property provider.
			/// </summary>
			private void OnGridCustomDrawColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs e)
			{
				if (e.Column == null)
				{
					return;
				}
				try
				{
					Image image = null;
					switch (e.Column.FieldName)
					{
					case WarningIconColumnName:
						image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.Alert16x16);
						break;
					case SelectImageColumnName:
						image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.CheckBoxUnchecked16x16);
						break;
					case StateImageColumnName:
						image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.FileOperation);
						break;
					default:
						if (customizer.PropertyProvider?.Definitions[e.Column.FieldName] is Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
						{
							image = customizer.PropertyProvider.ValueProvider.GetPropertyHeaderImage(propDef);
						}
						break;
					}

					// Headers are only painted this way for columns that are visible or grouped,
					// since VisibleIndex is -1 for hidden columns.
					if (image != null)
						if (e.Column.VisibleIndex != -1 || e.Column.GroupIndex >= 0)
						{
							e.Painter.DrawObject(e.Info);
							FrameworkUtils.DrawCenteredImage(e.Graphics, e.Bounds, image, false);

							// The caption is switched off so its text does not appear beside the
							// drawn image.
							if (e.Column.OptionsColumn.ShowCaption)
								e.Column.OptionsColumn.ShowCaption = false;

							e.Handled = true;
						}

				}
				catch (Exception)
				{
					// A drawing failure is swallowed and marked handled, rather than propagating
					// out of the paint event.
					e.Handled = true;
				}
			}

			/// <summary>
			/// Centers the empty-grid message horizontally, 5 pixels below the top, wrapping at the
			/// bounds width. For example, with bounds left 0 and width 400 and a measured width of
			/// 199 (plus 1 gives 200), x = 0 + (400 - 200) / 2 = 100.
			/// </summary>
			private void OnCustomDrawEmptyForeground(object sender, DevExpress.XtraGrid.Views.Base.CustomDrawEventArgs e)
			{
				Font drawFont = e.Appearance.Font;
				Size strSize = e.Graphics.MeasureString(EmptyGridMessage, drawFont, e.Bounds.Width).ToSize();
				strSize.Width += 1;	 // Just to be sure-fire, add in 1. Bounds calculated looked sharp! <TM>
				int x = e.Bounds.Left + (e.Bounds.Width - strSize.Width) / 2;
				int y = e.Bounds.Top + 5;
				Rectangle drawBounds = new Rectangle(new Point(x, y), strSize);
				e.Graphics.DrawString(EmptyGridMessage,
					drawFont, SkinUtils.ThemeState.TextColorBrush, drawBounds);
				e.Handled = true;
			}

			/// <summary>
			/// The target column arrives through the menu item's Tag, which GetColumnContextMenu
			/// sets before the menu is shown.
			/// </summary>
			private void m_sortAscendMenuItem_Click(Object sender, EventArgs e)
			{
				if (!(sender is ToolStripMenuItem))
				{
					return;
				}
				ToolStripMenuItem item = (ToolStripMenuItem)sender;
				((GridColumn)item.Tag).SortOrder = ColumnSortOrder.Ascending;
			}

			private void m_sortDescendMenuItem_Click(Object sender, EventArgs e)
			{
				if (!(sender is ToolStripMenuItem))
				{
					return;
				}
				ToolStripMenuItem item = (ToolStripMenuItem)sender;
				((GridColumn)item.Tag).SortOrder = ColumnSortOrder.Descending;
			}

			private void m_showGridLineMenuItem_Click(object sender, EventArgs e)
			{
				// Each line kind flips on its own: False becomes True, and both True and Default
				// become False, since Default counts as shown.
				m_gridView.OptionsView.ShowHorizontalLines = m_gridView.OptionsView.ShowHorizontalLines != DefaultBoolean.False ? DefaultBoolean.False : DefaultBoolean.True;
				m_gridView.OptionsView.ShowVerticalLines = m_gridView.OptionsView.ShowVerticalLines != DefaultBoolean.False ? DefaultBoolean.False : DefaultBoolean.True;
			}

			private void m_gridCheckMenuItem_Click(object sender, ItemClickEventArgs e)
			{
				CheckGridSelectedRows(true);
			}

			private void m_gridUncheckMenuItem_Click(object sender, ItemClickEventArgs e)
			{
				CheckGridSelectedRows(false);
			}

			private void m_gridCheckAllMenuItem_Click(object sender, ItemClickEventArgs e)
			{
				CheckGridAllRows(true);
			}

			private void m_gridUncheckAllMenuItem_Click(object sender, ItemClickEventArgs e)
			{
				CheckGridAllRows(false);
			}

			private void m_gridSelectAllMenuItem_Click(object sender, ItemClickEventArgs e)
			{
				m_gridView.SelectAll();
			}

			/// <summary>
			/// Builds one grid column per definition and assigns consecutive visible indexes. For
			/// example, three definitions with nextVisibleIndex 5 get indexes 5, 6 and 7. The
			/// definition is kept in Tag, where ShowingEditor and CellValueChanged read it back.
			/// </summary>
			private DevExpress.XtraGrid.Columns.GridColumn[] CreateGridColumns(List<RelationshipGridColumn> extraColumnDefs, int nextVisibleIndex)
			{
				List<DevExpress.XtraGrid.Columns.GridColumn> extraColumns = new List<DevExpress.XtraGrid.Columns.GridColumn>();
				foreach (RelationshipGridColumn columnDef in extraColumnDefs)
				{
					DevExpress.XtraGrid.Columns.GridColumn extraColumn = new DevExpress.XtraGrid.Columns.GridColumn();
					extraColumn.Caption = columnDef.Caption;
					extraColumn.FieldName = columnDef.FieldName;
					extraColumn.Width = columnDef.Width;
					extraColumn.MinWidth = columnDef.MinWidth;
					extraColumn.ColumnEdit = columnDef.ColumnEditor;
					extraColumn.AppearanceCell.TextOptions.HAlignment = columnDef.TextAlignment;
					extraColumn.AppearanceCell.Options.UseTextOptions = true;
					extraColumn.AppearanceHeader.TextOptions.HAlignment = columnDef.TextAlignment;
					extraColumn.AppearanceHeader.Options.UseTextOptions = true;
					extraColumn.VisibleIndex = nextVisibleIndex++;
					extraColumn.Visible = true;
					extraColumn.OptionsFilter.AllowFilter = false;
					extraColumn.Tag = columnDef;
					// A column with a header image is fixed width, cannot be resized and cannot be
					// grouped. Its image is registered in m_imageInfoList under the field name.
					if (columnDef.ColumnHeaderImage != null)
					{
						extraColumn.ImageIndex = m_imageInfoList.GetImageIndex(new ImageInfo(extraColumn.FieldName, columnDef.ColumnHeaderImage));
						extraColumn.ImageAlignment = StringAlignment.Center;
						extraColumn.OptionsColumn.FixedWidth = true;
						extraColumn.OptionsColumn.AllowSize = false;
						extraColumn.OptionsColumn.AllowGroup = DefaultBoolean.False;
					}

					extraColumns.Add(extraColumn);
				}

				DevExpress.XtraGrid.Columns.GridColumn[] returnValue = new DevExpress.XtraGrid.Columns.GridColumn[extraColumns.Count];
				extraColumns.CopyTo(returnValue);
				return returnValue;
			}

			/// <summary>
			/// An entity counts as in error only when its tooltip text is non-empty and it is
			/// checked. An unchecked file with a message is recorded as not in error. The status
			/// map and the row's warning-column flag are always written together.
			/// </summary>
			private void UpdateFileErrorStates(DataRow row)
			{
				EntityTag tag = row[TagColumnName] as EntityTag;
				string errorString = m_lookAndFeelCustomizer.GetToolTip(tag.Entity);
				if (!StringUtils.IsNullOrEmpty(errorString) && tag.IsChecked)
				{
					// check box is enabled and has error message
					SetEntityErrorStatus(tag.Entity.EntityIterationId, true);
					row[WarningIconColumnName] = true;
				}
				else
				{
					SetEntityErrorStatus(tag.Entity.EntityIterationId, false);
					row[WarningIconColumnName] = false;
				}
			}

			/// <summary>
			/// Shows the warning column at index 0 while any entity is in error and hides it with
			/// index -1 otherwise. The customizer's fixed-column entry is updated as well, so a
			/// later customizer.Apply keeps the same layout. First requires that entry to exist.
			/// The data source is refreshed only when visibility actually changes.
			/// </summary>
			private void SetWarningColumnVisibility()
			{
				bool hasError = HasFileError;
				if (hasError && !m_gridView.Columns[WarningIconColumnName].Visible)
				{
					m_gridView.Columns[WarningIconColumnName].Visible = true;
					m_gridView.Columns[WarningIconColumnName].VisibleIndex = 0;
					customizer.FixedColumnsVisibleIndexes.First(x => x.FieldName.Equals(WarningIconColumnName)).VisibleIndex = 0; // make warningIcon visible
					m_gridControl.RefreshDataSource();
				}
				else if (!hasError && m_gridView.Columns[WarningIconColumnName].Visible)
				{
					m_gridView.Columns[WarningIconColumnName].Visible = false;
					m_gridView.Columns[WarningIconColumnName].VisibleIndex = -1;
					customizer.FixedColumnsVisibleIndexes.First(x => x.FieldName.Equals(WarningIconColumnName)).VisibleIndex = -1; // make the warning column hidden
					m_gridControl.RefreshDataSource();
				}
			}

			/// <summary>
			/// Creates table columns whose names and types match the definitions, so each grid
			/// column built from the same definitions binds by field name.
			/// </summary>
			private DataColumn[] CreateDataColumns(List<RelationshipGridColumn> extraColumnDefs)
			{
				List<DataColumn> extraColumns = new List<DataColumn>();
				foreach (RelationshipGridColumn columnDef in extraColumnDefs)
				{
					DataColumn extraColumn = new DataColumn();
					extraColumn.ColumnName = columnDef.FieldName;
					extraColumn.DataType = columnDef.DataType;
					extraColumns.Add(extraColumn);
				}

				DataColumn[] returnValue = new DataColumn[extraColumns.Count];
				extraColumns.CopyTo(returnValue);
				return returnValue;
			}

			/// <summary>
			/// Returns the text after the last dot. For example, "a.tar.gz" gives "gz", while
			/// "name." and names with no dot give an empty string.
			/// </summary>
			private string GetFileExtension(string fullName)
			{
				if (!StringUtils.IsNullOrEmpty(fullName))
				{
					int index = fullName.LastIndexOf('.');
					if (index != -1)
					{
						return fullName.Substring(index + 1);
					}
				}
				return string.Empty;
			}

			/// <summary>
			/// Toggles one row unless its entity is locked. The new state is the negation of the
			/// state-image column, so that column must hold a bool. The tag is updated through the
			/// data-source index, because the handle refers to the view's ordering.
			/// </summary>
			private void SetGridViewNodeCheckState(int focusedRowHandle, Dictionary<long, bool> changedStates)
			{
				DataRow row = m_gridView.GetDataRow(focusedRowHandle);
				if ((row[TagColumnName] as EntityTag).IsLocked)
				{
					return;
				}

				// BeginSort and EndSort bracket the changes, so the view re-sorts once after both
				// the row and any bound visualization row are updated.
				m_gridView.BeginSort(); // start batch change
				bool newCheckState = !(bool)row[StateImageColumnName];
				EntityTag tag = row[TagColumnName] as EntityTag;
				int dataSourceIndex = m_gridView.GetDataSourceRowIndex(focusedRowHandle);
				(m_gridDataSource.Rows[dataSourceIndex][TagColumnName] as EntityTag).IsChecked = newCheckState;
				m_gridDataSource.Rows[dataSourceIndex][StateImageColumnName] = newCheckState;
				if (BindDesignVisualizationFilesToParent)
				{
					BindDesignVisualizationFile(tag.Entity.EntityName, newCheckState, changedStates);
				}
				m_gridControl.RefreshDataSource();
				m_gridView.EndSort();
				// This is recorded after the bound visualization file, so the toggled file comes
				// after its partner in the dictionary; a visualization file binds itself, so its
				// id may already be recorded.
				changedStates[tag.Entity.EntityIterationId] = newCheckState;
			}

			/// <summary>
			/// Checks or unchecks the file which is the parent of the visualization file
			/// </summary>
			/// <param name="parentName"></param>
			/// <param name="checkedState"></param>
			private void BindDesignVisualizationFile(string parentName, bool checkedState, Dictionary<long, bool> updatedFiles)
			{
				// Scans every row and applies the state to the first design visualization row
				// bound to the named parent, then stops. So each call changes at most one row. A
				// null dictionary updates the row without recording it.
				foreach (DataRow row in m_gridDataSource.Rows)
				{
					EntityTag tag = (row[TagColumnName] as EntityTag);
					if (tag != null)
					{
						IEntity file = tag.Entity;
						if (m_lookAndFeelCustomizer.IsDesignVisualization(file) && FilesAreBound(parentName, file.EntityName))
						{
							tag.IsChecked = checkedState;
							row[StateImageColumnName] = checkedState;
							if (updatedFiles != null)
							{
								// The id may be recorded already, for instance when a selection
								// holds both a parent and its bound visualization file and both
								// are processed.
								updatedFiles[file.EntityIterationId] = checkedState;
							}
							break;
						}
					}
				}
			}

			/// <summary>
			/// Negative handles, which are group rows, are filtered out. The null check only
			/// catches a null array from GetSelectedRows; an empty selection proceeds with an empty
			/// dictionary.
			/// </summary>
			private void CheckGridSelectedRows(bool checkState)
			{
				IEnumerable<int> selectedRows = m_gridView.GetSelectedRows()?.Where(x => x >= 0);
				if (selectedRows == null)
				{
					return; // nothing was selected
				}

				Dictionary<long, bool> updatedFiles = new Dictionary<long, bool>();
				// Batching the data update means the view repaints once, after all selected rows
				// and their bound partners have changed.
				m_gridView.BeginDataUpdate();
				try
				{
					foreach (int selectedRow in selectedRows)
					{
						DataRow row = m_gridView.GetDataRow(selectedRow);
						EntityTag tag = row[TagColumnName] as EntityTag;
						if (!tag.IsLocked)
						{
							IEntity file = tag.Entity;
							int dataSourceIndex = m_gridView.GetDataSourceRowIndex(selectedRow);
							(m_gridDataSource.Rows[dataSourceIndex][TagColumnName] as EntityTag).IsChecked = checkState;
							m_gridDataSource.Rows[dataSourceIndex][StateImageColumnName] = checkState;
							updatedFiles[file.EntityIterationId] = checkState;
							if (BindDesignVisualizationFilesToParent)
							{
								BindDesignVisualizationFile(file.EntityName, checkState, updatedFiles);
							}
						}
					}
				}
				finally
				{
					m_gridView.EndDataUpdate();
				}

				// The event is raised after the batch closes, and error states are recomputed
				// afterwards, so they reflect the new check states.
				RaiseEntityCheckStateChangedEvent(updatedFiles);
				foreach (int selectedRow in selectedRows)
				{
					int dataSourceIndex = m_gridView.GetDataSourceRowIndex(selectedRow);
					UpdateFileErrorStates(m_gridDataSource.Rows[dataSourceIndex]);
				}
				SetWarningColumnVisibility();
			}

			/// <summary>
			/// Works directly on the table rows, so no handle-to-index mapping is needed. Locked
			/// entities keep their state, and every row's error state is recomputed at the end.
			/// </summary>
			private void CheckGridAllRows(bool checkState)
			{
				Dictionary<long, bool> updatedFiles = new Dictionary<long, bool>();
				foreach (DataRow row in m_gridDataSource.Rows)
				{
					EntityTag tag = row[TagColumnName] as EntityTag;
					if (!tag.IsLocked)
					{
						IEntity file = tag.Entity;
						(row[TagColumnName] as EntityTag).IsChecked = checkState;
						row[StateImageColumnName] = checkState;
						updatedFiles[file.EntityIterationId] = checkState;
						if (BindDesignVisualizationFilesToParent)
						{
							BindDesignVisualizationFile(file.EntityName, checkState, updatedFiles);
						}
					}
				}
				m_gridControl.RefreshDataSource();

				RaiseEntityCheckStateChangedEvent(updatedFiles);
				foreach (DataRow row in m_gridDataSource.Rows)
				{
					UpdateFileErrorStates(row);
				}
				SetWarningColumnVisibility();
			}

			/// <summary>
			/// Re-reads each extra column's value from the row's entity; rows without a tag are
			/// left unchanged.
			/// </summary>
			private void RefreshDataRow(DataRow row)
			{
				EntityTag tag = row[TagColumnName] as EntityTag;
				if (tag != null)
				{
					foreach (RelationshipGridColumn columnDef in m_extraColumns)
					{
						row[columnDef.FieldName] = columnDef.GetColumnValue(tag.Entity);
					}
				}
			}

			/// <summary>
			/// True as soon as any stored status is true; an empty map yields false.
			/// </summary>
			private bool HasFileError
			{
				get
				{
					foreach (bool isInError in m_entityErrorStatus.Values)
					{
						if (isInError)
						{
							return true;
						}
					}
					return false;
				}
			}

			private void ClearEntityErrorStatus()
			{
				m_entityErrorStatus.Clear();
			}

			private void SetEntityErrorStatus(long entityID, bool errorStatus)
			{
				m_entityErrorStatus[entityID] = errorStatus;
			}

			/// <summary>
			/// Both sort items remember the clicked column. The grid-line checkmark reflects only
			/// the horizontal-line setting, which the toggle keeps in step with the vertical one.
			/// </summary>
			private ContextMenuStrip GetColumnContextMenu(DevExpress.XtraGrid.Columns.GridColumn column)
			{
				m_sortAscendMenuItem.Tag = column;
				m_sortDescendMenuItem.Tag = column;
				m_showGridLineMenuItem.Checked = (m_gridView.OptionsView.ShowHorizontalLines != DefaultBoolean.False);

				return m_columnContextMenuStrip;
			}

			/// <summary>
			/// With several rows selected, Check is enabled if any row is unchecked and Uncheck if
			/// any row is checked; the loop stops once both are found, and locks are not consulted.
			/// With one row, a lock disables both items. This path indexes selectedRows[0], so it
			/// expects at least one selected row.
			/// </summary>
			private DevExpress.XtraBars.PopupMenu GetGridContextMenu()
			{
				if (!ShowContextMenu)
				{
					return null;
				}

				int[] selectedRows = m_gridView.GetSelectedRows();
				if (selectedRows.Length > 1)
				{
					bool hasUncheckedFile = false;
					bool hasCheckedFile = false;
					foreach (int row in selectedRows)
					{
						DataRow aRow = m_gridView.GetDataRow(row);
						EntityTag tag = aRow[TagColumnName] as EntityTag;
						if (tag.IsChecked)
						{
							hasCheckedFile = true;
						}
						else
						{
							hasUncheckedFile = true;
						}

						if (hasCheckedFile && hasUncheckedFile)
						{
							break;
						}

					}
					m_gridCheckMenuItem.Enabled = hasUncheckedFile;
					m_gridUncheckMenuItem.Enabled = hasCheckedFile;
				}
				else
				{
					DataRow selectedRow = m_gridView.GetDataRow(selectedRows[0]);
					EntityTag tag = selectedRow[TagColumnName] as EntityTag;
					m_gridCheckMenuItem.Enabled = (!tag.IsLocked && !tag.IsChecked);
					m_gridUncheckMenuItem.Enabled = (!tag.IsLocked && tag.IsChecked);
				}
				// Select All is offered only while fewer rows are selected than the view shows.
				m_gridSelectAllMenuItem.Enabled = (selectedRows.Length < m_gridView.RowCount);
				return m_listViewPopupMenu;
			}

			private DevExpress.XtraBars.PopupMenu GetBackgroudContextMenu()
			{
				if (!ShowContextMenu)
				{
					return null;
				}

				// The links are rebuilt on every call, so the menu holds exactly these two items.
				m_backgroundPopupMenu.ItemLinks.Clear();
				m_backgroundPopupMenu.AddItems(new BarItem[] { m_gridCheckAllMenuItem, m_gridUncheckAllMenuItem });
				UpdateCheckAllUncheckAllMenuItemState();
				return m_backgroundPopupMenu;
			}

			/// <summary>
			/// On an empty table both flags stay true, so both menu items are disabled.
			/// </summary>
			private void UpdateCheckAllUncheckAllMenuItemState()
			{
				bool allUnchecked = true;
				bool allChecked = true;
				foreach (DataRow row in m_gridDataSource.Rows)
				{
					bool isChecked = (bool)row[StateImageColumnName];
					if (allUnchecked && isChecked)
					{
						allUnchecked = false;
					}
					if (allChecked && !isChecked)
					{
						allChecked = false;
					}
				}
				m_gridCheckAllMenuItem.Enabled = !allChecked;
				m_gridUncheckAllMenuItem.Enabled = !allUnchecked;
			}

			/// <summary>
			/// Rebuilds all rows from the data model's list data. Error statuses are cleared first
			/// so that only entities still listed are counted. Cloaked entities get no row and are
			/// not passed to the icon preload.
			/// </summary>
			public override void BuildView()
			{
				List<VaultHierarchyTreeNode> fileInfos = m_gridDataModel.ListViewData;
				m_gridView.BeginUpdate();

				//Disable Data Updates while loading data
				m_gridDataSource.BeginLoadData();
				try
				{
					m_gridDataSource.Rows.Clear();
					ClearEntityErrorStatus();

					List<IEntity> entityInfos = new List<IEntity>();
					for (int i = 0; i < fileInfos.Count; i++)
					{
						VaultHierarchyTreeNode fileInfo = fileInfos[i];

						//Do not add cloaked files to the grid
						if (fileInfo.Entity.IsCloaked)
						{
							continue;
						}

						entityInfos.Add(fileInfo.Entity);

						DataRow fileRow = m_gridDataSource.NewRow();
						fileRow[FileNameColumnName] = fileInfo.Name;
						foreach (RelationshipGridColumn columnDef in m_extraColumns)
						{
							fileRow[columnDef.FieldName] = columnDef.GetColumnValue(fileInfo.Entity);
						}

						EntityTag fileTag = m_gridDataModel.GetFileTag(fileInfo.Entity);
						fileRow[StateImageColumnName] = fileTag.IsChecked;
						fileRow[TagColumnName] = fileTag;
						// Error state is computed before the row is attached to the table, so the
						// warning flag is already in place when the row is added.
						UpdateFileErrorStates(fileRow);
						m_gridDataSource.Rows.Add(fileRow);
					}
					PreLoadIcons(entityInfos);
				}
				finally
				{
					isHidden = true;
					m_gridDataSource.EndLoadData();
					m_gridView.EndUpdate();
				}

				// After loading, the first row is focused and selected. The warning column is then
				// adjusted before customizer.Apply runs, so the customizer sees the updated
				// fixed-column index.
				m_gridControl.RefreshDataSource();
				m_gridView.FocusedRowHandle = 0;
				m_gridView.SelectRow(m_gridView.FocusedRowHandle);
				SetWarningColumnVisibility();

				customizer.Apply();
			}

			/// <summary>
			/// Empties the bound table's rows when the data source is a DataTable, then refreshes
			/// inside a single update block.
			/// </summary>
			public override void ClearView()
			{
				m_gridView.BeginUpdate();
				DataTable oData = m_gridControl.DataSource as DataTable;
				if (oData != null)
				{
					oData.Rows.Clear();
				}
				m_gridView.RefreshData();
				m_gridView.EndUpdate();
			}
		}
	}
}
