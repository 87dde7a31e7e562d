/*
 * A wizard page where the user picks which file versions a purge should remove: keep the latest N
 * versions, keep versions newer than a chosen number of days, and exclude versions whose comment
 * matches some text. The page reads its starting values from the wizard's Purge data model when it
 * loads, and writes them back whenever the user moves forward or back. Check boxes turn their
 * editors on and off, and they decide whether Next is enabled. Pressing Next validates the
 * numbers, saves the rules, asks the model for purge restrictions, and moves on only if the model
 * reports that some versions would be purged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Autodesk.Connectivity.WebServices;
using Connectivity.Common;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Explorer.Document.ViewModel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;

namespace Connectivity.Explorer.Document
{
    public class PurgeWizardVersionSelection : UserControl, ThemedWizardDialog.IPage
    {
        private System.ComponentModel.Container components = null;
        private DevExpress.XtraEditors.LabelControl label1;
        private DevExpress.XtraEditors.LabelControl label4;
        private ExtendedErrorProvider m_errorProvider;
        private ThemedWizardDialog m_wizard;
        private Purge m_viewModel;
        private System.Drawing.Font m_boldFont;
        private DevExpress.XtraEditors.GroupControl m_panelControl;
        private DevExpress.XtraEditors.CheckEdit m_purgeUnControlledCheckBox;
        private Panel m_panel;
        private DevExpress.XtraEditors.SpinEdit m_exceptLatestUpDown;
        private DevExpress.XtraEditors.ComboBoxEdit m_olderThanComboBox;
        private DevExpress.XtraEditors.LabelControl label3;
        private DevExpress.XtraEditors.TextEdit m_excludeCommentsTextBox;
        private DevExpress.XtraEditors.CheckEdit m_excludeCommentsCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_olderThanCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_exceptLatestCheckBox;
        private LabelControl label2;
        private int m_maxDateTimeSpan;              // In days.

        #region .ctor

        /// <summary>
        /// Runs the designer setup through this() first, then keeps the wizard and its data model.
        /// If DataModel is not a Purge, m_viewModel stays null and the model read/write helpers
        /// return early.
        /// </summary>
        public PurgeWizardVersionSelection(ThemedWizardDialog wizard)
            : this()
        {
            m_wizard = wizard;
            m_viewModel = wizard.DataModel as Purge;
        }

        /// <summary>
        /// Starts as true and is only set from the server's capabilities in the Load handler, so
        /// the earlier constructor and designer code always see true.
        /// </summary>
        private bool m_isVaultBase = true;
        public PurgeWizardVersionSelection()
        {
            InitializeComponent();

            m_errorProvider = new ExtendedErrorProvider();

            System.Drawing.Font iconTitleFont = SystemFonts.IconTitleFont;
            m_boldFont = FontUtils.CreateDerivativeFont(iconTitleFont, iconTitleFont.Style | System.Drawing.FontStyle.Bold);
            label1.Font = m_boldFont;

            // The upper bound, in days, for the "older than" value: the span from the smallest SQL
            // Server datetime up to now, so a cutoff date computed from it never falls before that
            // minimum.
            m_maxDateTimeSpan = (DateTime.UtcNow - System.Data.SqlTypes.SqlDateTime.MinValue.Value.ToUniversalTime()).Days;

            // This runs after InitializeComponent, so it replaces the designer's limit of 99. The
            // "except latest" count then has only the lower limit of 1.
            m_exceptLatestUpDown.Properties.MaxValue = Int32.MaxValue;
        }

        #endregion

        /// <summary>
        /// Disposes the designer container and the error provider created in the constructor, both
        /// only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (m_errorProvider != null)
                {
                    m_errorProvider.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PurgeWizardVersionSelection));
            this.label1 = new DevExpress.XtraEditors.LabelControl();
            this.label4 = new DevExpress.XtraEditors.LabelControl();
            this.m_panelControl = new DevExpress.XtraEditors.GroupControl();
            this.m_panel = new System.Windows.Forms.Panel();
            this.m_exceptLatestUpDown = new DevExpress.XtraEditors.SpinEdit();
            this.m_olderThanComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.label3 = new DevExpress.XtraEditors.LabelControl();
            this.m_excludeCommentsTextBox = new DevExpress.XtraEditors.TextEdit();
            this.m_excludeCommentsCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_olderThanCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_exceptLatestCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.label2 = new DevExpress.XtraEditors.LabelControl();
            this.m_purgeUnControlledCheckBox = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.m_panelControl)).BeginInit();
            this.m_panelControl.SuspendLayout();
            this.m_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_exceptLatestUpDown.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_olderThanComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_excludeCommentsTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_excludeCommentsCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_olderThanCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_exceptLatestCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_purgeUnControlledCheckBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // m_panelControl
            // 
            resources.ApplyResources(this.m_panelControl, "m_panelControl");
            this.m_panelControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_panelControl.Appearance.Options.UseBackColor = true;
            this.m_panelControl.Controls.Add(this.m_panel);
            this.m_panelControl.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.m_panelControl.Name = "m_panelControl";
            // 
            // m_panel
            // 
            this.m_panel.Controls.Add(this.m_exceptLatestUpDown);
            this.m_panel.Controls.Add(this.m_olderThanComboBox);
            this.m_panel.Controls.Add(this.label3);
            this.m_panel.Controls.Add(this.m_excludeCommentsTextBox);
            this.m_panel.Controls.Add(this.m_excludeCommentsCheckBox);
            this.m_panel.Controls.Add(this.m_olderThanCheckBox);
            this.m_panel.Controls.Add(this.m_exceptLatestCheckBox);
            this.m_panel.Controls.Add(this.label2);
            resources.ApplyResources(this.m_panel, "m_panel");
            this.m_panel.Name = "m_panel";
            // 
            // m_exceptLatestUpDown
            // 
            resources.ApplyResources(this.m_exceptLatestUpDown, "m_exceptLatestUpDown");
            this.m_exceptLatestUpDown.Name = "m_exceptLatestUpDown";
            this.m_exceptLatestUpDown.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.m_exceptLatestUpDown.Properties.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_exceptLatestUpDown.Properties.IsFloatValue = false;
            this.m_exceptLatestUpDown.Properties.MaskSettings.Set("mask", "N00");
            this.m_exceptLatestUpDown.Properties.MaxValue = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.m_exceptLatestUpDown.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // m_olderThanComboBox
            // 
            resources.ApplyResources(this.m_olderThanComboBox, "m_olderThanComboBox");
            this.m_olderThanComboBox.Name = "m_olderThanComboBox";
            this.m_olderThanComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_olderThanComboBox.Properties.Buttons"))))});
            this.m_olderThanComboBox.Properties.Items.AddRange(new object[] {
            resources.GetString("m_olderThanComboBox.Properties.Items"),
            resources.GetString("m_olderThanComboBox.Properties.Items1"),
            resources.GetString("m_olderThanComboBox.Properties.Items2"),
            resources.GetString("m_olderThanComboBox.Properties.Items3"),
            resources.GetString("m_olderThanComboBox.Properties.Items4"),
            resources.GetString("m_olderThanComboBox.Properties.Items5"),
            resources.GetString("m_olderThanComboBox.Properties.Items6"),
            resources.GetString("m_olderThanComboBox.Properties.Items7"),
            resources.GetString("m_olderThanComboBox.Properties.Items8"),
            resources.GetString("m_olderThanComboBox.Properties.Items9"),
            resources.GetString("m_olderThanComboBox.Properties.Items10")});
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.AutoEllipsis = true;
            this.label3.Name = "label3";
            // 
            // m_excludeCommentsTextBox
            // 
            resources.ApplyResources(this.m_excludeCommentsTextBox, "m_excludeCommentsTextBox");
            this.m_excludeCommentsTextBox.Name = "m_excludeCommentsTextBox";
            // 
            // m_excludeCommentsCheckBox
            // 
            resources.ApplyResources(this.m_excludeCommentsCheckBox, "m_excludeCommentsCheckBox");
            this.m_excludeCommentsCheckBox.Name = "m_excludeCommentsCheckBox";
            this.m_excludeCommentsCheckBox.Properties.AutoWidth = true;
            this.m_excludeCommentsCheckBox.Properties.Caption = resources.GetString("m_excludeCommentsCheckBox.Properties.Caption");
            // 
            // m_olderThanCheckBox
            // 
            resources.ApplyResources(this.m_olderThanCheckBox, "m_olderThanCheckBox");
            this.m_olderThanCheckBox.Name = "m_olderThanCheckBox";
            this.m_olderThanCheckBox.Properties.AutoWidth = true;
            this.m_olderThanCheckBox.Properties.Caption = resources.GetString("m_olderThanCheckBox.Properties.Caption");
            // 
            // m_exceptLatestCheckBox
            // 
            resources.ApplyResources(this.m_exceptLatestCheckBox, "m_exceptLatestCheckBox");
            this.m_exceptLatestCheckBox.Name = "m_exceptLatestCheckBox";
            this.m_exceptLatestCheckBox.Properties.AutoWidth = true;
            this.m_exceptLatestCheckBox.Properties.Caption = resources.GetString("m_exceptLatestCheckBox.Properties.Caption");
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_purgeUnControlledCheckBox
            // 
            resources.ApplyResources(this.m_purgeUnControlledCheckBox, "m_purgeUnControlledCheckBox");
            this.m_purgeUnControlledCheckBox.Name = "m_purgeUnControlledCheckBox";
            this.m_purgeUnControlledCheckBox.Properties.AutoWidth = true;
            this.m_purgeUnControlledCheckBox.Properties.Caption = resources.GetString("m_purgeUnControlledCheckBox.Properties.Caption");
            // 
            // PurgeWizardVersionSelection
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_purgeUnControlledCheckBox);
            this.Controls.Add(this.m_panelControl);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Name = "PurgeWizardVersionSelection";
            this.Load += new System.EventHandler(this.PurgeWizardVersionSelection_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_panelControl)).EndInit();
            this.m_panelControl.ResumeLayout(false);
            this.m_panel.ResumeLayout(false);
            this.m_panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_exceptLatestUpDown.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_olderThanComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_excludeCommentsTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_excludeCommentsCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_olderThanCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_exceptLatestCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_purgeUnControlledCheckBox.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region IPage

        public bool OnNextButtonPressed(ThemedWizardDialog workFlow)
        {
            // When the panel is active (always on clients without "Revisions", or when the
            // uncontrolled check box is ticked), both numbers must be valid before anything is
            // saved.
            bool isAllChecked = m_isVaultBase || m_purgeUnControlledCheckBox.Checked;
            // Validate fields.
            if (isAllChecked)
            {
                // A minimum of 1 with a maximum of -1 means "at least one version, no upper
                // bound"; the days value runs from 0 to m_maxDateTimeSpan. The && skips the second
                // check, and its error icon, once the first one fails.
                bool valid =
                    ValidateValue(m_exceptLatestUpDown, m_exceptLatestCheckBox.Checked, m_exceptLatestUpDown.Text, 1, -1) &&
                    ValidateValue(m_olderThanComboBox, m_olderThanCheckBox.Checked, m_olderThanComboBox.Text, 0, m_maxDateTimeSpan);

                if (!valid)
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.invalidValue, Resource.invalidValueError);
                    return false;
                }
            }

            // The rules must reach the model before the restriction query, because the query and
            // AnyVersionsToPurge both work from the saved criteria.
            UpdateVersionSelectionRulesInDataModel();

            bool ret = QueryPurgeRestrictionsAndUpdateDataModel();
            if (!ret)
            {
                return false;
            }

            if (!m_viewModel.AnyVersionsToPurge())
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.purgeNothingToPurgeMsg, Resource.purgeNothingToPurgeTitle);
                return false;
            }

            return true;
        }

        public bool OnBackButtonPressed(ThemedWizardDialog workFlow)
        {
            // Saves the current rules without validating them, so the entered values are still
            // there when the user returns to this page.
            UpdateVersionSelectionRulesInDataModel();

            return true;
        }

        /// <summary>
        /// Returns false when there is no Purge model. Otherwise it returns whatever the model's
        /// restriction update reports, and Next stops on false.
        /// </summary>
        bool QueryPurgeRestrictionsAndUpdateDataModel()
        {
            if (m_viewModel == null)
            {
                return false;
            }

            return m_viewModel.UpdateFilePurgeRestrictions();
        }

        void UpdateVersionSelectionRulesInDataModel()
        {
            if (m_viewModel == null)
            {
                return;
            }

            SelectionCriterion criteria = m_viewModel.SelectionCriterion;
            criteria.PurgeUnControlledVersionToggle = m_purgeUnControlledCheckBox.Checked;
            criteria.VersionsExceptLatestToggle = m_exceptLatestCheckBox.Checked;
            criteria.VersionsExceptLatestValue = Decimal.ToInt32(m_exceptLatestUpDown.Value);
            criteria.VersionsOlderThanToggle = m_olderThanCheckBox.Checked;
            var value = 0;

            // If the combo text is not a whole number, VersionsOlderThanValue keeps its previous
            // value instead of being set to 0.
            if (Int32.TryParse(m_olderThanComboBox.Text, out value))
            {
                criteria.VersionsOlderThanValue = value;
            }

            criteria.VersionsWithCommentLikeToggle = m_excludeCommentsCheckBox.Checked;
            // Trimmed so that leading and trailing spaces typed by the user are not part of the
            // comment match.
            criteria.VersionsWithCommentLikeValue = m_excludeCommentsTextBox.Text.Trim();
        }

        /// <summary>
        /// With the panel active, Next needs at least one of "except latest" or "older than"
        /// ticked; the comment filter alone does not enable it. With the panel inactive, Next is
        /// always enabled.
        /// </summary>
        private void ResetNextButtonState()
        {
            bool isAllChecked = m_isVaultBase || m_purgeUnControlledCheckBox.Checked;
            if (isAllChecked)
            {
                m_wizard.NextButtonStyle.Enabled = m_exceptLatestCheckBox.Checked || m_olderThanCheckBox.Checked;
                return;
            }
            m_wizard.NextButtonStyle.Enabled = true;
        }

        private void RefreshPanel()
        {
            if (m_viewModel == null)
            {
                return;
            }

            // The values are assigned before the handlers below are attached, so filling the
            // controls here does not run validation or change the Next button.
            SelectionCriterion criteria = m_viewModel.SelectionCriterion;
            m_purgeUnControlledCheckBox.Checked = criteria.PurgeUnControlledVersionToggle;
            m_exceptLatestCheckBox.Checked = criteria.VersionsExceptLatestToggle;
            m_exceptLatestUpDown.Value = criteria.VersionsExceptLatestValue;
            m_olderThanCheckBox.Checked = criteria.VersionsOlderThanToggle;
            m_olderThanComboBox.Text = criteria.VersionsOlderThanValue.ToString();
            m_excludeCommentsCheckBox.Checked = criteria.VersionsWithCommentLikeToggle;
            m_excludeCommentsTextBox.Text = criteria.VersionsWithCommentLikeValue;

            m_purgeUnControlledCheckBox.CheckedChanged += new EventHandler(m_purgeUnControlledCheckBox_CheckedChanged);
            m_exceptLatestCheckBox.CheckedChanged += new EventHandler(m_exceptLatestCheckBox_CheckedChanged);
            m_olderThanCheckBox.CheckedChanged += new EventHandler(m_olderThanCheckBox_CheckedChanged);
            m_excludeCommentsCheckBox.CheckedChanged += new EventHandler(m_excludeCommentsCheckBox_CheckedChanged);
            m_olderThanComboBox.TextChanged += new EventHandler(m_olderThanComboBox_TextChanged);
            m_exceptLatestUpDown.ValueChanged += new EventHandler(m_exceptLatestUpDown_ValueChanged);
            m_exceptLatestUpDown.KeyUp += new KeyEventHandler(m_exceptLatestUpDown_KeyUp);
            m_exceptLatestUpDown.MouseUp += new MouseEventHandler(m_exceptLatestUpDown_MouseUp);
            // Setting Checked raises no event if the value is already true, so the handler is also
            // called directly below. That way the panel's enabled state is applied either way.
            if (m_isVaultBase)
            {
                m_purgeUnControlledCheckBox.Checked = true;
            }
            m_purgeUnControlledCheckBox_CheckedChanged(this, EventArgs.Empty);

            // Caution: Order of setting text, enable state and so on matters. 
            // Always first set the states e.g. buttons from the checkbox states  

            OnCheckboxChanged();
            ResetNextButtonState();
        }

        /// <summary>
        /// An editor is synced only while its own check box is enabled. When the uncontrolled
        /// handler has disabled the whole panel, the editors stay disabled whatever their check
        /// boxes say.
        /// </summary>
        private void OnCheckboxChanged()
        {
            if (m_exceptLatestCheckBox.Enabled)
            {
                m_exceptLatestUpDown.Enabled = m_exceptLatestCheckBox.Checked;
            }

            if (m_olderThanCheckBox.Enabled)
            {
                m_olderThanComboBox.Enabled = m_olderThanCheckBox.Checked;
            }

            if (m_excludeCommentsCheckBox.Enabled)
            {
                m_excludeCommentsTextBox.Enabled = m_excludeCommentsCheckBox.Checked;
            }
        }

        /// <summary>
        /// The error is cleared before the hint is set again. Under BlinkIfDifferentError, the icon
        /// can then blink even when the same message is shown twice in a row.
        /// </summary>
        private void DisplayErrorInf(Control control, string errorHint)
        {
            m_errorProvider.SetError(control, null);
            m_errorProvider.SetIconAlignment(control, ErrorIconAlignment.MiddleRight);
            m_errorProvider.SetIconPadding(control, 2);
            m_errorProvider.BlinkRate = 250;
            m_errorProvider.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
            m_errorProvider.SetError(control, errorHint);
        }

        /// <summary>
        /// An unchecked option always passes and has its error cleared. For a checked one the text
        /// must parse as an int within [minimumValue, maximumValue], and a maximum of -1 means no
        /// upper bound. For example, "0" fails the "except latest" check because of its minimum of
        /// 1, and "abc" fails any check because it does not parse.
        /// </summary>
        private bool ValidateValue(Control control, bool isChecked, string testText, int minimumValue, int maximumValue)
        {
            try
            {
                var value = 0;
                var isInt = int.TryParse(testText, out value);
                // Computed even when parsing fails; value is then 0, so only !isInt decides the
                // result.
                var tooBig = maximumValue != -1 && value > maximumValue;

                if (isChecked)
                {
                    if (!isInt || value < minimumValue || tooBig)
                    {
                        DisplayErrorInf(control, Resource.invalidValue);
                        return false;
                    }
                }

                m_errorProvider.SetError(control, null);

                return true;
            }
            catch
            {
                DisplayErrorInf(control, Resource.invalidValue);
                return false;
            }
        }
        #endregion IPage

        #region implementaion details

        /// <summary>
        /// Clients without the "Revisions" capability get no uncontrolled toggle: it is hidden and
        /// the group box moves up into its place. RefreshPanel later sets the hidden box to
        /// checked, which keeps the panel enabled.
        /// </summary>
        private void ResetUIByClient()
        {
            if (m_isVaultBase)
            {
                m_purgeUnControlledCheckBox.Checked = false;
                m_purgeUnControlledCheckBox.Visible = false;
                m_panelControl.Location = m_purgeUnControlledCheckBox.Location;
                m_panelControl.BorderStyle = BorderStyles.NoBorder;
            }
        }
        #endregion

        private void PurgeWizardVersionSelection_Load(object sender, EventArgs e)
        {
            m_wizard.BackButtonStyle.Enabled = true;
            m_wizard.NextButtonStyle.Text = Resource.simpleWizardNextButtonNext;
            // Must run before ResetUIByClient and RefreshPanel, which both branch on
            // m_isVaultBase.
            m_isVaultBase = !ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions");
            this.ResetUIByClient();
            RefreshPanel();
        }

        private void m_purgeUnControlledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Every child control of the inner panel follows the uncontrolled toggle;
            // OnCheckboxChanged then narrows the editors down to their own check boxes.
            var controls = m_panel.Controls;
            foreach (Control control in controls)
            {
                control.Enabled = m_purgeUnControlledCheckBox.Checked;
            }

            m_panel.Enabled = m_purgeUnControlledCheckBox.Checked;
            m_panelControl.Enabled = m_purgeUnControlledCheckBox.Checked;
            // Caution: Order of setting text, enable state and so on matters. 
            // Always first set the states e.g. buttons from the checkbox states  
            OnCheckboxChanged();
            ResetNextButtonState();
        }

        private void m_exceptLatestCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            m_exceptLatestUpDown.Enabled = m_exceptLatestCheckBox.Checked;
            ResetNextButtonState();
            // Validating at once shows or clears the error icon as soon as the option is turned on
            // or off, before Next is pressed.
            ValidateValue(m_exceptLatestUpDown, m_exceptLatestCheckBox.Checked, m_exceptLatestUpDown.Text, 1, -1);
        }

        private void m_olderThanCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            m_olderThanComboBox.Enabled = m_olderThanCheckBox.Checked;
            ResetNextButtonState();
            ValidateValue(m_olderThanComboBox, m_olderThanCheckBox.Checked, m_olderThanComboBox.Text, 0, m_maxDateTimeSpan);
        }

        private void m_excludeCommentsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            m_excludeCommentsTextBox.Enabled = m_excludeCommentsCheckBox.Checked;
            ResetNextButtonState();
        }

        /// <summary>
        /// Validates on every text change; the value itself is only copied into the model when the
        /// user moves forward or back.
        /// </summary>
        private void m_olderThanComboBox_TextChanged(object sender, EventArgs e)
        {
            ValidateValue(m_olderThanComboBox, m_olderThanCheckBox.Checked, m_olderThanComboBox.Text, 0, m_maxDateTimeSpan);
        }

        /// <summary>
        /// Key, mouse and value events all validate the same way, so typing, clicking the spin
        /// buttons and programmatic changes each refresh the error icon.
        /// </summary>
        private void m_exceptLatestUpDown_KeyUp(object sender, KeyEventArgs e)
        {
            ValidateValue(m_exceptLatestUpDown, m_exceptLatestCheckBox.Checked, m_exceptLatestUpDown.Text, 1, -1);
        }

        private void m_exceptLatestUpDown_MouseUp(object sender, MouseEventArgs e)
        {
            ValidateValue(m_exceptLatestUpDown, m_exceptLatestCheckBox.Checked, m_exceptLatestUpDown.Text, 1, -1);
        }

        private void m_exceptLatestUpDown_ValueChanged(object sender, EventArgs e)
        {
            ValidateValue(m_exceptLatestUpDown, m_exceptLatestCheckBox.Checked, m_exceptLatestUpDown.Text, 1, -1);
        }
    }
}
