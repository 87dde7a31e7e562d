// Stand-in for the shared document client API (Connectivity.ClientShared.Doc.*): option managers kept in the server's settings, data cards, revision blocks, converters, option dialogs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Stubs.Server;
using VdfConnection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.ClientShared.Doc.API
{
    /// <summary>Stores option values as text in the server's settings (one store for every client).</summary>
    internal static class OptionStore
    {
        public static string Read(string key) { lock (ServerStore.Instance.Sync) return ServerStore.Instance.GetSetting(key); }
        public static void Write(string key, string value) { lock (ServerStore.Instance.Sync) ServerStore.Instance.SetSetting(key, value); }

        public static string ToText(object value) =>
            value is Color c ? c.ToArgb().ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;

        public static object FromText(string text, Type type)
        {
            if (type == typeof(Color)) return Color.FromArgb(int.Parse(text, CultureInfo.InvariantCulture));
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The public read-write properties an option class declares (its own and its subclasses', not the base's).</summary>
        public static IEnumerable<PropertyInfo> OptionProperties(object option, Type stopAt) =>
            option.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.DeclaringType != stopAt && stopAt.IsAssignableFrom(p.DeclaringType));

        public static string Save(object option, Type stopAt) =>
            new XElement("Option", new XAttribute("Type", option.GetType().Name),
                OptionProperties(option, stopAt).Select(p => new XElement("Property", new XAttribute("Name", p.Name), ToText(p.GetValue(option))))).ToString();

        public static void Load(object option, Type stopAt, string xml)
        {
            if (string.IsNullOrEmpty(xml)) return;
            XElement root = XElement.Parse(xml);
            var props = OptionProperties(option, stopAt).ToDictionary(p => p.Name);
            foreach (XElement e in root.Elements("Property"))
            {
                string name = (string)e.Attribute("Name");
                if (name != null && props.TryGetValue(name, out PropertyInfo p))
                    try { p.SetValue(option, FromText(e.Value, p.PropertyType)); } catch (FormatException) { } catch (ArgumentException) { }
            }
        }
    }

    /// <summary>A property that can be shown on the data card.</summary>
    public class DataCardProperty
    {
        public DataCardProperty(string systemName, string displayName) { SystemName = systemName; DisplayName = displayName; }
        public string SystemName { get; }
        public string DisplayName { get; }
        public override string ToString() => DisplayName;
    }

    /// <summary>One tab of the data card: its caption and the properties it shows (by system name).</summary>
    public class TabLayout
    {
        public string Caption { get; set; } = string.Empty;
        public List<string> Properties { get; } = new List<string>();
    }

    /// <summary>The layout of a data card: its tabs.</summary>
    public class CardLayout
    {
        public string Name { get; set; } = "File";
        public List<TabLayout> Tabs { get; } = new List<TabLayout>();
    }

    public class CardsLayoutLibrary
    {
        public List<CardLayout> Cards { get; } = new List<CardLayout>();
    }

    /// <summary>Reads and saves the data card layouts in the server's settings.</summary>
    public class DataCardOptionsManager
    {
        private const string Key = "DataCard.Layouts";
        public static DataCardOptionsManager Instance { get; } = new DataCardOptionsManager();

        private CardsLayoutLibrary m_library;

        /// <summary>The layout given to new vaults: a General tab with the name, version and check-in properties.</summary>
        public CardLayout DefaultCardLayout
        {
            get
            {
                var layout = new CardLayout();
                var tab = new TabLayout { Caption = "General" };
                tab.Properties.AddRange(new[] { "Name", "Version", "Comment", "CheckInDate", "CreateUserName", "State" });
                layout.Tabs.Add(tab);
                return layout;
            }
        }

        /// <summary>The first layout of the library; setting it replaces that layout (saved by SaveCardsLayoutLibrary).</summary>
        public CardLayout CardsLayout
        {
            get { return (m_library ?? GetCardsLayoutLibrary(null, false)).Cards.FirstOrDefault(); }
            set
            {
                var lib = m_library ?? GetCardsLayoutLibrary(null, false);
                if (lib.Cards.Count == 0) lib.Cards.Add(value); else lib.Cards[0] = value;
            }
        }

        /// <summary>
        /// The connection argument is ignored in this stub: layouts are always read from the one
        /// in-process settings store, whereas the real manager reads them from the vault that the
        /// connection points to.
        /// </summary>
        public CardsLayoutLibrary GetCardsLayoutLibrary(VdfConnection connection, bool useDefaultWhenMissing)
        {
            var lib = new CardsLayoutLibrary();
            string xml = OptionStore.Read(Key);
            if (!string.IsNullOrEmpty(xml))
            {
                foreach (XElement card in XElement.Parse(xml).Elements("Card"))
                {
                    var layout = new CardLayout { Name = (string)card.Attribute("Name") ?? "File" };
                    foreach (XElement t in card.Elements("Tab"))
                    {
                        var tab = new TabLayout { Caption = (string)t.Attribute("Caption") ?? string.Empty };
                        tab.Properties.AddRange(t.Elements("Property").Select(p => p.Value));
                        layout.Tabs.Add(tab);
                    }
                    lib.Cards.Add(layout);
                }
            }
            if (lib.Cards.Count == 0) lib.Cards.Add(useDefaultWhenMissing ? DefaultCardLayout : new CardLayout());
            m_library = lib;
            return lib;
        }

        /// <summary>
        /// In this stub the connection is ignored, so the layouts are written to the shared
        /// in-process store and not to the connected vault.
        /// </summary>
        public void SaveCardsLayoutLibrary(VdfConnection connection)
        {
            var lib = m_library ?? GetCardsLayoutLibrary(connection, true);
            var xml = new XElement("Cards", lib.Cards.Select(c => new XElement("Card", new XAttribute("Name", c.Name ?? "File"),
                c.Tabs.Select(t => new XElement("Tab", new XAttribute("Caption", t.Caption ?? string.Empty), t.Properties.Select(p => new XElement("Property", p)))))));
            OptionStore.Write(Key, xml.ToString());
        }

        /// <summary>The active file properties defined on the server, by system name.</summary>
        public Dictionary<string, DataCardProperty> GetDataCardProperties(VdfConnection connection)
        {
            // The connection is ignored here. Properties come from the in-process server store
            // rather than from the vault reached through the connection.
            lock (ServerStore.Instance.Sync)
                return ServerStore.Instance.PropDefs.Values.Where(p => p.Active && (p.EntityClass ?? "FILE") == "FILE" && !string.IsNullOrEmpty(p.SysName))
                    .GroupBy(p => p.SysName).ToDictionary(g => g.Key, g => new DataCardProperty(g.Key, g.First().DispName ?? g.Key));
        }

        public bool IsSameCardLayout(CardLayout a, CardLayout b)
        {
            if (a == null || b == null) return a == b;
            if (a.Tabs.Count != b.Tabs.Count) return false;
            for (int i = 0; i < a.Tabs.Count; i++)
                if (a.Tabs[i].Caption != b.Tabs[i].Caption || !a.Tabs[i].Properties.SequenceEqual(b.Tabs[i].Properties)) return false;
            return true;
        }
    }
}

