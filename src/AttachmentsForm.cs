/*
 * Dialog for viewing and editing the attachments of one vault file, version by version. A track
 * bar and a version combo both set m_index, and OnIndexChanged then loads that version's
 * dependency list into the shared view model's Dependencies cache and fills the grid through
 * OnContentChanged. Attach, detach and in-grid version edits change only the cached list for the
 * current index, and only the latest version can be changed. OK asks the view model whether the
 * lists differ from the original state and verifies them, and the form acts as the property editor
 * for the grid rows.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.Connectivity.WebServices;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Common.Vault;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Document.ViewModel;
using DevExpress.XtraGrid.Views.Base;
using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for AttachmentsForm.
    /// </summary>
    public class AttachmentsForm : XtraExplorerDialog, IPropertyEditor
    {
        /// <summary>
        /// Shared state for the dialog: version list, per-index dependency cache, the file and
        /// folder, and the add, remove and verify logic used by every handler here.
        /// </summary>
        private Attachments m_viewModel;

        /// <summary>
        /// Index of the version being shown, from 0 to IndexOfLatestVersion; it is also the index
        /// into Dependencies and the value of both the track bar and the combo.
        /// </summary>
        private int m_index;
        /// <summary>
        /// Re-entrancy guard for OnIndexChanged, because setting the track bar or combo inside it
        /// raises their change events, which call it again.
        /// </summary>
        private bool m_updatingVersion;
        /// <summary>
        /// Drives the attachments grid: its property context, its rows and the selected objects
        /// that detach reads.
        /// </summary>
        private GridDriver m_gridOptions;
        /// <summary>
        /// Key passed to the grid driver and used as the persistence key of the file picker.
        /// </summary>
        private const string SERVICE_NAME = "AttachmentsForm";
        private DevExpress.XtraGrid.GridControl m_gridAttachments;
        private DevExpress.XtraGrid.Views.Grid.GridView m_viewAttachments;
        private DevExpress.XtraEditors.SimpleButton m_buttonDetach;
        private DevExpress.XtraEditors.SimpleButton m_buttonAttach;
        private DevExpress.XtraEditors.LabelControl label1;
        private System.Windows.Forms.Panel m_panelMain;
        private DevExpress.XtraEditors.SimpleButton m_buttonOK;
        private DevExpress.XtraEditors.SimpleButton m_buttonCancel;
        private System.Windows.Forms.Panel m_panelVersions;
        private DevExpress.XtraEditors.LabelControl label3;
        private DevExpress.XtraEditors.TrackBarControl m_trackVersion;
        private DevExpress.XtraEditors.CheckEdit m_checkVersions;
        private VersionComboControl m_comboVersions;


        /// <summary>
        /// Filled by InitializePropertyEdit and read by ValidatePropertyEdit. The key is the
        /// version number as text because the edit value arrives as an object and is looked up with
        /// ToString(); for example, version 4 is stored under "4".
        /// </summary>
        private System.Collections.Generic.Dictionary<string/*version number*/, FileVersion> m_mapVersionToObject = new System.Collections.Generic.Dictionary<string, FileVersion>();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.SimpleButton m_helpButton;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView3;
        private ActiveControlObject m_activeControlObject;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="viewModel">The properties the dialog will need to display and/or
        /// use upon return.</param>
        public AttachmentsForm(Attachments viewModel)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Must be set before InitializeViewAttachments and the version setup below, which read
            // it.
            m_viewModel = viewModel;

            // Register window as active control.
            m_activeControlObject = new AttachmentsFormControlObject(this,
                m_gridAttachments, this);
            // Registered here and removed in OnClosing, so the pair must stay matched.
            ExplorerApp.Application.ActiveControlManager.AddControl(m_activeControlObject);

            // Replaces the designer's main view with a multi-select view whose SelectionChanged
            // drives the Detach button.
            InitializeViewAttachments();

			// Starts on the latest version; the track bar then spans every index from 0 to the
			// latest, one step at a time.
			m_index = m_viewModel.IndexOfLatestVersion;
			m_trackVersion.Properties.Maximum = m_viewModel.IndexOfLatestVersion;
			m_trackVersion.Properties.Minimum = 0;
			m_trackVersion.Properties.TickFrequency = 1;
			m_trackVersion.Properties.LargeChange = 1;
			m_trackVersion.Properties.SmallChange = 1;
            m_comboVersions.SetVersionList(m_viewModel.Versions, "{0}", Resource.attachmentsVersionLatest, false);

            // Rows are not opened on double-click and the explorer object menus are off.
            m_gridOptions = new GridDriver(m_gridAttachments, SERVICE_NAME);
			m_gridOptions.ExecuteDefaultCommandOnDblClk = false;
			m_gridOptions.EnableExplorerObjectMenus = false;

            // Finds the position of the requested version number by counting through Versions. If
            // it is absent, the count runs past the end and is clamped to the track bar maximum;
            // with indices 0 to 2 and no match, versionIndex 3 becomes 2, the latest.
            if (m_viewModel.VersionSelected)
            {
	            int versionIndex = 0;
	            foreach (FileVersion ver in m_viewModel.Versions)
	            {
		            if (ver.VersionNumber == m_viewModel.SelectedFileVersionNumber)
		            {
			            break;
		            }
		            versionIndex++;
	            }

	            m_index = m_trackVersion.Properties.Maximum >= versionIndex ? versionIndex : m_trackVersion.Properties.Maximum;
            }
            else
            {
	            // When no version was requested, the versions panel is turned off; if the check
	            // state changes, m_checkVersions_CheckedChanged hides the panel and widens the
	            // main panel.
	            m_checkVersions.Checked = false;
            }

			// Loads the grid for m_index and sets the Attach button and the title.
			OnIndexChanged();
			// The handler ignores its arguments, so nulls are enough to set the initial Detach
			// state.
			this.m_viewAttachments_SelectionChanged(null, null);
			// The message bar is configured here, and AttachmentsForm_Load decides whether it is
			// shown.
			this.PopupMessageBarControl.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.InformationIcon);
			this.PopupMessageBarControl.Message = Resource.permissionsCloakedObjectsShort;
			this.PopupMessageBarControl.Click += new EventHandler(PopupMessageBarControl_Click);
        }

        /// <summary>
        /// Builds the view in code after InitializeComponent and makes it the grid's main view,
        /// replacing the designer's gridView3.
        /// </summary>
        private void InitializeViewAttachments()
        {
            m_viewAttachments = new DevExpress.XtraGrid.Views.Grid.GridView();

            ((ISupportInitialize)(m_viewAttachments)).BeginInit();
            m_viewAttachments.ChildGridLevelName = null;
            m_viewAttachments.GroupFormat = global::Connectivity.Explorer.Document.Resource.attachmentsGroupFormat;
            m_viewAttachments.GroupPanelText = global::Connectivity.Explorer.Document.Resource.attachmentsGroupPanelText;
            m_viewAttachments.Name = "m_viewAttachments";
            m_viewAttachments.OptionsNavigation.UseTabKey = false;
            m_viewAttachments.OptionsSelection.MultiSelect = true;
            m_viewAttachments.PreviewFieldName = null;
            m_viewAttachments.VertScrollTipFieldName = null;
            m_viewAttachments.ViewCaption = null;
            m_viewAttachments.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.m_viewAttachments_SelectionChanged);
            ((ISupportInitialize)(m_viewAttachments)).EndInit();

            m_gridAttachments.MainView = m_viewAttachments;
        }

        /// <summary>
        /// Refills the grid from the cached dependency list of the current index. Registering this
        /// form as the provider's PropertyEditor routes the grid's property edits to the
        /// IPropertyEditor methods below. Dependencies[m_index] must already be loaded, which
        /// OnIndexChanged ensures.
        /// </summary>
        private void OnContentChanged()
        {
	        PropertyProvider propertyContext = 
		        ExplorerApp.PropertyManager.GetProviderCache(typeof(FileVersionExplorerObject));
			propertyContext.ValueProvider.PropertyEditor = this;

	        m_gridOptions.SetContext(propertyContext, null, true);
	        m_gridOptions.AddObjects(
		        m_viewModel.GetAttachments(m_viewModel.Dependencies[m_index]));
			m_gridOptions.Apply();
        }


		/// <summary>
		/// Brings the track bar, the combo, the grid, the Attach button and the title in line with
		/// m_index. Both controls call back into this method when their value is set, so the guard
		/// makes those nested calls return at once.
		/// </summary>
		private void OnIndexChanged()
		{
			if (m_updatingVersion)
				return;

			m_updatingVersion = true;

			m_trackVersion.Value = m_index;
			m_comboVersions.SelectedIndex = m_index;

	        // Dependencies are fetched from the server lazily, once per version index, and then
	        // reused, so edits made at that index survive switching versions.
	        if (m_viewModel.Dependencies[m_index] == null)
	        {
				m_viewModel.Dependencies[m_index] = 
					RequestWrapper.GetChildDependenciesRequestWrapper(
					m_viewModel.GetVersionFromIndex(m_index), 
					Connectivity.Services.Document.File.Attributes.Paging);

		        // The first load of the latest version is copied into LatestOrigDeps, so the view
		        // model keeps the list as it was before any edit made in this dialog.
		        if (m_index == m_viewModel.IndexOfLatestVersion)
		        {
			        m_viewModel.LatestOrigDeps = new FileVersion.Dependency[
				        m_viewModel.Dependencies[m_index].Count];
			        m_viewModel.Dependencies[m_index].CopyTo(m_viewModel.LatestOrigDeps);
		        }
	        }

			OnContentChanged();

			// Only the latest version can receive new attachments; older versions are read-only.
			if (m_index == m_viewModel.IndexOfLatestVersion)
			{
				m_buttonAttach.Enabled = true;
	   		}
	        else
	        {
				m_buttonAttach.Enabled = false;
	        }

			// The title uses the combo's selected item, so the combo must be updated first, as it
			// is above.
			this.Text = string.Format(global::Connectivity.Explorer.Document.Resource.attachmentsTitle,
				m_viewModel.File.Name, m_comboVersions.SelectedItem);

			// Not reached if a step above throws, which would leave later index changes ignored.
			m_updatingVersion = false;
		}

        /// <summary>
        /// Designer-generated layout and event wiring; the Load, Closing and control change
        /// handlers below are attached here.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = 
				new System.ComponentModel.ComponentResourceManager(typeof(Connectivity.Explorer.Document.AttachmentsForm));
			this.m_gridAttachments = new DevExpress.XtraGrid.GridControl();
			this.gridView3 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.m_buttonDetach = new DevExpress.XtraEditors.SimpleButton();
			this.m_buttonAttach = new DevExpress.XtraEditors.SimpleButton();
			this.label1 = new DevExpress.XtraEditors.LabelControl();
			this.m_panelMain = new System.Windows.Forms.Panel();
			this.m_helpButton = new DevExpress.XtraEditors.SimpleButton();
			this.m_checkVersions = new DevExpress.XtraEditors.CheckEdit();
			this.m_buttonOK = new DevExpress.XtraEditors.SimpleButton();
			this.m_buttonCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_panelVersions = new System.Windows.Forms.Panel();
			this.m_trackVersion = new DevExpress.XtraEditors.TrackBarControl();
			this.m_comboVersions = new Connectivity.Explorer.Document.VersionComboControl();
			this.label3 = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.m_gridAttachments)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
			this.m_panelMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_checkVersions.Properties)).BeginInit();
			this.m_panelVersions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_trackVersion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_trackVersion.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_comboVersions.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// m_gridAttachments
			// 
			resources.ApplyResources(this.m_gridAttachments, "m_gridAttachments");
			this.m_gridAttachments.MainView = this.gridView3;
			this.m_gridAttachments.Name = "m_gridAttachments";
			this.m_helpProviderDialog.SetShowHelp(this.m_gridAttachments, ((bool)(resources.GetObject("m_gridAttachments.ShowHelp"))));
			this.m_gridAttachments.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																											 this.gridView3});
			// 
			// gridView3
			// 
			this.gridView3.GridControl = this.m_gridAttachments;
			resources.ApplyResources(this.gridView3, "gridView3");
			this.gridView3.Name = "gridView3";
			// 
			// gridView2
			// 
			resources.ApplyResources(this.gridView2, "gridView2");
			this.gridView2.Name = "gridView2";
			// 
			// gridView1
			// 
			resources.ApplyResources(this.gridView1, "gridView1");
			this.gridView1.Name = "gridView1";
			// 
			// m_buttonDetach
			// 
			resources.ApplyResources(this.m_buttonDetach, "m_buttonDetach");
			this.m_buttonDetach.Name = "m_buttonDetach";
			this.m_helpProviderDialog.SetShowHelp(this.m_buttonDetach, ((bool)(resources.GetObject("m_buttonDetach.ShowHelp"))));
			this.m_buttonDetach.Click += new System.EventHandler(this.m_buttonDetach_Click);
			// 
			// m_buttonAttach
			// 
			resources.ApplyResources(this.m_buttonAttach, "m_buttonAttach");
			this.m_buttonAttach.Name = "m_buttonAttach";
			this.m_helpProviderDialog.SetShowHelp(this.m_buttonAttach, ((bool)(resources.GetObject("m_buttonAttach.ShowHelp"))));
			this.m_buttonAttach.Click += new System.EventHandler(this.m_buttonAttach_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.m_helpProviderDialog.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
			// 
			// m_panelMain
			// 
			resources.ApplyResources(this.m_panelMain, "m_panelMain");
			this.m_panelMain.Controls.Add(this.m_helpButton);
			this.m_panelMain.Controls.Add(this.m_checkVersions);
			this.m_panelMain.Controls.Add(this.m_gridAttachments);
			this.m_panelMain.Controls.Add(this.label1);
			this.m_panelMain.Controls.Add(this.m_buttonOK);
			this.m_panelMain.Controls.Add(this.m_buttonCancel);
			this.m_panelMain.Name = "m_panelMain";
			this.m_helpProviderDialog.SetShowHelp(this.m_panelMain, ((bool)(resources.GetObject("m_panelMain.ShowHelp"))));
			// 
			// m_helpButton
			// 
			resources.ApplyResources(this.m_helpButton, "m_helpButton");
			this.m_helpButton.Name = "m_helpButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
			this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
			// 
			// m_checkVersions
			// 
			resources.ApplyResources(this.m_checkVersions, "m_checkVersions");
			this.m_checkVersions.Name = "m_checkVersions";
			this.m_checkVersions.Properties.AutoWidth = true;
			this.m_checkVersions.Properties.Caption = resources.GetString("m_checkVersions.Properties.Caption");
			this.m_helpProviderDialog.SetShowHelp(this.m_checkVersions, ((bool)(resources.GetObject("m_checkVersions.ShowHelp"))));
			this.m_checkVersions.CheckedChanged += new System.EventHandler(this.m_checkVersions_CheckedChanged);
			// 
			// m_buttonOK
			// 
			resources.ApplyResources(this.m_buttonOK, "m_buttonOK");
			this.m_buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_buttonOK.Name = "m_buttonOK";
			this.m_helpProviderDialog.SetShowHelp(this.m_buttonOK, ((bool)(resources.GetObject("m_buttonOK.ShowHelp"))));
			this.m_buttonOK.Click += new System.EventHandler(this.m_buttonOK_Click);
			// 
			// m_buttonCancel
			// 
			resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
			this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_buttonCancel.Name = "m_buttonCancel";
			this.m_helpProviderDialog.SetShowHelp(this.m_buttonCancel, ((bool)(resources.GetObject("m_buttonCancel.ShowHelp"))));
			// 
			// m_panelVersions
			// 
			resources.ApplyResources(this.m_panelVersions, "m_panelVersions");
			this.m_panelVersions.Controls.Add(this.m_trackVersion);
			this.m_panelVersions.Controls.Add(this.m_comboVersions);
			this.m_panelVersions.Controls.Add(this.label3);
			this.m_panelVersions.Name = "m_panelVersions";
			this.m_helpProviderDialog.SetShowHelp(this.m_panelVersions, ((bool)(resources.GetObject("m_panelVersions.ShowHelp"))));
			// 
			// m_trackVersion
			// 
			resources.ApplyResources(this.m_trackVersion, "m_trackVersion");
			this.m_trackVersion.Name = "m_trackVersion";
			this.m_trackVersion.Properties.Orientation = ((System.Windows.Forms.Orientation)(resources.GetObject("m_trackVersion.Properties.Orientation")));
			this.m_helpProviderDialog.SetShowHelp(this.m_trackVersion, ((bool)(resources.GetObject("m_trackVersion.ShowHelp"))));
			this.m_trackVersion.ValueChanged += new System.EventHandler(this.m_trackVersion_ValueChanged);
			// 
			// m_comboVersions
			// 
			resources.ApplyResources(this.m_comboVersions, "m_comboVersions");
			this.m_comboVersions.Name = "m_comboVersions";
			this.m_comboVersions.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																													new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_comboVersions.Properties.Buttons"))))});
			this.m_comboVersions.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.m_helpProviderDialog.SetShowHelp(this.m_comboVersions, ((bool)(resources.GetObject("m_comboVersions.ShowHelp"))));
			this.m_comboVersions.SelectedIndexChanged += new System.EventHandler(this.m_comboVersions_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.m_helpProviderDialog.SetShowHelp(this.label3, ((bool)(resources.GetObject("label3.ShowHelp"))));
			// 
			// AttachmentsForm
			// 
			this.AcceptButton = this.m_buttonOK;
			this.Appearance.Options.UseFont = true;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_buttonCancel;
			this.Controls.Add(this.m_buttonAttach);
			this.Controls.Add(this.m_buttonDetach);
			this.Controls.Add(this.m_panelVersions);
			this.Controls.Add(this.m_panelMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.HelpKeyword = "ID_attachments.htm";
			this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "AttachmentsForm";
			this.PersistLocation = true;
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
			this.Load += new EventHandler(AttachmentsForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.m_gridAttachments)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
			this.m_panelMain.ResumeLayout(false);
			this.m_panelMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_checkVersions.Properties)).EndInit();
			this.m_panelVersions.ResumeLayout(false);
			this.m_panelVersions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_trackVersion.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_trackVersion)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_comboVersions.Properties)).EndInit();
			this.ResumeLayout(false);
		}

        /// <summary>
        /// Detach is enabled only on the latest version and only while at least one row is
        /// selected.
        /// </summary>
        private void m_viewAttachments_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
	        if (m_index == m_viewModel.IndexOfLatestVersion &&
		        m_viewAttachments.SelectedRowsCount != 0)
	        {
		        this.m_buttonDetach.Enabled = true;
	        }
	        else
	        {
		        this.m_buttonDetach.Enabled = false;
	        }

        }

        private void m_buttonDetach_Click(object sender, EventArgs e)
        {
	        // Removes every selected attachment from the current version's list and refreshes the
	        // grid only if at least one removal succeeded.
	        bool modified = false;
	        foreach (FileVersionExplorerObject fileObj in m_gridOptions.GetSelectedObjects())
	        {
		        if (m_viewModel.RemoveAttachment(
			        m_viewModel.Dependencies[m_index],
			        fileObj.FileVersion))
		        {
			        modified = true;
		        }
	        }

	        if (modified)
	        {
		        OnContentChanged();
	        }
        }

        private void m_buttonAttach_Click(object sender, EventArgs e)
        {
            // Opens the vault file picker at the file's own folder, with the standard filters and
            // the dialog's help topic.
            SelectVaultEntityWrapper.Settings settings = new SelectVaultEntityWrapper.Settings();
            settings.Title = Resource.attachFilesTitle;
            settings.CurrentFolder = m_viewModel.Folder;
            settings.CurrentFile = m_viewModel.File;
            settings.UseDefaultFilters = true;
            settings.DisplayRestrictionsFormAction = new Action<ArrayList>(DuplicateFileUtil.DisplayRestrictionsForm);
            settings.HelpContext = "ID_attachments.htm";
            settings.PersistenceKey = SERVICE_NAME;
            
            SelectVaultEntityWrapper selectFiles = new SelectVaultEntityWrapper();
            SelectVaultEntityWrapper.Results results = selectFiles.SelectVaultFiles(settings);

            // Nothing is changed when the picker is cancelled.
            if (!results.Cancelled)
            {
                ArrayList restrictionsList = new ArrayList();
                ArrayList restrictedFileIds = new ArrayList();

                // Get existing dependencies so we know which are manual and which are bom deps.
                System.Collections.Generic.List<FileVersion.Dependency> deps =
					RequestWrapper.GetChildDependenciesRequestWrapper(
					m_viewModel.File.FileVersion, 
					Connectivity.Services.Document.File.Attributes.Paging);

                // The id-to-version map lets server restrictions, which name a version id, be
                // traced back to the picked version.
                FileVersion[] selectedVersions = results.GetSelectedFilesAsFileVersionArray();
                System.Collections.Generic.Dictionary<long/*version Ids*/, FileVersion> mapVersions = 
                    new System.Collections.Generic.Dictionary<long, FileVersion>(selectedVersions.Length);
                foreach (FileVersion fileVersion in selectedVersions)
                    mapVersions[fileVersion.Id] = fileVersion;
            
                // Ids of picked versions the server restricted; these are never added.
                ArrayList restrictedVersionIDs = new ArrayList(selectedVersions.Length);

                // Verify dependencies.
                System.Collections.Generic.List<FileVersion.Dependency> newDeps = 
                    new System.Collections.Generic.List<FileVersion.Dependency>();
                // Builds a proposed dependency from the file's current version to each picked
                // version. The path is the first parent folder's full name, then '/', then the
                // version name. These proposals are sent to the server for restriction checks
                // only.
                foreach (FileVersion fileVersion in selectedVersions)
                {
                    newDeps.Add(new FileVersion.Dependency(
                        m_viewModel.File.FileVersion, 
                        fileVersion, 
                        true, 
                        null, 
                        null, 
                        false, 
                        fileVersion.File.ParentFolders(ConnectionManager.Instance.Connection)[0].FullName + System.IO.Path.AltDirectorySeparatorChar + fileVersion.VersionName));
                }
                System.Collections.Generic.List<FileVersion.DependencyRestriction> restrictions =
                    RequestWrapper.GetChildDependencyRestrictionsRequestWrapper(
                    m_viewModel.File.FileVersion, newDeps.ToArray());

                // to start, assume all selected dependencies are manaul deps
                bool[] isManulAdds = new bool[selectedVersions.Length];

                // Each picked file starts as a manual add. If the file is already a child of this
                // file, its existing flag is copied; when that flag is false, the file gets a
                // local restriction group and is later skipped.
                int index = 0;
                foreach (FileVersion fileVersion in selectedVersions)
                {
                    isManulAdds[index] = true;
                    foreach (FileVersion.Dependency dep in deps)
                    {
                        // Files are compared, not versions, so any version of an existing child
                        // counts as a match.
                        if (fileVersion.File.Equals(dep.Child.File))
                        {
                            isManulAdds[index] = dep.IsManulAdd;
                            if (dep.IsManulAdd)
                            {
                                break;
                            }

                            // Restrictions are grouped per version, so several reasons for one
                            // file end up in one group.
                            RestrictionGroup rg = 
                                Attachments.DependencyRestrictionGroup.GetFileRestrictions(restrictionsList, fileVersion);
                            if (rg == null)
                            {
                                rg = new Attachments.DependencyRestrictionGroup(fileVersion);
                                restrictionsList.Add(rg);
                            }
                            rg.AddRestriction(FileVersion.DependencyRestriction.Reason.ManualDependencyDefinedOnChildByAnotherParent,
                                string.Format(Resource.attachRestrictionInfo, fileVersion.Name));                        
                            break;
                        }
                    }
                    index++;
                }

                // Add the restrictions that came back from the server.
                foreach (FileVersion.DependencyRestriction restriction in restrictions)
                {
                    // Get file version that corresponds to the restrictions.
                    FileVersion version = mapVersions[restriction.Version];

                    // Server restrictions are added to the same groups as the local ones. Example:
                    // picking A and B, where A is already a non-manual child, gives one group for
                    // A; the dialog is then shown for 2 selections and 1 group.
                    long id = version.Id;
                    restrictedVersionIDs.Add(id);
                    RestrictionGroup rg = 
                        Attachments.DependencyRestrictionGroup.GetFileRestrictions(restrictionsList, version);
                    if (rg == null)
                    {
                        rg = new Attachments.DependencyRestrictionGroup(version);
                        restrictionsList.Add(rg);
                    }
                    rg.AddRestriction(restriction.Code, 
                        string.Format(Resource.attachRestrictionInfo, version.Name));
                }
            
                // Any restriction requires a Yes from the user, and No or Cancel drops the whole
                // pick without adding anything.
                if (restrictionsList.Count > 0)
                {
                    DialogResult result = ShowRestrictions(
                        selectedVersions.Length, restrictionsList);
                    if (result == DialogResult.Cancel || result == DialogResult.No)
                    {
                        return;
                    }
                }

                // Output messages for top level file being in selected list.
                index = 0;
                // The same index walks selectedVersions and isManulAdds together, so both must
                // keep the picker's order.
                foreach (FileVersion fileVersion in selectedVersions)
                {
                    // A file cannot be attached to itself; picking another version of the same
                    // master gives an error instead, unless the server already restricted that
                    // version.
                    if (m_viewModel.File.MasterId != fileVersion.File.MasterId)
                    {
                        bool restricted = restrictedVersionIDs.Contains(fileVersion.Id);
                    
                        // We can't make BOM links to us (they become manual dependencies
                        // in the process of attempting to save the 'copy').  So we check
                        // to be sure that it's not on the existing list, where manul adds
                        // are identified as such.
                        if (isManulAdds[index] && !restricted)
                        {
                            // Added to the current version's list; the picker is only reachable
                            // while the latest version is shown.
                            m_viewModel.AddAttachment(
                                m_viewModel.Dependencies[m_index],
                                fileVersion, 
                                m_viewModel.GetVersionFromIndex(m_index));
                        }
                    }
                    else if (!restrictedVersionIDs.Contains(fileVersion.Id))
                    {
                        Library.ShowError(string.Format(Resource.attachRestrictDependantswFile,
                            m_viewModel.File.Name), Resource.errorDlgTitle);
                    }
                    index++;
                }
            
                // Refreshes the grid once after every addition.
                OnContentChanged();
            }
        }

        /// <summary>
        /// Decides the dialog result. Unchanged dependencies close the dialog as Cancel. A failed
        /// verification asks the user, and No keeps the dialog open. Yes drops the restricted
        /// attachments from the latest list and closes with OK.
        /// </summary>
        private void m_buttonOK_Click(object sender, EventArgs e)
        {
	        ArrayList restrictions;
	        // Null from the view model is treated the same as no change.
	        FileVersion.Dependency[] dependencies = m_viewModel.GetDependencies();

	        // calculate the 'diff' from the last time they did anything, starting with the original database
	        // state and evaluating through 'n' versions
	        if (dependencies == null || !m_viewModel.DependenciesChanged(dependencies))
	        {
				// Setting DialogResult closes the dialog, overriding the OK button's own result.
				DialogResult = DialogResult.Cancel;
		        return;
	        }

	        if (!m_viewModel.VerifyDependencies(dependencies, out restrictions))
	        {
		        // The selection count passed in is the size of the latest list, so the restriction
		        // list is shown unless it covers every attachment as one item.
		        DialogResult result = ShowRestrictions(
			        m_viewModel.Dependencies[m_viewModel.IndexOfLatestVersion].Count, 
			        restrictions);
		        if (result == DialogResult.Cancel || result == DialogResult.No)
		        {
					// None stops the OK button from closing the form, so the user can keep
					// editing.
					DialogResult = DialogResult.None;
			        return;
		        }

		        // Each restricted version is taken out of the latest version's list before closing
		        // with OK.
		        foreach (Attachments.DependencyRestrictionGroup group in restrictions)
		        {
			        m_viewModel.RemoveAttachment(
				        m_viewModel.Dependencies[m_viewModel.IndexOfLatestVersion], 
				        group.GetRestrictedVersion());
		        }
	        }

			DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Shows the restrictions as a Yes/No question and returns the user's answer. The item list
        /// is shown unless there is exactly one group and it covers every selection; for example, 1
        /// group out of 1 hides it, while 1 out of 3, or 2 out of 2, shows it. A single group gets
        /// the singular title and its restriction text in the info line.
        /// </summary>
        private DialogResult ShowRestrictions(
	        int numSelections, ArrayList rrList)
        {
	        string title, info, warning, listing;

	        using (Explorer.Framework.RestrictionsDialog dlg = 
				        new Explorer.Framework.RestrictionsDialog(rrList))
	        {
		        dlg.ItemsDisplay = 
			        rrList.Count != numSelections || 
			        rrList.Count > 1;

		        if (rrList.Count == 1)
		        {
			        title = global::Connectivity.Explorer.Document.Resource.attachRestrictionTitle;
			        Explorer.Framework.RestrictionsDialog.IRestrictionReasonPair reason = 
				        rrList[0] as Explorer.Framework.RestrictionsDialog.IRestrictionReasonPair;
			        info = string.Format(global::Connectivity.Explorer.Document.Resource.attachRestrictionInfo, reason.Restriction);
		        }
		        else
		        {
			        title = global::Connectivity.Explorer.Document.Resource.attachRestrictionTitlePlural;
			        info = global::Connectivity.Explorer.Document.Resource.attachRestrictionInfoPlural;
		        }
		        warning = global::Connectivity.Explorer.Document.Resource.attachRestrictionWarning;
		        listing = global::Connectivity.Explorer.Document.Resource.attachRestrictionListing;

		        dlg.Buttons = Explorer.Framework.RestrictionsDialog.ButtonConfiguration.YesNo;
		        dlg.Type = Explorer.Framework.RestrictionsDialog.DialogType.Question;
		        dlg.SetMessagesExplicit(title, info, warning, listing);
		        return dlg.ShowDialog();
	        }
        }

        /// <summary>
        /// Any pending grid population is stopped before the form and its components are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            m_gridOptions.CancelPopulate();

            if (disposing)
            {
	            if (components != null)
	            {
		            components.Dispose();
	            }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Both version controls set m_index and then OnIndexChanged, which syncs the other control
        /// while the guard blocks the echo.
        /// </summary>
        private void m_trackVersion_ValueChanged(object sender, System.EventArgs e)
        {
	        m_index = m_trackVersion.Value;
	        OnIndexChanged();
        }

        private void m_comboVersions_SelectedIndexChanged(object sender, System.EventArgs e)
        {
	        m_index = m_comboVersions.SelectedIndex;
	        OnIndexChanged();
        }

        /// <summary>
        /// Showing the panel moves the main panel right by the panel's width and narrows it by the
        /// same amount; hiding reverses this, so the two branches must stay symmetric. Example:
        /// with a 120-wide panel, Left 10 and Width 500 become 130 and 380.
        /// </summary>
        private void m_checkVersions_CheckedChanged(object sender, System.EventArgs e)
        {
	        if (m_checkVersions.Checked == true)
	        {
		        m_panelVersions.Visible = true;
		        m_panelMain.Left = m_panelMain.Left + m_panelVersions.Width;
		        m_panelMain.Width = m_panelMain.Width - m_panelVersions.Width;
	        }
	        else
	        {
		        m_panelVersions.Visible = false;
		        m_panelMain.Left = m_panelMain.Left - m_panelVersions.Width;
		        m_panelMain.Width = m_panelMain.Width + m_panelVersions.Width;
		        // Hiding the panel returns to the latest version, which reloads the grid through
		        // the combo's change handler.
		        m_comboVersions.SelectedIndex = m_viewModel.IndexOfLatestVersion;
	        }
        }

        private void m_helpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }


        /// <summary>
        /// Unregisters the object added in the constructor.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Remove window from active control list.
            ExplorerApp.Application.ActiveControlManager.RemoveControl(m_activeControlObject);
        }

        #region IPropertyEditor Members

        /// <summary>
        /// Grid properties can be edited only while the latest version is shown, matching the
        /// Attach and Detach rules.
        /// </summary>
        public bool IsPropertyEditable(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
        {
            if (m_index == m_viewModel.IndexOfLatestVersion)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Prepares the combo editor for a file version row. It lists the version numbers of that
        /// row's file and records each version in m_mapVersionToObject for ValidatePropertyEdit.
        /// Rows or editors of other types are left alone.
        /// </summary>
        public void InitializePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, DevExpress.XtraEditors.BaseEdit editor)
        {
            FileVersionExplorerObject fileVersionExplorerObj = explorerObject as FileVersionExplorerObject;
            if (fileVersionExplorerObj == null)
                return;

            DevExpress.XtraEditors.ComboBoxEdit cmbBox = editor as DevExpress.XtraEditors.ComboBoxEdit;
            if (cmbBox == null)
                return;

            // Both the combo items and the map are cleared, so each edit session sees only the
            // versions of the row being edited.
            cmbBox.Properties.Items.Clear();
            m_mapVersionToObject.Clear();

            System.Collections.Generic.List<int> dataSource = new System.Collections.Generic.List<int>();
            foreach (FileVersion fileVersion in RequestWrapper.GetFileVersionsRequestWrapper(
				                fileVersionExplorerObj.FileVersion.File, /*only latest files*/true))
            {
                m_mapVersionToObject[fileVersion.VersionNumber.ToString()] = 
                    fileVersion;

                dataSource.Add(fileVersion.VersionNumber);
            }

            // Items are integers while the map keys are their text form; ValidatePropertyEdit
            // bridges the two with ToString.
            cmbBox.Properties.Items.AddRange(dataSource.ToArray());
        }

        /// <summary>
        /// Accepts a new version for a row only if it was one of the versions offered by
        /// InitializePropertyEdit. It then adds that version to the current list and swaps the
        /// row's object for one wrapping it.
        /// </summary>
        public bool ValidatePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object editValue, ref string errorText)
        {
            FileVersionExplorerObject origFileVersionExplorerObj = explorerObject as FileVersionExplorerObject;
            if (origFileVersionExplorerObj == null)
                return false;

            FileVersion latestFileVersion = null;

            if (m_mapVersionToObject.ContainsKey(editValue.ToString()))
            {
                latestFileVersion = m_mapVersionToObject[editValue.ToString()];
            }

            // An unknown value is rejected, which leaves both the list and the row unchanged.
            if (latestFileVersion == null)
            {
                return false;
            }

            m_viewModel.AddAttachment(
                m_viewModel.Dependencies[m_index],
                latestFileVersion,
                m_viewModel.GetVersionFromIndex(m_index));

			// the list isn't updated until all the property editors run; this just updated the value
	        m_gridOptions.ReplaceObject(
		        origFileVersionExplorerObj,
		        new FileVersionExplorerObject(latestFileVersion),
		        true);

            // If no error occurs, return true.
            return true;
        }

		/// <summary>
		/// Display values are left as they are.
		/// </summary>
		public void UpdateDisplayValue(Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, ref object editValue)
		{
		}
		#endregion

		#region ActiveControlObject Subclass

		/// <summary>
		/// Active control object.
		/// </summary>
		private class AttachmentsFormControlObject : ActiveControlObject
		{
			/// <summary>
			/// Exposes the attachments grid to the application's active control manager. The tag is
			/// the owning form, the customizer comes from the grid's Tag, and the commands come
			/// from the grid driver.
			/// </summary>
			private AttachmentsForm m_attachmentsForm;
			private Control m_control;

			public AttachmentsFormControlObject(
				AttachmentsForm attachmentsForm,
				Control ctrl,
				object tag)
			{
				m_attachmentsForm = attachmentsForm;
				m_control = ctrl;
			}

			#region ActiveControlObject Overrides

			public ICustomizer Customizer
			{
				get
				{
					return m_control.Tag as ICustomizer;
				}
			}

			public Control Control
			{
				get
				{
					return m_control;
				}
			}

			public object Tag
			{
				get
				{
					return m_attachmentsForm;
				}
			}

			/// <summary>
			/// No selection set is offered to the manager.
			/// </summary>
			public ExplorerSelectionSet SelectionSet
			{
				get
				{
					return null;
				}
			}

			public CommandProviderSet CommandProviders
			{
				get
				{
					return m_attachmentsForm.m_gridOptions.DefaultProviderSet;
				}
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// The message bar set up in the constructor is shown only when the view model reports
		/// cloaked attachments.
		/// </summary>
		private void AttachmentsForm_Load(object sender, EventArgs e)
		{
			if (m_viewModel.CloakedAttachments)
			{
				this.PopupMessageBarControl.Show();
			}
			else
			{
				this.PopupMessageBarControl.Hide();
			}
		}

		/// <summary>
		/// Clicking the bar shows the full cloaked-objects message, which is longer than the bar's
		/// short text.
		/// </summary>
		private void PopupMessageBarControl_Click(object sender, EventArgs e)
		{
			Library.ShowError(Resource.permissionsCloakedObjects, Resource.inadequatePermissionsTitle);
		}
	}
}
