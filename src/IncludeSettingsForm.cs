/*
 * Dialog that lets the user choose how far dependency relations reach: children only, or all
 * related files. The two radio buttons in m_relationsGroup are read and written through Relations,
 * DisableAllRelatedRadio and SetParentRelationText. OK and Cancel close the dialog with
 * DialogResult.OK or DialogResult.Cancel, as the form's AcceptButton and CancelButton. The help
 * button opens help through ShowHelp.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Common.BatchPlot;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;


namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for IncludeSettingsForm.
    /// </summary>
    public class IncludeSettingsForm : ExplorerDialog
    {
        /// <summary>
        /// Protected so the derived PackRelationshipSettingsForm can reapply its own resources to
        /// these controls in its own InitializeComponent.
        /// </summary>
        protected System.Windows.Forms.Button m_okButton;
        protected System.Windows.Forms.GroupBox m_relationsGroup;
        protected System.Windows.Forms.RadioButton m_childrenOnlyRadio;
        protected System.Windows.Forms.RadioButton m_allRelatedRadio;
        protected System.Windows.Forms.Button m_helpButton;
        protected System.Windows.Forms.Button m_cancelButton;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public IncludeSettingsForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Set after InitializeComponent so that this resource string replaces the caption
            // applied from the form's resources.
            Text = Utilities.ResourceUtil.GetString("packSettingsTitle");
        }

        public  FileVersion.DependencyRelationEnum Relations
        {
            get
            {
                // Any state other than the all-related radio being checked reads as Children,
                // including when neither radio is checked.
                if (m_allRelatedRadio.Checked)
                {
                    return FileVersion.DependencyRelationEnum.All;
                }
                else
                {
                    return FileVersion.DependencyRelationEnum.Children;
                }
            }
            set
            {
                // Any value other than All selects children-only. The radios share one group box,
                // so checking one clears the other.
                if (FileVersion.DependencyRelationEnum.All == value)
                {
                    m_allRelatedRadio.Checked = true;
                    return;
                }
                m_childrenOnlyRadio.Checked = true;
            }
        }

        public void DisableAllRelatedRadio()
        {
            // Disabling alone would leave a checked all-related radio reporting All, so
            // children-only is checked as well and Relations then returns Children.
            m_allRelatedRadio.Enabled = false;
            m_childrenOnlyRadio.Checked = true;
        }

        public void SetParentRelationText(string text)
        {
            m_allRelatedRadio.Text = text;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IncludeSettingsForm));
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_relationsGroup = new System.Windows.Forms.GroupBox();
            this.m_allRelatedRadio = new System.Windows.Forms.RadioButton();
            this.m_childrenOnlyRadio = new System.Windows.Forms.RadioButton();
            this.m_helpButton = new System.Windows.Forms.Button();
            this.m_relationsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.Name = "m_okButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
            // 
            // m_relationsGroup
            // 
            this.m_relationsGroup.Controls.Add(this.m_allRelatedRadio);
            this.m_relationsGroup.Controls.Add(this.m_childrenOnlyRadio);
            resources.ApplyResources(this.m_relationsGroup, "m_relationsGroup");
            this.m_relationsGroup.Name = "m_relationsGroup";
            this.m_helpProviderDialog.SetShowHelp(this.m_relationsGroup, ((bool)(resources.GetObject("m_relationsGroup.ShowHelp"))));
            this.m_relationsGroup.TabStop = false;
            // 
            // m_allRelatedRadio
            // 
            resources.ApplyResources(this.m_allRelatedRadio, "m_allRelatedRadio");
            this.m_allRelatedRadio.Name = "m_allRelatedRadio";
            this.m_helpProviderDialog.SetShowHelp(this.m_allRelatedRadio, ((bool)(resources.GetObject("m_allRelatedRadio.ShowHelp"))));
            this.m_allRelatedRadio.TabStop = true;
            // 
            // m_childrenOnlyRadio
            // 
            resources.ApplyResources(this.m_childrenOnlyRadio, "m_childrenOnlyRadio");
            this.m_childrenOnlyRadio.Name = "m_childrenOnlyRadio";
            this.m_helpProviderDialog.SetShowHelp(this.m_childrenOnlyRadio, ((bool)(resources.GetObject("m_childrenOnlyRadio.ShowHelp"))));
            this.m_childrenOnlyRadio.TabStop = true;
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // IncludeSettingsForm
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_relationsGroup);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.HelpKeyword = "ID_packsettingsref.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "IncludeSettingsForm";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.m_relationsGroup.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void m_helpButton_Click(object sender, System.EventArgs e)
        {
            // ShowHelp is not defined in this class; it comes from the ExplorerDialog base.
            ShowHelp();
        }
    }

}
