/*
 * Lets the user choose how generated file names are built: either a numbering scheme from a combo
 * box, or an optional prefix, suffix and increment flag. The choice is handed to subscribers
 * through DoApply. Init checks the "Auto File Numbering" capability to decide whether the scheme
 * combo is shown, and in that mode it puts two synthetic schemes at the front of a private copy of
 * the caller's list. On Load, a NumberingSchemeState reads stored preferences and
 * InitializeControlStatus pushes them into the controls. Apply validates the prefix and suffix,
 * raises DoApply with a NumberingSchemeOption and persists the entries; Undo restores the
 * load-time values and raises DoUndo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation;
using Connectivity.Explorer.Foundation.ExtensionMethods;
using Connectivity.Request.Foundation.Currency.Context;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Connectivity.Explorer.Document;
using Common = Connectivity.Common;
using Connectivity.Common;
using Autodesk.DataManagement.Client.Framework.Forms.Controls;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Forms;

namespace Connectivity.Explorer.Document
{
    public class NumberingSchemeForm : XtraExplorerDialog
    {
        #region Methods
        /// <summary>
        /// Selects the layout: BaseVault hides the scheme picker and moves the prefix/suffix group
        /// up, while VaultPlus shows the picker with its two synthetic entries.
        /// </summary>
        public enum progType : int
        {
            BaseVault,
            VaultPlus
        };
        #region Constructor/Destructor

        /// <summary>
        /// The caller's list is copied into a new one, so the two entries Init inserts never appear
        /// in the caller's list. InitializeComponent must run before Init because Init reads and
        /// moves the designer-created controls.
        /// </summary>
        public NumberingSchemeForm(List<INumberingScheme> numberSchemes)
        {
            // 
            // Required for Windows Form Designer support
            // 
            InitializeComponent();

            m_numberSchemes = new List<INumberingScheme>(); //temporary list
            foreach (INumberingScheme scheme in numberSchemes)
            {
                m_numberSchemes.Add(scheme);
            }

            //Init
            Init();
        }

        private void Init()
        {
            // Context looked up by this form's type; it is used only to create the two synthetic
            // schemes in VaultPlus mode.
            m_defaultContext = NumberSchemeContextManager.Instance.GetDefaultContext(this.GetType());
            //Hide Numbering scheme for Base Vault
            if (ExplorerApp.Application.Capabilities.IsCapabilitySupported("Auto File Numbering"))
            {
                m_progVEOrPS = progType.VaultPlus;
            }
            else
            {
                m_progVEOrPS = progType.BaseVault;
            }

            // The label and the combo are visible only when the capability is supported.
            m_schemeLabel.Visible = m_schemeComboBox.Visible = (m_progVEOrPS != progType.BaseVault);
            m_schemeComboBox.Visible = m_schemeComboBox.Visible = (m_progVEOrPS != progType.BaseVault);

            // if in base Vault, shift dialog box elements up
            if (m_progVEOrPS == progType.BaseVault)
            {
                // Moves the group up to the Apply button's Y and shrinks the dialog by the same
                // gap; for example, with the group at Y 260 and Apply at Y 200, the height drops
                // by 60 pixels and the group lands at Y 200.
                int top = m_applyBtn.Location.Y;
                this.Height -= (m_defaultGroup.Location.Y - top);
                m_defaultGroup.Location = new Point(m_defaultGroup.Location.X, top);
            }
            else if (m_progVEOrPS == progType.VaultPlus)
            {
                m_noneNumberingScheme = Connectivity.Explorer.Foundation.ExtensionMethods.NumberSchemeExtension.CreateNumberScheme(m_defaultContext);
                m_noneNumberingScheme.Name = Resource.IDS_RENAME_NUMBERING_SCHEME_NONE;
                m_leaveSchemeUsed = Connectivity.Explorer.Foundation.ExtensionMethods.NumberSchemeExtension.CreateNumberScheme(m_defaultContext);
                m_leaveSchemeUsed.Name = Resource.IDS_RENAME_NUMBERING_SCHEME_PRESERVE_SCHEME;

                // Fixed positions: index 0 holds the "none" entry and index 1 the "preserve"
                // entry, both ahead of the caller's schemes.
                m_numberSchemes.Insert(0, m_noneNumberingScheme);
                m_numberSchemes.Insert(1, m_leaveSchemeUsed);
                m_schemeComboBox.Properties.Items.Clear();
                // More than two entries means the caller passed at least one real scheme; for
                // example, three passed schemes give a count of 5 and enable the combo, while an
                // empty input gives 2 and leaves the combo empty and disabled.
                if (m_numberSchemes.Count > 2)
                {
                    this.m_schemeComboBox.Enabled = true;
                    this.m_schemeComboBox.Properties.Items.AddRange(m_numberSchemes);
                }
                else
                {
                    this.m_schemeComboBox.Enabled = false;
                }
            }

            //tool tip
            m_toolTip = new ToolTip();
            // Values are in milliseconds: a tip appears after one second and stays for five.
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 1000;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Pushes the saved state into the controls. Setting the combo selection raises
        /// SelectedIndexChanged, which enables or disables the prefix/suffix group. The check and
        /// text changes also raise handlers that enable Apply, so the last two lines set the button
        /// states after all of those handlers have run.
        /// </summary>
        void InitializeControlStatus()
        {
            m_schemeComboBox.SelectedItem = numSchemeState.SchemeUsed;
            m_prefixCB.Checked = numSchemeState.IsPrefOn;
            m_prefixText.Text = numSchemeState.Prefix;
            m_suffixCB.Checked = numSchemeState.IsSufOn;
            m_suffixText.Text = numSchemeState.Suffix;
            m_incrementCB.Checked = numSchemeState.IsIncrementOn;

            m_applyBtn.Enabled = true;
            m_undoBtn.Enabled = false;
        }

        #endregion

        /// <summary>
        /// Event raised when "Apply" button is clicked
        /// </summary>
        /// <param name="numberingSchemeOption">Numbering Scheme option</param>
        public delegate void ApplyScheme(NumberingSchemeOption numberingSchemeOption);

        /// <summary>
        /// Event raised when values are reverted back to the old value
        /// </summary>
        public delegate void UndoScheme();

        /// <summary>
        /// Event to Apply on the Scheme
        /// </summary>
        public event ApplyScheme DoApply;

        /// <summary>
        /// Event to Revert the values 
        /// </summary>
        public event UndoScheme DoUndo;

        #endregion

        #region Event Handlers


        /// <summary>
        /// The text box is editable only while its check box is checked; any change marks the
        /// dialog as having something to apply.
        /// </summary>
        private void m_prefixCB_CheckedChanged(object sender, EventArgs e)
        {
            m_prefixText.Enabled = m_prefixCB.Checked;
            m_applyBtn.Enabled = true;
        }

        private void m_suffixCB_CheckedChanged(object sender, EventArgs e)
        {
            m_suffixText.Enabled = m_suffixCB.Checked;
            m_applyBtn.Enabled = true;
        }

        private void m_incrementCB_CheckedChanged(object sender, EventArgs e)
        {
            m_applyBtn.Enabled = true;
        }

        /// <summary>
        /// A scheme whose SchemeID is 0 enables the prefix/suffix group; any other scheme disables
        /// the group and is remembered in m_currentSelectedScheme. A null or non-scheme selection
        /// returns early and leaves Apply unchanged.
        /// </summary>
        private void m_schemeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            //set current schema
            INumberingScheme scheme = m_schemeComboBox.SelectedItem as INumberingScheme;
            if (scheme == null)
            {
                return;
            }

            // get Scheme use        
            if (scheme.SchemeID == 0)
            {
                // default selected                    
                m_defaultGroup.Enabled = true;
            }
            else
            {
                m_defaultGroup.Enabled = false;
                m_currentSelectedScheme = scheme;
            }
            m_applyBtn.Enabled = true;

        }

        /// <summary>
        /// Runs after Init, so in VaultPlus mode the preserve entry already exists and becomes the
        /// initial selection; in BaseVault mode that field is still null, so the combo selection is
        /// set to null.
        /// </summary>
        private void NumberingSchemeForm_Load(object sender, EventArgs e)
        {
            numSchemeState.Initialize(m_leaveSchemeUsed);

            //Initialize control values
            InitializeControlStatus();
        }

        private void m_applyBtn_Click(object sender, EventArgs e)
        {
            // Clears earlier error markers so that only problems found in this click are shown.
            bool error = false;
            this.m_errorProvider.SetError(this.m_prefixText, null);
            this.m_errorProvider.SetError(this.m_suffixText, null);

            // prefix text check
            char[] illegalChars = new char[]{'\"', '/', '?', '<', '>', '\\', ':', '*', '|'};
            // A text is checked only while its box is checked: "A:B" is flagged, but the same text
            // is ignored if the box is unchecked. Both fields are checked before the early return,
            // so both errors can appear at once.
            if (m_prefixCB.Checked
                && m_prefixText.Text.IndexOfAny(illegalChars) != -1)
            {
                this.m_errorProvider.SetError(this.m_prefixText, Resource.IDS_FILENAMINGSCHEME_ILLEGAL);
                error = true;
            }
            // suffix text check
            if (m_suffixCB.Checked
                && m_suffixText.Text.IndexOfAny(illegalChars) != -1)
            {
                this.m_errorProvider.SetError(this.m_suffixText, Resource.IDS_FILENAMINGSCHEME_ILLEGAL);
                error = true;
            }
            if (error)
            {
                return;
            }

            // An unchecked prefix or suffix leaves the option's string at its empty default
            // instead of copying the box's text.
            NumberingSchemeOption numberingSchemeOption = new NumberingSchemeOption();

            INumberingScheme scheme = m_schemeComboBox.SelectedItem as INumberingScheme;
            numberingSchemeOption.SelectedNumberingScheme = scheme;

            if (m_prefixCB.Checked)
            {
                numberingSchemeOption.PrefixString = m_prefixText.Text;
            }
            if (m_suffixCB.Checked)
            {
                numberingSchemeOption.SuffixString = m_suffixText.Text;
            }
            numberingSchemeOption.IsIncrement = m_incrementCB.Checked;

            // Subscribers receive the option before the preferences are written.
            if (DoApply != null)
            {
                //Render the operations
                DoApply(numberingSchemeOption);
            }

            // This local state is the one saved, not the field. The field keeps the values read at
            // Load, so Undo returns to those rather than to the last applied entries.
            NumberingSchemeState numSchemeState = new NumberingSchemeState
            {
                SchemeUsed = m_schemeComboBox.SelectedItem,
                IsPrefOn = m_prefixCB.Checked,
                Prefix = m_prefixText.Text,
                IsSufOn = m_suffixCB.Checked,
                Suffix = m_suffixText.Text,
                IsIncrementOn = m_incrementCB.Checked
            };
            numSchemeState.Save();

            // Apply stays disabled until a control changes again, and Undo becomes available.
            m_applyBtn.Enabled = false;
            m_undoBtn.Enabled = true;
    }

    /// <summary>
    /// Controls are reset before DoUndo is raised, so subscribers see the restored values.
    /// </summary>
    private void m_undoBtn_Click(object sender, EventArgs e)
    {
        //Revert all the Controls State
        InitializeControlStatus();
        if (DoUndo != null)
        {
            DoUndo();
        }
    }

    private void m_prefixText_TextChanged(object sender, EventArgs e)
    {
        m_applyBtn.Enabled = true;
    }

    private void m_suffixText_TextChanged(object sender, EventArgs e)
    {
        m_applyBtn.Enabled = true;
    }

    private void m_helpBtn_Click(object sender, EventArgs e)
    {
        this.ShowHelp();
    }

    #endregion

    #region Component Designer generated code

    /// <summary>
    /// Working list: the caller's schemes, plus, in VaultPlus mode, the two synthetic entries at
    /// indices 0 and 1.
    /// </summary>
    private List<INumberingScheme> m_numberSchemes;

    private ToolTip m_toolTip;

    /// <summary>
    /// Last selected scheme with a nonzero SchemeID; it is not cleared when a scheme with ID 0 is
    /// chosen.
    /// </summary>
    private INumberingScheme m_currentSelectedScheme;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Created only in VaultPlus mode; null in BaseVault mode.
    /// </summary>
    private INumberingScheme m_noneNumberingScheme;

    /// <summary>
    /// Created only in VaultPlus mode and used by Load as the initial selection; null in BaseVault
    /// mode.
    /// </summary>
    private INumberingScheme m_leaveSchemeUsed;

    private NumberSchemeContext m_defaultContext;

    private DevExpress.XtraEditors.GroupControl m_defaultGroup;
    private DevExpress.XtraEditors.TextEdit m_prefixText;
    private DevExpress.XtraEditors.CheckEdit m_prefixCB;
    private DevExpress.XtraEditors.CheckEdit m_suffixCB;
    private DevExpress.XtraEditors.CheckEdit m_incrementCB;
    private DevExpress.XtraEditors.TextEdit m_suffixText;
    private DevExpress.XtraEditors.SimpleButton m_helpBtn;
    private DevExpress.XtraEditors.SimpleButton m_closeBtn;
    private DevExpress.XtraEditors.SimpleButton m_undoBtn;
    private DevExpress.XtraEditors.SimpleButton m_applyBtn;
    private DevExpress.XtraEditors.ComboBoxEdit m_schemeComboBox;
    private Label m_schemeLabel;
    private ErrorProvider m_errorProvider;

    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NumberingSchemeForm));
        this.m_defaultGroup = new DevExpress.XtraEditors.GroupControl();
        this.m_prefixText = new DevExpress.XtraEditors.TextEdit();
        this.m_prefixCB = new DevExpress.XtraEditors.CheckEdit();
        this.m_suffixCB = new DevExpress.XtraEditors.CheckEdit();
        this.m_incrementCB = new DevExpress.XtraEditors.CheckEdit();
        this.m_suffixText = new DevExpress.XtraEditors.TextEdit();
        this.m_helpBtn = new DevExpress.XtraEditors.SimpleButton();
        this.m_closeBtn = new DevExpress.XtraEditors.SimpleButton();
        this.m_undoBtn = new DevExpress.XtraEditors.SimpleButton();
        this.m_applyBtn = new DevExpress.XtraEditors.SimpleButton();
        this.m_schemeComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
        this.m_schemeLabel = new System.Windows.Forms.Label();
        this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.m_defaultGroup)).BeginInit();
        this.m_defaultGroup.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_prefixText.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_prefixCB.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_suffixCB.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_incrementCB.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_suffixText.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_schemeComboBox.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
        this.SuspendLayout();
        // 
        // m_defaultGroup
        // 
        this.m_defaultGroup.Controls.Add(this.m_prefixText);
        this.m_defaultGroup.Controls.Add(this.m_prefixCB);
        this.m_defaultGroup.Controls.Add(this.m_suffixCB);
        this.m_defaultGroup.Controls.Add(this.m_incrementCB);
        this.m_defaultGroup.Controls.Add(this.m_suffixText);
        this.m_defaultGroup.GroupStyle = DevExpress.Utils.GroupStyle.Light;
        resources.ApplyResources(this.m_defaultGroup, "m_defaultGroup");
        this.m_defaultGroup.Name = "m_defaultGroup";
        this.m_helpProviderDialog.SetShowHelp(this.m_defaultGroup, ((bool)(resources.GetObject("m_defaultGroup.ShowHelp"))));
        // 
        // m_prefixText
        // 
        resources.ApplyResources(this.m_prefixText, "m_prefixText");
        this.m_prefixText.Name = "m_prefixText";
        this.m_helpProviderDialog.SetShowHelp(this.m_prefixText, ((bool)(resources.GetObject("m_prefixText.ShowHelp"))));
        this.m_prefixText.TextChanged += new System.EventHandler(this.m_prefixText_TextChanged);
        // 
        // m_prefixCB
        // 
        resources.ApplyResources(this.m_prefixCB, "m_prefixCB");
        this.m_prefixCB.Name = "m_prefixCB";
        this.m_prefixCB.Properties.AutoWidth = true;
        this.m_prefixCB.Properties.Caption = resources.GetString("m_prefixCB.Properties.Caption");
        this.m_helpProviderDialog.SetShowHelp(this.m_prefixCB, ((bool)(resources.GetObject("m_prefixCB.ShowHelp"))));
        this.m_prefixCB.CheckedChanged += new System.EventHandler(this.m_prefixCB_CheckedChanged);
        // 
        // m_suffixCB
        // 
        resources.ApplyResources(this.m_suffixCB, "m_suffixCB");
        this.m_suffixCB.Name = "m_suffixCB";
        this.m_suffixCB.Properties.AutoWidth = true;
        this.m_suffixCB.Properties.Caption = resources.GetString("m_suffixCB.Properties.Caption");
        this.m_helpProviderDialog.SetShowHelp(this.m_suffixCB, ((bool)(resources.GetObject("m_suffixCB.ShowHelp"))));
        this.m_suffixCB.CheckedChanged += new System.EventHandler(this.m_suffixCB_CheckedChanged);
        // 
        // m_incrementCB
        // 
        resources.ApplyResources(this.m_incrementCB, "m_incrementCB");
        this.m_incrementCB.Name = "m_incrementCB";
        this.m_incrementCB.Properties.AutoWidth = true;
        this.m_incrementCB.Properties.Caption = resources.GetString("m_incrementCB.Properties.Caption");
        this.m_helpProviderDialog.SetShowHelp(this.m_incrementCB, ((bool)(resources.GetObject("m_incrementCB.ShowHelp"))));
        this.m_incrementCB.CheckedChanged += new System.EventHandler(this.m_incrementCB_CheckedChanged);
        // 
        // m_suffixText
        // 
        resources.ApplyResources(this.m_suffixText, "m_suffixText");
        this.m_suffixText.Name = "m_suffixText";
        this.m_helpProviderDialog.SetShowHelp(this.m_suffixText, ((bool)(resources.GetObject("m_suffixText.ShowHelp"))));
        this.m_suffixText.TextChanged += new System.EventHandler(this.m_suffixText_TextChanged);
        // 
        // m_helpBtn
        // 
        resources.ApplyResources(this.m_helpBtn, "m_helpBtn");
        this.m_helpBtn.Name = "m_helpBtn";
        this.m_helpProviderDialog.SetShowHelp(this.m_helpBtn, ((bool)(resources.GetObject("m_helpBtn.ShowHelp"))));
        this.m_helpBtn.Click += new System.EventHandler(this.m_helpBtn_Click);
        // 
        // m_closeBtn
        // 
        resources.ApplyResources(this.m_closeBtn, "m_closeBtn");
        this.m_closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.m_closeBtn.Name = "m_closeBtn";
        this.m_helpProviderDialog.SetShowHelp(this.m_closeBtn, ((bool)(resources.GetObject("m_closeBtn.ShowHelp"))));
        // 
        // m_undoBtn
        // 
        resources.ApplyResources(this.m_undoBtn, "m_undoBtn");
        this.m_undoBtn.Name = "m_undoBtn";
        this.m_helpProviderDialog.SetShowHelp(this.m_undoBtn, ((bool)(resources.GetObject("m_undoBtn.ShowHelp"))));
        this.m_undoBtn.Click += new System.EventHandler(this.m_undoBtn_Click);
        // 
        // m_applyBtn
        // 
        resources.ApplyResources(this.m_applyBtn, "m_applyBtn");
        this.m_applyBtn.Name = "m_applyBtn";
        this.m_helpProviderDialog.SetShowHelp(this.m_applyBtn, ((bool)(resources.GetObject("m_applyBtn.ShowHelp"))));
        this.m_applyBtn.Click += new System.EventHandler(this.m_applyBtn_Click);
        // 
        // m_schemeComboBox
        // 
        resources.ApplyResources(this.m_schemeComboBox, "m_schemeComboBox");
        this.m_schemeComboBox.Name = "m_schemeComboBox";
        this.m_schemeComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_schemeComboBox.Properties.Buttons")))),
        });
        this.m_schemeComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
        this.m_helpProviderDialog.SetShowHelp(this.m_schemeComboBox, ((bool)(resources.GetObject("m_schemeComboBox.ShowHelp"))));
        this.m_schemeComboBox.SelectedIndexChanged += new System.EventHandler(this.m_schemeComboBox_SelectedIndexChanged);
        // 
        // m_schemeLabel
        // 
        resources.ApplyResources(this.m_schemeLabel, "m_schemeLabel");
        this.m_schemeLabel.Name = "m_schemeLabel";
        // 
        // m_errorProvider
        // 
        this.m_errorProvider.ContainerControl = this;
        // 
        // NumberingSchemeForm
        // 
        this.AcceptButton = this.m_applyBtn;
        this.Appearance.Options.UseFont = true;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.m_closeBtn;
        this.Controls.Add(this.m_schemeLabel);
        this.Controls.Add(this.m_defaultGroup);
        this.Controls.Add(this.m_helpBtn);
        this.Controls.Add(this.m_closeBtn);
        this.Controls.Add(this.m_undoBtn);
        this.Controls.Add(this.m_applyBtn);
        this.Controls.Add(this.m_schemeComboBox);
        this.HelpKeyword = "ID_Rename_GenerateFileNo.htm";
        this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
        this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
        this.Name = "NumberingSchemeForm";
        this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
        this.Load += new System.EventHandler(this.NumberingSchemeForm_Load);
        ((System.ComponentModel.ISupportInitialize)(this.m_defaultGroup)).EndInit();
        this.m_defaultGroup.ResumeLayout(false);
        this.m_defaultGroup.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_prefixText.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_prefixCB.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_suffixCB.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_incrementCB.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_suffixText.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_schemeComboBox.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

        /// <summary>
        /// Overwritten by Init from the capability check before any control uses it.
        /// </summary>
        NumberingSchemeForm.progType m_progVEOrPS = NumberingSchemeForm.progType.VaultPlus;

        /// <summary>
        /// Filled in Load and read by InitializeControlStatus, both for the initial values and for
        /// Undo.
        /// </summary>
        NumberingSchemeState numSchemeState = new NumberingSchemeState();
    }
}