namespace Connectivity.ClientShared.Doc.API.BASE
{
    public enum OptionCategory { Publish, General, Create }

    /// <summary>An option set: its properties (name and setter) and their current values by name.</summary>
    public abstract class BasePublishOption
    {
        /// <summary>One option value: its name, and the setter to call (by reflection) to change it.</summary>
        public class Property
        {
            public Property(string name, string propertyName, Type dataType) { Name = name; PropertyName = propertyName; DataType = dataType; }
            public string Name { get; }
            public string PropertyName { get; }
            public Type DataType { get; }
        }

        protected BasePublishOption(OptionCategory category) { Category = category; }

        [Browsable(false)] public OptionCategory Category { get; }
        /// <summary>The option page's name in the options dialog's page list.</summary>
        public override string ToString() => Category.ToString();

        [Browsable(false)]
        public IEnumerable<Property> Properties =>
            Connectivity.ClientShared.Doc.API.OptionStore.OptionProperties(this, typeof(BasePublishOption)).Select(p => new Property(p.Name, p.GetSetMethod().Name, p.PropertyType)).ToList();

        [Browsable(false)]
        public object NameValueMap =>
            Connectivity.ClientShared.Doc.API.OptionStore.OptionProperties(this, typeof(BasePublishOption)).ToDictionary(p => p.Name, p => p.GetValue(this));
    }

