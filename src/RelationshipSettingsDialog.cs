/*
 * Shows a settings dialog that hands a relationship configuration to an embedded
 * RelationshipSettingsControl and reads it back through RelationshipConfiguration. The constructor
 * initializes that control with the supplied configuration. Most public methods forward a show or
 * enable switch straight to it. A separate group of three radio-style check boxes picks a
 * visualization filter; it is read and written through VisualizationFilter and takes part only
 * while ShowVisualization has turned it on. OK and Cancel close the dialog through their
 * DialogResult values, and Help calls the inherited ShowHelp.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors;
using Autodesk.Connectivity.WebServices;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Forms.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Connectivity.Explorer.Document
{
    #region "RelationshipSettingsDialog"

    public class RelationshipSettingsDialog : XtraExplorerDialog
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton m_helpButton;
        private DevExpress.XtraEditors.SimpleButton m_cancelButton;
        private RelationshipSettingsControl m_relationSettingsControl;
        private DevExpress.XtraEditors.GroupControl m_visualizationFilterOptions;
        private DevExpress.XtraEditors.CheckEdit m_onlyVisualizationFiles;
        private DevExpress.XtraEditors.CheckEdit m_excludeVisualizationFiles;
        private DevExpress.XtraEditors.CheckEdit m_includeVisualizationFiles;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private DevExpress.XtraEditors.SimpleButton m_okButton;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelButtons;

        /// <summary>
        /// InitializeComponent must run first so the settings control exists before Initialize
        /// passes it the configuration; useSkin applies the shared WinForms theme to the whole form
        /// once all controls are built.
        /// </summary>
        public RelationshipSettingsDialog(ViewModel.RelationshipConfiguration relationshipConfig, bool useSkin = false)
        {
            InitializeComponent();

            this.m_relationSettingsControl.Initialize(relationshipConfig);
            if (useSkin)
            {
                Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
            }
        }

        #region "Public Methods"

        /// <summary>
        /// Read from the embedded control each time rather than stored in the dialog.
        /// </summary>
        public ViewModel.RelationshipConfiguration RelationshipConfiguration
        {
            get
            {
                return m_relationSettingsControl.RelationshipConfiguration;
            }
        }

        public VisualizationFilterEnum VisualizationFilter
        {
            get
            {
                VisualizationFilterEnum vizFilter = VisualizationFilterEnum.Include;

                // While the group is disabled, as after ShowVisualization(false), Include is
                // returned no matter which box is checked.
                if (false == m_visualizationFilterOptions.Enabled)
                {
                    return vizFilter;
                }

                // The three boxes share RadioGroupIndex 2, so at most one is checked; if none is,
                // the Include default is kept.
                if (m_includeVisualizationFiles.Checked == true)
                {
                    vizFilter = VisualizationFilterEnum.Include;
                }
                else if (m_excludeVisualizationFiles.Checked == true)
                {
                    vizFilter = VisualizationFilterEnum.Exclude;
                }
                else if (m_onlyVisualizationFiles.Checked == true)
                {
                    vizFilter = VisualizationFilterEnum.Only;
                }

                return vizFilter;
            }
            set
            {
                // Writes to a disabled group are dropped, so ShowVisualization(true) must come
                // before setting a filter or the value is lost.
                if (false == m_visualizationFilterOptions.Enabled)
                {
                    return;
                }

                // Checking one box clears the others in the same radio group; any other enum value
                // leaves the current choice as it was.
                switch (value)
                {
                    case VisualizationFilterEnum.Include:
                        m_includeVisualizationFiles.Checked = true;
                        break;
                    case VisualizationFilterEnum.Exclude:
                        m_excludeVisualizationFiles.Checked = true;
                        break;
                    case VisualizationFilterEnum.Only:
                        m_onlyVisualizationFiles.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Visible and Enabled move together, and Enabled is the flag both the VisualizationFilter
        /// getter and setter test.
        /// </summary>
        public void ShowVisualization(bool bShow)
        {
            m_visualizationFilterOptions.Visible = bShow;
            m_visualizationFilterOptions.Enabled = bShow;
        }

        public void ShowLinksOption(bool bShow)
        {
            m_relationSettingsControl.ShowLinksOption(bShow);
        }

        public void ShowLinksOption_ShowOnlyTheseEntityClasses(IEnumerable<string> eclassIds)
        {
            m_relationSettingsControl.ShowLinksOption_ShowOnlyTheseEntityClasses(eclassIds);
        }

        public void ShowLinksOption_ShowAllExceptTheseEntityClasses(IEnumerable<string> eclassIds)
        {
            m_relationSettingsControl.ShowLinksOption_ShowAllExceptTheseEntityClasses(eclassIds);
        }

        public void EnableIncludeDependentsOption(bool bEnable)
        {
            m_relationSettingsControl.EnableIncludeDependentsOption(bEnable);
        }

        public void EnableIncludeLibraryFilesOption(bool bEnable)
        {
            m_relationSettingsControl.EnableIncludeLibraryFilesOption(bEnable);
        }


        public void EnableIncludeAttachmentsOption(bool bEnable)
        {
            m_relationSettingsControl.EnableIncludeAttachmentsOption(bEnable);
        }

        public void ShowIncludeParentsOptions(bool bShow)
        {
            m_relationSettingsControl.ShowIncludeParentsOptions(bShow);
        }

        public void EnableIncludeParentsOptions(bool bEnable)
        {
            m_relationSettingsControl.EnableIncludeParentsOption(bEnable);
        }

        public void EnableIncludeRelatedDocsOption(bool bEnable)
        {
            m_relationSettingsControl.EnableIncludeRelatedDocsOption(bEnable);
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }
        #endregion

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the settings control, the visualization group and the button row in rows 0, 1 and
        /// 2 of one table. OK and Cancel carry DialogResult values and are also the form's
        /// AcceptButton and CancelButton, so Enter and Esc close the dialog with those results.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RelationshipSettingsDialog));
            this.m_helpButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_visualizationFilterOptions = new DevExpress.XtraEditors.GroupControl();
            this.m_onlyVisualizationFiles = new DevExpress.XtraEditors.CheckEdit();
            this.m_excludeVisualizationFiles = new DevExpress.XtraEditors.CheckEdit();
            this.m_includeVisualizationFiles = new DevExpress.XtraEditors.CheckEdit();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_tableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
            this.m_okButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_relationSettingsControl = new RelationshipSettingsControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_visualizationFilterOptions)).BeginInit();
            this.m_visualizationFilterOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_onlyVisualizationFiles.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_excludeVisualizationFiles.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeVisualizationFiles.Properties)).BeginInit();
            this.m_tableLayoutPanel.SuspendLayout();
            this.m_tableLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            this.m_helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
            // 
            // m_visualizationFilterOptions
            // 
            this.m_visualizationFilterOptions.Controls.Add(this.m_onlyVisualizationFiles);
            this.m_visualizationFilterOptions.Controls.Add(this.m_excludeVisualizationFiles);
            this.m_visualizationFilterOptions.Controls.Add(this.m_includeVisualizationFiles);
            this.m_visualizationFilterOptions.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            resources.ApplyResources(this.m_visualizationFilterOptions, "m_visualizationFilterOptions");
            this.m_visualizationFilterOptions.Name = "m_visualizationFilterOptions";
            this.m_helpProviderDialog.SetShowHelp(this.m_visualizationFilterOptions, ((bool)(resources.GetObject("m_visualizationFilterOptions.ShowHelp"))));
            this.m_visualizationFilterOptions.TabStop = false;
            // 
            // m_onlyVisualizationFiles
            // 
            resources.ApplyResources(this.m_onlyVisualizationFiles, "m_onlyVisualizationFiles");
            this.m_onlyVisualizationFiles.Name = "m_onlyVisualizationFiles";
            this.m_onlyVisualizationFiles.Properties.AutoWidth = true;
            this.m_onlyVisualizationFiles.Properties.Caption = resources.GetString("m_onlyVisualizationFiles.Properties.Caption");
            this.m_onlyVisualizationFiles.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.m_onlyVisualizationFiles.Properties.RadioGroupIndex = 2;
            this.m_helpProviderDialog.SetShowHelp(this.m_onlyVisualizationFiles, ((bool)(resources.GetObject("m_onlyVisualizationFiles.ShowHelp"))));
            // 
            // m_excludeVisualizationFiles
            // 
            resources.ApplyResources(this.m_excludeVisualizationFiles, "m_excludeVisualizationFiles");
            this.m_excludeVisualizationFiles.Name = "m_excludeVisualizationFiles";
            this.m_excludeVisualizationFiles.Properties.AutoWidth = true;
            this.m_excludeVisualizationFiles.Properties.Caption = resources.GetString("m_excludeVisualizationFiles.Properties.Caption");
            this.m_excludeVisualizationFiles.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.m_excludeVisualizationFiles.Properties.RadioGroupIndex = 2;
            this.m_helpProviderDialog.SetShowHelp(this.m_excludeVisualizationFiles, ((bool)(resources.GetObject("m_excludeVisualizationFiles.ShowHelp"))));
            // 
            // m_includeVisualizationFiles
            // 
            resources.ApplyResources(this.m_includeVisualizationFiles, "m_includeVisualizationFiles");
            this.m_includeVisualizationFiles.Name = "m_includeVisualizationFiles";
            this.m_includeVisualizationFiles.Properties.AutoWidth = true;
            this.m_includeVisualizationFiles.Properties.Caption = resources.GetString("m_includeVisualizationFiles.Properties.Caption");
            this.m_includeVisualizationFiles.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.m_includeVisualizationFiles.Properties.RadioGroupIndex = 2;
            this.m_helpProviderDialog.SetShowHelp(this.m_includeVisualizationFiles, ((bool)(resources.GetObject("m_includeVisualizationFiles.ShowHelp"))));
            // 
            // m_tableLayoutPanel
            // 
            resources.ApplyResources(this.m_tableLayoutPanel, "m_tableLayoutPanel");
            this.m_tableLayoutPanel.Controls.Add(this.m_tableLayoutPanelButtons, 0, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_relationSettingsControl, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_visualizationFilterOptions, 0, 1);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_helpProviderDialog.SetShowHelp(this.m_tableLayoutPanel, ((bool)(resources.GetObject("m_tableLayoutPanel.ShowHelp"))));
            // 
            // m_tableLayoutPanelButtons
            // 
            resources.ApplyResources(this.m_tableLayoutPanelButtons, "m_tableLayoutPanelButtons");
            this.m_tableLayoutPanelButtons.Controls.Add(this.m_helpButton, 2, 0);
            this.m_tableLayoutPanelButtons.Controls.Add(this.m_okButton, 0, 0);
            this.m_tableLayoutPanelButtons.Controls.Add(this.m_cancelButton, 1, 0);
            this.m_tableLayoutPanelButtons.Name = "m_tableLayoutPanelButtons";
            this.m_helpProviderDialog.SetShowHelp(this.m_tableLayoutPanelButtons, ((bool)(resources.GetObject("m_tableLayoutPanelButtons.ShowHelp"))));
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.Name = "m_okButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
            // 
            // m_relationSettingsControl
            // 
            resources.ApplyResources(this.m_relationSettingsControl, "m_relationSettingsControl");
            this.m_relationSettingsControl.Name = "m_relationSettingsControl";
            this.m_helpProviderDialog.SetShowHelp(this.m_relationSettingsControl, ((bool)(resources.GetObject("m_relationSettingsControl.ShowHelp"))));
            // 
            // RelationshipSettingsDialog
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.HelpKeyword = "ID_relationshipSettings.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "RelationshipSettingsDialog";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            ((System.ComponentModel.ISupportInitialize)(this.m_visualizationFilterOptions)).EndInit();
            this.m_visualizationFilterOptions.ResumeLayout(false);
            this.m_visualizationFilterOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_onlyVisualizationFiles.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_excludeVisualizationFiles.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeVisualizationFiles.Properties)).EndInit();
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.m_tableLayoutPanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

    #endregion
}
