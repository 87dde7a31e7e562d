/*
 * Runs the copy-design dialog. It shows the nodes of a ViewModel.Copy in a VaultActionsControl
 * tree and lets the user change each node's operation, new file name and folder. It also handles
 * bulk prefix, suffix and increment renaming with a one-step revert, the copy-to and copy-from
 * folders, relationship settings, replace and project-file browsing, and find/replace. The
 * constructor reads preferences and capabilities. CommonDialog_Load subscribes to the control's
 * events, fills the tree and sets the labels. Shown warns about circular references. Almost every
 * edit goes through the view model, and the form then updates its text boxes, status text, group
 * enablement and the OK button from the view model's answers. The OK handler runs its checks in a
 * fixed order and sets DialogResult only when all of them pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Globalization;
using Connectivity.Application.VaultBase;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Document.Controls;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.Services;
using Autodesk.DataManagement.Client.Framework.Vault.Forms;
using Connectivity.Common.CommonDialog;
using System.Collections;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Connectivity.Services.Document;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Registrator;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Common;
using Connectivity.Services.Job;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Results;
using Connectivity.Explorer.ConnectedDrive;
using ConnectivityFile = Connectivity.Services.Document.File;
using static Connectivity.Explorer.Document.PluginOperationNode;
using Connectivity.Resolve.ResolveHelper;
using static Connectivity.Request.Document.Currency.VirtualFolder;
using Autodesk.DataManagement.Client.Framework;
using Connectivity.Explorer.Admin;
using Connectivity.Common.PropertySync;
using Connectivity.Common.Vault;
using Connectivity.Common.Logging;
using Path = System.IO.Path;
using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;

namespace Connectivity.Explorer.Document
{
    [NoAcceptButton]
    public class CopyForm : ExplorerDialog
    {
        #region Constants

        /// <summary>
        /// CATEGORY and PROPERTY together form the application-preference key for the part-number
        /// check box. The constructor reads it with a default of true, and m_okButton_Click writes
        /// it back once the copy is accepted.
        /// </summary>
        private const string CATEGORY = "Copy Design Settings";
        private const string PROPERTY = "Update Part Number";

        #endregion Constants

        #region Members

        /// <summary>
        /// Node that last received focus in the tree. OnPaint draws its thumbnail, and
        /// SetCellStyleEvent refreshes the status text only for this node.
        /// </summary>
        private PluginOperationNode m_focusedOpNode;
        private FileVersion m_selectedFileVersion;
        /// <summary>
        /// The find/replace settings from the last modal find dialog. They are passed into the next
        /// CopyDesignFindAndReplace so the next search starts where the user left off.
        /// CommonDialog_Load resets them.
        /// </summary>
        private string m_searchText;
        private bool m_bDirectionDown;
        private bool m_bMatchCase;
        private int m_initialFocusedIndex;
        /// <summary>
        /// Names each node had just before the last Apply, keyed by FileVersion. Only
        /// m_applyButton_Click fills it, clearing it first each time, and m_revertButton_Click
        /// hands it to the view model to restore those names.
        /// </summary>
        private Dictionary<FileVersion, string> m_revertToTable = new Dictionary<FileVersion, string>();
        /// <summary>
        /// Fetches and draws the preview image of the focused node's file version into
        /// m_thumbnailBox.
        /// </summary>
        private ThumbnailManager m_thumbnailManager = new ThumbnailManager();
        private ViewModel.Copy m_viewModel;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button m_okButton;
        private System.Windows.Forms.Button m_cancelButton;
        private Connectivity.Explorer.Document.Controls.VaultActionsControl m_vaultHierarchyViewControl;
        private System.Windows.Forms.Button m_helpButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button m_settingsButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox m_copyDesignToFolder;
        private System.Windows.Forms.Button m_browseVaultBtn;
        /// <summary>
        /// Foreground colour of the prefix box, captured in CommonDialog_Load before any error
        /// colouring. ValidateText restores it once the text is valid again.
        /// </summary>
        private System.Drawing.Color m_normalColor;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.PictureBox m_thumbnailBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button m_matchNameCheck;
        private System.Windows.Forms.CheckBox m_incrementCheck;
        private System.Windows.Forms.Button m_revertButton;
        private System.Windows.Forms.TextBox m_suffixText;
        private System.Windows.Forms.CheckBox m_suffixCheck;
        private System.Windows.Forms.CheckBox m_prefixCheck;
        private System.Windows.Forms.Button m_applyButton;
        private System.Windows.Forms.TextBox m_prefixText;
        private System.Windows.Forms.CheckBox m_updatePartNumber;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox m_copyDesignFromLabel;
        private System.Windows.Forms.Button m_browseCopyDesignFromBtn;
        private System.Windows.Forms.Label m_versionText;
        private System.Windows.Forms.Label m_versionToCopyLabel;
        private System.Windows.Forms.CheckBox m_includeDependents;
        private System.Windows.Forms.ToolTip m_toolTip;
        /// <summary>
        /// Colour ValidateText gives the prefix or suffix text when it contains a forbidden
        /// character.
        /// </summary>
        private System.Drawing.Color m_errorColor = System.Drawing.Color.Red;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Text the copy-to and copy-from boxes held when they gained focus or after the last
        /// Return. The Apply...FolderChange methods compare against it and put it back when an edit
        /// is rejected, then empty it.
        /// </summary>
        public string m_copyDesignToEnterText;
        public string m_copyDesignFromEnterText;
		/// <summary>
		/// When true, CommonDialog_Load labels the copied version as the tip instead of describing
		/// the root node's own version or revision.
		/// </summary>
		private bool m_getLatestRelations;
        /// <summary>
        /// Result of the "Revisions" capability check. It selects the wording of both version
        /// labels, in the constructor and in CommonDialog_Load.
        /// </summary>
        private bool m_supportsRevision;
		/// <summary>
		/// Relationship options currently in effect. They start with all four options set, and
		/// m_settingsButton_Click compares them against the settings dialog result to decide what
		/// to add or remove.
		/// </summary>
		RelationshipConfiguration m_relationsConfig = new RelationshipConfiguration();

        /// <summary>
        /// InitializeComponent has to run first, because every later statement sets properties on
        /// controls it creates. The stored view model is used by nearly every handler afterwards.
        /// </summary>
        public CopyForm( ViewModel.Copy viewModel, FileVersion selectedFV, bool getLatestRelations)
        {
			InitializeComponent();

            m_selectedFileVersion = selectedFV;
            m_getLatestRelations = getLatestRelations;
            m_viewModel = viewModel;

            // Get the persistent value for the part number check box.
            m_viewModel.UpdatePartNumber = AppPreferences.Get(CATEGORY, PROPERTY, true);
            // The tree control gets the copy context here, before CommonDialog_Load hands it model
            // data and loads the default view.
            m_vaultHierarchyViewControl.CopyContext = m_viewModel.CopyContext;
            // The message bar carries the short cloaked-objects text, and clicking it opens the
            // full message through PopupMessageBarControl_Click.
            PopupMessageBarControl.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.INFORMATION_16);
            PopupMessageBarControl.Message = Resource.permissionsCloakedObjectsShort;
            PopupMessageBarControl.Click += PopupMessageBarControl_Click;

            // NOTE: This equality is valid because the SupportRevision check is
            //       valid for the standard vault and the data standard vault, but
            //       this link has the potential to be broken at some point. If the
            //       data standard vault and the standard vault differ in the ways
            //       they use the SupportRevision flag, this branch will => shouldn't <= lead to GUI issues.
            m_supportsRevision = ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions");
            // With revisions the heading above the version label speaks of a revision, and
            // otherwise of a version. CommonDialog_Load then fills the label itself to match.
            if (m_supportsRevision)
            {
                m_versionText.Text = Resource.CopyDesignRevisionToCopy;
            }
            else
            {
                m_versionText.Text = Resource.CopyDesignVersionToCopy;
            }

            // The bar is shown only when the view model reports files hidden from this user.
            if (m_viewModel.HasCloakedFiles)
            {
                PopupMessageBarControl.Show();
            }
            else
            {
                PopupMessageBarControl.Hide();
            }

			// All four relationship options start enabled. These are the values the settings
			// dialog opens with the first time.
			m_relationsConfig.RelationshipOptions = ViewModel.RelationshipOptions.IncludeDependents | ViewModel.RelationshipOptions.IncludeAttachments | ViewModel.RelationshipOptions.IncludeLibraryFiles | ViewModel.RelationshipOptions.IncludeRelatedDocs;
			m_includeDependents.Image = Resource.IncludeDependents_16;
			m_settingsButton.Image = Resource.Settings_16;


            // The icon-only relationship buttons get their meaning from these tooltips.
            m_toolTip.SetToolTip(m_includeDependents, Resource.FileRelationshipControl_Tooltip_IncludeDependents);
            m_toolTip.SetToolTip(m_settingsButton, Resource.FileRelationshipControl_Tooltip_Settings);
        }

        #endregion Constructors

        /// <summary>
        /// Disposes the designer component container, which owns the tooltip, before the base
        /// dialog cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

		/// <summary>
		/// Designer-built layout and event wiring for every control, with texts and positions taken
		/// from the form's resources. The cancel button carries DialogResult.Cancel and is the
		/// form's CancelButton. The OK button has no DialogResult, so the dialog closes with OK
		/// only when m_okButton_Click sets it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Connectivity.Explorer.Document.CopyForm));
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_helpButton = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.m_includeDependents = new System.Windows.Forms.CheckBox();
			this.m_updatePartNumber = new System.Windows.Forms.CheckBox();
			this.m_vaultHierarchyViewControl = new Connectivity.Explorer.Document.Controls.VaultActionsControl();
			this.m_settingsButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.m_copyDesignToFolder = new System.Windows.Forms.TextBox();
			this.m_browseVaultBtn = new System.Windows.Forms.Button();
			this.m_errorProvider = new Connectivity.Common.ExtendedErrorProvider();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.m_thumbnailBox = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_matchNameCheck = new System.Windows.Forms.Button();
			this.m_incrementCheck = new System.Windows.Forms.CheckBox();
			this.m_revertButton = new System.Windows.Forms.Button();
			this.m_suffixText = new System.Windows.Forms.TextBox();
			this.m_suffixCheck = new System.Windows.Forms.CheckBox();
			this.m_prefixCheck = new System.Windows.Forms.CheckBox();
			this.m_applyButton = new System.Windows.Forms.Button();
			this.m_prefixText = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.m_copyDesignFromLabel = new System.Windows.Forms.TextBox();
			this.m_browseCopyDesignFromBtn = new System.Windows.Forms.Button();
			this.m_versionToCopyLabel = new System.Windows.Forms.Label();
			this.m_versionText = new System.Windows.Forms.Label();
			this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_thumbnailBox)).BeginInit();
			this.SuspendLayout();
			// 
			// m_okButton
			// 
			resources.ApplyResources(this.m_okButton, "m_okButton");
			this.m_okButton.Name = "m_okButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
			this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
			// 
			// m_cancelButton
			// 
			resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
			// 
			// m_helpButton
			// 
			resources.ApplyResources(this.m_helpButton, "m_helpButton");
			this.m_helpButton.Name = "m_helpButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
			this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.m_includeDependents);
			this.groupBox2.Controls.Add(this.m_updatePartNumber);
			this.groupBox2.Controls.Add(this.m_vaultHierarchyViewControl);
			this.groupBox2.Name = "groupBox2";
			this.m_helpProviderDialog.SetShowHelp(this.groupBox2, ((bool)(resources.GetObject("groupBox2.ShowHelp"))));
			this.groupBox2.TabStop = false;
			// 
			// m_includeDependents
			// 
			resources.ApplyResources(this.m_includeDependents, "m_includeDependents");
			this.m_includeDependents.Checked = true;
			this.m_includeDependents.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_includeDependents.Name = "m_includeDependents";
			this.m_includeDependents.UseVisualStyleBackColor = true;
			// 
			// m_updatePartNumber
			// 
			resources.ApplyResources(this.m_updatePartNumber, "m_updatePartNumber");
			this.m_updatePartNumber.Name = "m_updatePartNumber";
			this.m_helpProviderDialog.SetShowHelp(this.m_updatePartNumber, ((bool)(resources.GetObject("m_updatePartNumber.ShowHelp"))));
			// 
			// m_vaultHierarchyViewControl
			// 
			resources.ApplyResources(this.m_vaultHierarchyViewControl, "m_vaultHierarchyViewControl");
			this.m_vaultHierarchyViewControl.BackColor = System.Drawing.SystemColors.Control;
			this.m_vaultHierarchyViewControl.CopyContext = null;
			this.m_vaultHierarchyViewControl.ModelData = ((System.Collections.ArrayList)(resources.GetObject("m_vaultHierarchyViewControl.ModelData")));
			this.m_vaultHierarchyViewControl.Name = "m_vaultHierarchyViewControl";
			this.m_vaultHierarchyViewControl.SelectedNode = null;
			this.m_vaultHierarchyViewControl.SelectedObject = null;
			this.m_helpProviderDialog.SetShowHelp(this.m_vaultHierarchyViewControl, ((bool)(resources.GetObject("m_vaultHierarchyViewControl.ShowHelp"))));
			// 
			// m_settingsButton
			// 
			resources.ApplyResources(this.m_settingsButton, "m_settingsButton");
			this.m_settingsButton.Name = "m_settingsButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_settingsButton, ((bool)(resources.GetObject("m_settingsButton.ShowHelp"))));
			this.m_settingsButton.Click += new System.EventHandler(this.m_settingsButton_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.m_helpProviderDialog.SetShowHelp(this.label2, ((bool)(resources.GetObject("label2.ShowHelp"))));
			// 
			// m_copyDesignToFolder
			// 
			resources.ApplyResources(this.m_copyDesignToFolder, "m_copyDesignToFolder");
			this.m_copyDesignToFolder.Name = "m_copyDesignToFolder";
			this.m_helpProviderDialog.SetShowHelp(this.m_copyDesignToFolder, ((bool)(resources.GetObject("m_copyDesignToFolder.ShowHelp"))));
			this.m_copyDesignToFolder.Enter += new System.EventHandler(this.m_copyDesignToFolder_Enter);
			this.m_copyDesignToFolder.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_copyDesignToFolder_KeyPress);
			this.m_copyDesignToFolder.Leave += new System.EventHandler(this.m_copyDesignToFolder_Leave);
			// 
			// m_browseVaultBtn
			// 
			resources.ApplyResources(this.m_browseVaultBtn, "m_browseVaultBtn");
			this.m_browseVaultBtn.Name = "m_browseVaultBtn";
			this.m_helpProviderDialog.SetShowHelp(this.m_browseVaultBtn, ((bool)(resources.GetObject("m_browseVaultBtn.ShowHelp"))));
			this.m_browseVaultBtn.Click += new System.EventHandler(this.m_browseVaultBtn_Click);
			// 
			// m_errorProvider
			// 
			this.m_errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.m_errorProvider.ContainerControl = this;
			resources.ApplyResources(this.m_errorProvider, "m_errorProvider");
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.m_thumbnailBox);
			this.groupBox3.Name = "groupBox3";
			this.m_helpProviderDialog.SetShowHelp(this.groupBox3, ((bool)(resources.GetObject("groupBox3.ShowHelp"))));
			this.groupBox3.TabStop = false;
			// 
			// m_thumbnailBox
			// 
			resources.ApplyResources(this.m_thumbnailBox, "m_thumbnailBox");
			this.m_thumbnailBox.Name = "m_thumbnailBox";
			this.m_helpProviderDialog.SetShowHelp(this.m_thumbnailBox, ((bool)(resources.GetObject("m_thumbnailBox.ShowHelp"))));
			this.m_thumbnailBox.TabStop = false;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.m_helpProviderDialog.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
			this.groupBox1.TabStop = false;
			// 
			// m_matchNameCheck
			// 
			resources.ApplyResources(this.m_matchNameCheck, "m_matchNameCheck");
			this.m_matchNameCheck.Name = "m_matchNameCheck";
			this.m_helpProviderDialog.SetShowHelp(this.m_matchNameCheck, ((bool)(resources.GetObject("m_matchNameCheck.ShowHelp"))));
			this.m_matchNameCheck.Click += new System.EventHandler(this.m_matchNameCheck_Click);
			// 
			// m_incrementCheck
			// 
			resources.ApplyResources(this.m_incrementCheck, "m_incrementCheck");
			this.m_incrementCheck.Name = "m_incrementCheck";
			this.m_helpProviderDialog.SetShowHelp(this.m_incrementCheck, ((bool)(resources.GetObject("m_incrementCheck.ShowHelp"))));
			this.m_incrementCheck.CheckStateChanged += new System.EventHandler(this.m_incrementCheck_CheckStateChanged);
			// 
			// m_revertButton
			// 
			resources.ApplyResources(this.m_revertButton, "m_revertButton");
			this.m_revertButton.Name = "m_revertButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_revertButton, ((bool)(resources.GetObject("m_revertButton.ShowHelp"))));
			this.m_revertButton.Click += new System.EventHandler(this.m_revertButton_Click);
			// 
			// m_suffixText
			// 
			resources.ApplyResources(this.m_suffixText, "m_suffixText");
			this.m_suffixText.Name = "m_suffixText";
			this.m_helpProviderDialog.SetShowHelp(this.m_suffixText, ((bool)(resources.GetObject("m_suffixText.ShowHelp"))));
			this.m_suffixText.TextChanged += new System.EventHandler(this.m_suffixText_TextChanged);
			// 
			// m_suffixCheck
			// 
			resources.ApplyResources(this.m_suffixCheck, "m_suffixCheck");
			this.m_suffixCheck.Name = "m_suffixCheck";
			this.m_helpProviderDialog.SetShowHelp(this.m_suffixCheck, ((bool)(resources.GetObject("m_suffixCheck.ShowHelp"))));
			this.m_suffixCheck.CheckStateChanged += new System.EventHandler(this.m_suffixCheck_CheckStateChanged);
			// 
			// m_prefixCheck
			// 
			resources.ApplyResources(this.m_prefixCheck, "m_prefixCheck");
			this.m_prefixCheck.Name = "m_prefixCheck";
			this.m_helpProviderDialog.SetShowHelp(this.m_prefixCheck, ((bool)(resources.GetObject("m_prefixCheck.ShowHelp"))));
			this.m_prefixCheck.CheckStateChanged += new System.EventHandler(this.m_prefixCheck_CheckStateChanged);
			// 
			// m_applyButton
			// 
			resources.ApplyResources(this.m_applyButton, "m_applyButton");
			this.m_applyButton.Name = "m_applyButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_applyButton, ((bool)(resources.GetObject("m_applyButton.ShowHelp"))));
			this.m_applyButton.Click += new System.EventHandler(this.m_applyButton_Click);
			// 
			// m_prefixText
			// 
			resources.ApplyResources(this.m_prefixText, "m_prefixText");
			this.m_prefixText.Name = "m_prefixText";
			this.m_helpProviderDialog.SetShowHelp(this.m_prefixText, ((bool)(resources.GetObject("m_prefixText.ShowHelp"))));
			this.m_prefixText.TextChanged += new System.EventHandler(this.m_prefixText_TextChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.m_helpProviderDialog.SetShowHelp(this.label3, ((bool)(resources.GetObject("label3.ShowHelp"))));
			// 
			// m_copyDesignFromLabel
			// 
			resources.ApplyResources(this.m_copyDesignFromLabel, "m_copyDesignFromLabel");
			this.m_copyDesignFromLabel.Name = "m_copyDesignFromLabel";
			this.m_helpProviderDialog.SetShowHelp(this.m_copyDesignFromLabel, ((bool)(resources.GetObject("m_copyDesignFromLabel.ShowHelp"))));
			this.m_copyDesignFromLabel.Enter += new System.EventHandler(this.m_copyDesignFromLabel_Enter);
			this.m_copyDesignFromLabel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_copyDesignFromLabel_KeyPress);
			this.m_copyDesignFromLabel.Leave += new System.EventHandler(this.m_copyDesignFromLabel_Leave);
			// 
			// m_browseCopyDesignFromBtn
			// 
			resources.ApplyResources(this.m_browseCopyDesignFromBtn, "m_browseCopyDesignFromBtn");
			this.m_browseCopyDesignFromBtn.Name = "m_browseCopyDesignFromBtn";
			this.m_helpProviderDialog.SetShowHelp(this.m_browseCopyDesignFromBtn, ((bool)(resources.GetObject("m_browseCopyDesignFromBtn.ShowHelp"))));
			this.m_browseCopyDesignFromBtn.Click += new System.EventHandler(this.m_browseCopyDesignFromBtn_Click);
			// 
			// m_versionToCopyLabel
			// 
			resources.ApplyResources(this.m_versionToCopyLabel, "m_versionToCopyLabel");
			this.m_versionToCopyLabel.Name = "m_versionToCopyLabel";
			this.m_helpProviderDialog.SetShowHelp(this.m_versionToCopyLabel, ((bool)(resources.GetObject("m_versionToCopyLabel.ShowHelp"))));
			// 
			// m_versionText
			// 
			resources.ApplyResources(this.m_versionText, "m_versionText");
			this.m_versionText.Name = "m_versionText";
			this.m_helpProviderDialog.SetShowHelp(this.m_versionText, ((bool)(resources.GetObject("m_versionText.ShowHelp"))));
			// 
			// CopyForm
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_cancelButton;
			this.Controls.Add(this.m_versionText);
			this.Controls.Add(this.m_versionToCopyLabel);
			this.Controls.Add(this.m_browseCopyDesignFromBtn);
			this.Controls.Add(this.m_copyDesignFromLabel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.m_prefixCheck);
			this.Controls.Add(this.m_matchNameCheck);
			this.Controls.Add(this.m_incrementCheck);
			this.Controls.Add(this.m_revertButton);
			this.Controls.Add(this.m_suffixText);
			this.Controls.Add(this.m_prefixText);
			this.Controls.Add(this.m_copyDesignToFolder);
			this.Controls.Add(this.m_suffixCheck);
			this.Controls.Add(this.m_applyButton);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.m_settingsButton);
			this.Controls.Add(this.m_browseVaultBtn);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_helpButton);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_okButton);
			this.Controls.Add(this.groupBox2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.HelpKeyword = "ID_copydesignhow.htm";
			this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "CopyForm";
			this.PersistLocation = true;
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.Shown += new System.EventHandler(this.CopyForm_Shown);
			this.SystemColorsChanged += new System.EventHandler(this.CopyForm_SystemColorsChanged);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
			this.groupBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_thumbnailBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

        /// <summary>
        /// Finishes setup once the form loads. It subscribes to the tree control's events, puts the
        /// prefix/suffix and find state in their starting state, and fills the tree. It then sets
        /// the title, version label, folder boxes and part-number box. Model data has to be set
        /// before LoadDefaultView builds the view.
        /// </summary>
        protected override void CommonDialog_Load(object sender, EventArgs e)
        {
            base.CommonDialog_Load(sender, e);

            // Events corresponding to the changes made on the control
            m_vaultHierarchyViewControl.StateImageClick += new VaultActionsControl.StateImageClickHandler(StateImageClick);
            m_vaultHierarchyViewControl.CellValueChange += new VaultActionsControl.CellValueChangeHandler(CellValueChange);
            m_vaultHierarchyViewControl.ShowingEditor += new VaultActionsControl.ShowingEditorEventHandler(ShowingEditorEvent);
            m_vaultHierarchyViewControl.FocusedNodeChanged += new VaultActionsControl.FocusedNodeEventHandler(FocusedNodeChangedEvent);
            m_vaultHierarchyViewControl.SetState += new VaultActionsControl.SetStateHandler(SetState);
            m_vaultHierarchyViewControl.SetChildLibReuse += new VaultActionsControl.SetChildLibReuseHandler(SetChildLibReuse);
            m_vaultHierarchyViewControl.SetCellStyle += new VaultActionsControl.SetCellStyleEventHandler(SetCellStyleEvent);
            m_vaultHierarchyViewControl.RepositoryButtonClick += new VaultActionsControl.RepositoryButtonClickHandler(RepositoryButtonClickEvent);
            m_vaultHierarchyViewControl.RepositoryButton1Click += new VaultActionsControl.RepositoryButton1ClickHandler(RepositoryButton1ClickEvent);
            // FindReplace is raised by the tree control both for opening the find or replace
            // dialog and for find-next.
            m_vaultHierarchyViewControl.FindReplace += new VaultActionsControl.FindReplaceHandler(FindReplace);
            m_vaultHierarchyViewControl.SetProjectFile += new VaultActionsControl.SetProjectFileHandler(SetProjectFile);

            // Disabling the text boxes for Prefix and Suffix.
            m_suffixText.Enabled = false;
            m_prefixText.Enabled = false;
            // Unchecking here sets a known start and makes sure both text boxes stay disabled,
            // whatever the designer resources hold.
            m_prefixCheck.Checked = false;
            m_suffixCheck.Checked = false;
            // Captured before ValidateText can turn the text red, so the normal colour can be
            // restored later.
            m_normalColor = m_prefixText.ForeColor;
            // Apply becomes available only through SetApplyButtonEnabled. Revert becomes available
            // only after a successful Apply.
            m_applyButton.Enabled = false;
            m_revertButton.Enabled = false;

            // Find and replace
            m_searchText = string.Empty;
            m_bMatchCase = false;
            m_bDirectionDown = true;
            m_initialFocusedIndex = 0;


            // Everything after this reads the root node, so it must not be null when the form
            // loads.
            PluginOperationNode rootNode = m_viewModel.RootNode;

            //Inorder to trigger the statusText in the modeless mode
            //we need to make this as the current selected node before filling the Tree.
            m_vaultHierarchyViewControl.SelectedNode = rootNode;

            // The resource format takes the root file name as its single argument.
            Text = string.Format(Resource.copyDesignTitle, rootNode.FileVersion.Name);

            // Filters related documents out of the model data before LoadDefaultView below builds
            // the view from it.
            SetHierarchyViewModelData();

            // Display the version that will be copied.
            // Note that the logic branching in these conditionals is only exposed because the
            // data standard vault and the standard vault have differing SupportRevision capabilities.
            // Further, this logic exposes the possibility of GUI breaks if the two vaults differ in
            // the way that they use the SupportRevision flag.
            // In an ideal world there would be no need to check the SupportRevision flag in order to
            // generate correct display labels.
            if (m_getLatestRelations)
            {
                // Tip mode: with revisions the tip label is wrapped in the "non-released biased"
                // wording, and without revisions the plain tip label is shown.
                m_versionToCopyLabel.Text = (m_supportsRevision)
                    ? string.Format(Resource.CopyDesignNonReleasedBiased, Resource.tipVersionLabel)
                    : Resource.tipVersionLabel;
            }
            else if (m_supportsRevision)
            {
                // A root version that is not consumable is described by its revision. It gets the
                // biased wording when it is the tip of its revision, and otherwise the revision
                // plus its exact version number.
                if (!rootNode.OriginalFileVersion.LifecycleInfo.IsConsumable)
                {
                    if (rootNode.OriginalFileVersion.RevisionInfo.IsTipVersionOfCurrentRevision)
                    {
                        m_versionToCopyLabel.Text = string.Format(Resource.CopyDesignNonReleasedBiased, rootNode.Revision);
                    }
                    else
                    {
                        m_versionToCopyLabel.Text = string.Format(Resource.CopyDesignNonReleasedVersion, rootNode.Revision,
                            rootNode.OriginalFileVersion.VersionNumber);
                    }
                }
                else
                {
                    // A consumable root version uses the "released biased" wording with its
                    // revision.
                    m_versionToCopyLabel.Text = string.Format(Resource.CopyDesignReleasedBiased, rootNode.Revision);
                }
            }
            else
            {
                // Without revisions only the root's original version number is shown.
                m_versionToCopyLabel.Text = rootNode.OriginalFileVersion.VersionNumber.ToString();
            }

            // Both boxes show the view model's formatted folders. The Enter handlers later record
            // this text as the value to restore.
            m_copyDesignToFolder.Text = m_viewModel.CopyToFolder.ToString();
            m_copyDesignFromLabel.Text = m_viewModel.VirtualRootFolder.ToString();

            // Builds the tree view from the model data set above. CircularReference is read from
            // the control after this point.
            m_vaultHierarchyViewControl.LoadDefaultView(e);

            // Enable or disable the part number check box.
            if (RequestWrapper.GetSupportsPartNumberRequestWrapper(m_viewModel.CopyContext))
            {
                // The part-number box follows the view model value, which the constructor loaded
                // from preferences, only when the copy context supports part-number updates.
                // Otherwise the box is disabled.
                m_updatePartNumber.Checked = m_viewModel.UpdatePartNumber;
            }
            else
            {
                m_updatePartNumber.Enabled = false;
            }

            // A circular reference puts its message on the root node's status, and
            // SetCellStyleEvent then keeps OK disabled.
            if (m_vaultHierarchyViewControl.CircularReference)
            {
                m_viewModel.SetStatusText(m_viewModel.RootNode, Resource.circularReferenceInCopyData);
            }


            // Runs last, once the tree and labels are in place.
            m_viewModel.CheckForLibraryRoot();
        }

        /// <summary>
        /// Redraws the focused node's thumbnail on every paint, or an empty image when no node has
        /// been focused yet.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (m_focusedOpNode != null)
            {
                m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, m_focusedOpNode.FileVersion);
            }
            else
            {
                m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, null);
            }
        }

        /// <summary>
        /// Collects the file version of every node in the view model's files list and asks the
        /// thumbnail manager to fetch their thumbnail data in one call.
        /// </summary>
        private void GetThumbnailProperties()
        {
            List<FileVersion> filesList = new List<FileVersion>();
            foreach (PluginOperationNode node in m_viewModel.FilesList)
            {
                filesList.Add(node.FileVersion);
            }

            m_thumbnailManager.GetThumbnailProperties(filesList);
        }

        /// <summary>
        /// Commits an edited tree cell to the view model while holding a currency-change lock.
        /// Column 2 carries the new file name and column 3 the new folder path. Edits in other
        /// columns are ignored, and ShowingEditorEvent already refuses to open editors for them.
        /// </summary>
        private void CellValueChange(CellValueChangedEventArgs e)
        {
            using (CommonRequestEventsManager.Instance.CreateCurrencyChangeLock())
            {

                PluginOperationNode pluginOpNode = e.Node.Tag as PluginOperationNode;
                int colIndex = e.Column.AbsoluteIndex;
                switch (colIndex)
                {
                    case 2:
                        string opNodeNewFileName = e.Value as string;
                        SetAndCheckOpNodeFilename(pluginOpNode, opNodeNewFileName, true);
                        break;

                    case 3:
                        string opNodeNewFolderPath = e.Value as string;
                        SetAndCheckOpNodeFolderPath(pluginOpNode, opNodeNewFolderPath, true);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Normalises a folder path typed in the tree and applies it to the node. If the view model
        /// returns a non-empty status, that text is shown in the control's status bar. With
        /// exitIfSame, a case-insensitive match with the node's current folder ends the call early.
        /// SetState passes false to force the node's own folder path back through the view model.
        /// </summary>
        private void SetAndCheckOpNodeFolderPath(PluginOperationNode opNode, string newFolderPath, bool exitIfSame)
        {
            //don't bother doing anything if the new name is the same.
            if (exitIfSame && string.Compare(newFolderPath, opNode.VirtualPath.FolderPath, true) == 0)
            {
                return;
            }

            // The comparison above runs on the raw text, and trimming and the '/' ending only
            // follow. So " Designs/Sub " becomes "Designs/Sub/".
            newFolderPath = newFolderPath.Trim();
            if (!newFolderPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                newFolderPath = newFolderPath + Path.AltDirectorySeparatorChar;
            }
            string status = m_viewModel.SetOpNodeNewFolderPath(opNode, newFolderPath);
            if (status != string.Empty)
            {
                m_vaultHierarchyViewControl.SetStatusText(status);
            }
        }

        private void SetAndCheckOpNodeFilename(PluginOperationNode opNode, string newFileName, bool exitIfSame)
        {
            // The copy-to folder is recorded first, so any move caused by the rename can be
            // detected and shown below.
            string copyFolder = m_viewModel.CopyToFolder.ToString();
            //set the filename (actually here we try and set it, to setting anything on a
            //folder won't do anything and give us back a status string)
            string status = m_viewModel.SetOpNodeNewFileName(opNode, newFileName);
            //because we can set AlwaysUseNodeName on a subfolder to true, which will move
            //the copyToFolder as well as the sub folder where the file will go,
            //it's best to always redo the filename check and this will put it back into
            //the CopyToFolder.
            m_viewModel.SetOpNodeNewFileName(opNode);
            // Case-insensitive invariant comparison, so a change in letter case alone does not
            // refresh the box.
            if (string.Compare(copyFolder, m_viewModel.CopyToFolder.ToString(), true, CultureInfo.InvariantCulture) != 0)
            {
                //if the new filename moved the copyto folder, update the UI.
                m_copyDesignToFolder.Text = m_viewModel.CopyToFolder.ToString();
            }
            if (status != string.Empty)
            {
                //if there is a status on the setting of a filename, write it back to the status text.
                m_vaultHierarchyViewControl.SetStatusText(status);
            }
        }

        /// <summary>
        /// Lets the user replace the design's project file with another project file from the
        /// vault. Only nodes that the request wrapper reports as a project file react. The first
        /// selected file becomes the node's project and is mapped to the tree node.
        /// </summary>
        private void SetProjectFile(TreeListNode node)
        {
            if (node.Tag == null)
                return;

            PluginOperationNode opNode = node.Tag as PluginOperationNode;

            if (RequestWrapper.IsProjectFileRequestWrapper(m_viewModel.CopyContext, opNode.OriginalFileName))
            {
                Folder currentFolder = RequestWrapper.GetFolderByPathRequestWrapper(opNode.VirtualPath.FolderPathWithoutEndDelimeter());
                var newFilePath = opNode.VirtualPath.AddFileNameToPath(opNode.NewFileName);
                // The current file is whatever vault file sits at the node's folder under its new
                // file name. It is passed as both the dialog's current file and the validator's
                // reference file.
                ConnectivityFile currentFile = RequestWrapper.FindFileByPath(newFilePath);

                // Only files ending in .ipj are offered, and the default filters are turned off.
                List<Filter> filterList = new List<Filter> { new Filter(Resource.copyDesignBrowseInventorProjectFileFilterText, ".*(\\.ipj)$", ".ipj") };

                var fileValidator = new ReplaceFileValidator(currentFile);

                SelectVaultEntityWrapper.Settings settings =
                    new SelectVaultEntityWrapper.Settings
                    {
                        FilterList = filterList,
                        Title = Resource.copyDesignBrowseInventorProjectFileTitle,
                        Multiselect = false,
                        CurrentFolder = currentFolder,
                        CurrentFile = currentFile,
                        UseDefaultFilters = false,
                        DisplayRestrictionsFormAction = DuplicateFileUtil.DisplayRestrictionsForm,
                        PersistenceKey = "ReplaceProjectFile",
                        ValidateHandler = fileValidator.ValidateSelectedFile
                    };

                var wrapper = new SelectVaultEntityWrapper();

                SelectVaultEntityWrapper.Results results = wrapper.SelectVaultFiles(settings);

                // The validator is needed only while the modal selection dialog is open.
                fileValidator.Dispose();

                if (!results.Cancelled)
                {
                    FileVersion[] fileVersionArray = results.GetSelectedFilesAsFileVersionArray();

                    // Multiselect is off, so at most the first selected file is used. An empty
                    // selection changes nothing.
                    if (fileVersionArray.Length > 0)
                    {
                        m_viewModel.SetProjectNode(fileVersionArray[0], opNode);
                        m_vaultHierarchyViewControl.TreeView.AddNodeItemMap(fileVersionArray[0], node);
                    }
                }
            }
        }

        /// <summary>
        /// Changes a node's operation type from the tree control. A request for the type the node
        /// already has is ignored. Afterwards the folder path is re-applied where needed, and the
        /// rename group is enabled only while at least one node is still copied. Any exception is
        /// shown to the user.
        /// </summary>
        private void SetState(TreeListNode node, FileOperationType type)
        {
            if (node.Tag == null)
                return;
            PluginOperationNode pluginOpNode = node.Tag as PluginOperationNode;

            if (pluginOpNode.OperationType == type)
                return;

            bool modeless = false;
            // Holding Ctrl makes the change modeless, and RELOCATE and REPLACE are always
            // modeless. The flag is passed on to the view model.
            if ((ModifierKeys & Keys.Control) == Keys.Control || type == FileOperationType.RELOCATE || type == FileOperationType.REPLACE)
                modeless = true;

            try
            {
                // get the old operation type,we may need it to layout the folder structure
                FileOperationType oldType = pluginOpNode.OperationType;

                m_viewModel.SetState(pluginOpNode, type, modeless);

                // Invoke SetAndCheckOpNodeFolderPath(...) so that the "Newfile Folder" column will always be updated with the original folder path
                // if these conditions are met, as we do to prevent restriction when set the same plugin<--->reuse
                bool updatePath = true;
                // The folder is not re-applied when leaving REUSE, or when going from PLUGIN to
                // REUSE. In those cases the node keeps the folder the view model set.
                if (oldType == FileOperationType.REUSE)
                {
                    updatePath = false;
                }
                else if (oldType == FileOperationType.PLUGIN && type == FileOperationType.REUSE)
                {
                    updatePath = false;
                }

                if (updatePath)
                {
                    // exitIfSame is false, so the current path goes through the view model again
                    // even though it has not changed.
                    SetAndCheckOpNodeFolderPath(pluginOpNode, pluginOpNode.VirtualPath.FolderPath, false);
                }

                // groupBox1 is enabled only while the view model reports that something is still
                // being copied.
                if (!m_viewModel.CheckForCopy())
                {
                    groupBox1.Enabled = false;
                }
                else
                {
                    groupBox1.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
            }
        }

        /// <summary>
        /// Sets every library node under the given node to reuse through the view model, then
        /// updates the rename group's enablement. Nodes without a PluginOperationNode tag are
        /// ignored.
        /// </summary>
        private void SetChildLibReuse(TreeListNode node)
        {
            if (node.Tag == null)
                return;
            PluginOperationNode opNode = node.Tag as PluginOperationNode;
            if (opNode == null)
                return;
            try
            {
                // No set of already-handled nodes is passed in, so the view model starts its walk
                // from scratch.
                HashSet<PluginOperationNode> alreadSetNodesList = null;
                m_viewModel.ReuseAllLibraryNodes(opNode, alreadSetNodesList);
                if (!m_viewModel.CheckForCopy())
                {
                    groupBox1.Enabled = false;
                }
                else
                {
                    groupBox1.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
            }
        }

        /// <summary>
        /// Valid prefixes and suffixes cannot have any of these characters in them
        /// Checks for valid filename characters.
        /// colons are being used by the plugin to shoe variable names, so excluded them now.
        /// </summary>
        /// <returns></returns>
        private bool ValidateText(TextBox preSufText)
        {
            // Contains both separator characters, which cover '/' and '\' on Windows.
            char[] invalidCharacters =
            {
                '\"',
                Path.AltDirectorySeparatorChar,
                '?',
                '<',
                '>',
                Path.DirectorySeparatorChar,
                ':',
                '*',
                '|'
            };
            // Any forbidden character puts the error icon and red text on the box. A clean text
            // clears both.
            if (preSufText.Text.IndexOfAny(invalidCharacters) != -1)
            {
                m_errorProvider.SetError(preSufText, Resource.invalidPrefixSuffixCharacters);
                preSufText.ForeColor = m_errorColor;
                // The return value means invalid: true when a forbidden character was found.
                // SetApplyButtonEnabled relies on this.
                return true;
            }
            else
            {
                m_errorProvider.SetError(preSufText, null);
                preSufText.ForeColor = m_normalColor;
                return false;
            }
        }

        /// <summary>
        /// Handles when the check box from the file column has been clicked.
        /// Sets the flag depending upon whether the image is checked or not.
        /// </summary>
        /// <param name="opNode">The node whose checkbox is ticked</param>
        private void StateImageClick(PluginOperationNode opNode)
        {
            // A non-empty restriction is shown as a tooltip on the current view, and the state is
            // left unchanged.
            string restriction = m_viewModel.GetStateChangeRestriction(opNode);
            if (restriction != null && restriction.Length > 0)
            {
                m_vaultHierarchyViewControl.CurrentView.SetToolTip(restriction);
                return;
            }

            bool modeless = false;
            // Holding Ctrl turns this into the view model's modeless state change.
            if ((ModifierKeys & Keys.Control) == Keys.Control)
                modeless = true;
                
            m_viewModel.SetState(opNode, modeless);

            if (!m_viewModel.CheckForCopy())
            {
                groupBox1.Enabled = false;
            }
            else
            {
                groupBox1.Enabled = true;
            }
        }


        #region GUI Event Handlers

        /// <summary>
        /// The prefix text box is editable only while its check box is ticked. Apply is then
        /// re-evaluated.
        /// </summary>
        private void m_prefixCheck_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_prefixCheck.Checked)
            {
                m_prefixText.Enabled = true;
            }
            else
            {
                m_prefixText.Enabled = false;
            }

            SetApplyButtonEnabled();
        }

        private void m_suffixCheck_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_suffixCheck.Checked)
            {
                m_suffixText.Enabled = true;
            }
            else
            {
                m_suffixText.Enabled = false;
            }

            SetApplyButtonEnabled();
        }

        /// <summary>
        /// Every keystroke re-validates the text through SetApplyButtonEnabled, so bad characters
        /// turn red at once.
        /// </summary>
        private void m_prefixText_TextChanged(object sender, EventArgs e)
        {
            SetApplyButtonEnabled();
        }

        private void m_suffixText_TextChanged(object sender, EventArgs e)
        {
            SetApplyButtonEnabled();
        }

        /// <summary>
        /// Applies the prefix, suffix and increment settings to every node under a currency-change
        /// lock. The revert table is filled as it goes. Any exception is shown and leaves the
        /// buttons unchanged.
        /// </summary>
        private void m_applyButton_Click(object sender, EventArgs e)
        {
            try
            {
                using (CommonRequestEventsManager.Instance.CreateCurrencyChangeLock())
                {
                    // Step 1: Clear the revert table so that it will be filled with the new backup data
                    m_revertToTable.Clear();

                    // Remove any starting or trailing spaces from the perfix or suffix
                    m_prefixText.Text = m_prefixText.Text.TrimStart();
                    // Only the prefix's leading and the suffix's trailing spaces are trimmed. The
                    // spaces next to the name are kept, so a prefix of "  A " becomes "A ".
                    m_suffixText.Text = m_suffixText.Text.TrimEnd();

                    // The view model receives all three settings before the loop, because
                    // ApplyPrefixSuffix reads them for each node.
                    m_viewModel.SetPrefixData(m_prefixCheck.Checked, m_prefixText.Text);
                    m_viewModel.SetSuffixData(m_suffixCheck.Checked, m_suffixText.Text);
                    m_viewModel.SetIncrementData(m_incrementCheck.Checked);

                    foreach (PluginOperationNode node in m_viewModel.FilesList)
                    {
                        // If we have a custom name, we don't need to back it up.
                        // Reverting would put the filename back to an invalid state, resulting in an incomplete version.
                        // Attempts to complete it and bring it back to an original state should result in an exception.
                        // When we revert, and this does not hold, we should throw the contextual exception.
                        // For now this does not matter, we won't revert any GenCopyFileName.Custom filenames.
                        if (node.CopyNameType != GenCopyFileName.Custom)
                        {
                            // Add to the revert lookup table
                            m_revertToTable.Add(node.FileVersion,
                                                node.NewFileName
                                                    );
                        }

                        // Set the new file name
                        string saveOldFilename = node.NewFileName;
                        // Runs after the backup above, so the revert table holds the name from
                        // before this Apply.
                        m_viewModel.ApplyPrefixSuffix(node);

                        string nodeSuffixedFilename = node.NewFileName;

                        //if the copy node's new file name was set by name match, the file has already been move, 
                        //if the newfilename has been modified by rest filed, we need this step filename again.
                        if (node.CopyNameType == GenCopyFileName.NameMatch)
                        {
                            bool reversionInput;
                            // Passes both the name before and after Apply. When the view model
                            // reports a change to the copy-to folder, the box is refreshed and the
                            // node gets the name returned through ref.
                            if (m_viewModel.UpdateCopyToFolderWithNodeName(saveOldFilename, ref nodeSuffixedFilename, true, out reversionInput))
                            {
                                m_copyDesignToFolder.Text = m_viewModel.CopyToFolder.ToString();
                                RequestWrapper.SetNewFileNameRequestWrapper(node, nodeSuffixedFilename);
                            }
                        }
                    }

                    // After a successful Apply only Revert is available, until an option changes
                    // and SetApplyButtonEnabled runs again.
                    m_applyButton.Enabled = false;
                    m_revertButton.Enabled = true;
                }
            }
            catch (Exception exception)
            {
                Library.ShowError(exception);
            }
        }

        /// <summary>
        /// Returns true when the copy should stop. No restriction list means no data-loss issue and
        /// returns false. Otherwise the result of the restriction dialog decides.
        /// </summary>
        private bool DisplayDataLossWarning(List<PluginOperationNode> copyList)
        {
            List<PluginStatus> restrictionWarningList;
            string message = m_viewModel.GetDataLossWarning(copyList, out restrictionWarningList);
            if (restrictionWarningList == null)
                return false;

            return CopyUtils.ShowRestrictions(restrictionWarningList, Resource.dataLossWarningTitle, message, string.Empty, Resource.listTitleItemsAffected);
        }

        /// <summary>
        /// Returns true when the copy should stop. With no source node that would be modified it
        /// returns false without showing anything. Otherwise it lists their original file names.
        /// </summary>
        private bool DisplaySourceFilesModifiedWarning()
        {
            var involvedNodes = m_viewModel.GetSourceNodesThatWillBeModified();
            if (!involvedNodes.Any())
            {
                return false;
            }
            var affectedFilePaths = involvedNodes.Select(node => node.OriginalFileName);
            return CopyUtils.ShowRestriction_ModifiedSourceFiles(affectedFilePaths);
        }

        /// <summary>
        /// Application preference store holding the part-number setting.
        /// </summary>
        private IApplicationPreferencesService AppPreferences
        {
            get { return Library.ApplicationPreferences; }
        }

        #endregion GUI Event Handlers

        /// <summary>
        /// Runs the checks in order, and any of them can keep the dialog open. They are: duplicate
        /// names, modified source files, data loss, an all-reuse copy (which closes with Cancel)
        /// and the rule-removal prompt. Only after all of them does DialogResult become OK. The
        /// part-number preference is saved just before the rule prompt.
        /// </summary>
        private void m_okButton_Click(object sender, EventArgs e)
        {
            // do this before checking for reuse, since that might change
            m_viewModel.CheckOutParentIfReuse();

            //dup file check
            if (RequestWrapper.GetUniqueFileNameRequiredRequestWrapper())
            {
                // The duplicate search can take long, so a wait cursor is shown over this form for
                // its whole duration.
                using (ControlCursorChanger cursorChanger = new ControlCursorChanger(System.Windows.Forms.Cursors.WaitCursor, this))
                {
                    ArrayList restricionsList = new ArrayList();
                    // Duplicate check algorithm will call the connectivity API to get the folder content each time, so it takes some time
                    // because we don't want to forcely make SOAP timeout configuration to be changed. So here, let's make the wait cursor appear to
                    // inform the user we are doing the duplicate check
                    List<List<FileVersion.Path>> duplicateList = m_viewModel.FindDuplicates(ref restricionsList);

                    // Restrictions found during the search are shown whether or not duplicates
                    // were found.
                    if (restricionsList.Count > 0)
                    {
                        DuplicateFileUtil.DisplayRestrictionsForm(restricionsList);
                    }

                    // Duplicates mark the nodes invalid and repaint, so SetCellStyleEvent disables
                    // OK. The dialog stays open.
                    if (duplicateList.Count > 0)
                    {
                        m_viewModel.SetInvalidNodes(duplicateList);
                        Refresh();
                        return;
                    }
                }
            }

            // Display warning dialog if copy prevention is desired (a Setting is checked, and a file relationship needs to change)
            if (DisplaySourceFilesModifiedWarning())
            {
                return;
            }
            // Check data loss prevention.  DisplayDataLossWarning will prompt warning dialog if Setting is checked and should prevent copy
            if (DisplayDataLossWarning(m_viewModel.FilesList))
            {
                return;
            }

            // When every node is reused there is nothing to copy. The user is told, and the dialog
            // closes as cancelled.
            if (m_viewModel.CheckIfAllReuse())
            {
                CopyUtils.ShowRestriction(string.Empty, Resource.copyDesignNothingChanged, Resource.copyDesignNoOperation);
                DialogResult = DialogResult.Cancel;
                return;
            }

            // Save the persistent value of the check box.
            m_viewModel.UpdatePartNumber = m_updatePartNumber.Checked;
            // Saved only once the earlier checks have passed, so a cancelled or blocked copy
            // leaves the stored preference unchanged.
            AppPreferences.Set(CATEGORY, PROPERTY, m_viewModel.UpdatePartNumber);

            // Cancelling the rule-removal dialog keeps this dialog open.
            if (!CollectFilesNeedRemoveIR())
            {
                return;
            }

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Restores the names saved by the last Apply under a currency-change lock, and
        /// re-evaluates Apply. It then clears the prefix, suffix and increment data in the view
        /// model. The check boxes and text boxes keep their values.
        /// </summary>
        private void m_revertButton_Click(object sender, EventArgs e)
        {
            using (CommonRequestEventsManager.Instance.CreateCurrencyChangeLock())
            {
                m_viewModel.SetNewFileName(m_revertToTable);
                SetApplyButtonEnabled();
                m_revertButton.Enabled = false;
            }
            // These run after the lock is released, and they only reset the view model's settings,
            // not node names.
            m_viewModel.SetPrefixData(false, null);
            m_viewModel.SetSuffixData(false, null);
            m_viewModel.SetIncrementData(false);
        }

        private void m_incrementCheck_CheckStateChanged(object sender, EventArgs e)
        {
            SetApplyButtonEnabled();
        }

        /// <summary>
        /// Allows editing only in column 2 (file name) and column 3 (folder path). Even there the
        /// node must support the PLUGIN operation and must not have a Custom copy name. Every other
        /// case cancels the editor.
        /// </summary>
        private void ShowingEditorEvent(System.ComponentModel.CancelEventArgs e,
            TreeListNode treeNode, TreeListColumn treeColumn)
        {
            switch (treeColumn.AbsoluteIndex)
            {
                case 2:
                    {
                        PluginOperationNode pluginOpNode = treeNode.Tag as PluginOperationNode;
                        if (pluginOpNode == null
                            || !RequestWrapper.IsOperationSupportedRequestWrapper(m_viewModel.CopyContext, pluginOpNode, FileOperationType.PLUGIN, true)
                            || pluginOpNode.CopyNameType == GenCopyFileName.Custom)
                        {
                            e.Cancel = true;
                        }
                        break;
                    }

                case 3:
                    {
                        PluginOperationNode pluginOpNode = treeNode.Tag as PluginOperationNode;
                        if (pluginOpNode == null
                            || !RequestWrapper.IsOperationSupportedRequestWrapper(m_viewModel.CopyContext, pluginOpNode, FileOperationType.PLUGIN, true)
                            || pluginOpNode.CopyNameType == GenCopyFileName.Custom)
                        {
                            e.Cancel = true;
                        }
                        break;
                    }
                // Any other column is read-only.
                default:
                    {
                        e.Cancel = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Responding to the changes made to the focused item.
        /// Updates the thumbnail and the status text in the vaultedit / add control.
        /// </summary>
        /// <param name="e">The focused node change arguments</param>
        private void FocusedNodeChangedEvent(FocusedNodeChangedEventArgs e)
        {
            // With no focused node only the thumbnail is cleared. The status text is not touched.
            if (e.Node == null )
            {
                m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, null);
            }
            else
            {
                // A node without a PluginOperationNode tag gets an empty thumbnail. GetStatusText
                // is still called, with null.
                m_focusedOpNode = e.Node.Tag as PluginOperationNode;
                if (m_focusedOpNode == null)
                    m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, null);
                else
                    m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, m_focusedOpNode.FileVersion);
                m_vaultHierarchyViewControl.SetStatusText(m_viewModel.GetStatusText(m_focusedOpNode));
            }
        }

		/// <summary>
		/// Opens the relationship settings with the dependents and library options disabled and the
		/// parent options hidden. Related documents can be changed only when the copy context
		/// allows documentation. If the options changed, it adds or removes related documents and
		/// attachments in the view model, then rebuilds the tree data and view.
		/// </summary>
		private void m_settingsButton_Click(object sender, EventArgs e)
		{
			using (RelationshipSettingsDialog dlg = new RelationshipSettingsDialog(m_relationsConfig, false))
			{
                dlg.EnableIncludeDependentsOption(false);
                dlg.EnableIncludeLibraryFilesOption(false);
                dlg.ShowIncludeParentsOptions(false);
                bool haveDocumentationPrivs = RequestWrapper.IsDocumentationAvailableRequestWrapper(m_viewModel.CopyContext);
                dlg.EnableIncludeRelatedDocsOption(haveDocumentationPrivs);

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					RelationshipConfiguration configResult = dlg.RelationshipConfiguration;

					// If the result equals the current configuration, nothing is rebuilt.
					if (!m_relationsConfig.Equals(configResult))
					{
						bool newRelatedDocsConfigIncludeDocs = ((configResult.RelationshipOptions & RelationshipOptions.IncludeRelatedDocs) != 0);
						bool prevRelatedDocsConfigIncludeDocs = ((m_relationsConfig.RelationshipOptions & RelationshipOptions.IncludeRelatedDocs) != 0);
						bool newAttachmentsConfigIncludeAttachments = ((configResult.RelationshipOptions & RelationshipOptions.IncludeAttachments) != 0);
						bool prevAttachmentsConfigIncludeAttachments = ((m_relationsConfig.RelationshipOptions & RelationshipOptions.IncludeAttachments) != 0);

                        // related documents
                        if (prevRelatedDocsConfigIncludeDocs != newRelatedDocsConfigIncludeDocs)
                        {
                            if (newRelatedDocsConfigIncludeDocs)
                            {
                                m_viewModel.IncludeDocumentation();
                            }
                            else
                            {
                                m_viewModel.RemoveDocumentation();
                            }
                        }

                        // attachments 
                        if (prevAttachmentsConfigIncludeAttachments != newAttachmentsConfigIncludeAttachments)
                        {
                            if (newAttachmentsConfigIncludeAttachments)
                            {
                                m_viewModel.IncludeAttachments();
                            }
                            else
                            {
                                m_viewModel.ExcludeAttachments();
                            }
                        }

                        // Stored before the rebuild, so the next dialog opens with these options
                        // and the next comparison uses them.
                        m_relationsConfig = dlg.RelationshipConfiguration;
						SetHierarchyViewModelData();
						m_vaultHierarchyViewControl.ResetCurrentView();
					}
				}
			}
        }

        /// <summary>
        /// Takes the view model's files as a list, drops related documents that cannot be reached
        /// from the root, and hands the result to the tree control. It runs at load and after each
        /// relationship settings change.
        /// </summary>
        private void SetHierarchyViewModelData()
        {
            ArrayList modelData = m_viewModel.FilesListAsArray;
            HideRelatedDocs(modelData);
            m_vaultHierarchyViewControl.ModelData = modelData;
        }

        /// <summary>
        /// Removes from the list the nodes whose only available operation is REUSE when they cannot
        /// be reached from the root through child dependencies. The project file is kept even then.
        /// Nothing happens with no list or no root node.
        /// </summary>
        private void HideRelatedDocs(ArrayList modelData)
        {
			if (modelData == null || m_viewModel.RootNode == null)
				return;

            var opTypeNodes = modelData.OfType<PluginOperationNode>();

            
			// Exact equality: a node that offers REUSE together with any other operation is not
			// treated as a related document.
			var relatedDocList = opTypeNodes.Where(x => x.AvailableOperations == (uint)FileOperationType.REUSE).ToList();
			
			// Takes the first file ending in ".ipj", whatever its case. When none exists this is
			// null, and the Remove below has no effect.
			var projFile = opTypeNodes.FirstOrDefault(x => x.OriginalFileName.ToLower().EndsWith(".ipj"));
			
			relatedDocList.Remove(projFile);
            
			if (relatedDocList.Count == 0)
                return;

            List<PluginOperationNode> rootList = new List<PluginOperationNode>();
            FindChildren(m_viewModel.RootNode, rootList);
           
			// ArrayList.Remove drops the first occurrence of each unreachable node and leaves the
			// reachable ones in place.
			foreach (var relatedDoc in relatedDocList)
				if (!rootList.Contains(relatedDoc))
					modelData.Remove(relatedDoc);
				
        }

        /// <summary>
        /// Adds the root and, recursively, every node reached through ChildDependencies to the
        /// result. A child is not followed when the circular-dependency map lists it with this root
        /// among its entries. That break in the recursion stops a cycle such as A to B to A from
        /// looping forever.
        /// </summary>
        private void FindChildren(PluginOperationNode root, List<PluginOperationNode> result)
        {
            result.Add(root);
            var circularReference = m_viewModel.CircularReferenceManager.CircularDependencies;

            foreach (PluginVersionDependency dependency in root.ChildDependencies)
            {
                // Follows the child unless the circular map has an entry for it that contains the
                // current root.
                if (!circularReference.ContainsKey(dependency.OperationNode)
                    || !circularReference[dependency.OperationNode].Contains(root))
                {
                    FindChildren(dependency.OperationNode, result);
                }
            }
        }

        /// <summary>
        /// Sets the appropriate styles related to the Filename and Folderpath column
        /// depending upon the validation status. The text is set to be red in case if the 
        /// validation fails.
        /// </summary>
        /// <param name="e"></param>
        private void SetCellStyleEvent(GetCustomNodeCellStyleEventArgs e)
        {
            if (e.Node.Tag == null)
                return;
            PluginOperationNode pluginOpNode = e.Node.Tag as PluginOperationNode;
            bool bCircularReference = false;
            // Status text is refreshed only while the focused node's cells are styled. A
            // circular-reference status is remembered so those cells turn red.
            if (pluginOpNode == m_focusedOpNode)
            {
                String statusText = m_viewModel.GetStatusText(pluginOpNode);
                m_vaultHierarchyViewControl.SetStatusText(statusText);
                if (statusText == Resource.circularReferenceInCopyData)
                {
                    bCircularReference = true;
                }
            }
            // OK is enabled or disabled on every styled cell. It is enabled only when the view
            // model data is valid and the tree has no circular reference.
            if (m_viewModel.IsDataValid() && !m_vaultHierarchyViewControl.CircularReference)
                m_okButton.Enabled = true;
            else
            {
                m_okButton.Enabled = false;
            }
            // Red text goes on the name cell (column 2) for an invalid new name and on the folder
            // cell (column 3) for an invalid folder. Every cell of the focused node turns red when
            // it has a circular reference.
            int invalidName = m_viewModel.GetInvalidNewName(pluginOpNode);
            int invalidFolderPath = m_viewModel.GetInvalidFolderName(pluginOpNode);
            if (invalidName == PluginOperationNode.FolderValidationResult.FOLDER_CONTAIN_INVALID_WINDOWS_FILENAME_CHAR
                && e.Column.AbsoluteIndex == 2)
            {
                e.Appearance.ForeColor = Color.Red;
            }
            else if (invalidFolderPath == PluginOperationNode.FolderValidationResult.FOLDER_CONTAIN_INVALID_WINDOWS_FILENAME_CHAR
                && e.Column.AbsoluteIndex == 3)
            {
                e.Appearance.ForeColor = Color.Red;
            }
            else if (bCircularReference == true)
            {
                e.Appearance.ForeColor = Color.Red;
            }
        }

        /// <summary>
        /// Folder button in the tree. For a node that supports PLUGIN, the user picks a vault
        /// folder under the copy context's base folder, which may be new. The node's path is set to
        /// it, the result of the view model's folder check marks it valid or invalid, and its
        /// status text is updated.
        /// </summary>
        private void RepositoryButton1ClickEvent(ButtonPressedEventArgs e, TreeListNode tn, TreeListColumn column)
        {
            PluginOperationNode pluginOpNode = tn.Tag as PluginOperationNode;
            if (!RequestWrapper.IsOperationSupportedRequestWrapper(m_viewModel.CopyContext, pluginOpNode, FileOperationType.PLUGIN, true))
            {
                return;
            }

            // The picker is rooted at the copy context's base folder, so the user can browse only
            // below it.
            VirtualFolder baseFolderName = RequestWrapper.GetBaseFolderNameRequestWrapper(m_viewModel.CopyContext);
            Folder baseFolder = RequestWrapper.GetFolderByPathRequestWrapper(baseFolderName.FolderPathWithoutEndDelimeter());

            SelectFolderDialog dlg = new SelectFolderDialog(baseFolder);
            dlg.EnableNewFolder();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                RequestWrapper.SetVirtualPathRequestWrapper(pluginOpNode, VirtualFolder.FromVirtualFolderPath(dlg.SelectedFolderPath), true);
                string statusText;
                // statusText from the check is stored as the node's status whether the folder
                // passed or not.
                if (!m_viewModel.ValidateSelectedFolder(pluginOpNode, out statusText))
                {
                    m_viewModel.SetInvalidFolderName(pluginOpNode, PluginOperationNode.FolderValidationResult.FOLDER_CONTAIN_INVALID_WINDOWS_FILENAME_CHAR);
                }
                else
                {
                    m_viewModel.SetInvalidFolderName(pluginOpNode, PluginOperationNode.FolderValidationResult.OK);
                }
                m_viewModel.SetStatusText(pluginOpNode, statusText);
            }
            // The dialog is disposed whichever button closed it.
            dlg.Dispose();
            return;
        }

        /// <summary>
        /// Replace button in the tree. For a node that supports REPLACE, the user picks a vault
        /// file of the same extension. The node's new name is set to that file, and if the
        /// dependency check passes the node is switched to REPLACE with that file and its folder.
        /// Otherwise a circular-dependency restriction is shown.
        /// </summary>
        private void RepositoryButtonClickEvent(ButtonPressedEventArgs e, TreeListNode tn)
        {
            PluginOperationNode pluginOpNode = tn.Tag as PluginOperationNode;
            if (!RequestWrapper.IsOperationSupportedRequestWrapper(m_viewModel.CopyContext, pluginOpNode, FileOperationType.REPLACE, true))
            {
                return;
            }
            
            Folder currentFolder = null;

            try
            {
                // If the node's folder path cannot be resolved, the browser opens in the first
                // parent folder of the original file instead.
                currentFolder = RequestWrapper.GetFolderByPathRequestWrapper(pluginOpNode.VirtualPath.FolderPathWithoutEndDelimeter());
            }
            catch (Exception)
            {
                currentFolder = pluginOpNode.FileVersion.File.
                    ParentFolders(ConnectionManager.Instance.Connection)[0];
            }

            // The validator receives the library root folder resolved from the copy context's base
            // folder.
            Folder libraryRootFolder = RequestWrapper.GetFolderByPathRequestWrapper(RequestWrapper.GetBaseFolderNameRequestWrapper(m_viewModel.CopyContext).FolderPathWithoutEndDelimeter());

            string extension = string.Empty;
            // For "part.txt" the extension is ".txt" and extensionNoDot "txt", which gives the
            // pattern ".*(\.txt)$". A file with no extension gets no filter at all.
            extension = Path.GetExtension(pluginOpNode.FileVersion.File.Name);
            string extensionNoDot = extension;
            if (extension.StartsWith("."))
            {
                extensionNoDot = extensionNoDot.Substring(1);                    
            }
            List<Filter> filterList = new List<Filter>();
            if (!string.IsNullOrEmpty(extensionNoDot))
            {
                filterList.Add(new Filter(string.Format(Resource.replaceBrowseFileTypeFilterText, extensionNoDot.ToUpper()), ".*(\\" + extension + ")$", extension));
            }

            // The validator routes each selection through ValidateReplaceFile, which asks the view
            // model.
            ReplaceFileValidator fileValidator = new ReplaceFileValidator(pluginOpNode.FileVersion.File, libraryRootFolder,
                                                                            ValidateReplaceFile);

            SelectVaultEntityWrapper.Settings settings =
                new SelectVaultEntityWrapper.Settings
                {
                    FilterList = filterList,
                    Title = Resource.replaceBrowseDialogTitle,
                    Multiselect = false,
                    CurrentFolder = currentFolder,
                    CurrentFile = pluginOpNode.FileVersion.File,
                    UseDefaultFilters = false,
                    DisplayRestrictionsFormAction = DuplicateFileUtil.DisplayRestrictionsForm,
                    PersistenceKey = "Replace",
                    ValidateHandler = fileValidator.ValidateSelectedFile
                };

            SelectVaultEntityWrapper wrapper = new SelectVaultEntityWrapper();

            SelectVaultEntityWrapper.Results results = wrapper.SelectVaultFiles(settings);

            fileValidator.Dispose();

            // when a file has been selected, use that for browse (among other things).
            if (!results.Cancelled)
            {
                FileVersion[] fileVersionArray = results.GetSelectedFilesAsFileVersionArray();
                // The new name is set before the dependency check, so it stays set even when the
                // check fails.
                RequestWrapper.SetNewFileNameRequestWrapper(pluginOpNode, fileVersionArray[0].Name);

                // The dependency check compares the node with the chosen file's MasterId.
                if (CopyUtils.ValidateDependencies(pluginOpNode, fileVersionArray[0].MasterId))
                {
                    RequestWrapper.SetVirtualPathRequestWrapper(pluginOpNode, VirtualFolder.FromVirtualFolderPath(fileVersionArray[0].File.ParentFolders(ConnectionManager.Instance.
                        Connection)[0].FullName), true);

                    pluginOpNode.NewFileInVault = fileVersionArray[0];
                    m_viewModel.SetState(
                                            pluginOpNode,
                                            FileOperationType.REPLACE,
                                            true
                                        );
                    m_viewModel.SetInvalidNewName(pluginOpNode, PluginOperationNode.FolderValidationResult.OK);
                    m_viewModel.SetStatusText(pluginOpNode, Resource.statusBarReplace);
                    string description = Resource.replaceFileFromVault;
                    m_vaultHierarchyViewControl.SetStatusText(description);
                }
                else
                {
                    // A failed dependency check is reported as a circular dependency for the
                    // node's original file.
                    string restriction = Resource.copyCircularDependencies;
                    string message = string.Format(Resource.copyDesignNewFileRestrictionInfo, restriction);
                    CopyUtils.ShowRestriction(pluginOpNode.OriginalFileName, restriction, message);
                }
            }

            return;
        }

        /// <summary>
        /// Adapter for ReplaceFileValidator. The folder argument is ignored, and only the two files
        /// go to the view model.
        /// </summary>
        private string ValidateReplaceFile(ConnectivityFile origFile, ConnectivityFile newFile, Folder newFolder)
        {
            return m_viewModel.ValidateReplaceFile(origFile, newFile);
        }

        /// <summary>
        /// Picks the copy-to folder from a browser rooted at the base folder, where new folders can
        /// be created. A cancelled dialog or a null path leaves everything unchanged.
        /// </summary>
        private void m_browseVaultBtn_Click(object sender, EventArgs e)
        {
            using (CurrentCursorChanger cursorChanger = new CurrentCursorChanger(Cursors.WaitCursor))
            {
                VirtualFolder baseFolderName = RequestWrapper.GetBaseFolderNameRequestWrapper(m_viewModel.CopyContext);
                Folder baseFolder = RequestWrapper.GetFolderByPathRequestWrapper(baseFolderName.FolderPathWithoutEndDelimeter());

                using (SelectFolderDialog dlg = new SelectFolderDialog(baseFolder))
                {
                    dlg.EnableNewFolder();
                    dlg.ShowDialog();
                    if (dlg.DialogResult == DialogResult.OK && dlg.SelectedFolderPath != null)
                    {
                        m_viewModel.CopyToFolder = VirtualFolder.FromVirtualFolderPath(dlg.SelectedFolderPath);
                        // The box shows the view model's formatted value, not the raw path from
                        // the dialog.
                        m_copyDesignToFolder.Text = m_viewModel.CopyToFolder.ToString();
                    }
                }
            }
        }

        private void m_helpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Remembers the text as it was on entry, so ApplyCopyToDesignFolderChange can restore it.
        /// </summary>
        private void m_copyDesignToFolder_Enter(object sender, EventArgs e)
        {
            m_copyDesignToEnterText = m_copyDesignToFolder.Text;
        }

        private void m_copyDesignToFolder_Leave(object sender, EventArgs e)
        {
            ApplyCopyToDesignFolderChange();
        }

        /// <summary>
        /// Commits a typed copy-to folder. The text is normalised and validated, then set in the
        /// view model and shown in its formatted form. If it did not change, failed validation, or
        /// the view model threw, the text from entry is put back. In every case the remembered text
        /// is cleared afterwards.
        /// </summary>
        private void ApplyCopyToDesignFolderChange()
        {
            bool changedText = ValidateDesignFolderChange(m_copyDesignToFolder, m_copyDesignToEnterText);

            if (changedText)
            {
                using (ControlCursorChanger cursorChanger = new ControlCursorChanger(Cursors.WaitCursor, this))
                {
                    try
                    {
                        m_viewModel.CopyToFolder = VirtualFolder.FromVirtualFolderPath(m_copyDesignToFolder.Text);
                        m_copyDesignToFolder.Text = m_viewModel.CopyToFolder.ToString();
                    }
                    catch (System.Exception exc)
                    {
                        Library.ShowError(exc.Message, Resource.folderErrorCaption);
                        changedText = false;
                    }
                }
            }

            // Covers both rejection and an unchanged path. The restored text is the value recorded
            // on entry or on the last Return.
            if (!changedText)
                m_copyDesignToFolder.Text = m_copyDesignToEnterText;
            m_copyDesignToEnterText = string.Empty;
        }

        /// <summary>
        /// Normalises the box text and returns true only when the result passes both checks and
        /// differs from newText. Leading, trailing and doubled separators are removed, and a
        /// trailing '/' is added. A folder outside the base folder or an invalid path shows an
        /// error and returns false, and the box keeps the normalised text.
        /// </summary>
        private bool ValidateDesignFolderChange(TextBox textControl, string newText)
        {
            bool changedText = false;

            // fixup string
            textControl.Text = textControl.Text.Trim();

            // remove any double '/'
            StringBuilder sb = new StringBuilder();
            // For "A//B /" the parts are "A", "", "B " and "". Empty parts are dropped and the
            // rest trimmed, which gives "A/B/". An empty box stays empty.
            string[] split = textControl.Text.Split(Path.AltDirectorySeparatorChar);
            foreach (string str in split)
            {
                if (!string.IsNullOrEmpty(str.Trim()))
                {
                    sb.Append(str.Trim());
                    sb.Append(Path.AltDirectorySeparatorChar);
                }
            }
            textControl.Text = sb.ToString();

            if (!m_viewModel.IsFolderChildOfRoot(textControl.Text))
            {
                Library.ShowError(string.Format(Resource.folderOutsideRoot, RequestWrapper.GetBaseFolderNameRequestWrapper(m_viewModel.CopyContext)),
                                                Resource.folderErrorCaption);
            }
            else if (!CopyUtils.ValidateFolderPath(textControl.Text))
            {
                Library.ShowError(Resource.folderErrorMessage, Resource.folderErrorCaption);
            }
            else if (newText != textControl.Text)
            {
                changedText = true;
            }

            return changedText;
        }

        /// <summary>
        /// Runs find or replace over the tree. Find-next searches with the stored settings and no
        /// dialog. Otherwise the modal dialog opens, and its settings are saved for the next call.
        /// A rename made by the dialog can move the copy-to folder, so the box is refreshed when it
        /// changed.
        /// </summary>
        private void FindReplace(TreeList treeList, bool findNext, bool replaceDialog)
        {
            CopyDesignFindAndReplace dlg = new CopyDesignFindAndReplace(treeList, replaceDialog,
                                                                        m_searchText, m_bMatchCase,
                                                                        m_bDirectionDown, m_initialFocusedIndex, m_viewModel);
            // save this so that there's a check between designs in the copy to control that the root folder
            // has not changed by using a subfolder.
            VirtualFolder saveCopyToFolder = m_viewModel.CopyToFolder;
            // Only the modal path stores the dialog's search text, case option, direction and
            // start index.
            if (!findNext)
            {
                dlg.ShowDialog();
                m_searchText = dlg.SearchText;
                m_bMatchCase = dlg.MatchCase;
                m_bDirectionDown = dlg.DirectionDown;
                m_initialFocusedIndex = dlg.InitialFocusedIndex;
                dlg.Dispose();
            }
            else
            {
                dlg.FindNext();
            }

            // The folder saved before the search is compared with the current one, and the box is
            // updated only when they differ.
            if (!saveCopyToFolder.Equals(m_viewModel.CopyToFolder))
            {
                m_copyDesignToFolder.Text = m_viewModel.CopyToFolder.ToString();
            }
        }

        /// <summary>
        /// Return commits the copy-to text. The committed text then becomes the new baseline, so
        /// leaving the box afterwards does not apply it again.
        /// </summary>
        private void m_copyDesignToFolder_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                ApplyCopyToDesignFolderChange();
                m_copyDesignToEnterText = m_copyDesignToFolder.Text;
            }
        }

        /// <summary>
        /// Shows the prefix/suffix character errors set by ValidateText. It is created in
        /// InitializeComponent.
        /// </summary>
        private Connectivity.Common.ExtendedErrorProvider m_errorProvider;

        /// <summary>
        /// The view model renames the nodes to match.
        /// </summary>
        private void m_matchNameCheck_Click(object sender, EventArgs e)
        {
            m_viewModel.MatchName();
        }

        /// <summary>
        /// Shows the full cloaked-objects message, titled with the application title.
        /// </summary>
        void PopupMessageBarControl_Click(object sender, EventArgs e)
        {
            Library.ShowMessage(Resource.permissionsCloakedObjects, ExplorerApp.Application.Title);
        }

        /// <summary>
        /// Picks the copy-from (virtual root) folder from a browser rooted at the base folder.
        /// Unlike copy-to, no new folder can be created here.
        /// </summary>
        private void m_browseCopyDesignFromBtn_Click(object sender, EventArgs e)
        {
            using (CurrentCursorChanger cursorChanger = new CurrentCursorChanger(Cursors.WaitCursor))
            {
                VirtualFolder baseFolderName = RequestWrapper.GetBaseFolderNameRequestWrapper(m_viewModel.CopyContext);
                Folder baseFolder = RequestWrapper.GetFolderByPathRequestWrapper(baseFolderName.FolderPathWithoutEndDelimeter());

                using (SelectFolderDialog dlg = new SelectFolderDialog(baseFolder))
                {
                    dlg.ShowDialog();
                    if (dlg.DialogResult == DialogResult.OK && dlg.SelectedFolderPath != null)
                    {
                        m_viewModel.VirtualRootFolder = VirtualFolder.FromVirtualFolderPath(dlg.SelectedFolderPath);
                        m_copyDesignFromLabel.Text = m_viewModel.VirtualRootFolder.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Same Return handling as the copy-to box, applied to the copy-from text.
        /// </summary>
        private void m_copyDesignFromLabel_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                ApplyCopyFromDesignFolderChange();
                m_copyDesignFromEnterText = m_copyDesignFromLabel.Text;
            }
        }
        private void m_copyDesignFromLabel_Enter(object sender, EventArgs e)
        {
            m_copyDesignFromEnterText = m_copyDesignFromLabel.Text;
        }

        private void m_copyDesignFromLabel_Leave(object sender, EventArgs e)
        {
            ApplyCopyFromDesignFolderChange();
        }

        /// <summary>
        /// Commits a typed copy-from folder through ValidateDesignFolderChange and sets it as
        /// CopyFromFolder, showing the formatted value. An unchanged or rejected text is replaced
        /// by the text from entry. Unlike the copy-to path, there is no catch here.
        /// </summary>
        private void ApplyCopyFromDesignFolderChange()
        {
            bool changedText = ValidateDesignFolderChange(m_copyDesignFromLabel, m_copyDesignFromEnterText);

            if (changedText)
            {
                using (ControlCursorChanger cursorChanger = new ControlCursorChanger(Cursors.WaitCursor, this))
                {
                    m_viewModel.CopyFromFolder = VirtualFolder.FromVirtualFolderPath(m_copyDesignFromLabel.Text);
                    m_copyDesignFromLabel.Text = m_viewModel.CopyFromFolder.ToString();
                }
            }
            else
            {
                m_copyDesignFromLabel.Text = m_copyDesignFromEnterText;
            }

            m_copyDesignFromEnterText = string.Empty;
        }

        /// <summary>
        /// Enables Apply only when every ticked text option is valid and at least one of prefix,
        /// suffix or increment is ticked. ValidateText runs only for ticked boxes, so only they get
        /// their error marks updated.
        /// </summary>
        private void SetApplyButtonEnabled()
        {
            // && binds tighter than ||. Prefix ticked with "a:b" disables Apply, and so does
            // nothing ticked. Suffix ticked with "_v2" and prefix unticked enables it.
            if (m_prefixCheck.Checked && ValidateText(m_prefixText)
                || m_suffixCheck.Checked && ValidateText(m_suffixText)
                || !m_prefixCheck.Checked && !m_suffixCheck.Checked && !m_incrementCheck.Checked)
            {
                m_applyButton.Enabled = false;
            }
            else
            {
                m_applyButton.Enabled = true;
            }
        }

        /// <summary>
        /// When system colours change, the form takes the current icon-title font again.
        /// </summary>
        private void CopyForm_SystemColorsChanged(object sender, EventArgs e)
        {
            Font font = Connectivity.Common.SystemFonts.IconTitleFont;
            this.Font = font;
        }

        /// <summary>
        /// Builds the view model's list of new files whose rules should be removed. Returning false
        /// keeps the dialog open. The list is cleared first, and with no copied node carrying rules
        /// it returns true at once.
        /// </summary>
        private bool CollectFilesNeedRemoveIR()
        {
            m_viewModel.RemoveILogicRuleFilePaths.Clear();

            var copyingNodesWithIRules = m_viewModel.GetCopyNodesWithiLogic();

            if ((null == copyingNodesWithIRules) || (copyingNodesWithIRules.Count <= 0))
            {
                return true;
            }

            using (var dlg = new RemoveILogicRuleForm(copyingNodesWithIRules))
            {
                DialogResult result = dlg.ShowDialog();

                // Cancel stops the copy. No continues with an empty list.
                if (result == System.Windows.Forms.DialogResult.Cancel)
                {
                    return false;
                }
                else if (result == System.Windows.Forms.DialogResult.No)
                {
                    return true;
                }

                // Any other result stores the fully qualified new path of each file the user
                // chose.
                foreach (var filePath in dlg.TargetFiles)
                {
                    m_viewModel.RemoveILogicRuleFilePaths.Add(filePath.FullyQualifiedNewFile);
                }
            }
            return true;
        }
        /// <summary>
        /// Once the form is visible, warns about circular dependencies by listing the original file
        /// names of the nodes in the circular map. OK stays disabled through SetCellStyleEvent as
        /// long as the tree reports them.
        /// </summary>
        private void CopyForm_Shown(object sender, EventArgs e)
        {
            var circularReference = m_viewModel.CircularReferenceManager.CircularDependencies;

            // There are circular references in current design, let's inform user now.
            if (circularReference.Any())
            {
                string title = Resource.copyCircularDependencies;
                string message = string.Format(Resource.copyDesignNewFileRestrictionInfo, title);
                // Only keys that are PluginOperationNode are listed, by their original file names.
                List<string> restrictionFilesList = circularReference.Keys.OfType<PluginOperationNode>().Select(x => x.OriginalFileName).ToList();

                CopyUtils.ShowRestriction(restrictionFilesList, title, message, true);
                return;
            }
        }
	}
}