    /// <summary>The option sets of one manager.</summary>
    public class PublishOptionCollection : List<BasePublishOption>
    {
        public BasePublishOption OptionByCategory(OptionCategory category) => this.FirstOrDefault(o => o.Category == category);
    }

    /// <summary>The publish-folder options every attachment kind has.</summary>
    public class AttachmentPublishOption : BasePublishOption
    {
        public AttachmentPublishOption() : base(OptionCategory.Publish) { }
        [Category("Publish"), DisplayName("Publish folder"), Description("The folder the created files are published to; empty when publishing to a folder is off.")]
        public string Publish_Folder_Location { get; set; } = string.Empty;
        [Category("Publish"), DisplayName("Keep folder structure"), Description("Whether the published files keep their vault folder structure in the publish folder instead of lying side by side.")]
        public bool Publish_Folder_Structure { get; set; }
        [Category("Publish"), DisplayName("Create command enabled"), Description("Whether the Create command is offered, queuing a job that makes this kind of file from each selected file of a supported type.")]
        public bool Create_Enabled { get; set; }
    }

    /// <summary>Keeps a kind's option sets in the server's settings under its key.</summary>
    public abstract class BaseOptionsManager
    {
        private readonly string m_key;
        private PublishOptionCollection m_options;

        protected BaseOptionsManager(string key) { m_key = key; }

        /// <summary>The kind's option sets; a fresh manager creates them with their defaults.</summary>
        protected abstract IEnumerable<BasePublishOption> CreateOptions();

        public PublishOptionCollection PublishOptions => m_options ?? RetrieveOptions();

        /// <summary>Forgets what was read so the next read goes to the server again.</summary>
        public void Reset(VdfConnection connection, bool keepValues) { if (!keepValues) m_options = null; }
        /// <summary>
        /// In this stub neither overload uses the connection. Resetting only drops the cached
        /// option sets, so the next read goes back to the shared store.
        /// </summary>
        public void Reset(VdfConnection connection) => Reset(connection, false);

        public PublishOptionCollection RetrieveOptions()
        {
            var list = new PublishOptionCollection();
            foreach (BasePublishOption o in CreateOptions())
            {
                Connectivity.ClientShared.Doc.API.OptionStore.Load(o, typeof(BasePublishOption), Connectivity.ClientShared.Doc.API.OptionStore.Read(m_key + "." + o.Category));
                list.Add(o);
            }
            return m_options = list;
        }

        public void Save()
        {
            foreach (BasePublishOption o in PublishOptions)
                Connectivity.ClientShared.Doc.API.OptionStore.Write(m_key + "." + o.Category, Connectivity.ClientShared.Doc.API.OptionStore.Save(o, typeof(BasePublishOption)));
        }

        /// <summary>Whether creating this kind of attachment is switched on.</summary>
        public bool IsCreateEnabled => (PublishOptions.OptionByCategory(OptionCategory.Publish) as AttachmentPublishOption)?.Create_Enabled ?? false;

        /// <summary>Switches creating this kind of attachment on or off and stores it.</summary>
        public void SetCreateEnabled(bool enabled)
        {
            if (PublishOptions.OptionByCategory(OptionCategory.Publish) is AttachmentPublishOption o) { o.Create_Enabled = enabled; Save(); }
        }
    }
}

namespace Connectivity.ClientShared.Doc.API.PDF
{
    using Connectivity.ClientShared.Doc.API.BASE;

    public class PdfGeneralOption : BasePublishOption
    {
        public PdfGeneralOption() : base(OptionCategory.General) { }
        [Category("General"), DisplayName("All colors as black"), Description("Whether the PDF draws every line and fill in black.")]
        public bool AllColorsAsBlack { get; set; }
        [Category("General"), DisplayName("Remove line weights"), Description("Whether the PDF draws every line at one weight.")]
        public bool RemoveLineWeights { get; set; }
        [Category("General"), DisplayName("Resolution"), Description("The resolution of the PDF, in dots per inch.")]
        public int Resolution { get; set; } = 400;
        [Category("General"), DisplayName("Sheets only"), Description("Whether only a drawing's sheets go into the PDF.")]
        public bool IncludeSheetsOnly { get; set; } = true;
    }

