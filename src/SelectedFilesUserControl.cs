/*
 * Implements a wizard page that lists, in a grid, the files chosen for property editing, backed by
 * the EditPropertiesDataModel taken from the wizard. The add button opens a vault file picker
 * starting at the navigation pane's selected folder or the root folder. The picked files go to the
 * data model, and a restrictions dialog reports any the model rejected. The remove button deletes
 * the selected rows' files from the model. After each change RefreshPagePanel rebuilds the grid
 * source from the model's TableRows keys as PropEditFileList rows. It also enables Next only while
 * at least one file remains. Pressing Next relabels the wizard's Next button as Finish and enables
 * Back.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo ;

using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for SelectedFilesUserControl.
	/// </summary>
	public class SelectedFilesUserControl : System.Windows.Forms.UserControl, WizardDialog.IPage
	{
		private System.Windows.Forms.Label m_welcomeLabel;
		private System.Windows.Forms.Label m_addFilesLabel;
		private System.Windows.Forms.Button m_addFilesButton;
		private System.Windows.Forms.Button m_moveFilesButton;
		private System.Windows.Forms.Label m_nextLabel;
		private System.ComponentModel.Container components = null;

		private DevExpress.XtraGrid.GridControl m_filesGridControl;
		private DevExpress.XtraGrid.Views.Grid.GridView m_filesGridView;
		private DevExpress.XtraGrid.Columns.GridColumn m_fileNameGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn m_VaultFolderGridColumn;
		private Font m_boldFont = null;
		private EditPropertiesDataModel m_editDataModel = null;

		/// <summary>
		/// This initializer's dialog is replaced by the constructor's argument before any use.
		/// </summary>
		private WizardDialog m_wizard = new WizardDialog();
		
		public SelectedFilesUserControl(WizardDialog wizard)
		{
			m_wizard = wizard;
			// Null when the wizard's model is not an EditPropertiesDataModel; the load and add
			// handlers then do nothing.
			m_editDataModel = wizard.DataModel as EditPropertiesDataModel;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			System.Drawing.Font iconFont = Connectivity.Common.SystemFonts.IconTitleFont;
			m_boldFont = new System.Drawing.Font( iconFont, iconFont.Style | System.Drawing.FontStyle.Bold );
			m_welcomeLabel.Font = m_boldFont;					

			this.m_filesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			// These field names must match the PropEditFileList property names, because the grid
			// binds columns to row properties by name.
			this.m_fileNameGridColumn.FieldName = "FileName";
			this.m_VaultFolderGridColumn.FieldName = "FileFolder";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectedFilesUserControl));
			this.m_welcomeLabel = new System.Windows.Forms.Label();
			this.m_addFilesLabel = new System.Windows.Forms.Label();
			this.m_addFilesButton = new System.Windows.Forms.Button();
			this.m_moveFilesButton = new System.Windows.Forms.Button();
			this.m_nextLabel = new System.Windows.Forms.Label();
			this.m_filesGridControl = new DevExpress.XtraGrid.GridControl();
			this.m_filesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.m_fileNameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.m_VaultFolderGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			((System.ComponentModel.ISupportInitialize)(this.m_filesGridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_filesGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// m_welcomeLabel
			// 
			resources.ApplyResources(this.m_welcomeLabel, "m_welcomeLabel");
			this.m_welcomeLabel.Name = "m_welcomeLabel";
			// 
			// m_addFilesLabel
			// 
			resources.ApplyResources(this.m_addFilesLabel, "m_addFilesLabel");
			this.m_addFilesLabel.Name = "m_addFilesLabel";
			// 
			// m_addFilesButton
			// 
			resources.ApplyResources(this.m_addFilesButton, "m_addFilesButton");
			this.m_addFilesButton.Name = "m_addFilesButton";
			this.m_addFilesButton.Click += new System.EventHandler(this.m_addFilesButton_Click);
			// 
			// m_moveFilesButton
			// 
			resources.ApplyResources(this.m_moveFilesButton, "m_moveFilesButton");
			this.m_moveFilesButton.Name = "m_moveFilesButton";
			this.m_moveFilesButton.Click += new System.EventHandler(this.m_moveFilesButton_Click);
			// 
			// m_nextLabel
			// 
			resources.ApplyResources(this.m_nextLabel, "m_nextLabel");
			this.m_nextLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_nextLabel.Name = "m_nextLabel";
			// 
			// m_filesGridControl
			// 
			resources.ApplyResources(this.m_filesGridControl, "m_filesGridControl");
			// 
			// m_filesGridControl.EmbeddedNavigator
			// 
			this.m_filesGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_filesGridControl.EmbeddedNavigator.Anchor")));
			this.m_filesGridControl.EmbeddedNavigator.Enabled = ((bool)(resources.GetObject("m_filesGridControl.EmbeddedNavigator.Enabled")));
			this.m_filesGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_filesGridControl.EmbeddedNavigator.ImeMode")));
			this.m_filesGridControl.EmbeddedNavigator.Name = "";
			this.m_filesGridControl.MainView = this.m_filesGridView;
			this.m_filesGridControl.Name = "m_filesGridControl";
			this.m_filesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																											  this.m_filesGridView});
			this.m_filesGridControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_filesGridControl_MouseDown);
			// 
			// m_filesGridView
			// 
			this.m_filesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																								   this.m_fileNameGridColumn,
																								   this.m_VaultFolderGridColumn});
			this.m_filesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			this.m_filesGridView.GridControl = this.m_filesGridControl;
			resources.ApplyResources(this.m_filesGridView, "m_filesGridView");
			this.m_filesGridView.Name = "m_filesGridView";
			this.m_filesGridView.OptionsBehavior.Editable = false;
			this.m_filesGridView.OptionsCustomization.AllowColumnMoving = false;
			this.m_filesGridView.OptionsFilter.AllowFilterEditor = false;
			this.m_filesGridView.OptionsNavigation.AutoMoveRowFocus = false;
			this.m_filesGridView.OptionsNavigation.UseTabKey = false;
			this.m_filesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.m_filesGridView.OptionsSelection.MultiSelect = true;
			this.m_filesGridView.OptionsView.ShowGroupPanel = false;
			this.m_filesGridView.OptionsView.ShowHorzLines = false;
			this.m_filesGridView.OptionsView.ShowIndicator = false;
			this.m_filesGridView.OptionsView.ShowVertLines = false;
			this.m_filesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
																											new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.m_fileNameGridColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
			this.m_filesGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.m_filesGridView_SelectionChanged);
			this.m_filesGridView.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(this.m_filesGridView_ShowGridMenu);
			// 
			// m_fileNameGridColumn
			// 
			resources.ApplyResources(this.m_fileNameGridColumn, "m_fileNameGridColumn");
			this.m_fileNameGridColumn.FieldName = "FileName";
			this.m_fileNameGridColumn.Name = "m_fileNameGridColumn";
		
			// 
			// m_VaultFolderGridColumn
			// 
			resources.ApplyResources(this.m_VaultFolderGridColumn, "m_VaultFolderGridColumn");
			this.m_VaultFolderGridColumn.FieldName = "FileFolder";
			this.m_VaultFolderGridColumn.Name = "m_VaultFolderGridColumn";
			// 
			// SelectedFilesUserControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_filesGridControl);
			this.Controls.Add(this.m_nextLabel);
			this.Controls.Add(this.m_moveFilesButton);
			this.Controls.Add(this.m_addFilesButton);
			this.Controls.Add(this.m_addFilesLabel);
			this.Controls.Add(this.m_welcomeLabel);
			this.Name = "SelectedFilesUserControl";
			this.Load += new System.EventHandler(this.SelectedFilesUserControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.m_filesGridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_filesGridView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region GridView Class, used for DataSource
		/// <summary>
		/// Row type for the grid's data source; FileName and FileFolder feed the two columns and
		/// PropEditFile maps a row back to its file for removal.
		/// </summary>
		public class PropEditFileList
		{
			private Connectivity.Services.Document.File m_file = null;
			private string m_fileName = string.Empty;
			private string m_fileFolder = string.Empty;
			public PropEditFileList( Connectivity.Services.Document.File file )
			{
				m_file = file;
				m_fileName = file.Name;
				// The file name and folder are captured once at construction, so later changes to
				// the file are not reflected until the rows are rebuilt. Only the first parent
				// folder is shown.
				m_fileFolder = Files.GetParentFolders(file)[0].FullName;
			}

			public Connectivity.Services.Document.File PropEditFile
			{
				get
				{
					return m_file;
				}
			}

			public string FileName
			{
				get
				{
					return m_fileName;
				}
			}

			public string FileFolder
			{
				get
				{
					return m_fileFolder;
				}
			}
		}
		#endregion
		#region Wizard Page Methods

		public bool OnNextButtonPressed(WizardDialog wizard)
		{
			// Writes the model back to the wizard and returns true so the wizard may advance.
			wizard.DataModel = m_editDataModel;
			// Show Finish instead of Next in editing property wizard
			wizard.NextButtonStyle.Text = Utilities.ResourceUtil.GetString("editPropertyNextButtonFinish");
			wizard.BackButtonStyle.Enabled = true;
			return true;
		}

		public bool OnBackButtonPressed(WizardDialog wizard)
		{
			return true;
		}

		#endregion

		// Member functions

		// Set the controls in this page...
		private void SetControls()
		{
			// This is the first page, so Back is disabled and Next carries its normal caption.
			m_wizard.BackButtonStyle.Enabled = false;
			m_wizard.NextButtonStyle.Enabled = true;
			m_wizard.NextButtonStyle.Text = Utilities.ResourceUtil.GetString("editPropertyNextButtonNext");
		}

		private void RefreshPagePanel ()
		{
			// Computed from the selection before rebinding; SelectionChanged keeps it current
			// afterwards.
			m_moveFilesButton.Enabled = m_filesGridView.SelectedRowsCount > 0;

			ArrayList tableSource = new ArrayList();
			if (m_editDataModel.TableRows.Keys.Count > 0)
			{
				
				// Row order follows the dictionary keys, but the view's sort on the file-name
				// column orders the display ascending.
				foreach (Connectivity.Services.Document.File file in m_editDataModel.TableRows.Keys )
				{
					tableSource.Add(new PropEditFileList(file));
				}
			}

			this.m_filesGridControl.BeginUpdate();
			this.m_filesGridControl.DataSource = tableSource;
			
			// After rebinding, only the first selected row handle is unselected; with multi-select
			// on, any further selected rows stay selected.
			if (m_filesGridView.SelectedRowsCount > 0)
			{
				m_filesGridView.UnselectRow(m_filesGridView.GetSelectedRows()[0]);
			}
			
			this.m_filesGridControl.EndUpdate();
			// Next follows the model, not the grid: removing the last file disables it, and adding
			// one enables it again.
			m_wizard.NextButtonStyle.Enabled = (m_editDataModel.TableRows.Count >0 );
		}

		#region Event Handlers

		private void SelectedFilesUserControl_Load(object sender, System.EventArgs e)
		{
			// Without a model the page leaves the wizard buttons as they were.
			if (m_editDataModel == null)
				return;

			SetControls(); // Set up controls
			RefreshPagePanel();
		}

		private void m_addFilesButton_Click(object sender, System.EventArgs e)
		{
			if (m_editDataModel == null)
				return;

			ArrayList Errors = new ArrayList();
			if(ExplorerApp.Application.ExplorerForm.NavigationControl != null && ExplorerApp.Application.ExplorerForm.NavigationControl.SelectionSet != null )
			{
				// The picker starts at the navigation pane's single selected folder, or at the
				// root folder when none is selected.
				Folder selectedFolder = ExplorerApp.Application.ExplorerForm.NavigationControl.SelectionSet.GetSingleSelection(typeof(DocFolder)) as Folder;
				if(selectedFolder == null)
					selectedFolder = Folders.GetRootFolder();
				if(selectedFolder != null)
				{
					string title = Utilities.ResourceUtil.GetString("renameSelectFilesToRename");// Select the Files to Rename
					// used the same dialog used for renaming since it is the same
					SelectVaultFilesForm frm = new SelectVaultFilesForm(title, selectedFolder, null);
					frm.HelpKeyword = "ID_expeditpropref.htm";
					// Files are added only on OK; rejected files are collected in Errors, and the
					// form is disposed on both paths.
					if(frm.ShowDialog() == DialogResult.OK)
						m_editDataModel.AddFiles(frm.GetSelections(), frm.CurrentFolder, ref Errors);
					frm.Dispose();
				}
			}

			if(Errors.Count>0)
			{
				//We were unable to add the selected files to the list of files to modify.
				string title=Utilities.ResourceUtil.GetString("editPropertyFileRestrictionTitle");
				// The message uses the restriction of the first error only; the item list is shown
				// only when there is more than one error.
				string text=String.Format(Utilities.ResourceUtil.GetString("editPropertyRestrictionInfo"),(((Errors[0]) as RestrictionsDialog.IRestrictionReasonPair).Restriction));
				string plural=Utilities.ResourceUtil.GetString("editPropertyFileRestrictionInfoPlural");
				string warning=Utilities.ResourceUtil.GetString("editPropertyFileRestrictionWarning");
				string listTitle=Utilities.ResourceUtil.GetString("editPropertyFileRestrictionListing");

				RestrictionsDialog restrictionDialog =RestrictionUtil.BuildRestrictionsForm(Errors,title,text,plural,warning,listTitle);
				restrictionDialog.ItemsDisplay = Errors.Count>1;
				restrictionDialog.ShowDialog();
			}
			RefreshPagePanel();
		}

		private void m_moveFilesButton_Click(object sender, System.EventArgs e)
		{					
			// Reads the model from the wizard rather than from m_editDataModel, so a model
			// replaced on the wizard is the one edited.
			EditPropertiesDataModel editDataModel = m_wizard.DataModel as EditPropertiesDataModel;
			if (editDataModel == null)
				return;

			if (m_filesGridView.SelectedRowsCount == 0)
				return;

			int[] selectedRows = m_filesGridView.GetSelectedRows();
				
			// The row handles are captured before any removal; the grid is not rebound until
			// RefreshPagePanel, so they stay valid throughout the loop.
			for ( int i = 0; i < selectedRows.Length; ++i )
			{
				PropEditFileList obj = m_filesGridView.GetRow(selectedRows[i]) as PropEditFileList;
				editDataModel.RemoveFile(obj.PropEditFile);
			}
			RefreshPagePanel();
		}

		private void m_filesGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			m_moveFilesButton.Enabled = m_filesGridView.SelectedRowsCount > 0;
		}

		private void m_filesGridControl_MouseDown(object sender, MouseEventArgs e)
		{
			GridHitInfo info = m_filesGridView.CalcHitInfo(new Point(e.X,e.Y));
			if (m_filesGridView.SelectedRowsCount > 0)
			{
				int[] selRows = m_filesGridView.GetSelectedRows();
				
				// A right click, or a click that hits no row (a negative handle, such as the
				// header or empty space), clears every selected row.
				if (e.Button == MouseButtons.Right || info.RowHandle < 0)
				{
					for ( int i = 0; i < selRows.Length; ++i )
					{
						m_filesGridView.UnselectRow( selRows[i] );
					}

				}
			}
		}

		private void m_filesGridView_ShowGridMenu(object sender, DevExpress.XtraGrid.Views.Grid.GridMenuEventArgs e)
		{
			
			// With no visible columns the grid's menu is left unchanged.
			if ( m_filesGridView.VisibleColumns.Count <= 0 ) return;
			
			GridHitInfo info = m_filesGridView.CalcHitInfo(e.Point);
			if (info.InColumnPanel)
			{
				// Items are removed from the highest index down so each removal leaves the lower
				// target indexes unchanged: 6, then 4, 3 and 2.
				e.Menu.Items.RemoveAt(6);
				e.Menu.Items.RemoveAt(4);
				e.Menu.Items.RemoveAt(3);
				e.Menu.Items.RemoveAt(2);

			}
		}

		#endregion
	}
}
