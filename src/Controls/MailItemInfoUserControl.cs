/*
 * Shows one field of a mail item as a caption box (Type) beside a value box (DetailedInfo), both
 * read-only rich text boxes with no tab stop. Each property reads and writes its box's Text
 * directly, and both boxes start with the same resource text until a caller sets them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document.Controls
{
	/// <summary>
	/// Summary description for MailItemInfoUserControl.
	/// </summary>
	public class MailItemInfoUserControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.RichTextBox m_typeRichTextBox;
		private System.Windows.Forms.RichTextBox m_detailedInfoRichTextBox;

		private System.ComponentModel.IContainer components;

		public MailItemInfoUserControl()
		{
			//
			// Required designer support
			//
			InitializeComponent();
		}

		#region Public
		/// <summary>
		/// The caption text, such as "To:"; set by the hosting control.
		/// </summary>
		public string Type
		{
			get
			{
				return m_typeRichTextBox.Text;
			}
			set
			{
				m_typeRichTextBox.Text = value;
			}
		}

		/// <summary>
		/// The value text; setting it replaces the whole contents of the value box.
		/// </summary>
		public string DetailedInfo
		{
			get
			{
				return m_detailedInfoRichTextBox.Text;
			}
			set
			{
				m_detailedInfoRichTextBox.Text = value;
			}
		}
		#endregion

		#region Protected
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
		#endregion

		#region Private
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MailItemInfoUserControl));
			this.m_typeRichTextBox = new System.Windows.Forms.RichTextBox();
			this.m_detailedInfoRichTextBox = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// m_typeRichTextBox
			// 
			this.m_typeRichTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.m_typeRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.m_typeRichTextBox, "m_typeRichTextBox");
			this.m_typeRichTextBox.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.m_typeRichTextBox.Name = "m_typeRichTextBox";
			this.m_typeRichTextBox.ReadOnly = true;
			this.m_typeRichTextBox.TabStop = false;
			this.m_typeRichTextBox.Text = Document.Resource.sendToRestrictionWarning;

			// 
			// m_detailedInfoRichTextBox
			// 
			this.m_detailedInfoRichTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.m_detailedInfoRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.m_detailedInfoRichTextBox, "m_detailedInfoRichTextBox");
			this.m_detailedInfoRichTextBox.Name = "m_detailedInfoRichTextBox";
			this.m_detailedInfoRichTextBox.ReadOnly = true;
			this.m_detailedInfoRichTextBox.TabStop = false;
			this.m_detailedInfoRichTextBox.Text = Document.Resource.sendToRestrictionWarning;

			// 
			// MailItemInfoUserControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_detailedInfoRichTextBox);
			this.Controls.Add(this.m_typeRichTextBox);
			this.Name = "MailItemInfoUserControl";
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
