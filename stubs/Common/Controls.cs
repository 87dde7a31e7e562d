// Stand-in for the shared client controls: header label, pop-up message bar (plain and themed), extended error provider.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Common
{
    /// <summary>A section header: the text in bold followed by a horizontal line (or the line alone).</summary>
    public class HeaderLabelControl : Control
    {
        private bool m_drawLineOnly;

        public HeaderLabelControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
            Height = 18;
        }

        [DefaultValue(false)]
        public bool DrawLineOnly { get { return m_drawLineOnly; } set { m_drawLineOnly = value; Invalidate(); } }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int y = Height / 2, x = 0;
            if (!m_drawLineOnly && !string.IsNullOrEmpty(Text))
            {
                using (var bold = new Font(Font, FontStyle.Bold))
                {
                    Size s = TextRenderer.MeasureText(e.Graphics, Text, bold);
                    TextRenderer.DrawText(e.Graphics, Text, bold, new Point(0, (Height - s.Height) / 2), ForeColor);
                    x = s.Width + 4;
                }
            }
            if (x < Width)
            {
                e.Graphics.DrawLine(SystemPens.ControlDark, x, y, Width, y);
                e.Graphics.DrawLine(SystemPens.ControlLightLight, x, y + 1, Width, y + 1);
            }
        }
    }

    /// <summary>A bar docked at the top of its parent showing an image and a one-line message; clicking it raises Click.</summary>
    public class PopupMessageBar : UserControl
    {
        private readonly PictureBox m_picture = new PictureBox { Dock = DockStyle.Left, Width = 22, SizeMode = PictureBoxSizeMode.CenterImage };
        private readonly Label m_label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
        private readonly Button m_close = new Button { Dock = DockStyle.Right, Width = 22, Text = "×", FlatStyle = FlatStyle.Flat, Visible = false };
        private readonly ToolTip m_toolTip = new ToolTip();
        private string m_toolTipText;

        public PopupMessageBar()
        {
            Dock = DockStyle.Top;
            Height = 22;
            BackColor = SystemColors.Info;
            ForeColor = SystemColors.InfoText;
            m_close.FlatAppearance.BorderSize = 0;
            Controls.Add(m_label); Controls.Add(m_picture); Controls.Add(m_close);
            m_label.Click += (s, e) => OnClick(e);
            m_picture.Click += (s, e) => OnClick(e);
            m_close.Click += (s, e) => Hide();
            Visible = false;
        }

        /// <summary>Creates the bar at the top of the given control.</summary>
        public PopupMessageBar(Control parent) : this()
        {
            if (parent != null) { parent.Controls.Add(this); SendToBack(); }
        }

        public Image Image { get { return m_picture.Image; } set { m_picture.Image = value; m_picture.Visible = value != null; } }

        public string Message { get { return m_label.Text; } set { m_label.Text = value ?? string.Empty; } }

        public string ToolTip { get { return m_toolTipText; } set { m_toolTipText = value; m_toolTip.SetToolTip(m_label, value); } }

        /// <summary>Whether a close button is shown.</summary>
        public bool AllowCloseButton { get { return m_close.Visible; } set { m_close.Visible = value; } }

        /// <summary>Whether the parent gives the bar its own room (the bar is docked) rather than the bar lying over it.</summary>
        public bool ResizeParent { get; set; } = true;

        public new void Show()
        {
            if (!ResizeParent) { Dock = DockStyle.None; Width = Parent?.ClientSize.Width ?? Width; Location = Point.Empty; }
            else Dock = DockStyle.Top;
            Visible = true;
            BringToFront();
        }

        public new void Hide() { Visible = false; }

        protected override void Dispose(bool disposing) { if (disposing) m_toolTip.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>The message bar in the application's colour theme.</summary>
    public class PopupMessageBarThemed : PopupMessageBar
    {
        public PopupMessageBarThemed() { BackColor = Color.FromArgb(255, 250, 225); }
        public PopupMessageBarThemed(Control parent) : this() { if (parent != null) { parent.Controls.Add(this); SendToBack(); } }
    }

    /// <summary>An error provider that also remembers which controls have an error.</summary>
    public class ExtendedErrorProvider : ErrorProvider
    {
        private readonly Dictionary<Control, string> m_errors = new Dictionary<Control, string>();

        public ExtendedErrorProvider() { BlinkStyle = ErrorBlinkStyle.NeverBlink; }
        public ExtendedErrorProvider(IContainer container) : base(container) { BlinkStyle = ErrorBlinkStyle.NeverBlink; }

        public new void SetError(Control control, string value)
        {
            base.SetError(control, value);
            if (string.IsNullOrEmpty(value)) m_errors.Remove(control); else m_errors[control] = value;
        }

        public bool HasErrors => m_errors.Count > 0;
        public bool HasError(Control control) => m_errors.ContainsKey(control);
        /// <summary>Whether any control has an error; focusControl moves the focus to the first of them.</summary>
        public bool CheckForErrors(bool focusControl)
        {
            var first = m_errors.Keys.FirstOrDefault(c => !c.IsDisposed);
            if (first != null && focusControl) first.Focus();
            return first != null;
        }

        public void ClearErrors() { foreach (Control c in new List<Control>(m_errors.Keys)) SetError(c, string.Empty); }
    }
}