    public class PdfOptionsManager : BaseOptionsManager
    {
        public static PdfOptionsManager Instance { get; } = new PdfOptionsManager();
        private PdfOptionsManager() : base("Options.PDF") { }
        protected override IEnumerable<BasePublishOption> CreateOptions() => new BasePublishOption[] { new AttachmentPublishOption(), new PdfGeneralOption() };
    }
}

namespace Connectivity.ClientShared.Doc.API.STEP
{
    using Connectivity.ClientShared.Doc.API.BASE;

    public enum StepProtocol { AP203, AP214, AP242 }

    public class StepGeneralOption : BasePublishOption
    {
        public StepGeneralOption() : base(OptionCategory.General) { }
        [Category("General"), DisplayName("Application protocol"), Description("The STEP application protocol the file is written in.")]
        public StepProtocol Protocol { get; set; } = StepProtocol.AP214;
        [Category("General"), DisplayName("Include sketches"), Description("Whether the model's sketches are written to the STEP file.")]
        public bool IncludeSketches { get; set; }
    }

    public class StepOptionsManager : BaseOptionsManager
    {
        public static StepOptionsManager Instance { get; } = new StepOptionsManager();
        private StepOptionsManager() : base("Options.STEP") { }
        protected override IEnumerable<BasePublishOption> CreateOptions() => new BasePublishOption[] { new AttachmentPublishOption(), new StepGeneralOption() };
    }
}

namespace Connectivity.ClientShared.Doc.API.DXF
{
    using Connectivity.ClientShared.Doc.API.BASE;

    public class DxfGeneralOption : BasePublishOption
    {
        public DxfGeneralOption() : base(OptionCategory.General) { }
        /// <summary>The vault path of the configuration (.ini) file to use, e.g. "$/Config/dxf.ini".</summary>
        [Category("General"), DisplayName("Configuration file"), Description("The vault path of the configuration (.ini) file the DXF export uses.")]
        public string ConfigurationFile { get; set; } = string.Empty;
    }

    /// <summary>The job that makes a DXF file from a file version.</summary>
    public class DxfCreateJob : Connectivity.Services.Job.FileCreateJob
    {
        public DxfCreateJob() : this(null, 0, "") { }
        public DxfCreateJob(string vault, long fileVersionId, string fileName) : base("DXF.Create", "DXF", vault, fileVersionId, fileName) { }
    }

    public class DxfOptionsManager : BaseOptionsManager
    {
        public static DxfOptionsManager Instance { get; } = new DxfOptionsManager();
        private DxfOptionsManager() : base("Options.DXF") { }
        protected override IEnumerable<BasePublishOption> CreateOptions() => new BasePublishOption[] { new AttachmentPublishOption(), new DxfGeneralOption() };
    }
}

namespace Connectivity.ClientShared.Doc.API.ReportTemplate
{
    /// <summary>The colour of one point of a report chart, set by hand or by a generator.</summary>
    public class ChartColor
    {
        public enum GeneratorType { Manual, Automatic, Palette }

        public ChartColor(string chartName, string chartPoint, Color value, GeneratorType generator)
        { ChartName = chartName; ChartPoint = chartPoint; Value = value; Generator = generator; }

        public string ChartName { get; set; }
        public string ChartPoint { get; set; }
        public Color Value { get; set; }
        public GeneratorType Generator { get; set; }
    }
}

namespace Connectivity.ClientShared.Doc.API.RevisionBlock
{
    /// <summary>Why revision block data could not be had.</summary>
    public class DataException : Exception
    {
        public DataException(string message) : base(message) { }
        public DataException(string message, Exception inner) : base(message, inner) { }
        public static DataException CreateNoRevisionException() => new DataException("The file has no revision to put in its revision block.");
    }

    /// <summary>A revision block as the drawing holds it: column headers and rows (values by column, and whether the row is the vault's).</summary>
    public class NativeBlock
    {
        public List<string> ColumnHeaders { get; set; } = new List<string>();
        public List<Tuple<Dictionary<string, string>, bool>> Rows { get; set; } = new List<Tuple<Dictionary<string, string>, bool>>();
    }

