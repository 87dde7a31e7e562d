/*
 * Shows and saves the explorer's options dialog. On load it reads stored settings, the server's
 * item and change-order policy and the project file location into the controls. It then hides
 * controls the server does not support, closes up the layout and widens the form if labels would
 * overlap their controls. Change handlers mostly just enable Apply; OK, Apply and the
 * distributed-settings button all go through saveOptionSettings, which validates the project file
 * path before writing settings back. Three sub-dialogs are created on first use and kept, so their
 * edits are saved with this form, while a skin change takes effect at once rather than on save.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Linq;

using DevExpress.Utils;

using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Dialogs;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Services;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Policies.Properties;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.Policies.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Dialogs.Prompts;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;

using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Application.VaultBase;
using Connectivity.Request.Document.Shared;
using Connectivity.Request.Document.Shared.Utils;
using Connectivity.Request.Document.Exceptions;
using Connectivity.Request.Document.Operations;
using Connectivity.Request.Vault.Request;
using Connectivity.Request.Vault.Exceptions.Document;
using Connectivity.Request.Vault.Request.Files;
using Connectivity.Request.Vault.Request.OffLine.Cache;
using Connectivity.Request.Vault.Request.InventorProjectFile;

using DevExpress.XtraEditors;

using CIPAW = Connectivity.Explorer.Framework.CIPService.AttributeWithValue;
using CIPVT = Connectivity.Explorer.Framework.CIPService.ValueType;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The options form dialog box with all available options.
    /// </summary>
    public class OptionsForm : XtraExplorerDialog
    {
        // delegate for the DefaultDoubleClickCommandChanged event
        public delegate void DefaultDoubleClickCommandChangedHandler();

        // event called when the default double_click has changed
        public static event DefaultDoubleClickCommandChangedHandler DefaultDoubleClickCommandChanged;

        // strings identifying the commands
        public const string m_viewInWindowCmdResId = "viewInWindowCommand";
        /// <summary>
        /// The two ResId constants are the values DefaultDouble_clickForFiles stores;
        /// saveOptionSettings maps the selected display text back to one of them.
        /// </summary>
        public const string m_openCmdResId = "openCommand";

        /// <summary>
        /// Localized combo texts for the double-click choices; LoadDistributedSettingsFromLocal
        /// adds them as items and saveOptionSettings compares the selection against them ignoring
        /// case.
        /// </summary>
        private string m_viewInWindowCommand = Resource.viewInWindowCommand;
        private string m_openCommand = Resource.openCommand;

        /// <summary>
        /// Display texts for the move-to-folder focus combo; only the source text maps to
        /// FocusSourceLocation.Setting being true.
        /// </summary>
        private string m_sourceLocationFocus = Resource.sourceLocationFocus;
        private string m_targetLocationFocus = Resource.targetLocationFocus;

        /// <summary>
        /// Hidden-files value as last loaded or saved, so saveOptionSettings writes the setting and
        /// clears folder data only when the check box differs from it.
        /// </summary>
        private bool m_bShowHiddenFilesSetting = false;

        private string m_fileOpenBehaviorLatest = Resource.fileOpenBehaviorLatest;
        private string m_fileOpenBehaviorSavedBy = Resource.fileOpenBehaviorSavedBy;

        /// <summary>
        /// Read from the server in GeneralTab_Load; when true the project file controls are
        /// disabled and saveOptionSettings does not store a user project file.
        /// </summary>
        private bool m_bServerEnforceIPJ = false;

        /// <summary>
        /// Server project file location, shown when enforced and copied into the text box by the
        /// fill-from-admin menu item.
        /// </summary>
        private string m_serverIPJLocation;

        /// <summary>
        /// Minimum gap in pixels between a label's right edge and its paired control, used by
        /// GetWidthDelta.
        /// </summary>
        private const int minRequiredMarginBetweenControls = 10;

        /// <summary>
        /// Sub-dialogs created on first click and kept for the life of this form, so their edits
        /// survive reopening and are saved by saveOptionSettings; null means never opened, or
        /// discarded by OnResetDistributedValues.
        /// </summary>
        private CheckInOptionsSettingsForm m_checkInSettingsForm;
        private FileOpenBehaviorForm m_fileOpenBehaviorForm;
        private UndoCheckOutOptionsSettingsForm m_undoCheckOutSettingForm;

        // controls
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton m_okButton;
        private DevExpress.XtraEditors.SimpleButton m_cancelButton;
        protected DevExpress.XtraEditors.SimpleButton m_applyButton;
        private DevExpress.XtraEditors.SimpleButton m_helpButton;
        private DevExpress.XtraEditors.ComboBoxEdit m_openTypesComboBox;
        private DevExpress.XtraEditors.LabelControl m_defDoublClickLabel;
        private DevExpress.XtraEditors.ComboBoxEdit m_moveToFolderComboBox;
        private DevExpress.XtraEditors.LabelControl m_defFocusLocationLabel;
        private DevExpress.XtraEditors.CheckEdit m_showHiddenFilesCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_wflInTitleCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_largeIconsCheckBox;
        private DevExpress.XtraEditors.SimpleButton m_undoCheckOutSettingsButton;
        private DevExpress.XtraEditors.SimpleButton m_checkInSettingsButton;
        private DevExpress.XtraEditors.CheckEdit m_undoCheckOutCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_checkInCheckBox;
        private DevExpress.XtraEditors.GroupControl m_generalOptionsGroupBox;
        private DevExpress.XtraEditors.GroupControl m_dialogSuppressionGroupBox;
        private DevExpress.XtraEditors.LabelControl label1;
        private DevExpress.XtraEditors.SimpleButton m_promptsButton;
        private DevExpress.XtraEditors.CheckEdit enableCoCheckBox;
        private DevExpress.XtraEditors.CheckEdit enableItemcheckBox;
        private DevExpress.XtraEditors.SimpleButton m_documentPreviewButton;
        private DevExpress.XtraEditors.GroupControl m_groupBoxInventorProjectFileOptions;
        private DevExpress.XtraEditors.SimpleButton m_button_BrowseForProjectFile;
        private DevExpress.XtraEditors.TextEdit m_textBox_ProjectFilePath;
        private Connectivity.Common.ExtendedErrorProvider m_errorProvider;
        private DevExpress.XtraBars.BarAndDockingController m_controller;
        private DevExpress.XtraBars.BarManager m_toolTipBarManger;
        private DevExpress.XtraBars.PopupMenu m_contextMenu;
        private DevExpress.XtraBars.BarButtonItem m_menuItem_FillFromInventor;
        private DevExpress.XtraBars.BarButtonItem m_menuItem_FillFromAdmin;
        private DevExpress.XtraEditors.LabelControl m_documentPreviewLabel;
        private DevExpress.XtraEditors.CheckEdit m_editItemAfterUpdateItemCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_editItemAfterAssignItemCheckBox;
        private DevExpress.XtraEditors.CheckEdit autoSelectFirstDuplicateItemCheckbox;
        private DevExpress.XtraEditors.CheckEdit m_newItemSelectCategoryDialogSuppressionCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_associatedItemsDialogSuppressionCheckBox;
        private DevExpress.XtraEditors.SimpleButton btnFileOpenBehavior;
        private DevExpress.XtraEditors.ComboBoxEdit m_invViewerComboBox;
        private DevExpress.XtraEditors.LabelControl m_invViewerLabel;
        private DevExpress.XtraEditors.ComboBoxEdit m_fileViewerComboBox;
        private DevExpress.XtraEditors.LabelControl m_fileViewerLabel;
        private DevExpress.XtraEditors.LabelControl m_fileOpenBehaviorLabel;
        private DevExpress.XtraEditors.ComboBoxEdit m_skinsComboBox;
        private DevExpress.XtraEditors.LabelControl m_skinsLabel;
        private DevExpress.XtraEditors.SimpleButton m_button_PopulateFrom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraEditors.SimpleButton m_manageDistribOptionsButton;
        private DevExpress.XtraEditors.LabelControl m_dialogSuppressionLabel;
        private DevExpress.XtraEditors.LabelControl m_newItemLabel;
        private DevExpress.XtraEditors.LabelControl m_assocItemsLabel;
        private DevExpress.XtraEditors.LabelControl m_editUpdateLabel;
        private DevExpress.XtraEditors.LabelControl m_editAssignLabel;
        private DevExpress.XtraEditors.LabelControl m_undoCheckOutLabel;
        private DevExpress.XtraEditors.LabelControl m_checkInLabel;
        private DevExpress.XtraEditors.LabelControl m_operationsNameLabel;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelSuppress;

        /// <summary>
        /// Pairs a skin display name with its theme; ToString supplies the text the combo box shows
        /// for each item.
        /// </summary>
        private class Skin
        {
            internal Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme Theme { get { return m_theme; } }
            private string m_name;
            private Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme m_theme;
            internal Skin(string name, Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme theme)
            {
                this.m_name = name;
                this.m_theme = theme;
            }

            public override string ToString()
            {
                return m_name;
            }

        }
        /// <summary>
        /// Skins in combo order, so an index into this list is also an index into the skin combo's
        /// items.
        /// </summary>
        private List<Skin> m_skins;
        /// <summary>
        /// Theme currently selected; kept so the skin change handler can record which theme was
        /// replaced.
        /// </summary>
        private Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme m_currentThemeName;

        #region CONSTRUCTORS ============================================================

        /// <summary>
        /// Create and initialize the dialog.
        /// </summary>
        public OptionsForm()
        {
            // InitializeComponent must run first because InitSkins fills m_skinsComboBox, which it
            // creates.
            InitializeComponent();
            InitSkins();
            this.BarManager = m_toolTipBarManger;
            AddThemeChangedHandler = true;
        }

        private void InitSkins()
        {
            //ordered
            m_skins = new List<Skin>();
            m_skins.Add(new Skin(Resource.LightSkinName, Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme.LightTheme));
            m_skins.Add(new Skin(Resource.DarkSkinName, Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme.DarkTheme));
            m_skins.Add(new Skin(Resource.ClassicSkinName, Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme.ClassicBlueTheme));
            m_skinsComboBox.Properties.Items.AddRange(m_skins.ToArray());
        }

        #endregion

        #region INITIALIZATION ============================================================

        /// <summary>
        /// Creates the controls, takes positions, sizes and texts from the form resources and wires
        /// change handlers, most of which only enable Apply. The skin combo's handler is not wired
        /// here; GeneralTab_Load attaches it after the first selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
            this.m_okButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_applyButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_helpButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_generalOptionsGroupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_skinsComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_skinsLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_fileViewerComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_fileViewerLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_invViewerComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_invViewerLabel = new DevExpress.XtraEditors.LabelControl();
            this.btnFileOpenBehavior = new DevExpress.XtraEditors.SimpleButton();
            this.m_fileOpenBehaviorLabel = new DevExpress.XtraEditors.LabelControl();
            this.autoSelectFirstDuplicateItemCheckbox = new DevExpress.XtraEditors.CheckEdit();
            this.m_documentPreviewLabel = new DevExpress.XtraEditors.LabelControl();
            this.enableCoCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.enableItemcheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.label1 = new DevExpress.XtraEditors.LabelControl();
            this.m_promptsButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_openTypesComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_defDoublClickLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_moveToFolderComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_defFocusLocationLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_showHiddenFilesCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_wflInTitleCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_largeIconsCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_documentPreviewButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_dialogSuppressionGroupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_tableLayoutPanelSuppress = new System.Windows.Forms.TableLayoutPanel();
            this.m_dialogSuppressionLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_checkInCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_undoCheckOutCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_editItemAfterAssignItemCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_editItemAfterUpdateItemCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_associatedItemsDialogSuppressionCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_newItemSelectCategoryDialogSuppressionCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_newItemLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_assocItemsLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_editUpdateLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_editAssignLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_undoCheckOutLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_checkInLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_undoCheckOutSettingsButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_checkInSettingsButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_operationsNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_groupBoxInventorProjectFileOptions = new DevExpress.XtraEditors.GroupControl();
            this.m_button_PopulateFrom = new DevExpress.XtraEditors.SimpleButton();
            this.m_button_BrowseForProjectFile = new DevExpress.XtraEditors.SimpleButton();
            this.m_textBox_ProjectFilePath = new DevExpress.XtraEditors.TextEdit();
            this.m_errorProvider = new Common.ExtendedErrorProvider();
            this.m_controller = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.m_toolTipBarManger = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.m_menuItem_FillFromAdmin = new DevExpress.XtraBars.BarButtonItem();
            this.m_menuItem_FillFromInventor = new DevExpress.XtraBars.BarButtonItem();
            this.m_contextMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.m_manageDistribOptionsButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.m_generalOptionsGroupBox)).BeginInit();
            this.m_generalOptionsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_skinsComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_fileViewerComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_invViewerComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.autoSelectFirstDuplicateItemCheckbox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.enableCoCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.enableItemcheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_openTypesComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_moveToFolderComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_showHiddenFilesCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_wflInTitleCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_largeIconsCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dialogSuppressionGroupBox)).BeginInit();
            this.m_dialogSuppressionGroupBox.SuspendLayout();
            this.m_tableLayoutPanelSuppress.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_checkInCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_undoCheckOutCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_editItemAfterAssignItemCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_editItemAfterUpdateItemCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_associatedItemsDialogSuppressionCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_newItemSelectCategoryDialogSuppressionCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_groupBoxInventorProjectFileOptions)).BeginInit();
            this.m_groupBoxInventorProjectFileOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_textBox_ProjectFilePath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_controller)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_toolTipBarManger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_contextMenu)).BeginInit();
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
            // m_applyButton
            // 
            resources.ApplyResources(this.m_applyButton, "m_applyButton");
            this.m_applyButton.Name = "m_applyButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_applyButton, ((bool)(resources.GetObject("m_applyButton.ShowHelp"))));
            this.m_applyButton.Click += new System.EventHandler(this.m_applyButton_Click);
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // m_generalOptionsGroupBox
            // 
            resources.ApplyResources(this.m_generalOptionsGroupBox, "m_generalOptionsGroupBox");
            this.m_generalOptionsGroupBox.Controls.Add(this.m_skinsComboBox);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_skinsLabel);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_fileViewerComboBox);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_fileViewerLabel);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_invViewerComboBox);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_invViewerLabel);
            this.m_generalOptionsGroupBox.Controls.Add(this.btnFileOpenBehavior);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_fileOpenBehaviorLabel);
            this.m_generalOptionsGroupBox.Controls.Add(this.autoSelectFirstDuplicateItemCheckbox);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_documentPreviewLabel);
            this.m_generalOptionsGroupBox.Controls.Add(this.enableCoCheckBox);
            this.m_generalOptionsGroupBox.Controls.Add(this.enableItemcheckBox);
            this.m_generalOptionsGroupBox.Controls.Add(this.label1);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_promptsButton);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_openTypesComboBox);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_moveToFolderComboBox);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_defDoublClickLabel);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_defFocusLocationLabel);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_showHiddenFilesCheckBox);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_wflInTitleCheckBox);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_largeIconsCheckBox);
            this.m_generalOptionsGroupBox.Controls.Add(this.m_documentPreviewButton);
            this.m_generalOptionsGroupBox.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.m_generalOptionsGroupBox.Name = "m_generalOptionsGroupBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_generalOptionsGroupBox, ((bool)(resources.GetObject("m_generalOptionsGroupBox.ShowHelp"))));
            // 
            // m_skinsComboBox
            // 
            resources.ApplyResources(this.m_skinsComboBox, "m_skinsComboBox");
            this.m_skinsComboBox.Name = "m_skinsComboBox";
            this.m_skinsComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_skinsComboBox.Properties.Buttons"))))});
            this.m_skinsComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.m_helpProviderDialog.SetShowHelp(this.m_skinsComboBox, ((bool)(resources.GetObject("m_skinsComboBox.ShowHelp"))));
            // 
            // m_skinsLabel
            // 
            resources.ApplyResources(this.m_skinsLabel, "m_skinsLabel");
            this.m_skinsLabel.Name = "m_skinsLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_skinsLabel, ((bool)(resources.GetObject("m_skinsLabel.ShowHelp"))));
            // 
            // m_fileViewerComboBox
            // 
            resources.ApplyResources(this.m_fileViewerComboBox, "m_fileViewerComboBox");
            this.m_fileViewerComboBox.Name = "m_fileViewerComboBox";
            this.m_fileViewerComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_fileViewerComboBox.Properties.Buttons"))))});
            this.m_fileViewerComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.m_fileViewerComboBox.SelectedIndexChanged += new System.EventHandler(this.m_fileViewerComboBox_SelectedIndexChanged);
            // 
            // m_fileViewerLabel
            // 
            resources.ApplyResources(this.m_fileViewerLabel, "m_fileViewerLabel");
            this.m_fileViewerLabel.Name = "m_fileViewerLabel";
            // 
            // m_invViewerComboBox
            // 
            resources.ApplyResources(this.m_invViewerComboBox, "m_invViewerComboBox");
            this.m_invViewerComboBox.Name = "m_invViewerComboBox";
            this.m_invViewerComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_invViewerComboBox.Properties.Buttons"))))});
            this.m_invViewerComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.m_helpProviderDialog.SetShowHelp(this.m_invViewerComboBox, ((bool)(resources.GetObject("m_invViewerComboBox.ShowHelp"))));
            this.m_invViewerComboBox.SelectedIndexChanged += new System.EventHandler(this.m_invViewerComboBox_SelectedIndexChanged);
            // 
            // m_invViewerLabel
            // 
            resources.ApplyResources(this.m_invViewerLabel, "m_invViewerLabel");
            this.m_invViewerLabel.Name = "m_invViewerLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_invViewerLabel, ((bool)(resources.GetObject("m_invViewerLabel.ShowHelp"))));
            // 
            // btnFileOpenBehavior
            // 
            resources.ApplyResources(this.btnFileOpenBehavior, "btnFileOpenBehavior");
            this.btnFileOpenBehavior.Name = "btnFileOpenBehavior";
            this.btnFileOpenBehavior.Click += new System.EventHandler(this.btnFileOpenBehavior_Click);
            // 
            // m_fileOpenBehaviorLabel
            // 
            resources.ApplyResources(this.m_fileOpenBehaviorLabel, "m_fileOpenBehaviorLabel");
            this.m_fileOpenBehaviorLabel.Name = "m_fileOpenBehaviorLabel";
            // 
            // autoSelectFirstDuplicateItemCheckbox
            // 
            resources.ApplyResources(this.autoSelectFirstDuplicateItemCheckbox, "autoSelectFirstDuplicateItemCheckbox");
            this.autoSelectFirstDuplicateItemCheckbox.Name = "autoSelectFirstDuplicateItemCheckbox";
            this.autoSelectFirstDuplicateItemCheckbox.Properties.AutoWidth = true;
            this.autoSelectFirstDuplicateItemCheckbox.Properties.Caption = resources.GetString("autoSelectFirstDuplicateItemCheckbox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.autoSelectFirstDuplicateItemCheckbox, ((bool)(resources.GetObject("autoSelectFirstDuplicateItemCheckbox.ShowHelp"))));
            this.autoSelectFirstDuplicateItemCheckbox.CheckedChanged += new System.EventHandler(this.autoSelectFirstDuplicateItemCheckbox_CheckedChanged);
            // 
            // m_documentPreviewLabel
            // 
            resources.ApplyResources(this.m_documentPreviewLabel, "m_documentPreviewLabel");
            this.m_documentPreviewLabel.Name = "m_documentPreviewLabel";
            // 
            // enableCoCheckBox
            // 
            resources.ApplyResources(this.enableCoCheckBox, "enableCoCheckBox");
            this.enableCoCheckBox.Name = "enableCoCheckBox";
            this.enableCoCheckBox.Properties.AutoWidth = true;
            this.enableCoCheckBox.Properties.Caption = resources.GetString("enableCoCheckBox.Properties.Caption");
            this.enableCoCheckBox.CheckedChanged += new System.EventHandler(this.enableCoCheckBox_CheckedChanged);
            // 
            // enableItemcheckBox
            // 
            resources.ApplyResources(this.enableItemcheckBox, "enableItemcheckBox");
            this.enableItemcheckBox.Name = "enableItemcheckBox";
            this.enableItemcheckBox.Properties.AutoWidth = true;
            this.enableItemcheckBox.Properties.Caption = resources.GetString("enableItemcheckBox.Properties.Caption");
            this.enableItemcheckBox.CheckedChanged += new System.EventHandler(this.enableItemcheckBox_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.m_helpProviderDialog.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // m_promptsButton
            // 
            resources.ApplyResources(this.m_promptsButton, "m_promptsButton");
            this.m_promptsButton.Name = "m_promptsButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_promptsButton, ((bool)(resources.GetObject("m_promptsButton.ShowHelp"))));
            this.m_promptsButton.Click += new System.EventHandler(this.m_promptsButton_Click);
            // 
            // m_openTypesComboBox
            // 
            resources.ApplyResources(this.m_openTypesComboBox, "m_openTypesComboBox");
            this.m_openTypesComboBox.Name = "m_openTypesComboBox";
            this.m_openTypesComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_openTypesComboBox.Properties.Buttons"))))});
            this.m_openTypesComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.m_helpProviderDialog.SetShowHelp(this.m_openTypesComboBox, ((bool)(resources.GetObject("m_openTypesComboBox.ShowHelp"))));
            this.m_openTypesComboBox.SelectedIndexChanged += new System.EventHandler(this.m_comboBox_SelectedIndexChanged);
            // 
            // m_defDoublClickLabel
            // 
            resources.ApplyResources(this.m_defDoublClickLabel, "m_defDoublClickLabel");
            this.m_defDoublClickLabel.Name = "m_defDoublClickLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_defDoublClickLabel, ((bool)(resources.GetObject("m_defDoublClickLabel.ShowHelp"))));
            // 
            // m_moveToFolderComboBox
            // 
            resources.ApplyResources(this.m_moveToFolderComboBox, "m_moveToFolderComboBox");
            this.m_moveToFolderComboBox.Name = "m_moveToFolderComboBox";
            this.m_moveToFolderComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_moveToFolderComboBox.Properties.Buttons"))))});
            this.m_moveToFolderComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.m_helpProviderDialog.SetShowHelp(this.m_moveToFolderComboBox, ((bool)(resources.GetObject("m_moveToFolderComboBox.ShowHelp"))));
            this.m_moveToFolderComboBox.SelectedIndexChanged += new System.EventHandler(this.m_comboBox_SelectedIndexChanged);
            // 
            // m_defFocusLocationLabel
            // 
            resources.ApplyResources(this.m_defFocusLocationLabel, "m_defFocusLocationLabel");
            this.m_defFocusLocationLabel.Name = "m_defFocusLocationLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_defFocusLocationLabel, ((bool)(resources.GetObject("m_defFocusLocationLabel.ShowHelp"))));
            // 
            // m_showHiddenFilesCheckBox
            // 
            resources.ApplyResources(this.m_showHiddenFilesCheckBox, "m_showHiddenFilesCheckBox");
            this.m_showHiddenFilesCheckBox.Name = "m_showHiddenFilesCheckBox";
            this.m_showHiddenFilesCheckBox.Properties.AutoWidth = true;
            this.m_showHiddenFilesCheckBox.Properties.Caption = resources.GetString("m_showHiddenFilesCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_showHiddenFilesCheckBox, ((bool)(resources.GetObject("m_showHiddenFilesCheckBox.ShowHelp"))));
            this.m_showHiddenFilesCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // m_wflInTitleCheckBox
            // 
            resources.ApplyResources(this.m_wflInTitleCheckBox, "m_wflInTitleCheckBox");
            this.m_wflInTitleCheckBox.Name = "m_wflInTitleCheckBox";
            this.m_wflInTitleCheckBox.Properties.AutoWidth = true;
            this.m_wflInTitleCheckBox.Properties.Caption = resources.GetString("m_wflInTitleCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_wflInTitleCheckBox, ((bool)(resources.GetObject("m_wflInTitleCheckBox.ShowHelp"))));
            this.m_wflInTitleCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // m_largeIconsCheckBox
            // 
            resources.ApplyResources(this.m_largeIconsCheckBox, "m_largeIconsCheckBox");
            this.m_largeIconsCheckBox.Name = "m_largeIconsCheckBox";
            this.m_largeIconsCheckBox.Properties.AutoWidth = true;
            this.m_largeIconsCheckBox.Properties.Caption = resources.GetString("m_largeIconsCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_largeIconsCheckBox, ((bool)(resources.GetObject("m_largeIconsCheckBox.ShowHelp"))));
            this.m_largeIconsCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // m_documentPreviewButton
            // 
            resources.ApplyResources(this.m_documentPreviewButton, "m_documentPreviewButton");
            this.m_documentPreviewButton.Name = "m_documentPreviewButton";
            this.m_documentPreviewButton.Click += new System.EventHandler(this.m_documentPreviewButton_Click);
            // 
            // m_dialogSuppressionGroupBox
            // 
            resources.ApplyResources(this.m_dialogSuppressionGroupBox, "m_dialogSuppressionGroupBox");
            this.m_dialogSuppressionGroupBox.Controls.Add(this.m_tableLayoutPanelSuppress);
            this.m_dialogSuppressionGroupBox.Controls.Add(this.m_newItemLabel);
            this.m_dialogSuppressionGroupBox.Controls.Add(this.m_assocItemsLabel);
            this.m_dialogSuppressionGroupBox.Controls.Add(this.m_editUpdateLabel);
            this.m_dialogSuppressionGroupBox.Controls.Add(this.m_editAssignLabel);
            this.m_dialogSuppressionGroupBox.Controls.Add(this.m_undoCheckOutLabel);
            this.m_dialogSuppressionGroupBox.Controls.Add(this.m_checkInLabel);
            this.m_dialogSuppressionGroupBox.Controls.Add(this.m_undoCheckOutSettingsButton);
            this.m_dialogSuppressionGroupBox.Controls.Add(this.m_checkInSettingsButton);
            this.m_dialogSuppressionGroupBox.Controls.Add(this.m_operationsNameLabel);
            this.m_dialogSuppressionGroupBox.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.m_dialogSuppressionGroupBox.Name = "m_dialogSuppressionGroupBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_dialogSuppressionGroupBox, ((bool)(resources.GetObject("m_dialogSuppressionGroupBox.ShowHelp"))));
            // 
            // m_tableLayoutPanelSuppress
            // 
            resources.ApplyResources(this.m_tableLayoutPanelSuppress, "m_tableLayoutPanelSuppress");
            this.m_tableLayoutPanelSuppress.Controls.Add(this.m_dialogSuppressionLabel, 0, 0);
            this.m_tableLayoutPanelSuppress.Controls.Add(this.m_checkInCheckBox, 0, 1);
            this.m_tableLayoutPanelSuppress.Controls.Add(this.m_undoCheckOutCheckBox, 0, 2);
            this.m_tableLayoutPanelSuppress.Controls.Add(this.m_editItemAfterAssignItemCheckBox, 0, 3);
            this.m_tableLayoutPanelSuppress.Controls.Add(this.m_editItemAfterUpdateItemCheckBox, 0, 4);
            this.m_tableLayoutPanelSuppress.Controls.Add(this.m_associatedItemsDialogSuppressionCheckBox, 0, 5);
            this.m_tableLayoutPanelSuppress.Controls.Add(this.m_newItemSelectCategoryDialogSuppressionCheckBox, 0, 6);
            this.m_tableLayoutPanelSuppress.Name = "m_tableLayoutPanelSuppress";
            // 
            // m_dialogSuppressionLabel
            // 
            resources.ApplyResources(this.m_dialogSuppressionLabel, "m_dialogSuppressionLabel");
            this.m_dialogSuppressionLabel.Name = "m_dialogSuppressionLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_dialogSuppressionLabel, ((bool)(resources.GetObject("m_dialogSuppressionLabel.ShowHelp"))));
            // 
            // m_checkInCheckBox
            // 
            resources.ApplyResources(this.m_checkInCheckBox, "m_checkInCheckBox");
            this.m_checkInCheckBox.Name = "m_checkInCheckBox";
            this.m_checkInCheckBox.Properties.AutoWidth = true;
            this.m_checkInCheckBox.Properties.Caption = resources.GetString("m_checkInCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_checkInCheckBox, ((bool)(resources.GetObject("m_checkInCheckBox.ShowHelp"))));
            this.m_checkInCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // m_undoCheckOutCheckBox
            // 
            resources.ApplyResources(this.m_undoCheckOutCheckBox, "m_undoCheckOutCheckBox");
            this.m_undoCheckOutCheckBox.Name = "m_undoCheckOutCheckBox";
            this.m_undoCheckOutCheckBox.Properties.AutoWidth = true;
            this.m_undoCheckOutCheckBox.Properties.Caption = resources.GetString("m_undoCheckOutCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_undoCheckOutCheckBox, ((bool)(resources.GetObject("m_undoCheckOutCheckBox.ShowHelp"))));
            this.m_undoCheckOutCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // m_editItemAfterAssignItemCheckBox
            // 
            resources.ApplyResources(this.m_editItemAfterAssignItemCheckBox, "m_editItemAfterAssignItemCheckBox");
            this.m_editItemAfterAssignItemCheckBox.Name = "m_editItemAfterAssignItemCheckBox";
            this.m_editItemAfterAssignItemCheckBox.Properties.AutoWidth = true;
            this.m_editItemAfterAssignItemCheckBox.Properties.Caption = resources.GetString("m_editItemAfterAssignItemCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_editItemAfterAssignItemCheckBox, ((bool)(resources.GetObject("m_editItemAfterAssignItemCheckBox.ShowHelp"))));
            this.m_editItemAfterAssignItemCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // m_editItemAfterUpdateItemCheckBox
            // 
            resources.ApplyResources(this.m_editItemAfterUpdateItemCheckBox, "m_editItemAfterUpdateItemCheckBox");
            this.m_editItemAfterUpdateItemCheckBox.Name = "m_editItemAfterUpdateItemCheckBox";
            this.m_editItemAfterUpdateItemCheckBox.Properties.AutoWidth = true;
            this.m_editItemAfterUpdateItemCheckBox.Properties.Caption = resources.GetString("m_editItemAfterUpdateItemCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_editItemAfterUpdateItemCheckBox, ((bool)(resources.GetObject("m_editItemAfterUpdateItemCheckBox.ShowHelp"))));
            this.m_editItemAfterUpdateItemCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // m_associatedItemsDialogSuppressionCheckBox
            // 
            resources.ApplyResources(this.m_associatedItemsDialogSuppressionCheckBox, "m_associatedItemsDialogSuppressionCheckBox");
            this.m_associatedItemsDialogSuppressionCheckBox.Name = "m_associatedItemsDialogSuppressionCheckBox";
            this.m_associatedItemsDialogSuppressionCheckBox.Properties.AutoWidth = true;
            this.m_associatedItemsDialogSuppressionCheckBox.Properties.Caption = resources.GetString("m_associatedItemsDialogSuppressionCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_associatedItemsDialogSuppressionCheckBox, ((bool)(resources.GetObject("m_associatedItemsDialogSuppressionCheckBox.ShowHelp"))));
            this.m_associatedItemsDialogSuppressionCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // m_newItemSelectCategoryDialogSuppressionCheckBox
            // 
            resources.ApplyResources(this.m_newItemSelectCategoryDialogSuppressionCheckBox, "m_newItemSelectCategoryDialogSuppressionCheckBox");
            this.m_newItemSelectCategoryDialogSuppressionCheckBox.Name = "m_newItemSelectCategoryDialogSuppressionCheckBox";
            this.m_newItemSelectCategoryDialogSuppressionCheckBox.Properties.AutoWidth = true;
            this.m_newItemSelectCategoryDialogSuppressionCheckBox.Properties.Caption = resources.GetString("m_newItemSelectCategoryDialogSuppressionCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_newItemSelectCategoryDialogSuppressionCheckBox, ((bool)(resources.GetObject("m_newItemSelectCategoryDialogSuppressionCheckBox.ShowHelp"))));
            this.m_newItemSelectCategoryDialogSuppressionCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // m_newItemLabel
            // 
            resources.ApplyResources(this.m_newItemLabel, "m_newItemLabel");
            this.m_newItemLabel.Name = "m_newItemLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_newItemLabel, ((bool)(resources.GetObject("m_newItemLabel.ShowHelp"))));
            // 
            // m_assocItemsLabel
            // 
            resources.ApplyResources(this.m_assocItemsLabel, "m_assocItemsLabel");
            this.m_assocItemsLabel.Name = "m_assocItemsLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_assocItemsLabel, ((bool)(resources.GetObject("m_assocItemsLabel.ShowHelp"))));
            // 
            // m_editUpdateLabel
            // 
            resources.ApplyResources(this.m_editUpdateLabel, "m_editUpdateLabel");
            this.m_editUpdateLabel.Name = "m_editUpdateLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_editUpdateLabel, ((bool)(resources.GetObject("m_editUpdateLabel.ShowHelp"))));
            // 
            // m_editAssignLabel
            // 
            resources.ApplyResources(this.m_editAssignLabel, "m_editAssignLabel");
            this.m_editAssignLabel.Name = "m_editAssignLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_editAssignLabel, ((bool)(resources.GetObject("m_editAssignLabel.ShowHelp"))));
            // 
            // m_undoCheckOutLabel
            // 
            resources.ApplyResources(this.m_undoCheckOutLabel, "m_undoCheckOutLabel");
            this.m_undoCheckOutLabel.Name = "m_undoCheckOutLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_undoCheckOutLabel, ((bool)(resources.GetObject("m_undoCheckOutLabel.ShowHelp"))));
            // 
            // m_checkInLabel
            // 
            resources.ApplyResources(this.m_checkInLabel, "m_checkInLabel");
            this.m_checkInLabel.Name = "m_checkInLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_checkInLabel, ((bool)(resources.GetObject("m_checkInLabel.ShowHelp"))));
            // 
            // m_undoCheckOutSettingsButton
            // 
            resources.ApplyResources(this.m_undoCheckOutSettingsButton, "m_undoCheckOutSettingsButton");
            this.m_undoCheckOutSettingsButton.Name = "m_undoCheckOutSettingsButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_undoCheckOutSettingsButton, ((bool)(resources.GetObject("m_undoCheckOutSettingsButton.ShowHelp"))));
            this.m_undoCheckOutSettingsButton.Click += new System.EventHandler(this.m_undoCheckOutSettingsButton_Click);
            // 
            // m_checkInSettingsButton
            // 
            resources.ApplyResources(this.m_checkInSettingsButton, "m_checkInSettingsButton");
            this.m_checkInSettingsButton.Name = "m_checkInSettingsButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_checkInSettingsButton, ((bool)(resources.GetObject("m_checkInSettingsButton.ShowHelp"))));
            this.m_checkInSettingsButton.Click += new System.EventHandler(this.m_checkInSettingsButton_Click);
            // 
            // m_operationsNameLabel
            // 
            resources.ApplyResources(this.m_operationsNameLabel, "m_operationsNameLabel");
            this.m_operationsNameLabel.Name = "m_operationsNameLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_operationsNameLabel, ((bool)(resources.GetObject("m_operationsNameLabel.ShowHelp"))));
            // 
            // m_groupBoxInventorProjectFileOptions
            // 
            resources.ApplyResources(this.m_groupBoxInventorProjectFileOptions, "m_groupBoxInventorProjectFileOptions");
            this.m_groupBoxInventorProjectFileOptions.Controls.Add(this.m_button_PopulateFrom);
            this.m_groupBoxInventorProjectFileOptions.Controls.Add(this.m_button_BrowseForProjectFile);
            this.m_groupBoxInventorProjectFileOptions.Controls.Add(this.m_textBox_ProjectFilePath);
            this.m_groupBoxInventorProjectFileOptions.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.m_groupBoxInventorProjectFileOptions.Name = "m_groupBoxInventorProjectFileOptions";
            this.m_helpProviderDialog.SetShowHelp(this.m_groupBoxInventorProjectFileOptions, ((bool)(resources.GetObject("m_groupBoxInventorProjectFileOptions.ShowHelp"))));
            // 
            // m_button_PopulateFrom
            // 
            resources.ApplyResources(this.m_button_PopulateFrom, "m_button_PopulateFrom");
            this.m_button_PopulateFrom.Name = "m_button_PopulateFrom";
            this.m_button_PopulateFrom.Click += new System.EventHandler(this.m_button_PopulateFrom_Click);
            // 
            // m_button_BrowseForProjectFile
            // 
            resources.ApplyResources(this.m_button_BrowseForProjectFile, "m_button_BrowseForProjectFile");
            this.m_button_BrowseForProjectFile.Name = "m_button_BrowseForProjectFile";
            this.m_helpProviderDialog.SetShowHelp(this.m_button_BrowseForProjectFile, ((bool)(resources.GetObject("m_button_BrowseForProjectFile.ShowHelp"))));
            this.m_button_BrowseForProjectFile.Click += new System.EventHandler(this.m_button_BrowseForProjectFile_Click);
            // 
            // m_textBox_ProjectFilePath
            // 
            resources.ApplyResources(this.m_textBox_ProjectFilePath, "m_textBox_ProjectFilePath");
            this.m_textBox_ProjectFilePath.Name = "m_textBox_ProjectFilePath";
            this.m_helpProviderDialog.SetShowHelp(this.m_textBox_ProjectFilePath, ((bool)(resources.GetObject("m_textBox_ProjectFilePath.ShowHelp"))));
            this.m_textBox_ProjectFilePath.TextChanged += new System.EventHandler(this.m_textBox_ProjectFilePath_TextChanged);
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            resources.ApplyResources(this.m_errorProvider, "m_errorProvider");
            // 
            // m_toolTipBarManger
            // 
            this.m_toolTipBarManger.Controller = this.m_controller;
            this.m_toolTipBarManger.DockControls.Add(this.barDockControlTop);
            this.m_toolTipBarManger.DockControls.Add(this.barDockControlBottom);
            this.m_toolTipBarManger.DockControls.Add(this.barDockControlLeft);
            this.m_toolTipBarManger.DockControls.Add(this.barDockControlRight);
            this.m_toolTipBarManger.Form = this;
            this.m_toolTipBarManger.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.m_menuItem_FillFromAdmin,
            this.m_menuItem_FillFromInventor});
            this.m_toolTipBarManger.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.m_toolTipBarManger;
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.m_toolTipBarManger;
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.m_toolTipBarManger;
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.m_toolTipBarManger;
            // 
            // m_menuItem_FillFromAdmin
            // 
            this.m_menuItem_FillFromAdmin.Id = 0;
            this.m_menuItem_FillFromAdmin.Name = "m_menuItem_FillFromAdmin";
            this.m_menuItem_FillFromAdmin.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_menuItem_FillFromAdmin_ItemClick);
            // 
            // m_menuItem_FillFromInventor
            // 
            this.m_menuItem_FillFromInventor.Id = 1;
            this.m_menuItem_FillFromInventor.Name = "m_menuItem_FillFromInventor";
            this.m_menuItem_FillFromInventor.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_menuItem_FillFromInventor_ItemClick);
            // 
            // m_contextMenu
            // 
            this.m_contextMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.m_menuItem_FillFromAdmin),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_menuItem_FillFromInventor)});
            this.m_contextMenu.Manager = this.m_toolTipBarManger;
            this.m_contextMenu.Name = "m_contextMenu";
            this.m_contextMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.m_contextMenu_BeforePopup);
            // 
            // m_manageDistribOptionsButton
            // 
            resources.ApplyResources(this.m_manageDistribOptionsButton, "m_manageDistribOptionsButton");
            this.m_manageDistribOptionsButton.Name = "m_manageDistribOptionsButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_manageDistribOptionsButton, ((bool)(resources.GetObject("m_manageDistribOptionsButton.ShowHelp"))));
            this.m_manageDistribOptionsButton.Click += new System.EventHandler(this.m_manageDistribOptionsButton_Click);
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.m_okButton;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_manageDistribOptionsButton);
            this.Controls.Add(this.m_groupBoxInventorProjectFileOptions);
            this.Controls.Add(this.m_dialogSuppressionGroupBox);
            this.Controls.Add(this.m_generalOptionsGroupBox);
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_applyButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.HelpKeyword = "ID_options_generalPage.htm";
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "OptionsForm";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.OptionsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_generalOptionsGroupBox)).EndInit();
            this.m_generalOptionsGroupBox.ResumeLayout(false);
            this.m_generalOptionsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_skinsComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_fileViewerComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_invViewerComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.autoSelectFirstDuplicateItemCheckbox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.enableCoCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.enableItemcheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_openTypesComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_moveToFolderComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_showHiddenFilesCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_wflInTitleCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_largeIconsCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dialogSuppressionGroupBox)).EndInit();
            this.m_dialogSuppressionGroupBox.ResumeLayout(false);
            this.m_dialogSuppressionGroupBox.PerformLayout();
            this.m_tableLayoutPanelSuppress.ResumeLayout(false);
            this.m_tableLayoutPanelSuppress.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_checkInCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_undoCheckOutCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_editItemAfterAssignItemCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_editItemAfterUpdateItemCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_associatedItemsDialogSuppressionCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_newItemSelectCategoryDialogSuppressionCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_groupBoxInventorProjectFileOptions)).EndInit();
            this.m_groupBoxInventorProjectFileOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_textBox_ProjectFilePath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_controller)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_toolTipBarManger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_contextMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region PRIVATE METHODS ============================================================

        private void GeneralTab_Load()
        {
            // Selecting the current skin before the handler is attached keeps the initial
            // selection from reapplying the theme and recording a waypoint.
            SelectSkin(WinFormsTheme.Instance.CurrentTheme);
            this.m_skinsComboBox.SelectedIndexChanged += new System.EventHandler(this.m_skinsComboBox_SelectedIndexChanged);
            //set New arrow
            this.m_button_PopulateFrom.Image = DocImages.GetImage(DocImages.ImageIds16.ComboArrow);
            this.m_button_PopulateFrom.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            // Both values come from the server; the location is kept even when not enforced, for
            // the fill-from-admin menu item.
            this.m_bServerEnforceIPJ = RequestWrapper.GetEnforceInventorProjectFileRequestWrapper();
            this.m_serverIPJLocation = RequestWrapper.GetInventorProjectFileLocationRequestWrapper();
            if (m_bServerEnforceIPJ )
            {
                //disable of ui for view and open options, but allow user to save, those options.
                m_button_PopulateFrom.Enabled = false;
                m_textBox_ProjectFilePath.Enabled = false;
                m_textBox_ProjectFilePath.Text = this.m_serverIPJLocation;
                m_button_BrowseForProjectFile.Enabled = false;
                this.m_groupBoxInventorProjectFileOptions.Text = Resource.optionsInventorProjectFileLocked;
    
            }
            else
            {
                string server = ConnectionManager.Instance.Connection.Server;
                string vaultName = ConnectionManager.Instance.Connection.Vault;
                // Not enforced: show the user's own project file, read from a storage path
                // specific to this server and vault.
                string userProjectStorageFilePath = VaultPreferences.GetUserProjectStorageFilePath(VaultPreferences.StorageAppType.Inventor, VaultPreferences.StorageServerType.VaultServers, server, vaultName);
                string userProjectFileVaultPath = Connectivity.Request.Vault.Internal.Cache.UserSpecifiedInventorProjectFile.GetInventorProjectFileVaultPath(userProjectStorageFilePath);
                this.m_button_PopulateFrom.Enabled = true;
                m_textBox_ProjectFilePath.Enabled = true;
                m_textBox_ProjectFilePath.Text = userProjectFileVaultPath;
                // Stretches the text box to end 6 pixels left of the browse button; for example a
                // button at X 400 and a text box at X 120 give a width of 274.
                int widthNow = (m_button_BrowseForProjectFile.Location.X) - (m_textBox_ProjectFilePath.Location.X) - 6;
                if (m_textBox_ProjectFilePath.Width != widthNow)
                {
                    m_textBox_ProjectFilePath.Width = widthNow;
                }
                m_button_BrowseForProjectFile.Enabled = true;
                this.m_groupBoxInventorProjectFileOptions.Text = Resource.optionsInventorProjectFileUnlocked;
            
            }
            // Item and change-order visibility and layout are set first, then stored values are
            // loaded, and the width check runs last on the final layout.
            ConfigItemCOOverrideOptions();
            LoadDistributedSettingsFromLocal();
            ResizeWindowToContent();
        }
        
        /// <summary>
        /// Copies locally stored settings into the controls. It runs on load and again after
        /// distributed values are reset, which is why each combo is cleared before its items are
        /// added.
        /// </summary>
        private void LoadDistributedSettingsFromLocal()
        {
            this.m_largeIconsCheckBox.Checked = Connectivity.Explorer.Document.UseLargeStatusIcons.Setting;
            this.m_wflInTitleCheckBox.Checked = ShowWorkingFolderInTitleBar.Setting;
            // Only the Hidden attribute counts as showing hidden files; any other value leaves the
            // box unchecked.
            File.Attributes hiddenAttr = HiddenFilesVisibility.Setting;
            if (hiddenAttr == File.Attributes.Hidden)
            {
                m_bShowHiddenFilesSetting = true;
                this.m_showHiddenFilesCheckBox.Checked = true;
            }
            else
            {
                m_bShowHiddenFilesSetting = false;
                this.m_showHiddenFilesCheckBox.Checked = false;
            }


            this.m_openTypesComboBox.Properties.Items.Clear();
            this.m_openTypesComboBox.Properties.Items.Add(m_viewInWindowCommand);
            this.m_openTypesComboBox.Properties.Items.Add(m_openCommand);

            // Any stored value other than the view-in-window id, including an unknown one, selects
            // the open command.
            if (DefaultDouble_clickForFiles.Setting == m_viewInWindowCmdResId)
            {
                this.m_openTypesComboBox.SelectedItem = m_viewInWindowCommand;
            }
            else
            {
                this.m_openTypesComboBox.SelectedItem = m_openCommand;
            }

            this.m_moveToFolderComboBox.Properties.Items.Clear();
            this.m_moveToFolderComboBox.Properties.Items.Add(m_sourceLocationFocus);
            this.m_moveToFolderComboBox.Properties.Items.Add(m_targetLocationFocus);

            this.m_moveToFolderComboBox.SelectedItem = FocusSourceLocation.Setting? m_sourceLocationFocus : m_targetLocationFocus;

            this.m_fileViewerComboBox.Properties.Items.Clear();
            this.m_fileViewerComboBox.Properties.Items.Add(Resource.fileViewInADR);
            this.m_fileViewerComboBox.Properties.Items.Add(Resource.fileViewInLMV);
            // The stored enum value is used directly as the item index, so items must stay in enum
            // order; saveOptionSettings casts the index back the same way.
            this.m_fileViewerComboBox.SelectedIndex = (int)ExplorerFileViewerDialogOptions.Setting;
            this.m_invViewerComboBox.Properties.Items.Clear();
            this.m_invViewerComboBox.Properties.Items.Add("Inventor Read-only Mode");
            this.m_invViewerComboBox.Properties.Items.Add(InventorApplicationLocations.AlwaysInvRo);
            // The stored viewer string is selected by value against the two items added above.
            this.m_invViewerComboBox.SelectedItem = InventorViewerOption.Setting;

            this.m_checkInCheckBox.Checked = ExplorerCheckInDialogOptions.Suppressed;
            this.m_undoCheckOutCheckBox.Checked = ExplorerUndoCheckOutDialogOptions.Suppressed;
            this.m_editItemAfterAssignItemCheckBox.Checked = ExplorerEditItemAfterAssignItemDialogOptions.Setting;
            this.m_editItemAfterUpdateItemCheckBox.Checked = ExplorerEditItemAfterUpdateItemDialogOptions.Setting;
            this.m_associatedItemsDialogSuppressionCheckBox.Checked = AssociatedItemsDialogSuppressionOption.Setting;
            this.m_newItemSelectCategoryDialogSuppressionCheckBox.Checked = ExplorerSelectNewItemCategoryDialogSuppressionOption.Setting;
            // Resets each previewer's pending Checked flag to its saved state, discarding unsaved
            // previewer edits.
            LoadPreviewers();
        }

        /// <summary>
        /// Records the theme and selects the first skin with that theme; if none matches, the combo
        /// keeps its current selection but m_currentThemeName still changes.
        /// </summary>
        private void SelectSkin(Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme currentName)
        {
            this.m_currentThemeName = currentName;
            for (int i = 0; i < m_skins.Count; ++i)
            {
                if (m_skins[i].Theme == this.m_currentThemeName)
                {
                    m_skinsComboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the item and change-order check boxes according to server policy, or hides them
        /// and closes the gaps they leave. The lock flag stops their CheckedChanged handlers from
        /// enabling Apply while values are set here, and the finally block releases it on every
        /// exit, including the early return and an exception.
        /// </summary>
        private void ConfigItemCOOverrideOptions()
        {
            m_lockItemCOEnableChange = true;
            int componentToRemove = 0;
            int lastComponentHeight = 0;
            try
            {
                // requery the server for the ItemCO setting
                if (ItemCOUIEnablementCache.Instance.RefreshCache != null)
                {
                    ItemCOUIEnablementCache.Instance.RefreshCache(false);
                }
                
                // without a refresh callback the item and change order support can not be determined
                if (ItemCOUIEnablementCache.Instance.RefreshCache != null && ItemCOUIEnablementCache.Instance.SupportsItem)
                {
                    // When the server allows an override, the box is editable and shows the user's
                    // override; otherwise it is disabled and shows the server value. The dependent
                    // suppression boxes follow its checked state, and the new-item category box
                    // also needs the admin assign-category permission.
                    enableItemcheckBox.Enabled = ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.AllowItemOverride;
                    enableItemcheckBox.Checked = (ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.AllowItemOverride) ? ItemCOUIEnablementCache.Instance.ItemOverrideEnabled : ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.ItemEnabled;
                    m_editItemAfterAssignItemCheckBox.Enabled = enableItemcheckBox.Checked;
                    m_editItemAfterUpdateItemCheckBox.Enabled = enableItemcheckBox.Checked;
                    m_associatedItemsDialogSuppressionCheckBox.Enabled = enableItemcheckBox.Checked;
                    m_newItemSelectCategoryDialogSuppressionCheckBox.Enabled = enableItemcheckBox.Checked && ItemAdminSettings.Instance.GetAllowAssignCategory();
                    autoSelectFirstDuplicateItemCheckbox.Enabled = ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.AllowItemAssignDuplicatesOverride;
                    autoSelectFirstDuplicateItemCheckbox.Checked = ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.AllowItemAssignDuplicatesOverride ? ItemCOUIEnablementCache.Instance.ItemAssignDuplicatesOverrideEnabled : ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.ItemAssignDuplicatesEnabled;
                }
                else
                {
                    // Each hidden control adds its height plus top and bottom margins: those in
                    // the general group count toward componentToRemove, the four suppression rows
                    // toward lastComponentHeight. For example, a 19-pixel box with 3-pixel margins
                    // adds 25.
                    enableItemcheckBox.Visible = false;
                    componentToRemove += enableItemcheckBox.Height + enableItemcheckBox.Margin.Top + enableItemcheckBox.Margin.Bottom;

                    m_editItemAfterAssignItemCheckBox.Visible = false;
                    lastComponentHeight += m_editItemAfterAssignItemCheckBox.Height + m_editItemAfterAssignItemCheckBox.Margin.Top + m_editItemAfterAssignItemCheckBox.Margin.Bottom;

                    m_editItemAfterUpdateItemCheckBox.Visible = false;
                    lastComponentHeight += m_editItemAfterUpdateItemCheckBox.Height + m_editItemAfterUpdateItemCheckBox.Margin.Top + m_editItemAfterUpdateItemCheckBox.Margin.Bottom;

                    this.m_associatedItemsDialogSuppressionCheckBox.Visible = false;
                    lastComponentHeight += m_associatedItemsDialogSuppressionCheckBox.Height + m_associatedItemsDialogSuppressionCheckBox.Margin.Top + m_associatedItemsDialogSuppressionCheckBox.Margin.Bottom;

                    this.m_newItemSelectCategoryDialogSuppressionCheckBox.Visible = false;
                    lastComponentHeight += m_newItemSelectCategoryDialogSuppressionCheckBox.Height + m_newItemSelectCategoryDialogSuppressionCheckBox.Margin.Top + m_newItemSelectCategoryDialogSuppressionCheckBox.Margin.Bottom;

                    autoSelectFirstDuplicateItemCheckbox.Visible = false;
                    componentToRemove += autoSelectFirstDuplicateItemCheckbox.Height + autoSelectFirstDuplicateItemCheckbox.Margin.Top + autoSelectFirstDuplicateItemCheckbox.Margin.Bottom;
                
                }

                // set old bahavior if the application server was not updated
                if (ItemCOUIEnablementCache.Instance.RefreshCache != null && ItemCOUIEnablementCache.Instance.SupportsCO)
                {
                    // Same pattern as the item box: an editable override when allowed, otherwise
                    // the server value in a disabled box.
                    enableCoCheckBox.Enabled = ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.AllowCOOverride;
                    enableCoCheckBox.Checked = (ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.AllowCOOverride) ? ItemCOUIEnablementCache.Instance.COOverrideEnabled : ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.COEnabled;
                }
                else
                {
                    enableCoCheckBox.Visible = false;
                    componentToRemove += enableCoCheckBox.Height + enableCoCheckBox.Margin.Top + enableCoCheckBox.Margin.Bottom;
                }

                // Continuing the example, with items unsupported and change orders supported,
                // componentToRemove is 50 (item and duplicate boxes) and lastComponentHeight is
                // 100, so heightToRemove is 150.
                int heightToRemove = lastComponentHeight + componentToRemove;

                if (heightToRemove > 0)
                {
                    // The general group shrinks only by its own removed height, and the controls
                    // after the hidden ones, plus the suppression group, move up by that amount,
                    // 50 in the example.
                    this.m_generalOptionsGroupBox.Height -= componentToRemove;

                    //move these controls up by the same amount as the group changed height
                    this.m_defDoublClickLabel.Location = new Point(this.m_defDoublClickLabel.Location.X, this.m_defDoublClickLabel.Location.Y - componentToRemove);
                    this.m_openTypesComboBox.Location = new Point(this.m_openTypesComboBox.Location.X, this.m_openTypesComboBox.Location.Y - componentToRemove);
                    this.m_defFocusLocationLabel.Location = new Point(this.m_defFocusLocationLabel.Location.X, this.m_defFocusLocationLabel.Location.Y - componentToRemove);
                    this.m_moveToFolderComboBox.Location = new Point(this.m_moveToFolderComboBox.Location.X, this.m_moveToFolderComboBox.Location.Y - componentToRemove);
                    this.label1.Location = new Point(this.label1.Location.X, this.label1.Location.Y - componentToRemove);
                    this.m_promptsButton.Location = new Point(this.m_promptsButton.Location.X, this.m_promptsButton.Location.Y - componentToRemove);
                    this.m_documentPreviewLabel.Location = new Point(this.m_documentPreviewLabel.Location.X, this.m_documentPreviewLabel.Location.Y - componentToRemove);
                    this.m_documentPreviewButton.Location = new Point(this.m_documentPreviewButton.Location.X, this.m_documentPreviewButton.Location.Y - componentToRemove);
                    this.m_fileOpenBehaviorLabel.Location = new Point(this.m_fileOpenBehaviorLabel.Location.X, this.m_fileOpenBehaviorLabel.Location.Y - componentToRemove);
                    this.btnFileOpenBehavior.Location = new Point(this.btnFileOpenBehavior.Location.X, this.btnFileOpenBehavior.Location.Y - componentToRemove);
                    this.m_invViewerLabel.Location = new Point(this.m_invViewerLabel.Location.X, this.m_invViewerLabel.Location.Y - componentToRemove);
                    this.m_invViewerComboBox.Location = new Point(this.m_invViewerComboBox.Location.X, this.m_invViewerComboBox.Location.Y - componentToRemove);
                    this.m_fileViewerLabel.Location = new Point(this.m_fileViewerLabel.Location.X, this.m_fileViewerLabel.Location.Y - componentToRemove);
                    this.m_fileViewerComboBox.Location = new Point(this.m_fileViewerComboBox.Location.X, this.m_fileViewerComboBox.Location.Y - componentToRemove);
                    this.m_skinsComboBox.Location = new Point(this.m_skinsComboBox.Location.X, this.m_skinsComboBox.Location.Y - componentToRemove);
                    this.m_skinsLabel.Location = new Point(this.m_skinsLabel.Location.X, this.m_skinsLabel.Location.Y - componentToRemove);
                    this.m_dialogSuppressionGroupBox.Location = new Point(this.m_dialogSuppressionGroupBox.Location.X, this.m_dialogSuppressionGroupBox.Location.Y - componentToRemove);

                    // The suppression group shrinks by its removed rows, then is resized to end at
                    // the undo check-out settings button's bottom margin. Any difference is taken
                    // back out of heightToRemove: if the group ends 10 pixels short, it grows 10
                    // and 150 becomes 140, so the project file group and the form move by the net
                    // change.
                    this.m_dialogSuppressionGroupBox.Height -= lastComponentHeight;
                    int dialogNewHeight = m_undoCheckOutSettingsButton.Location.Y + m_undoCheckOutSettingsButton.Height + m_undoCheckOutSettingsButton.Margin.Bottom;
                    if (m_dialogSuppressionGroupBox.Height != dialogNewHeight)
                    {
                        int diff = dialogNewHeight - m_dialogSuppressionGroupBox.Height;
                        m_dialogSuppressionGroupBox.Height += diff;
                        heightToRemove -= diff;
                    }

                    this.m_groupBoxInventorProjectFileOptions.Location = new Point(this.m_groupBoxInventorProjectFileOptions.Location.X, this.m_groupBoxInventorProjectFileOptions.Location.Y - heightToRemove);

                    this.Height = this.Height - heightToRemove;

                }
                return;
            }
            catch(Exception ex)
            {
                // Errors are reported and not rethrown, so the dialog still loads.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null);
            }
            finally
            {
                m_lockItemCOEnableChange = false;
            }
        }

        /// <summary>
        /// Adds the larger of the two groups' overlaps to the form width; a zero result leaves the
        /// width unchanged, so this method never narrows the form.
        /// </summary>
        private void ResizeWindowToContent()
        {
            // in the event that the string is too long, we must resize the window and shift the controls to the left so things don't get cut off

            // All possible X-axis patterns for dialog elements. Both groups have a right-aligned "button" and left-aligned "label".
            Dictionary<Control, Control> generalOptions = new Dictionary<Control, Control>()
            {
                {this.m_defDoublClickLabel, this.m_openTypesComboBox},
                {this.m_defFocusLocationLabel, this.m_moveToFolderComboBox},
                {this.label1, this.m_promptsButton},
                {this.m_documentPreviewLabel, this.m_documentPreviewButton},
                {this.m_fileOpenBehaviorLabel, this.btnFileOpenBehavior},
                {this.m_invViewerLabel, this.m_invViewerComboBox},
                {this.m_fileViewerLabel, this.m_fileViewerComboBox},
                {this.m_skinsLabel, this.m_skinsComboBox}
            };

            // Every suppression label pairs with the check-in settings button, so this group's
            // left cut-off is that button's X; the labels are unique keys.
            Dictionary<Control, Control> dialogSuppressionOptions = new Dictionary<Control, Control>()
            {
                {this.m_checkInLabel, this.m_checkInSettingsButton},
                {this.m_undoCheckOutLabel, this.m_checkInSettingsButton},
                {this.m_editAssignLabel, this.m_checkInSettingsButton},
                {this.m_editUpdateLabel, this.m_checkInSettingsButton},
                {this.m_assocItemsLabel, this.m_checkInSettingsButton},
                {this.m_newItemLabel, this.m_checkInSettingsButton}
            };

            int resizeValue = Math.Max(GetWidthDelta(generalOptions), GetWidthDelta(dialogSuppressionOptions));

            if (resizeValue > 0)
            {
                this.Width = this.Width + resizeValue;
            }
        }

        /// <summary>
        /// Returns how far the widest label's right edge, plus the minimum margin, reaches past the
        /// leftmost paired control. Labels ending at 250 with a control at 240 give 250 - 240 + 10
        /// = 20; labels ending at 200 give 0, since 210 is left of 240. An empty map returns 0
        /// because the left cut-off stays at int.MaxValue.
        /// </summary>
        private int GetWidthDelta(Dictionary<Control, Control> controlMap)
        {
            int rightCutOff = 0;
            int leftCutOff = int.MaxValue;
            foreach (Control ctrlLeft in controlMap.Keys)
            {
                // the tab order is laid out so that we only have to worry about sub-ordinate rectangles
                int currentRight = ctrlLeft.Location.X + ctrlLeft.Width;
                if (currentRight > rightCutOff)
                {
                    rightCutOff = currentRight;
                }

                int currentLeft = controlMap[ctrlLeft].Location.X;
                if (currentLeft < leftCutOff)
                {
                    leftCutOff = currentLeft;
                }
            }

            // add in a scosh of margin space as well
            if ((rightCutOff + minRequiredMarginBetweenControls) >= leftCutOff)
            {
                return (rightCutOff - leftCutOff + minRequiredMarginBetweenControls);
            }
            return 0;
        }

        /// <summary>
        /// Called when the OK or Apply buttons are clicked to save the option settings.
        /// </summary>
        protected virtual bool saveOptionSettings()
        {
            // Validation runs before anything is written: a non-empty project file path must be
            // found by path, otherwise nothing is saved, DialogResult None keeps the dialog open,
            // the error icon appears and false is returned. An empty path skips the check.
            ClearProjectFilePathError();
            string formText = m_textBox_ProjectFilePath.Text;
            if (!StringUtils.IsNullOrEmpty(formText))
            {   //file should exist in vault
                File vaultIPJ = RequestWrapper.FindFileByPath(formText);
                if (vaultIPJ == null)
                {   //throw error
                    DialogResult = DialogResult.None;
                    SetProjectFilePathError(Resource.WorkingFolderDialogProjectFileNotInVaultError);
                    
                    m_textBox_ProjectFilePath.Focus();
                    return false;
                }
            }
            // changed collects settings that need the explorer view refreshed at the end; the
            // title-bar setting raises its own working-folder refresh instead and does not set it.
            bool changed = false;
            if (Connectivity.Explorer.Document.UseLargeStatusIcons.Setting != this.m_largeIconsCheckBox.Checked)
            {
                changed = true;
                Connectivity.Explorer.Document.UseLargeStatusIcons.Setting = this.m_largeIconsCheckBox.Checked;
            }
            if (ShowWorkingFolderInTitleBar.Setting != this.m_wflInTitleCheckBox.Checked)
            {
                ShowWorkingFolderInTitleBar.Setting = this.m_wflInTitleCheckBox.Checked;
                CurrentWorkingFolder.RaiseWorkingFolderRefreshed();
            }
            if (this.m_showHiddenFilesCheckBox.Checked != this.m_bShowHiddenFilesSetting)
            {
                changed = true;    // combo box is different has it has been reset by Vault Settings so cache needs refreshed
                this.m_bShowHiddenFilesSetting = this.m_showHiddenFilesCheckBox.Checked;
                if (this.m_bShowHiddenFilesSetting)
                    HiddenFilesVisibility.Setting = Connectivity.Services.Document.File.Attributes.Hidden;
                else
                    HiddenFilesVisibility.Setting = Connectivity.Services.Document.File.Attributes.Normal;

                FolderViewControl.ClearData();
            }
            // Double-click and focus settings are written on every save. A null selection compares
            // unequal, so it stores the open command id or false.
            string defaultDoubleClickCommand = this.m_openTypesComboBox.SelectedItem as string;
            // Must use proper comparison method
            if (string.Compare(defaultDoubleClickCommand, m_viewInWindowCommand, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                DefaultDouble_clickForFiles.Setting = m_viewInWindowCmdResId;
            }
            else
            {
                DefaultDouble_clickForFiles.Setting = m_openCmdResId;
            }

            string focusLocation = this.m_moveToFolderComboBox.SelectedItem as string;
            // Must use proper comparison method
            FocusSourceLocation.Setting = (0 == string.Compare(focusLocation, m_sourceLocationFocus, true, System.Globalization.CultureInfo.InvariantCulture));

            // Only the Viewer Events are Waypointed
            ExplorerFileViewerTypes fileViewerDialogOptionsVal = (ExplorerFileViewerTypes)this.m_fileViewerComboBox.SelectedIndex;
            // Only a real viewer change is stored and recorded as a usage waypoint naming the new
            // viewer.
            if (fileViewerDialogOptionsVal != ExplorerFileViewerDialogOptions.Setting)
            {
                ExplorerFileViewerDialogOptions.Setting = fileViewerDialogOptionsVal;

                string newViewer = (fileViewerDialogOptionsVal == ExplorerFileViewerTypes.ADR) ? "Vault.Viewer.SwitchToADR" : "Vault.Viewer.SwitchToLMV";
                List<CIPAW> attrs = new List<CIPAW>(new[] { new CIPAW("Vault.Viewer.Switched", newViewer, CIPVT.ConnectivityLibraryVersion) });

                CIPService.GetInstance().RecordWaypoint("Vault.ViewerWaypoint", null, attrs);
            }

            // Subscribers are notified on every successful save, whether or not the double-click
            // command actually changed.
            if(DefaultDoubleClickCommandChanged != null)
            {
                DefaultDoubleClickCommandChanged();
            }

            string newInvViewer = this.m_invViewerComboBox.SelectedItem as string;
            InventorViewerOption.Setting = newInvViewer;

            // When a read-only viewer option is chosen and no viewer path is found, the user is
            // prompted; the selection has already been stored.
            bool installed = !string.IsNullOrEmpty(InventorApplicationLocations.GetInventorViewerPath());
            if (string.Compare(newInvViewer, "Inventor Read-only Mode", true, System.Globalization.CultureInfo.InvariantCulture) == 0
                || string.Compare(newInvViewer, InventorApplicationLocations.AlwaysInvRo, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                if (!installed)
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.GetAnswer(PromptIds.InventorNotInstalledPrompt, null, null, null);
                }
            }
            else if (installed && string.IsNullOrEmpty(InventorApplicationLocations.GetInventorViewerPath()))
            {
                // the selected viewer can not be used. Let them know.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(Resource.InventorViewNotInstalledMessage, Resource.ViewingInformation, ButtonConfiguration.Ok);
                this.m_invViewerComboBox.SelectedItem = InventorViewerOption.Setting = "Inventor Read-only Mode";
            }

            // Sub-dialogs save only if they were opened; their own settings are written before the
            // suppression flags from this form.
            if (m_checkInSettingsForm != null)
                m_checkInSettingsForm.SaveOptionSettings();

            ExplorerCheckInDialogOptions.Suppressed = this.m_checkInCheckBox.Checked;
            if (m_undoCheckOutSettingForm != null)
                m_undoCheckOutSettingForm.saveOptionSettings();
            ExplorerUndoCheckOutDialogOptions.Suppressed = this.m_undoCheckOutCheckBox.Checked;
            if (m_fileOpenBehaviorForm != null)
                m_fileOpenBehaviorForm.SaveOptionSettings();

            // Each item dialog suppression flag is written only when it differs, and any
            // difference also triggers the view refresh.
            if (ExplorerEditItemAfterAssignItemDialogOptions.Setting != this.m_editItemAfterAssignItemCheckBox.Checked)
            {
                changed = true;
                ExplorerEditItemAfterAssignItemDialogOptions.Setting = this.m_editItemAfterAssignItemCheckBox.Checked;
            }
            if (ExplorerEditItemAfterUpdateItemDialogOptions.Setting != this.m_editItemAfterUpdateItemCheckBox.Checked)
            {
                changed = true;
                ExplorerEditItemAfterUpdateItemDialogOptions.Setting = this.m_editItemAfterUpdateItemCheckBox.Checked;
            }

            if (AssociatedItemsDialogSuppressionOption.Setting != this.m_associatedItemsDialogSuppressionCheckBox.Checked)
            {
                changed = true;
                AssociatedItemsDialogSuppressionOption.Setting = this.m_associatedItemsDialogSuppressionCheckBox.Checked;
            }
            if (ExplorerSelectNewItemCategoryDialogSuppressionOption.Setting != this.m_newItemSelectCategoryDialogSuppressionCheckBox.Checked)
            {
                changed = true;
                ExplorerSelectNewItemCategoryDialogSuppressionOption.Setting = this.m_newItemSelectCategoryDialogSuppressionCheckBox.Checked;
            }

            // Override values are stored only where the server permits the override, the same
            // conditions under which ConfigItemCOOverrideOptions made the boxes editable.
            if (ItemCOUIEnablementCache.Instance.SupportsItem && ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.AllowItemOverride)
            {
                ItemCOUIEnablementCache.Instance.ItemOverrideEnabled = enableItemcheckBox.Checked;
            }
            if (ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.AllowItemAssignDuplicatesOverride)
            {
                ItemCOUIEnablementCache.Instance.ItemAssignDuplicatesOverrideEnabled = autoSelectFirstDuplicateItemCheckbox.Checked;
            }
            if (ItemCOUIEnablementCache.Instance.SupportsCO && ItemCOUIEnablementCache.Instance.ItemCOUIEnablement.AllowCOOverride)
            {
                ItemCOUIEnablementCache.Instance.COOverrideEnabled = enableCoCheckBox.Checked;
            }

            // refresh the whole explorer if some view settings are changed
            if (changed && ExplorerApp.Application.ExplorerForm.ViewControl != null)
            {
                ExplorerApp.Application.ExplorerForm.ViewControl.Refresh();
            }

            // Each previewer's pending Checked flag becomes its saved DisplayPreviewer value, the
            // reverse of LoadPreviewers.
            if (FilePreviewerManager.Instance.InstalledPreviewers != null)
            {
                foreach (FilePreviewer fp in FilePreviewerManager.Instance.InstalledPreviewers)
                {
                    fp.DisplayPreviewer = fp.Checked;
                }
            }

            //Save ipj changes
            if (!m_bServerEnforceIPJ)
            {
                string server = ConnectionManager.Instance.Connection.Server;
                string vaultName = ConnectionManager.Instance.Connection.Vault;
                string userProjectStorageFilePath = VaultPreferences.GetUserProjectStorageFilePath(VaultPreferences.StorageAppType.Inventor, VaultPreferences.StorageServerType.VaultServers, server, vaultName);

                // The text box value, possibly empty, is set as the user's project file and then
                // saved to the server- and vault-specific storage path; the project file cache
                // below is cleared whether or not the server enforces the file.
                SetUserSpecifiedInventorProjectFile setCachedIPJInUserRequest = new SetUserSpecifiedInventorProjectFile(m_textBox_ProjectFilePath.Text);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(setCachedIPJInUserRequest);

                SaveUserSpecifiedInventorProjectFile saveCachedIPJInUserOptionsLocation = new SaveUserSpecifiedInventorProjectFile(userProjectStorageFilePath);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(saveCachedIPJInUserOptionsLocation);
            }
            RequestWrapper.ClearInventorProjectFileCacheWrapper();

            return true;
        }

        /// <summary>
        /// The error icon is attached to the browse button with 3 pixels of padding, not to the
        /// text box.
        /// </summary>
        private void SetProjectFilePathError(string errorMsg)
        {
            this.m_errorProvider.SetIconPadding(this.m_button_BrowseForProjectFile, 3);
            this.m_errorProvider.SetError(this.m_button_BrowseForProjectFile, errorMsg);
        }

        /// <summary>
        /// Writes only when an error is present; setting an empty string removes the icon.
        /// </summary>
        private void ClearProjectFilePathError()
        {
            if (this.m_errorProvider.GetError(this.m_button_BrowseForProjectFile) != string.Empty)
            {
                this.m_errorProvider.SetError(this.m_button_BrowseForProjectFile, string.Empty);
            }
        }

        private void OptionsForm_Load(object sender, EventArgs e)
        {
            GeneralTab_Load();
            // Loading values in GeneralTab_Load fires change handlers that enable Apply, so it is
            // disabled after loading finishes.
            m_applyButton.Enabled = false; // only allow apply after a change
        }

        #endregion

        #region EVENT HANDLERS ============================================================

        #region Belongs to Options for Dialog Supression

        /// <summary>
        /// Called when the Check In Settings button is click. Will open
        /// the Check In Settings Dialog box.
        /// </summary>
        protected virtual void m_checkInSettingsButton_Click(object sender, EventArgs e)
        {
            // The form is kept after closing, so reopening shows pending edits, which
            // saveOptionSettings writes later.
            if (m_checkInSettingsForm == null)
                m_checkInSettingsForm = new CheckInOptionsSettingsForm();

            if (m_checkInSettingsForm.ShowDialog() == DialogResult.OK)
            {
                // Only on a DialogResult.OK return should the Apply Button be enabled
                // This way the check will be made to make sure none of the locked
                // check in settings were changed.
                m_applyButton.Enabled = true;
            }
        }
        
        #endregion

        /// <summary>
        /// Called when the form's OK button is clicked.
        /// Calls saveOptionSettings and if it succeeds then updates the form's
        /// DialogResult to OK.
        /// </summary>
        protected virtual void m_okButton_Click(object sender, EventArgs e)
        {
            // When validation fails the dialog stays open with the path error shown.
            if (saveOptionSettings())
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Called when the form's Apply button is clicked.
        /// Calls saveOptionSettings and if it succeeds then disables
        /// the Apply button.
        /// </summary>
        protected virtual void m_applyButton_Click(object sender, EventArgs e)
        {
            // Apply stays enabled after a failed save so the user can correct the path and retry.
            if (saveOptionSettings())
            {
                this.m_applyButton.Enabled = false;
            }
        }

        /// <summary>
        /// Called when the user click on the Undo Check Out settings button.
        /// Opens the UndoCheckOutOptionsSettingsForm.
        /// </summary>
        private void m_undoCheckOutSettingsButton_Click(object sender, EventArgs e)
        {
            // Created once and kept, like the check-in settings form, so edits persist until
            // saved.
            if (m_undoCheckOutSettingForm == null)
                m_undoCheckOutSettingForm = new UndoCheckOutOptionsSettingsForm();

            if (m_undoCheckOutSettingForm.ShowDialog() == DialogResult.OK)
            {
                // Only on a DialogResult.OK return should the Apply Button be enabled
                // This way the check will be made to make sure no locked check in
                // have bee changed
                m_applyButton.Enabled = true;
            }
        }

        /// <summary>
        /// Calls the shared help method that sends a help request
        /// to the application.
        /// </summary>
        void m_helpButton_Click(object sender, System.EventArgs e)
        {
            this.ShowHelp();
        }

        /// <summary>
        /// Starts the Configure Prompts dialog.
        /// </summary>
        void m_promptsButton_Click(object sender, EventArgs e)
        {
            // Prompt settings are handled entirely by the library dialog and are not part of this
            // form's save.
            Autodesk.DataManagement.Client.Framework.Forms.Library.ConfigurePrompts(null);
        }

        /// <summary>
        /// Used by move to source folder and default double-click combo boxes.
        /// Enables the apply button when a value is changed.
        /// </summary>
        void m_comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_applyButton.Enabled = true;
        }

        /// <summary>
        /// Open the File Open Behavior dialog.
        /// </summary>
        void btnFileOpenBehavior_Click(object sender, EventArgs e)
        {
            // Created once and kept; saveOptionSettings saves it only if it exists.
            if (m_fileOpenBehaviorForm == null)
                m_fileOpenBehaviorForm = new FileOpenBehaviorForm();

            if (m_fileOpenBehaviorForm.ShowDialog() == DialogResult.OK)
            {
                m_applyButton.Enabled = true;
            }
        }

        void m_invViewerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
             m_applyButton.Enabled = true;
        }

        /// <summary>
        /// Set while ConfigItemCOOverrideOptions assigns values, so the three item and change-order
        /// handlers below ignore programmatic changes and leave Apply alone.
        /// </summary>
        private bool m_lockItemCOEnableChange = false;
        private void enableItemcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if(m_lockItemCOEnableChange)
            {
                return;
            }
            // Dependent suppression boxes follow the item box; the new-item category box also
            // needs the admin assign-category permission, as in ConfigItemCOOverrideOptions.
            m_editItemAfterAssignItemCheckBox.Enabled = enableItemcheckBox.Checked;
            m_editItemAfterUpdateItemCheckBox.Enabled = enableItemcheckBox.Checked;
            m_associatedItemsDialogSuppressionCheckBox.Enabled = enableItemcheckBox.Checked;
            m_newItemSelectCategoryDialogSuppressionCheckBox.Enabled = enableItemcheckBox.Checked && ItemAdminSettings.Instance.GetAllowAssignCategory();
            m_applyButton.Enabled = true;
        }

        private void enableCoCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lockItemCOEnableChange)
            {
                return;
            }
            m_applyButton.Enabled = true;
        }

        private void autoSelectFirstDuplicateItemCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lockItemCOEnableChange)
            {
                return;
            }
            m_applyButton.Enabled = true;
        }

        private void m_documentPreviewButton_Click(object sender, EventArgs e)
        {

            // Apply is enabled only when the previewer dialog returns OK and reports a change; the
            // using block disposes the dialog either way.
            using (DocumentPreviewerOptions previwerOptions = new DocumentPreviewerOptions())
            {
                if (previwerOptions != null &&  previwerOptions.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // if they have changed the details on the current active component, apply they will change.
                    if (previwerOptions.HasChanged)
                    {
                        m_applyButton.Enabled = true;
                    }
                }
               
            }

        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            m_applyButton.Enabled = true;
        }

        private void m_fileViewerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_applyButton.Enabled = true;
        }

        /// <summary>
        /// Copies each installed previewer's saved display state into its Checked flag, which
        /// saveOptionSettings writes back; a null list is skipped.
        /// </summary>
        private void LoadPreviewers()
        {
            if (FilePreviewerManager.Instance.InstalledPreviewers != null)
            {
                foreach (FilePreviewer fp in FilePreviewerManager.Instance.InstalledPreviewers)
                {
                    fp.Checked = fp.DisplayPreviewer;
                }
            }
        }


        #endregion

        private void m_button_BrowseForProjectFile_Click(object sender, EventArgs e)
        {
            // The filter expression accepts only names ending in .ipj.
            List<Filter> filterList = new List<Filter>()
			{
				new Filter(Resource.WorkingFolderDialogSelectInventorProjectFileIPJFilter, @".*(\.ipj)$", ".ipj"),
			};

            SelectVaultEntityWrapper.Settings vaultFileBrowserSettings = new SelectVaultEntityWrapper.Settings();
            vaultFileBrowserSettings.Title = Resource.WorkingFolderDialogSelectInventorProjectFileTitle;
            vaultFileBrowserSettings.FilterList = filterList;
            vaultFileBrowserSettings.CurrentFolder = RequestWrapper.GetRootFolderRequestWrapper();
            vaultFileBrowserSettings.DisplayRestrictionsFormAction = DuplicateFileUtil.DisplayRestrictionsForm;
            vaultFileBrowserSettings.Multiselect = false;
            vaultFileBrowserSettings.PersistenceKey = "OptionsForm";
            SelectVaultEntityWrapper.Settings getIPJChosenVaultFileBrowserSettings = vaultFileBrowserSettings;
            SelectVaultEntityWrapper selectFiles = new SelectVaultEntityWrapper();
            SelectVaultEntityWrapper.Results ipjVaultFileResult = selectFiles.SelectVaultFiles(getIPJChosenVaultFileBrowserSettings);
            // Cancelling or selecting nothing leaves the text box unchanged; with single selection
            // only the first result is used.
            if (ipjVaultFileResult.Cancelled == false)
            {
                FileVersion[] results = ipjVaultFileResult.GetSelectedFilesAsFileVersionArray();
                if (results.Length > 0)
                {
                    FileVersion ipjFile = results[0];
                    // The path is built from the file's first parent folder, so folder $/Designs
                    // and file a.ipj give $/Designs/a.ipj. Setting the text fires TextChanged,
                    // which enables Apply.
                    Folder ipjFolder = ipjFile.File.ParentFolders(ConnectionManager.Instance.Connection)[0];
                    string ipjFilePath = ipjFolder.FullName + "/" + ipjFile.File.Name;
                    m_textBox_ProjectFilePath.Text = ipjFilePath;
                    ClearProjectFilePathError();
                }
            }
        }

        /// <summary>
        /// Any edit removes a stale validation error; the path is checked again only on save.
        /// </summary>
        private void m_textBox_ProjectFilePath_TextChanged(object sender, EventArgs e)
        {
            ClearProjectFilePathError();
            m_applyButton.Enabled = true;
        }
        /// <summary>
        /// Opens the fill menu just below the button's bottom-left corner, in screen coordinates.
        /// </summary>
        private void m_button_PopulateFrom_Click(object sender, EventArgs e)
        {
            // show the menu
            this.m_contextMenu.ShowPopup(m_button_PopulateFrom.PointToScreen(new Point(0, m_button_PopulateFrom.Height)));
                        
        }

        /// <summary>
        /// Captions are assigned each time just before the menu opens.
        /// </summary>
        private void m_contextMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_menuItem_FillFromAdmin.Caption = Resource.optionsInventorProjectFileFromAdmin;
            m_menuItem_FillFromInventor.Caption = Resource.optionsInventorProjectFileFromInventor;
        }

        /// <summary>
        /// Builds a storage file path from the server- and vault-specific root, clears any held
        /// last-used project file, loads it from that file and puts the result in the text box; the
        /// path is validated only on save.
        /// </summary>
        private void m_menuItem_FillFromInventor_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ClearProjectFilePathError();
            // the inventor knows about it, we must squirrel it away somewhere.
            string server = ConnectionManager.Instance.Connection.Server;
            string vaultName = ConnectionManager.Instance.Connection.Vault;
            string userProjectStorageFilePath = VaultPreferences.GetStorageRoot(VaultPreferences.StorageAppType.Inventor, VaultPreferences.StorageServerType.VaultServers, server, vaultName);
            userProjectStorageFilePath += @"\InventorProjectFile.data";
            
            // clear request
            Connectivity.Request.Vault.Request.InventorProjectFile.ClearLastUsedInventorProjectFile ClearRequest = new Connectivity.Request.Vault.Request.InventorProjectFile.ClearLastUsedInventorProjectFile();
            Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(ClearRequest);

            // load request
            Connectivity.Request.Vault.Request.InventorProjectFile.LoadLastUsedInventorProjectFile LoadRequest = new Connectivity.Request.Vault.Request.InventorProjectFile.LoadLastUsedInventorProjectFile(userProjectStorageFilePath);
            Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(LoadRequest);

            // get request
            Connectivity.Request.Vault.Request.InventorProjectFile.GetLastUsedInventorProjectFile lastUsedIPJRequest = new Connectivity.Request.Vault.Request.InventorProjectFile.GetLastUsedInventorProjectFile();
            Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(lastUsedIPJRequest);
            string fileFromInventor = lastUsedIPJRequest.Result;

            // set it to the UI
            this.m_textBox_ProjectFilePath.Text = fileFromInventor;
        }
        /// <summary>
        /// Uses the server location read in GeneralTab_Load.
        /// </summary>
        private void m_menuItem_FillFromAdmin_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ClearProjectFilePathError();
            // the Admin knows about it, set it to the UI
            this.m_textBox_ProjectFilePath.Text = m_serverIPJLocation;
        }

        /// <summary>
        /// An enabled Apply button means unsaved changes, so the user must agree to save them
        /// first. Cancel on the warning shows nothing, and a failed save leaves this dialog open
        /// without showing the manager.
        /// </summary>
        private void m_manageDistribOptionsButton_Click(object sender, EventArgs e)
        {
            if (this.m_applyButton.Enabled)
            {
                DialogResult result = Autodesk.DataManagement.Client.Framework.Forms.Library.ShowWarning(Resource.DCUnsavedChangesMessage, Resource.DCUnsavedChangesTitle, ButtonConfiguration.OkCancel);
                if (result == DialogResult.OK)
                {
                    if (saveOptionSettings())
                    {
                        this.m_applyButton.Enabled = false;
                        ShowManageDistributedSettingsDialog();
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                ShowManageDistributedSettingsDialog();
            }
        }

        private void ShowManageDistributedSettingsDialog()
        {
            // Opens the distributed configuration manager for the current connection under a wait
            // cursor. It is read-only when IsUserAllowed fails, and the reset handler is attached
            // only while the dialog is shown.
            using (new CurrentCursorChanger( System.Windows.Forms.Cursors.WaitCursor))
            {
                IDistributedConfigurationManager distributedConfigManager = Runtime.Instance.Services.Get<IDistributedConfigurationService>().GetManager(ConnectionManager.Instance.Connection);
                List<Autodesk.DataManagement.Client.Framework.Vault.Forms.Interfaces.IDistributedConfigurationConnector> connectors = new List<Autodesk.DataManagement.Client.Framework.Vault.Forms.Interfaces.IDistributedConfigurationConnector>();
                connectors.Add(new VaultClientDistributedConfigurationConnector());
                bool readOnly = !Connectivity.Explorer.Framework.FrameworkUtils.IsUserAllowed(76);
                using (var manageDCDialog = new ManageDistributedConfigurationsDialog(distributedConfigManager, connectors, readOnly))
                {
                    manageDCDialog.OnResetDistributedValues += OnResetDistributedValues;
                    manageDCDialog.ShowDialog();
                    manageDCDialog.OnResetDistributedValues -= OnResetDistributedValues;
                }
            }
        }

        /// <summary>
        /// Reloads the controls from local settings after a reset. The skin handler is detached
        /// while reselecting so the theme is not reapplied or recorded, and sub-dialogs are dropped
        /// so new ones are created on next use.
        /// </summary>
        private void OnResetDistributedValues(object sender, System.EventArgs e)
        {
            this.m_skinsComboBox.SelectedIndexChanged -= this.m_skinsComboBox_SelectedIndexChanged;
            SelectSkin(WinFormsTheme.Instance.CurrentTheme); //Refresh the Skin
            this.m_skinsComboBox.SelectedIndexChanged += this.m_skinsComboBox_SelectedIndexChanged;
            LoadDistributedSettingsFromLocal();
            m_undoCheckOutSettingForm = null;
            m_checkInSettingsForm = null;
            m_fileOpenBehaviorForm = null;
        }

        /// <summary>
        /// Applies the chosen theme to the main form at once, outside OK and Apply, and does not
        /// enable Apply. The cast holds because InitSkins adds only Skin items. The arrow image is
        /// reloaded, the change is recorded with the previous and new theme names, and the width
        /// check runs again.
        /// </summary>
        private void m_skinsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme previousSkinName = m_currentThemeName;
            m_currentThemeName = ((Skin)m_skinsComboBox.SelectedItem).Theme;
            RequestWrapper.ClearPropertyCacheWrapper();
            WinFormsTheme.Instance.SetUpMainFormTheme((XtraForm)Connectivity.Explorer.Framework.ExplorerApp.Application.MainForm, m_currentThemeName);
            m_button_PopulateFrom.Image = DocImages.GetImage(DocImages.ImageIds16.ComboArrow);

            CommonApp.Instance.Services.Get<CIPService>().RecordCustomWaypoint(
                "Vault.Theme",
                new Dictionary<string, string>()
                {
                    { "Vault.Theme.PrevName", previousSkinName.ToString() },
                    { "Vault.Theme.Name", m_currentThemeName.ToString() },
                },
                "EDM.CommandState",
                false);

            ResizeWindowToContent();
        }

        /// <summary>
        /// Passes the theme to sub-dialogs already created; the null checks skip those never
        /// opened.
        /// </summary>
        protected override void OnApplyTheme(object sender, EventArgs e)
        {
            // Update the skin for the dialogs owned by the options dialog.
            m_checkInSettingsForm?.ApplyTheme();
            m_undoCheckOutSettingForm?.ApplyTheme();
            m_fileOpenBehaviorForm?.ApplyTheme();
            base.OnApplyTheme(this, EventArgs.Empty);
        }
    }
}
