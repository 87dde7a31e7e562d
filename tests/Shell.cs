// Test helper: runs the explorer as the host starts it (ShellStart) on one UI thread, runs commands by name as the
// shell runs them (OnUpdate, then OnExecute with the window's context) and answers dialogs as a user would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;
using WinApp = System.Windows.Forms.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Connectivity.Explorer.Document.Tests
{
    static class Shell
    {
        static readonly List<Tuple<string, Action<Form>>> s_answers = new List<Tuple<string, Action<Form>>>();
        static readonly List<string> s_unexpected = new List<string>();
        static readonly Dictionary<Form, DateTime> s_seen = new Dictionary<Form, DateTime>();
        static readonly Lazy<ExplorerForm> s_form = new Lazy<ExplorerForm>(Start);

        public static ServerStore Store => ServerStore.Instance;
        /// <summary>The local root working folder (WORKING_FOLDER), empty at start.</summary>
        public static string WorkingFolder { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "explorer-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;

        /// <summary>The main window of the explorer started once for all tests, shown; its UI thread runs the message loop.</summary>
        public static ExplorerForm Form => s_form.Value;

        static ExplorerForm Start()
        {
            Environment.SetEnvironmentVariable("WORKING_FOLDER", WorkingFolder);
            // The user's settings and data folders are the run's own, so no run reads what an earlier one kept.
            foreach (string xdg in new[] { "XDG_CONFIG_HOME", "XDG_DATA_HOME" })
                Environment.SetEnvironmentVariable(xdg, Directory.CreateDirectory(Path.Combine(WorkingFolder + "-home", xdg)).FullName);
            // Mono's file dialogs open where the last one closed (~/.mono/mwf_config), maybe a folder an earlier run deleted.
            typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig", true).GetMethod("SetValue").Invoke(null, new object[] { "FileDialog", "LastFolder", WorkingFolder });
            ExplorerForm started = null;
            Exception error = null;
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Thread ui = new Thread(() =>
            {
                try
                {
                    System.Type plugin = Assembly.Load("Connectivity.Explorer.Document").GetType("Connectivity.Explorer.Document.VaultApplicationPlugin", true);
                    ExplorerForm form = ShellStart.Start(plugin).Form;
                    form.Show();
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) => AnswerDialogs(form);
                    timer.Start();
                    started = form;
                }
                catch (Exception ex) { error = ex; }
                ready.Set();
                if (started != null) WinApp.Run();
            }) { IsBackground = true, Name = "UI" };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ready.Wait();
            return started ?? throw new InvalidOperationException("The start failed: " + error);
        }

        /// <summary>Runs the action on the UI thread; fails after the timeout, closing any dialog left open.</summary>
        public static void Run(Action action, int seconds = 30)
        {
            ExplorerForm form = Form;
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            lock (s_unexpected) s_unexpected.Clear();
            form.BeginInvoke((MethodInvoker)(() => { try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); } }));
            if (!done.Wait(seconds * 1000))
            {
                string open = "";
                form.BeginInvoke((MethodInvoker)(() => { foreach (Form f in WinApp.OpenForms.Cast<Form>().Where(f => f != form).ToList()) { open += " " + f.GetType().Name; f.Close(); } }));
                done.Wait(5000);
                lock (s_answers) s_answers.Clear();
                throw new TimeoutException("The command did not finish in " + seconds + " s; open dialogs were closed:" + open);
            }
            string[] unexpected;
            lock (s_unexpected) unexpected = s_unexpected.ToArray();
            List<string> unanswered;
            lock (s_answers) { unanswered = s_answers.Select(a => a.Item1).ToList(); s_answers.Clear(); }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            Assert.True(unexpected.Length == 0, "Unexpected dialog(s), closed: " + string.Join("; ", unexpected));
            Assert.True(unanswered.Count == 0, "Expected dialog(s) never shown: " + string.Join(", ", unanswered));
        }

        /// <summary>Runs the action with the desktop opener's stand-in (stubs/opener) first on PATH, as README's start puts it.</summary>
        public static void WithOpener(Action action)
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/opener")) + ":" + path);
            try { action(); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
        }

        /// <summary>The next dialog of this form type (its class name) gets this answer.</summary>
        public static void Answer(string formType, Action<Form> answer) { lock (s_answers) s_answers.Add(Tuple.Create(formType, answer)); }

        /// <summary>The next message box gets the button with this text (Yes, OK, ...).</summary>
        public static void AnswerMessage(string button) => Answer("*MessageBox*", f => Click(f, button));

        /// <summary>The next Add Users dialog gets the signed-in user ticked, then OK.</summary>
        public static void AnswerAddUsersWithCurrentUser() => Answer("AddUsersForm", f =>
        {
            CheckedListBox list = All(f).OfType<CheckedListBox>().Single();
            list.SetItemChecked(list.Items.Cast<Connectivity.Explorer.User.IAccessObject>().ToList().FindIndex(o => o.Id == Store.CurrentUser.Id && !o.IsGroup), true);
            Click(f, "OK");
        });

        static void AnswerDialogs(ExplorerForm main)
        {
            foreach (Form f in WinApp.OpenForms.Cast<Form>().ToList())
            {
                if (f == main || !f.Visible || f.IsDisposed) continue;
                if (!s_seen.TryGetValue(f, out DateTime first)) s_seen[f] = first = DateTime.Now;
                Tuple<string, Action<Form>> answer;
                lock (s_answers)
                {
                    string name = f.GetType().Name;
                    answer = s_answers.FirstOrDefault(a => a.Item1 == name || (a.Item1 == "*MessageBox*" && name.IndexOf("MessageBox", StringComparison.OrdinalIgnoreCase) >= 0));
                    if (answer != null) s_answers.Remove(answer);
                }
                if (answer != null)
                {
                    // An answered dialog may stay open while its answer runs; it is not reported.
                    s_seen[f] = DateTime.MaxValue;
                    // A failed answer (a missing field or button) closes the dialog and fails the test.
                    try { answer.Item2(f); }
                    catch (Exception ex) { lock (s_unexpected) s_unexpected.Add(f.GetType().Name + ": answer failed: " + ex.Message); f.DialogResult = DialogResult.Cancel; f.Close(); }
                    return;
                }
                // A dialog nobody expects (progress dialogs close by themselves): closed after 5 s and reported.
                if ((DateTime.Now - first).TotalSeconds > 5)
                {
                    string message = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string;
                    lock (s_unexpected) s_unexpected.Add(f.GetType().Name + " \"" + f.Text + "\": " + (message != null ? message + " | " : "") + string.Join(" | ", Texts(f)));
                    s_seen.Remove(f);
                    f.DialogResult = DialogResult.Cancel;
                    f.Close();
                }
            }
            foreach (Form gone in s_seen.Keys.Where(k => k.IsDisposed || !k.Visible).ToList()) s_seen.Remove(gone);
        }

        static IEnumerable<string> Texts(Control c)
        {
            foreach (Control child in c.Controls)
            {
                if (!string.IsNullOrWhiteSpace(child.Text) && !(child is Form)) yield return child.Text.Trim();
                foreach (string t in Texts(child)) yield return t;
            }
        }

        /// <summary>The control named so (designer name) on the form.</summary>
        public static T Find<T>(Control owner, string name) where T : Control
        {
            Control c = owner.Controls.Find(name, true).FirstOrDefault();
            Assert.True(c is T, owner.GetType().Name + " has no " + typeof(T).Name + " " + name);
            return (T)c;
        }

        /// <summary>The tool-strip button on the control that matches.</summary>
        public static ToolStripButton ToolButton(Control owner, System.Func<ToolStripButton, bool> which) => All(owner).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripButton>()).Single(which);

        /// <summary>Types the text into the named field.</summary>
        public static void Enter(Control owner, string name, string text) => Find<Control>(owner, name).Text = text;

        /// <summary>Clicks the button with this designer name or caption (ignoring '&amp;').</summary>
        public static void Click(Control owner, string nameOrText)
        {
            Control b = owner.Controls.Find(nameOrText, true).FirstOrDefault() ?? All(owner).FirstOrDefault(c => (c is IButtonControl) && c.Text.Replace("&", "").Trim() == nameOrText);
            Assert.True(b != null, owner.GetType().Name + " has no button " + nameOrText + " (" + string.Join(" | ", Texts(owner)) + ")");
            if (b is Button button) button.PerformClick();
            else if (b is IButtonControl ib) ib.PerformClick();
            else b.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(b, new object[] { EventArgs.Empty });
        }

        /// <summary>In an open-file dialog (Mono draws it as a form), types the full path as the file name and clicks Open.</summary>
        public static void PickFile(Form dialogForm, string path)
        {
            const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            FieldInfo ownerField = null;
            for (System.Type t = dialogForm.GetType(); t != null && ownerField == null; t = t.BaseType) ownerField = t.GetField("owner", Any);
            FileDialog dialog = ownerField?.GetValue(dialogForm) as FileDialog;
            Assert.True(dialog != null, dialogForm.GetType().Name + " is not a file dialog");
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = path;
            ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
        }

        /// <summary>The server path of the folder ("$/A/B").</summary>
        public static string PathOf(FolderRec f) => Store.FolderPath(f.Id);

        /// <summary>Where the file of that server folder lands in the working folder.</summary>
        public static string LocalPath(FolderRec f, string name) => Path.Combine(WorkingFolder, Path.Combine(PathOf(f).Substring(2).Split('/')), name);

        /// <summary>Clicks the form's accept button.</summary>
        public static void Accept(Form f) => ((IButtonControl)f.AcceptButton).PerformClick();

        /// <summary>The object's private field of that name.</summary>
        public static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        public static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls) { yield return child; foreach (Control g in All(child)) yield return g; }
        }

        /// <summary>Selects the folder in the tree by its server path ("$/A/B") as a user clicks it.</summary>
        public static void SelectFolder(string path)
        {
            ExplorerForm started = Form;
            SelectNode(((Connectivity.Application.VaultBase.VaultExplorerAppBase)ExplorerApp.Application).ActiveVault.Name + "/" + path);
        }

        /// <summary>Refreshes the window (F5), then clicks the tree node at the path of node names ("Trash Bin", "Vault/$/A").</summary>
        public static void SelectNode(string path)
            => Run(() => Assert.True(Refresh() && Form.SelectPath(path.Replace('/', '\\')), "The tree has no node " + path));

        /// <summary>View &gt; Refresh (F5), so folders made on the server for the test show.</summary>
        static bool Refresh() { ExplorerApp.Application.RefreshForm(); return true; }

        /// <summary>Selects the folder, then these entries in its view, as a user clicks them.</summary>
        public static void Select(string folderPath, params string[] names)
        {
            SelectFolder(folderPath);
            SelectEntries(names);
        }

        /// <summary>Clicks these entries of the shown location's view.</summary>
        public static void SelectEntries(params string[] names) => Run(() => Assert.Equal(names.Length, Form.SelectEntries(names).Objects.Count));

        /// <summary>
        /// Runs the named command of the command configuration as the shell does: the handler for the current selection,
        /// OnUpdate (it must be enabled), then OnExecute with the window's context; the window then takes the change list.
        /// </summary>
        public static void Command(string name, int seconds = 30)
        {
            Run(() =>
            {
                CommandConfiguration config = ExplorerApp.Application.CommandConfiguration;
                CommandConfiguration.Command command = config.FindCommand(name);
                Assert.True(command != null, "No command " + name + " in the command definitions");
                ExplorerCommandContext context = Form.CreateContext();
                ExplorerCommand handler = command.GetHandler(context.CurrentSelectionSet);
                Assert.True(handler != null, name + " has no handler: " + string.Join("; ", config.LoadErrors.Where(e => e.StartsWith(name + ":"))));
                Assert.True(handler.Applies(context), name + " is not offered for the selection");
                Assert.True(handler.Run(context), name + " is disabled for the selection");
            }, seconds);
        }

        /// <summary>The state the shell gives the named command's menu item for the window's selection.</summary>
        public static ExplorerCommand.CommandState State(string name)
        {
            ExplorerCommand.CommandState state = new ExplorerCommand.CommandState();
            Run(() =>
            {
                ExplorerCommandContext context = Form.CreateContext();
                ExplorerCommand handler = ExplorerApp.Application.CommandConfiguration.FindCommand(name).GetHandler(context.CurrentSelectionSet);
                if (handler.Applies(context)) handler.OnUpdate(context, ref state);
            });
            return state;
        }

        /// <summary>A new folder under the root, made on the server, for one test's data.</summary>
        public static FolderRec NewFolder(string prefix) => Store.AddFolder(Store.Root.Id, prefix + "-" + Store.NewId(), false);

        public static FileRec NewFile(FolderRec folder, string name, string content)
            => Store.AddFile(folder.Id, name, System.Text.Encoding.UTF8.GetBytes(content), "first", Autodesk.Connectivity.WebServices.FileClassification.None, false, null);

        /// <summary>A new custom-object class of the kind ("Pump": plural "Pumps" and its number) with these objects; it shows from the next sign-in.</summary>
        public static EntityClassRec NewEntityClass(string kind, params string[] objects)
        {
            long id = Store.NewId();
            EntityClassRec entityClass = Store.AddEntityClass(kind + id, kind, kind + "s " + id);
            foreach (string name in objects) Store.AddCustomEntity(entityClass.Id, name);
            return entityClass;
        }

        /// <summary>Clicks the grid cell showing this text, as a user picks a row by what it reads.</summary>
        public static void PickCell(Control owner, string text)
        {
            DataGridViewCell cell = All(owner).OfType<DataGridView>().SelectMany(g => g.Rows.Cast<DataGridViewRow>()).SelectMany(r => r.Cells.Cast<DataGridViewCell>())
                .FirstOrDefault(c => c.Visible && Equals(c.FormattedValue, text));
            Assert.True(cell != null, owner.GetType().Name + " shows no cell reading " + text);
            cell.DataGridView.CurrentCell = cell;
        }

        /// <summary>Clicks the named button as a user can: the window fits a 1024x768 screen and the button lies inside every parent.</summary>
        public static void ClickInView(Form form, string name)
        {
            Assert.True(form.Width <= 1024 && form.Height <= 768, form.GetType().Name + " is " + form.Size + ", larger than the screen");
            Control b = Find<Control>(form, name);
            for (Control c = b; c != form; c = c.Parent)
                Assert.True(c.Visible && c.Width > 0 && c.Height > 0 && c.Parent.ClientRectangle.Contains(c.Bounds), name + " is out of view: " + c.Name + " " + c.Bounds + " in " + c.Parent.Name + " " + c.Parent.ClientSize);
            Click(form, name);
        }

        /// <summary>Clicks an item of the main window's menu (Tools &gt; Options...).</summary>
        public static void Menu(string top, string item)
            => Run(() => Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == top).DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == item).PerformClick());

        /// <summary>The grid of the shown view (or of the form) whose rows are the explorer objects.</summary>
        public static DevExpress.XtraGrid.Views.Base.ColumnView GridOf(Control owner)
            => All(owner).OfType<DevExpress.XtraGrid.GridControl>().Select(g => g.MainView).OfType<DevExpress.XtraGrid.Views.Base.ColumnView>().First(v => v.RowCount > 0);

        /// <summary>Clicks the row of the shown view's grid whose object has this name: the grid takes the focus and the row becomes current.</summary>
        public static void ClickRow(string name) => Run(() =>
        {
            DevExpress.XtraGrid.Views.Base.ColumnView view = GridOf(Form.ViewControl);
            int row = Enumerable.Range(0, view.RowCount).First(h => (view.GetRow(h) as IExplorerObject)?.Name == name);
            view.GridControl.Focus();
            view.FocusedRowHandle = row;
            view.SelectRow(row);
        });

        /// <summary>Types the text into the cell of the grid's row and column (by field), as a user edits it in place.</summary>
        public static void TypeInCell(DevExpress.XtraGrid.Views.Base.ColumnView view, int row, string field, string text)
        {
            view.FocusedRowHandle = row;
            view.FocusedColumn = view.Columns.ColumnByFieldName(field);
            view.ShowEditor();
            Assert.True(view.ActiveEditor != null, "The cell " + field + " cannot be edited");
            view.ActiveEditor.EditValue = text;
            view.CloseEditor();
        }

        /// <summary>In a folder dialog (Mono draws it as a form), picks the folder and clicks OK.</summary>
        public static void PickFolder(Form dialogForm, string path)
        {
            const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            FieldInfo owner = null;
            for (System.Type t = dialogForm.GetType(); t != null && owner == null; t = t.BaseType) owner = t.GetField("owner", Any);
            FolderBrowserDialog dialog = owner?.GetValue(dialogForm) as FolderBrowserDialog;
            Assert.True(dialog != null, dialogForm.GetType().Name + " is not a folder dialog");
            typeof(FolderBrowserDialog).GetField("selectedPath", Any).SetValue(dialog, path);
            ((Button)typeof(FolderBrowserDialog).GetField("okButton", Any).GetValue(dialog)).PerformClick();
        }

        /// <summary>Clicks the main menu's item (an item the host itself offers, such as Actions &gt; Synchronize Properties).</summary>
        public static void MenuItem(string menu, string item, int seconds = 30) => Run(() =>
        {
            ToolStripMenuItem top = Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == menu);
            ToolStripItem found = top.DropDownItems.Cast<ToolStripItem>().FirstOrDefault(i => i.Text == item);
            Assert.True(found != null, menu + " has no item " + item);
            found.PerformClick();
        }, seconds);

        /// <summary>Every text the form shows.</summary>
        public static string TextOf(Control c) => string.Join(" | ", Texts(c));

        /// <summary>Signs out and in again, as a user does to see what the administrator changed on the server.</summary>
        public static void SignInAgain()
        {
            MenuItem("File", "Sign Out");
            MenuItem("File", "Sign In");
        }
    }
}
