/*
 * Lets the user pick one of three PropagateType values in a dialog and saves the pick as an
 * application preference. The constructor builds the controls, then Initialize tags each check
 * edit with its PropagateType and checks the one that matches the saved value. Each click on a
 * check edit copies its tag into m_propagateType. OK writes that field back to the preference,
 * while Cancel leaves the stored preference unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document;

namespace Connectivity.Explorer.Document
{
    public class PropagateForm : XtraExplorerDialog
    {
        #region Data members

        // Application Settings
        public PropagateType PropagatePermissionsType
        {
            get
            {
                // The stored value is an int under CATEGORY and PROPAGATE_FOLDER_PERMISSIONS, cast
                // back to PropagateType; Append's int is passed as the third argument.
                return (PropagateType)Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Get(CATEGORY, PROPAGATE_FOLDER_PERMISSIONS, (int)PropagateType.Append);
            }
            set
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Set(CATEGORY, PROPAGATE_FOLDER_PERMISSIONS, (int)value);
            }
        }

        /// <summary>
        /// Holds the current pick until OK saves it; it is loaded from the preference in
        /// Initialize.
        /// </summary>
        PropagateType m_propagateType = PropagateType.Append;

        private const string CATEGORY = "Explorer Options";
        private const string PROPAGATE_FOLDER_PERMISSIONS = "Propagate Folder Permissions";

        private System.ComponentModel.IContainer components;
        private LabelControl m_lbStaticText;
        private GroupControl groupBox1;
        private CheckEdit m_replaceButton;
        private CheckEdit m_appendButton;
        private CheckEdit m_noneButton;
        private SimpleButton m_OK;
        private SimpleButton m_cancelButton;
        private SimpleButton m_helpButton;
        #endregion

        public PropagateForm()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the controls and sets every Tag to
            // an empty string that Initialize then replaces.
            Initialize();
        }

        private void Initialize()
        {
            this.Text = Resource.PropagateDialog;
            this.m_lbStaticText.Text = Resource.PropagateDialog_Label;
            this.m_noneButton.Text = Resource.Propagate_None;
            this.m_appendButton.Text = Resource.Propagate_Appende;
            this.m_replaceButton.Text = Resource.Propagate_Replace;


            // OnRadioButtonClick casts Tag straight to PropagateType, so each of these three tags
            // must be set before the user can click.
            this.m_noneButton.Tag = PropagateType.None;
            this.m_appendButton.Tag = PropagateType.Append;
            this.m_replaceButton.Tag = PropagateType.Overwrite;
            m_propagateType = this.PropagatePermissionsType;
            // If the stored int matches none of the three values, no check edit is checked and
            // m_propagateType keeps that stored value.
            if (m_propagateType == PropagateType.None)
            {
                this.m_noneButton.Checked = true;
            }
            if (m_propagateType == PropagateType.Append)
            {
                this.m_appendButton.Checked = true;
            }
            if (m_propagateType == PropagateType.Overwrite)
            {
                this.m_replaceButton.Checked = true;
            }
        }

        private void m_OK_Click(object sender, System.EventArgs e)
        {
            // Only OK persists the choice; a click alone updates just the field.
            this.PropagatePermissionsType = m_propagateType;
            this.DialogResult = DialogResult.OK;
            Dispose();
        }

        private void m_cancelButton_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            // The stored preference is not touched here, so the next dialog reloads the saved
            // value.
            m_propagateType = PropagateType.Append;
        }

        private void m_helpButton_Click(object sender, System.EventArgs e)
        {
            this.ShowHelp();
        }

        private void OnRadioButtonClick(object sender, System.EventArgs e)
        {
            CheckEdit checkEdit = sender as CheckEdit;
            if (checkEdit != null)
            {
                // The three check edits share RadioGroupIndex 1, so the clicked one is the single
                // checked choice.
                m_propagateType = (PropagateType)checkEdit.Tag;
            }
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
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropagateForm));
            this.m_lbStaticText = new DevExpress.XtraEditors.LabelControl();
            this.groupBox1 = new DevExpress.XtraEditors.GroupControl();
            this.m_replaceButton = new DevExpress.XtraEditors.CheckEdit();
            this.m_appendButton = new DevExpress.XtraEditors.CheckEdit();
            this.m_noneButton = new DevExpress.XtraEditors.CheckEdit();
            this.m_OK = new DevExpress.XtraEditors.SimpleButton();
            this.m_cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_helpButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.groupBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_replaceButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_appendButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_noneButton.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lbStaticText
            // 
            resources.ApplyResources(this.m_lbStaticText, "m_lbStaticText");
            this.m_lbStaticText.Name = "m_lbStaticText";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.m_replaceButton);
            this.groupBox1.Controls.Add(this.m_appendButton);
            this.groupBox1.Controls.Add(this.m_noneButton);
            this.groupBox1.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.groupBox1.Name = "groupBox1";
            // 
            // m_replaceButton
            // 
            resources.ApplyResources(this.m_replaceButton, "m_replaceButton");
            this.m_replaceButton.Name = "m_replaceButton";
            this.m_replaceButton.Properties.AutoWidth = true;
            this.m_replaceButton.Properties.Caption = resources.GetString("m_replaceButton.Properties.Caption");
            this.m_replaceButton.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgCheckBox1;
            this.m_replaceButton.Properties.RadioGroupIndex = 1;
            this.m_replaceButton.TabStop = false;
            this.m_replaceButton.Tag = "";
            this.m_replaceButton.Click += new System.EventHandler(this.OnRadioButtonClick);
            // 
            // m_appendButton
            // 
            resources.ApplyResources(this.m_appendButton, "m_appendButton");
            this.m_appendButton.Name = "m_appendButton";
            this.m_appendButton.Properties.AutoWidth = true;
            this.m_appendButton.Properties.Caption = resources.GetString("m_appendButton.Properties.Caption");
            this.m_appendButton.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgCheckBox1;
            this.m_appendButton.Properties.RadioGroupIndex = 1;
            this.m_appendButton.Tag = "";
            this.m_appendButton.Click += new System.EventHandler(this.OnRadioButtonClick);
            // 
            // m_noneButton
            // 
            resources.ApplyResources(this.m_noneButton, "m_noneButton");
            this.m_noneButton.Name = "m_noneButton";
            this.m_noneButton.Properties.AutoWidth = true;
            this.m_noneButton.Properties.Caption = resources.GetString("m_noneButton.Properties.Caption");
            this.m_noneButton.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgCheckBox1;
            this.m_noneButton.Properties.RadioGroupIndex = 1;
            this.m_noneButton.TabStop = false;
            this.m_noneButton.Tag = "";
            this.m_noneButton.Click += new System.EventHandler(this.OnRadioButtonClick);
            // 
            // m_OK
            // 
            resources.ApplyResources(this.m_OK, "m_OK");
            this.m_OK.Name = "m_OK";
            this.m_OK.Click += new System.EventHandler(this.m_OK_Click);
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // PropagateForm
            // 
            this.AcceptButton = this.m_OK;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_OK);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_lbStaticText);
            this.HelpKeyword = "ID_PropagatePermissions.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "PropagateForm";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            ((System.ComponentModel.ISupportInitialize)(this.groupBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_replaceButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_appendButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_noneButton.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
