/*
 * Shows the files attached to a document in a grid, one set for each version, and lets the user
 * attach, detach, pin and re-version them. Callers load a shared table through one of the SetFiles
 * overloads. Each key of the table is a version string, and each value maps a File to its pin
 * flag. CreateDataSource drops cloaked files, and OnContentChanged turns the shown version's map
 * into grid rows through the file filter and a property provider. The buttons, the slider and the
 * grid edits change that table and rebuild the grid, and GetFiles reads the latest version's entry
 * back. Selection changes, application data changes and hot-cell clicks are passed on through
 * events and registered handlers.
 */
namespace Connectivity.Explorer.Document
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
	using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;

    using Connectivity.Explorer.Framework;
    using Connectivity.Services.Document;
    using Connectivity.Explorer.Document.Dialogs;
    using Connectivity.Common;
    using Connectivity.Request.Foundation.Currency;

    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;
    using DevExpress.XtraEditors.Repository;

	public partial class FileAttachmentControl : System.Windows.Forms.UserControl, ActiveControlObject, IPropertyEditor, IHotCellHandler, INavigatorHandler, IHotCellHandlerRegister
	{
		#region CLASSES

		/// <summary>
		/// Decides whether the Attach and Detach buttons can appear and whether grid cells can be
		/// edited; ReadOnly is true for every value except EDIT_MODE.
		/// </summary>
		public enum ControlMode
		{
            VIEW_MODE = 1,
            EDIT_MODE = 2
        }

        /// <summary>
        /// Receives the object whose row became the active or reported selection.
        /// </summary>
        public delegate void FocusedRowChanged(IExplorerObject obj);
        /// <summary>
        /// Lets a subscriber screen the files the user picked before they are attached; each file
        /// comes in with its pin set to false, and only the returned versions are attached.
        /// </summary>
        public delegate List<FileVersion> SendNewAttachedFiles(List<FileVersionAndPin> newAttachedFils);
        /// <summary>
        /// Lets a subscriber screen the selected rows before they are detached; each item in the
        /// returned list must be a FileVersionExplorerObject, because the detach code casts each
        /// one to that type.
        /// </summary>
        public delegate List<FileVersionExplorerObject> SendNewDetachedFiles(System.Collections.IList newDetachedFiles);

        #endregion

        private SimpleButton m_btnAttach;
        private SimpleButton m_btnDetach;
        private SimpleButton m_btnAuxFiles;

        private System.Windows.Forms.Label m_lblAttachedFiles;
        private System.Windows.Forms.Label m_lblVersion;

		private DevExpress.XtraGrid.GridControl m_attachmentsGridCtrl;
		private DevExpress.XtraGrid.Views.Grid.GridView m_attachmentsGridView;
		private CheckBox m_chkShowAllIterations;
        private RepositoryItemComboBox m_comboEditor;
        private RepositoryItemCheckEdit m_checkEditor;

        /// <summary>
        /// Raised from the selection set's active-selection change, and from the first mouse-up
        /// after a default version has been selected.
        /// </summary>
        public event FocusedRowChanged OnFocusedRowChanged;
        public event SendNewAttachedFiles OnAttachedFiles;
        public event SendNewDetachedFiles OnDetachedFiles;

        //Created HotcellHandlers registry for multiple hotcell columns 
        private static Dictionary<string, IHotCellHandler> m_hotCellHandlers = new Dictionary<string,IHotCellHandler>();

        /// <summary>
        /// Set by EnableExplorerObjectMenus; when true, a right-click on a row shows the menu that
        /// ExplorerContextMenu.GetMenu returns for the focused object's type.
        /// </summary>
        private bool m_bShowPopupMenu = false;

		private Container components = null;

		/// <summary>
		/// The slider is created inside InitializeComponent, so its event can only be wired after
		/// that call. SetParameters still has to be called afterwards to choose the mode and turn
		/// on pinning, the slider or auxiliary files.
		/// </summary>
		public FileAttachmentControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Moving the slider shows another version's attachments through
            // m_sliderControl_SelectedRevChanged.
            m_sliderControl.SelectedRevChanged += new SelectedRevChangedHandler(m_sliderControl_SelectedRevChanged);

            // 
            // m_btnAuxFiles
            // 
            this.m_btnAuxFiles.Click += new EventHandler(m_btnAuxFiles_Click);


            m_selectionSet = new ExplorerSelectionContainer();

			// overwrite what's in the grid with this alternative driver.
			m_gridDriver = new GridDriver(m_attachmentsGridCtrl, string.Empty );
			m_gridDriver.SelectionSet = m_selectionSet;
            m_gridDriver.PopulateComplete += new EventHandler(m_gridDriver_PopulateComplete);
            m_gridDriver.SelectionChanged += new System.EventHandler<GridDriver.SelectionChangedEventArgs>(m_gridDriver_SelectionChanged);

            m_selectionSet.ActiveSelectionChanged += new EventHandler(m_selectionSet_ActiveSelectionChanged);

            this.m_attachmentsGridCtrl.MouseUp += new MouseEventHandler(m_attachmentsGridCtrl_MouseUp);

            // While the view sorts, m_bSorting makes the grid driver's SelectionChanged handler
            // return early.
            this.m_attachmentsGridView.StartSorting += new EventHandler(m_attachmentsGridView_StartSorting);
            this.m_attachmentsGridView.EndSorting += new EventHandler(m_attachmentsGridView_EndSorting);

            // Overrides the field's EDIT_MODE start value, so a new control is read-only until
            // SetParameters or SetMode switches it.
            m_mode = ControlMode.VIEW_MODE;
            m_supportPinning = false;
            m_supportslider = false;
            m_supportAuxFiles = false;
		}


		#region Properties

        /// <summary>
        /// The setter replaces whatever provider was set. OnContentChanged keeps a provider only
        /// when it is not a PinnedFileVersionObjectTypePropertyProvider, and otherwise builds a new
        /// one.
        /// </summary>
        public PropertyProvider PropertyProvider
        {
            get
            {
                return m_provider;
            }
            set
            {
                if (m_provider != null)
                {
                    m_provider = null;
                }
                m_provider = value;
            }
        }

        /// <summary>
        /// Set by CreateDataSource when the shown version held at least one cloaked file, which was
        /// then removed from that version's map.
        /// </summary>
        public bool FileCloaked
        {
            get
            {
                return m_fileCloaked;
            }
            set
            {
                m_fileCloaked = value;
            }
        }
        /// <summary>
        /// Stored and also copied to the grid customizer's context, so the layout is kept under the
        /// service name.
        /// </summary>
        public string ServiceName
        {
            get
            {
                return m_serviceName;
            }
            set
            {
                m_serviceName = value;
                m_gridDriver.Customizer.Context = m_serviceName;
            }
        }

        /// <summary>
        /// The context name of the grid's customizer, under which its layout is kept; setting
        /// ServiceName sets it as well.
        /// </summary>
        public string Context
        {
            get
            {
                return m_gridDriver.Customizer.Context;
            }
            set
            {
                m_gridDriver.Customizer.Context = value;
            }
        }

        /// <summary>
        /// Returns the table's own dictionary for the shown version, so any change a caller makes
        /// is seen by the control. Returns null when that version has no entry.
        /// </summary>
        public Dictionary<File, bool> CurrentAttachedFiles
        {
            get
            {
                if (m_attachmentsPinnedHashtable.ContainsKey(m_currentVersion))
                {
                    return m_attachmentsPinnedHashtable[m_currentVersion];
                }
                else
                {
                    return null;
                }
            }
        }

        public FileFilter Filter
        {
            get
            {
                return m_fileFilter;
            }
        }

        /// <summary>
        /// The getter reads the driver's flag, but the setter always turns the driver's own menus
        /// off and stores the value for this control's right-click handling instead.
        /// </summary>
        public bool EnableExplorerObjectMenus
        {
            get
            {
                return m_gridDriver.EnableExplorerObjectMenus;
            }
            set
            {
                m_bShowPopupMenu = value;
                m_gridDriver.EnableExplorerObjectMenus = false;
            }
        }

        /// <summary>
        /// Switching the customized menu on also clears the explorer-object popup flag, so the
        /// right-click handler builds the command-configured menu.
        /// </summary>
        public bool EnableCustomizedContextMenu
        {
            get { return m_showCustomizedMenu; }
            set 
            { 
                m_showCustomizedMenu = value;
                if (m_showCustomizedMenu)
                {
                    this.EnableExplorerObjectMenus = false;
                }
            }
        }

		#endregion Properties


		#region Methods
        /// <summary>
        /// The dirty flag is set by attach, detach and aux-file actions and by AttachMarkupFile;
        /// only ClearDirty resets it.
        /// </summary>
        public void ClearDirty()
        {
            m_dirty = false;
        }
        public bool IsDirty()
        {
            return m_dirty;
        }

        /// <summary>
        /// Shows the aux-files button only when aux files are supported and the mode is EDIT_MODE.
        /// The show-all-iterations box follows supportSlider. Nothing is repopulated here, so call
        /// this before loading files.
        /// </summary>
        public void SetParameters(ControlMode mode, bool supportPinning, bool supportSlider, bool supportAuxFiles)
        {
            m_mode = mode;
            m_supportPinning = supportPinning;
            m_supportslider = supportSlider;
            m_supportAuxFiles = supportAuxFiles;
            m_chkShowAllIterations.Visible = supportSlider;

            if (m_supportAuxFiles && mode.Equals(ControlMode.EDIT_MODE))
            {
                this.m_btnAuxFiles.Visible = true;
                
            }
            else
            {
                this.m_btnAuxFiles.Visible = false;
            }
        }

        public void SetAuxFilesTitle(string title)
        {
            m_auxFilesTitle = title;
        }

        public void SetAuxFilesBtnText(string btnText)
        {
            m_btnAuxFiles.Text = btnText;
        }

        public void SetMode(ControlMode mode)
        {
            m_mode = mode;
        }

        public void SetExecuteDefaultCmdOnDblClk(bool executeDefaultCmdOnDblClk)
        {
            m_gridDriver.ExecuteDefaultCommandOnDblClk = executeDefaultCmdOnDblClk;
        }

        public void SetAuxFiles(List<FileVersion> files)
        {
            m_auxFiles = files;
        }

		/// <summary>
		/// Takes the caller's table as is, without copying it. The first key it enumerates becomes
		/// both the shown and the latest version. The grid is not populated here; Populate must be
		/// called next.
		/// </summary>
		public void SetFiles( Dictionary<string, Dictionary<File, bool>> preCalculatedPinnedListHashTable )
		{
			this.m_attachmentsPinnedHashtable = preCalculatedPinnedListHashTable;
			foreach( KeyValuePair<string, Dictionary<File, bool>> p in preCalculatedPinnedListHashTable )
			{
				m_currentVersion = p.Key;
				m_latestVersion = m_currentVersion;
				break;
			}
		}

		/// <summary>
		/// Replaces the whole table with a single entry under the current version key, which is
		/// "default" unless set earlier, mapping each file to its pin. A file that appears twice
		/// keeps the pin of its last occurrence.
		/// </summary>
		public void SetFiles(System.Collections.ArrayList fileVersionAndPin)
        {
            Dictionary<File, bool> fileList = new Dictionary<File,bool>();
            m_attachmentsPinnedHashtable = new Dictionary<string, Dictionary<File,bool>>();

            foreach (FileVersionAndPin fandp in fileVersionAndPin)
            {
                fileList[fandp.File.File] = fandp.Pin;
            }
            m_attachmentsPinnedHashtable[m_currentVersion] = fileList;
			Populate();					
        }

        /// <summary>
        /// The first element of versions becomes both the latest and the shown version, so the list
        /// must be ordered with the newest version first and must not be empty.
        /// </summary>
        public void SetFiles(ArrayList versions, System.Collections.Hashtable fileVersionAndPin)
        {
            m_latestVersion = (string)versions[0];
            m_currentVersion = (string)versions[0];
            if (m_supportslider)
            {
                m_chkShowAllIterations.Visible = true;
            }
            string[] labels = new string[versions.Count];
            int i = 0;
            m_attachmentsPinnedHashtable = new Dictionary<string, Dictionary<File, bool>>();
            foreach (string ver in versions)
            {
                labels[i] = ver;
                i++;
                // Versions whose entry in the hashtable is null get no key in the table at all.
                ArrayList fileVersionAndPin1 = (ArrayList)fileVersionAndPin[ver];
                if (fileVersionAndPin1 != null)
                {
                    Dictionary<File, bool> fileList = new Dictionary<File, bool>();

                    foreach (FileVersionAndPin fandp in fileVersionAndPin1)
                    {
                        fileList[fandp.File.File] = fandp.Pin;
                    }
                    m_attachmentsPinnedHashtable[ver] = fileList;
                }
            }
            // The slider gets one labelled stop per version, in list order. Its current position
            // is set to the newest version with notification turned off around the assignment.
            m_sliderControl.NumRevisions = versions.Count;
            m_sliderControl.RevisionLabels = labels;
            m_sliderControl.Versions = versions;
            m_sliderControl.DisableNotification = true;
            m_sliderControl.CurrentVersion = (string)versions[0];
            m_sliderControl.DisableNotification = false;


            // Populate builds the grid for m_currentVersion, which is still versions[0] at this
            // point.
            Populate();
        }


        /// <summary>
        /// Routes the grid's hot-cell calls to this control, which forwards each of them to the
        /// shared handler registered for the cell's property name.
        /// </summary>
        public void EnableHotCell()
        {
            if (null != m_gridDriver)
            {
                m_gridDriver.HotCellHandler = this;
            }
        }

        /// <summary>
        /// Always reads the latest version's entry, not the one shown on the slider. Each File is
        /// turned back into its current FileVersion with its pin flag. Returns an empty list when
        /// the latest version has no entry.
        /// </summary>
        public List<FileVersionAndPin> GetFiles()
        {
            List<FileVersionAndPin> fileAndPins = new List<FileVersionAndPin>();

            if (m_attachmentsPinnedHashtable.ContainsKey(m_latestVersion))
            {
                Dictionary<File, bool> attachedF = m_attachmentsPinnedHashtable[m_latestVersion];
                if (attachedF != null)
                {
                    List<File> filevs = new List<File>(attachedF.Keys);
                    if (filevs != null)
                    {
                        foreach (File f in filevs)
                        {
                            FileVersionAndPin version = new FileVersionAndPin(f.FileVersion, attachedF[f]);
                            fileAndPins.Add(version);
                        }
                    }
                }
            }
            return fileAndPins;
        }

      /// <summary>
        /// return set of selected rows in form of System.Collections.IList
        /// </summary>
        /// <returns></returns>
        public System.Collections.IList GetSelectedFiles()
        {
            return m_gridDriver.GetSelectedObjects();
        }

        /// <summary>
        /// Reloads the root folder, which is used as the attach dialog's starting folder and for
        /// the cloaked check, and clears the dialog's current file before the shown version is
        /// rebuilt.
        /// </summary>
        public void Populate()
        {
                m_folder = RequestWrapper.GetRootFolderRequestWrapper();

            m_file = null;

            CreateDataSource(m_currentVersion);
        }

        #endregion Methods

		#region IPropertyEditor Members

        /// <summary>
        /// public read only property to check if the control is editable
        /// </summary>
        /// <remarks>if the control is meant to be read only, this should return TRUE</remarks>
        public bool ReadOnly
        {
            get
            {
                if (m_mode == ControlMode.EDIT_MODE)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// The version must be a key of the table, or the dictionary indexer throws
        /// KeyNotFoundException. Attach and Detach are shown only for the latest version in
        /// EDIT_MODE. Any other case also hides the aux-files button, and only SetParameters shows
        /// it again.
        /// </summary>
        private void CreateDataSource(string version)
        {
            if ((m_latestVersion.Equals(m_currentVersion)) && (m_mode.Equals(ControlMode.EDIT_MODE)))
            {
                m_btnAttach.Visible = true;
                m_btnDetach.Visible = true;
            }
            else
            {
                m_btnAttach.Visible = false;
                m_btnDetach.Visible = false;
                m_btnAuxFiles.Visible = false;
            }

            Dictionary<File, bool> files = m_attachmentsPinnedHashtable[version];
            if (files != null)
            {
                if (files.Keys.Count > 0)
                {

                    m_fileCloaked = false;
                    // The keys are copied first because the loop removes entries from the same
                    // dictionary while walking them.
                    ArrayList keys = new ArrayList(files.Keys);
                    foreach (File f in keys)
                    {
                        // Cloaked files are taken out of the stored map itself, not only out of
                        // the view, and FileCloaked records that this happened for the shown
                        // version.
                        if (f.Cloaked == true)
                        {
                            m_fileCloaked = true;
                            files.Remove(f);
                        }
                        else
                        {
                            // A file that is not cloaked is removed and added back with the pin it
                            // had, so its pin value does not change.
                            bool pin = files[f];
                            files.Remove(f);
                            files[f] = pin;
                        }
                    }
                }
                // The grid is refreshed even when the map is empty, which clears the rows.
                OnContentChanged(m_attachmentsPinnedHashtable);
            }
        }

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileAttachmentControl));
            this.m_btnAttach = new DevExpress.XtraEditors.SimpleButton();
            this.m_btnDetach = new DevExpress.XtraEditors.SimpleButton();
            this.m_btnAuxFiles = new DevExpress.XtraEditors.SimpleButton();
            this.m_chkShowAllIterations = new System.Windows.Forms.CheckBox();
            this.m_attachmentsGridCtrl = new DevExpress.XtraGrid.GridControl();
            this.m_attachmentsGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_comboEditor = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.m_checkEditor = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.m_lblAttachedFiles = new System.Windows.Forms.Label();
            this.m_sliderControl = new Connectivity.Explorer.Document.GeneralRevSliderControl();
            this.m_lblVersion = new System.Windows.Forms.Label();
            this.m_tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.m_tableLayoutPanelGridTopRow = new System.Windows.Forms.TableLayoutPanel();
            this.m_tableLayoutPanelGridBottomRow = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.m_attachmentsGridCtrl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_attachmentsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_comboEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_checkEditor)).BeginInit();
            this.m_tableLayoutPanelMain.SuspendLayout();
            this.m_tableLayoutPanelGridTopRow.SuspendLayout();
            this.m_tableLayoutPanelGridBottomRow.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_btnAttach
            // 
            resources.ApplyResources(this.m_btnAttach, "m_btnAttach");
            this.m_btnAttach.Name = "m_btnAttach";
            this.m_btnAttach.Click += new System.EventHandler(this.m_btnAttach_Click);
            // 
            // m_btnDetach
            // 
            resources.ApplyResources(this.m_btnDetach, "m_btnDetach");
            this.m_btnDetach.Name = "m_btnDetach";
            this.m_btnDetach.Click += new System.EventHandler(this.m_btnDetach_Click);
            // 
            // m_btnAuxFiles
            // 
            resources.ApplyResources(this.m_btnAuxFiles, "m_btnAuxFiles");
            this.m_btnAuxFiles.Name = "m_btnAuxFiles";
            // 
            // m_chkShowAllIterations
            // 
            resources.ApplyResources(this.m_chkShowAllIterations, "m_chkShowAllIterations");
            this.m_chkShowAllIterations.Name = "m_chkShowAllIterations";
            this.m_chkShowAllIterations.CheckedChanged += new System.EventHandler(this.m_chkShowAllIterations_CheckedChanged);
            // 
            // m_attachmentsGridCtrl
            // 
            resources.ApplyResources(this.m_attachmentsGridCtrl, "m_attachmentsGridCtrl");
            this.m_attachmentsGridCtrl.MainView = this.m_attachmentsGridView;
            this.m_attachmentsGridCtrl.Name = "m_attachmentsGridCtrl";
            this.m_attachmentsGridCtrl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_comboEditor,
            this.m_checkEditor});
            this.m_attachmentsGridCtrl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_attachmentsGridView});
            // 
            // m_attachmentsGridView
            // 
            this.m_attachmentsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.m_attachmentsGridView.GridControl = this.m_attachmentsGridCtrl;
            resources.ApplyResources(this.m_attachmentsGridView, "m_attachmentsGridView");
            this.m_attachmentsGridView.Name = "m_attachmentsGridView";
            this.m_attachmentsGridView.OptionsNavigation.UseTabKey = false;
            this.m_attachmentsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_attachmentsGridView.OptionsSelection.MultiSelect = true;
            this.m_attachmentsGridView.OptionsView.ShowGroupPanel = false;
            // 
            // m_comboEditor
            // 
            resources.ApplyResources(this.m_comboEditor, "m_comboEditor");
            this.m_comboEditor.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_comboEditor.Buttons"))))});
            this.m_comboEditor.Name = "m_comboEditor";
            // 
            // m_checkEditor
            // 
            resources.ApplyResources(this.m_checkEditor, "m_checkEditor");
            this.m_checkEditor.Name = "m_checkEditor";
            // 
            // m_lblAttachedFiles
            // 
            resources.ApplyResources(this.m_lblAttachedFiles, "m_lblAttachedFiles");
            this.m_lblAttachedFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_lblAttachedFiles.Name = "m_lblAttachedFiles";
            // 
            // m_sliderControl
            // 
            resources.ApplyResources(this.m_sliderControl, "m_sliderControl");
            this.m_sliderControl.CurrentVersion = null;
            this.m_sliderControl.DisableNotification = false;
            this.m_sliderControl.Name = "m_sliderControl";
            this.m_sliderControl.NumRevisions = 1;
            this.m_sliderControl.RevisionLabels = null;
            this.m_tableLayoutPanelMain.SetRowSpan(this.m_sliderControl, 2);
            this.m_sliderControl.Versions = ((System.Collections.ArrayList)(resources.GetObject("m_sliderControl.Versions")));
            // 
            // m_lblVersion
            // 
            resources.ApplyResources(this.m_lblVersion, "m_lblVersion");
            this.m_lblVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_lblVersion.Name = "m_lblVersion";
            // 
            // m_tableLayoutPanelMain
            // 
            resources.ApplyResources(this.m_tableLayoutPanelMain, "m_tableLayoutPanelMain");
            this.m_tableLayoutPanelMain.Controls.Add(this.m_attachmentsGridCtrl, 1, 1);
            this.m_tableLayoutPanelMain.Controls.Add(this.m_sliderControl, 0, 1);
            this.m_tableLayoutPanelMain.Controls.Add(this.m_lblVersion, 0, 0);
            this.m_tableLayoutPanelMain.Controls.Add(this.m_tableLayoutPanelGridTopRow, 1, 0);
            this.m_tableLayoutPanelMain.Controls.Add(this.m_tableLayoutPanelGridBottomRow, 1, 2);
            this.m_tableLayoutPanelMain.Name = "m_tableLayoutPanelMain";
            // 
            // m_tableLayoutPanelGridTopRow
            // 
            resources.ApplyResources(this.m_tableLayoutPanelGridTopRow, "m_tableLayoutPanelGridTopRow");
            this.m_tableLayoutPanelGridTopRow.Controls.Add(this.m_lblAttachedFiles, 0, 0);
            this.m_tableLayoutPanelGridTopRow.Controls.Add(this.m_btnAttach, 1, 0);
            this.m_tableLayoutPanelGridTopRow.Controls.Add(this.m_btnDetach, 2, 0);
            this.m_tableLayoutPanelGridTopRow.Name = "m_tableLayoutPanelGridTopRow";
            // 
            // m_tableLayoutPanelGridBottomRow
            // 
            resources.ApplyResources(this.m_tableLayoutPanelGridBottomRow, "m_tableLayoutPanelGridBottomRow");
            this.m_tableLayoutPanelGridBottomRow.Controls.Add(this.m_btnAuxFiles, 1, 0);
            this.m_tableLayoutPanelGridBottomRow.Controls.Add(this.m_chkShowAllIterations, 0, 0);
            this.m_tableLayoutPanelGridBottomRow.Name = "m_tableLayoutPanelGridBottomRow";
            // 
            // FileAttachmentControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanelMain);
            this.Name = "FileAttachmentControl";
            this.Load += new System.EventHandler(this.FileAttachmentControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_attachmentsGridCtrl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_attachmentsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_comboEditor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_checkEditor)).EndInit();
            this.m_tableLayoutPanelMain.ResumeLayout(false);
            this.m_tableLayoutPanelMain.PerformLayout();
            this.m_tableLayoutPanelGridTopRow.ResumeLayout(false);
            this.m_tableLayoutPanelGridTopRow.PerformLayout();
            this.m_tableLayoutPanelGridBottomRow.ResumeLayout(false);
            this.m_tableLayoutPanelGridBottomRow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion





        /// <summary>
        /// Toggling the box always jumps back to the latest version before the slider and its label
        /// are shown or hidden, so turning it off never leaves an older version on screen.
        /// </summary>
        private void m_chkShowAllIterations_CheckedChanged(object sender, System.EventArgs e)
		{            
            m_currentVersion = m_latestVersion;
            m_sliderControl.DisableNotification = true;
            m_sliderControl.CurrentVersion = m_currentVersion;
            m_sliderControl.DisableNotification = false;
			if( m_chkShowAllIterations.Checked == true )
			{
				m_lblVersion.Visible = true;
				m_sliderControl.Visible = true;
			}
			else
			{
				m_lblVersion.Visible = false;
				m_sliderControl.Visible = false;
			}
		    CreateDataSource(m_currentVersion);
		}

        private void m_btnAttach_Click(object sender, System.EventArgs e)
        {
            // The dialog starts in the folder loaded by Populate. The duplicate-file restriction
            // form is handed in as a callback for the dialog to use.
            SelectVaultEntityWrapper.Settings settings = new SelectVaultEntityWrapper.Settings();
            settings.Title = Resource.IDS_ATTACHFILESDIALOGTITLE;
            settings.CurrentFolder = m_folder;
            settings.CurrentFile = m_file;
            settings.UseDefaultFilters = true;
            settings.DisplayRestrictionsFormAction = new Action<ArrayList>(DuplicateFileUtil.DisplayRestrictionsForm);
            settings.HelpContext = "ID_attachments.htm";
            settings.PersistenceKey = "FileAttachmentControl";
           
            SelectVaultEntityWrapper selectVaultEntityWrapper = new SelectVaultEntityWrapper();
            SelectVaultEntityWrapper.Results selectionResults = selectVaultEntityWrapper.SelectVaultFiles(settings);
            if (!selectionResults.Cancelled)
            {
                // The focused row is captured before the grid is rebuilt, so it can be selected
                // again if none of the new files pass the filter.
                FileVersion currObject = m_gridDriver.GetFocusedObject() as FileVersion;
                FileVersion[] fileVersionList = selectionResults.GetSelectedFilesAsFileVersionArray();
                List<FileVersion> newAttachedFiles = new List<FileVersion>();
                FileVersion[] files = null;
                if (OnAttachedFiles != null)
                {
                    List<FileVersionAndPin> tempFiles = new List<FileVersionAndPin>();
                    foreach (FileVersion version in fileVersionList)
                    {
                        FileVersionAndPin fVAndPin = new FileVersionAndPin(version, false);
                        tempFiles.Add(fVAndPin);
                    }

                    // When a subscriber is present, only the versions it returns are attached, in
                    // place of the user's picks.
                    newAttachedFiles = OnAttachedFiles(tempFiles);
                    files = newAttachedFiles.ToArray();
                }
                else
                {
                    files = fileVersionList;
                }
                if (files != null)
                {
                    AttachFiles(files);
                    m_dirty = true;
                    SelectAttachedFile(files, currObject);
                }
            }
        }

        /// <summary>
        /// Offers the list from SetAuxFiles in a modal dialog. The versions chosen there go through
        /// the same attach and reselect path as the Attach button, without the OnAttachedFiles
        /// screening.
        /// </summary>
        private void m_btnAuxFiles_Click(object sender, System.EventArgs e)
        {
            using (AuxFilesDialog auxFileDialog = new AuxFilesDialog(m_auxFiles, m_supportPinning))
            {
                auxFileDialog.Text = m_auxFilesTitle;
                if (auxFileDialog.ShowDialog() == DialogResult.OK)
                {
                    FileVersion currObject = m_gridDriver.GetFocusedObject() as FileVersion;

                    FileVersion[] files = auxFileDialog.GetSelections();
                    if (files != null)
                    {
                        AttachFiles(files);
                        m_dirty = true;
                        SelectAttachedFile(files, currObject);
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once while AttachFiles or a detach is rebuilding the grid. Files are removed
        /// from the shown version's map by File, so any version of a detached file is dropped.
        /// </summary>
        private void m_btnDetach_Click(object sender, System.EventArgs e)
        {
            if (m_bDataSourceChanging == true)
            {
                return;
            }
            System.Collections.IList selectedFileVersions = m_gridDriver.GetSelectedObjects();
            if (selectedFileVersions != null)
            {
                System.Collections.IList deattachedFiles;
                if (OnDetachedFiles != null)
                {
                    deattachedFiles = OnDetachedFiles(selectedFileVersions);
                }
                else
                {
                    deattachedFiles = selectedFileVersions;
                }

                if (deattachedFiles.Count > 0)
                {
                    Dictionary<File, bool> files = m_attachmentsPinnedHashtable[m_currentVersion];
                    foreach (FileVersionExplorerObject fileVersionObj in deattachedFiles)
                    {
                        files.Remove(fileVersionObj.FileVersion.File);
                    }                    
                    // m_bDataSourceChanging makes grid edit validation and another detach do
                    // nothing while the grid is rebuilt.
                    m_bDataSourceChanging = true;
                    OnContentChanged(m_attachmentsPinnedHashtable);
                    m_bDataSourceChanging = false;
                    m_dirty = true;
                }
            }
        }

        /// <summary>
        /// Nothing runs in the designer. In a modeless parent form the driver also updates the
        /// docked properties grid. The slider and its label start hidden until the
        /// show-all-iterations box is checked.
        /// </summary>
        private void FileAttachmentControl_Load(object sender, System.EventArgs e)
        {
            if (CommonApp.DesignMode)
            {
                return;
            }

            if (this.ParentForm != null && !this.ParentForm.Modal)
            {
                m_gridDriver.UpdateDockedPropertiesGrid = true;
            }

            m_lblVersion.Visible = false;
            m_sliderControl.Visible = false;
        }

        /// <summary>
        /// Rebuilds the grid from the shown version's entry of the given table, which must hold
        /// that key.
        /// </summary>
        private void OnContentChanged(Dictionary<string, Dictionary<File, bool>> inHash )
		{
            Dictionary<File, bool> files = inHash[m_currentVersion];

            // The pinned-file provider is rebuilt on every call so that it captures the shown
            // version's files and the current ReadOnly state. A provider of another type set
            // through PropertyProvider is kept.
            if (m_provider == null || m_provider is PinnedFileVersionObjectTypePropertyProvider)
            {
                PinnedFileVersionObjectTypePropertyProvider provider = new PinnedFileVersionObjectTypePropertyProvider(files, m_supportPinning);
                provider.ReadOnly = this.ReadOnly;
                m_provider = provider;
            }
            // The provider sends edit questions back to this control through IsPropertyEditable,
            // InitializePropertyEdit and ValidatePropertyEdit.
            m_provider.ValueProvider.PropertyEditor = this;

            m_gridDriver.SetContext(m_provider , null, true);

            // Filter all the objects here.
            // Apply filter.
            m_filterFileVersionArrayList.Clear();
            foreach(File f in files.Keys)
            {
                m_filterFileVersionArrayList.Add(f.FileVersion);
            }

			m_filterFileVersionArrayList = m_fileFilter.ScreenFile( m_filterFileVersionArrayList );

            ArrayList explorerObjs = new ArrayList();
            foreach (FileVersion fileVersion in m_filterFileVersionArrayList)
            {                
                explorerObjs.Add(new FileVersionExplorerObject(fileVersion));
            }
            m_gridDriver.AddObjects(explorerObjs);

            GridState.GridColumns layoutData = m_gridDriver.Customizer.State.Columns;
            // The pin column is hidden when pinning is off or an older version is shown, because
            // older versions cannot be edited.
            if (!m_supportPinning || !m_latestVersion.Equals(m_currentVersion))
            {
                bool hasPinnedCol = false;

                foreach (GridState.GridColumnData colInfo in (ArrayList)layoutData)
                {
                    if (colInfo.PropertyKey == "Pinned{Internal}")
                    {
                        // An index of -1 hides the column; only the first column with that key is
                        // changed.
                        colInfo.Index = -1;
                        hasPinnedCol = true;
                        break;
                    }
                }

                if (hasPinnedCol == true)
                {
                    // Since we have changed the number of the columns, we need to update their index values here:
                    int i = 0;
                    foreach (GridState.GridColumnData colInfo in (ArrayList)layoutData)
                    {
                        if (colInfo.Index != -1)
                        {
                            colInfo.Index = i;
                            i++;
                        }
                    }
                }
            }

            m_gridDriver.Apply();
		}

        /// <summary>
        /// Everything is editable in EDIT_MODE except VersionNumber on a file of the shown version
        /// that is not pinned. Objects that are not in the shown version's map stay editable.
        /// </summary>
        public bool IsPropertyEditable(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
        {
            if (this.ReadOnly == true)
            {
                return false;
            }

            if (propDef.SystemName == "VersionNumber")
            {
                File currentFile = null;
                FileVersion currentVersion = null;

                if (explorerObject is File)
                { // we are AttachedTo a File with its VersionNumber property
                    currentFile = explorerObject as File;
                    currentVersion = currentFile.FileVersion;
                }
                else if (explorerObject is FileVersion)
                {
                    currentVersion = explorerObject as FileVersion;
                    currentFile = currentVersion.File;
                }

                if (m_attachmentsPinnedHashtable.ContainsKey(m_currentVersion))
                {
                    Dictionary<File, bool> attachedFilesHashTable = m_attachmentsPinnedHashtable[m_currentVersion];

                    if (attachedFilesHashTable.ContainsKey(currentFile))
                    {
                        // The version of an attached file is editable only if the file is pinned
                        bool pinned = System.Convert.ToBoolean(attachedFilesHashTable[currentFile]);
                        
                        return pinned;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fills the version combo with every version number of the row's file and maps each
        /// number's string form to its FileVersion, which ValidatePropertyEdit looks up later. Rows
        /// that are not FileVersions and editors that are not combos are left alone.
        /// </summary>
        public void InitializePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, DevExpress.XtraEditors.BaseEdit editor)
        {
            if (this.ReadOnly == true)
            {
                return;
            }

            FileVersion fileVersion = explorerObject as FileVersion;

            if (fileVersion == null)
            {
                return;
            }

            ComboBoxEdit comboBox = editor as ComboBoxEdit;

            if (comboBox == null)
            {
                return;
            }

            comboBox.Properties.Items.Clear();


            m_mapVersionToObject.Clear();
            
            ArrayList list = new ArrayList();
            foreach (FileVersion vold in RequestWrapper.GetFileVersionsRequestWrapper( fileVersion.File, true ))
            {
                m_mapVersionToObject[vold.VersionNumber.ToString()] = vold;
                list.Add(vold.VersionNumber);
            }
            comboBox.Properties.Items.AddRange(list.ToArray());

        }

        /// <summary>
        /// Returns false only when the control is read-only or the row is not a FileVersion; every
        /// other edit is accepted.
        /// </summary>
        public bool ValidatePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object editValue, ref string errorText)
        {
            if (this.ReadOnly == true)
            {
                return false;
            }

            FileVersion fileVersion = explorerObject as FileVersion;
            if (fileVersion == null)
            {
                return false;
            }

            if (propDef.SystemName == "VersionNumber")
            {
                // Version edits are ignored while the data source is being rebuilt. A negative
                // number changes nothing.
                if (m_bDataSourceChanging == false)
                {
                    int versionValue = System.Convert.ToInt32(editValue);
                    if (versionValue >= 0)
                    {
                        FileVersion newRow = m_mapVersionToObject[editValue.ToString()] as FileVersion;

                        if (newRow != fileVersion)
                        {
                            // Choosing any version other than the file's latest checked-in one
                            // pins the file. For example, if the latest checked-in version is 5
                            // and the user picks 3, the file's pin becomes true; picking 5 leaves
                            // the pin as it was.
                            if (newRow.VersionNumber != newRow.File.MaxCheckedInVersionNumber)
                            {
                                Dictionary<File, bool> files = m_attachmentsPinnedHashtable[m_currentVersion];
                                files.Remove(newRow.File);
                                files[newRow.File] = true;
                            }

                            // The row's object is swapped for the chosen version in place. The map
                            // is keyed by File, so no key changes.
                            m_gridDriver.ReplaceObject(fileVersion as IExplorerObject, newRow as IExplorerObject, true);
                        }
                    }
                }
            }
            else if (propDef.SystemName == "Pinned{Internal}")
            {
                // The pin cell writes straight into the shown version's map, keyed by the row's
                // File.
                bool pinValue = System.Convert.ToBoolean(editValue);
                Dictionary<File, bool> files = m_attachmentsPinnedHashtable[m_currentVersion];
                files.Remove(fileVersion.File);
                files[fileVersion.File] = pinValue;
            }
            return true;
        }

        /// <summary>
        /// Leaves the value the grid displays unchanged.
        /// </summary>
        public void UpdateDisplayValue(Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, ref object editValue)
        {
        }


		#region ExplorerView Members
		/// <summary>
		/// The container the grid driver was given in the constructor, so it holds the grid's
		/// current selection.
		/// </summary>
		public ExplorerSelectionSet SelectionSet
		{
			get{ return m_selectionSet; }
		}

		/// <summary>
		/// The grid control, not the user control, is what the framework treats as this view's
		/// control.
		/// </summary>
		public System.Windows.Forms.Control Control
		{
			get{ return m_attachmentsGridCtrl; }
		}

        public ICustomizer Customizer
        {
            get
            {
                return m_gridDriver.Customizer;
            }
        }

		public CommandProviderSet CommandProviders
		{
			get{ return m_gridDriver.DefaultProviderSet; }
		}

		#endregion ExplorerView Members

        /// <summary>
        /// The slider's own position is updated with notification off, and the shown version is
        /// then rebuilt. The chosen label must be a key of the table.
        /// </summary>
        private void m_sliderControl_SelectedRevChanged(object sender, string newRev)
        {
            m_sliderControl.DisableNotification = true;
            m_sliderControl.CurrentVersion = newRev;
      
            m_sliderControl.DisableNotification = false;
            m_currentVersion = newRev;
            CreateDataSource(newRev);
        }

        /// <summary>
        /// Attaches each version's File, with pin false, to the shown version's map, and then
        /// rebuilds the grid once. A checked-out file uses the last entry of its version list in
        /// place of the picked version. A file that is already attached keeps its existing pin.
        /// </summary>
        private void AttachFiles(FileVersion[] fileVersionList)
        {
            foreach (FileVersion fileVersion in fileVersionList)
            {
                FileVersion attachedFV = fileVersion;
                if (fileVersion.File.CheckedOut)
                {
                    List<FileVersion> attachedFVs = RequestWrapper.GetFileVersionsRequestWrapper(fileVersion.File, true);
                    if (attachedFVs != null && attachedFVs.Count > 0)
                    {
                        attachedFV = attachedFVs[attachedFVs.Count - 1];
                    }
                }
                if (!m_attachmentsPinnedHashtable.ContainsKey(m_currentVersion) || !m_attachmentsPinnedHashtable[m_currentVersion].ContainsKey(attachedFV.File))
                {

                    Dictionary<File, bool> attachedFiles = m_attachmentsPinnedHashtable[m_currentVersion];
                    if (attachedFiles.ContainsKey(attachedFV.File))
                    {
                        attachedFiles.Remove(attachedFV.File);
                    }
                    attachedFiles.Add(attachedFV.File, false);
                }
            }
            // While the grid is rebuilt, m_bDataSourceChanging stops ValidatePropertyEdit and the
            // detach handler from acting on the rows the rebuild creates.
            m_bDataSourceChanging = true;
            OnContentChanged(m_attachmentsPinnedHashtable);
            m_bDataSourceChanging = false;
        }

        /// <summary>
        /// Selects the first of the given versions that passed the filter, or else the previously
        /// focused object. When both are missing, the selection is left as the rebuild made it.
        /// </summary>
        private void SelectAttachedFile(FileVersion[] fileVersionList, FileVersion prevSelectedObject)
        {
            // Here we need to select the new attached object (filtered)
            FileVersion selectedAttachObj = null;
            foreach (FileVersion fileVersion in fileVersionList)
            {
                if (m_filterFileVersionArrayList.Contains(fileVersion))
                {
                    selectedAttachObj = fileVersion;
                    break;
                }
            }

            if (selectedAttachObj == null && prevSelectedObject == null)
            {
                return;
            }

            if (selectedAttachObj == null && prevSelectedObject != null)
            {
                //no new one get selected, use the previous one
                selectedAttachObj = prevSelectedObject;
            }
            m_gridDriver.SetSelection(selectedAttachObj as IExplorerObject, null);
        }

        /// <summary>
        /// A row to select once, chosen by AttachMarkupFile; PopulateComplete selects it and clears
        /// it.
        /// </summary>
        private IExplorerObject m_forceSelectedFile = null;
        /// <summary>
        /// Attaches a single markup version. It is set to be selected when bSelectAttachedMarkup is
        /// true; otherwise the row focused before the attach is kept selected.
        /// </summary>
        public void AttachMarkupFile(FileVersion fileVersion, bool bSelectAttachedMarkup)
        {
            FileVersion[] files = new FileVersion[1];
            files[0] = fileVersion;

            if (bSelectAttachedMarkup == false)
            {
                m_forceSelectedFile = m_gridDriver.GetFocusedObject();
            }
            else
            {
                m_forceSelectedFile = fileVersion as IExplorerObject;
            }
            
            AttachFiles(files);
            m_dirty = true;
        }

        /// <summary>
        /// Selecting the default version detaches the selection handlers, so the first mouse-up
        /// afterwards reports the selection through OnFocusedRowChanged instead.
        /// </summary>
        private void m_attachmentsGridCtrl_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_haveSetDefault == true)
            {
                m_haveSetDefault = false;

                IExplorerObject selectedObject = null;
                Point loc = new Point(e.X, e.Y);
                GridHitInfo hi = m_attachmentsGridView.CalcHitInfo(loc);
                loc = m_attachmentsGridCtrl.PointToScreen(loc);
                if (hi.InRow)
                {
                    selectedObject = m_gridDriver.GetFocusedObject();
                    FileVersionExplorerObject currentFileVersion = selectedObject as FileVersionExplorerObject;
                    // A click on a row reports it only when it is the default version or not a
                    // FileVersionExplorerObject; a click outside the rows reports the first
                    // selected object.
                    if ((null != currentFileVersion) && (currentFileVersion.FileVersion.Id != m_defaultFileVersionId))
                    {
                        selectedObject = null;
                    }
                }
                else
                {
                    System.Collections.IList selectedObjects = m_gridDriver.GetSelectedObjects();
                    if (selectedObjects.Count > 0)
                    {
                        selectedObject = selectedObjects[0] as IExplorerObject;
                    }
                }
                if (selectedObject != null && OnFocusedRowChanged != null)
                {
                    OnFocusedRowChanged(selectedObject);
                }
            }

            // A right-click on a row shows a context menu only when one of the two menu options is
            // on. The customized menu takes priority over the type menu.
            if (e.Button == MouseButtons.Right)
            {
                if (m_showCustomizedMenu || this.m_bShowPopupMenu)
                {
                    Point loc = new Point(e.X, e.Y);
                    GridHitInfo hi = m_attachmentsGridView.CalcHitInfo(loc);

                    loc = m_attachmentsGridCtrl.PointToScreen(loc);

                    if (hi.InRow)
                    {
                        IExplorerObject focusedObject = m_gridDriver.GetFocusedObject();
                        if (focusedObject == null)
                        {
                            return;
                        }

                        ExplorerContextMenu cm = null;

                        bool needDispose = false;

                        if (this.m_showCustomizedMenu)
                        {
                            cm = CommandManager.CreateContextMenu(this, ExplorerApp.Application.CommandConfiguration, "FileAttachmentControlContextMenu");
                            needDispose = true;
                        }
                        else if (this.m_bShowPopupMenu)
                        {
                            cm = ExplorerContextMenu.GetMenu(focusedObject.GetType());
                        }

                        if (cm != null)
                        {
                            // The control is registered as active while the menu is open, and
                            // OnContextMenuCloseUp removes it again. Only the menu created here
                            // from the command configuration is disposed after it is shown.
                            ExplorerApp.Application.ActiveControlManager.AddControl(this);
                            cm.CloseUp += new EventHandler(OnContextMenuCloseUp);
                            cm.ShowPopup(loc, m_selectionSet, focusedObject);
                            if (needDispose)
                            {
                                cm.Dispose();
                            }
                        }
                    }
                }

            }
        }

        private void OnContextMenuCloseUp(object sender, EventArgs e)
        {
            ExplorerApp.Application.ActiveControlManager.RemoveControl(this);
        }

        private void m_selectionSet_ActiveSelectionChanged(object sender, EventArgs e)
        {
            if (OnFocusedRowChanged != null)
            {
                OnFocusedRowChanged(m_selectionSet.ActiveSelection);
            }
        }

        /// <summary>
        /// Ignored while sorting. When someone listens to OnFocusedRowChanged, Detach is enabled
        /// only while a row is selected, and Attach is disabled when the root folder is cloaked.
        /// </summary>
        private void m_gridDriver_SelectionChanged(object sender, GridDriver.SelectionChangedEventArgs e)
        {
            if (m_bSorting == true)
            {
                return;
            }

            if (OnFocusedRowChanged != null)
            {
                System.Collections.IList selectedFileVersionExOjs = m_gridDriver.GetSelectedObjects();
                m_btnDetach.Enabled = (selectedFileVersionExOjs.Count > 0);
                if (m_folder != null && m_folder.Cloaked == true)
                {
                    this.m_btnAttach.Enabled = false;
                }
            }
        }

        /// <summary>
        /// After the grid fills, the forced row or else the first filtered version is selected. The
        /// default version, if set, then takes over the selection. Detach is disabled when the
        /// result leaves nothing selected.
        /// </summary>
        private void m_gridDriver_PopulateComplete(object sender, EventArgs e)
        {
            if (m_filterFileVersionArrayList != null && m_filterFileVersionArrayList.Count > 0)
            {
                if (null == m_forceSelectedFile)
                {
                    FileVersion fileVersion = m_filterFileVersionArrayList[0];
                    if (null != fileVersion)
                    {
                        m_gridDriver.SetSelection(fileVersion as IExplorerObject, null);
                    }
                }
                else if(null != m_forceSelectedFile)
                {
                    m_gridDriver.SetSelection(m_forceSelectedFile, null);
                    m_forceSelectedFile = null;
                }
            }

            SelectDefaultFileVersion();

            if(m_btnDetach.Visible && m_gridDriver.GetSelectedObjects().Count <= 0)
            {
                m_btnDetach.Enabled = false;
            }
        }

        /// <summary>
        /// Can be called from any thread; off the UI thread it runs again through Invoke. Detach is
        /// enabled only when a row is selected, whatever value is passed.
        /// </summary>
        public void EnableDetach(bool enable)
        {
            if (m_btnDetach.InvokeRequired == true)
            {
                setBtnInfoCallback d = new setBtnInfoCallback(EnableDetach);
                this.Invoke(d, new object[] { enable });
            }
            else
            {
                if (m_gridDriver.GetSelectedObjects().Count > 0)
                {
                    m_btnDetach.Enabled = enable;
                }
                else
                {
                    m_btnDetach.Enabled = false;
                }
            }
        }

        private delegate void setBtnInfoCallback(bool enable);  // delegate to call EnableDetach in main thread

        private void m_attachmentsGridView_StartSorting(object sender, EventArgs e)
        {
            m_bSorting = true;
        }

        private void m_attachmentsGridView_EndSorting(object sender, EventArgs e)
        {
            m_bSorting = false;
        }

        /// <summary>
        /// Rows are matched to the updated objects by version id. A file update uses the file's
        /// current version, and each matching row is replaced by a new object. The grid is applied
        /// once, and only if some row was replaced.
        /// </summary>
        private void OnDataChange(object sender, DataChangeEventArgs args)
        {
            Dictionary<long, FileVersionExplorerObject> currentGridItems = new Dictionary<long, FileVersionExplorerObject>();
            foreach (FileVersionExplorerObject fileVersion in (m_gridDriver as BaseDriver).GetObjects())
            {
                currentGridItems[fileVersion.FileVersion.VersionId] = fileVersion;
            }

            bool diry = false;
            
            foreach (ExplorerChangeList.UpdateContext updateContext in args.ChangeList.Updates)
            {
                FileExplorerObject updatedFile = updateContext.Object as FileExplorerObject;
                FileVersionExplorerObject updatedFileVersion = updateContext.Object as FileVersionExplorerObject;
                FileVersion updatedCurrency = null;
                if (updatedFile != null)
                {
                    updatedCurrency = updatedFile.File.FileVersion;
                }
                else if (updatedFileVersion != null)
                {
                    updatedCurrency = updatedFileVersion.FileVersion;
                }

                if (updatedCurrency != null && currentGridItems.ContainsKey(updatedCurrency.VersionId))
                {
                    m_gridDriver.ReplaceObject(currentGridItems[updatedCurrency.VersionId], new FileVersionExplorerObject(updatedCurrency), false);
                    diry = true;
                }
            }
            if (diry)
            {
                m_gridDriver.Apply();
            }
        }

        /// <summary>
        /// The m_activated flag keeps the handler from being added twice. A new delegate over the
        /// same method and target compares equal, so Deactivate removes the same handler.
        /// </summary>
        public void Activate()
        {
            if (m_activated == false)
            {
                ExplorerApp.Application.DataChange += new EventHandler<DataChangeEventArgs>(OnDataChange);
                m_activated = true;
            }
        }

        public void Deactivate()
        {
            if (m_activated)
            {
                ExplorerApp.Application.DataChange -= new EventHandler<DataChangeEventArgs>(OnDataChange);
                m_activated = false;
            }
        }

        /// <summary>
        /// Stores the id of the version to select after each populate; -1 means there is none.
        /// </summary>
        public void SetDefaultFileVersion(long selectFileVersionId)
        {
            m_defaultFileVersionId = selectFileVersionId;
        }

        private void SelectDefaultFileVersion()
        {
            if (m_defaultFileVersionId == -1)
            {
                return;
            }

            if (m_gridDriver == null)
            {
                return;
            }

            System.Collections.ICollection objs = m_gridDriver.GetObjects();
            if ((objs != null) && (objs.Count > 0))
            {
                foreach (object o in objs)
                {
                    FileVersionExplorerObject fileVersion = o as FileVersionExplorerObject;
                    if ((fileVersion != null) && (fileVersion.FileVersion.Id == m_defaultFileVersionId))
                    {
                        try
                        {
                            // The selection handlers are detached so that selecting the default
                            // raises no OnFocusedRowChanged. The finally block attaches them again
                            // even though the try block returns.
                            m_gridDriver.SelectionChanged -= new EventHandler<GridDriver.SelectionChangedEventArgs>(m_gridDriver_SelectionChanged);
                            m_selectionSet.ActiveSelectionChanged -= new EventHandler(m_selectionSet_ActiveSelectionChanged);

                            m_gridDriver.SetSelection(fileVersion, null);

                            // Lets the next mouse-up report the default selection.
                            m_haveSetDefault = true;
                            return;
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        finally
                        {
                            m_gridDriver.SelectionChanged += new EventHandler<GridDriver.SelectionChangedEventArgs>(m_gridDriver_SelectionChanged);
                            m_selectionSet.ActiveSelectionChanged += new EventHandler(m_selectionSet_ActiveSelectionChanged);
                        }

                    }
                }
            }
        }


        #region IHotCellHandler Members
        /// <summary>
        /// Check if the cell given is a navigable hot cell.
        /// </summary>
        /// <param name="row">the row.</param>
        /// <param name="propDef">the property def</param>
        /// <param name="currentValue">the value of the cell</param>
        /// <returns>whether or not the cell is a navigable hot cell</returns>

        public bool IsHotCell(IExplorerObject row, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object currentValue)
        {
            // The handler is looked up in the shared static map by the property's system name. No
            // handler means the cell is not hot.
            bool bIsHotCell = false;
            IHotCellHandler handler = null;
            if (m_hotCellHandlers != null)
            {
                if (m_hotCellHandlers.ContainsKey(propDef.SystemName))
                {
                    handler = m_hotCellHandlers[propDef.SystemName];
                }
            }
            if (handler != null)
            {
                bIsHotCell = handler.IsHotCell(row, propDef, currentValue);
            }
            return bIsHotCell;
        }

        /// <summary>
        /// return the tooltip for this hotcell.
        /// </summary>
        /// <param name="explorerObject">the row.</param>
        /// <param name="propDef">the property def</param>
        /// <param name="currentValue">the value of the cell</param>
        /// <param name="currentToolTip">the tooltip before being modified</param>
        /// <returns>the new tooltip</returns>
        public string GetHotCellToolTip(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object currentValue, string currentToolTip)
        {
            // The tooltip is returned unchanged when no handler is registered for the property.
            string modifiedToolTip = currentToolTip;
            IHotCellHandler handler = null;
            if (m_hotCellHandlers != null)
            {
                if (m_hotCellHandlers.ContainsKey(propDef.SystemName))
                {
                    handler = m_hotCellHandlers[propDef.SystemName];
                }
            }
            if (handler != null)
            {
                modifiedToolTip = handler.GetHotCellToolTip(explorerObject, propDef, currentValue, currentToolTip);
            }            
            return modifiedToolTip;
        }

        /// <summary>
        /// Called when a hot cell is clicked.
        /// </summary>
        /// <param name="row">the row</param>
        /// <param name="propDef">the property def</param>
        /// <param name="currentValue">the value of the cell</param>
        /// <param name="shiftKeyDown">whether or not the shift key is down</param>
        public void OnHotCellClicked(Connectivity.Explorer.Framework.IExplorerObject row, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object currentValue, bool shiftKeyDown)
        {
            // A navigator handler gets this control as its navigator; other handlers get the plain
            // click. Any exception thrown by a handler is caught and ignored.
            try
            {

                IHotCellHandler handler = null;
                if (m_hotCellHandlers != null)
                {
                    if (m_hotCellHandlers.ContainsKey(propDef.SystemName))
                    {
                        handler = m_hotCellHandlers[propDef.SystemName];
                    }
                }
                if (handler != null)
                {
                    if (handler is IHotCellNavigatorHandler)
                    {
                        ((IHotCellNavigatorHandler)handler).Navigate(this, row, propDef, currentValue);
                    }
                    else
                    {
                        handler.OnHotCellClicked(row, propDef, currentValue, shiftKeyDown);
                    }
                }
            }
            catch
            {
            }
        }        

        #endregion

        #region INavigator Members

        /// <summary>
        /// Raises OnNavigatedControl with the source and target objects when someone is listening.
        /// </summary>
        public void Navigate(IExplorerObject sourceObject, IExplorerObject navigatedObj)
		{
			if (OnNavigatedControl != null)
			{
				OnNavigatedControl(this, new NavigationEventArges(sourceObject, navigatedObj));
			}
		}

        public event EventHandler<NavigationEventArges> OnNavigatedControl;
        #endregion


        #region IHotCellHandlerRegister Members

        /// <summary>
        /// Adds to the map that every instance of the control shares. A key that is already present
        /// is overwritten by the new handler, and a null map is ignored.
        /// </summary>
        public void Register(Dictionary<string, IHotCellHandler> keyToHandlerMap)
        {
            if (keyToHandlerMap == null)
            {
                return;
            }
            foreach (KeyValuePair<string, IHotCellHandler> pair in keyToHandlerMap)
            {
                m_hotCellHandlers[pair.Key] = pair.Value;
            }
        }

        #endregion


        #region members
        private List<FileVersion> m_auxFiles = new List<FileVersion>();
		/// <summary>
		/// Replaced by VIEW_MODE in the constructor.
		/// </summary>
		private ControlMode m_mode = FileAttachmentControl.ControlMode.EDIT_MODE;
		/// <summary>
		/// The central state: each version string maps a File to its pin flag. The buttons, grid
		/// edits and property queries all read or change the shown version's entry.
		/// </summary>
		private Dictionary<string, Dictionary<File, bool>> m_attachmentsPinnedHashtable = new Dictionary<string, Dictionary<File, bool>>();
		/// <summary>
		/// Maps the string form of each version number to its FileVersion for the combo most
		/// recently filled by InitializePropertyEdit.
		/// </summary>
		private System.Collections.Hashtable m_mapVersionToObject = new System.Collections.Hashtable();
		/// <summary>
		/// Both keys start as "default", which is the key SetFiles(ArrayList) stores its single
		/// entry under.
		/// </summary>
		private string m_currentVersion = "default";
		private string m_latestVersion = "default";
		private ExplorerSelectionContainer m_selectionSet;
		private Folder m_folder;
		private File m_file;
		private FileFilter m_fileFilter = new FileFilter();
		private string m_auxFilesTitle = null;
		/// <summary>
		/// The filtered versions currently shown as rows, in filter order.
		/// </summary>
		private List<FileVersion> m_filterFileVersionArrayList = new List<FileVersion>();
		private bool m_bDataSourceChanging = false;
		private GridDriver m_gridDriver;
		public string m_serviceName;
        private PropertyProvider m_provider;
        private GeneralRevSliderControl m_sliderControl;
        /// <summary>
        /// The id of the version to select after each populate, with -1 meaning none.
        /// </summary>
        private long m_defaultFileVersionId = -1;
        private bool m_dirty = false;
        private bool m_fileCloaked = false;
        private bool m_supportPinning;
        private bool m_supportslider;
        private bool m_supportAuxFiles;
        private bool m_bSorting = false;
        private bool m_activated = false;
        /// <summary>
        /// Set when SelectDefaultFileVersion selects a row with the handlers detached, and cleared
        /// by the next mouse-up.
        /// </summary>
        private bool m_haveSetDefault = false;
        private bool m_showCustomizedMenu = false;

       
        private TableLayoutPanel m_tableLayoutPanelMain;
        private TableLayoutPanel m_tableLayoutPanelGridTopRow;
        private TableLayoutPanel m_tableLayoutPanelGridBottomRow;
        #endregion
    }

}
