// Stand-in for the client request layer: extension-handler points (registry, contexts per file type, default handlers) of Connectivity.Request.Document.Currency.ExtensionHandler.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Connectivity.Request.Common.Currency;
using Connectivity.Services.Document;
using Stubs.Server;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Request.Document.Currency.ExtensionHandler
{
    /// <summary>Names the file extensions a handler class serves ("*" for all).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ExtensionHandlerAttribute : Attribute
    {
        public ExtensionHandlerAttribute(params string[] supportedExtensions) { SupportedExtensions = supportedExtensions ?? new string[0]; }
        public string[] SupportedExtensions { get; }
    }

    /// <summary>One configured handler: the interface it implements, its type, priority and group (assembly-qualified type names).</summary>
    public class ExtensionHandlerEntry
    {
        public string Name { get; set; }
        public string Interface { get; set; }
        public string Type { get; set; }
        public int Priority { get; set; }
        public string Group { get; set; }
    }

    /// <summary>The configured extension handlers: read from ExtensionHandlers.xml next to the program
    /// (&lt;ExtensionHandlers&gt;&lt;Handler Name= Interface= Type= Priority= Group= /&gt;...), plus those registered at run time.</summary>
    public class ExtensionHandlerServiceConfig
    {
        static ExtensionHandlerServiceConfig s_instance;
        public static ExtensionHandlerServiceConfig Instance => s_instance ?? (s_instance = Load());
        public List<ExtensionHandlerEntry> ExtensionHandlers { get; } = new List<ExtensionHandlerEntry>();

        public static string ConfigPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExtensionHandlers.xml");

        static ExtensionHandlerServiceConfig Load()
        {
            var config = new ExtensionHandlerServiceConfig();
            if (!System.IO.File.Exists(ConfigPath)) return config;
            foreach (XElement e in XDocument.Load(ConfigPath).Root?.Elements("Handler") ?? Enumerable.Empty<XElement>())
                config.ExtensionHandlers.Add(new ExtensionHandlerEntry
                {
                    Name = (string)e.Attribute("Name"), Interface = (string)e.Attribute("Interface"), Type = (string)e.Attribute("Type"),
                    Priority = (int?)e.Attribute("Priority") ?? 0, Group = (string)e.Attribute("Group")
                });
            return config;
        }
    }

    /// <summary>Finds the handler of an extension point for a file extension: a handler registered at run time,
    /// else a configured one whose ExtensionHandlerAttribute names the extension (highest priority first).</summary>
    public static class ExtensionHandlers
    {
        static readonly List<(Type point, object handler, string[] extensions, int priority)> s_registered = new List<(Type, object, string[], int)>();
        static readonly Dictionary<string, object> s_created = new Dictionary<string, object>();

        public static void Register(Type extensionPoint, object handler, int priority, params string[] extensions) =>
            s_registered.Add((extensionPoint, handler, extensions ?? new string[0], priority));

        static bool Serves(string[] extensions, string ext) =>
            extensions.Length == 0 || extensions.Any(x => x == "*" || string.Equals(x.TrimStart('.'), ext, StringComparison.OrdinalIgnoreCase));

        public static string ExtensionOf(string fileName)
        {
            string e = fileName ?? string.Empty;
            if (e.Contains(".") || e.Contains("/") || e.Contains("\\")) e = Path.GetExtension(e);
            return e.TrimStart('.');
        }

        /// <summary>The handler of extension point T for files of the given name or extension; null when none is registered.</summary>
        public static T Find<T>(string fileNameOrExtension) where T : class
        {
            string ext = ExtensionOf(fileNameOrExtension);
            var candidates = s_registered.Where(r => typeof(T).IsAssignableFrom(r.point) || r.handler is T).Where(r => Serves(r.extensions, ext))
                .Select(r => (r.handler, r.priority)).ToList();
            foreach (ExtensionHandlerEntry entry in ExtensionHandlerServiceConfig.Instance.ExtensionHandlers)
            {
                Type type = entry.Type == null ? null : Type.GetType(entry.Type);
                if (type == null || !typeof(T).IsAssignableFrom(type)) continue;
                var attr = type.GetCustomAttribute<ExtensionHandlerAttribute>(false);
                if (attr != null && !Serves(attr.SupportedExtensions, ext)) continue;
                if (!s_created.TryGetValue(entry.Type, out object h)) s_created[entry.Type] = h = Activator.CreateInstance(type);
                candidates.Add((h, entry.Priority));
            }
            return candidates.OrderByDescending(c => c.priority).Select(c => c.handler).OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>A handler's restriction: where it comes from and the message.</summary>
    public class ExtensionException : Exception
    {
        public ExtensionException(string message) : base(message) { }
        public ExtensionException(string message, IEnumerable<ExtensionRestriction> restrictions) : base(message) { Restrictions.AddRange(restrictions ?? new ExtensionRestriction[0]); }
        public List<ExtensionRestriction> Restrictions { get; } = new List<ExtensionRestriction>();
    }

    // ---------- update view (visualization files) ----------

    /// <summary>The result of creating a visualization file for a version: the generator's result and the restrictions met.</summary>
    public class CreateDwfFileResult
    {
        public CreateDwfFileResult() { }
        public CreateDwfFileResult(DWFGenerator.DWFGeneratorResult result) { DwfGeneratorResult = result; }
        public DWFGenerator.DWFGeneratorResult DwfGeneratorResult { get; set; }
        public RestrictionReasonPairs Restrictions { get; set; } = new RestrictionReasonPairs();
    }

    /// <summary>Makes the visualization file of a design file; registered handlers derive from it, this default packs the file with the visualization generator.</summary>
    public class DesignUpdateViewHandler
    {
        public virtual bool CanUpdateView(FileVersion fileVersion) => fileVersion != null && !fileVersion.IsCloaked;

        public virtual List<RestrictionReasonPair> GetRestrictions(FileVersion fileVersion, bool supportsRevision, bool includeHidden, long projectFileVersionId)
        {
            var list = new List<RestrictionReasonPair>();
            FileRec f = ServerStore.Instance.GetFile(fileVersion.MasterId);
            if (f.CheckedOut && f.CheckedOutUserId != ServerStore.Instance.CurrentUser.Id) list.Add(new RestrictionReasonPair(fileVersion.Name, "The file is checked out by another user."));
            if (f.Cloaked) list.Add(new RestrictionReasonPair(fileVersion.Name, "You have no access to the file."));
            return list;
        }

        /// <summary>The version and the children it needs (latest or as referenced), each as a record.</summary>
        public virtual List<FileOperationRecord> GetChildDependents(UpdateViewContext context, FileVersion fileVersion, bool supportsRevision, bool includeHidden)
        {
            var store = ServerStore.Instance;
            var records = new List<FileOperationRecord> { new FileOperationRecord(fileVersion) };
            var seen = new HashSet<long> { fileVersion.Id };
            var pending = new Queue<long>(new[] { fileVersion.Id });
            while (pending.Count > 0)
                foreach (DependencyRec d in store.ChildrenOf(pending.Dequeue(), false))
                {
                    VersionRec child = store.GetVersion(d.ChildVersionId);
                    if (child.Hidden && !includeHidden) continue;
                    if (!seen.Add(child.Id)) continue;
                    records.Add(new FileOperationRecord(Wrap.Version(child)));
                    pending.Enqueue(child.Id);
                }
            context.Records = records;
            return records;
        }

        /// <summary>Downloads every record's version to downloadPath, keeping the folder structure below "$".</summary>
        public virtual void DownloadDependents(UpdateViewContext context, string downloadPath)
        {
            var store = ServerStore.Instance;
            foreach (FileOperationRecord r in context.Records)
            {
                string serverFolder = store.FolderPath(store.GetFile(r.FileVersion.MasterId).FolderId);
                string local = VirtualFolder.FromVirtualFolderPath(serverFolder).FormLocalPath(downloadPath);
                Directory.CreateDirectory(local);
                r.LocalPath = store.Download(r.FileVersion.Id, local);
            }
        }

        public virtual global::Connectivity.Request.Document.Currency.ExtensionHandler.CreateDwfFileResult CreateDwfFile(UpdateViewContext context, FileOperationRecord record, string workingFolder, string publishOptionsXml)
        {
            string source = record.LocalPath ?? ServerStore.Instance.Download(record.FileVersion.Id, workingFolder);
            return new global::Connectivity.Request.Document.Currency.ExtensionHandler.CreateDwfFileResult(DWFGenerator.DWFCreateCenter.Instance.Generate(source, workingFolder, ".dwf", publishOptionsXml));
        }
    }

    /// <summary>The handler of a file that is not a design file (its extension is not on the design file list): the client packs it
    /// the same way, a job cannot (the job queue reports such files).</summary>
    public class UpdateViewExtensionHandler : DesignUpdateViewHandler { }

    public class UpdateViewContext
    {
        public UpdateViewContext(string extension, string fileClass, DesignUpdateViewHandler handler) { Extension = extension; FileClass = fileClass; Handler = handler; }
        public string Extension { get; }
        public string FileClass { get; }
        public DesignUpdateViewHandler Handler { get; }
        public List<FileOperationRecord> Records { get; set; } = new List<FileOperationRecord>();
    }

    /// <summary>The update-view context of a file type: the registered handler, else the default one of design files or of other files.</summary>
    public class GetUpdateViewContext : global::Connectivity.Request.Foundation.RequestBase<UpdateViewContext>
    {
        readonly string m_ext, m_class;
        public GetUpdateViewContext(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection, string fileExtension, string fileClass) { m_ext = fileExtension; m_class = fileClass; }
        protected override UpdateViewContext Run() => new UpdateViewContext(m_ext, m_class, ExtensionHandlers.Find<DesignUpdateViewHandler>(m_ext)
            ?? (global::Connectivity.Request.Document.DesignFileListModel.Load().CheckedExtensions.Contains(m_ext.ToLowerInvariant()) ? new DesignUpdateViewHandler() : new UpdateViewExtensionHandler()));
    }

    // ---------- publish ----------

    /// <summary>Publishes a version to a visualization format; registered handlers derive from it.</summary>
    public class PublishExtensionHandler
    {
        public virtual bool CanPublish(FileVersion fileVersion, global::Connectivity.Request.Document.Request.ExtensionHandler.Publish.PublishFormatType format) => fileVersion != null && !fileVersion.IsCloaked;
        public virtual IEnumerable<RestrictionReasonPair> GetRestrictions(FileVersion fileVersion) => new DesignUpdateViewHandler().GetRestrictions(fileVersion, false, false, 0);
        public virtual global::Connectivity.Request.Document.Currency.ExtensionHandler.CreateDwfFileResult Publish(FileVersion fileVersion, string workingFolder, global::Connectivity.Request.Document.Request.ExtensionHandler.Publish.PublishFormatType format, bool supportsRevision, bool includeHidden)
        {
            Directory.CreateDirectory(workingFolder);
            string source = ServerStore.Instance.Download(fileVersion.Id, workingFolder);
            string ext = format == global::Connectivity.Request.Document.Request.ExtensionHandler.Publish.PublishFormatType.ExportLMV ? ".svf" : format == global::Connectivity.Request.Document.Request.ExtensionHandler.Publish.PublishFormatType.ExportDWF ? ".dwf" : ".dwfx";
            return new global::Connectivity.Request.Document.Currency.ExtensionHandler.CreateDwfFileResult(DWFGenerator.DWFCreateCenter.Instance.Generate(source, workingFolder, ext, null));
        }
    }

    public class PublishContext
    {
        public PublishContext(string extension, string fileClass, PublishExtensionHandler handler) { Extension = extension; FileClass = fileClass; Handler = handler; }
        public string Extension { get; }
        public string FileClass { get; }
        public PublishExtensionHandler Handler { get; }
    }

    public class GetPublishContext : global::Connectivity.Request.Foundation.RequestBase<PublishContext>
    {
        readonly string m_ext, m_class;
        public GetPublishContext(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection, string fileExtension, string fileClass) { m_ext = fileExtension; m_class = fileClass; }
        protected override PublishContext Run() => new PublishContext(m_ext, m_class, ExtensionHandlers.Find<PublishExtensionHandler>(m_ext) ?? new PublishExtensionHandler());
    }

    // ---------- revision block ----------

    /// <summary>The revision-table data the plug-in gives a handler for one file.</summary>
    public class UpdateRTParameter
    {
        public UpdateRTParameter(List<Tuple<Dictionary<string, string>, bool>> rows, List<string> idColumns, List<string> columnHeaders, int visibleRowStartIndex)
        { Rows = rows; IdColumns = idColumns; ColumnHeaders = columnHeaders; VisibleRowStartIndex = visibleRowStartIndex; }
        public List<Tuple<Dictionary<string, string>, bool>> Rows { get; }
        public List<string> IdColumns { get; }
        public List<string> ColumnHeaders { get; }
        public int VisibleRowStartIndex { get; }
    }

    public interface IUpdateRTParameterProvider
    {
        FileVersion FileVersion { get; set; }
        UpdateRTParameter GetData(List<string> columHeaders, List<Tuple<Dictionary<string, string>, bool>> rows);
    }

    public class UpdateRTInnerException : Exception
    {
        public UpdateRTInnerException(string message) : base(message) { }
        public static UpdateRTInnerException CreateNotSupportedException() => new UpdateRTInnerException("Updating the revision table is not supported for this file.");
    }

    /// <summary>Updates the revision table inside a design file; only registered handlers exist (no default).</summary>
    public interface IUpdateRevisionBlockExtensionHandler
    {
        bool CanUpdateRevisionBlock(FileVersion fileVersion);
        bool UpdateRevisionBlock(IUpdateRTParameterProvider parameterProvider);
    }

    public class UpdateRevisionBlockContext
    {
        public UpdateRevisionBlockContext(IUpdateRevisionBlockExtensionHandler handler) { Handler = handler; }
        public IUpdateRevisionBlockExtensionHandler Handler { get; }
    }

    // ---------- view ----------

    public enum ViewFileType { Legacy, ReadOnly, InvRo, Models, Specialized }

    /// <summary>What to start to show a file.</summary>
    public class ViewInfo
    {
        public ViewFileType ViewFileType { get; set; }
        public string FileToView { get; set; }
        public string ViewerPath { get; set; }
        public Dictionary<string, object> Arguments { get; } = new Dictionary<string, object>();
        public string Message { get; set; }
        public bool StartProcess { get; set; } = true;
        /// <summary>The temporary folder the file was downloaded to (deleted by the caller when done).</summary>
        public string TempDirectory { get; set; }
        /// <summary>True when the download failed (Message says why).</summary>
        public bool HasDownloadException { get; set; }
    }

    /// <summary>Shows files of a type; registered handlers derive from it. The default downloads the version with what it uses and its project file for the plug-in's viewer launch:
    /// drawings (.dwg) the legacy way, other design files in the design viewer; any other file is shown by the host's view handler (gateway
    /// "document.view", with the "document.viewlauncher" handler), which downloads and starts it itself.</summary>
    public class ViewExtensionHandler
    {
        readonly ViewFileType m_type = ViewFileType.Legacy;
        public ViewExtensionHandler() { }
        public ViewExtensionHandler(string fileName)
        {
            string ext = ExtensionHandlers.ExtensionOf(fileName).ToLowerInvariant();
            m_type = ext == "dwg" ? ViewFileType.Legacy : global::Connectivity.Request.Document.DesignFileListModel.Load().CheckedExtensions.Contains(ext) ? ViewFileType.InvRo : ViewFileType.Specialized;
        }
        public virtual ViewFileType ViewFileType => m_type;
        public object ViewerApplication { get; private set; }
        public virtual void SetViewerApplication(object viewer) => ViewerApplication = viewer;

        public virtual ViewInfo GetViewInfo(FileVersion fileVersion, string directory)
        {
            if (fileVersion == null) throw new ArgumentNullException(nameof(fileVersion));
            var info = new ViewInfo { ViewFileType = ViewFileType, TempDirectory = directory };
            if (ViewFileType == ViewFileType.InvRo) info.ViewerPath = global::Connectivity.Request.Document.Shared.Utils.InventorApplicationLocations.GetInventorViewerPath();
            object[] Handlers(string gateway) => global::Connectivity.Explorer.Framework.ExplorerApp.Application?.ExtHandlerManager.GetCommandHandler(gateway, fileVersion.Name, fileVersion.FileClass.ToString()) ?? new object[0];
            object viewer = ViewFileType == ViewFileType.Specialized ? Handlers("document.view").FirstOrDefault() : null;
            if (viewer != null)
            {
                // The handler implements the plug-in's view interface, which the host knows by name only.
                info.StartProcess = false;
                viewer.GetType().GetInterface("IViewExtensionHandler").GetMethod("View").Invoke(viewer, new[] { fileVersion, Handlers("document.viewlauncher").FirstOrDefault() });
                return info;
            }
            try
            {
                ServerStore store = ServerStore.Instance;
                Directory.CreateDirectory(directory);
                info.FileToView = store.Download(fileVersion.Id, directory);
                // What an assembly or drawing uses (all levels) lands beside it, as Edit gets it, so the viewer resolves its references.
                var seen = new HashSet<long> { fileVersion.Id };
                var pending = new Queue<long>(seen);
                while (pending.Count > 0)
                    foreach (DependencyRec d in store.ChildrenOf(pending.Dequeue(), false).Where(d => seen.Add(d.ChildVersionId)))
                    { store.Download(d.ChildVersionId, directory); pending.Enqueue(d.ChildVersionId); }
                info.Arguments["WORKSPACE"] = directory;
                info.Arguments["XREFPATH"] = directory;
                VersionRec project = HandlerStore.ProjectFiles(store.FileOfVersion(fileVersion.Id).FolderId).FirstOrDefault();
                if (project != null) info.Arguments["ProjectFile"] = store.Download(project.Id, directory);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is Autodesk.Connectivity.WebServices.VaultServiceErrorException)
            { info.HasDownloadException = true; info.StartProcess = false; info.Message = ex.Message; }
            return info;
        }
    }

    public class ViewContext
    {
        public ViewContext(string fileName, string fileClass, ViewExtensionHandler handler) { FileName = fileName; FileClass = fileClass; Handler = handler; }
        public string FileName { get; }
        public string FileClass { get; }
        public ViewExtensionHandler Handler { get; }
    }

    // ---------- open ----------

    /// <summary>One way to open a file (e.g. read-only, with its project).</summary>
    public class FileOpenBehaviorDefinition
    {
        public FileOpenBehaviorDefinition(string key, string displayName) { Key = key; DisplayName = displayName; }
        public string Key { get; }
        public string DisplayName { get; }
        public override string ToString() => DisplayName;
    }

    public interface IOpenExtensionHandler
    {
        string GetFriendlyName();
        FileOpenBehaviorDefinition GetDefaultFileOpenBehavior();
        IEnumerable<FileOpenBehaviorDefinition> GetSupportedFileOpenBehaviors();
    }

    /// <summary>The default opener: opens the downloaded file with the program the system associates.</summary>
    [ExtensionHandler("*")]
    public class DefaultOpenExtensionHandler : IOpenExtensionHandler
    {
        public static readonly FileOpenBehaviorDefinition Associated = new FileOpenBehaviorDefinition("Associated", "Open with the associated program");
        public string GetFriendlyName() => "Default";
        public FileOpenBehaviorDefinition GetDefaultFileOpenBehavior() => Associated;
        public IEnumerable<FileOpenBehaviorDefinition> GetSupportedFileOpenBehaviors() => new[] { Associated };
    }

    public class OpenContext
    {
        public OpenContext(string fileName, string fileClass, IOpenExtensionHandler handler) { FileName = fileName; FileClass = fileClass; Handler = handler; }
        public string FileName { get; }
        public string FileClass { get; }
        public IOpenExtensionHandler Handler { get; }
        public string HandlerName => Handler.GetType().FullName;
        public FileOpenBehaviorDefinition HandlerDefaultFileOpenBehavior => Handler.GetDefaultFileOpenBehavior();
        public FileOpenBehaviorDefinition GetFileOpenBehavior(string key) =>
            Handler.GetSupportedFileOpenBehaviors().FirstOrDefault(b => b.Key == key) ?? HandlerDefaultFileOpenBehavior;
    }

    // ---------- move / copy / pack and go / bom ----------

    /// <summary>Moves of files of a type; registered handlers implement it to fix references, the default has none to fix.</summary>
    public interface IMoveExtensionHandler
    {
        bool CanUpdateReferences(FileVersion fileVersion);
        bool UpdateReferences(FileVersion parent, string parentLocalPath, List<FileVersion> children, List<string> newChildPaths);
    }

    public class MoveContext
    {
        public MoveContext(string fileName, IMoveExtensionHandler handler) { FileName = fileName; Handler = handler; }
        public string FileName { get; }
        public string Extension => ExtensionHandlers.ExtensionOf(FileName);
        public IMoveExtensionHandler Handler { get; private set; }
        public bool IsDeleted { get; private set; }
        /// <summary>Releases the handler.</summary>
        public void Delete() { (Handler as IDisposable)?.Dispose(); Handler = null; IsDeleted = true; }
        public override bool Equals(object obj) => obj is MoveContext m && string.Equals(m.Extension, Extension, StringComparison.OrdinalIgnoreCase) && Equals(m.Handler, Handler);
        public override int GetHashCode() => Extension.ToLowerInvariant().GetHashCode();
    }

    /// <summary>Copy design of files of a type; registered handlers implement it.</summary>
    public interface ICopyExtensionHandler
    {
        bool IsOperationSupported(FileVersion fileVersion, string operation);
        bool IsProjectFile(string fileName);
    }

    public class CopyContext
    {
        public CopyContext(string fileName, string fileClass, ICopyExtensionHandler handler) { FileName = fileName; FileClass = fileClass; Handler = handler; }
        public string FileName { get; }
        public string FileClass { get; }
        public ICopyExtensionHandler Handler { get; }
        public VirtualFolder BaseFolder { get; set; }
        public VirtualFolder RootFolder { get; set; }
        public bool CopyToNewFolder { get; set; }
        public bool ConifyChildren { get; set; }
        public bool HasCloakedFiles { get; set; }
        public bool DocumentationAvailable { get; set; }
    }

    public interface IPackAndGoExtensionHandler
    {
        File GetProjectForFile(File file);
    }

    public class PackAndGoContext
    {
        public PackAndGoContext(string fileName, IPackAndGoExtensionHandler handler) { FileName = fileName; Handler = handler; }
        public string FileName { get; }
        public IPackAndGoExtensionHandler Handler { get; }
    }

    public interface IBomBuilderExtensionHandler
    {
        string GetComponentName(string fileName, bool isInternal);
    }

    public class BomBuilderContext
    {
        public BomBuilderContext(string fileName, IBomBuilderExtensionHandler handler) { FileName = fileName; Handler = handler; }
        public string FileName { get; }
        public IBomBuilderExtensionHandler Handler { get; }
    }
}
