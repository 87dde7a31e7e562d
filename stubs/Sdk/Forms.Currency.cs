// Stand-in for the client SDK's forms currency: button sets, prompts (definitions, remembered answers) and menu items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Autodesk.DataManagement.Client.Framework.Forms.Currency
{
    /// <summary>The buttons of a message box.</summary>
    public enum ButtonConfiguration { OK, Ok, OKOnly, OkCancel, YesNo, Generic_YesNo, YesNoCancel, YesNoCancel_CancelDefault, RetryCancel, AbortRetryIgnore, Close, Error, NoButton }

    /// <summary>An answer to a prompt.</summary>
    public enum PromptAnswer { None, Ok, Cancel, YES, YesAll, No, NoAll }

    /// <summary>How a prompt is drawn.</summary>
    public enum PromptStyle { MessageBox, RoundedRectangularBluePrompt }

    /// <summary>When a prompt is asked again.</summary>
    public enum PromptInstruction { Always, OnceForSession, Never }

    /// <summary>Marks a form that has no accept button (Enter does not close it).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NoAcceptButtonAttribute : Attribute { }

    /// <summary>Groups the prompts of one operation: an answer "to all" given in it is reused for the rest of the operation.</summary>
    public class PromptSyncContext { }

    /// <summary>A prompt: its id, message, the two answers and when it is asked again.</summary>
    public class PromptDefinition
    {
        public PromptDefinition(string promptId, string message, string acceptText, PromptStyle style, PromptAnswer acceptAnswer,
            string title, PromptAnswer defaultAnswer, PromptInstruction defaultInstruction)
        {
            PromptId = promptId; Message = message; AcceptText = acceptText; Style = style; AcceptAnswer = acceptAnswer;
            Title = title; DefaultAnswer = defaultAnswer; DefaultInstruction = defaultInstruction;
        }
        public string PromptId { get; }
        public string Message { get; }
        public string AcceptText { get; }
        public PromptStyle Style { get; }
        public PromptAnswer AcceptAnswer { get; }
        public string Title { get; }
        public PromptAnswer DefaultAnswer { get; }
        public PromptInstruction DefaultInstruction { get; }
    }

    /// <summary>The registered prompts and the answers remembered for them in this session.</summary>
    public static class PromptService
    {
        static readonly Dictionary<string, PromptDefinition> s_definitions = new Dictionary<string, PromptDefinition>();
        static readonly Dictionary<string, PromptAnswer> s_remembered = new Dictionary<string, PromptAnswer>();
        static readonly Dictionary<string, PromptInstruction> s_instructions = new Dictionary<string, PromptInstruction>();
        static readonly ConditionalWeakTable<object, Dictionary<string, PromptAnswer>> s_contextAnswers = new ConditionalWeakTable<object, Dictionary<string, PromptAnswer>>();
        const string PreferenceCategory = "VDFPrompts";

        /// <summary>Registers a prompt; with overwrite false an existing one of the same id stays.</summary>
        public static void RegisterPrompt(PromptDefinition definition, bool overwrite)
        {
            if (definition == null) return;
            lock (s_definitions)
                if (overwrite || !s_definitions.ContainsKey(definition.PromptId)) s_definitions[definition.PromptId] = definition;
        }

        public static IEnumerable<PromptDefinition> GetPromptDefinitions() { lock (s_definitions) return s_definitions.Values.ToList(); }

        /// <summary>Re-reads the answers and instructions held in the preferences ("VDFPrompts": id_UserAnswer, id_PromptInstruction).</summary>
        public static void ReloadConfigurations()
        {
            var prefs = Library.ApplicationPreferences;
            lock (s_definitions)
                foreach (var d in s_definitions.Values)
                {
                    string answer = prefs.Get(PreferenceCategory, d.PromptId + "_UserAnswer", null);
                    string instruction = prefs.Get(PreferenceCategory, d.PromptId + "_PromptInstruction", null);
                    if (Enum.TryParse(answer, true, out PromptAnswer a)) s_remembered[d.PromptId] = a; else s_remembered.Remove(d.PromptId);
                    if (Enum.TryParse(instruction, true, out PromptInstruction i)) s_instructions[d.PromptId] = i; else s_instructions.Remove(d.PromptId);
                }
        }

        public static PromptAnswer GetRememberedAnswer(string promptId) { lock (s_definitions) return s_remembered.TryGetValue(promptId, out var a) ? a : PromptAnswer.None; }

        public static PromptInstruction GetInstruction(string promptId)
        {
            lock (s_definitions)
            {
                if (s_instructions.TryGetValue(promptId, out var i)) return i;
                return s_definitions.TryGetValue(promptId, out var d) ? d.DefaultInstruction : PromptInstruction.Always;
            }
        }

        public static void ResetAll() { lock (s_definitions) { s_remembered.Clear(); s_instructions.Clear(); } }

        /// <summary>
        /// The answer to a prompt: one already given in the same sync context ("to all" answers), a remembered one when the
        /// prompt is not asked again, else the user's choice in a message box. An unregistered id is asked as a Yes/No question.
        /// </summary>
        public static PromptAnswer GetAnswer(string promptId, object[] messageArgs, object syncContext, IWin32Window owner)
        {
            PromptDefinition def;
            lock (s_definitions) s_definitions.TryGetValue(promptId ?? string.Empty, out def);
            Dictionary<string, PromptAnswer> ctx = syncContext == null ? null : s_contextAnswers.GetOrCreateValue(syncContext);
            if (ctx != null && ctx.TryGetValue(promptId ?? string.Empty, out var given)) return given;

            PromptInstruction instruction = GetInstruction(promptId ?? string.Empty);
            PromptAnswer remembered = GetRememberedAnswer(promptId ?? string.Empty);
            if (instruction != PromptInstruction.Always && remembered != PromptAnswer.None) return remembered;

            string message = def?.Message ?? promptId ?? string.Empty;
            if (messageArgs != null && messageArgs.Length > 0) { try { message = string.Format(message, messageArgs); } catch (FormatException) { message += " " + string.Join(", ", messageArgs); } }
            bool multiple = syncContext != null;
            if (multiple) message += Environment.NewLine + Environment.NewLine + "(Cancel answers No for all the remaining items.)";
            MessageBoxButtons buttons = multiple ? MessageBoxButtons.YesNoCancel : def != null && def.AcceptAnswer == PromptAnswer.Ok ? MessageBoxButtons.OKCancel : MessageBoxButtons.YesNo;
            DialogResult r = MessageBox.Show(owner, message, def?.Title ?? Application.ProductName, buttons, MessageBoxIcon.Question);
            PromptAnswer answer;
            switch (r)
            {
                case DialogResult.OK: answer = PromptAnswer.Ok; break;
                case DialogResult.Yes: answer = def != null && def.AcceptAnswer == PromptAnswer.Ok ? PromptAnswer.Ok : PromptAnswer.YES; break;
                case DialogResult.No: answer = PromptAnswer.No; break;
                case DialogResult.Cancel when multiple: answer = PromptAnswer.NoAll; break;
                default: answer = PromptAnswer.Cancel; break;
            }
            if (answer == PromptAnswer.NoAll || answer == PromptAnswer.YesAll) ctx?.Add(promptId ?? string.Empty, answer);
            if (instruction == PromptInstruction.OnceForSession) lock (s_definitions) s_remembered[promptId ?? string.Empty] = answer;
            return answer;
        }
    }

    /// <summary>A context menu entry: text, update and click handlers, sub entries.</summary>
    public class MenuItem
    {
        /// <summary>The state the update handler sets before the entry shows.</summary>
        public class MenuItemState
        {
            public bool IsEnabled { get; set; } = true;
            public bool IsVisible { get; set; } = true;
            public bool IsChecked { get; set; }
        }

        public MenuItem(string text, Action<MenuItem, MenuItemState> update, Action<MenuItem, MenuItemState> execute)
        {
            Text = text; Update = update; Execute = execute; ID = text;
        }
        public string ID { get; set; }
        public string Text { get; set; }
        public bool BeginGroup { get; set; }
        public List<MenuItem> SubMenuItems { get; set; } = new List<MenuItem>();
        public Action<MenuItem, MenuItemState> Update { get; }
        public Action<MenuItem, MenuItemState> Execute { get; }

        /// <summary>Runs the update handler and returns the state it set.</summary>
        public MenuItemState GetState() { var s = new MenuItemState(); Update?.Invoke(this, s); return s; }

        /// <summary>Builds a Windows Forms menu entry from this item (update handler decides its state, click runs Execute).</summary>
        public ToolStripMenuItem ToToolStripItem()
        {
            var state = GetState();
            var item = new ToolStripMenuItem(Text) { Enabled = state.IsEnabled, Visible = state.IsVisible, Checked = state.IsChecked };
            foreach (var sub in SubMenuItems ?? new List<MenuItem>()) item.DropDownItems.Add(sub.ToToolStripItem());
            if (Execute != null) item.Click += (s, e) => Execute(this, state);
            return item;
        }
    }
}
