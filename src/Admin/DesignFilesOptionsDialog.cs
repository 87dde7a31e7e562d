/*
 * Shows and edits the list of file extensions treated as design files, which lives in a
 * DesignFilesOptionsControl, and saves it on OK. The constructor runs InitializeComponent to build
 * the controls, then Init inserts a TextEdit into the tool strip between the label and the Add and
 * Remove buttons. The text box shows a gray hint as its real text when idle, so every check
 * compares against Resource.textBoxHintText. Each text change re-decides whether Add is enabled,
 * and Remove follows the options control through data binding. OK sends a SetDesignFileList
 * request built from the control's tree model and refreshes ExplorerApp's known extensions.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using System.Drawing;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Controls.Utils;
using Connectivity.Request.Document.Request.KnowledgeVault;
using Connectivity.Explorer.Framework;
using Connectivity.Common;
using System.IO;
using Connectivity.Application.VaultBase;
using System.Text.RegularExpressions;

namespace Connectivity.Explorer.Document.Admin
{
    internal class DesignFilesOptionsDialog : XtraExplorerDialog
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.TextEdit fileExtensionToolStripTextBox;
        private bool m_isReadOnly;
        private DevExpress.XtraEditors.SimpleButton m_buttonHelp;
        private DevExpress.XtraEditors.SimpleButton m_buttonCancel;
        private DevExpress.XtraEditors.SimpleButton m_buttonOK;
        private DevExpress.XtraEditors.SimpleButton m_buttonReset;
        private System.Windows.Forms.ToolStrip m_fileExtensionToolStrip;
        private CustomToolStripBindableButton m_addFileExtensionButton;
        private CustomToolStripBindableButton m_removeFileExtensionButton;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.Label m_tipsLabel;
        private DesignFilesOptionsControl m_designFilesOptionsControl;
        private Connectivity.Common.ExtendedErrorProvider m_errProv;

        public DesignFilesOptionsDialog()
        {
            InitializeComponent();
            Init();
        }
        public DesignFilesOptionsDialog(bool isReadOnlyMode)
        {
            // The flag must be set before InitializeComponent, which passes it to the options
            // control and uses it to disable OK, Reset and the tool strip; the parameterless
            // constructor leaves it false.
            this.m_isReadOnly = isReadOnlyMode;
            InitializeComponent();
            Init();
        }
        /// <summary>
        /// Must run after InitializeComponent, because the text box host needs the tool strip, the
        /// options control and the error provider to exist.
        /// </summary>
        private void Init()
        {
            m_addFileExtensionButton.Image = DocImages.GetImage(DocImages.ImageIds16.Create);
            m_removeFileExtensionButton.Image = DocImages.GetImage(DocImages.ImageIds16.Delete);
            AddFileExtensionTextEditControl();
            Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
        }
        /// <summary>
        /// Add TextEdit control to the tool strip.
        /// </summary>
        private void AddFileExtensionTextEditControl()
        {
            fileExtensionToolStripTextBox = new DevExpress.XtraEditors.TextEdit();
            this.fileExtensionToolStripTextBox.Name = "fileExtensionToolStripTextBox";
            this.fileExtensionToolStripTextBox.Enter += new System.EventHandler(this.toolStripTextBox1_Enter);
            this.fileExtensionToolStripTextBox.Leave += new System.EventHandler(this.toolStripTextBox1_Leave);
            this.fileExtensionToolStripTextBox.TextChanged += new System.EventHandler(this.toolStripTextBox1_TextChanged);

            // Create a host control and add it to the ToolStrip.
            CustomToolStripControlHost itemHost = new CustomToolStripControlHost(fileExtensionToolStripTextBox, this.m_designFilesOptionsControl);
            // Index 1 puts the text box after the label at index 0 and before the Add and Remove
            // buttons.
            m_fileExtensionToolStrip.Items.Insert(1, itemHost);
            // A negative padding draws the error icon over the text box's right edge instead of
            // beside it.
            m_errProv.SetIconPadding(this.fileExtensionToolStripTextBox, -20);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The options control is created first because the Remove button binds its Enabled to the
        /// control's IsRemoveButtonEnabled, and its Click goes straight to the control's
        /// RemoveCustomFileExtensionClick.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignFilesOptionsDialog));
            m_designFilesOptionsControl = new DesignFilesOptionsControl(m_isReadOnly);
            this.m_buttonHelp = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonOK = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonReset = new DevExpress.XtraEditors.SimpleButton();
            this.m_fileExtensionToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.m_addFileExtensionButton = new Connectivity.Explorer.Document.Admin.CustomToolStripBindableButton();
            this.m_removeFileExtensionButton = new Connectivity.Explorer.Document.Admin.CustomToolStripBindableButton();
            this.m_tipsLabel = new System.Windows.Forms.Label();
            this.m_errProv = new Connectivity.Common.ExtendedErrorProvider();
            this.m_fileExtensionToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errProv)).BeginInit();
            this.SuspendLayout();
            // 
            // m_buttonHelp
            // 
            resources.ApplyResources(this.m_buttonHelp, "m_buttonHelp");
            this.m_buttonHelp.Name = "m_buttonHelp";
            this.m_buttonHelp.Click += new System.EventHandler(this.m_buttonHelp_Click);
            // 
            // m_buttonCancel
            // 
            resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
            this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.Click += new System.EventHandler(this.m_buttonCancel_Click);
            // 
            // m_buttonOK
            // 
            resources.ApplyResources(this.m_buttonOK, "m_buttonOK");
            this.m_buttonOK.Name = "m_buttonOK";
            this.m_buttonOK.Enabled = !m_isReadOnly;
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonOK, ((bool)(resources.GetObject("m_buttonOK.ShowHelp"))));
            this.m_buttonOK.Click += new System.EventHandler(this.m_buttonOK_Click);
            // 
            // m_buttonReset
            // 
            resources.ApplyResources(this.m_buttonReset, "m_buttonReset");
            this.m_buttonReset.Name = "m_buttonReset";
            this.m_buttonReset.Enabled = !m_isReadOnly;
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonReset, ((bool)(resources.GetObject("m_buttonReset.ShowHelp"))));
            this.m_buttonReset.Click += new System.EventHandler(this.m_buttonReset_Click);
            // 
            // m_fileExtensionToolStrip
            // 
            this.m_fileExtensionToolStrip.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_fileExtensionToolStrip, "m_fileExtensionToolStrip");
            this.m_fileExtensionToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_fileExtensionToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.m_addFileExtensionButton,
            this.m_removeFileExtensionButton});
            this.m_fileExtensionToolStrip.Name = "m_fileExtensionToolStrip";
            this.m_fileExtensionToolStrip.Enabled = !m_isReadOnly;
            this.m_fileExtensionToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.m_fileExtensionToolStrip.Stretch = true;
            this.m_fileExtensionToolStrip.Renderer = new ThemedToolStripRendererWithoutBorder();
            ///
            ///toolStripLabel1
            ///
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            ///
            ///Add Button
            ///
            this.m_addFileExtensionButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_addFileExtensionButton, "m_addFileExtensionButton");
            this.m_addFileExtensionButton.Name = "m_addFileExtensionButton";
            this.m_addFileExtensionButton.Click += new System.EventHandler(this.m_addFileExtensionButton_Click);
            ///
            ///Remove Button
            ///
            this.m_removeFileExtensionButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_removeFileExtensionButton, "m_removeFileExtensionButton");
            this.m_removeFileExtensionButton.Name = "m_addFileExtensionButton";
            this.m_removeFileExtensionButton.DataBindings.Add("Enabled", m_designFilesOptionsControl, "IsRemoveButtonEnabled");
            this.m_removeFileExtensionButton.Click += new System.EventHandler(m_designFilesOptionsControl.RemoveCustomFileExtensionClick);
            // 
            // m_tipsLabel
            // 
            resources.ApplyResources(this.m_tipsLabel, "m_tipsLabel");
            this.m_tipsLabel.Name = "m_tipsLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_tipsLabel, ((bool)(resources.GetObject("m_tipsLabel.ShowHelp"))));
            ///
            ///m_designFilesOptionsControl
            ///
            resources.ApplyResources(this.m_designFilesOptionsControl, "m_designFilesOptionsControl");
            this.m_designFilesOptionsControl.Name = "m_designFilesOptionsControl";
            ///
            ///m_errProv
            ///
            this.m_errProv.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_errProv.ContainerControl = this;
            resources.ApplyResources(this.m_errProv, "m_errProv");
            // 
            // DesignFilesOptionsDialog
            // 
            this.AcceptButton = this.m_buttonOK;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_buttonCancel;
            this.Controls.Add(this.m_tipsLabel);
            this.Controls.Add(this.m_buttonHelp);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonOK);
            this.Controls.Add(this.m_buttonReset);
            this.Controls.Add(this.m_fileExtensionToolStrip);
            this.Controls.Add(m_designFilesOptionsControl);
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpKeyword = "ID_FILETYPERESTRICTION.htm";
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "DesignFilesOptionsDialog";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.DesignFilesOptionsDialog_Load);
            this.m_fileExtensionToolStrip.ResumeLayout(false);
            this.m_fileExtensionToolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errProv)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// textbox leave
        /// When textbox is empty, then the hint text is shown.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripTextBox1_Leave(object sender, EventArgs e)
        {
            // Leaving an empty box puts the hint back, so the box is never blank while unfocused.
            if (this.fileExtensionToolStripTextBox.Text.Length == 0)
            {
                ResetTextBox(true);
            }

        }
        /// <summary>
        /// textbox enter
        /// When textbox shows the hint text, then set the text cleared.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripTextBox1_Enter(object sender, EventArgs e)
        {
            // Only the exact hint text is cleared, so anything the user typed survives re-entering
            // the box.
            if ((this.fileExtensionToolStripTextBox.Text == Resource.textBoxHintText))
            {
                ResetTextBox(false);
            }
        }
        private void toolStripTextBox1_TextChanged(object sender, EventArgs e)
        {
            // Setting Text in ResetTextBox also raises this event, so the Add button state is
            // recomputed after each reset too.
            CheckToolStripItemsState();
        }
        private void DesignFilesOptionsDialog_Load(object sender, EventArgs e)
        {
            // The hint set next raises TextChanged again, and the hint counts as empty, so Add
            // starts disabled.
            CheckToolStripItemsState();
            //Reset textBox to the hint text
            ResetTextBox(true);

            //Try to update ExplorerApp recognized design file's extensions.
            ExplorerApp.UpdateDesignDocumentExtensions( m_designFilesOptionsControl.m_treeViewModel);
        }

        private void m_buttonOK_Click(object sender, EventArgs e)
        {
            try
            {

                // The whole tree model is sent, so the stored list becomes what the control
                // currently holds.
                SetDesignFileList request = new SetDesignFileList(ConnectionManager.Instance.Connection, m_designFilesOptionsControl.m_treeViewModel);
                Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

                //Try to update ExplorerApp recognized design file's extensions.
                ExplorerApp.UpdateDesignDocumentExtensions(m_designFilesOptionsControl.m_treeViewModel);

            }
            catch (Exception ex)
            {
                // After an error is shown, the code still falls through to DialogResult.OK, so the
                // dialog closes whether or not the save succeeded.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null);
            }
            this.DialogResult = DialogResult.OK;
        }

        private void m_buttonReset_Click(object sender, EventArgs e)
        {
            ResetTextBox(true);
            // The text box is reset too, so a half-typed extension does not remain after the tree
            // is reset.
            this.m_designFilesOptionsControl.ResetTreeView();
        }

        private void m_buttonCancel_Click(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// The help target comes from the HelpKeyword and help-provider settings made in
        /// InitializeComponent.
        /// </summary>
        private void m_buttonHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private void m_addFileExtensionButton_Click(object sender, EventArgs e)
        {
            // Add is enabled only when the text is non-empty, is not the hint and has no invalid
            // file-name characters, so only such text reaches the control.
            m_designFilesOptionsControl.AddCustomFileExtension(this.fileExtensionToolStripTextBox.Text);
            ResetTextBox(true);
        }
        /// <summary>
        /// Reset textbox
        /// 1. set to default, show the hint text
        /// 2. clear the default
        /// </summary>
        /// <param name="toDefault"></param>
        private void ResetTextBox(bool toDefault)
        {
            // The gray color is the only visual sign that the text is a hint and not a typed
            // value.
            if (toDefault)
            {
                this.fileExtensionToolStripTextBox.Text = Resource.textBoxHintText;
                this.fileExtensionToolStripTextBox.ForeColor = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.ThemeState.GrayTextColor;
            }
            else
            {
                this.fileExtensionToolStripTextBox.Text = System.String.Empty;
                this.fileExtensionToolStripTextBox.ForeColor = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.ThemeState.WindowTextColor;
            }
        }
        /// <summary>
        /// Check text to avoid containing invalid characters.
        /// </summary>
        private void CheckToolStripItemsState()
        {
            // Builds a character class from Path.GetInvalidFileNameChars, so "dwg" does not match,
            // while "d/g" matches on '/' and is rejected.
            Regex containsInvalidFileNameCharacters = new
                           Regex(String.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars()))));

            // The hint text is treated like an empty box, so it can never be added as an
            // extension.
            bool enableAddButton = (this.fileExtensionToolStripTextBox.Text.Length != 0) && (this.fileExtensionToolStripTextBox.Text != Resource.textBoxHintText);
            if (enableAddButton && containsInvalidFileNameCharacters.IsMatch(this.fileExtensionToolStripTextBox.Text))
            {
                // Invalid text both disables Add and shows the error icon with
                // Resource.invalidFileExtensionName.
                enableAddButton = false;
                m_errProv.SetError(this.fileExtensionToolStripTextBox, Resource.invalidFileExtensionName);

            }
            else
            {
                // An empty message clears any earlier error icon, including when the box is empty
                // or shows the hint.
                m_errProv.SetError(this.fileExtensionToolStripTextBox, string.Empty);

            }

            m_addFileExtensionButton.Enabled = enableAddButton;
        }
    }
    /// <summary>
    /// Custom created ToolStripButton can be binded with .NET's general data binding.
    /// </summary>
    internal class CustomToolStripBindableButton : System.Windows.Forms.ToolStripButton, IBindableComponent
    {
        /// <summary>
        /// A ToolStripButton is not a Control and has no bindings of its own; these fields back the
        /// IBindableComponent members the dialog binds to.
        /// </summary>
        private System.Windows.Forms.ControlBindingsCollection dataBindings;
        private System.Windows.Forms.BindingContext bindingContext;

        /// <summary>
        /// Binds Controls in a collection
        /// </summary>
        public System.Windows.Forms.ControlBindingsCollection DataBindings
        {
            get
            {
                // Created on first access with this button as owner, so the dialog's
                // DataBindings.Add call works without any setup.
                if (dataBindings == null)
                {
                    dataBindings = new System.Windows.Forms.ControlBindingsCollection(this);
                }
                return dataBindings;
            }
        }

        /// <summary>
        /// Implementation of the IBindableComponent interface
        /// </summary>
        public BindingContext BindingContext
        {
            get
            {
                // If no context was assigned, the button makes its own, so bindings can resolve
                // even though a tool strip item does not inherit one from a parent form.
                if (bindingContext == null)
                {
                    bindingContext = new BindingContext();
                }
                return bindingContext;
            }
            set
            {
                bindingContext = value;
            }
        }

    }  

    /// <summary>
    /// ToolStripControlHost used for hosting controls, such as TextEdit here.
    /// </summary>
    internal class CustomToolStripControlHost : ToolStripControlHost
    {        
        /// <summary>
        /// The dialog passes the options control, so the text box lines up with that control's
        /// width.
        /// </summary>
        private readonly Control referenceControlForGettingSize;

        public CustomToolStripControlHost(Control toolStripControl, Control referenceControlForGettingSize) : base(toolStripControl)
        {
            this.referenceControlForGettingSize = referenceControlForGettingSize;
        }

        /// <summary>
        /// The preferred width fills the strip: the reference control's width minus the widths and
        /// horizontal margins of every item that is not a control host. For example, a 400 px
        /// reference with label 50+2, Add 23+2 and Remove 23+2 leaves 400 - 102 = 298 px; the
        /// height stays as the base computes it.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            int toolStripMarginsWidth = 0;
            // Owner is the tool strip this host was inserted into, so the sum covers the label and
            // both buttons.
            foreach (ToolStripItem item in this.Owner.Items)
            {
                if (!(item is ToolStripControlHost))
                {
                    toolStripMarginsWidth += (item.Width + item.Margin.Horizontal);
                }
            }            
            Size baseControlSize = base.GetPreferredSize(constrainingSize);
            baseControlSize.Width = referenceControlForGettingSize.Width - toolStripMarginsWidth;            
            return baseControlSize;
        }

        /// <summary>
        /// The text box takes the item's width: Mono places the hosted control in the item's
        /// bounds at the control's own (default 100 px) width.
        /// </summary>
        protected override void OnBoundsChanged()
        {
            this.Control.Width = this.Width;
            base.OnBoundsChanged();
        }
    }
}
