// Stand-in for the host explorer shell: its dialog bases, wizards, restriction and warning dialogs, built on Windows Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Explorer.Framework
{
    /// <summary>Base of the explorer's dialogs: help provider, message bar, remembered position.</summary>
    public class ExplorerDialog : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>The help provider the designer code of the dialogs sets up.</summary>
        protected HelpProvider m_helpProviderDialog = new HelpProvider();

        public ExplorerDialog()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            PopupMessageBarControl = new Connectivity.Common.PopupMessageBar { Visible = false };
            Controls.Add(PopupMessageBarControl);
            Load += (s, e) => { RestoreLocation(); TakeButtonResultsAfterClick(this); m_resultSet = false; CommonDialog_Load(s, e); };
            FormClosed += (s, e) => SaveLocation();
        }

        private bool m_resultSet;

        /// <summary>The dialog's result; a button's Click handler that sets it (None keeps the dialog open) overrides the button's own.</summary>
        public new DialogResult DialogResult { get => m_clicked != DialogResult.None && !m_resultSet ? m_clicked : base.DialogResult; set { m_resultSet = true; base.DialogResult = value; } }

        /// <summary>The result of the button whose Click handlers run: as in .NET, they read it as the dialog's result.</summary>
        private DialogResult m_clicked;

        /// <summary>
        /// Under Mono a button's DialogResult closes a modal dialog before the button's Click handlers run, so a handler that
        /// finds the input wrong cannot keep it open by setting None. As in .NET, the button's result is taken after its
        /// handlers, unless one of them set DialogResult.
        /// </summary>
        private void TakeButtonResultsAfterClick(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button b)
                {
                    DialogResult result = b.DialogResult;
                    b.DialogResult = DialogResult.None;
                    if (b is DevExpress.XtraEditors.SimpleButton sb) sb.Clicking += (s, e) => m_clicked = result;
                    b.Click += (s, e) => { m_clicked = DialogResult.None; if (!m_resultSet && result != DialogResult.None) base.DialogResult = result; m_resultSet = false; };
                }
                TakeButtonResultsAfterClick(c);
            }
        }

        public string HelpKeyword { get; set; }
        /// <summary>Whether the dialog reopens where it was closed (kept under PersistKey).</summary>
        public bool PersistLocation { get; set; }
        public string PersistKey { get; set; }
        public Connectivity.Common.PopupMessageBar PopupMessageBarControl { get; }
        public DevExpress.XtraBars.BarManager BarManager { get; set; }

        protected virtual void CommonDialog_Load(object sender, EventArgs e) { }

        /// <summary>Shows the dialog's help topic (the shell has no help files: it says which topic).</summary>
        public void ShowHelp() => MessageBox.Show(this, "Help topic: " + (HelpKeyword ?? m_helpProviderDialog.GetHelpKeyword(this) ?? Text), Text);

        private string PrefKey => "DialogLocation." + (PersistKey ?? GetType().FullName);

        private void RestoreLocation()
        {
            if (!PersistLocation) return;
            string v = ExplorerApp.GlobalPreferences.Get("Dialogs", PrefKey, "");
            string[] p = v.Split(',');
            if (p.Length == 2 && int.TryParse(p[0], out int x) && int.TryParse(p[1], out int y)) { StartPosition = FormStartPosition.Manual; Location = new Point(x, y); }
        }

        private void SaveLocation() { if (PersistLocation) ExplorerApp.GlobalPreferences.Set("Dialogs", PrefKey, Location.X + "," + Location.Y); }
    }

    /// <summary>Base of the themed dialogs.</summary>
    public class XtraExplorerDialog : ExplorerDialog
    {
        public XtraExplorerDialog()
        {
            Load += (s, e) =>
            {
                XtraCommonDialog_Load(s, e); OnApplyTheme(s, e);
                if (!AddThemeChangedHandler) return;
                Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.OnApplyTheme += OnApplyTheme;
                FormClosed += (o, a) => Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.OnApplyTheme -= OnApplyTheme;
            };
        }

        /// <summary>Whether OnApplyTheme runs again when the application theme changes.</summary>
        public bool AddThemeChangedHandler { get; set; }
        protected virtual void XtraCommonDialog_Load(object sender, EventArgs e) { }
        /// <summary>Applies the current theme to the dialog and its controls.</summary>
        protected virtual void OnApplyTheme(object sender, EventArgs e) => Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
    }

    /// <summary>State of a wizard button that pages switch.</summary>
    public class WizardButtonStyle
    {
        private readonly Button m_button;
        public WizardButtonStyle(Button button) { m_button = button; }
        public bool Enabled { get => m_button.Enabled; set => m_button.Enabled = value; }
        public bool Visible { get => m_button.Visible; set => m_button.Visible = value; }
        public string Text { get => m_button.Text; set => m_button.Text = value; }
    }

    /// <summary>A wizard: pages (user controls) shown one after another, Back/Next/Cancel, one data model shared by the pages.</summary>
    public abstract class WizardBase : Form
    {
        private readonly List<Tuple<string, Type>> m_pageTypes = new List<Tuple<string, Type>>();
        private readonly Dictionary<int, Control> m_pages = new Dictionary<int, Control>();
        private readonly Panel m_host = new Panel { Dock = DockStyle.Fill };
        private readonly Label m_title = new Label { Dock = DockStyle.Top, Height = 28, Font = new Font(SystemFonts.DefaultFont.FontFamily, 10f, FontStyle.Bold), Padding = new Padding(6, 6, 0, 0) };
        private readonly Button m_back = new Button { Text = "< Back", Width = 80 };
        private readonly Button m_next = new Button { Text = "Next >", Width = 80 };
        private readonly Button m_cancel = new Button { Text = "Cancel", Width = 80 };
        private int m_index = -1;

        protected WizardBase()
        {
            Size = new Size(760, 560);
            StartPosition = FormStartPosition.CenterParent;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            buttons.Controls.AddRange(new Control[] { m_cancel, m_next, m_back });
            PopupMessageBarControl = new Connectivity.Common.PopupMessageBar { Visible = false };
            Controls.Add(m_host);
            Controls.Add(PopupMessageBarControl);
            Controls.Add(m_title);
            Controls.Add(buttons);
            BackButtonStyle = new WizardButtonStyle(m_back);
            NextButtonStyle = new WizardButtonStyle(m_next);
            CancelButtonStyle = new WizardButtonStyle(m_cancel);
            AcceptButton = m_next;
            CancelButton = m_cancel;
            m_back.Click += (s, e) => { BackButtonHit = true; NextButtonHit = false; if (PageBack()) PreviousPage(); };
            m_next.Click += (s, e) => { NextButtonHit = true; BackButtonHit = false; if (PageNext()) NextPage(); };
            m_cancel.Click += (s, e) => { CancelButtonEvent?.Invoke(this, EventArgs.Empty); DialogResult = DialogResult.Cancel; Close(); };
            Load += (s, e) =>
            {
                // A pre-check that answers false stops the wizard before it opens.
                if (LoadPreCheck != null && !LoadPreCheck(this, EventArgs.Empty)) { DialogResult = DialogResult.Cancel; Close(); return; }
                if (!IsDisposed && m_pageTypes.Count > 0) ShowPage(0);
            };
        }

        public object DataModel { get; set; }
        public string HelpKey { get; set; }
        public string WizardName { get => Text; set => Text = value; }
        public bool ForceCreateNewPage { get; set; }
        public bool BackButtonHit { get; private set; }
        public bool NextButtonHit { get; private set; }
        public WizardButtonStyle BackButtonStyle { get; }
        public WizardButtonStyle NextButtonStyle { get; }
        public WizardButtonStyle CancelButtonStyle { get; }
        public Connectivity.Common.PopupMessageBar PopupMessageBarControl { get; }
        public Control CurrentPage => m_index >= 0 && m_pages.TryGetValue(m_index, out Control c) ? c : null;

        public delegate bool LoadPreCheckHandler(object sender, EventArgs e);
        /// <summary>Asked before the wizard opens; false stops it.</summary>
        public event LoadPreCheckHandler LoadPreCheck;
        public event EventHandler CancelButtonEvent;

        public void AddPage(string title, Type pageType) => m_pageTypes.Add(Tuple.Create(title, pageType));

        public void NextPage()
        {
            if (m_index + 1 < m_pageTypes.Count) ShowPage(m_index + 1);
            else { DialogResult = DialogResult.OK; Close(); }
        }

        public void PreviousPage() { if (m_index > 0) ShowPage(m_index - 1); }

        protected abstract bool PageNext();
        protected abstract bool PageBack();

        private void ShowPage(int index)
        {
            m_index = index;
            if (ForceCreateNewPage && m_pages.TryGetValue(index, out Control old)) { m_pages.Remove(index); old.Dispose(); }
            ForceCreateNewPage = false;
            if (!m_pages.TryGetValue(index, out Control page))
            {
                Type t = m_pageTypes[index].Item2;
                var ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(this));
                page = (Control)(ctor != null ? ctor.Invoke(new object[] { this }) : Activator.CreateInstance(t));
                page.Dock = DockStyle.Fill;
                m_pages[index] = page;
            }
            m_host.Controls.Clear();
            m_host.Controls.Add(page);
            // A page that passed itself over on loading (NextPage or PreviousPage) has shown another one.
            if (m_index != index) return;
            m_title.Text = m_pageTypes[index].Item1;
            BackButtonStyle.Enabled = index > 0;
            NextButtonStyle.Text = index == m_pageTypes.Count - 1 ? "Finish" : "Next >";
            OnPageShown(page);
        }

        protected virtual void OnPageShown(Control page) { }
    }

    public class ThemedWizardDialog : WizardBase
    {
        public interface IPage
        {
            bool OnNextButtonPressed(ThemedWizardDialog wizard);
            bool OnBackButtonPressed(ThemedWizardDialog wizard);
        }

        protected override bool PageNext() => !(CurrentPage is IPage p) || p.OnNextButtonPressed(this);
        protected override bool PageBack() => !(CurrentPage is IPage p) || p.OnBackButtonPressed(this);
    }

    public class WizardDialog : WizardBase
    {
        public interface IPage
        {
            bool OnNextButtonPressed(WizardDialog wizard);
            bool OnBackButtonPressed(WizardDialog wizard);
        }

        protected override bool PageNext() => !(CurrentPage is IPage p) || p.OnNextButtonPressed(this);
        protected override bool PageBack() => !(CurrentPage is IPage p) || p.OnBackButtonPressed(this);
    }

    /// <summary>Lists what a command could not do, with reasons, and asks how to go on.</summary>
    public class RestrictionsDialog : Form
    {
        public interface IRestrictionReasonPair
        {
            string Restriction { get; }
            string Reason { get; }
        }

        public enum RestrictionForIcon { None, FileFailed, FolderFailed, Warning }

        public class RestrictionReasonPair : IRestrictionReasonPair
        {
            public RestrictionReasonPair() { }
            public RestrictionReasonPair(object restriction, object reason)
            {
                Restriction = restriction?.ToString();
                Reason = reason is Exception ex ? ex.Message : reason?.ToString();
            }
            public RestrictionReasonPair(object restriction, RestrictionForIcon icon) { Restriction = restriction?.ToString(); Icon = icon; }
            /// <summary>What is restricted, as shown (callers compare and key it as text).</summary>
            public string Restriction { get; set; }
            public string Reason { get; set; }
            public RestrictionForIcon Icon { get; }
            public override string ToString() => Restriction + ": " + Reason;
        }

        public enum DialogType { Default, Question, Error, Warning, Information, Notification, WarningQuestion, YesNo, Cant, DoWhat, Single }
        public enum ButtonConfiguration { Ok, OK, Close, YesNo, YesNoCancel, YesNoCancel_CancelDefault, OkCancel, AbortRetryIgnore, NoButton }

        private readonly Label m_title = new Label { Dock = DockStyle.Top, Height = 24, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly Label m_info = new Label { Dock = DockStyle.Top, Height = 40 };
        private readonly Label m_warning = new Label { Dock = DockStyle.Bottom, Height = 30 };
        private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly FlowLayoutPanel m_buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
        private readonly CheckBox m_override = new CheckBox { Dock = DockStyle.Bottom, Visible = false };
        private readonly Label m_overrideExplanation = new Label { Dock = DockStyle.Bottom, Height = 30, Visible = false };

        public RestrictionsDialog() : this(new ArrayList()) { }

        public RestrictionsDialog(ArrayList restrictions)
        {
            Restrictions = restrictions ?? new ArrayList();
            Size = new Size(560, 400);
            StartPosition = FormStartPosition.CenterParent;
            m_list.Columns.Add("Item", 220);
            m_list.Columns.Add("Restriction", 300);
            Controls.Add(m_list);
            Controls.Add(m_info);
            Controls.Add(m_title);
            Controls.Add(m_warning);
            Controls.Add(m_overrideExplanation);
            Controls.Add(m_override);
            Controls.Add(m_buttons);
            Load += (s, e) => Fill();
        }

        public ArrayList Restrictions { get; set; }
        public DialogType Type { get; set; }
        /// <summary>Yes and No unless the caller asks for others (callers that leave it stop on No or Cancel, or go on with Yes).</summary>
        public ButtonConfiguration Buttons { get; set; } = ButtonConfiguration.YesNo;
        public bool ItemsDisplay { get; set; } = true;
        public bool ShowDetails { get; set; }
        public bool ShowRestrictionTableLabel { get; set; } = true;
        public bool HasOverride { get; set; }
        public bool OverrideEnabled => m_override.Checked;

        public void SetMessagesExplicit(string title, string info, string warning, string listing)
        {
            Text = title; m_title.Text = title; m_info.Text = info; m_warning.Text = warning;
            if (!string.IsNullOrEmpty(listing)) m_list.Columns[1].Text = listing;
        }

        public void SetMessagesExplicitWithOverride(string title, string info, string warning, string listing, string overrideText, string overrideExplanation)
        {
            SetMessagesExplicit(title, info, warning, listing);
            HasOverride = true;
            m_override.Text = overrideText;
            m_overrideExplanation.Text = overrideExplanation;
        }

        public void SetColumnHeadersExplicit(string first, string second)
        {
            if (!string.IsNullOrEmpty(first)) m_list.Columns[0].Text = first;
            if (!string.IsNullOrEmpty(second)) m_list.Columns[1].Text = second;
        }

        static string NameOf(object o) => ((o as IRestrictionReasonPair)?.Restriction ?? o)?.ToString() ?? "";
        /// <summary>A pair's reason, or a restriction group's messages (the plug-in's commands hand groups).</summary>
        static string ReasonOf(object o) => o is Connectivity.Services.Document.RestrictionGroup g ? string.Join(" ", g.GetMessages()) : (o as IRestrictionReasonPair)?.Reason ?? "";

        private void Fill()
        {
            m_list.Visible = ItemsDisplay;
            // The list hidden for a single restriction: its reason goes in the text.
            if (!ItemsDisplay && Restrictions.Count == 1 && (Restrictions[0] is IRestrictionReasonPair || Restrictions[0] is Connectivity.Services.Document.RestrictionGroup))
            {
                m_info.Text += Environment.NewLine + NameOf(Restrictions[0]) + ": " + ReasonOf(Restrictions[0]);
                m_info.Height = 80;
            }
            m_override.Visible = m_overrideExplanation.Visible = HasOverride;
            foreach (object o in Restrictions)
                m_list.Items.Add(new ListViewItem(new[] { NameOf(o), ReasonOf(o) }));
            void Add(string text, DialogResult r) { Button b = new Button { Text = text, DialogResult = r, Width = 80 }; m_buttons.Controls.Add(b); }
            switch (Buttons)
            {
                case ButtonConfiguration.YesNo: Add("No", DialogResult.No); Add("Yes", DialogResult.Yes); break;
                case ButtonConfiguration.YesNoCancel:
                case ButtonConfiguration.YesNoCancel_CancelDefault: Add("Cancel", DialogResult.Cancel); Add("No", DialogResult.No); Add("Yes", DialogResult.Yes); break;
                case ButtonConfiguration.OkCancel: Add("Cancel", DialogResult.Cancel); Add("OK", DialogResult.OK); break;
                case ButtonConfiguration.AbortRetryIgnore: Add("Ignore", DialogResult.Ignore); Add("Retry", DialogResult.Retry); Add("Abort", DialogResult.Abort); break;
                case ButtonConfiguration.NoButton: break;
                // Close goes on (OK) while the override box is ticked: the caller then deletes anyway.
                case ButtonConfiguration.Close: Add("Close", DialogResult.Cancel); m_override.CheckedChanged += (s, e) => ((Button)m_buttons.Controls[0]).DialogResult = m_override.Checked ? DialogResult.OK : DialogResult.Cancel; break;
                default: Add("OK", DialogResult.OK); break;
            }
            // Return takes Yes or OK (Cancel where that is the default); Escape takes Cancel, else No.
            Button Of(string text) => m_buttons.Controls.OfType<Button>().FirstOrDefault(b => b.Text == text);
            AcceptButton = Buttons == ButtonConfiguration.YesNoCancel_CancelDefault ? Of("Cancel") : Of("Yes") ?? Of("OK");
            CancelButton = Of("Cancel") ?? Of("No");
        }
    }

    /// <summary>Builds the restrictions form for a list of restriction/reason pairs.</summary>
    public static class RestrictionUtil
    {
        public static RestrictionsForm BuildRestrictionsForm(IList pairs, string title, string info, string infoPlural, string warning, string listing)
        {
            RestrictionsForm form = new RestrictionsForm(new ArrayList(pairs ?? new ArrayList()));
            form.SetMessagesExplicit(title, (pairs?.Count ?? 0) > 1 && !string.IsNullOrEmpty(infoPlural) ? infoPlural : info, warning, listing);
            form.Type = RestrictionsDialog.DialogType.Warning;
            return form;
        }

        public static RestrictionsForm BuildRestrictionsFormExt(IList pairs, string title, string info, string infoPlural, string warning, string listing,
            string complexInfo, string complexQuestion, int numItems)
        {
            bool complex = numItems > (pairs?.Count ?? 0);
            RestrictionsForm form = BuildRestrictionsForm(pairs, title, complex && !string.IsNullOrEmpty(complexInfo) ? complexInfo : info, infoPlural,
                complex && !string.IsNullOrEmpty(complexQuestion) ? complexQuestion : warning, listing);
            if (complex) form.Buttons = RestrictionsDialog.ButtonConfiguration.YesNo;
            return form;
        }

        /// <summary>As above, with a check box text/tool tip and the counts of all items and of those to leave out.</summary>
        public static RestrictionsForm BuildRestrictionsFormExt(IList pairs, string title, string info, string infoPlural, string warning, string buttonsInfo,
            string checkBoxText, string checkBoxToolTip, int numItems, int numToRemove)
        {
            RestrictionsForm form = BuildRestrictionsForm(pairs, title, info, infoPlural, warning + (string.IsNullOrEmpty(buttonsInfo) ? "" : " " + buttonsInfo), null);
            form.Buttons = numToRemove < numItems ? RestrictionsDialog.ButtonConfiguration.YesNo : RestrictionsDialog.ButtonConfiguration.Ok;
            return form;
        }
    }

    /// <summary>A form listing restrictions.</summary>
    public class RestrictionsForm : RestrictionsDialog
    {
        public RestrictionsForm() : base(new ArrayList()) { }
        public RestrictionsForm(ArrayList restrictions) : base(restrictions) { }
    }

    /// <summary>A warning with an optional "don't show again" check box.</summary>
    public class GenericWarningForm : Form
    {
        public enum GenericWarningFormType { OK, YesNo, OKCancel }

        private readonly Label m_message = new Label { Dock = DockStyle.Fill, Padding = new Padding(8) };
        private readonly Label m_question = new Label { Dock = DockStyle.Bottom, Height = 24, Padding = new Padding(8, 0, 0, 0) };
        private readonly CheckBox m_dontShow = new CheckBox { Dock = DockStyle.Bottom, Text = "Don't show this again", Padding = new Padding(8, 0, 0, 0) };
        private readonly FlowLayoutPanel m_buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };

        public GenericWarningForm()
        {
            Size = new Size(460, 220);
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { m_message, m_question, m_dontShow, m_buttons });
            Load += (s, e) =>
            {
                m_dontShow.Visible = ShowDontShowAgainOption;
                if (Type == GenericWarningFormType.YesNo) { AddButton("No", DialogResult.No); AddButton("Yes", DialogResult.Yes); }
                else if (Type == GenericWarningFormType.OKCancel) { AddButton("Cancel", DialogResult.Cancel); AddButton("OK", DialogResult.OK); }
                else AddButton("OK", DialogResult.OK);
            };
        }

        /// <summary>Yes or OK takes Return, No or Cancel Escape.</summary>
        private void AddButton(string text, DialogResult r)
        {
            Button b = new Button { Text = text, DialogResult = r, Width = 80 };
            m_buttons.Controls.Add(b);
            if (r == DialogResult.Yes || r == DialogResult.OK) AcceptButton = b; else CancelButton = b;
        }

        /// <summary>Yes/No unless set: the callers that leave it go on only on Yes.</summary>
        public GenericWarningFormType Type { get; set; } = GenericWarningFormType.YesNo;
        public string Message { get => m_message.Text; set => m_message.Text = value; }
        public string QuestionText { get => m_question.Text; set => m_question.Text = value; }
        public string DontShowAgainText { get => m_dontShow.Text; set => m_dontShow.Text = value; }
        public bool ShowDontShowAgainOption { get; set; }
        public bool DontShowAgain => m_dontShow.Checked;

        public DialogResult ThreadSafeShowDialog()
        {
            Form owner = ExplorerApp.Application?.ExplorerForm;
            if (owner != null && owner.InvokeRequired) return (DialogResult)owner.Invoke(new Func<DialogResult>(() => ShowDialog(owner)));
            return ShowDialog(owner);
        }
    }

    /// <summary>Asks to confirm the deletion of the selected objects.</summary>
    public class DeleteConfirmForm : Form
    {
        public DeleteConfirmForm(ArrayList selections, bool usesTrashBin)
        {
            Size = new Size(420, 300);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Delete";
            ListBox list = new ListBox { Dock = DockStyle.Fill };
            foreach (object o in selections ?? new ArrayList()) list.Items.Add((o as IExplorerObject)?.Name ?? o?.ToString());
            Label info = new Label { Dock = DockStyle.Top, Height = 36, Text = usesTrashBin ? "Move the selected items to the trash bin?" : "Permanently delete the selected items?" };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
            // The plug-in deletes on OK (DeleteUtil): Yes answers OK.
            Button yes = new Button { Text = "Yes", DialogResult = DialogResult.OK }, no = new Button { Text = "No", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { no, yes });
            // Return answers Yes, Escape No.
            AcceptButton = yes; CancelButton = no;
            Controls.AddRange(new Control[] { list, info, buttons });
        }
    }

    /// <summary>A simple progress form with three lines of text.</summary>
    public class ProgressBarForm : Form
    {
        private readonly ProgressBar m_bar = new ProgressBar { Dock = DockStyle.Bottom };
        private readonly Label m_l1 = new Label { Dock = DockStyle.Top }, m_l2 = new Label { Dock = DockStyle.Top }, m_l3 = new Label { Dock = DockStyle.Top };

        public ProgressBarForm()
        {
            Size = new Size(420, 160);
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { m_bar, m_l3, m_l2, m_l1 });
        }

        public int Progress { get => m_bar.Value; set => m_bar.Value = Math.Max(m_bar.Minimum, Math.Min(m_bar.Maximum, value)); }
        public string Label1Text { get => m_l1.Text; set => m_l1.Text = value; }
        public string Label2Text { get => m_l2.Text; set => m_l2.Text = value; }
        public string Label3Text { get => m_l3.Text; set => m_l3.Text = value; }
    }

    /// <summary>Shows an object's properties (name/value pairs) from a property holder.</summary>
    public class PropertiesFormBase : Form
    {
        protected readonly ListView Grid = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable, Name = "m_generalList" };

        /// <summary>The rows a folder's properties offer: label, then the property holder's member.</summary>
        private static readonly string[][] Rows = { new[] { "Name", "InitFolderName" }, new[] { "Location", "InitFolderLocation" }, new[] { "Working folder", "CurrentWorkingFolder" }, new[] { "Sub-folders", "InitFolderNumberOfChildren" } };

        public PropertiesFormBase(object model, string title)
        {
            Model = model;
            Text = title;
            Size = new Size(560, 520);
            StartPosition = FormStartPosition.CenterParent;
            Grid.Columns.Add("Property", 160);
            Grid.Columns.Add("Value", 360);
            foreach (string[] row in Rows)
                if (model.GetType().GetProperty(row[1]) is System.Reflection.PropertyInfo p) Grid.Items.Add(new ListViewItem(new[] { row[0], Convert.ToString(p.GetValue(model)) }));
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK });
            CancelButton = cancel;
            Controls.Add(Grid);
            Controls.Add(buttons);
        }

        public object Model { get; }
    }

    /// <summary>A file's properties and the plug-in's tabs that take them (general, security), committed as the folder's are.</summary>
    public class FilePropertiesForm : FolderPropertiesForm
    {
        public FilePropertiesForm(object fileProperties) : base(fileProperties, "File Properties") { }
    }

    /// <summary>
    /// A folder's properties and the plug-in's tabs that take them (security). OK has each tab say whether the dialog may
    /// close, asks how a security change reaches the sub-folders (the plug-in's PropagateForm), then has each tab commit.
    /// </summary>
    public class FolderPropertiesForm : PropertiesFormBase
    {
        private readonly List<Control> m_pages;
        private bool m_permissionChanged;

        public FolderPropertiesForm(object folderProperties) : this(folderProperties, "Folder Properties") { }

        protected FolderPropertiesForm(object folderProperties, string title) : base(folderProperties, title)
        {
            List<Tuple<string, Control>> pages = ExplorerForm.PropertyPages(folderProperties);
            m_pages = pages.Select(p => p.Item2).ToList();
            TabControl tabs = new TabControl { Dock = DockStyle.Fill, Name = "m_tabs" };
            Controls.Remove(Grid);
            // The properties' own list, unless the plug-in gives its own general tab (a file's).
            if (!pages.Any(p => p.Item1 == "General")) { tabs.TabPages.Add(new TabPage("General")); tabs.TabPages[0].Controls.Add(Grid); }
            foreach (Tuple<string, Control> p in pages)
            {
                TabPage page = new TabPage(p.Item1);
                p.Item2.Dock = DockStyle.Fill;
                page.Controls.Add(p.Item2);
                tabs.TabPages.Add(page);
            }
            Controls.Add(tabs);
            tabs.BringToFront();
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) e.Cancel = !Commit(); };
        }

        /// <summary>The tab's interface property of this name, or calls its interface method with the arguments it takes (tabs implement the plug-in's interface).</summary>
        private static object Call(Control page, string member, params object[] args)
        {
            foreach (Type i in page.GetType().GetInterfaces())
            {
                if (args.Length == 0 && i.GetProperty(member) != null) return i.GetProperty(member).GetValue(page);
                if (args.Length > 0 && i.GetMethod(member) != null) return i.GetMethod(member).Invoke(page, args.Take(i.GetMethod(member).GetParameters().Length).ToArray());
            }
            return null;
        }

        private bool Commit()
        {
            if (m_pages.Any(p => Call(p, "ValidateToDismiss") is false)) return false;
            object security = Model.GetType().GetProperty("EntitySecurityProperties")?.GetValue(Model);
            // Override edits stay in the cached override list until the tabs commit.
            m_permissionChanged = new[] { "Modified", "CachedOverrideAclModified" }.Any(m => security?.GetType().GetProperty(m)?.GetValue(security) is true);
            if (m_permissionChanged && Model.GetType().GetProperty("InitFolderNumberOfChildren")?.GetValue(Model) is int n && n > 0)
                using (Form propagate = (Form)Activator.CreateInstance(Model.GetType().Assembly.GetType("Connectivity.Explorer.Document.PropagateForm", true)))
                {
                    if (propagate.ShowDialog(this) != DialogResult.OK) return false;
                    security.GetType().GetMethod("SetPropagationType")?.Invoke(security, new[] { propagate.GetType().GetProperty("PropagatePermissionsType").GetValue(propagate) });
                }
            foreach (Control p in m_pages) Call(p, "UpdateInformation", true);
            return true;
        }

        public bool IsPermissionChanged() => m_permissionChanged;
    }

    /// <summary>A custom object's properties on the plug-in's tabs that take them (general, security), committed as the folder's are.</summary>
    public class CustomEntityPropertiesForm : FolderPropertiesForm
    {
        public CustomEntityPropertiesForm(object customEntityProperties) : base(customEntityProperties, "Properties") { }
    }

    /// <summary>Edits a label's name and comment (the caller writes it to the server).</summary>
    public class EditLabelForm : Form
    {
        private readonly TextBox m_name = new TextBox { Dock = DockStyle.Top, Name = "m_labelNameTextBox", TabIndex = 0 };
        private readonly TextBox m_comment = new TextBox { Dock = DockStyle.Fill, Multiline = true, Name = "m_labelCommentTextBox", TabIndex = 1 };

        public EditLabelForm(object labelOrFolder)
        {
            Target = labelOrFolder;
            Text = "Label";
            Size = new Size(380, 260);
            StartPosition = FormStartPosition.CenterParent;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add((Button)(CancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel }));
            buttons.Controls.Add((Button)(AcceptButton = new Button { Text = "OK", DialogResult = DialogResult.OK }));
            Controls.Add(m_comment);
            Controls.Add(new Label { Text = "Comment", Dock = DockStyle.Top });
            Controls.Add(m_name);
            Controls.Add(new Label { Text = "Name", Dock = DockStyle.Top });
            Controls.Add(buttons);
            if (labelOrFolder is Connectivity.Services.Document.Label label) { LabelName = label.Name; Comment = label.Comment; }
            FormClosing += (s, e) =>
            {
                if (DialogResult != DialogResult.OK) return;
                try { Save(); }
                catch (Exception ex) { MessageBox.Show(this, ex.Message, Text); e.Cancel = true; }
            };
        }

        /// <summary>OK: renames the label it edits, or labels the latest versions of every file under the folder.</summary>
        private void Save()
        {
            Stubs.Server.ServerStore store = Stubs.Server.ServerStore.Instance;
            if (string.IsNullOrWhiteSpace(LabelName)) throw new ArgumentException("Enter a label name.");
            if (Target is Connectivity.Services.Document.Label label) { store.UpdateLabel(label.Id, LabelName.Trim(), Comment); return; }
            long folderId = (Target as Connectivity.Services.Document.Folder)?.Id ?? store.Root.Id;
            List<long> folders = new List<long> { folderId };
            folders.AddRange(store.DescendantFolders(folderId).Select(f => f.Id));
            store.AddLabel(LabelName.Trim(), Comment, folders.SelectMany(id => store.FilesInFolder(id)).Select(f => f.Latest.Id).ToList());
        }

        public object Target { get; }
        public string LabelName { get => m_name.Text; set => m_name.Text = value; }
        public string Comment { get => m_comment.Text; set => m_comment.Text = value; }
    }

    /// <summary>An administration settings dialog: its fields (top down) over OK and Cancel. OK checks and saves them on the server, Cancel leaves them.</summary>
    public abstract class ServerSettingsDialog : ExplorerDialog
    {
        protected ServerSettingsDialog(string title, params Control[] fields)
        {
            Text = title;
            ClientSize = new Size(480, 90 + fields.Sum(f => f.Height));
            Padding = new Padding(10);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
            Button ok = new Button { Text = "OK", Name = "m_okButton", DialogResult = DialogResult.OK }, cancel = new Button { Text = "Cancel", Name = "m_cancelButton", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            AcceptButton = ok;
            CancelButton = cancel;
            foreach (Control f in Enumerable.Reverse(fields)) { f.Dock = DockStyle.Top; Controls.Add(f); }
            Controls.Add(buttons);
            FormClosing += (s, e) =>
            {
                if (DialogResult != DialogResult.OK) return;
                try { Save(); }
                catch (ArgumentException ex) { Connectivity.Common.CommonMessageBox.Show(ex.Message, Text); e.Cancel = true; }
            };
        }

        protected static Connectivity.Services.Document.KnowledgeVaults Settings => Connectivity.Services.Document.KnowledgeVaults.Instance;

        /// <summary>Throws ArgumentException (shown, the dialog stays open) on a field the server cannot take.</summary>
        protected abstract void Save();

        /// <summary>The folder typed, which must be a full local path when it is to be used.</summary>
        protected static string LocalFolder(TextBox box, bool used, string what)
        {
            string path = box.Text.Trim();
            if (used && !Connectivity.Common.Vault.CurrentWorkingFolder.ValidateDirectoryName(path)) throw new ArgumentException("Enter the full path of a local folder for the " + what + ".");
            return path;
        }
    }

    /// <summary>The working folder every client must use, and whether it is enforced (read back at sign-in).</summary>
    public class WorkingFolderDialog : ServerSettingsDialog
    {
        private readonly CheckBox m_enforce;
        private readonly TextBox m_folder;

        public WorkingFolderDialog() : this(new CheckBox { Name = "m_enforceCheckBox", Text = "Enforce consistent working folder for all clients", Height = 30 },
            new TextBox { Name = "m_workingFolderTextBox" }) { }

        private WorkingFolderDialog(CheckBox enforce, TextBox folder) : base("Working Folder Options", enforce, new Label { Text = "Working folder:", Height = 20 }, folder)
        {
            m_enforce = enforce;
            m_folder = folder;
            m_enforce.CheckedChanged += (s, e) => m_folder.Enabled = m_enforce.Checked;
            m_folder.Text = Settings.GetRequiredWorkingFolderLocation();
            m_enforce.Checked = Settings.GetEnforceWorkingFolder();
            m_folder.Enabled = m_enforce.Checked;
        }

        protected override void Save()
        {
            string path = LocalFolder(m_folder, m_enforce.Checked, "working folder");
            Settings.SetRequiredWorkingFolderLocation(path);
            Settings.SetEnforceWorkingFolder(m_enforce.Checked);
        }
    }

    /// <summary>Whether published DWF files are also copied to a folder, which folder, and whether its vault folder structure is kept.</summary>
    public class DwfAttachmentsDialog : ServerSettingsDialog
    {
        private readonly CheckBox m_enable, m_structure;
        private readonly TextBox m_folder;

        public DwfAttachmentsDialog() : this(new CheckBox { Name = "m_enableDWFAttachmentOptionsCheckBox", Text = "Copy published DWF files to a folder", Height = 30 },
            new TextBox { Name = "m_dwfPublishFolderTextBox" }, new CheckBox { Name = "m_folderStructureCheckBox", Text = "Keep the vault folder structure", Height = 30 }) { }

        private DwfAttachmentsDialog(CheckBox enable, TextBox folder, CheckBox structure)
            : base("DWF Attachment Options", enable, new Label { Text = "Publish folder:", Height = 20 }, folder, structure)
        {
            m_enable = enable;
            m_folder = folder;
            m_structure = structure;
            m_enable.CheckedChanged += (s, e) => m_folder.Enabled = m_structure.Enabled = m_enable.Checked;
            m_folder.Text = Settings.GetDWFPublishFolderLocation();
            m_structure.Checked = Settings.GetDWFPublishFolderStructure();
            m_enable.Checked = Settings.GetEnableDWFAttachment();
            m_folder.Enabled = m_structure.Enabled = m_enable.Checked;
        }

        protected override void Save()
        {
            string path = LocalFolder(m_folder, m_enable.Checked, "publish folder");
            Settings.SetDWFPublishFolderLocation(path);
            Settings.SetDWFPublishFolderStructure(m_structure.Checked);
            Settings.SetEnableDWFAttachment(m_enable.Checked);
        }
    }

    /// <summary>Asks for the name of a saved search.</summary>
    public class SaveSearchDialog : Form
    {
        private readonly TextBox m_name = new TextBox { Dock = DockStyle.Top };
        private readonly CheckBox m_admin = new CheckBox { Dock = DockStyle.Top, Text = "Save for all users" };

        public SaveSearchDialog(SearchParameters searchParameters, bool allowAdmin)
        {
            SearchParameters = searchParameters;
            Text = "Save Search";
            Size = new Size(340, 160);
            m_admin.Visible = allowAdmin;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel });
            // A search needs a name: OK is offered once one is typed.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false };
            m_name.TextChanged += (s, e) => ok.Enabled = m_name.Text.Trim().Length > 0;
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            Controls.Add(m_admin);
            Controls.Add(m_name);
            Controls.Add(buttons);
        }

        public SearchParameters SearchParameters { get; }
        public string DisplayName { get => m_name.Text; set => m_name.Text = value; }
        public bool SaveAsAdmin => m_admin.Checked;
        /// <summary>Whether the search is saved as a search folder.</summary>
        public bool SearchFolder { get; set; }
    }
}
