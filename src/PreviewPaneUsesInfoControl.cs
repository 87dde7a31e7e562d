/*
 * A WinForms user control that shows two counts, direct children and total children, each in a
 * value label beside a caption label. Layout and caption text are loaded from the class's
 * resources. Setting DirectChildren or TotalChildren stores the number and writes it straight into
 * its value label, and Clear sets both to zero. The caption labels are re-bolded from the system
 * icon title font whenever system colors or visibility change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;


using Connectivity.Request.Foundation.Currency;

using Connectivity.Common;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// A user control that displays Uses information.
	/// </summary>
	public class PreviewPaneUsesInfoControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// These fields back the two properties; the labels hold only their text form.
		/// </summary>
		int m_totalChildren;
		int m_directChildren;

		private System.Windows.Forms.Label m_labelDirectChildren;
		private System.Windows.Forms.Label m_labelTotalChildren;
		
		private System.Windows.Forms.Label m_labelDirectChildrenValue;
		private System.Windows.Forms.Label m_labelTotalChildrenValue;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Initializes a new instance of the PreviewPaneUsesInfoControl class.
		/// </summary>
		public PreviewPaneUsesInfoControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Both events share one handler, so a font change that occurs while the control is
			// hidden is applied once it becomes visible.
			SystemColorsChanged += new EventHandler(this.UpdateControlStyles);
			VisibleChanged += new EventHandler(this.UpdateControlStyles);
		}

		/// <summary>
		/// Updates the control styles after system settings were changed.
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">Event arguments.</param>
		protected void UpdateControlStyles(object sender, System.EventArgs e)
		{
			// Bail out if we're not visible.
			if (!Visible)
				return;

			// Change bold font masks.
			Font iconFont = Connectivity.Common.SystemFonts.IconTitleFont;
			// With no icon title font available, the captions keep the font loaded from resources.
			if (iconFont != null)
			{
				// Only the caption labels are bolded; the value labels keep their resource font.
				// The style bits are OR-ed, so an italic icon font becomes bold italic.
				m_labelDirectChildren.Font = FontUtils.CreateDerivativeFont( iconFont, iconFont.Style | FontStyle.Bold);
				m_labelTotalChildren.Font = FontUtils.CreateDerivativeFont( iconFont, iconFont.Style | FontStyle.Bold);
			}
		}

		#region Windows Form Designer generated code	
		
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

		/// <summary>
		/// Gets or sets the count of direct children.
		/// </summary>
		public int DirectChildren
		{
			get
			{
				return m_directChildren;
			}
			set
			{
				m_directChildren = value;
				// The label text is rewritten on every set, even when the value is unchanged.
				m_labelDirectChildrenValue.Text = m_directChildren.ToString();
			}
		}

		/// <summary>
		/// Gets or sets the count of total children.
		/// </summary>
		public int TotalChildren
		{
			get
			{
				return m_totalChildren;
			}
			set
			{
				m_totalChildren = value;
				m_labelTotalChildrenValue.Text = m_totalChildren.ToString();
			}
		}

		/// <summary>
		/// Clears the selection.
		/// </summary>
		public void Clear()
		{
			// Going through the setters resets the label text to "0" as well as the fields.
			DirectChildren = 0;
			TotalChildren = 0;
		}

		/// <summary>
		/// Every label's position, size, caption and other settings are read from the resource
		/// manager, keyed by the label name.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PreviewPaneUsesInfoControl));
			this.m_labelDirectChildren = new System.Windows.Forms.Label();
			this.m_labelTotalChildren = new System.Windows.Forms.Label();
			this.m_labelDirectChildrenValue = new System.Windows.Forms.Label();
			this.m_labelTotalChildrenValue = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_labelDirectChildren
			// 
			this.m_labelDirectChildren.AccessibleDescription = resources.GetString("m_labelDirectChildren.AccessibleDescription");
			this.m_labelDirectChildren.AccessibleName = resources.GetString("m_labelDirectChildren.AccessibleName");
			this.m_labelDirectChildren.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_labelDirectChildren.Anchor")));
			this.m_labelDirectChildren.AutoSize = ((bool)(resources.GetObject("m_labelDirectChildren.AutoSize")));
			this.m_labelDirectChildren.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_labelDirectChildren.Dock")));
			this.m_labelDirectChildren.Enabled = ((bool)(resources.GetObject("m_labelDirectChildren.Enabled")));
			this.m_labelDirectChildren.Font = ((System.Drawing.Font)(resources.GetObject("m_labelDirectChildren.Font")));
			this.m_labelDirectChildren.Image = ((System.Drawing.Image)(resources.GetObject("m_labelDirectChildren.Image")));
			this.m_labelDirectChildren.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelDirectChildren.ImageAlign")));
			this.m_labelDirectChildren.ImageIndex = ((int)(resources.GetObject("m_labelDirectChildren.ImageIndex")));
			this.m_labelDirectChildren.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_labelDirectChildren.ImeMode")));
			this.m_labelDirectChildren.Location = ((System.Drawing.Point)(resources.GetObject("m_labelDirectChildren.Location")));
			this.m_labelDirectChildren.Name = "m_labelDirectChildren";
			this.m_labelDirectChildren.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_labelDirectChildren.RightToLeft")));
			this.m_labelDirectChildren.Size = ((System.Drawing.Size)(resources.GetObject("m_labelDirectChildren.Size")));
			this.m_labelDirectChildren.TabIndex = ((int)(resources.GetObject("m_labelDirectChildren.TabIndex")));
			this.m_labelDirectChildren.Text = resources.GetString("m_labelDirectChildren.Text");
			this.m_labelDirectChildren.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelDirectChildren.TextAlign")));
			this.m_labelDirectChildren.Visible = ((bool)(resources.GetObject("m_labelDirectChildren.Visible")));
			// 
			// m_labelTotalChildren
			// 
			this.m_labelTotalChildren.AccessibleDescription = resources.GetString("m_labelTotalChildren.AccessibleDescription");
			this.m_labelTotalChildren.AccessibleName = resources.GetString("m_labelTotalChildren.AccessibleName");
			this.m_labelTotalChildren.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_labelTotalChildren.Anchor")));
			this.m_labelTotalChildren.AutoSize = ((bool)(resources.GetObject("m_labelTotalChildren.AutoSize")));
			this.m_labelTotalChildren.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_labelTotalChildren.Dock")));
			this.m_labelTotalChildren.Enabled = ((bool)(resources.GetObject("m_labelTotalChildren.Enabled")));
			this.m_labelTotalChildren.Font = ((System.Drawing.Font)(resources.GetObject("m_labelTotalChildren.Font")));
			this.m_labelTotalChildren.Image = ((System.Drawing.Image)(resources.GetObject("m_labelTotalChildren.Image")));
			this.m_labelTotalChildren.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelTotalChildren.ImageAlign")));
			this.m_labelTotalChildren.ImageIndex = ((int)(resources.GetObject("m_labelTotalChildren.ImageIndex")));
			this.m_labelTotalChildren.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_labelTotalChildren.ImeMode")));
			this.m_labelTotalChildren.Location = ((System.Drawing.Point)(resources.GetObject("m_labelTotalChildren.Location")));
			this.m_labelTotalChildren.Name = "m_labelTotalChildren";
			this.m_labelTotalChildren.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_labelTotalChildren.RightToLeft")));
			this.m_labelTotalChildren.Size = ((System.Drawing.Size)(resources.GetObject("m_labelTotalChildren.Size")));
			this.m_labelTotalChildren.TabIndex = ((int)(resources.GetObject("m_labelTotalChildren.TabIndex")));
			this.m_labelTotalChildren.Text = resources.GetString("m_labelTotalChildren.Text");
			this.m_labelTotalChildren.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelTotalChildren.TextAlign")));
			this.m_labelTotalChildren.Visible = ((bool)(resources.GetObject("m_labelTotalChildren.Visible")));
			// 
			// m_labelDirectChildrenValue
			// 
			this.m_labelDirectChildrenValue.AccessibleDescription = resources.GetString("m_labelDirectChildrenValue.AccessibleDescription");
			this.m_labelDirectChildrenValue.AccessibleName = resources.GetString("m_labelDirectChildrenValue.AccessibleName");
			this.m_labelDirectChildrenValue.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_labelDirectChildrenValue.Anchor")));
			this.m_labelDirectChildrenValue.AutoSize = ((bool)(resources.GetObject("m_labelDirectChildrenValue.AutoSize")));
			this.m_labelDirectChildrenValue.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_labelDirectChildrenValue.Dock")));
			this.m_labelDirectChildrenValue.Enabled = ((bool)(resources.GetObject("m_labelDirectChildrenValue.Enabled")));
			this.m_labelDirectChildrenValue.Font = ((System.Drawing.Font)(resources.GetObject("m_labelDirectChildrenValue.Font")));
			this.m_labelDirectChildrenValue.Image = ((System.Drawing.Image)(resources.GetObject("m_labelDirectChildrenValue.Image")));
			this.m_labelDirectChildrenValue.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelDirectChildrenValue.ImageAlign")));
			this.m_labelDirectChildrenValue.ImageIndex = ((int)(resources.GetObject("m_labelDirectChildrenValue.ImageIndex")));
			this.m_labelDirectChildrenValue.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_labelDirectChildrenValue.ImeMode")));
			this.m_labelDirectChildrenValue.Location = ((System.Drawing.Point)(resources.GetObject("m_labelDirectChildrenValue.Location")));
			this.m_labelDirectChildrenValue.Name = "m_labelDirectChildrenValue";
			this.m_labelDirectChildrenValue.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_labelDirectChildrenValue.RightToLeft")));
			this.m_labelDirectChildrenValue.Size = ((System.Drawing.Size)(resources.GetObject("m_labelDirectChildrenValue.Size")));
			this.m_labelDirectChildrenValue.TabIndex = ((int)(resources.GetObject("m_labelDirectChildrenValue.TabIndex")));
			this.m_labelDirectChildrenValue.Text = resources.GetString("m_labelDirectChildrenValue.Text");
			this.m_labelDirectChildrenValue.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelDirectChildrenValue.TextAlign")));
			this.m_labelDirectChildrenValue.Visible = ((bool)(resources.GetObject("m_labelDirectChildrenValue.Visible")));
			// 
			// m_labelTotalChildrenValue
			// 
			this.m_labelTotalChildrenValue.AccessibleDescription = resources.GetString("m_labelTotalChildrenValue.AccessibleDescription");
			this.m_labelTotalChildrenValue.AccessibleName = resources.GetString("m_labelTotalChildrenValue.AccessibleName");
			this.m_labelTotalChildrenValue.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_labelTotalChildrenValue.Anchor")));
			this.m_labelTotalChildrenValue.AutoSize = ((bool)(resources.GetObject("m_labelTotalChildrenValue.AutoSize")));
			this.m_labelTotalChildrenValue.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_labelTotalChildrenValue.Dock")));
			this.m_labelTotalChildrenValue.Enabled = ((bool)(resources.GetObject("m_labelTotalChildrenValue.Enabled")));
			this.m_labelTotalChildrenValue.Font = ((System.Drawing.Font)(resources.GetObject("m_labelTotalChildrenValue.Font")));
			this.m_labelTotalChildrenValue.Image = ((System.Drawing.Image)(resources.GetObject("m_labelTotalChildrenValue.Image")));
			this.m_labelTotalChildrenValue.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelTotalChildrenValue.ImageAlign")));
			this.m_labelTotalChildrenValue.ImageIndex = ((int)(resources.GetObject("m_labelTotalChildrenValue.ImageIndex")));
			this.m_labelTotalChildrenValue.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_labelTotalChildrenValue.ImeMode")));
			this.m_labelTotalChildrenValue.Location = ((System.Drawing.Point)(resources.GetObject("m_labelTotalChildrenValue.Location")));
			this.m_labelTotalChildrenValue.Name = "m_labelTotalChildrenValue";
			this.m_labelTotalChildrenValue.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_labelTotalChildrenValue.RightToLeft")));
			this.m_labelTotalChildrenValue.Size = ((System.Drawing.Size)(resources.GetObject("m_labelTotalChildrenValue.Size")));
			this.m_labelTotalChildrenValue.TabIndex = ((int)(resources.GetObject("m_labelTotalChildrenValue.TabIndex")));
			this.m_labelTotalChildrenValue.Text = resources.GetString("m_labelTotalChildrenValue.Text");
			this.m_labelTotalChildrenValue.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelTotalChildrenValue.TextAlign")));
			this.m_labelTotalChildrenValue.Visible = ((bool)(resources.GetObject("m_labelTotalChildrenValue.Visible")));
			// 
			// PreviewPaneUsesInfoControl
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.m_labelTotalChildrenValue);
			this.Controls.Add(this.m_labelDirectChildrenValue);
			this.Controls.Add(this.m_labelTotalChildren);
			this.Controls.Add(this.m_labelDirectChildren);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "PreviewPaneUsesInfoControl";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);

		}
	}
}
