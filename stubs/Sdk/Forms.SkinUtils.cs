// Stand-in for the client SDK's themes and images: colours of the current theme applied to Windows Forms controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Autodesk.DataManagement.Client.Framework.Forms.SkinUtils
{
    /// <summary>The themes the application offers.</summary>
    public enum Theme { LightTheme = 0, DarkTheme = 1, ClassicBlueTheme = 2 }

    /// <summary>Colours of the current theme.</summary>
    public static class ThemeState
    {
        static bool Dark => WinFormsTheme.Instance.CurrentTheme == Theme.DarkTheme;
        public static Color WindowColor => Dark ? Color.FromArgb(59, 68, 83) : SystemColors.Window;
        public static Color WindowTextColor => Dark ? Color.FromArgb(245, 245, 245) : SystemColors.WindowText;
        public static Color GrayTextColor => Dark ? Color.FromArgb(160, 160, 160) : SystemColors.GrayText;
        public static Color HyperLinkColor => Dark ? Color.FromArgb(110, 180, 255) : Color.FromArgb(0, 102, 204);
        public static Color BrowserTextColor => WindowTextColor;
        public static Brush TextColorBrush => Dark ? s_darkText : SystemBrushes.WindowText;
        static readonly Brush s_darkText = new SolidBrush(Color.FromArgb(245, 245, 245));
    }

    /// <summary>Applies the current theme to forms and controls and tells listeners when it changes.</summary>
    public class WinFormsTheme
    {
        public static WinFormsTheme Instance { get; } = new WinFormsTheme();

        /// <summary>The theme the application starts with.</summary>
        public static Theme InitTheme => Theme.LightTheme;

        /// <summary>The theme the user chose last, kept with the preferences the options dialog shares ("Explorer Options", "CurrentSkin").</summary>
        public Theme CurrentTheme { get; private set; } = (Theme)Library.ApplicationPreferences.Get("Explorer Options", "CurrentSkin", (int)InitTheme);

        /// <summary>True for the default (light) theme.</summary>
        public bool IsDefault => CurrentTheme == Theme.LightTheme;

        /// <summary>Raised after the theme changed.</summary>
        public event EventHandler OnApplyTheme;

        /// <summary>Switches the theme, themes the main form and tells the listeners.</summary>
        public void SetUpMainFormTheme(Form mainForm, Theme theme)
        {
            CurrentTheme = theme;
            Library.ApplicationPreferences.Set("Explorer Options", "CurrentSkin", (int)theme);
            if (mainForm != null) ApplyThemeToForm(mainForm);
            OnApplyTheme?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Sets the theme colours on the control and all its children, those added later among them.</summary>
        public void ApplyThemeToForm(Control control)
        {
            if (control == null) return;
            Apply(control);
        }

        public void ApplyTheme(Control control) => ApplyThemeToForm(control);

        public void ApplyThemeXtraTab(Control tabControl) => ApplyThemeToForm(tabControl);

        /// <summary>Bar and docking controllers carry no colours of their own here; their bars follow the form.</summary>
        public void ApplyThemeToLookAndFeel(object controller) { }

        /// <summary>The colours a control had before the dark theme changed them, to give them back (empty: the colour it takes from its parent).</summary>
        readonly System.Runtime.CompilerServices.ConditionalWeakTable<Control, Tuple<Color, Color, Color?>> m_original =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Control, Tuple<Color, Color, Color?>>();

        void Apply(Control c)
        {
            if (CurrentTheme == Theme.DarkTheme)
            {
                if (!m_original.TryGetValue(c, out _))
                    m_original.Add(c, Tuple.Create(c.BackColor == c.Parent?.BackColor ? Color.Empty : c.BackColor, c.ForeColor == c.Parent?.ForeColor ? Color.Empty : c.ForeColor, c is LinkLabel l0 ? l0.LinkColor : (Color?)null));
                c.BackColor = c is TextBoxBase || c is ListControl || c is ListView || c is TreeView || c is DataGridView ? ThemeState.WindowColor : Color.FromArgb(45, 52, 64);
                c.ForeColor = ThemeState.WindowTextColor;
                if (c is LinkLabel link) link.LinkColor = ThemeState.HyperLinkColor;
            }
            else if (m_original.TryGetValue(c, out var orig))
            {
                c.BackColor = orig.Item1; c.ForeColor = orig.Item2;
                if (c is LinkLabel link && orig.Item3.HasValue) link.LinkColor = orig.Item3.Value;
                m_original.Remove(c);
            }
            // Under the dark theme the selected node or row keeps the highlight colours without the focus (the system draws it in the light text on a light bar).
            if (c is TreeView tree) { tree.DrawMode = CurrentTheme == Theme.DarkTheme ? TreeViewDrawMode.OwnerDrawText : TreeViewDrawMode.Normal; tree.DrawNode -= DrawNode; tree.DrawNode += DrawNode; }
            if (c is ListView list) { list.OwnerDraw = CurrentTheme == Theme.DarkTheme; list.DrawColumnHeader -= DrawHeader; list.DrawColumnHeader += DrawHeader; list.DrawItem -= DrawItem; list.DrawItem += DrawItem; list.DrawSubItem -= DrawSubItem; list.DrawSubItem += DrawSubItem; }
            // A control added later (the tabs the shell shows for a new selection) takes the theme as it is added.
            c.ControlAdded -= OnControlAdded;
            c.ControlAdded += OnControlAdded;
            foreach (Control child in c.Controls) Apply(child);
        }

        void OnControlAdded(object sender, ControlEventArgs e) => Apply(e.Control);

        static void DrawHeader(object sender, DrawListViewColumnHeaderEventArgs e) => e.DrawDefault = true;
        static void DrawItem(object sender, DrawListViewItemEventArgs e) => e.DrawDefault = !e.Item.Selected || e.Item.ListView.ContainsFocus || e.Item.ListView.View != View.Details;
        static void DrawSubItem(object sender, DrawListViewSubItemEventArgs e) => DrawText(e.Graphics, e.SubItem.Text, e.Item.Font, e.Bounds, SystemColors.Highlight, SystemColors.HighlightText);

        /// <summary>Draws a node's text (an owner-drawn tree leaves each node's text on a white bar).</summary>
        static void DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            TreeNode n = e.Node;
            DrawText(e.Graphics, n.Text, n.NodeFont ?? n.TreeView.Font, n.Bounds, n.IsSelected ? SystemColors.Highlight : n.BackColor.IsEmpty ? n.TreeView.BackColor : n.BackColor, n.IsSelected ? SystemColors.HighlightText : n.ForeColor.IsEmpty ? n.TreeView.ForeColor : n.ForeColor);
        }

        static void DrawText(Graphics g, string text, Font font, Rectangle bounds, Color back, Color fore)
        {
            using (var brush = new SolidBrush(back)) g.FillRectangle(brush, bounds);
            TextRenderer.DrawText(g, text, font, bounds, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.Left | TextFormatFlags.NoPrefix);
        }
    }

    /// <summary>The images the dialogs show, drawn on request.</summary>
    public static class ImageResources
    {
        public enum ImageIds16 { Image_Category, Image_State }
        public enum ImageIds32 { Warning, PurgeHistory }

        static readonly Dictionary<string, Image> s_cache = new Dictionary<string, Image>();

        public static Image GetImage(ImageIds16 id) => Cached("16." + id, () =>
        {
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                if (id == ImageIds16.Image_Category) { g.FillRectangle(Brushes.SteelBlue, 2, 2, 12, 12); g.DrawRectangle(Pens.Navy, 2, 2, 11, 11); }
                else { g.FillEllipse(Brushes.SeaGreen, 2, 2, 12, 12); g.DrawEllipse(Pens.DarkGreen, 2, 2, 11, 11); }
            }
            return bmp;
        });

        public static Image GetImage(ImageIds32 id) => Cached("32." + id, () =>
            id == ImageIds32.Warning ? SystemIcons.Warning.ToBitmap() : SystemIcons.Information.ToBitmap());

        /// <summary>A 16x16 progress circle (an open arc).</summary>
        public static Image GetProgressCircle() => Cached("progress", () =>
        {
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp))
            using (var pen = new Pen(Color.DodgerBlue, 2))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawArc(pen, 2, 2, 11, 11, 0, 270);
            }
            return bmp;
        });

        static Image Cached(string key, Func<Image> make)
        {
            lock (s_cache)
            {
                if (!s_cache.TryGetValue(key, out var img)) s_cache[key] = img = make();
                return img;
            }
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Forms.Controls.Utils
{
    /// <summary>Tool strip renderer in the theme's colours that draws no border.</summary>
    public class ThemedToolStripRendererWithoutBorder : ToolStripProfessionalRenderer
    {
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) { }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Forms.Controls
{
    /// <summary>Find / replace dialog: search text, replace text, case and direction; subclasses do the searching.</summary>
    public class ThemedFindAndReplaceDialog : DevExpress.XtraEditors.XtraForm
    {
        public enum DialogTypes { DLG_FIND = 0, DLG_REPLACE = 1, DLG_FIND_NEXT = 2 }

        protected DevExpress.XtraEditors.SimpleButton m_findButton = new DevExpress.XtraEditors.SimpleButton();
        protected DevExpress.XtraEditors.SimpleButton m_replaceButton = new DevExpress.XtraEditors.SimpleButton();
        protected DevExpress.XtraEditors.SimpleButton m_replaceAllButton = new DevExpress.XtraEditors.SimpleButton();
        protected DevExpress.XtraEditors.SimpleButton m_closeButton = new DevExpress.XtraEditors.SimpleButton();
        protected HelpProvider m_helpProviderDialog = new HelpProvider();
        readonly TextBox m_findText = new TextBox();
        readonly TextBox m_replaceText = new TextBox();
        readonly CheckBox m_matchCase = new CheckBox();
        readonly RadioButton m_up = new RadioButton(), m_down = new RadioButton();
        readonly Label m_findLabel = new Label(), m_replaceLabel = new Label();
        readonly Panel m_matchPanel = new Panel();
        readonly ComboBox m_statusCombo = new ComboBox();
        readonly bool m_isReplace;

        public ThemedFindAndReplaceDialog() : this(false, string.Empty, false, true) { }

        public ThemedFindAndReplaceDialog(bool isReplace, string searchText, bool matchCase, bool searchDirDown)
        {
            m_isReplace = isReplace;
            SearchText = searchText ?? string.Empty;
            MatchCase = matchCase;
            SearchDirectionDown = searchDirDown;
            BuildLayout();
        }

        void BuildLayout()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = MinimizeBox = false; ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent; ClientSize = new Size(420, m_isReplace ? 150 : 120);
            m_findLabel.SetBounds(10, 14, 80, 20); m_findLabel.Text = "Find what:";
            m_findText.SetBounds(95, 12, 210, 22); m_findText.Text = SearchText;
            m_replaceLabel.SetBounds(10, 44, 80, 20); m_replaceLabel.Text = "Replace with:"; m_replaceLabel.Visible = m_isReplace;
            m_replaceText.SetBounds(95, 42, 210, 22); m_replaceText.Visible = m_isReplace;
            int y = m_isReplace ? 74 : 44;
            m_matchPanel.SetBounds(10, y, 295, 30);
            m_matchCase.SetBounds(0, 4, 100, 22); m_matchCase.Text = "Match case"; m_matchCase.Checked = MatchCase;
            m_up.SetBounds(120, 4, 60, 22); m_up.Text = "Up"; m_up.Checked = !SearchDirectionDown;
            m_down.SetBounds(185, 4, 70, 22); m_down.Text = "Down"; m_down.Checked = SearchDirectionDown;
            m_matchPanel.Controls.AddRange(new Control[] { m_matchCase, m_up, m_down });
            m_statusCombo.SetBounds(10, y + 34, 295, 22); m_statusCombo.Visible = false;
            m_findButton.SetBounds(315, 10, 95, 25); m_findButton.Text = "Find Next";
            m_replaceButton.SetBounds(315, 40, 95, 25); m_replaceButton.Text = "Replace"; m_replaceButton.Visible = m_isReplace;
            m_replaceAllButton.SetBounds(315, 70, 95, 25); m_replaceAllButton.Text = "Replace All"; m_replaceAllButton.Visible = m_isReplace;
            m_closeButton.SetBounds(315, m_isReplace ? 100 : 40, 95, 25); m_closeButton.Text = "Close"; m_closeButton.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { m_findLabel, m_findText, m_replaceLabel, m_replaceText, m_matchPanel, m_statusCombo, m_findButton, m_replaceButton, m_replaceAllButton, m_closeButton });
            AcceptButton = m_findButton; CancelButton = m_closeButton;
            m_findButton.Click += (s, e) => { ReadInputs(); OnFindButtonClick(); };
            m_replaceButton.Click += (s, e) => { ReadInputs(); OnReplaceButtonClick(); };
            m_replaceAllButton.Click += (s, e) => { ReadInputs(); OnReplaceAllButtonClick(); };
        }

        void ReadInputs()
        {
            SearchText = m_findText.Text; ReplaceText = m_replaceText.Text;
            MatchCase = m_matchCase.Checked; SearchDirectionDown = m_down.Checked;
        }

        /// <summary>The text searched for.</summary>
        public string SearchText { get; set; }
        /// <summary>Same as SearchText.</summary>
        public string FindText => SearchText;
        public string ReplaceText { get; set; } = string.Empty;
        public bool MatchCase { get; set; }
        public bool SearchDirectionDown { get; set; }
        /// <summary>Set by the subclass once a match was found in this dialog's life.</summary>
        public bool SearchTextFound { get; set; }
        /// <summary>Set by the subclass when a search found no further match.</summary>
        public bool ReachedEnd { get; set; }
        public bool MatchPanelVisible { get => m_matchPanel.Visible; set => m_matchPanel.Visible = value; }
        public bool StatusComboSearchVisible { get => m_statusCombo.Visible; set => m_statusCombo.Visible = value; }

        protected virtual void OnFindButtonClick() { }
        protected virtual void OnReplaceButtonClick() { }
        protected virtual void OnReplaceAllButtonClick() { }

        /// <summary>Starts a search; the subclass moves to the next match.</summary>
        public virtual void FindNext() { ReachedEnd = false; }
    }
}
