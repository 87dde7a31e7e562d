// Stand-in for the host explorer shell: commands, their context and selection, the command configuration read from the plug-in's definitions file, and menus.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Connectivity.Explorer.Framework
{
    /// <summary>A command as the host runs it: OnUpdate decides its state, OnExecute does the work.</summary>
    public abstract class ExplorerCommand
    {
        public delegate void ExplorerCommandExecuteEventHandler(object sender, string commandName);

        /// <summary>Raised before any command executes, with the command's name.</summary>
        public static event ExplorerCommandExecuteEventHandler PreCommandExecute;

        public class CommandState
        {
            public bool Enabled { get; set; }
            public bool Visible { get; set; }
            public bool Checked { get; set; }
        }

        public string Name { get; set; }
        public bool UsesNavContainment { get; set; }
        /// <summary>Disable the command for design documents in the office edition.</summary>
        public bool DisableForDesignDocInVO { get; set; }

        /// <summary>A state starts hidden and disabled; a command that decides nothing of its own is shown and enabled.</summary>
        public virtual void OnUpdate(ExplorerCommandContext context, ref CommandState commandState) { commandState.Visible = commandState.Enabled = true; }
        public virtual void OnExecute(ExplorerCommandContext context) { }
        public virtual bool IsSupported(ExplorerSelectionSet selectionSet) => true;

        /// <summary>Whether the command applies to the object: its [AssociatedObjectType] attributes name the object's type (none = any).</summary>
        public bool IsSupported(IExplorerObject obj)
        {
            var types = GetType().GetCustomAttributes(typeof(AssociatedObjectTypeAttribute), true).Cast<AssociatedObjectTypeAttribute>().Where(a => a.Type != null).ToList();
            return obj != null && (types.Count == 0 || types.Any(a => a.Type.IsInstanceOfType(obj)));
        }

        /// <summary>
        /// Whether the host offers the command here: the navigation selection is of a type its [NavEnvironment] attributes name,
        /// and every selected object is of a type its [AssociatedObjectType] attributes name (no attributes = anywhere); a selected
        /// node of the navigation tree also passes for the objects its view lists (a custom object class for its custom objects),
        /// and for a command that uses the navigation containment.
        /// </summary>
        public bool Applies(ExplorerCommandContext context)
        {
            var nav = GetType().GetCustomAttributes(typeof(NavEnvironmentAttribute), true).Cast<NavEnvironmentAttribute>().Where(a => a.Type != null).ToList();
            object navObject = context.NavSelectionSet?.Objects.Count > 0 ? context.NavSelectionSet.Objects[0] : null;
            if (nav.Count > 0 && !nav.Any(a => a.Type.IsInstanceOfType(navObject))) return false;
            // A command using the navigation containment takes the selected tree node as its selection (its OnUpdate decides).
            if (UsesNavContainment && navObject != null && context.CurrentSelectionSet?.Objects.Count == 1 && Equals(context.CurrentSelectionSet.Objects[0], navObject)) return true;
            return context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects.Cast<object>().All(o => IsSupported(o as IExplorerObject)
                || ReferenceEquals(context.CurrentSelectionSet, context.NavSelectionSet) && o is IExplorerTreenode node && ListedObjects(context, node).Any(IsSupported));
        }

        /// <summary>The explorer objects a tree node's view lists, read once a context.</summary>
        private static List<IExplorerObject> ListedObjects(ExplorerCommandContext context, IExplorerTreenode node)
        {
            if (context.DynamicContext["ListedObjects"] is List<IExplorerObject> listed) return listed;
            Services.EntityToExplorerObjectService converter = Connectivity.Common.CommonApp.Instance?.Services.Get<Services.EntityToExplorerObjectService>();
            listed = new List<IExplorerObject>();
            try
            {
                foreach (object o in node.GetContainedObjects() ?? new ArrayList())
                    if ((o as IExplorerObject ?? converter?.GetExplorerObject(o as Connectivity.Request.Foundation.Currency.IEntity)) is IExplorerObject eo) listed.Add(eo);
            }
            catch (Exception) { }
            context.DynamicContext["ListedObjects"] = listed;
            return listed;
        }

        /// <summary>Runs the command against the main window's current selection.</summary>
        public void Execute() => Execute(ExplorerApp.Application?.ExplorerForm?.CreateContext() ?? new ExplorerCommandContext());

        /// <summary>Runs the command against the context (OnUpdate first, as a menu would).</summary>
        public void Execute(ExplorerCommandContext context) => Run(context);

        /// <summary>Updates, then (when enabled) executes the command as the host does.</summary>
        public bool Run(ExplorerCommandContext context)
        {
            CommandState state = new CommandState();
            OnUpdate(context, ref state);
            if (!state.Enabled || !state.Visible) return false;
            PreCommandExecute?.Invoke(this, Name ?? GetType().Name);
            OnExecute(context);
            ExplorerApp.Application?.OnDataChange(context.ChangeList);
            return true;
        }
    }

    /// <summary>Table of extra values a command gets; a missing key reads as null.</summary>
    public class DynamicContextTable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => key != null && TryGetValue(key, out object v) ? v : null;
            set => base[key] = value;
        }
    }

    /// <summary>What a command runs against: the current (focused view) selection, the navigation (tree) selection and the change list it fills.</summary>
    public class ExplorerCommandContext
    {
        public ExplorerCommandContext() : this(false) { }
        public ExplorerCommandContext(bool fromAdvancedSearch)
        {
            FromAdvancedSearch = fromAdvancedSearch;
            CurrentSelectionSet = new ExplorerSelectionContainer();
            NavSelectionSet = new ExplorerSelectionContainer();
            ViewSelectionSet = new ExplorerSelectionContainer();
        }

        public bool FromAdvancedSearch { get; }
        public ExplorerSelectionSet CurrentSelectionSet { get; set; }
        public ExplorerSelectionSet NavSelectionSet { get; set; }
        public ExplorerSelectionSet ViewSelectionSet { get; set; }
        public ExplorerChangeList ChangeList { get; set; } = new ExplorerChangeList();
        public DynamicContextTable DynamicContext { get; } = new DynamicContextTable();
        public ActiveControlObject ActiveControl { get; set; }
        public string CommandName { get; set; }
    }

    public class DynamicCommandContext : ExplorerCommandContext
    {
        public void Add(object key, object value) => DynamicContext[key] = value;
    }

    /// <summary>A set of selected explorer objects.</summary>
    public class ExplorerSelectionSet
    {
        public ExplorerSelectionSet() { }
        public ExplorerSelectionSet(IEnumerable objects) { if (objects != null) foreach (object o in objects) Objects.Add(o); }

        public ExplorerObjectList Objects { get; } = new ExplorerObjectList();
        public Type DefaultType { get; set; }
        public object Tag { get; set; }

        public IExplorerObject GetSingleSelection() => Objects.Count == 1 ? Objects[0] as IExplorerObject : null;

        public IExplorerObject GetSingleSelection(Type type)
        {
            if (Objects.Count != 1) return null;
            object o = Objects[0];
            return type == null || type.IsInstanceOfType(o) ? o as IExplorerObject : null;
        }

        public bool IsHomogenous() => Objects.Cast<object>().Select(o => o?.GetType()).Distinct().Count() <= 1;
    }

    /// <summary>The selected objects: an ArrayList that also reads as a sequence of explorer objects.</summary>
    public class ExplorerObjectList : ArrayList, IEnumerable<IExplorerObject>
    {
        IEnumerator<IExplorerObject> IEnumerable<IExplorerObject>.GetEnumerator() => this.OfType<IExplorerObject>().GetEnumerator();
    }

    public class ExplorerSelectionContainer : ExplorerSelectionSet, ISelectionProvider
    {
        private IExplorerObject m_active;

        public ExplorerSelectionContainer() { }
        public ExplorerSelectionContainer(IEnumerable objects) : base(objects) { m_active = Objects.Count > 0 ? Objects[0] as IExplorerObject : null; }

        public ArrayList Selections => Objects;
        public event EventHandler ActiveSelectionChanged;

        public IExplorerObject ActiveSelection
        {
            get => m_active;
            set { m_active = value; ActiveSelectionChanged?.Invoke(this, EventArgs.Empty); }
        }

        public void Clear() { Objects.Clear(); ActiveSelection = null; }

        /// <summary>Adds an object; makeActive makes it the active selection.</summary>
        public void Add(object obj, bool makeActive)
        {
            if (obj == null || Objects.Contains(obj)) return;
            Objects.Add(obj);
            if (makeActive || m_active == null) ActiveSelection = obj as IExplorerObject;
        }

        /// <summary>Replaces the selection with the objects; the first becomes the active one.</summary>
        public void ProcessChanges(ArrayList objects)
        {
            Objects.Clear();
            if (objects != null) Objects.AddRange(objects);
            ActiveSelection = Objects.Count > 0 ? Objects[0] as IExplorerObject : null;
        }
    }

    /// <summary>What a command added, removed or updated; the shell refreshes its views from it.</summary>
    public class ExplorerChangeList
    {
        public class ChangeContext
        {
            public IExplorerObject Object { get; set; }
            public IExplorerObject Parent { get; set; }
        }
        public class AddContext : ChangeContext { }
        public class RemoveContext : ChangeContext { }
        public class UpdateContext : ChangeContext { public bool Refresh { get; set; } }

        public ArrayList Additions { get; } = new ArrayList();
        public ArrayList Removals { get; } = new ArrayList();
        public ArrayList Updates { get; } = new ArrayList();
        public bool IsEmpty => Additions.Count + Removals.Count + Updates.Count == 0;

        public void OnAddition(IExplorerObject obj, IExplorerObject parent) => Additions.Add(new AddContext { Object = obj, Parent = parent });
        public void OnRemoval(IExplorerObject obj, IExplorerObject parent) => Removals.Add(new RemoveContext { Object = obj, Parent = parent });
        public void OnUpdate(IExplorerObject obj) => OnUpdate(obj, true);
        public void OnUpdate(IExplorerObject obj, bool refresh) => Updates.Add(new UpdateContext { Object = obj, Refresh = refresh });
        public void OnUpdate(IExplorerObject obj, IExplorerObject parent, bool refresh) => Updates.Add(new UpdateContext { Object = obj, Parent = parent, Refresh = refresh });
        public void Clear() { Additions.Clear(); Removals.Clear(); Updates.Clear(); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AssociatedObjectTypeAttribute : Attribute
    {
        public AssociatedObjectTypeAttribute() { }
        public AssociatedObjectTypeAttribute(Type type) { Type = type; }
        public Type Type { get; set; }
        public bool AppliesToPreviewViewOnly { get; set; }
    }

    /// <summary>Where a command may appear: navigation tree, view grid or both.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class NavEnvironmentAttribute : Attribute
    {
        public NavEnvironmentAttribute() { }
        public NavEnvironmentAttribute(bool navigation) { Navigation = navigation; }
        public bool Navigation { get; set; }
        public bool View { get; set; } = true;
        /// <summary>The navigation object type the command works on.</summary>
        public Type Type { get; set; }
    }

    /// <summary>
    /// The commands the host builds from the plug-in's command definitions file (each command class by name through
    /// reflection, with its string parameter) and the menus they appear in; plus handlers registered in code per object type.
    /// </summary>
    public class CommandConfiguration
    {
        public class Command
        {
            public enum EOverrideStyle { None, Disabled, Replaced }

            public string Name { get; set; }
            public string ClassName { get; set; }
            public string Parameter { get; set; }
            public string Text { get; set; }
            public List<string> Menus { get; } = new List<string>();
            public EOverrideStyle Override { get; set; }
            public ExplorerCommand Handler { get; set; }
            /// <summary>Handlers registered by RegisterMultiCommandHandler, by explorer object type.</summary>
            public Dictionary<Type, ExplorerCommand> MultiHandlers { get; } = new Dictionary<Type, ExplorerCommand>();

            /// <summary>The handler for the selection: a registered one for the selected objects' type, else the built one.</summary>
            public ExplorerCommand GetHandler(ExplorerSelectionSet selection)
            {
                object first = selection != null && selection.Objects.Count > 0 ? selection.Objects[0] : null;
                if (first != null)
                    foreach (var kv in MultiHandlers)
                        if (kv.Key.IsInstanceOfType(first)) return kv.Value;
                return Handler ?? MultiHandlers.Values.FirstOrDefault();
            }
        }

        private readonly List<Command> m_commands = new List<Command>();

        public IList<Command> Commands => m_commands;
        public List<string> LoadErrors { get; } = new List<string>();

        public Command FindCommand(string name) => m_commands.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        public void RegisterMultiCommandHandler(string name, Type objectType, ExplorerCommand handler)
        {
            Command cmd = FindCommand(name);
            if (cmd == null) { cmd = new Command { Name = name, Text = name }; m_commands.Add(cmd); }
            handler.Name = name;
            cmd.MultiHandlers[objectType] = handler;
        }

        /// <summary>The commands in the named menu, in file order.</summary>
        public IList<Command> GetMenuCommands(string menuName) => m_commands.Where(c => c.Menus.Contains(menuName)).ToList();

        public IEnumerable<string> MenuNames => m_commands.SelectMany(c => c.Menus).Distinct();

        /// <summary>Reads the definitions file embedded in the plug-in assembly (a resource named *CommandDefinitions.xml) or lying next to it.</summary>
        public void Load(Assembly pluginAssembly)
        {
            string res = pluginAssembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("CommandDefinitions.xml", StringComparison.OrdinalIgnoreCase));
            if (res != null)
            {
                using (Stream s = pluginAssembly.GetManifestResourceStream(res)) Load(s, pluginAssembly);
                return;
            }
            string file = Path.Combine(Path.GetDirectoryName(pluginAssembly.Location) ?? ".", "CommandDefinitions.xml");
            if (File.Exists(file)) using (Stream s = File.OpenRead(file)) Load(s, pluginAssembly);
            else LoadErrors.Add("No command definitions found in " + pluginAssembly.GetName().Name);
        }

        /// <summary>
        /// Reads &lt;Command Name=".." Class=".." Parameter=".." Text=".." Menus="A;B"/&gt; entries and builds each command class.
        /// </summary>
        public void Load(Stream xml, Assembly pluginAssembly)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xml);
            foreach (XmlElement e in doc.GetElementsByTagName("ExtensionHandler"))
            {
                try
                {
                    Type t = pluginAssembly.GetType(e.GetAttribute("Class"), false);
                    if (t == null) { LoadErrors.Add(e.GetAttribute("Gateway") + ": no class " + e.GetAttribute("Class")); continue; }
                    ExplorerApp.Application?.ExtHandlerManager.AddCommandHandler(e.GetAttribute("Gateway"), t);
                }
                catch (Exception ex) { LoadErrors.Add(e.GetAttribute("Gateway") + ": " + (ex.InnerException ?? ex).Message); }
            }
            foreach (XmlElement e in doc.GetElementsByTagName("Command"))
            {
                Command cmd = FindCommand(e.GetAttribute("Name"));
                if (cmd == null) { cmd = new Command { Name = e.GetAttribute("Name") }; m_commands.Add(cmd); }
                cmd.ClassName = e.GetAttribute("Class");
                cmd.Parameter = e.HasAttribute("Parameter") ? e.GetAttribute("Parameter") : null;
                cmd.Text = e.HasAttribute("Text") ? e.GetAttribute("Text") : cmd.Name;
                foreach (string m in e.GetAttribute("Menus").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) cmd.Menus.Add(m.Trim());
                if (string.IsNullOrEmpty(cmd.ClassName)) continue;
                try
                {
                    Type t = pluginAssembly.GetType(cmd.ClassName, false) ?? Type.GetType(cmd.ClassName, false);
                    if (t == null) { LoadErrors.Add(cmd.Name + ": no class " + cmd.ClassName); continue; }
                    object o = cmd.Parameter != null ? Activator.CreateInstance(t, cmd.Parameter) : Activator.CreateInstance(t, true);
                    cmd.Handler = o as ExplorerCommand;
                    if (cmd.Handler != null) cmd.Handler.Name = cmd.Name;
                }
                catch (Exception ex)
                {
                    LoadErrors.Add(cmd.Name + ": " + (ex.InnerException ?? ex).Message);
                }
            }
        }
    }

    /// <summary>Builds menus from the command configuration and runs their commands.</summary>
    public class CommandManager
    {
        public const string CommonCommandContext = "CommonCommandContext";
        public const string CommonCommandAttributes = "CommonCommandAttributes";

        public CommandManager() { }
        public CommandManager(object barManager) { BarManager = barManager; }

        public object BarManager { get; }
        public DynamicContextTable DynamicContext { get; } = new DynamicContextTable();

        /// <summary>Context menu of the commands the configuration lists under the menu name.</summary>
        public static ExplorerContextMenu CreateContextMenu(object owner, CommandConfiguration configuration, string menuName)
        {
            ExplorerContextMenu menu = new ExplorerContextMenu(menuName);
            if (configuration != null)
                foreach (CommandConfiguration.Command c in configuration.GetMenuCommands(menuName)) menu.AddCommand(c);
            return menu;
        }

        /// <summary>Changes a main-menu item's caption and image (by command name).</summary>
        public void UpdateBarItem(string commandName, string toolTip, string caption, Image image, string category)
            => ExplorerApp.Application?.ExplorerForm?.UpdateMenuItem(commandName, toolTip, caption, image);

        public static void InvalidateRequerySuggested() { }
    }

    /// <summary>A context menu: command entries run against the selection they are shown for.</summary>
    public class ExplorerContextMenu : IDisposable
    {
        private readonly List<Tuple<string, CommandConfiguration.Command>> m_items = new List<Tuple<string, CommandConfiguration.Command>>();
        private static readonly Dictionary<object, ExplorerContextMenu> s_menus = new Dictionary<object, ExplorerContextMenu>();

        public ExplorerContextMenu() : this((string)null) { }
        public ExplorerContextMenu(string name) { Name = name; }
        public ExplorerContextMenu(CommandManager manager) : this((string)null) { Manager = manager; }

        public string Name { get; }
        public CommandManager Manager { get; }
        public ExplorerCommandContext Context { get; } = new ExplorerCommandContext();
        public string DefaultCommand { get; private set; }
        public IList<Tuple<string, CommandConfiguration.Command>> Items => m_items;
        public event EventHandler CloseUp;

        public void AddCommand(CommandConfiguration.Command command) => m_items.Add(Tuple.Create(command.Text, command));

        public void AddCommand(string caption, bool beginGroup, ExplorerCommand command)
            => m_items.Add(Tuple.Create(caption, new CommandConfiguration.Command { Name = caption, Text = caption, Handler = command }));

        /// <summary>The command double-click and Enter run for objects that use this menu.</summary>
        public void SetDefaultCommand(string name) => DefaultCommand = name;

        public static ExplorerContextMenu GetMenu(object key)
        {
            if (key == null) return null;
            if (!s_menus.TryGetValue(key, out var m))
            {
                m = key is CommandMenu cm ? cm.ToContextMenu() : key is Type t
                    ? Connectivity.Common.CommonApp.Instance?.ContextManager.GetDefaultConfiguration<ExplorerContextMenu>(t).FirstOrDefault() ?? new ExplorerContextMenu(t.Name)
                    : new ExplorerContextMenu(key.ToString());
                s_menus[key] = m;
            }
            return m;
        }

        /// <summary>Builds a WinForms menu whose items update and run the commands against the selection.</summary>
        public ContextMenuStrip BuildMenu(ExplorerCommandContext context)
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            foreach (var item in m_items)
            {
                ExplorerCommand handler = item.Item2.GetHandler(context.CurrentSelectionSet);
                if (handler == null || !handler.Applies(context)) continue;
                ExplorerCommand.CommandState state = new ExplorerCommand.CommandState();
                try { handler.OnUpdate(context, ref state); } catch (Exception) { state.Enabled = false; }
                if (!state.Visible) continue;
                ToolStripMenuItem mi = new ToolStripMenuItem(item.Item1) { Enabled = state.Enabled, Checked = state.Checked };
                if (item.Item2.Name == DefaultCommand) mi.Font = new Font(mi.Font, FontStyle.Bold);
                mi.Click += (s, e) => ShellCommandRunner.Execute(handler, context);
                strip.Items.Add(mi);
            }
            strip.Closed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
            return strip;
        }

        public void ShowPopup(Point position) => ShowPopup(position, null, null);

        public void ShowPopup(Point position, ExplorerSelectionContainer selection, IExplorerObject focusedObject)
        {
            if (selection != null) Context.CurrentSelectionSet = selection;
            BuildMenu(Context).Show(position);
        }

        public void Dispose() { }
    }

    /// <summary>Runs a command the way the host does and reports a failure in a message box.</summary>
    public static class ShellCommandRunner
    {
        public static void Execute(ExplorerCommand command, ExplorerCommandContext context)
        {
            try { command.Run(context); }
            catch (Exception ex)
            {
                MessageBox.Show(ExplorerApp.Application?.ExplorerForm, (ex.InnerException ?? ex).Message, command.Name ?? command.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>A menu defined in code (grid header menus and the like).</summary>
    public class CommandMenu
    {
        public CommandMenu() { }
        public CommandMenu(string name) { Name = name; }
        public string Name { get; set; }
        public CommandLink[] CommandLinks { get; set; } = new CommandLink[0];

        public ExplorerContextMenu ToContextMenu()
        {
            ExplorerContextMenu m = new ExplorerContextMenu(Name);
            foreach (CommandLink l in CommandLinks ?? new CommandLink[0])
                if (l?.Item?.Command != null) m.AddCommand(l.Item.Caption, l.BeginGroup, l.Item.Command);
            return m;
        }
    }

    public class CommandItem
    {
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Hint { get; set; }
        public Guid Guid { get; set; }
        public int ImageIndex { get; set; } = -1;
        public ExplorerCommand Command { get; set; }
    }

    public class CommandLink
    {
        public CommandLink(CommandItem item) { Item = item; }
        public CommandItem Item { get; }
        public bool BeginGroup { get; set; }
    }

    /// <summary>Commands a control offers besides the configured ones.</summary>
    public class CommandProviderSet
    {
        public List<object> Providers { get; } = new List<object>();
        public void Add(object provider) => Providers.Add(provider);
    }

    /// <summary>Menus of the plug-in's object types (taken from the configuration's context menus).</summary>
    public class DocumentMenu
    {
        public static DocumentMenu Instance { get; } = new DocumentMenu();
        public CommandMenu FileCommandMenu { get; } = new CommandMenu("FileContextMenu");
        public CommandMenu FileVersionCommandMenu { get; } = new CommandMenu("FileContextMenu");
        public CommandMenu FolderCommandMenu { get; } = new CommandMenu("FolderContextMenu");
    }
}
