/*
 * Builds the document options panel of the admin tool, where the track-file-status and design-file
 * check-in settings live, plus buttons that open the file type and unique file name dialogs.
 * Initialize reads the track-file-status setting from the server before the control loads, and
 * OptionsControl_Load copies it into the checkbox and both cached fields before attaching the
 * change handlers. A confirmed track-file-status change is only cached, and Dispose sends it to
 * the server if it differs from the loaded value. A check-in checkbox change is sent at once and
 * the box is flipped back if the call fails. The m_ignoreCheckChanged flag keeps programmatic
 * checkbox changes from running these handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Request;
using Connectivity.Request.Document.Request.KnowledgeVault;
using Connectivity.Request.Runtime;
using Connectivity.Common.Utils;

using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.Connectivity.WebServices;

namespace Connectivity.Explorer.Document.Admin
{
	public class OptionsControl : UserControl, IAdminInitializer
	{
		/// <summary>
		/// Its Enabled property is bound to m_disabledCheckinCheckBox.Checked in
		/// InitializeComponent, so it is usable only while that box is checked.
		/// </summary>
		private SimpleButton m_defineFileTypesButton;
		/// <summary>
		/// True while code sets a checkbox itself. Both CheckedChanged handlers return at once
		/// while it is set, so a revert or the initial load neither prompts the user nor sends a
		/// request.
		/// </summary>
		private bool m_ignoreCheckChanged = false;
		private CheckEdit m_trackFileStatus;
		private PictureBox pictureBox1;
		/// <summary>
		/// Server value read in Initialize. Dispose compares it with m_newTrackFileStatus to decide
		/// whether anything must be saved.
		/// </summary>
		bool m_originalTrackFileStatus = false;
		/// <summary>
		/// Value the user confirmed. Load sets it equal to the original, and only a Yes answer in
		/// m_trackFileStatus_CheckedChanged changes it.
		/// </summary>
		bool m_newTrackFileStatus = false;
		private HeaderLabelControl headerLabelControl1;
		private CheckEdit m_disabledCheckinCheckBox;
		private SimpleButton m_defineButton;
		private Label label3;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OptionsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The icon lookup is skipped in design mode.
			if (!CommonApp.DesignMode)
				pictureBox1.Image = DocImages.GetImage(DocImages.ImageIds32.Settings);
		}

		#region Interface IAdminInitializer implementation
		/// <summary>
		/// Returns false when the server reports error code 303 or any other kind of exception
		/// occurs, after showing the error. Other vault service error codes are shown, but true is
		/// still returned and the original value stays false.
		/// </summary>
		public bool Initialize(AdminToolRightsTypeEnum rightsType)
		{
			try
			{
				// Set here and cleared only at the end of OptionsControl_Load, so no setup step
				// can trigger a handler.
				m_ignoreCheckChanged = true;
				GetTrackFileStatus request = new GetTrackFileStatus(ConnectionManager.Instance.Connection);
				RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
				m_originalTrackFileStatus = request.Result;
			}
			catch (VaultServiceErrorException ex)
			{
				Library.ShowError(ex, null);
				if (ex.ErrorCode == 303) //IncompatibleServer303
					return false;
			}
			catch (Exception ex)
			{
				Library.ShowError(ex, null);
				return false;
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Runs before the base disposal, so the confirmed value is saved when the panel
            // closes. If the save throws, the error is shown and disposal goes on.
            if (m_originalTrackFileStatus != m_newTrackFileStatus)
            {
                // Our conditional statement already established that the new value is different from the original value.
                // To perform the right logic, a SetTrackFileStatus() call will have to use the cached value as opposed to
                // the checkbox UI value, which may have changed between the original value and the current state.
                try
                {
                    SetTrackFileStatus request = new SetTrackFileStatus(ConnectionManager.Instance.Connection, m_newTrackFileStatus);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex, null);
                }
            }

			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsControl));
			this.m_defineFileTypesButton = new DevExpress.XtraEditors.SimpleButton();
			this.m_disabledCheckinCheckBox = new DevExpress.XtraEditors.CheckEdit();
			this.m_trackFileStatus = new DevExpress.XtraEditors.CheckEdit();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.m_defineButton = new DevExpress.XtraEditors.SimpleButton();
			this.label3 = new System.Windows.Forms.Label();
			this.headerLabelControl1 = new HeaderLabelControl();
			((System.ComponentModel.ISupportInitialize)(this.m_disabledCheckinCheckBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_trackFileStatus.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// m_defineFileTypesButton
			// 
			resources.ApplyResources(this.m_defineFileTypesButton, "m_defineFileTypesButton");
			this.m_defineFileTypesButton.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.m_disabledCheckinCheckBox, "Checked", true));
			this.m_defineFileTypesButton.Name = "m_defineFileTypesButton";
			this.m_defineFileTypesButton.Click += new System.EventHandler(this.m_defineFileTypesButton_Click);
			// 
			// m_disabledCheckinCheckBox
			// 
			resources.ApplyResources(this.m_disabledCheckinCheckBox, "m_disabledCheckinCheckBox");
			this.m_disabledCheckinCheckBox.AutoSizeInLayoutControl = true;
			this.m_disabledCheckinCheckBox.Name = "m_disabledCheckinCheckBox";
			this.m_disabledCheckinCheckBox.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("m_disabledCheckinCheckBox.Properties.Appearance.BackColor")));
			this.m_disabledCheckinCheckBox.Properties.Appearance.Options.UseBackColor = true;
			this.m_disabledCheckinCheckBox.Properties.Appearance.Options.UseTextOptions = true;
			this.m_disabledCheckinCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.m_disabledCheckinCheckBox.Properties.Caption = resources.GetString("m_disabledCheckinCheckBox.Properties.Caption");
			// 
			// m_trackFileStatus
			// 
			resources.ApplyResources(this.m_trackFileStatus, "m_trackFileStatus");
			this.m_trackFileStatus.Name = "m_trackFileStatus";
			this.m_trackFileStatus.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("m_trackFileStatus.Properties.Appearance.BackColor")));
			this.m_trackFileStatus.Properties.Appearance.Options.UseBackColor = true;
			this.m_trackFileStatus.Properties.Appearance.Options.UseTextOptions = true;
			this.m_trackFileStatus.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.m_trackFileStatus.Properties.Caption = resources.GetString("m_trackFileStatus.Properties.Caption");
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// m_defineButton
			// 
			resources.ApplyResources(this.m_defineButton, "m_defineButton");
			this.m_defineButton.Name = "m_defineButton";
			this.m_defineButton.Click += new System.EventHandler(this.m_defineButton_Click);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// headerLabelControl1
			// 
			resources.ApplyResources(this.headerLabelControl1, "headerLabelControl1");
			this.headerLabelControl1.DrawLineOnly = false;
			this.headerLabelControl1.Name = "headerLabelControl1";
			this.headerLabelControl1.TabStop = false;
			// 
			// OptionsControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.m_defineButton);
			this.Controls.Add(this.m_disabledCheckinCheckBox);
			this.Controls.Add(this.headerLabelControl1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.m_trackFileStatus);
			this.Controls.Add(this.m_defineFileTypesButton);
			resources.ApplyResources(this, "$this");
			this.Name = "OptionsControl";
			this.Load += new System.EventHandler(this.OptionsControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.m_disabledCheckinCheckBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_trackFileStatus.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Event Handling

		/// <summary>
		/// Does nothing in design mode, so the handlers are never attached there.
		/// </summary>
		private void OptionsControl_Load(object sender, EventArgs e)
		{
			if (!CommonApp.DesignMode)
			{
				bool revisionsSupported = Explorer.Framework.ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions");

				// With revisions supported, the track-file-status box is hidden and the check-in
				// box and file types button move up into its place. The control then shrinks by
				// the box height minus 5; for a 20 pixel box it loses 15 pixels.
				if (revisionsSupported)
				{
					m_trackFileStatus.Visible = false;
					m_disabledCheckinCheckBox.Location = new System.Drawing.Point(m_trackFileStatus.Location.X, m_trackFileStatus.Location.Y + 5);
					m_defineFileTypesButton.Location = new System.Drawing.Point(
						m_defineFileTypesButton.Location.X,
						m_disabledCheckinCheckBox.Location.Y);
					this.Height -= m_trackFileStatus.Height - 5;
				}
				// Handlers are not attached yet and the ignore flag is still set, so these
				// assignments cause no prompt or request.
				m_trackFileStatus.Checked = m_newTrackFileStatus = m_originalTrackFileStatus;
				m_disabledCheckinCheckBox.Checked = RequestWrapper.GetBlockExplorerDesignFileCheckinRequestWrapper();
				m_ignoreCheckChanged = false;
				m_trackFileStatus.CheckedChanged += new System.EventHandler(this.m_trackFileStatus_CheckedChanged);
				m_disabledCheckinCheckBox.CheckedChanged += new System.EventHandler(this.m_disabledCheckinCheckBox_CheckedChanged);
			}
		}

		/// <summary>
		/// Any failure of the privilege check counts as not allowed. In that case the dialog opens
		/// in read-only mode through its constructor argument.
		/// </summary>
		private void m_defineFileTypesButton_Click(object sender, System.EventArgs e)
		{
            bool isUserAllowed;

            try
            {
                //Check to see if user holds the required privilege
                isUserAllowed = RequestWrapper.IsUserAllowed(76L);
            }
            catch
            {
                isUserAllowed = false;
            }

            using (new CurrentCursorChanger(System.Windows.Forms.Cursors.WaitCursor))
			{
				try
				{
                    using (DesignFilesOptionsDialog designFilesOptionsDialog = new DesignFilesOptionsDialog(!isUserAllowed)) //login with read-only options may have been granted
						designFilesOptionsDialog.ShowDialog();
				}
				catch (Exception ex)
				{
					Library.ShowError(ex, null);
				}
			}
		}

		/// <summary>
		/// Shows the on or off warning that matches the new state. Yes caches the new state for
		/// Dispose, while No or an exception flips the box back with the guard set, so this handler
		/// does not run again.
		/// </summary>
		private void m_trackFileStatus_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_ignoreCheckChanged) //when we need to ignore checked change, just return
				return;
			try
			{
				string message;
				if (m_trackFileStatus.Checked) //status was enabled
					message = Resource.trackFileStatusOnWarning;
				else
					message = Resource.trackFileStatusOffWarning;

				if (Library.ShowMessage(message, Resource.trackFileStatusWarningTitle, ButtonConfiguration.YesNo) == DialogResult.Yes)
					m_newTrackFileStatus = m_trackFileStatus.Checked;
				else
				{
					m_ignoreCheckChanged = true;
					m_trackFileStatus.Checked = !m_trackFileStatus.Checked;
					m_ignoreCheckChanged = false;
				}
			}
			catch (Exception ex)
			{
				Library.ShowError(ex, null);
				m_ignoreCheckChanged = true;
				m_trackFileStatus.Checked = !m_trackFileStatus.Checked;
				m_ignoreCheckChanged = false;
			}
		}

		/// <summary>
		/// The change goes to the server right away. If it fails, the box is flipped back under the
		/// guard so it still shows the server value.
		/// </summary>
		private void m_disabledCheckinCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (m_ignoreCheckChanged) //when we need to ignore checked change, just return
				return;
			try
			{
				SetBlockExplorerDesignFileCheckin request = new SetBlockExplorerDesignFileCheckin(ConnectionManager.Instance.Connection, m_disabledCheckinCheckBox.Checked);
				RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
			}
			catch (Exception ex)
			{
				Library.ShowError(ex, null);
				m_ignoreCheckChanged = true;
				m_disabledCheckinCheckBox.Checked = !m_disabledCheckinCheckBox.Checked;
				m_ignoreCheckChanged = false;
			}
		}

		/// <summary>
		/// Opens the unique file names dialog modally under a wait cursor and shows any exception
		/// instead of letting it propagate.
		/// </summary>
		private void m_defineButton_Click(object sender, System.EventArgs e)
		{
			using (new CurrentCursorChanger(System.Windows.Forms.Cursors.WaitCursor))
			{
				try
				{
					using (UniqueFileNamesOptionsDialog uniqueFileNamesOptionsDialog = new UniqueFileNamesOptionsDialog())
						uniqueFileNamesOptionsDialog.ShowDialog();
				}
				catch (Exception ex)
				{
					Library.ShowError(ex, null);
				}
			}
		}
		#endregion
	}
}