    /// <summary>The revision block as the vault says it should be.</summary>
    public class VaultBlock
    {
        public bool UpToDate { get; set; }
        public List<string> ColumnHeaders { get; set; } = new List<string>();
        public List<string> IdColumns { get; set; } = new List<string>();
        public List<Tuple<Dictionary<string, string>, bool>> Rows { get; set; } = new List<Tuple<Dictionary<string, string>, bool>>();
        public int VisibleRowStartIndex { get; set; }
    }

    /// <summary>Which vault property fills each revision block column.</summary>
    public class OptionsManager
    {
        private const string Key = "RevisionBlock.Columns";
        public static OptionsManager Instance { get; } = new OptionsManager();

        /// <summary>Column header to version property (Version, Comment, Date, User or a property system name such as Revision).</summary>
        public Dictionary<string, string> ColumnMap { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string IdColumn { get; set; } = "REV";
        public int MaxRows { get; set; } = 10;

        /// <summary>
        /// The connection is ignored in this stub. The column map is read from the shared
        /// in-process store, not from the connected vault.
        /// </summary>
        public void Reset(VdfConnection connection)
        {
            ColumnMap.Clear();
            string text = Connectivity.ClientShared.Doc.API.OptionStore.Read(Key);
            if (string.IsNullOrEmpty(text)) { ColumnMap["REV"] = "Revision"; ColumnMap["DESCRIPTION"] = "Comment"; ColumnMap["DATE"] = "Date"; ColumnMap["APPROVED"] = "User"; return; }
            XElement root = XElement.Parse(text);
            IdColumn = (string)root.Attribute("Id") ?? IdColumn;
            MaxRows = (int?)root.Attribute("MaxRows") ?? MaxRows;
            foreach (XElement c in root.Elements("Column")) ColumnMap[(string)c.Attribute("Header")] = (string)c.Attribute("Property");
        }

        public void Save(VdfConnection connection) =>
            Connectivity.ClientShared.Doc.API.OptionStore.Write(Key, new XElement("Columns", new XAttribute("Id", IdColumn ?? string.Empty), new XAttribute("MaxRows", MaxRows),
                ColumnMap.Select(kv => new XElement("Column", new XAttribute("Header", kv.Key), new XAttribute("Property", kv.Value ?? string.Empty)))).ToString());
    }

    /// <summary>Builds the vault's revision rows of a file version: a row a revision, from that revision's latest version up to the file version.</summary>
    public class FileDataProxy
    {
        private readonly Connectivity.Services.Document.FileVersion m_fileVersion;

        /// <summary>
        /// In this stub the connection is ignored, and GetData reads versions from the in-process
        /// server store instead of through the connection.
        /// </summary>
        public FileDataProxy(VdfConnection connection, Connectivity.Services.Document.FileVersion fileVersion) { m_fileVersion = fileVersion; }

        public VaultBlock GetData(NativeBlock native, bool includeExisting)
        {
            OptionsManager options = OptionsManager.Instance;
            if (options.ColumnMap.Count == 0) options.Reset(null);
            var headers = native?.ColumnHeaders?.Count > 0 ? native.ColumnHeaders : options.ColumnMap.Keys.ToList();
            var block = new VaultBlock { ColumnHeaders = new List<string>(headers) };
            string id = headers.FirstOrDefault(h => string.Equals(h, options.IdColumn, StringComparison.OrdinalIgnoreCase)) ?? headers.FirstOrDefault();
            if (id != null) block.IdColumns.Add(id);
            List<VersionRec> versions;
            lock (ServerStore.Instance.Sync)
            {
                FileRec file = ServerStore.Instance.Files.TryGetValue(m_fileVersion.MasterId, out var f) ? f : null;
                if (file == null) throw new DataException("The file is not in the vault.");
                PropDefRec revision = ServerStore.Instance.FindPropDef("Revision");
                versions = file.Versions.Where(v => v.VersionNumber <= m_fileVersion.VersionNumber)
                    .GroupBy(v => revision != null && v.Props.TryGetValue(revision.Id, out object r) ? Convert.ToString(r, CultureInfo.InvariantCulture) : string.Empty)
                    .Where(g => g.Key.Length > 0).Select(g => g.Last()).ToList();
            }
            if (versions.Count == 0) throw DataException.CreateNoRevisionException();
            foreach (VersionRec v in versions.Skip(Math.Max(0, versions.Count - options.MaxRows)))
            {
                var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string h in headers) row[h] = Value(v, options.ColumnMap.TryGetValue(h, out string p) ? p : h);
                block.Rows.Add(Tuple.Create(row, true));
            }
            if (includeExisting && native != null)
                block.Rows.InsertRange(0, native.Rows.Where(r => !r.Item2));
            block.VisibleRowStartIndex = Math.Max(0, block.Rows.Count - options.MaxRows);
            block.UpToDate = native != null && native.Rows.Count == block.Rows.Count &&
                native.Rows.Zip(block.Rows, (a, b) => headers.All(h => (a.Item1.TryGetValue(h, out var x) ? x : string.Empty) == (b.Item1.TryGetValue(h, out var y) ? y : string.Empty))).All(x => x);
            return block;
        }

