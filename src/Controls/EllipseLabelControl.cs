/*
 * Draws a label's text on a single line, cut to fit by the chosen trimming mode and placed by
 * TextAlign, and shows the full text as a tooltip when the mouse enters. The constructor
 * subscribes to MouseEnter inside InitializeComponent and then creates the tooltip; the handler
 * can only run after construction ends, so the tooltip already exists when it fires. OnPaint
 * builds a StringFormat from RightToLeft, the Trimming property and TextAlign on every paint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Connectivity.Explorer.Document.Controls
{
	/// <summary>
	/// Summary description for EllipseLabelControl.
	/// </summary>
	public class EllipseLabelControl : System.Windows.Forms.Label
	{
		/// <summary>
		/// Defaults to an ellipsis at character level and is read on each OnPaint.
		/// </summary>
		StringTrimming m_trimming = StringTrimming.EllipsisCharacter;

		private System.ComponentModel.Container components = null;
		private ToolTip m_toolTip;

		public EllipseLabelControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			m_toolTip = new ToolTip();
		}

		#region Custom
		[Category("Behavior")]
		[Description("Get or set the how trimming is to be peformed.")]
		public StringTrimming Trimming
		{
			get
			{
				return m_trimming;
			}
			set
			{
				// Only stores the value and does not call Invalidate, so a new mode appears at the
				// next repaint.
				m_trimming = value;
			}
		}
		#endregion

		#region Overridden
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;


			StringFormatFlags flags = (StringFormatFlags)0;

			// NoWrap keeps the text on one line, so the trimming cuts it at the control's edge
			// instead of wrapping it onto more lines.
			flags = StringFormatFlags.NoWrap;
			// Only RightToLeft.Yes adds the flag; No and Inherit both draw left to right.
			if (this.RightToLeft == RightToLeft.Yes)
				flags |= StringFormatFlags.DirectionRightToLeft;



			StringFormat format = new StringFormat(flags);
			format.Trimming = m_trimming;
			SetAlignment(format);

			// base.OnPaint is not called, so this DrawString is the only text drawn, filling the
			// whole client area from (0,0) to (Width,Height).
			g.DrawString(this.Text, this.Font,
				new SolidBrush(this.ForeColor),
				new Rectangle(0, 0, this.Width, this.Height),
				format);
		}

		private void SetAlignment(StringFormat format)
		{
			// The vertical part of ContentAlignment maps to LineAlignment and the horizontal part
			// maps to Alignment, as Top/Middle/Bottom or Left/Center/Right become Near/Center/Far;
			// for example, BottomRight gives Far and Far. All nine values are handled.
			switch (this.TextAlign)
			{
				case ContentAlignment.BottomCenter:
					format.LineAlignment = StringAlignment.Far;
					format.Alignment = StringAlignment.Center;
					break;

				case ContentAlignment.MiddleCenter:
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Center;
					break;

				case ContentAlignment.TopCenter:
					format.LineAlignment = StringAlignment.Near;
					format.Alignment = StringAlignment.Center;
					break;

				case ContentAlignment.BottomLeft:
					format.LineAlignment = StringAlignment.Far;
					format.Alignment = StringAlignment.Near;
					break;

				case ContentAlignment.MiddleLeft:
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Near;
					break;

				case ContentAlignment.TopLeft:
					format.LineAlignment = StringAlignment.Near;
					format.Alignment = StringAlignment.Near;
					break;

				case ContentAlignment.BottomRight:
					format.LineAlignment = StringAlignment.Far;
					format.Alignment = StringAlignment.Far;
					break;

				case ContentAlignment.MiddleRight:
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Far;
					break;

				case ContentAlignment.TopRight:
					format.LineAlignment = StringAlignment.Near;
					format.Alignment = StringAlignment.Far;
					break;
			}
		}
		#endregion

		#region Component Designer generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.MouseEnter += new EventHandler(EllipseLabelControl_MouseEnter);
		}
		#endregion

		#region Private
		private void EllipseLabelControl_MouseEnter(object sender, EventArgs e)
		{
			// Resetting the tooltip on each entry makes it show the current Text, even if Text
			// changed after the last hover.
			m_toolTip.SetToolTip(this, this.Text);
		}
		#endregion

	}
}
