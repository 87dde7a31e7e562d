// Stand-in for the client SDK's forms layer: message boxes, prompts and the user's preferences on Windows Forms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.Services;
using Autodesk.DataManagement.Client.Framework.Forms.Settings;

namespace Autodesk.DataManagement.Client.Framework.Forms
{
    /// <summary>Entry point of the forms layer: error, message and warning boxes, prompts, preferences.</summary>
    public static class Library
    {
        static readonly ApplicationPreferencesService s_preferences = new ApplicationPreferencesService();

        /// <summary>The user's preferences (kept between sessions).</summary>
        public static IApplicationPreferencesService ApplicationPreferences => s_preferences;

        /// <summary>Application-wide look settings the dialogs read.</summary>
        public static ApplicationConfigurationSettings ApplicationConfiguration { get; } = new ApplicationConfigurationSettings();

        static IWin32Window Owner => Form.ActiveForm;

        static string Title(string caption) => string.IsNullOrEmpty(caption) ? Application.ProductName : caption;

        public static DialogResult ShowError(Exception ex) => ShowError(ex, null);

        public static DialogResult ShowError(Exception ex, string caption)
        {
            if (ex == null) return DialogResult.None;
            return ShowError(Framework.Library.ExceptionParser.GetMessage(ex), caption ?? Framework.Library.ExceptionParser.GetTitle(ex));
        }

        public static DialogResult ShowError(string message) => ShowError(message, null);

        public static DialogResult ShowError(string message, string caption) =>
            MessageBox.Show(Owner, message ?? string.Empty, Title(caption), MessageBoxButtons.OK, MessageBoxIcon.Error);

        /// <summary>Error with a help link: the link text and help topic are appended to the message.</summary>
        public static DialogResult ShowError(string message, string caption, string helpLinkText, string helpContext) =>
            ShowError(string.IsNullOrEmpty(helpLinkText) ? message : message + Environment.NewLine + Environment.NewLine + helpLinkText + " (" + helpContext + ")", caption);

        public static DialogResult ShowMessage(string message, string caption) => ShowMessage(message, caption, ButtonConfiguration.OK);

        public static DialogResult ShowMessage(string message, string caption, ButtonConfiguration buttons) =>
            Show(message, caption, buttons, buttons == ButtonConfiguration.Error ? MessageBoxIcon.Error : MessageBoxIcon.Information);

        public static DialogResult ShowWarning(string message, string caption, ButtonConfiguration buttons) =>
            Show(message, caption, buttons, MessageBoxIcon.Warning);

        static DialogResult Show(string message, string caption, ButtonConfiguration buttons, MessageBoxIcon icon)
        {
            MessageBoxButtons b = MessageBoxButtons.OK;
            MessageBoxDefaultButton d = MessageBoxDefaultButton.Button1;
            switch (buttons)
            {
                case ButtonConfiguration.YesNo: case ButtonConfiguration.Generic_YesNo: b = MessageBoxButtons.YesNo; break;
                case ButtonConfiguration.YesNoCancel: b = MessageBoxButtons.YesNoCancel; break;
                case ButtonConfiguration.YesNoCancel_CancelDefault: b = MessageBoxButtons.YesNoCancel; d = MessageBoxDefaultButton.Button3; break;
                case ButtonConfiguration.OkCancel: b = MessageBoxButtons.OKCancel; break;
                case ButtonConfiguration.RetryCancel: b = MessageBoxButtons.RetryCancel; break;
                case ButtonConfiguration.AbortRetryIgnore: b = MessageBoxButtons.AbortRetryIgnore; break;
            }
            if (buttons == ButtonConfiguration.NoButton) { MessageBox.Show(Owner, message ?? string.Empty, Title(caption), b, icon); return DialogResult.None; }
            return MessageBox.Show(Owner, message ?? string.Empty, Title(caption), b, icon, d);
        }

        /// <summary>Lists the restrictions of the settings in one box; true when there were any.</summary>
        public static DialogResult ShowRestrictions(ShowRestrictionsSettings settings)
        {
            if (settings == null) return DialogResult.None;
            var text = new StringBuilder();
            if (!string.IsNullOrEmpty(settings.Description)) text.AppendLine(settings.Description).AppendLine();
            foreach (var r in settings.Restrictions) text.AppendLine(r.EntityName + ": " + r.Reason);
            MessageBoxIcon icon = settings.Icon == ShowRestrictionsSettings.IconType.ERROR ? MessageBoxIcon.Error
                : settings.Icon == ShowRestrictionsSettings.IconType.WARNING ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
            return MessageBox.Show(Owner, text.ToString(), Title(settings.Title), MessageBoxButtons.OK, icon);
        }

        /// <summary>Answers a registered prompt: the remembered answer when it is not to be asked again, else asks the user.</summary>
        public static PromptAnswer GetAnswer(string promptId, object[] messageArgs = null, object syncContext = null, IWin32Window owner = null)
            => PromptService.GetAnswer(promptId, messageArgs, syncContext, owner ?? Owner);

