/*
 * A modal dialog where the user names a shared view and sets options before sharing it. On load it
 * fills the name box from the selected file version and asks the view model for an option mode.
 * That mode decides which options panel and which footer stay visible. Both Share buttons run one
 * handler, which does four things in order: it validates the name, keeps it for ViewName, saves
 * the Inventor options through the view model and sets DialogResult to OK. Share and help clicks
 * are reported to the view model as attributes.
 */
using Connectivity.Common;
using DevExpress.Utils;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Common.Vault.Interfaces.ShareView;
using SkinUtils = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;

namespace Connectivity.Explorer.Document.Dialogs
{
    public class ShareViewDialog : Connectivity.Explorer.Framework.XtraExplorerDialog
    {
        #region Constructor
        /// <summary>
        /// InitializeComponent runs before the view model is stored. Nothing reads m_viewModel
        /// until the Load event, so this order is fine.
        /// </summary>
        public ShareViewDialog(Connectivity.Explorer.Document.ViewModel.ShareView viewModel)
        {
            InitializeComponent();
            m_viewModel = viewModel;
        }
        #endregion Constructor

        #region UI
        /// <summary>
        /// Both option panels and both footers are added to the form here.
        /// UpdateUIAccordingToOptionMode later hides all but the ones for the current mode. The
        /// AcceptButton and CancelButton set here belong to the default footer.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShareViewDialog));
            this.m_ShareViewLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_ViewNameTextBox = new DevExpress.XtraEditors.TextEdit();
            this.m_Share = new DevExpress.XtraEditors.SimpleButton();
            this.m_Cancel = new DevExpress.XtraEditors.SimpleButton();
            this.m_HelpLinkLabel = new DevExpress.XtraEditors.HyperlinkLabelControl();
            this.m_InventorPanel = new System.Windows.Forms.Panel();
            this.m_InvHidePartPropCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_InvHideCompNamesCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_OptionsLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_AutoCADPanel = new System.Windows.Forms.Panel();
            this.m_ViewsToShareGroupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_allViewRadioButton = new DevExpress.XtraEditors.CheckEdit();
            this.m_curViewRadioButton = new DevExpress.XtraEditors.CheckEdit();
            this.m_shareObjectPropCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_2DViewOnlyCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_DefaultFootPanel = new System.Windows.Forms.Panel();
            this.m_NameLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_AutoCADFootPanel = new System.Windows.Forms.Panel();
            this.m_Share1 = new DevExpress.XtraEditors.SimpleButton();
            this.m_Cancel1 = new DevExpress.XtraEditors.SimpleButton();
            this.m_HelpButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.m_ViewNameTextBox.Properties)).BeginInit();
            this.m_InventorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_InvHidePartPropCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_InvHideCompNamesCheckBox.Properties)).BeginInit();
            this.m_AutoCADPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ViewsToShareGroupBox)).BeginInit();
            this.m_ViewsToShareGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_allViewRadioButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_curViewRadioButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_shareObjectPropCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_2DViewOnlyCheckBox.Properties)).BeginInit();
            this.m_DefaultFootPanel.SuspendLayout();
            this.m_AutoCADFootPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ShareViewLabel
            // 
            resources.ApplyResources(this.m_ShareViewLabel, "m_ShareViewLabel");
            this.m_ShareViewLabel.Name = "m_ShareViewLabel";
            // 
            // m_ViewNameTextBox
            // 
            resources.ApplyResources(this.m_ViewNameTextBox, "m_ViewNameTextBox");
            this.m_ViewNameTextBox.Name = "m_ViewNameTextBox";
            // 
            // m_Share
            // 
            resources.ApplyResources(this.m_Share, "m_Share");
            this.m_Share.Name = "m_Share";
            this.m_Share.Click += new System.EventHandler(this.m_Share_Click);
            // 
            // m_Cancel
            // 
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.Name = "m_Cancel";
            // 
            // m_HelpLinkLabel
            // 
            resources.ApplyResources(this.m_HelpLinkLabel, "m_HelpLinkLabel");
            this.m_HelpLinkLabel.Name = "m_HelpLinkLabel";
            this.m_HelpLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.m_HelpLinkLabel.TabStop = true;
            this.m_HelpLinkLabel.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.m_HelpLinkLabel_LinkClicked);
            // 
            // m_InventorPanel
            // 
            this.m_InventorPanel.Controls.Add(this.m_InvHidePartPropCheckBox);
            this.m_InventorPanel.Controls.Add(this.m_InvHideCompNamesCheckBox);
            this.m_InventorPanel.Controls.Add(this.m_OptionsLabel);
            resources.ApplyResources(this.m_InventorPanel, "m_InventorPanel");
            this.m_InventorPanel.Name = "m_InventorPanel";
            // 
            // m_InvHidePartPropCheckBox
            // 
            resources.ApplyResources(this.m_InvHidePartPropCheckBox, "m_InvHidePartPropCheckBox");
            this.m_InvHidePartPropCheckBox.Name = "m_InvHidePartPropCheckBox";
            this.m_InvHidePartPropCheckBox.Properties.AutoWidth = true;
            this.m_InvHidePartPropCheckBox.Properties.Caption = resources.GetString("m_InvHidePartPropCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_InvHidePartPropCheckBox, ((bool)(resources.GetObject("m_InvHidePartPropCheckBox.ShowHelp"))));
            // 
            // m_InvHideCompNamesCheckBox
            // 
            resources.ApplyResources(this.m_InvHideCompNamesCheckBox, "m_InvHideCompNamesCheckBox");
            this.m_InvHideCompNamesCheckBox.Name = "m_InvHideCompNamesCheckBox";
            this.m_InvHideCompNamesCheckBox.Properties.AutoWidth = true;
            this.m_InvHideCompNamesCheckBox.Properties.Caption = resources.GetString("m_InvHideCompNamesCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_InvHideCompNamesCheckBox, ((bool)(resources.GetObject("m_InvHideCompNamesCheckBox.ShowHelp"))));
            // 
            // m_OptionsLabel
            // 
            resources.ApplyResources(this.m_OptionsLabel, "m_OptionsLabel");
            this.m_OptionsLabel.Name = "m_OptionsLabel";
            // 
            // m_AutoCADPanel
            // 
            this.m_AutoCADPanel.Controls.Add(this.m_ViewsToShareGroupBox);
            this.m_AutoCADPanel.Controls.Add(this.m_shareObjectPropCheckBox);
            this.m_AutoCADPanel.Controls.Add(this.m_2DViewOnlyCheckBox);
            resources.ApplyResources(this.m_AutoCADPanel, "m_AutoCADPanel");
            this.m_AutoCADPanel.Name = "m_AutoCADPanel";
            this.m_helpProviderDialog.SetShowHelp(this.m_AutoCADPanel, ((bool)(resources.GetObject("m_AutoCADPanel.ShowHelp"))));
            // 
            // m_ViewsToShareGroupBox
            // 
            this.m_ViewsToShareGroupBox.Controls.Add(this.m_allViewRadioButton);
            this.m_ViewsToShareGroupBox.Controls.Add(this.m_curViewRadioButton);
            this.m_ViewsToShareGroupBox.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            resources.ApplyResources(this.m_ViewsToShareGroupBox, "m_ViewsToShareGroupBox");
            this.m_ViewsToShareGroupBox.Name = "m_ViewsToShareGroupBox";
            // 
            // m_allViewRadioButton
            // 
            resources.ApplyResources(this.m_allViewRadioButton, "m_allViewRadioButton");
            this.m_allViewRadioButton.Name = "m_allViewRadioButton";
            this.m_allViewRadioButton.Properties.AutoWidth = true;
            this.m_allViewRadioButton.Properties.Caption = resources.GetString("m_allViewRadioButton.Properties.Caption");
            this.m_allViewRadioButton.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.m_allViewRadioButton.Properties.RadioGroupIndex = 1;
            this.m_helpProviderDialog.SetShowHelp(this.m_allViewRadioButton, ((bool)(resources.GetObject("m_allViewRadioButton.ShowHelp"))));
            this.m_allViewRadioButton.TabStop = false;
            // 
            // m_curViewRadioButton
            // 
            resources.ApplyResources(this.m_curViewRadioButton, "m_curViewRadioButton");
            this.m_curViewRadioButton.Name = "m_curViewRadioButton";
            this.m_curViewRadioButton.Properties.AutoWidth = true;
            this.m_curViewRadioButton.Properties.Caption = resources.GetString("m_curViewRadioButton.Properties.Caption");
            this.m_curViewRadioButton.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.m_curViewRadioButton.Properties.RadioGroupIndex = 1;
            // 
            // m_shareObjectPropCheckBox
            // 
            resources.ApplyResources(this.m_shareObjectPropCheckBox, "m_shareObjectPropCheckBox");
            this.m_shareObjectPropCheckBox.Name = "m_shareObjectPropCheckBox";
            this.m_shareObjectPropCheckBox.Properties.AutoWidth = true;
            this.m_shareObjectPropCheckBox.Properties.Caption = resources.GetString("m_shareObjectPropCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_shareObjectPropCheckBox, ((bool)(resources.GetObject("m_shareObjectPropCheckBox.ShowHelp"))));
            // 
            // m_2DViewOnlyCheckBox
            // 
            resources.ApplyResources(this.m_2DViewOnlyCheckBox, "m_2DViewOnlyCheckBox");
            this.m_2DViewOnlyCheckBox.Name = "m_2DViewOnlyCheckBox";
            this.m_2DViewOnlyCheckBox.Properties.AutoWidth = true;
            this.m_2DViewOnlyCheckBox.Properties.Caption = resources.GetString("m_2DViewOnlyCheckBox.Properties.Caption");
            // 
            // m_DefaultFootPanel
            // 
            this.m_DefaultFootPanel.Controls.Add(this.m_Share);
            this.m_DefaultFootPanel.Controls.Add(this.m_Cancel);
            this.m_DefaultFootPanel.Controls.Add(this.m_HelpLinkLabel);
            resources.ApplyResources(this.m_DefaultFootPanel, "m_DefaultFootPanel");
            this.m_DefaultFootPanel.Name = "m_DefaultFootPanel";
            this.m_helpProviderDialog.SetShowHelp(this.m_DefaultFootPanel, ((bool)(resources.GetObject("m_DefaultFootPanel.ShowHelp"))));
            // 
            // m_NameLabel
            // 
            resources.ApplyResources(this.m_NameLabel, "m_NameLabel");
            this.m_NameLabel.Name = "m_NameLabel";
            // 
            // m_AutoCADFootPanel
            // 
            this.m_AutoCADFootPanel.Controls.Add(this.m_Share1);
            this.m_AutoCADFootPanel.Controls.Add(this.m_Cancel1);
            this.m_AutoCADFootPanel.Controls.Add(this.m_HelpButton);
            resources.ApplyResources(this.m_AutoCADFootPanel, "m_AutoCADFootPanel");
            this.m_AutoCADFootPanel.Name = "m_AutoCADFootPanel";
            this.m_helpProviderDialog.SetShowHelp(this.m_AutoCADFootPanel, ((bool)(resources.GetObject("m_AutoCADFootPanel.ShowHelp"))));
            // 
            // m_Share1
            // 
            resources.ApplyResources(this.m_Share1, "m_Share1");
            this.m_Share1.Name = "m_Share1";
            this.m_helpProviderDialog.SetShowHelp(this.m_Share1, ((bool)(resources.GetObject("m_Share1.ShowHelp"))));
            this.m_Share1.Click += new System.EventHandler(this.m_Share_Click);
            // 
            // m_Cancel1
            // 
            resources.ApplyResources(this.m_Cancel1, "m_Cancel1");
            this.m_Cancel1.Name = "m_Cancel1";
            this.m_helpProviderDialog.SetShowHelp(this.m_Cancel1, ((bool)(resources.GetObject("m_Cancel1.ShowHelp"))));
            // 
            // m_HelpButton
            // 
            this.m_HelpButton.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.m_HelpButton, "m_HelpButton");
            this.m_HelpButton.Name = "m_HelpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_HelpButton, ((bool)(resources.GetObject("m_HelpButton.ShowHelp"))));
            this.m_HelpButton.Click += new System.EventHandler(this.m_HelpButton_Click);
            // 
            // ShareViewDialog
            // 
            this.AcceptButton = this.m_Share;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_Cancel;
            this.Controls.Add(this.m_AutoCADFootPanel);
            this.Controls.Add(this.m_NameLabel);
            this.Controls.Add(this.m_ViewNameTextBox);
            this.Controls.Add(this.m_ShareViewLabel);
            this.Controls.Add(this.m_AutoCADPanel);
            this.Controls.Add(this.m_InventorPanel);
            this.Controls.Add(this.m_DefaultFootPanel);
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.HelpKeyword = "ABOUTDESIGNSHARE";
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "ShareViewDialog";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.ShareViewDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_ViewNameTextBox.Properties)).EndInit();
            this.m_InventorPanel.ResumeLayout(false);
            this.m_InventorPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_InvHidePartPropCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_InvHideCompNamesCheckBox.Properties)).EndInit();
            this.m_AutoCADPanel.ResumeLayout(false);
            this.m_AutoCADPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ViewsToShareGroupBox)).EndInit();
            this.m_ViewsToShareGroupBox.ResumeLayout(false);
            this.m_ViewsToShareGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_allViewRadioButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_curViewRadioButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_shareObjectPropCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_2DViewOnlyCheckBox.Properties)).EndInit();
            this.m_DefaultFootPanel.ResumeLayout(false);
            this.m_DefaultFootPanel.PerformLayout();
            this.m_AutoCADFootPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Returns true at once when the text equals the version name. Otherwise it rejects the
        /// name for the first rule it breaks: empty, too long, or an illegal file-name character.
        /// The branches exclude each other, so at most one reason is ever collected.
        /// </summary>
        private bool ValidateFileName()
        {
            bool valid = true;
            if (this.m_ViewNameTextBox.Text == m_viewModel.SelectedFileVersion.Name)
            {
                // If the name is unchanged, leave it without validation.
                return valid;
            }

            ArrayList objList = new ArrayList();

            if (this.m_ViewNameTextBox.Text.Length <= 0)
            {
                string msg = string.Format(Resource.ShareViewNoViewName, this.m_ViewNameTextBox.Text);
                objList.Add(new RestrictionReasonPair(this.m_ViewNameTextBox.Text, msg));
                valid = false;
            }
            else if (this.m_ViewNameTextBox.Text.Length >= 255)
            {
                // Names of 255 characters or more fail, so 254 is the longest name accepted.
                string msg = string.Format(Resource.ShareViewViewNameTooLong, this.m_ViewNameTextBox.Text);
                objList.Add(new RestrictionReasonPair(this.m_ViewNameTextBox.Text, msg));
                valid = false;
            }
            else
            {
                // The invalid set comes from the platform and includes path separators, so a name
                // like "a/b" is rejected.
                char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
                if (this.m_ViewNameTextBox.Text.IndexOfAny(invalidFileNameChars) != -1)
                {
                    string msg = string.Format(Resource.ShareViewNameContainsIllegalChar, this.m_ViewNameTextBox.Text);
                    objList.Add(new RestrictionReasonPair(this.m_ViewNameTextBox.Text, msg));
                    valid = false;
                }
            }

            if (!valid)
            {
                // The restrictions dialog is modal and is disposed when it closes. After that the
                // method returns false and the share dialog stays open for editing.
                using (RestrictionsDialog objRestrictionDialog = new RestrictionsDialog(objList))
                {
                    objRestrictionDialog.ItemsDisplay = (objList.Count > 1);
                    objRestrictionDialog.SetMessagesExplicit(Resource.ShareViewInvalidNameRestrictionTitle, string.Format(Resource.ShareViewInvalidNameInfoTxt, this.m_ViewNameTextBox.Text), string.Empty, string.Empty);
                    objRestrictionDialog.ShowDialog();
                }
            }
            return valid;
        }
        #endregion UI
        #region Events
        private void ShareViewDialog_Load(object sender, EventArgs e)
        {
            // The extension is dropped for display, so "Bracket.ipt" shows as "Bracket".
            this.m_ViewNameTextBox.Text = System.IO.Path.GetFileNameWithoutExtension(this.m_viewModel.SelectedFileVersion.Name);

            UpdateUIAccordingToOptionMode();
            m_HelpLinkLabel.Appearance.LinkColor = SkinUtils.ThemeState.HyperLinkColor;
            m_HelpLinkLabel.AppearanceHovered.ForeColor = SkinUtils.ThemeState.HyperLinkColor;
            m_HelpLinkLabel.AppearancePressed.ForeColor = SkinUtils.ThemeState.HyperLinkColor;
        }

        private void UpdateUIAccordingToOptionMode()
        {
            // Everything is hidden first, so each case only needs to show its own panels.
            ClearUI();
            switch (m_viewModel.DetermineOptionCategory())
            {
                case ShareViewsOptionMode.ImmediatelyShare:
                {
                    m_DefaultFootPanel.Show();
                    break;
                }

                case ShareViewsOptionMode.InventorOptions:
                {
                    m_InventorPanel.Show();
                    m_DefaultFootPanel.Show();
                    break;
                }

                case ShareViewsOptionMode.AutoCADOptions:
                {
                    m_AutoCADPanel.Show();
                    m_AutoCADFootPanel.Show();
                    // The AutoCAD footer has its own buttons, so Enter and Esc are rebound to
                    // them. In the other modes the defaults from InitializeComponent stay in
                    // place.
                    AcceptButton = m_Share1;
                    CancelButton = m_Cancel1;
                    break;
                }

                // Any other mode gets the same layout as ImmediatelyShare.
                default:
                {
                    m_DefaultFootPanel.Show();
                    break;
                }
            }
        }

        private void ClearUI()
        {
            m_InventorPanel.Hide();
            m_AutoCADPanel.Hide();
            m_AutoCADFootPanel.Hide();
            m_DefaultFootPanel.Hide();
        }

        private void m_Share_Click(object sender, EventArgs e)
        {
            // On failure DialogResult is left unset, so the form does not close.
            if (ValidateFileName())
            {
                // The name is stored before closing so that callers can read ViewName after
                // ShowDialog returns.
                m_shareViewName = this.m_ViewNameTextBox.Text;
                this.SaveShareViewOptions();
                // Setting DialogResult closes the modal form only after this handler returns, so
                // the attribute call below still runs.
                DialogResult = System.Windows.Forms.DialogResult.OK;

                m_viewModel.CIPAddAttributes("ShareClick", bool.TrueString);
            }
        }
        #endregion Events
        #region Logic
        private void SaveShareViewOptions()
        {
            // Only InventorOptions mode fills this dictionary and hands it to the view model. The
            // other modes save nothing.
            Dictionary<string, object> optionActions = new Dictionary<string, object>();
            switch (m_viewModel.DetermineOptionCategory())
            {
                case ShareViewsOptionMode.ImmediatelyShare:
                {
                    break;
                }

                case ShareViewsOptionMode.InventorOptions:
                {
                    optionActions.Add("set_HidePartProperties", m_InvHidePartPropCheckBox.Checked);
                    optionActions.Add("set_HideComponentNames", m_InvHideCompNamesCheckBox.Checked);
                    m_viewModel.SaveActiveOptions(optionActions);
                    break;
                }

                case ShareViewsOptionMode.AutoCADOptions:
                {
                    break;
                }

                default:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns an empty string until a Share click passes validation.
        /// </summary>
        public string ViewName
        {
            get { return m_shareViewName; }
        }

        #endregion Logic
        /// <summary>
        /// Shows help and reports the click under the same attribute key as m_HelpButton_Click.
        /// </summary>
        private void m_HelpLinkLabel_LinkClicked(object sender, HyperlinkClickEventArgs e)
        {
            ShowHelp();
            m_viewModel.CIPAddAttributes("HelpLinkClicked", bool.TrueString);
        }

        private DevExpress.XtraEditors.LabelControl m_ShareViewLabel;
        private DevExpress.XtraEditors.SimpleButton m_Share;
        private DevExpress.XtraEditors.SimpleButton m_Cancel;
        private DevExpress.XtraEditors.TextEdit m_ViewNameTextBox;
        private DevExpress.XtraEditors.HyperlinkLabelControl m_HelpLinkLabel;
        private Connectivity.Explorer.Document.ViewModel.ShareView m_viewModel;
        private System.Windows.Forms.Panel m_InventorPanel;
        private System.Windows.Forms.Panel m_DefaultFootPanel;
        private DevExpress.XtraEditors.LabelControl m_NameLabel;
        private string m_shareViewName = string.Empty;
        private DevExpress.XtraEditors.CheckEdit m_InvHidePartPropCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_InvHideCompNamesCheckBox;
        private DevExpress.XtraEditors.LabelControl m_OptionsLabel;
        private System.Windows.Forms.Panel m_AutoCADPanel;
        private DevExpress.XtraEditors.CheckEdit m_shareObjectPropCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_2DViewOnlyCheckBox;
        private DevExpress.XtraEditors.GroupControl m_ViewsToShareGroupBox;
        private DevExpress.XtraEditors.CheckEdit m_allViewRadioButton;
        private DevExpress.XtraEditors.CheckEdit m_curViewRadioButton;
        private System.Windows.Forms.Panel m_AutoCADFootPanel;
        private DevExpress.XtraEditors.SimpleButton m_Share1;
        private DevExpress.XtraEditors.SimpleButton m_Cancel1;
        private DevExpress.XtraEditors.SimpleButton m_HelpButton;

        /// <summary>
        /// This is the AutoCAD footer's help button. It behaves exactly like the hyperlink handler.
        /// </summary>
        private void m_HelpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
            m_viewModel.CIPAddAttributes("HelpLinkClicked", bool.TrueString);
        }
    }
}
