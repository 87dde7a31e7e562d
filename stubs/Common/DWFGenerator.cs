// Stand-in for the visualization (DWF) generator library: publish options, and a generator that packs a design file into a visualization package.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace DWFGenerator
{
    public enum DWFGeneratorStatusEnum
    {
        SUCCESS, UNKNOWN, GENERATE_LMV, NoInternetConnection, NothingToPublish, DWFGeneratorException, LayoutNotInitialised,
        Success = SUCCESS,
    }

    /// <summary>What a generation produced: its status and the files written.</summary>
    public class DWFGeneratorResult
    {
        public DWFGeneratorResult(DWFGeneratorStatusEnum status, params string[] names) { Status = status; Names = (names ?? new string[0]).ToList(); }
        public DWFGeneratorStatusEnum Status { get; }
        public List<string> Names { get; }
        public Exception Error { get; set; }
    }

    /// <summary>The generator. A visualization package is a zip holding a manifest and the design file itself (the viewer stand-in shows it).</summary>
    public class DWFCreateCenter
    {
        private static DWFCreateCenter s_instance;
        private static readonly object s_lock = new object();

        public static DWFCreateCenter Instance { get { lock (s_lock) return s_instance ?? (s_instance = new DWFCreateCenter()); } }

        /// <summary>Drops the current generator (if any); the next use makes a new one.</summary>
        public static void ReleaseExistingInstance(bool always) { lock (s_lock) { s_instance?.Release(always); s_instance = null; } }

        /// <summary>Option values the shared-view dialog chose for the next generation.</summary>
        public Dictionary<string, object> InventorSharedViewOptionsNamedValueMap { get; set; }

        /// <summary>Number of generations run since the generator was made.</summary>
        public int Generations { get; private set; }

        public void Release(bool always) { if (always) InventorSharedViewOptionsNamedValueMap = null; Generations = 0; }

        /// <summary>Writes the visualization package of sourceFile into outputFolder (extension ".dwf", ".dwfx" or ".svf"), with the options given.</summary>
        public DWFGeneratorResult Generate(string sourceFile, string outputFolder, string extension, string publishOptionsXml)
        {
            try
            {
                if (string.IsNullOrEmpty(sourceFile) || !File.Exists(sourceFile)) return new DWFGeneratorResult(DWFGeneratorStatusEnum.NothingToPublish);
                Directory.CreateDirectory(outputFolder);
                string ext = string.IsNullOrEmpty(extension) ? ".dwf" : extension.StartsWith(".") ? extension : "." + extension;
                string target = Path.Combine(outputFolder, Path.GetFileName(sourceFile) + ext);
                if (File.Exists(target)) { File.SetAttributes(target, FileAttributes.Normal); File.Delete(target); }
                // In this stub the package is only a zip holding a manifest and a copy of the
                // design file. The real generator instead renders the design into viewable
                // graphics for the chosen format and does not just embed the source file.
                using (ZipArchive zip = ZipFile.Open(target, ZipArchiveMode.Create))
                {
                    var manifest = new XElement("Manifest", new XAttribute("Source", Path.GetFileName(sourceFile)), new XAttribute("Created", DateTime.Now.ToString("o", CultureInfo.InvariantCulture)));
                    if (InventorSharedViewOptionsNamedValueMap != null)
                        manifest.Add(InventorSharedViewOptionsNamedValueMap.Select(kv => new XElement("Option", new XAttribute("Name", kv.Key), Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
                    if (!string.IsNullOrEmpty(publishOptionsXml)) manifest.Add(new XElement("PublishOptions", publishOptionsXml));
                    using (var w = new StreamWriter(zip.CreateEntry("manifest.xml").Open())) w.Write(manifest.ToString());
                    zip.CreateEntryFromFile(sourceFile, "content/" + Path.GetFileName(sourceFile));
                }
                Generations++;
                return new DWFGeneratorResult(DWFGeneratorStatusEnum.SUCCESS, target);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidDataException)
            {
                return new DWFGeneratorResult(DWFGeneratorStatusEnum.DWFGeneratorException) { Error = ex };
            }
        }
    }
}

namespace DWFGenerator.DWFLibrary.Utils
{
    /// <summary>One option value as the options form shows it.</summary>
    public class PublishOptionProperty
    {
        public string Name { get; set; }
        /// <summary>The setter to call (by reflection) to change the value, e.g. "set_SheetColor".</summary>
        public string PropertyName { get; set; }
        public Type DataType { get; set; }
        public object Value { get; set; }
        /// <summary>For enumerations: the names shown and the values they stand for.</summary>
        public Dictionary<string, object> NameToValueMap { get; } = new Dictionary<string, object>();
    }

    public interface IPublishOptionGuiPopulator
    {
        bool VisibleInGUI { get; }
        List<PublishOptionProperty> OptionList { get; }
    }

    /// <summary>A group of publish options for one kind of design file; its public properties are its options.</summary>
    public abstract class PublishOption : IPublishOptionGuiPopulator
    {
        protected PublishOption(string id, string name) { ID = id; Name = name; }

        [Browsable(false)] public string ID { get; }
        [Browsable(false)] public string Name { get; }
        [Browsable(false)] public virtual bool VisibleInGUI => true;

        [Browsable(false)]
        public List<PublishOptionProperty> OptionList =>
            Properties().Select(p =>
            {
                var prop = new PublishOptionProperty { Name = p.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? p.Name, PropertyName = p.GetSetMethod().Name, DataType = p.PropertyType, Value = p.GetValue(this) };
                if (p.PropertyType.IsEnum) foreach (object v in Enum.GetValues(p.PropertyType)) prop.NameToValueMap[v.ToString()] = v;
                return prop;
            }).ToList();

        internal IEnumerable<PropertyInfo> Properties() =>
            GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.DeclaringType != typeof(PublishOption) && typeof(PublishOption).IsAssignableFrom(p.DeclaringType));

        public override string ToString() => Name;
    }

    public enum SheetSelection { AllSheets, ActiveSheet, ModelOnly }
    public enum Resolution { Low, Medium, High }

    public class DrawingCommonOption : PublishOption
    {
        public DrawingCommonOption() : base("DwfOptions.AutoCAD.Common", "Drawings") { }
        [DisplayName("Sheets to publish")] public SheetSelection Sheets { get; set; } = SheetSelection.AllSheets;
        [DisplayName("Override sheet color")] public bool OverrideSheetColor { get; set; }
        [DisplayName("Sheet color")] public Color SheetColor { get; set; } = Color.White;
        [DisplayName("Include layer information")] public bool IncludeLayerInformation { get; set; } = true;
        [DisplayName("Log file path")] public string LogFilePath { get; set; } = string.Empty;
    }

    public class DrawingVariantOption : PublishOption
    {
        public DrawingVariantOption(string id, string name) : base(id, name) { }
        [DisplayName("Include block properties")] public bool IncludeBlockProperties { get; set; } = true;
        [DisplayName("Raster resolution")] public Resolution RasterResolution { get; set; } = Resolution.Medium;
    }

    public class DesignModelOption : PublishOption
    {
        public DesignModelOption() : base("DwfOptions.DesignModel", "3D designs") { }
        [DisplayName("Publish all sheets")] public bool PublishAllSheets { get; set; } = true;
        [DisplayName("Enable 3D publishing")] public bool Enable3DPublishing { get; set; } = true;
        [DisplayName("Maximum drawing size")] public int MaxDrawingSize { get; set; } = 100;
    }

    public class Revit2012Option : PublishOption
    {
        public Revit2012Option() : base("DwfOptions.Revit.R2012", "Building models") { }
        [DisplayName("Publish views")] public bool PublishViews { get; set; } = true;
        [DisplayName("Publish sheets")] public bool PublishSheets { get; set; } = true;
    }

    /// <summary>The publish options in use: read from and written to an XML text.</summary>
    public class PublishOptionsManager
    {
        public static PublishOptionsManager Instance { get; } = new PublishOptionsManager();
        private List<PublishOption> m_options;

        public List<PublishOption> CreateDefaultOptions() => new List<PublishOption>
        {
            new DrawingCommonOption(),
            new DrawingVariantOption("DwfOptions.AutoCAD.Base", "Drawings: base"),
            new DrawingVariantOption("DwfOptions.AutoCAD.Mechanical", "Drawings: mechanical"),
            new DrawingVariantOption("DwfOptions.AutoCAD.Electrical", "Drawings: electrical"),
            new DrawingVariantOption("DwfOptions.AutoCAD.Civil3D", "Drawings: civil"),
            new DesignModelOption(),
            new Revit2012Option(),
        };

        public List<PublishOption> Options => m_options ?? (m_options = CreateDefaultOptions());

        public PublishOption GetDefaultPublishOptions(string id) => CreateDefaultOptions().FirstOrDefault(o => string.Equals(o.ID, id, StringComparison.OrdinalIgnoreCase));

        public string GetPublishOptionsString() => ToXml(Options);

        public void SetPublishOptionsString(string xml)
        {
            var list = CreateDefaultOptions();
            LoadInto(list, xml);
            m_options = list;
        }

        public static string ToXml(IEnumerable<PublishOption> options) =>
            new XElement("PublishOptions", options.Select(o => new XElement("Option", new XAttribute("ID", o.ID),
                o.Properties().Select(p => new XElement("Property", new XAttribute("Name", p.Name), Text(p.GetValue(o))))))).ToString();

        public static void LoadInto(List<PublishOption> options, string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return;
            XElement root;
            try { root = XElement.Parse(xml); } catch (System.Xml.XmlException) { return; }
            foreach (XElement e in root.Elements("Option"))
            {
                PublishOption o = options.FirstOrDefault(x => string.Equals(x.ID, (string)e.Attribute("ID"), StringComparison.OrdinalIgnoreCase));
                if (o == null) continue;
                var props = o.Properties().ToDictionary(p => p.Name);
                foreach (XElement pe in e.Elements("Property"))
                    if (props.TryGetValue((string)pe.Attribute("Name") ?? string.Empty, out PropertyInfo p))
                        try { p.SetValue(o, Parse(pe.Value, p.PropertyType)); } catch (FormatException) { } catch (ArgumentException) { }
            }
        }

        private static string Text(object v) => v is Color c ? c.ToArgb().ToString(CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture) ?? string.Empty;
        private static object Parse(string s, Type t) =>
            t == typeof(Color) ? Color.FromArgb(int.Parse(s, CultureInfo.InvariantCulture)) : t.IsEnum ? Enum.Parse(t, s) : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }
}
