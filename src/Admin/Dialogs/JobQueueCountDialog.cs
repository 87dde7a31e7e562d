/*
 * A modal dialog that edits the job queue's maximum display count held in JobQueueOptionsCache.
 * The constructor loads the cached value into a spin editor. On OK, the dialog runs the same range
 * check as the editor's Validating handler and writes the value back only when it lies between
 * 1000 and 100000. Any edit clears a shown error, and Cancel closes without writing.
 */
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms;
using DevExpress.XtraEditors;

namespace Connectivity.Explorer.Document.Admin.Dialogs
{
    public class JobQueueCountDialog : Connectivity.Explorer.Framework.XtraExplorerDialog
    {
        /// <summary>
        /// These are inclusive bounds checked by m_maxCount_Validating: 1000 and 100000 are
        /// accepted, while 999 and 100001 are rejected.
        /// </summary>
        private const int MaxAllowedJobCount = 100000;
        private const int MinAllowedJobCount = 1000;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel m_buttonsPanel;
        private DevExpress.XtraEditors.SimpleButton m_helpButton;
        private DevExpress.XtraEditors.SimpleButton m_cancelButton;
        private DevExpress.XtraEditors.SimpleButton m_okButton;
        private System.Windows.Forms.ErrorProvider m_errorProvider;
        private System.Windows.Forms.Panel m_instructionPanel;
        private System.Windows.Forms.Label m_instructionLabel;
        private System.Windows.Forms.Panel m_maxCountPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel m_maxCountValuePanel;
        private DevExpress.XtraEditors.SpinEdit m_maxCount;

        public JobQueueCountDialog()
        {
            InitializeComponent();
            // These lines replace the designer's limits with the whole int range, so the 1000 to
            // 100000 rule is enforced by m_maxCount_Validating rather than by the editor's limits.
            m_maxCount.Properties.MinValue = int.MinValue;
            m_maxCount.Properties.MaxValue = int.MaxValue;
            m_maxCount.Text = JobQueueOptionsCache.Instance.JobQueueMaximumDisplay.ToString();
            Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
        }

        private void m_helpButton_Click(object sender, System.EventArgs e)
        {
            ShowHelp();
        }

        private void m_okButton_Click(object sender, System.EventArgs e)
        {
            // The OK button carries DialogResult.OK. Resetting it to None keeps the dialog open
            // while the error provider holds a message. The value is checked here as well, since
            // the click may come before the editor's Validating.
            m_maxCount_Validating(m_maxCount, new System.ComponentModel.CancelEventArgs());
            if (m_errorProvider.GetError(m_maxCount).Length > 0)
            {
                DialogResult = DialogResult.None;
                return;
            }

            // This line is reached only when validation left no error; the editor's decimal value
            // is converted to int before it is cached.
            JobQueueOptionsCache.Instance.UpdateJobQueueMaximumDisplay(System.Convert.ToInt32(m_maxCount.Value));
        }

        private void m_maxCount_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            // Any edit removes the previous error, so the next Validating call or OK click decides
            // afresh.
            m_errorProvider.Clear();
        }

        private void m_maxCount_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int maxCountValue = System.Convert.ToInt32(m_maxCount.Value);

            // For example, 500 sets the error and 5000 clears it by setting an empty message, and
            // the OK handler checks only whether that text is empty.
            if (maxCountValue < MinAllowedJobCount || maxCountValue > MaxAllowedJobCount)
            {
                m_errorProvider.SetError(m_maxCount, Resource.invalidJobQueueMaxCount);
                return;
            }

