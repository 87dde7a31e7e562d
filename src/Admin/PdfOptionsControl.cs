/*
 * Admin options page for PDF creation, with a checkbox that turns creation on or off through the
 * PdfAdministrationCache singleton and two buttons that open the publish options form and the
 * attachments dialog. The checkbox is filled on the control's Load event rather than in
 * Initialize. Its change handler calls the cache only when the box disagrees with the cached
 * value, so filling it on load writes nothing back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.ClientShared.Doc.Presentation.API.Dialogs;
using Connectivity.Common;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;
using DevExpress.XtraEditors;

namespace Connectivity.Explorer.Document.Admin {
	public class PdfOptionsControl : UserControl, IAdminInitializer {
		private IContainer components;
		private HeaderLabelControl m_headerLabelControl;
		private SimpleButton m_publishOptionsButton;
		private Label m_publishOptionsLabel;
		private Label label4;
		private SimpleButton m_defineButton;
		private PictureBox pictureBox2;
		private CheckEdit m_enableCreatePDFCheckBox;

		public PdfOptionsControl() {
			InitializeComponent();

			pictureBox2.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds32.PngImageid24_32);
			// Initialize does nothing, so this Load subscription is the only place the checkbox
			// gets its starting state.
			Load += PdfOptionsControl_Load;
		}

		private void PdfOptionsControl_Load(object sender, EventArgs e) {
			m_enableCreatePDFCheckBox.Checked = PdfAdministrationCache.Instance.IsCreateEnabled(true);
		}

		public bool Initialize(AdminToolRightsTypeEnum rightsType) {
			return true;
		}

		private void m_publishOptionsButton_Click(object sender, EventArgs e) {
			// The wait cursor stays on while the form is built and for as long as it is shown
			// modally.
			using (new CurrentCursorChanger(Cursors.WaitCursor)) {
				try {
					using (var form = new PdfOptionsForm()) {
						form.ShowDialog();
					}
				} catch (Exception ex) {
					Library.ShowError(ex);
				}
			}
		}

		/// <summary>
		/// Wired to m_defineButton in InitializeComponent.
		/// </summary>
		private void m_attachmentOptionsButton_Click(object sender, EventArgs e) {
			using (new CurrentCursorChanger(Cursors.WaitCursor)) {
				try {
					using (var form = new PdfAttachmentsDialog()) {
						form.ShowDialog();
					}
				} catch (Exception ex) {
					Library.ShowError(ex);
				}
			}
		}

		private void m_enableCreatePDFCheckBox_CheckedChanged(object sender, EventArgs e) {
			if (PdfAdministrationCache.Instance.IsCreateEnabled(false) == m_enableCreatePDFCheckBox.Checked)
				return;

			try {
				PdfAdministrationCache.Instance.UpdateCreateEnabledOption(m_enableCreatePDFCheckBox.Checked);
			} catch (Exception ex) {
				// Put the checkbox back to its previous state, then show the error to the
				// user. The revert raises this handler again and stops at the check
				// above.
				m_enableCreatePDFCheckBox.Checked = !m_enableCreatePDFCheckBox.Checked;
				Library.ShowError(ex);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PdfOptionsControl));
			m_publishOptionsButton = new SimpleButton();
			m_publishOptionsLabel = new Label();
			label4 = new Label();
			m_defineButton = new SimpleButton();
			pictureBox2 = new PictureBox();
			m_headerLabelControl = new HeaderLabelControl();
			m_enableCreatePDFCheckBox = new CheckEdit();
			((ISupportInitialize)pictureBox2).BeginInit();
			((ISupportInitialize)m_enableCreatePDFCheckBox.Properties).BeginInit();
			SuspendLayout();
			// 
			// m_publishOptionsButton
			// 
			resources.ApplyResources(m_publishOptionsButton, "m_publishOptionsButton");
			m_publishOptionsButton.Name = "m_publishOptionsButton";
			m_publishOptionsButton.Click += m_publishOptionsButton_Click;
			// 
			// m_publishOptionsLabel
			// 
			resources.ApplyResources(m_publishOptionsLabel, "m_publishOptionsLabel");
			m_publishOptionsLabel.Name = "m_publishOptionsLabel";
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// m_defineButton
			// 
			resources.ApplyResources(m_defineButton, "m_defineButton");
			m_defineButton.Name = "m_defineButton";
			m_defineButton.Click += m_attachmentOptionsButton_Click;
			// 
			// pictureBox2
			// 
			resources.ApplyResources(pictureBox2, "pictureBox2");
			pictureBox2.Name = "pictureBox2";
			pictureBox2.TabStop = false;
			// 
			// m_headerLabelControl
			// 
			resources.ApplyResources(m_headerLabelControl, "m_headerLabelControl");
			m_headerLabelControl.DrawLineOnly = false;
			m_headerLabelControl.Name = "m_headerLabelControl";
			m_headerLabelControl.TabStop = false;
			// 
			// m_enableCreatePDFCheckBox
			// 
			resources.ApplyResources(m_enableCreatePDFCheckBox, "m_enableCreatePDFCheckBox");
			m_enableCreatePDFCheckBox.Name = "m_enableCreatePDFCheckBox";
			m_enableCreatePDFCheckBox.Properties.AutoWidth = true;
			m_enableCreatePDFCheckBox.Properties.Caption = resources.GetString("m_enableCreatePDFCheckBox.Properties.Caption");
			m_enableCreatePDFCheckBox.CheckedChanged += m_enableCreatePDFCheckBox_CheckedChanged;
			// 
			// PdfOptionsControl
			// 
			AutoScaleMode = AutoScaleMode.Inherit;
			Controls.Add(m_enableCreatePDFCheckBox);
			Controls.Add(pictureBox2);
			Controls.Add(m_defineButton);
			Controls.Add(label4);
			Controls.Add(m_publishOptionsButton);
			Controls.Add(m_publishOptionsLabel);
			Controls.Add(m_headerLabelControl);
			resources.ApplyResources(this, "$this");
			Name = "PdfOptionsControl";
			((ISupportInitialize)pictureBox2).EndInit();
			((ISupportInitialize)m_enableCreatePDFCheckBox.Properties).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
