// Stand-in for the client request layer: client options, utilities and saved-search nodes of Connectivity.Request.Document (Operations, Shared.Utils, Internal.Utils, Structs, Requests.SaveSearchNodes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connectivity.Request.Common;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Document.Operations
{
    /// <summary>Whether the associated-items dialog is suppressed (a user option).</summary>
    public static class AssociatedItemsDialogSuppressionOption
    {
        public static bool Setting
        {
            get => global::Connectivity.Request.Vault.UserOptions.Get("AssociatedItemsDialogSuppression", false);
            set => global::Connectivity.Request.Vault.UserOptions.Set("AssociatedItemsDialogSuppression", value);
        }
    }
}

namespace Connectivity.Request.Document.Shared.Utils
{
    /// <summary>Where the design application's viewer is installed.</summary>
    public static class InventorApplicationLocations
    {
        /// <summary>The viewer option meaning "always use the read-only viewer".</summary>
        public const string AlwaysInvRo = "Always use the read-only viewer";

        /// <summary>The viewer program named by the environment variable DESIGN_VIEWER_PATH when it exists; empty when none is installed.</summary>
        public static string GetInventorViewerPath()
        {
            string p = Environment.GetEnvironmentVariable("DESIGN_VIEWER_PATH");
            return !string.IsNullOrEmpty(p) && File.Exists(p) ? p : string.Empty;
        }
    }

    public static class FileUtils
    {
        /// <summary>The local paths (below the working folder) and server files of the design documents (drawings and other documents, as classified
        /// or by their extension) that reference this one: the latest versions referencing any version of the file, and/or those referencing this very version.</summary>
        public static Dictionary<string, Autodesk.Connectivity.WebServices.File> GetAssociatedDesignDocumentPaths(Connection connection, long masterId, long versionId, bool ofFile, bool ofVersion)
        {
            var store = ServerStore.Instance;
            string root = store.GetSetting("WorkingFolder", Path.Combine(Path.GetTempPath(), "WorkingFolder"));
            var result = new Dictionary<string, Autodesk.Connectivity.WebServices.File>(StringComparer.OrdinalIgnoreCase);
            void Add(VersionRec v)
            {
                if (v.FileClass != Autodesk.Connectivity.WebServices.FileClassification.DesignDocument
                    && !global::Connectivity.Request.Document.Request.ExtensionHandler.Copy.IsSupportingDocumentation.Documents.Contains(Path.GetExtension(v.Name).ToLowerInvariant())) return;
                string serverPath = store.FilePath(v.MasterId);
                string local = global::Connectivity.Request.Document.Currency.VirtualFolder.FromVirtualFilePath(serverPath).FormLocalPath(root);
                result[local] = new Autodesk.Connectivity.WebServices.File(v);
            }
            if (ofFile) foreach (var d in store.ParentsOfFile(masterId, false)) Add(store.GetVersion(d.ParentVersionId));
            if (ofVersion) foreach (var d in store.ParentsOf(versionId, false)) Add(store.GetVersion(d.ParentVersionId));
            return result;
        }
    }
}

namespace Connectivity.Request.Document.Internal.Utils
{
    public static class ContentSourcePropertyUtils
    {
        /// <summary>Whether Boolean properties are written to files as numbers (a server setting).</summary>
        public static void SetWriteBoolPropertyAsNumber(bool asNumber) => ServerStore.Instance.SetSetting("WriteBoolPropertyAsNumber", asNumber ? "true" : "false");
        public static bool GetWriteBoolPropertyAsNumber() => ServerStore.Instance.GetSetting("WriteBoolPropertyAsNumber", "false") == "true";
    }
}

namespace Connectivity.Request.Document.Requests.SaveSearchNodes
{
    /// <summary>A folder of saved searches in the navigation tree; the plug-in supplies its drop handler.</summary>
    public class SaveSearchCustomFolder : global::Connectivity.Explorer.Framework.IExplorerTreenode
    {
        public static Func<SaveSearchCustomFolder, global::Connectivity.Explorer.Framework.IExplorerDropHandler> GetDropHandler { get; set; }

        public SaveSearchCustomFolder(string name, SaveSearchCustomFolder parent) { Name = name; Parent = parent; parent?.Children.Add(this); }
        public string Name { get; set; }
        public SaveSearchCustomFolder Parent { get; }
        public List<SaveSearchCustomFolder> Children { get; } = new List<SaveSearchCustomFolder>();
        /// <summary>The saved searches in this folder.</summary>
        public System.Collections.ArrayList Items { get; } = new System.Collections.ArrayList();

        public string DisplayName => Name;
        public string HelpContext => "SavedSearches";
        public bool HasChildren => Children.Count > 0;
        public bool SortChildren => true;
        public object ContainedObject => this;
        public global::Connectivity.Explorer.Framework.IExplorerDropHandler DropHandler => GetDropHandler?.Invoke(this);
        public global::Connectivity.Explorer.Framework.IExplorerTreenode GetParent() => Parent;
        public System.Collections.ArrayList GetChildren() => new System.Collections.ArrayList(Children);
        public System.Collections.ArrayList GetChildHierarchy()
        {
            var list = new System.Collections.ArrayList();
            for (var p = this; p != null; p = p.Parent) list.Insert(0, p);
            return list;
        }
        public System.Collections.ArrayList GetContainedObjects() => new System.Collections.ArrayList(Items);
        public global::Connectivity.Request.Foundation.Currency.ImageInfo GetImage() => new global::Connectivity.Request.Foundation.Currency.ImageInfo("SavedSearchFolder", System.Drawing.SystemIcons.Application.ToBitmap());
        public void RefreshState() { }
        public override string ToString() => Name;
    }
}