            m_errorProvider.SetError(m_maxCount, string.Empty);
        }

        protected override void XtraCommonDialog_Load(object sender, System.EventArgs e)
        {
            base.XtraCommonDialog_Load(sender, e);
            m_maxCount.Font = Connectivity.Common.SystemFonts.IconTitleFont;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobQueueCountDialog));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            m_buttonsPanel = new System.Windows.Forms.Panel();
            m_okButton = new DevExpress.XtraEditors.SimpleButton();
            m_cancelButton = new DevExpress.XtraEditors.SimpleButton();
            m_helpButton = new DevExpress.XtraEditors.SimpleButton();
            m_instructionPanel = new System.Windows.Forms.Panel();
            m_instructionLabel = new System.Windows.Forms.Label();
            m_maxCountPanel = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            m_maxCountValuePanel = new System.Windows.Forms.Panel();
            m_maxCount = new DevExpress.XtraEditors.SpinEdit();
            m_errorProvider = new System.Windows.Forms.ErrorProvider(components);
            tableLayoutPanel1.SuspendLayout();
            m_buttonsPanel.SuspendLayout();
            m_instructionPanel.SuspendLayout();
            m_maxCountPanel.SuspendLayout();
            m_maxCountValuePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)m_maxCount.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)m_errorProvider).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(m_buttonsPanel, 0, 2);
            tableLayoutPanel1.Controls.Add(m_instructionPanel, 0, 1);
            tableLayoutPanel1.Controls.Add(m_maxCountPanel, 0, 0);
            tableLayoutPanel1.Controls.Add(m_maxCountValuePanel, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // m_buttonsPanel
            // 
            tableLayoutPanel1.SetColumnSpan(m_buttonsPanel, 2);
            m_buttonsPanel.Controls.Add(m_okButton);
            m_buttonsPanel.Controls.Add(m_cancelButton);
            m_buttonsPanel.Controls.Add(m_helpButton);
            resources.ApplyResources(m_buttonsPanel, "m_buttonsPanel");
            m_buttonsPanel.Name = "m_buttonsPanel";
            // 
            // m_okButton
            // 
            resources.ApplyResources(m_okButton, "m_okButton");
            m_okButton.DialogResult = DialogResult.OK;
            m_okButton.Name = "m_okButton";
            m_okButton.Click += new System.EventHandler(m_okButton_Click);
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(m_cancelButton, "m_cancelButton");
            m_cancelButton.DialogResult = DialogResult.Cancel;
            m_cancelButton.Name = "m_cancelButton";
            // 
            // m_helpButton
            // 
            resources.ApplyResources(m_helpButton, "m_helpButton");
            m_helpButton.Name = "m_helpButton";
            m_helpButton.Click += new System.EventHandler(m_helpButton_Click);
            // 
            // m_instructionPanel
            // 
            tableLayoutPanel1.SetColumnSpan(m_instructionPanel, 2);
            m_instructionPanel.Controls.Add(m_instructionLabel);
            resources.ApplyResources(m_instructionPanel, "m_instructionPanel");
            m_instructionPanel.Name = "m_instructionPanel";
            // 
            // m_instructionLabel
            // 
            resources.ApplyResources(m_instructionLabel, "m_instructionLabel");
            m_instructionLabel.Name = "m_instructionLabel";
            // 
            // m_maxCountPanel
            // 
            resources.ApplyResources(m_maxCountPanel, "m_maxCountPanel");
            m_maxCountPanel.Controls.Add(label1);
            m_maxCountPanel.Name = "m_maxCountPanel";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // m_maxCountValuePanel
            // 
            m_maxCountValuePanel.Controls.Add(m_maxCount);
            resources.ApplyResources(m_maxCountValuePanel, "m_maxCountValuePanel");
            m_maxCountValuePanel.Name = "m_maxCountValuePanel";
            // 
            // m_maxCount
            // 
            resources.ApplyResources(m_maxCount, "m_maxCount");
            m_maxCount.Name = "m_maxCount";
            m_maxCount.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            m_maxCount.Properties.Appearance.Options.UseTextOptions = true;
            m_maxCount.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            m_maxCount.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton()});
            m_maxCount.Properties.Increment = new decimal(new int[] { 1000, 0, 0, 0 });
            m_maxCount.Properties.IsFloatValue = false;
            m_maxCount.Properties.Mask.EditMask = resources.GetString("m_maxCount.Properties.Mask.EditMask");
            m_maxCount.Properties.MaxValue = new decimal(new int[] { 1000000, 0, 0, 0 });
            m_maxCount.Properties.MinValue = new decimal(new int[] { 1000000, 0, 0, int.MinValue });
            m_helpProviderDialog.SetShowHelp(m_maxCount, (bool)resources.GetObject("m_maxCount.ShowHelp"));
            m_maxCount.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(m_maxCount_EditValueChanging);
            m_maxCount.Validating += new System.ComponentModel.CancelEventHandler(m_maxCount_Validating);
            // 
            // m_errorProvider
            // 
            m_errorProvider.ContainerControl = this;
            // 
            // JobQueueCountDialog
            // 
            AcceptButton = m_okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = m_cancelButton;
            Controls.Add(tableLayoutPanel1);
            m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            base.HelpKeyword = "ID_CONFIGUREJOBQUEUECOUNT.htm";
            m_helpProviderDialog.SetHelpNavigator(this, (HelpNavigator)resources.GetObject("$this.HelpNavigator"));
            Name = "JobQueueCountDialog";
            m_helpProviderDialog.SetShowHelp(this, (bool)resources.GetObject("$this.ShowHelp"));
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            m_buttonsPanel.ResumeLayout(false);
            m_instructionPanel.ResumeLayout(false);
            m_maxCountPanel.ResumeLayout(false);
            m_maxCountPanel.PerformLayout();
            m_maxCountValuePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)m_maxCount.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)m_errorProvider).EndInit();
            ResumeLayout(false);
        }
    }
}
