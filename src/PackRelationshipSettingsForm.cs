/*
 * Extends the dependency-relation dialog with a second group of three radio buttons that choose
 * how DWF files are filtered: include them, exclude them, or take only them. The constructor runs
 * the base constructor first, so the inherited controls exist before this class's
 * InitializeComponent reapplies this form's resources to them and adds the DWF group. dwfFilter
 * maps the checked radio to DwfFilterEnum and back.
 */
using System.Windows.Forms;
using System.ComponentModel;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for PackRelationshipSettingsForm.
    /// </summary>
    public class PackRelationshipSettingsForm : IncludeSettingsForm
    {
        private System.Windows.Forms.GroupBox m_dwfFilterOptions;
        private System.Windows.Forms.RadioButton m_onlyDwfs;
        private System.Windows.Forms.RadioButton m_excludeDwfs;
        private System.Windows.Forms.RadioButton m_includeDwfs;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public PackRelationshipSettingsForm( bool bHideDwfSettings ) : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Passing true greys out the whole DWF group rather than hiding it. Its radios keep
            // their checked state, and dwfFilter still reads them.
            m_dwfFilterOptions.Enabled = ! bHideDwfSettings;
        }

        public DwfFilterEnum dwfFilter
        {
            get
            {
                // Checks run in the order include, then exclude, otherwise Only, so a form with no
                // DWF radio checked reports Only.
                if( m_includeDwfs.Checked )
                {
                    return DwfFilterEnum.Include;
                }
                if( m_excludeDwfs.Checked )
                {
                    return DwfFilterEnum.Exclude;
                }
                return DwfFilterEnum.Only;
            }
            set
            {
                switch( value )
                {
                    case DwfFilterEnum.Include:
                        m_includeDwfs.Checked = true;
                        break;
                    case DwfFilterEnum.Exclude:
                        m_excludeDwfs.Checked = true;
                        break;
                    case DwfFilterEnum.Only:
                    // Values not named above fall through together with Only, matching the
                    // getter's fallback.
                    default:
                        m_onlyDwfs.Checked = true;
                        break;
                    
                }
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackRelationshipSettingsForm));
            this.m_dwfFilterOptions = new System.Windows.Forms.GroupBox();
            this.m_onlyDwfs = new System.Windows.Forms.RadioButton();
            this.m_excludeDwfs = new System.Windows.Forms.RadioButton();
            this.m_includeDwfs = new System.Windows.Forms.RadioButton();
            this.m_relationsGroup.SuspendLayout();
            this.m_dwfFilterOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
            // 
            // m_relationsGroup
            // 
            this.m_helpProviderDialog.SetShowHelp(this.m_relationsGroup, ((bool)(resources.GetObject("m_relationsGroup.ShowHelp"))));
            // 
            // m_childrenOnlyRadio
            // 
            this.m_helpProviderDialog.SetShowHelp(this.m_childrenOnlyRadio, ((bool)(resources.GetObject("m_childrenOnlyRadio.ShowHelp"))));
            // 
            // m_allRelatedRadio
            // 
            this.m_helpProviderDialog.SetShowHelp(this.m_allRelatedRadio, ((bool)(resources.GetObject("m_allRelatedRadio.ShowHelp"))));
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
            // 
            // m_dwfFilterOptions
            // 
            this.m_dwfFilterOptions.Controls.Add(this.m_onlyDwfs);
            this.m_dwfFilterOptions.Controls.Add(this.m_excludeDwfs);
            this.m_dwfFilterOptions.Controls.Add(this.m_includeDwfs);
            resources.ApplyResources(this.m_dwfFilterOptions, "m_dwfFilterOptions");
            this.m_dwfFilterOptions.Name = "m_dwfFilterOptions";
            this.m_helpProviderDialog.SetShowHelp(this.m_dwfFilterOptions, ((bool)(resources.GetObject("m_dwfFilterOptions.ShowHelp"))));
            this.m_dwfFilterOptions.TabStop = false;
            // 
            // m_onlyDwfs
            // 
            resources.ApplyResources(this.m_onlyDwfs, "m_onlyDwfs");
            this.m_onlyDwfs.Name = "m_onlyDwfs";
            this.m_helpProviderDialog.SetShowHelp(this.m_onlyDwfs, ((bool)(resources.GetObject("m_onlyDwfs.ShowHelp"))));
            // 
            // m_excludeDwfs
            // 
            resources.ApplyResources(this.m_excludeDwfs, "m_excludeDwfs");
            this.m_excludeDwfs.Name = "m_excludeDwfs";
            this.m_helpProviderDialog.SetShowHelp(this.m_excludeDwfs, ((bool)(resources.GetObject("m_excludeDwfs.ShowHelp"))));
            // 
            // m_includeDwfs
            // 
            resources.ApplyResources(this.m_includeDwfs, "m_includeDwfs");
            this.m_includeDwfs.Name = "m_includeDwfs";
            this.m_helpProviderDialog.SetShowHelp(this.m_includeDwfs, ((bool)(resources.GetObject("m_includeDwfs.ShowHelp"))));
            // 
            // PackRelationshipSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_dwfFilterOptions);
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "PackRelationshipSettingsForm";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Controls.SetChildIndex(this.m_okButton, 0);
            this.Controls.SetChildIndex(this.m_cancelButton, 0);
            this.Controls.SetChildIndex(this.m_relationsGroup, 0);
            this.Controls.SetChildIndex(this.m_helpButton, 0);
            this.Controls.SetChildIndex(this.m_dwfFilterOptions, 0);
            this.m_relationsGroup.ResumeLayout(false);
            this.m_dwfFilterOptions.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