        private static string Value(VersionRec v, string property)
        {
            switch ((property ?? string.Empty).ToLowerInvariant())
            {
                case "version": return v.VersionNumber.ToString(CultureInfo.InvariantCulture);
                case "comment": return v.Comment ?? string.Empty;
                case "date": return v.CheckInDate.ToShortDateString();
                case "user": return v.CreateUser ?? string.Empty;
            }
            PropDefRec def = ServerStore.Instance.FindPropDef(property);
            return def != null && v.Props.TryGetValue(def.Id, out object o) ? Convert.ToString(o, CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}

namespace Connectivity.ClientShared.Doc.API.Options
{
    using DWFGenerator.DWFLibrary.Utils;

    /// <summary>The visualization publish options kept in the server's settings.</summary>
    public class PublishOptionsManager
    {
        private const string Key = "Options.Publish";
        public static PublishOptionsManager Instance { get; } = new PublishOptionsManager();
        private List<PublishOption> m_options;

        public void Reset(VdfConnection connection) { m_options = null; }

        /// <summary>Reads the stored options into the generator's options (the objects the options form edits) and returns them.</summary>
        public List<PublishOption> ReadPublishOptions()
        {
            var generator = DWFGenerator.DWFLibrary.Utils.PublishOptionsManager.Instance;
            generator.SetPublishOptionsString(Connectivity.ClientShared.Doc.API.OptionStore.Read(Key));
            return m_options = generator.Options;
        }

        public string GetPublishOptionsString()
        {
            if (m_options == null) ReadPublishOptions();
            return DWFGenerator.DWFLibrary.Utils.PublishOptionsManager.Instance.GetPublishOptionsString();
        }

        /// <summary>Stores the options on the server and makes them the generator's.</summary>
        public void SaveOptions(string optionsXml)
        {
            Connectivity.ClientShared.Doc.API.OptionStore.Write(Key, optionsXml ?? string.Empty);
            DWFGenerator.DWFLibrary.Utils.PublishOptionsManager.Instance.SetPublishOptionsString(optionsXml);
            m_options = DWFGenerator.DWFLibrary.Utils.PublishOptionsManager.Instance.Options;
        }
    }
}

namespace Connectivity.ClientShared.Doc.Request.Util
{
    using VdfFolder = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder;
    using VdfFileIteration = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration;

    /// <summary>Turns the client's folders and versions into the SDK's entities (same server records).</summary>
    public static class VDFConverter
    {
        public static VdfFolder ToVDFFolder(Connectivity.Services.Document.Folder folder, VdfConnection connection) =>
            folder == null ? null : new VdfFolder(connection, folder.ServerState);

        public static VdfFileIteration ToVDFFileIteration(Connectivity.Services.Document.FileVersion fileVersion, VdfConnection connection) =>
            fileVersion == null ? null : new VdfFileIteration(connection, fileVersion.ServerState);
    }

    /// <summary>Turns the SDK's entities into the client's folders and versions.</summary>
    public static class CSDConverter
    {
        public static Connectivity.Services.Document.Folder ToCSDFolder(VdfFolder folder) =>
            folder == null ? null : Connectivity.Services.Document.Wrap.Folder(folder.WebServiceFolder.Rec);

        public static Connectivity.Services.Document.FileVersion ToCSDFileVersion(VdfFileIteration file) =>
            file == null ? null : Connectivity.Services.Document.Wrap.Version(file.WebServiceFile.Rec);
    }
}
