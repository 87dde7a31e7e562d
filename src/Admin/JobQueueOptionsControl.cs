/*
 * Admin options page with two job-queue switches, one for queueing update-view jobs and one for
 * automatic retry of failed jobs, plus two buttons that open the configuration dialogs. Initialize
 * copies both switch states from the shared JobQueueOptionsCache singleton. Each checkbox handler
 * writes its new state back through that cache and restores the cached state when the update
 * reports failure. The failed-job button and its label are data-bound to the retry checkbox, so
 * they are enabled only while retry is checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.Connectivity.Extensibility.Framework;
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Common;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Document.Admin.Dialogs;
using DevExpress.XtraEditors;


namespace Connectivity.Explorer.Document.Admin
{
	/// <summary>
	/// This is the settings for job queue for update view and failed job retry options
	/// </summary>
	public class JobQueueOptionsControl : UserControl, IAdminInitializer
	{
		private IContainer components;
		private HeaderLabelControl m_headerLabelControl;
		private PictureBox m_pictureBox;
		private CheckEdit m_jobQueueForUpdateViewOption;
		private Panel m_setMaxJobCountPanel;
		private Panel m_setFailedJobPanel;
		private SimpleButton m_configButton;
		private SimpleButton m_configFailedButton;
		private LabelControl m_setMaxJobCountLabel;
		private LabelControl m_setMaxJobRetryLabel;
		private CheckEdit m_setRetryAutoForFailedJobOption;

		#region Construction

		public JobQueueOptionsControl()
		{
			InitializeComponent();
			m_pictureBox.Image = DocImages.GetImage(DocImages.ImageIds32.JobServer);
        }

        #endregion Construction

        #region IAdminInitializer Members

        /// <summary>
        /// Setting Checked here raises the CheckedChanged handlers when the cached value differs
        /// from the box, so they write that same value back through the cache. The rightsType
        /// argument is not used.
        /// </summary>
        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            m_jobQueueForUpdateViewOption.Checked = JobQueueOptionsCache.Instance.JobQueueEnabled;
            // Retry shows as checked for any positive JobQueueRetryDisplay, for example 3 gives
            // checked and 0 gives unchecked.
            m_setRetryAutoForFailedJobOption.Checked = JobQueueOptionsCache.Instance.JobQueueRetryDisplay > 0;

            return true;
        }

        #endregion IAdminInitializer Members

        #region Event Handlers

        /// <summary>
        /// On a false result the box is reset to the cached state, and that assignment re-enters
        /// this handler with the cached value.
        /// </summary>
        private void m_setRetryAutoForFailedJobOption_CheckedChanged(object sender, EventArgs e)
        {
            if (!JobQueueOptionsCache.Instance.UpdateJobQueueRetryOptions(m_setRetryAutoForFailedJobOption.Checked))
                m_setRetryAutoForFailedJobOption.Checked = JobQueueOptionsCache.Instance.JobQueueRetryDisplay > 0;
        }

		private void m_jobQueueForUpdateViewOption_CheckedChanged(object sender, EventArgs e)
		{
			if (!JobQueueOptionsCache.Instance.UpdateJobQueueOptions(m_jobQueueForUpdateViewOption.Checked))
				m_jobQueueForUpdateViewOption.Checked = JobQueueOptionsCache.Instance.JobQueueEnabled;
		}

		/// <summary>
		/// The using block disposes the dialog once it closes, and any exception from creating or
		/// showing it is reported with ShowError instead of escaping the click event.
		/// </summary>
		private void m_configButton_Click(object sender, EventArgs e)
		{
			try
			{
				using (JobQueueCountDialog dialog = new JobQueueCountDialog())
					dialog.ShowDialog();
			}
			catch (Exception ex)
			{
				Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex);
			}
		}


        private void m_configFailedButton_Click(object sender, EventArgs e)
        {
            try
            {
                using (JobQueueAutoFailedDialog dialog = new JobQueueAutoFailedDialog())
                    dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex);
            }
        }

        #endregion Event Handlers

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(JobQueueOptionsControl));
			m_pictureBox = new PictureBox();
			m_jobQueueForUpdateViewOption = new CheckEdit();
			m_setMaxJobCountPanel = new Panel();
			m_setMaxJobCountLabel = new LabelControl();
			m_setFailedJobPanel = new Panel();
			m_setMaxJobRetryLabel = new LabelControl();
			m_setRetryAutoForFailedJobOption = new CheckEdit();
			m_configButton = new SimpleButton();
			m_configFailedButton = new SimpleButton();
			m_headerLabelControl = new HeaderLabelControl();
			((ISupportInitialize)m_pictureBox).BeginInit();
			((ISupportInitialize)m_jobQueueForUpdateViewOption.Properties).BeginInit();
			m_setMaxJobCountPanel.SuspendLayout();
			m_setFailedJobPanel.SuspendLayout();
			((ISupportInitialize)m_setRetryAutoForFailedJobOption.Properties).BeginInit();
			SuspendLayout();
			// 
			// m_pictureBox
			// 
			resources.ApplyResources(m_pictureBox, "m_pictureBox");
			m_pictureBox.Name = "m_pictureBox";
			m_pictureBox.TabStop = false;
			// 
			// m_jobQueueForUpdateViewOption
			// 
			resources.ApplyResources(m_jobQueueForUpdateViewOption, "m_jobQueueForUpdateViewOption");
			m_jobQueueForUpdateViewOption.Name = "m_jobQueueForUpdateViewOption";
			m_jobQueueForUpdateViewOption.Properties.AutoWidth = true;
			m_jobQueueForUpdateViewOption.Properties.Caption = resources.GetString("m_jobQueueForUpdateViewOption.Properties.Caption");
			m_jobQueueForUpdateViewOption.CheckedChanged += m_jobQueueForUpdateViewOption_CheckedChanged;
			// 
			// m_setMaxJobCountPanel
			// 
			resources.ApplyResources(m_setMaxJobCountPanel, "m_setMaxJobCountPanel");
			m_setMaxJobCountPanel.Controls.Add(m_setMaxJobCountLabel);
			m_setMaxJobCountPanel.Name = "m_setMaxJobCountPanel";
			// 
			// m_setMaxJobCountLabel
			// 
			resources.ApplyResources(m_setMaxJobCountLabel, "m_setMaxJobCountLabel");
			m_setMaxJobCountLabel.Name = "m_setMaxJobCountLabel";
			// 
			// m_setFailedJobPanel
			// 
			resources.ApplyResources(m_setFailedJobPanel, "m_setFailedJobPanel");
			m_setFailedJobPanel.Controls.Add(m_setMaxJobRetryLabel);
			m_setFailedJobPanel.Name = "m_setFailedJobPanel";
			// 
			// m_setMaxJobRetryLabel
			// 
			resources.ApplyResources(m_setMaxJobRetryLabel, "m_setMaxJobRetryLabel");
			m_setMaxJobRetryLabel.DataBindings.Add(new Binding("Enabled", m_setRetryAutoForFailedJobOption, "Checked", true));
			m_setMaxJobRetryLabel.Name = "m_setMaxJobRetryLabel";
			// 
			// m_setRetryAutoForFailedJobOption
			// 
			resources.ApplyResources(m_setRetryAutoForFailedJobOption, "m_setRetryAutoForFailedJobOption");
			m_setRetryAutoForFailedJobOption.Name = "m_setRetryAutoForFailedJobOption";
			m_setRetryAutoForFailedJobOption.Properties.AutoWidth = true;
			m_setRetryAutoForFailedJobOption.Properties.Caption = resources.GetString("m_setRetryAutoForFailedJobOption.Properties.Caption");
			m_setRetryAutoForFailedJobOption.CheckedChanged += m_setRetryAutoForFailedJobOption_CheckedChanged;
			// 
			// m_configButton
			// 
			resources.ApplyResources(m_configButton, "m_configButton");
			m_configButton.Name = "m_configButton";
			m_configButton.Click += m_configButton_Click;
			// 
			// m_configFailedButton
			// 
			resources.ApplyResources(m_configFailedButton, "m_configFailedButton");
			m_configFailedButton.DataBindings.Add(new Binding("Enabled", m_setRetryAutoForFailedJobOption, "Checked", true));
			m_configFailedButton.Name = "m_configFailedButton";
			m_configFailedButton.Click += m_configFailedButton_Click;
			// 
			// m_headerLabelControl
			// 
			resources.ApplyResources(m_headerLabelControl, "m_headerLabelControl");
			m_headerLabelControl.DrawLineOnly = false;
			m_headerLabelControl.Name = "m_headerLabelControl";
			m_headerLabelControl.TabStop = false;
			// 
			// JobQueueOptionsControl
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(m_configButton);
			Controls.Add(m_configFailedButton);
			Controls.Add(m_setMaxJobCountPanel);
			Controls.Add(m_setFailedJobPanel);
			Controls.Add(m_jobQueueForUpdateViewOption);
			Controls.Add(m_setRetryAutoForFailedJobOption);
			Controls.Add(m_pictureBox);
			Controls.Add(m_headerLabelControl);
			Name = "JobQueueOptionsControl";
			((ISupportInitialize)m_pictureBox).EndInit();
			((ISupportInitialize)m_jobQueueForUpdateViewOption.Properties).EndInit();
			m_setMaxJobCountPanel.ResumeLayout(false);
			m_setMaxJobCountPanel.PerformLayout();
			m_setFailedJobPanel.ResumeLayout(false);
			((ISupportInitialize)m_setRetryAutoForFailedJobOption.Properties).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
    }
}