        /// <summary>Shows the prompt configuration: every registered prompt with its remembered answer; clearing resets them.</summary>
        public static void ConfigurePrompts(IWin32Window owner)
        {
            var defs = PromptService.GetPromptDefinitions().ToList();
            var text = new StringBuilder();
            foreach (var d in defs) text.AppendLine(d.Title + ": " + PromptService.GetRememberedAnswer(d.PromptId) + " (" + PromptService.GetInstruction(d.PromptId) + ")");
            text.AppendLine().Append("Reset all prompts to ask again?");
            if (MessageBox.Show(owner ?? Owner, text.ToString(), "Prompts", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                PromptService.ResetAll();
        }
    }

    /// <summary>Look settings of the application.</summary>
    public class ApplicationConfigurationSettings
    {
        public bool UseLargeStatusImages { get; set; }
        public Icon ApplicationIcon { get; set; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Forms.Services
{
    /// <summary>Preferences by category and name.</summary>
    public interface IApplicationPreferencesService
    {
        T Get<T>(string category, string name, T defaultValue);
        string Get(string category, string name, string defaultValue);
        void Set<T>(string category, string name, T value);
        void Remove(string category, string name);
    }

    /// <summary>The user's preferences, kept as text in a file in the user's settings folder: read at start, written on each change.</summary>
    public class ApplicationPreferencesService : IApplicationPreferencesService
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        static string Key(string category, string name) => (category ?? string.Empty) + "\u0001" + (name ?? string.Empty);
        static string FilePath => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DocumentClient", "Preferences.xml");

        public ApplicationPreferencesService()
        {
            try
            {
                if (System.IO.File.Exists(FilePath))
                    foreach (var e in System.Xml.Linq.XElement.Load(FilePath).Elements("Preference"))
                        m_values[Key((string)e.Attribute("Category"), (string)e.Attribute("Name"))] = e.Value;
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException || ex is System.Xml.XmlException) { }
        }

        void Save()
        {
            var root = new System.Xml.Linq.XElement("Preferences", m_values.Where(kv => kv.Value != null).Select(kv => new System.Xml.Linq.XElement("Preference",
                new System.Xml.Linq.XAttribute("Category", kv.Key.Split('\u0001')[0]), new System.Xml.Linq.XAttribute("Name", kv.Key.Split('\u0001')[1]),
                Text(kv.Value))));
            try { System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(FilePath)); root.Save(FilePath); }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException) { }
        }

        public T Get<T>(string category, string name, T defaultValue)
        {
            object v;
            lock (m_values) if (!m_values.TryGetValue(Key(category, name), out v)) return defaultValue;
            if (v is T t) return t;
            if (v == null) return defaultValue;
            try
            {
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type.IsEnum) return (T)(v is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, v));
                return (T)Convert.ChangeType(v, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception) { return defaultValue; }
        }

        public string Get(string category, string name, string defaultValue)
        {
            lock (m_values) return m_values.TryGetValue(Key(category, name), out object v) && v != null ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        }

        public void Set<T>(string category, string name, T value)
        {
            lock (m_values)
            {
                bool same = m_values.TryGetValue(Key(category, name), out object old) && Text(old) == Text(value);
                m_values[Key(category, name)] = value;
                if (!same) Save();
            }
        }
        static string Text(object value) => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        public void Remove(string category, string name) { lock (m_values) { m_values.Remove(Key(category, name)); Save(); } }
    }

    /// <summary>A file acquisition handed to the hosting application (the code only names it in an alias).</summary>
    public class FileAcquisitionArg { }
}

namespace Autodesk.DataManagement.Client.Framework.Forms.Dialogs
{
    /// <summary>Folder picker: description, the selected path, shown over an owner.</summary>
    public class FolderBrowserDialogEx : IDisposable
    {
        readonly FolderBrowserDialog m_dialog = new FolderBrowserDialog { ShowNewFolderButton = true };
        public string Description { get => m_dialog.Description; set => m_dialog.Description = value; }
        public string SelectedPath { get => m_dialog.SelectedPath; set => m_dialog.SelectedPath = value; }
        public bool ShowNewFolderButton { get => m_dialog.ShowNewFolderButton; set => m_dialog.ShowNewFolderButton = value; }
        public DialogResult ShowDialog(IWin32Window owner) => owner == null ? m_dialog.ShowDialog() : m_dialog.ShowDialog(owner);
        public void Dispose() => m_dialog.Dispose();
    }
}

namespace Autodesk.DataManagement.Client.Framework.Forms.Settings
{
    /// <summary>Title, icon, description and restrictions of a restrictions box.</summary>
    public class ShowRestrictionsSettings
    {
        public enum IconType { ERROR, WARNING, INFORMATION }
        readonly List<Framework.Currency.Restriction> m_restrictions = new List<Framework.Currency.Restriction>();
        public ShowRestrictionsSettings(string title, IconType icon) { Title = title; Icon = icon; }
        public string Title { get; set; }
        public IconType Icon { get; set; }
        public string Description { get; private set; }
        public string DetailedDescription { get; private set; }
        public void SetDescription(string description, string detailedDescription) { Description = description; DetailedDescription = detailedDescription; }
        public void AddRestriction(Framework.Currency.Restriction restriction) { if (restriction != null) m_restrictions.Add(restriction); }
        public IList<Framework.Currency.Restriction> Restrictions => m_restrictions;
    }

    /// <summary>Where a dialog is parented.</summary>
    public class WindowSettings
    {
        public enum ParentType { None, Window, Form }
        public ParentType Parent { get; private set; }
        public IntPtr ParentHandle { get; private set; }
        public void SetParent(ParentType type, IntPtr handle) { Parent = type; ParentHandle = handle; }
        /// <summary>The owner window these settings name, if any.</summary>
        public IWin32Window Owner => Parent == ParentType.None || ParentHandle == IntPtr.Zero ? null : new NativeWindowOwner(ParentHandle);
        sealed class NativeWindowOwner : IWin32Window { public NativeWindowOwner(IntPtr h) { Handle = h; } public IntPtr Handle { get; } }
    }
}
