/*
 * Dialog that creates a label in a chosen folder or edits an existing label's name and comment.
 * The folder constructor shows a folder picker. The label constructor hides the picker and its
 * labels, fills the fields, moves the button panel to the top and shrinks the form, and sets edit
 * mode. The name is validated live on each text change and again on OK, where a failure keeps the
 * dialog open. Callers read LabelName, LabelComment and Folder afterwards, and each mode sets its
 * own PersistKey.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Resources;
using System.Windows.Forms;

using Connectivity.Explorer.Framework;
using Connectivity.Common;
using Connectivity.Services.Document;
using Label = System.Windows.Forms.Label;

namespace Connectivity.Explorer.Document
{
    public class LabelDialog : ExplorerDialog
    {        
        private Container components = null;
        private Button m_cancelButton;
        private Label label1;
        private Label label2;
        private TextBox m_labelNameTextBox;
        private Label label3;
        private Button m_okButton;
        private TextBox m_labelCommentTextBox;
        private Label m_label1;
        private GroupBox groupBox1;
        private ExtendedErrorProvider m_errorProvider;
        private Button m_helpButton;
        private ResourceManager m_formResources;
        private FolderControl m_folderControl;
        private Panel panel1;
        /// <summary>
        /// Set only by the edit constructor, which also sets m_label, so in edit mode m_label is
        /// never null.
        /// </summary>
        bool m_editLabel;
        Connectivity.Services.Document.Label m_label;

        public LabelDialog(Folder selectedFolder)
        {            
            InitializeComponent();
            this.Text = Utilities.ResourceUtil.GetString("createLabelDialogTitle");
            m_formResources = new ResourceManager(typeof(LabelDialog));
            if (selectedFolder != null)
                m_folderControl.FolderPath = selectedFolder.FullName;

            // The "New" suffix keeps this mode's PersistKey apart from the edit mode's "Edit" key.
            PersistKey = typeof(LabelDialog).ToString() + "New";
        }

        public LabelDialog(Connectivity.Services.Document.Label labelToEdit)
        {
            InitializeComponent();
            m_label = labelToEdit;
            this.Text = Utilities.ResourceUtil.GetString("editLabelDialogTitle");
            string helpKeyword = "ID_label_view.htm";
            this.HelpKeyword = helpKeyword;
            ResourceManager resources = new ResourceManager(typeof(LabelDialog));
            
            this.m_helpProviderDialog.SetHelpKeyword(this, helpKeyword);
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.m_helpProviderDialog.SetHelpString(this, resources.GetString("$this.HelpString"));

            m_formResources = new ResourceManager(typeof(LabelDialog));
            m_editLabel = true;
            m_folderControl.Visible = false;
            this.label1.Visible = false;
            this.m_label1.Visible = false;
            m_labelNameTextBox.Text = labelToEdit.Name;
            // Stored comments use bare \n line breaks, and a multiline TextBox needs \r\n to show
            // them as separate lines.
            m_labelCommentTextBox.Text = labelToEdit.Comment.Replace("\n", "\r\n");

            // For example, a Height of 300 with the panel at Y 120 gives a form 180 high, while
            // the panel moves to 0,0 and its height becomes its old Y plus its old height, 120 +
            // 150 = 270; that size then also becomes the minimum.
            int heightDiff = this.Height - panel1.Location.Y;
            this.Size = new System.Drawing.Size(this.Width, heightDiff);
            System.Drawing.Size panelSize = new System.Drawing.Size(panel1.Width, panel1.Location.Y + panel1.Height);
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Size = panelSize;
            this.MinimumSize = this.Size;
            
            PersistKey = typeof(LabelDialog).ToString() + "Edit";
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelDialog));
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_labelNameTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_helpButton = new System.Windows.Forms.Button();
            this.m_labelCommentTextBox = new System.Windows.Forms.TextBox();
            this.m_label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_errorProvider = new Connectivity.Common.ExtendedErrorProvider();
            this.m_folderControl = new FolderControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.m_helpProviderDialog.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.m_helpProviderDialog.SetShowHelp(this.label2, ((bool)(resources.GetObject("label2.ShowHelp"))));
            // 
            // m_labelNameTextBox
            // 
            resources.ApplyResources(this.m_labelNameTextBox, "m_labelNameTextBox");
            this.m_errorProvider.SetError(this.m_labelNameTextBox, resources.GetString("m_labelNameTextBox.Error"));
            this.m_labelNameTextBox.ForeColor = System.Drawing.Color.Red;
            this.m_labelNameTextBox.Name = "m_labelNameTextBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_labelNameTextBox, ((bool)(resources.GetObject("m_labelNameTextBox.ShowHelp"))));
            this.m_labelNameTextBox.TextChanged += new System.EventHandler(this.m_labelNameTextBox_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.m_helpProviderDialog.SetShowHelp(this.label3, ((bool)(resources.GetObject("label3.ShowHelp"))));
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // m_labelCommentTextBox
            // 
            resources.ApplyResources(this.m_labelCommentTextBox, "m_labelCommentTextBox");
            this.m_helpProviderDialog.SetShowHelp(this.m_labelCommentTextBox, ((bool)(resources.GetObject("m_labelCommentTextBox.ShowHelp"))));
            // 
            // m_label1
            // 
            resources.ApplyResources(this.m_label1, "m_label1");
            this.m_helpProviderDialog.SetShowHelp(this.m_label1, ((bool)(resources.GetObject("m_label1.ShowHelp"))));
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.m_labelNameTextBox);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.m_labelCommentTextBox);
            this.m_helpProviderDialog.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            resources.ApplyResources(this.m_errorProvider, "m_errorProvider");
            // 
            // m_folderControl
            // 
            resources.ApplyResources(this.m_folderControl, "m_folderControl");
            this.m_folderControl.Context = null;
            this.m_helpProviderDialog.SetShowHelp(this.m_folderControl, ((bool)(resources.GetObject("m_folderControl.ShowHelp"))));
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.m_helpButton);
            this.panel1.Controls.Add(this.m_cancelButton);
            this.panel1.Controls.Add(this.m_okButton);
            this.panel1.Controls.Add(this.groupBox1);
            this.m_helpProviderDialog.SetShowHelp(this.panel1, ((bool)(resources.GetObject("panel1.ShowHelp"))));
            // 
            // LabelDialog
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_label1);
            this.Controls.Add(this.m_folderControl);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword1"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.LabelDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private void m_labelNameTextBox_TextChanged(object sender, EventArgs e)
        {          
            // In edit mode, a trimmed name equal to the label's current name skips validation and
            // clears the error, so an unchanged name is never flagged.
            if (m_label == null || (m_label != null && !m_labelNameTextBox.Text.Trim().Equals(m_label.Name)))
            {
                try
                {
                    string msg = LabelsCommand.ValidateLabelNameAndGetErrorMessage(m_labelNameTextBox.Text.Trim(), false);
                    m_errorProvider.SetError(m_labelNameTextBox, msg);
                }
                catch (Exception ex)
                {
                    // Validation exceptions are shown to the user instead of escaping from the
                    // TextChanged event.
                    CommonMessageBox.Show(ex);
                }
            }
            else
            {
                m_errorProvider.SetError(m_labelNameTextBox, null);
            }
        }

        private void m_okButton_Click(object sender, System.EventArgs e)
        {
            // Writing the trimmed text back raises TextChanged whenever trimming changed it, so
            // the live check runs again on the trimmed name.
            this.m_labelNameTextBox.Text = m_labelNameTextBox.Text.Trim();

            if (!m_editLabel)
            {
                // Only create mode checks the folder, because the folder control is hidden in edit
                // mode.
                if (!m_folderControl.Validate(true))
                {
                    this.DialogResult = DialogResult.None;
                    return;
                }
            }

            // Short-circuits in create mode, so m_label is read only in edit mode, where it is
            // always set; an unchanged name is accepted in edit mode without another check.
            if (!m_editLabel || !this.m_labelNameTextBox.Text.Equals(m_label.Name))
            {
                if (!LabelsCommand.ValidateLabelName(m_labelNameTextBox.Text, true))
                {
                    // Shows the fixed resource text, not the validator's own message, and
                    // DialogResult None keeps the form open.
                    m_errorProvider.SetError(m_labelNameTextBox, m_formResources.GetString("m_labelNameTextBox.Error"));
                    this.DialogResult = DialogResult.None;
                }
            }
        }

        private void m_helpButton_Click(object sender, System.EventArgs e)
        {            
            ShowHelp();
        }

        private void LabelDialog_Load(object sender, EventArgs e)
        {
            // InitializeComponent sets a resource error on the name box, and this clears it so the
            // form opens with no error shown.
            m_errorProvider.SetError(m_labelNameTextBox, null);
        }

        public string LabelName
        {
            get
            {
                // Returns the raw text, which is trimmed only once OK has been clicked.
                return m_labelNameTextBox.Text;
            }
        }

        public string LabelComment
        {
            get
            {
                return m_labelCommentTextBox.Text;
            }
        }

        public Folder Folder
        {
            get
            {
                // Comes from the folder picker; in edit mode the picker is hidden and this class
                // never sets a folder path.
                return m_folderControl.Folder;
            }
        }
    }
}
#pragma warning restore 1591
