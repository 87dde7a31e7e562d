/*
 * Shows a rename wizard page with a grid of old names beside editable new names and part-number
 * flags, and validates the names when Next is pressed. On Load, the page takes the RenameData from
 * the wizard's DataModel and fills the grid. New names come either from file naming descriptions
 * reserved through the naming-scheme controller or from a prefix, suffix and increment built from
 * each old name. Reserved descriptions live in two lists: the current apply, and those held for
 * m_persistedSchemeId. RollBackFileNamingDescs hands them back on Back, cancel, close, or after
 * Next. Grid context menus open find and replace, or set every part-number flag.
 */
using System;
using System.Data;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Repository;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Card;
using Connectivity.Common;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Wizard pages are driven through IPage, so the wizard calls OnNextButtonPressed and
	/// OnBackButtonPressed. Use the one-argument constructor: the Load handler reads m_wizard,
	/// which the parameterless constructor leaves null.
	/// </summary>
	public class RenameWizardEnterNames : System.Windows.Forms.UserControl, WizardDialog.IPage
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label m_explainLabel;
		private System.Windows.Forms.Label m_nextLabel;
		private System.Windows.Forms.Label m_gridHeaderLabel;
		private DevExpress.XtraGrid.GridControl m_enGridControl;
		/// <summary>
		/// Main view of the grid; handlers read rows through it with GetRow.
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView tool;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit m_updatePartNumberCheckEdit;
		private System.Windows.Forms.Label m_welcomeLabel;

		private Connectivity.Explorer.Framework.WizardDialog m_wizard;
		private RenameData m_renameData;
		/// <summary>
		/// Data source of the grid. It is replaced on every refresh, and its indexes line up with
		/// both description lists.
		/// </summary>
		private ArrayList m_gridRecordList = new ArrayList();
		/// <summary>
		/// Descriptions reserved for the current apply, one per grid record by position when the
		/// counts match. A valid Next hands them to RenameData.
		/// </summary>
		private ArrayList m_fileNamingDescrs = new ArrayList();
		private Font m_boldFont;
		private bool m_matchCase;
		private System.Windows.Forms.HelpProvider m_helpProviderDialog;
		private DevExpress.XtraBars.PopupMenu m_searchMenu;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarManager m_searchBarManager;
		private DevExpress.XtraBars.PopupMenu m_checkMenu;
		private DevExpress.XtraBars.BarButtonItem m_findMenuItem;
		private DevExpress.XtraBars.BarButtonItem m_findNextMenuItem;
		private DevExpress.XtraBars.BarButtonItem m_replaceMenuItem;
        private System.Windows.Forms.Button m_namingSchemeBtn;
		/// <summary>
		/// Scheme whose descriptions are held in m_persistedFileNamingDescrs, or -1 for none.
		/// Rollback compares each list's first SchemeId against it.
		/// </summary>
		private long m_persistedSchemeId = -1;
		private ArrayList m_persistedFileNamingDescrs = new ArrayList();
		/// <summary>
		/// Search text, case and direction are carried from one find dialog to the next;
		/// m_findColumn holds an EnGridRecord.ColumnOrders value set by the context menu.
		/// </summary>
		private string m_searchText = string.Empty;
		private bool m_searchDown = true;
		private int m_findColumn = 1;
        private DevExpress.XtraGrid.Columns.GridColumn m_OldNameEnGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_NewNameEnGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_UpdateNumEnGridColumn;
		private DevExpress.XtraBars.BarButtonItem m_checkAllMenuItem;
		private DevExpress.XtraBars.BarButtonItem m_uncheckAllMenuItem;
		/// <summary>
		/// Shared with NamingSchemeForm. Its Options decide how ApplyNamingScheme builds names, and
		/// it performs reservations and rollbacks.
		/// </summary>
		private Connectivity.Services.Document.INamingSchemeController m_controller = new NamingSchemeController();

    public RenameWizardEnterNames(Connectivity.Explorer.Framework.WizardDialog wizard)
			: this()
		{
			m_wizard = wizard;
			//Attach handler to close event on dlg in case cancel button does not work for some reason
			m_wizard.CancelButtonEvent += new EventHandler(m_wizard_CancelButtonEvent);
			// Closing the dialog also rolls back. The handler unhooks Closed after its first run,
			// but CancelButtonEvent stays hooked until a valid Next.
			m_wizard.Closed += new EventHandler(m_wizard_CancelButtonEvent);
		}
		void m_wizard_CancelButtonEvent(object sender, EventArgs e)
		{
			// true releases both the current and the persisted reservations.
			RollBackFileNamingDescs(true);
			//Remove handler because someone may call Dispose twice and we end up calling method twice
			m_wizard.Closed -= new EventHandler(m_wizard_CancelButtonEvent);
		}


		public RenameWizardEnterNames()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Must run after InitializeComponent, because it configures the designer-created grid,
			// columns and label.
			InitObject();
		}

		private void InitObject()
		{
			// Listen for the grid's mouse down event to capture the right button clicks
			DevExpress.XtraGrid.Views.Grid.GridView view = m_enGridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
			if (view != null)
				view.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(gridView_ShowGridMenu);

			// create bold font
			Font controlFont = Connectivity.Common.SystemFonts.IconTitleFont;
			m_boldFont = new Font(controlFont, controlFont.Style | FontStyle.Bold);

			m_welcomeLabel.Font = m_boldFont;

			this.Text = Utilities.ResourceUtil.GetString("renameTitle");

			// grid columns
			m_OldNameEnGridColumn.FieldName = "OldName";
			// These FieldName values bind the columns to EnGridRecord properties of the same
			// names.
			m_NewNameEnGridColumn.FieldName = "NewName";
			m_UpdateNumEnGridColumn.FieldName = "UpdatePartNumber";

            // Each page gets fresh options with the prefix on; scheme settings are added only
            // under the condition below.
            m_controller.Options = new Connectivity.Services.Document.NamingSchemeOptions();

			//get saved options
			m_controller.Options.PrefixChecked = true;
            // Saved scheme settings are read only when this proxy is discovered; otherwise
            // UseScheme keeps its default and m_persistedSchemeId stays -1.
            if (Application.VaultBase.VaultExplorerAppBase.Instance.VaultManager.Connection.IsProxyDiscovered(
                "Connectivity.Proxies.Item", "Connectivity.Proxies.Item.ItemServiceMethods"))
            {
                m_controller.Options.SelectedSchemeId = UseFileNamingScheme.Instance.SelectedSchemeId;
                m_controller.Options.UseScheme = (UseFileNamingScheme.Instance.UseFileNameScheme == 1);
                // Only a scheme in use counts as persisted: with UseFileNameScheme 0 the id
                // becomes -1 even if SelectedSchemeId is 5.
                m_persistedSchemeId = (m_controller.Options.UseScheme) ? m_controller.Options.SelectedSchemeId : -1;
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameWizardEnterNames));
			this.m_welcomeLabel = new System.Windows.Forms.Label();
			this.m_explainLabel = new System.Windows.Forms.Label();
			this.m_namingSchemeBtn = new System.Windows.Forms.Button();
			this.m_gridHeaderLabel = new System.Windows.Forms.Label();
			this.m_enGridControl = new DevExpress.XtraGrid.GridControl();
			this.tool = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.m_OldNameEnGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.m_NewNameEnGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.m_UpdateNumEnGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.m_updatePartNumberCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.m_nextLabel = new System.Windows.Forms.Label();
			this.m_helpProviderDialog = new System.Windows.Forms.HelpProvider();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.m_searchMenu = new DevExpress.XtraBars.PopupMenu(this.components);
			this.m_findMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_findNextMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_replaceMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_searchBarManager = new DevExpress.XtraBars.BarManager(this.components);
			this.m_checkAllMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_uncheckAllMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_checkMenu = new DevExpress.XtraBars.PopupMenu(this.components);
			((System.ComponentModel.ISupportInitialize)(this.m_enGridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tool)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_updatePartNumberCheckEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_searchMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_searchBarManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_checkMenu)).BeginInit();
			this.SuspendLayout();
			// 
			// m_welcomeLabel
			// 
			resources.ApplyResources(this.m_welcomeLabel, "m_welcomeLabel");
			this.m_welcomeLabel.Name = "m_welcomeLabel";
			this.m_helpProviderDialog.SetShowHelp(this.m_welcomeLabel, ((bool)(resources.GetObject("m_welcomeLabel.ShowHelp"))));
			// 
			// m_explainLabel
			// 
			resources.ApplyResources(this.m_explainLabel, "m_explainLabel");
			this.m_explainLabel.Name = "m_explainLabel";
			this.m_helpProviderDialog.SetShowHelp(this.m_explainLabel, ((bool)(resources.GetObject("m_explainLabel.ShowHelp"))));
			// 
			// m_namingSchemeBtn
			// 
			resources.ApplyResources(this.m_namingSchemeBtn, "m_namingSchemeBtn");
			this.m_namingSchemeBtn.Name = "m_namingSchemeBtn";
			this.m_helpProviderDialog.SetShowHelp(this.m_namingSchemeBtn, ((bool)(resources.GetObject("m_namingSchemeBtn.ShowHelp"))));
			this.m_namingSchemeBtn.Click += new System.EventHandler(this.m_namingSchemeBtn_Click);
			// 
			// m_gridHeaderLabel
			// 
			resources.ApplyResources(this.m_gridHeaderLabel, "m_gridHeaderLabel");
			this.m_gridHeaderLabel.Name = "m_gridHeaderLabel";
			this.m_helpProviderDialog.SetShowHelp(this.m_gridHeaderLabel, ((bool)(resources.GetObject("m_gridHeaderLabel.ShowHelp"))));
			// 
			// m_enGridControl
			// 
			resources.ApplyResources(this.m_enGridControl, "m_enGridControl");
			// 
			// m_enGridControl.EmbeddedNavigator
			// 
			this.m_enGridControl.EmbeddedNavigator.Name = "";
			this.m_enGridControl.MainView = this.tool;
			this.m_enGridControl.Name = "m_enGridControl";
			this.m_enGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_updatePartNumberCheckEdit});
			this.m_helpProviderDialog.SetShowHelp(this.m_enGridControl, ((bool)(resources.GetObject("m_enGridControl.ShowHelp"))));
			this.m_enGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.tool});
			// 
			// tool
			// 
			this.tool.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.m_OldNameEnGridColumn,
            this.m_NewNameEnGridColumn,
            this.m_UpdateNumEnGridColumn});
			this.tool.GridControl = this.m_enGridControl;
			resources.ApplyResources(this.tool, "tool");
			this.tool.Name = "tool";
			this.tool.OptionsCustomization.AllowColumnMoving = false;
			this.tool.OptionsCustomization.AllowFilter = false;
			this.tool.OptionsCustomization.AllowGroup = false;
			this.tool.OptionsMenu.EnableColumnMenu = false;
			this.tool.OptionsMenu.EnableFooterMenu = false;
			this.tool.OptionsMenu.EnableGroupPanelMenu = false;
			this.tool.OptionsView.ShowGroupPanel = false;
			this.tool.OptionsView.ShowIndicator = false;
			this.tool.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.tool_ShowingEditor);
			this.tool.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.tool_CustomDrawCell);
			this.tool.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.tool_CustomRowCellEdit);
			// 
			// m_OldNameEnGridColumn
			// 
			resources.ApplyResources(this.m_OldNameEnGridColumn, "m_OldNameEnGridColumn");
			this.m_OldNameEnGridColumn.FieldName = "OldName";
			this.m_OldNameEnGridColumn.Name = "m_OldNameEnGridColumn";
			this.m_OldNameEnGridColumn.OptionsColumn.AllowFocus = false;
			this.m_OldNameEnGridColumn.OptionsColumn.FixedWidth = true;
			// 
			// m_NewNameEnGridColumn
			// 
			resources.ApplyResources(this.m_NewNameEnGridColumn, "m_NewNameEnGridColumn");
			this.m_NewNameEnGridColumn.FieldName = "NewName";
			this.m_NewNameEnGridColumn.Name = "m_NewNameEnGridColumn";
			// 
			// m_UpdateNumEnGridColumn
			// 
			resources.ApplyResources(this.m_UpdateNumEnGridColumn, "m_UpdateNumEnGridColumn");
			this.m_UpdateNumEnGridColumn.FieldName = "UpdatePartNumber";
			this.m_UpdateNumEnGridColumn.Name = "m_UpdateNumEnGridColumn";
			// 
			// m_updatePartNumberCheckEdit
			// 
			resources.ApplyResources(this.m_updatePartNumberCheckEdit, "m_updatePartNumberCheckEdit");
			this.m_updatePartNumberCheckEdit.Name = "m_updatePartNumberCheckEdit";
			// 
			// m_nextLabel
			// 
			resources.ApplyResources(this.m_nextLabel, "m_nextLabel");
			this.m_nextLabel.Name = "m_nextLabel";
			this.m_helpProviderDialog.SetShowHelp(this.m_nextLabel, ((bool)(resources.GetObject("m_nextLabel.ShowHelp"))));
			this.m_helpProviderDialog.SetShowHelp(this.barDockControlTop, ((bool)(resources.GetObject("barDockControlTop.ShowHelp"))));
			this.m_helpProviderDialog.SetShowHelp(this.barDockControlBottom, ((bool)(resources.GetObject("barDockControlBottom.ShowHelp"))));
			this.m_helpProviderDialog.SetShowHelp(this.barDockControlLeft, ((bool)(resources.GetObject("barDockControlLeft.ShowHelp"))));
			this.m_helpProviderDialog.SetShowHelp(this.barDockControlRight, ((bool)(resources.GetObject("barDockControlRight.ShowHelp"))));
			// 
			// m_searchMenu
			// 
			this.m_searchMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.m_findMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_findNextMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_replaceMenuItem)});
			this.m_searchMenu.Manager = this.m_searchBarManager;
			this.m_searchMenu.Name = "m_searchMenu";
			// 
			// m_findMenuItem
			// 
			resources.ApplyResources(this.m_findMenuItem, "m_findMenuItem");
			this.m_findMenuItem.Id = 2;
			this.m_findMenuItem.Name = "m_findMenuItem";
			this.m_findMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_findMenuItem_ItemClick);
			// 
			// m_findNextMenuItem
			// 
			resources.ApplyResources(this.m_findNextMenuItem, "m_findNextMenuItem");
			this.m_findNextMenuItem.Id = 3;
			this.m_findNextMenuItem.Name = "m_findNextMenuItem";
			this.m_findNextMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_findNextMenuItem_ItemClick);
			// 
			// m_replaceMenuItem
			// 
			resources.ApplyResources(this.m_replaceMenuItem, "m_replaceMenuItem");
			this.m_replaceMenuItem.Id = 6;
			this.m_replaceMenuItem.Name = "m_replaceMenuItem";
			this.m_replaceMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_replaceMenuItem_ItemClick);
			// 
			// m_searchBarManager
			// 
			this.m_searchBarManager.DockControls.Add(this.barDockControlTop);
			this.m_searchBarManager.DockControls.Add(this.barDockControlBottom);
			this.m_searchBarManager.DockControls.Add(this.barDockControlLeft);
			this.m_searchBarManager.DockControls.Add(this.barDockControlRight);
			this.m_searchBarManager.Form = this;
			this.m_searchBarManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.m_findMenuItem,
            this.m_findNextMenuItem,
            this.m_replaceMenuItem,
            this.m_checkAllMenuItem,
            this.m_uncheckAllMenuItem});
			this.m_searchBarManager.MaxItemId = 9;
			// 
			// m_checkAllMenuItem
			// 
			resources.ApplyResources(this.m_checkAllMenuItem, "m_checkAllMenuItem");
			this.m_checkAllMenuItem.Id = 7;
			this.m_checkAllMenuItem.Name = "m_checkAllMenuItem";
			this.m_checkAllMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_checkAllMenuItem_ItemClick);
			// 
			// m_uncheckAllMenuItem
			// 
			resources.ApplyResources(this.m_uncheckAllMenuItem, "m_uncheckAllMenuItem");
			this.m_uncheckAllMenuItem.Id = 8;
			this.m_uncheckAllMenuItem.Name = "m_uncheckAllMenuItem";
			this.m_uncheckAllMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_uncheckAllMenuItem_ItemClick);
			// 
			// m_checkMenu
			// 
			this.m_checkMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.m_checkAllMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_uncheckAllMenuItem)});
			this.m_checkMenu.Manager = this.m_searchBarManager;
			this.m_checkMenu.Name = "m_checkMenu";
			// 
			// RenameWizardEnterNames
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_nextLabel);
			this.Controls.Add(this.m_enGridControl);
			this.Controls.Add(this.m_gridHeaderLabel);
			this.Controls.Add(this.m_namingSchemeBtn);
			this.Controls.Add(this.m_explainLabel);
			this.Controls.Add(this.m_welcomeLabel);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "RenameWizardEnterNames";
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.Load += new System.EventHandler(this.RenameWizardEnterNames_Load);
			((System.ComponentModel.ISupportInitialize)(this.m_enGridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tool)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_updatePartNumberCheckEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_searchMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_searchBarManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_checkMenu)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region IPage Members
		public bool OnNextButtonPressed(Connectivity.Explorer.Framework.WizardDialog wizard)
		{
			// Closed is unhooked first so that the restriction dialog or the final close cannot
			// trigger a second rollback. The failure branch hooks it again.
			m_wizard.Closed -= new EventHandler(m_wizard_CancelButtonEvent);
			ArrayList restrictionList = new ArrayList();
			// All three checks run separately rather than chained with &&, so restrictionList
			// collects every problem in one pass.
			bool fileNamesAreValid = m_renameData.ValidateFileNames(ref restrictionList);
			bool newNamesAreUnique = m_renameData.CheckForUniqueNewNames(ref restrictionList);
			bool vaultNameUniqness = m_renameData.CheckForUniqueVaultNames(ref restrictionList);
      bool valid = (fileNamesAreValid && newNamesAreUnique && vaultNameUniqness);

			if (valid)
			{
				// modify all the back and forward stuff for the wizard - it is over.
				wizard.BackButtonStyle.Visible = false;
					wizard.NextButtonStyle.Visible = false;
				// The rename is finished, so Cancel becomes the default OK button. Unhooking the
				// cancel handler keeps a later close from releasing names that are now in use.
				wizard.AcceptButton = wizard.CancelButton;
				wizard.CancelButtonStyle.Text = Utilities.ResourceUtil.GetString("renameOKButtonLabel");
				m_wizard.CancelButtonEvent -= new EventHandler(m_wizard_CancelButtonEvent);

				foreach (Connectivity.Services.Document.FileNamingDescription fnd in m_fileNamingDescrs)
				{
					// Every current description is handed over, including ones whose names the
					// user later edited.
					m_renameData.CurrentFileNamingDescrs.Add(fnd);
				}
				//even if user did not persist, set it to save
				if ((m_fileNamingDescrs.Count == m_gridRecordList.Count) && m_gridRecordList.Count > 0)
				{
					//if there were descs reserved, remove them from rollbacklist
					//do it backwards because we are removing them
					for (int i = m_gridRecordList.Count - 1; i >= 0; i--)
					{
						EnGridRecord gridRecord = m_gridRecordList[i] as EnGridRecord;
						// The loop runs backwards so that RemoveAt(i) leaves lower indexes aligned
						// with their grid records. A description whose value still equals the
						// record's new name (ignoring case) is removed here and so escapes the
						// rollback below; one the user edited away stays and is released.
						if (string.Compare(gridRecord.NewName, ((Connectivity.Services.Document.FileNamingDescription)m_fileNamingDescrs[i]).Value, true) == 0)
						{
							m_fileNamingDescrs.RemoveAt(i);
						}
						// The persisted list is checked at the same index only when it is long
						// enough.
						if ((m_persistedFileNamingDescrs.Count > i) && (string.Compare(gridRecord.NewName, ((Connectivity.Services.Document.FileNamingDescription)m_persistedFileNamingDescrs[i]).Value, true) == 0))
						{
							m_persistedFileNamingDescrs.RemoveAt(i);
						}
					}
				}
				
			}
			else
			{
				//put up dialog of restrictions in red
				// Validation failed, so the wizard stays open and closing it must still roll back.
				m_wizard.Closed += new EventHandler(m_wizard_CancelButtonEvent);
				// Lists every collected restriction; the page returns false, so the wizard stays
				// on this step.
				RestrictionsDialog restrictionDialog = new RestrictionsDialog(restrictionList);
				restrictionDialog.ItemsDisplay = true;
				string restrictionTitle = Utilities.ResourceUtil.GetString("renameRestrictionTitle");
				string fileRestrictionLabel = Utilities.ResourceUtil.GetString("renameFileRestrictionInfoPlural");
				string fileRestrictionList = Utilities.ResourceUtil.GetString("renameFileRestrictionListing");
				restrictionDialog.SetMessagesExplicit(restrictionTitle, fileRestrictionLabel, string.Empty, fileRestrictionList);
				restrictionDialog.ShowDialog();
			}

			// Runs on both outcomes and returns whatever is left in the two lists to the
			// controller. After success, the loop above has already taken out the names in use.
			RollBackFileNamingDescs(true);
			// The same RenameData is set back so the next page receives it.
			wizard.DataModel = m_renameData;

			return valid;
		}

		/// <summary>
		/// Always allows going back, after restoring the Next caption and releasing all
		/// reservations.
		/// </summary>
		public bool OnBackButtonPressed(Connectivity.Explorer.Framework.WizardDialog wizard)
		{
			wizard.NextButtonStyle.Text = Utilities.ResourceUtil.GetString("simpleWizardNextButtonNext");
			RollBackFileNamingDescs(true);
			return true;
		}
		#endregion

		private void RenameWizardEnterNames_Load(object sender, EventArgs e)
		{
			m_renameData = m_wizard.DataModel as RenameData;

			// Without a RenameData model, the grid is left unbound and empty.
			if (m_renameData == null)
			{
				return;
			}

			RefreshEnterNamesPanel();
		}

		private void m_namingSchemeBtn_Click(object sender, System.EventArgs e)
		{
			// The delegates are set before each showing, so the form's Apply and Revert call back
			// into this page with the controller.
			m_controller.Apply = new Connectivity.Services.Document.ApplyDelegate(ApplyNamingScheme);
			m_controller.Revert = new Connectivity.Services.Document.RevertDelegate(RevertNamingScheme);
            NamingSchemeForm form = new NamingSchemeForm(m_controller);
			form.ShowDialog();
			// A modal form is not disposed by closing, so it is disposed here.
			form.Dispose();
		}

		private void gridView_ShowGridMenu(object sender, GridMenuEventArgs e)
		{
			GridView view = sender as GridView;
			// Only hits on a column open a menu; clicks elsewhere do nothing.
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = view.CalcHitInfo(e.Point);
			if (hitInfo.Column != null)
			{
               // Either name column opens the search menu. Its third link (replace) is hidden for
               // the old-name column.
               if ((hitInfo.Column == m_OldNameEnGridColumn) || (hitInfo.Column == m_NewNameEnGridColumn))
				{
					// Store the menu column for find and replace
					m_findColumn = (hitInfo.Column == m_OldNameEnGridColumn) ? (int)EnGridRecord.ColumnOrders.OLD_NAME : (int)EnGridRecord.ColumnOrders.NEW_NAME;

					// For now, we'll only allow find and replace on the new names
					if (m_findColumn == (int)EnGridRecord.ColumnOrders.OLD_NAME)
						m_searchMenu.ItemLinks[2].Visible = false;
					else
						m_searchMenu.ItemLinks[2].Visible = true;
					m_searchMenu.ShowPopup(Control.MousePosition);
				}
                else if (hitInfo.Column == m_UpdateNumEnGridColumn)
				{
					// only show the check menu if the part number is editable
					EnGridRecord record = tool.GetRow(view.FocusedRowHandle) as EnGridRecord;
					// Uses the focused row, not the row under the click, to decide whether the
					// check menu is offered.
					if (record != null && record.SupportsPartNumber == true)
					{
						m_checkMenu.ShowPopup(Control.MousePosition);
					}
				}
			}
		}

		private void m_findMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			ShowFindAndReplace((int)RenameFindAndReplace.DialogTypes.DLG_FIND,
				m_searchText,
				m_matchCase,
				m_searchDown);
		}

		private void m_replaceMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			ShowFindAndReplace((int)RenameFindAndReplace.DialogTypes.DLG_REPLACE,
				m_searchText,
				m_matchCase,
				m_searchDown);
		}

		private void m_findNextMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			ShowFindAndReplace((int)RenameFindAndReplace.DialogTypes.DLG_FIND_NEXT,
				m_searchText,
				m_matchCase,
				m_searchDown);
		}

		/// <summary>
		/// Editing is allowed only in NEW_NAME, and in UPDATE_NUM for records that support part
		/// numbers. The AbsoluteIndex is matched against ColumnOrders, so the column order and the
		/// enum must agree.
		/// </summary>
		private void tool_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DevExpress.XtraGrid.Views.Grid.GridView view = m_enGridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
			EnGridRecord record = tool.GetRow(view.FocusedRowHandle) as EnGridRecord;
			int columnIndex = view.FocusedColumn.AbsoluteIndex;
			switch (columnIndex)
			{
				case (int)EnGridRecord.ColumnOrders.UPDATE_NUM:
					{
						if (!record.SupportsPartNumber)
						{
							// disable readonly Visible column
							e.Cancel = true;
						}
					}
					break;
				case (int)EnGridRecord.ColumnOrders.NEW_NAME:
					break;
				default:
					e.Cancel = true;
					break;
			}
		}

		private void m_uncheckAllMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			CheckPartNumbers(false);
		}

		private void m_checkAllMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			CheckPartNumbers(true);
		}

		private void tool_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
		{
		}

		/// <summary>
		/// For records without part-number support, only the cell border is drawn and Handled stops
		/// the default painting, so no value or checkbox appears.
		/// </summary>
		private void tool_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			EnGridRecord record = tool.GetRow(e.RowHandle) as EnGridRecord;
			if (e.Column == m_UpdateNumEnGridColumn && !record.SupportsPartNumber)
			{
				// Draw a border around the cell if it should not have a checkbox
				e.Graphics.DrawRectangle(e.Appearance.GetBackPen(e.Cache), e.Bounds);
				e.Handled = true;
			}
		}

		private void RefreshEnterNamesPanel()
		{
			m_enGridControl.BeginUpdate();

			// The grid is bound to a new list built from RenameData, which replaces any names
			// previously in the grid.
			m_gridRecordList = new ArrayList(m_renameData.RefreshNewNames());
			m_enGridControl.DataSource = m_gridRecordList;

			if (m_controller != null)
			{
				if (m_controller.Options.UseScheme)
				{
					// With a scheme in use the names are regenerated from it; otherwise they stay
					// as RefreshNewNames returned them.
					ApplyNamingScheme(m_controller);
				}
			}

			m_enGridControl.EndUpdate();
		}

		/// <summary>
		/// Tries three sources in turn, each path ending EndUpdate to balance BeginUpdate: reuse
		/// the current descriptions, reserve new ones, or fall back to prefix and suffix. Example:
		/// 3 records, scheme 5 selected and persisted, nothing held yet: 3 are reserved for 5, and
		/// if they come back with SchemeId 7 the selection moves to 7.
		/// </summary>
		private void ApplyNamingScheme(Connectivity.Services.Document.INamingSchemeController controller)
		{
			m_enGridControl.BeginUpdate();

			// Special case: if Use Naming Scheme is on, if the fnd's match the selected scheme,
			// if there are some new names in the grid
			//then just apply naming is already applied

			// if use scheme is true and it is naming a new scheme that is selected
			if (controller.Options.UseScheme && controller.Options.SelectedSchemeId > -1)
			{
				//is it already applied
				if ((m_fileNamingDescrs.Count == m_gridRecordList.Count) && (m_gridRecordList.Count > 0) &&
					(((Connectivity.Services.Document.FileNamingDescription)(m_fileNamingDescrs[0])).SchemeId == controller.Options.SelectedSchemeId))
				{
					// Already applied: the counts match and the first entry is from the selected
					// scheme, so names are reassigned without reserving again.
					for (int i = 0; i < m_gridRecordList.Count; i++)
					{
						EnGridRecord gridRecord = m_gridRecordList[i] as EnGridRecord;
						gridRecord.NewName = (m_fileNamingDescrs[i] as Connectivity.Services.Document.FileNamingDescription).Value;
					}
					m_enGridControl.EndUpdate();
					return;
				}

				//rollback the old desc ids if they are new
				RollBackFileNamingDescs(false);
				//if it is the same naming scheme as last time, then get descs from persisted list
				if (controller.Options.SelectedSchemeId == m_persistedSchemeId)
				{
					//if there are no persisted descs: get some and save
					if (m_persistedFileNamingDescrs.Count == 0)
					{
						//get names from naming scheme service
						m_persistedFileNamingDescrs = controller.ReserveFileNamingDescriptions(m_persistedSchemeId, m_gridRecordList.Count);
						//if success, save scheme id and fnd list
						if (m_persistedFileNamingDescrs.Count > 0)
						{
							// The first entry's SchemeId is taken as the scheme the service
							// actually used.
							long realSchemeId = ((Connectivity.Services.Document.FileNamingDescription)(m_persistedFileNamingDescrs[0])).SchemeId;
							//check if it changed
							if (realSchemeId != m_persistedSchemeId)
							{
								m_persistedSchemeId = realSchemeId;
								controller.Options.SelectedSchemeId = realSchemeId;
								// Written to the UseFileNamingScheme settings so the new choice is
								// remembered.
								UseFileNamingScheme.Instance.SelectedSchemeId = (int)realSchemeId;
							}
						}
						else
						{
							//no more naming descriptions for this naming scheme
							UseFileNamingScheme.Instance.UseFileNameScheme = (int)UseFileNameStatus.DISABLED;
							// An empty reservation turns scheme use off in the settings, the
							// options and this page.
							UseFileNamingScheme.Instance.SelectedSchemeId = -1;
							m_persistedSchemeId = controller.Options.SelectedSchemeId = -1;
							controller.Options.UseScheme = false;
						}
					}
					else if (m_persistedFileNamingDescrs.Count != m_gridRecordList.Count)
					{
						//rollback the persisted descs if they are not the right size need to reserve new ones
						RollBackFileNamingDescs(true);
						// A size mismatch, such as 4 held for 5 records, releases all reservations
						// and reserves a full set again.
						m_persistedFileNamingDescrs = controller.ReserveFileNamingDescriptions(m_persistedSchemeId, m_gridRecordList.Count);
					}
						
					//clone persited list
					m_fileNamingDescrs = new ArrayList(m_persistedFileNamingDescrs);
				}
				else
				{
					// A scheme other than the persisted one reserves into the current list only;
					// rollback releases that list because its SchemeId differs.
					m_fileNamingDescrs = controller.ReserveFileNamingDescriptions(controller.Options.SelectedSchemeId, m_gridRecordList.Count);
				}

				// Names come from descriptions only on an exact count match. A partial result,
				// such as 2 for 3 records, falls through to prefix and suffix.
				if ((m_fileNamingDescrs.Count == m_gridRecordList.Count) && m_gridRecordList.Count > 0)
				{
					for (int i = 0; i < m_gridRecordList.Count; i++)
					{
						EnGridRecord gridRecord = m_gridRecordList[i] as EnGridRecord;
						gridRecord.NewName = (m_fileNamingDescrs[i] as Connectivity.Services.Document.FileNamingDescription).Value;
					}
					m_enGridControl.EndUpdate();
					return;
				}
				else if (m_fileNamingDescrs.Count == 0)//if that failed clear the scheme and use fnd hand method
				{
					// With nothing reserved, scheme use is switched off so the manual path below
					// uses the default texts.
					controller.Options.UseScheme = false;
					m_persistedSchemeId = -1;
				}
			}

			// manually use Prefix, Suffix, & Increment:
			// get prefix/suffix
			// apply prefix/suffix & increment if applicable

			string prefix = string.Empty;
			string suffix = string.Empty;
			if (controller.Options.PrefixChecked)
			{
				// The scheme's own prefix is used only while UseScheme is still on with a scheme
				// selected, as after a partial reservation.
				prefix = (controller.Options.UseScheme && controller.SelectedScheme != null) ?
					controller.SelectedScheme.Prefix : controller.DefaultPrefixText;
			}
			if (controller.Options.SuffixChecked)
			{
				suffix = (controller.Options.UseScheme && controller.SelectedScheme != null) ?
					controller.SelectedScheme.Suffix : controller.DefaultSuffixText;
			}
			//check prefix and suffix for illegal characters
			char[] illegalChars = new char[]{'"', '/', '?', '<', '>', '\\', ':', '*', '|'};
			// Characters not allowed in Windows file names. Any of them in the prefix or suffix
			// stops the apply and leaves the names unchanged.
			if (prefix.IndexOfAny(illegalChars) != -1 || suffix.IndexOfAny(illegalChars) != -1)
			{
				CommonMessageBox.Show(Utilities.ResourceUtil.GetString("IDS_FILENAMINGSCHEME_ILLEGAL"), Utilities.ResourceUtil.GetString("IDS_FILENAMINGSCHEME_ILLEGAL_ERRTIP"));
				m_enGridControl.EndUpdate();
				return;
			}

			// apply prefix, suffix, increment to new name:
			foreach (EnGridRecord record in m_gridRecordList)
			{
				// The new name is rebuilt from the old name every time, so applying again does not
				// stack prefixes. The old name holds no extension, so the suffix goes before the
				// extension the record adds back: prefix "X-" and suffix "-b" turn "A.ipt" into "X-A-b.ipt".
				record.NewName = record.OldName;
				record.NewName = prefix + record.NewName + suffix;
				if (controller.Options.IncrementChecked)
				{
					// The increment is applied after prefix and suffix, to the whole new name.
					record.NewName = Connectivity.Common.Utilities.IncrementFileName(record.NewName);
				}
			}

			m_enGridControl.EndUpdate();
			// Keeps the controller the form passed in, so later rollbacks go through it.
			m_controller = controller;
		}

		/// <summary>
		/// Resets the defaults: prefix from resources, empty suffix, increment off. If a scheme is
		/// still in use, names are regenerated from it; otherwise each becomes default prefix plus
		/// old name, and only current-list reservations are released.
		/// </summary>
		private void RevertNamingScheme(Connectivity.Services.Document.INamingSchemeController controller)
		{
			//reload the defaults
			string newNamePrefix = controller.DefaultPrefixText = Utilities.ResourceUtil.GetString("renameDefaultNamePrefix");
			controller.DefaultSuffixText = string.Empty;
			controller.Options.IncrementChecked = false;
			if (controller.Options.UseScheme)
			{
				//in this case, the user has reverted naming
				//but we will still set the new names to the naming scheme if use scheme is still checked
				ApplyNamingScheme(controller);
				return;
			}
			m_enGridControl.BeginUpdate();

			// Revert the grid
			foreach (EnGridRecord record in m_gridRecordList)
			{
				// No suffix or increment is added, since both were just cleared.
				record.NewName = newNamePrefix + record.OldName;
			}
			m_enGridControl.EndUpdate();

			//rollback the descs
			RollBackFileNamingDescs(false);
        }
        
		private void ShowFindAndReplace(int dialogType, string searchText, bool matchCase, bool searchDirDown)
		{
			// The grid driver lets the dialog search and edit the grid's cells; replace mode is on
			// only for DLG_REPLACE.
			RenameFindAndReplace renameFindAndReplace = new RenameFindAndReplace(
				new RenameWizardGenerateName.GenerateNameGridDriver(null, m_enGridControl, typeof(RenameWizardEnterNames).Name),
				(dialogType==(int)RenameFindAndReplace.DialogTypes.DLG_REPLACE),
				searchText,
				matchCase,
				searchDirDown);

			// The title names the column the context menu was opened on.
			string findColumnLabel = (m_findColumn == (int)EnGridRecord.ColumnOrders.OLD_NAME) ? m_OldNameEnGridColumn.Caption : m_NewNameEnGridColumn.Caption;
			if (dialogType == (int)RenameFindAndReplace.DialogTypes.DLG_FIND)
			{
				renameFindAndReplace.Text = Utilities.ResourceUtil.Format("findTitle", findColumnLabel);
				// Plain find hides the status combo; replace and find-next keep it.
				renameFindAndReplace.StatusComboSearchVisible = false;
			}
			else if (dialogType == (int)RenameFindAndReplace.DialogTypes.DLG_REPLACE)
			{
				renameFindAndReplace.Text = Utilities.ResourceUtil.Format("replaceTitle", findColumnLabel);
			}

			renameFindAndReplace.FindColumn = m_findColumn;
			if (dialogType == (int)RenameFindAndReplace.DialogTypes.DLG_FIND_NEXT)
			{
				// Find-next searches again with the remembered settings without showing the
				// dialog.
				renameFindAndReplace.FindNext();
			}
			else
			{
				renameFindAndReplace.ShowDialog();
			}
			// Save these for future usage
			m_searchText = renameFindAndReplace.SearchText;
			// Saved after either path so the next find starts from the last text, case and
			// direction.
			m_matchCase = renameFindAndReplace.MatchCase;
			m_searchDown = renameFindAndReplace.SearchDirectionDown;

			renameFindAndReplace.Dispose();
		}

		/// <summary>
		/// Sets the flag only on records that support part numbers, then rebuilds the grid and
		/// restores the focused row handle saved before the refresh.
		/// </summary>
		private void CheckPartNumbers(bool updatePartNumber)
		{
			// Only update the records that support part number updating
			foreach (EnGridRecord record in m_gridRecordList)
			{
				if (record.SupportsPartNumber == true)
				{
					record.UpdatePartNumber = updatePartNumber;
				}
			}

			// find the current selected cell and then repopulate the grid
			DevExpress.XtraGrid.Views.Grid.GridView view = m_enGridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
			int rowHandle = view.FocusedRowHandle;
			RefreshEnterNamesPanel();
			view.FocusedRowHandle = rowHandle;
		}

		/// <summary>
		/// The current list is released only when its first SchemeId differs from
		/// m_persistedSchemeId, meaning it was not copied from the persisted list. all additionally
		/// releases the persisted list. Example: persisted 5 and current from scheme 8: false
		/// releases only the scheme-8 list. Empty lists make no calls.
		/// </summary>
		private void RollBackFileNamingDescs(bool all)
		{
			//if the list is the newly retrieved list (from names or naming scheme) then remove it
			if (m_fileNamingDescrs.Count > 0 && (((Connectivity.Services.Document.FileNamingDescription)(m_fileNamingDescrs[0])).SchemeId != m_persistedSchemeId))
			{
				m_controller.RollbackFileNamingDescriptions(m_fileNamingDescrs);
				m_fileNamingDescrs.Clear();
			}
			
			if (all && m_persistedFileNamingDescrs.Count > 0)
			{
				m_controller.RollbackFileNamingDescriptions(m_persistedFileNamingDescrs);
				m_persistedFileNamingDescrs.Clear();
			}
		}

	}
}
