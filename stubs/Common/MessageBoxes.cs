// Stand-in for the shared client message boxes, prompts and preferences: Windows Forms dialogs with the buttons asked, answers returned.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Common
{
    public enum ButtonType { OK, Ok = OK, OKBox = OK, CLOSE, OKCANCEL, OKCancelBox = OKCANCEL, YesNo, YesNoCancel, AbortRetryIgnore, AbortContinue }

    /// <summary>Message boxes shown over the application's main window.</summary>
    public static class CommonMessageBox
    {
        public static DialogResult Show(string text) => Show(text, DefaultCaption, ButtonType.OK, MessageBoxIcon.Information);
        public static DialogResult Show(string text, string caption) => Show(text, caption, ButtonType.OK, MessageBoxIcon.Information);
        public static DialogResult Show(string text, string caption, ButtonType buttons) => Show(text, caption, buttons, DefaultIcon(buttons));
        public static DialogResult Show(string text, string caption, ButtonType buttons, MessageBoxIcon icon) => Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);

        public static DialogResult Show(string text, string caption, ButtonType buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            var list = Buttons(buttons);
            int def = defaultButton == MessageBoxDefaultButton.Button2 ? 1 : defaultButton == MessageBoxDefaultButton.Button3 ? 2 : 0;
            return OnUiThread(() => MessageDialog.Ask(text, caption, icon, list, Math.Min(def, list.Count - 1)));
        }

        public static DialogResult Show(Exception ex) => Show(ex, DefaultCaption, ButtonType.OK);
        public static DialogResult Show(Exception ex, string caption) => Show(ex, caption, ButtonType.OK);
        public static DialogResult Show(Exception ex, ButtonType buttons) => Show(ex, DefaultCaption, buttons);
        public static DialogResult Show(Exception ex, string caption, ButtonType buttons) => Show(ErrorText(ex), caption, buttons, MessageBoxIcon.Error);

        public static string ErrorText(Exception ex)
        {
            if (ex == null) return string.Empty;
            var parts = new List<string>();
            for (Exception e = ex; e != null; e = e.InnerException)
                if (!parts.Contains(e.Message)) parts.Add(e.Message);
            return string.Join(Environment.NewLine, parts);
        }

        private static string DefaultCaption => CommonApp.Instance?.MainForm?.Text ?? System.Windows.Forms.Application.ProductName;

        private static MessageBoxIcon DefaultIcon(ButtonType b) =>
            b == ButtonType.YesNo || b == ButtonType.YesNoCancel || b == ButtonType.OKCANCEL ? MessageBoxIcon.Question
            : b == ButtonType.AbortRetryIgnore || b == ButtonType.AbortContinue ? MessageBoxIcon.Error : MessageBoxIcon.Information;

        internal static List<(string, DialogResult)> Buttons(ButtonType b)
        {
            switch (b)
            {
                case ButtonType.CLOSE: return new List<(string, DialogResult)> { ("Close", DialogResult.OK) };
                case ButtonType.OKCANCEL: return new List<(string, DialogResult)> { ("OK", DialogResult.OK), ("Cancel", DialogResult.Cancel) };
                case ButtonType.YesNo: return new List<(string, DialogResult)> { ("&Yes", DialogResult.Yes), ("&No", DialogResult.No) };
                case ButtonType.YesNoCancel: return new List<(string, DialogResult)> { ("&Yes", DialogResult.Yes), ("&No", DialogResult.No), ("Cancel", DialogResult.Cancel) };
                case ButtonType.AbortRetryIgnore: return new List<(string, DialogResult)> { ("&Abort", DialogResult.Abort), ("&Retry", DialogResult.Retry), ("&Ignore", DialogResult.Ignore) };
                case ButtonType.AbortContinue: return new List<(string, DialogResult)> { ("&Abort", DialogResult.Abort), ("&Continue", DialogResult.Ignore) };
                default: return new List<(string, DialogResult)> { ("OK", DialogResult.OK) };
            }
        }

        /// <summary>Runs a dialog on the main window's thread when called from a worker thread.</summary>
        internal static T OnUiThread<T>(Func<T> show)
        {
            Form main = CommonApp.Instance?.MainForm;
            if (main != null && !main.IsDisposed && main.IsHandleCreated && main.InvokeRequired)
                return (T)main.Invoke(show);
            return show();
        }
    }

    /// <summary>A plain message dialog: icon, text, a row of buttons, an optional check box.</summary>
    internal class MessageDialog : Form
    {
        public CheckBox Check { get; }
        public object Answer { get; private set; }

        public MessageDialog(string text, string caption, MessageBoxIcon icon, IEnumerable<(string Text, object Answer)> buttons, int defaultIndex, string checkText, object escapeAnswer)
        {
            Text = caption ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            KeyPreview = true;
            Answer = escapeAnswer;
            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(12) };
            Icon sysIcon = IconFor(icon);
            if (sysIcon != null) layout.Controls.Add(new PictureBox { Image = sysIcon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 12, 0) }, 0, 0);
            layout.Controls.Add(new Label { Text = text ?? string.Empty, AutoSize = true, MaximumSize = new Size(520, 0), Margin = new Padding(0, 4, 0, 12) }, 1, 0);
            if (checkText != null)
            {
                Check = new CheckBox { Text = checkText, AutoSize = true };
                layout.Controls.Add(Check, 1, 1);
            }
            var row = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill, Margin = new Padding(0, 8, 0, 0) };
            var list = buttons.ToList();
            var made = new List<Button>();
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var (t, a) = list[i];
                var b = new Button { Text = t, AutoSize = true, MinimumSize = new Size(80, 26) };
                b.Click += (s, e) => { Answer = a; DialogResult = a is DialogResult dr ? dr : DialogResult.OK; Close(); };
                row.Controls.Add(b);
                made.Insert(0, b);
            }
            layout.Controls.Add(row, 0, 2);
            layout.SetColumnSpan(row, 2);
            Controls.Add(layout);
            if (made.Count > 0) AcceptButton = made[Math.Max(0, Math.Min(defaultIndex, made.Count - 1))];
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) { Answer = escapeAnswer; DialogResult = DialogResult.Cancel; Close(); } };
        }

        private static Icon IconFor(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                default: return null;
            }
        }

        /// <summary>The window in front on this thread, an open dialog else the main window: the box is modal to it, so closing the box leaves that dialog open.</summary>
        internal static Form Owner() => System.Windows.Forms.Application.OpenForms.Cast<Form>()
            .LastOrDefault(f => f.Visible && !f.InvokeRequired && (f.Modal || f == CommonApp.Instance?.MainForm));

        public static DialogResult Ask(string text, string caption, MessageBoxIcon icon, List<(string, DialogResult)> buttons, int defaultIndex)
        {
            DialogResult cancel = buttons.Any(b => b.Item2 == DialogResult.Cancel) ? DialogResult.Cancel : buttons.Count == 1 ? buttons[0].Item2 : DialogResult.None;
            using (var dlg = new MessageDialog(text, caption, icon, buttons.Select(b => (b.Item1, (object)b.Item2)), defaultIndex, null, cancel))
            {
                dlg.ShowDialog(Owner());
                return (DialogResult)dlg.Answer;
            }
        }
    }

    #region Prompts
    public enum EPromptResponse
    {
        None = 0,
        Yes, YesToAll, No, NoToAll, Cancel, OK, EscapePressed,
        Ok = OK, No_to_All = NoToAll,
        ePromptResponseNone = None, ePromptResponseYes = Yes, ePromptResponseYesToAll = YesToAll, ePromptResponseNo = No,
        ePromptResponseNoToAll = NoToAll, ePromptResponseCancel = Cancel, ePromptResponseOK = OK,
    }

    public enum EPromptStyle { OK, YesNo, YesNoCancel }

    /// <summary>Normal: the user may ask not to be prompted again. ReadOnly: the answer cannot be remembered. ReadWrite: remembered answers can be changed.</summary>
    public enum EPromptInstruction { Normal, ReadOnly, ReadWrite }

    /// <summary>Under the given instruction the given response is never remembered.</summary>
    public class PromptRestriction
    {
        public PromptRestriction(EPromptResponse response, EPromptInstruction instruction) { Response = response; Instruction = instruction; }
        public EPromptResponse Response { get; }
        public EPromptInstruction Instruction { get; }
    }

    /// <summary>A registered prompt: its key, message (a format string), context, title, buttons and defaults.</summary>
    public class PromptItem
    {
        private readonly List<PromptRestriction> m_restrictions = new List<PromptRestriction>();

        public PromptItem(string key, string message, string context, string title, EPromptStyle style,
            EPromptResponse defaultResponse, EPromptResponse rememberedResponse, EPromptResponse escapeResponse, EPromptInstruction instruction)
        {
            Key = key; Message = message; Context = context; Title = title; Style = style;
            DefaultResponse = defaultResponse; RememberedResponse = rememberedResponse; EscapeResponse = escapeResponse; Instruction = instruction;
        }

        public string Key { get; }
        public string Message { get; }
        public string Context { get; }
        public string Title { get; }
        public EPromptStyle Style { get; }
        public EPromptResponse DefaultResponse { get; }
        /// <summary>The answer given without asking; None means ask.</summary>
        public EPromptResponse RememberedResponse { get; set; }
        public EPromptResponse EscapeResponse { get; }
        public EPromptInstruction Instruction { get; set; }
        public IList<PromptRestriction> Restrictions => m_restrictions;

        public void AddRestriction(PromptRestriction restriction) => m_restrictions.Add(restriction);

        public bool CanRemember(EPromptResponse response) =>
            Instruction != EPromptInstruction.ReadOnly && !m_restrictions.Any(r => r.Response == response && r.Instruction != EPromptInstruction.Normal);
    }

    /// <summary>Asks the registered prompts; answers the user asks to keep are stored in the preferences under the manager's name.</summary>
    public class PromptManager
    {
        private readonly Dictionary<string, PromptItem> m_items = new Dictionary<string, PromptItem>();
        private readonly GlobalPreferences m_preferences;

        public PromptManager(string name, GlobalPreferences preferences) { Name = name; m_preferences = preferences ?? new GlobalPreferences(); }

        public string Name { get; }
        public IEnumerable<PromptItem> Items => m_items.Values;

        public void RegisterPromptItem(PromptItem item) => m_items[item.Key] = item;

        public PromptItem GetPromptItem(string key) => m_items.TryGetValue(key, out var item) ? item : null;

        /// <summary>Starts a new session: answers kept for the session are dropped, stored ones read again.</summary>
        public void ResetSession()
        {
            foreach (PromptItem item in m_items.Values)
                item.RememberedResponse = (EPromptResponse)m_preferences.Get(Name, item.Key, (int)EPromptResponse.None);
        }

        public EPromptResponse GetAnswer(string key, params object[] args)
        {
            if (!m_items.TryGetValue(key, out PromptItem item)) throw new ArgumentException("No prompt registered under " + key, nameof(key));
            EPromptResponse stored = (EPromptResponse)m_preferences.Get(Name, key, (int)item.RememberedResponse);
            if (stored != EPromptResponse.None) return stored;
            string text = args != null && args.Length > 0 ? string.Format(item.Message ?? string.Empty, args) : item.Message;
            var buttons = new List<(string, object)>();
            switch (item.Style)
            {
                case EPromptStyle.OK: buttons.Add(("OK", EPromptResponse.OK)); break;
                default:
                    buttons.Add(("&Yes", EPromptResponse.Yes)); buttons.Add(("Yes to &All", EPromptResponse.YesToAll));
                    buttons.Add(("&No", EPromptResponse.No)); buttons.Add(("No to A&ll", EPromptResponse.NoToAll));
                    if (item.Style == EPromptStyle.YesNoCancel) buttons.Add(("Cancel", EPromptResponse.Cancel));
                    break;
            }
            int def = Math.Max(0, buttons.FindIndex(b => (EPromptResponse)b.Item2 == item.DefaultResponse));
            EPromptResponse escape = item.EscapeResponse != EPromptResponse.None ? item.EscapeResponse : EPromptResponse.EscapePressed;
            bool mayRemember = item.Instruction != EPromptInstruction.ReadOnly;
            return CommonMessageBox.OnUiThread(() =>
            {
                using (var dlg = new MessageDialog(text, item.Title, MessageBoxIcon.Question, buttons, def, mayRemember ? "Do not show this message again" : null, escape))
                {
                    dlg.ShowDialog(MessageDialog.Owner());
                    var answer = (EPromptResponse)dlg.Answer;
                    if (dlg.Check != null && dlg.Check.Checked && answer != EPromptResponse.EscapePressed && item.CanRemember(answer))
                    {
                        item.RememberedResponse = answer;
                        m_preferences.Set(Name, key, (int)answer);
                    }
                    return answer;
                }
            });
        }
    }
    #endregion

    /// <summary>The user's preferences by category and name, kept in memory and in a file under the user's application data.</summary>
    public class GlobalPreferences
    {
        private readonly Dictionary<(string, string), string> m_values = new Dictionary<(string, string), string>();
        private readonly string m_file;

        public GlobalPreferences() : this(null) { }

        /// <summary>file: where the values are kept between runs; null keeps them for this run only.</summary>
        public GlobalPreferences(string file)
        {
            m_file = file;
            if (m_file != null && System.IO.File.Exists(m_file))
                foreach (string line in System.IO.File.ReadAllLines(m_file))
                {
                    string[] p = line.Split('\t');
                    if (p.Length == 3) m_values[(Unescape(p[0]), Unescape(p[1]))] = Unescape(p[2]);
                }
        }

        public event EventHandler PreferencesChanged;

        public T Get<T>(string category, string name, T defaultValue)
        {
            lock (m_values)
            {
                if (!m_values.TryGetValue((category, name), out string s)) return defaultValue;
                try
                {
                    Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                    if (t.IsEnum) return (T)Enum.Parse(t, s);
                    return (T)Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception) { return defaultValue; }
            }
        }

        public void Set<T>(string category, string name, T value)
        {
            lock (m_values)
            {
                m_values[(category, name)] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                Save();
            }
            PreferencesChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool Contains(string category, string name) { lock (m_values) return m_values.ContainsKey((category, name)); }

        public void Remove(string category, string name) { lock (m_values) { m_values.Remove((category, name)); Save(); } }

        private void Save()
        {
            if (m_file == null) return;
            try
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(m_file));
                System.IO.File.WriteAllLines(m_file, m_values.Select(kv => Escape(kv.Key.Item1) + "\t" + Escape(kv.Key.Item2) + "\t" + Escape(kv.Value)));
            }
            catch (System.IO.IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        private static string Escape(string s) => (s ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        private static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
