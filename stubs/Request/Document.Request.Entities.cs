// Stand-in for the client request layer: custom entity, label and trash bin requests (Connectivity.Request.Document.Request.CustomEntity / .Label / .TrashBin).
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Common.Services;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Document.Request.CustomEntity
{
    using CustomEntity = global::Connectivity.Services.Document.CustomEntity;
    using File = global::Connectivity.Services.Document.File;

    public class AddCustomEntity : RequestBase<CustomEntity>
    {
        readonly long m_subtypeId; readonly string m_name;
        public AddCustomEntity(Connection connection, long subtypeId, string name) { m_subtypeId = subtypeId; m_name = name; }
        protected override CustomEntity Run() => Wrap.CustomEntity(Store.AddCustomEntity(m_subtypeId, m_name));
    }

    /// <summary>Deletes custom entities; linked ones (targets of links) are refused unless restrictions are overridden.</summary>
    public class DeleteCustomEntities : CommandBase
    {
        readonly long[] m_ids; readonly bool m_override;
        public DeleteCustomEntities(Connection connection, long[] ids, bool overrideRestrictions) { m_ids = ids ?? new long[0]; m_override = overrideRestrictions; }
        protected override void Run()
        {
            if (!m_override)
                foreach (long id in m_ids)
                    if (Store.LinksTo(id).Count > 0) throw new Autodesk.Connectivity.WebServices.VaultServiceErrorException(ErrorCodes.DeleteRestrictedByParent, Store.GetCustomEntity(id).Name + " is linked.");
            foreach (long id in m_ids)
            {
                foreach (LinkRec l in Store.LinksTo(id)) Store.DeleteLink(l.Id);
                Store.DeleteCustomEntity(id);
            }
        }
    }

    /// <summary>Custom entities by their persistable id (the entity id as text); unknown ids are skipped.</summary>
    public class FindCustomEntitiesByPersistableIds : RequestBase<List<CustomEntity>>
    {
        readonly List<string> m_ids;
        public FindCustomEntitiesByPersistableIds(Connection connection, List<string> persistableIds) { m_ids = persistableIds ?? new List<string>(); }
        protected override List<CustomEntity> Run() =>
            m_ids.Select(s => long.TryParse(s, out long id) && Store.CustomEntities.TryGetValue(id, out var rec) ? Wrap.CustomEntity(rec) : null).Where(c => c != null).ToList();
    }

    /// <summary>Custom entities of the subtypes (all when none) whose name, number or property values contain each condition's text, sorted.</summary>
    public class FindCustomEntitiesBySearchConditions : RequestBase<IList<CustomEntity>>
    {
        readonly List<string> m_subtypes; readonly List<SearchCondition> m_conditions; readonly List<PropertySortDefinition> m_sort; readonly string m_bookmark;
        public FindCustomEntitiesBySearchConditions(Connection connection, List<string> subtypeNames, List<SearchCondition> searchConditions, List<PropertySortDefinition> sortConditions, string bookmark)
        { m_subtypes = subtypeNames; m_conditions = searchConditions ?? new List<SearchCondition>(); m_sort = sortConditions; m_bookmark = bookmark; }
        public string ResultBookmark { get; private set; }
        public int TotalRowCount { get; private set; }
        public IndexingStatus IndexingStatus { get; private set; }

        protected override IList<CustomEntity> Run()
        {
            var classIds = m_subtypes == null || m_subtypes.All(s => s == null) ? null
                : new HashSet<long>(Store.EntityClasses.Values.Where(c => m_subtypes.Contains(c.Name)).Select(c => c.Id));
            var found = Store.CustomEntities.Values.Where(c => classIds == null || classIds.Contains(c.ClassId)).Select(Wrap.CustomEntity).Where(c => m_conditions.All(k => SearchMatch.Matches(k, c))).ToList();
            var sorted = SearchMatch.Sort(found, m_sort).ToList();
            // Vault's web service searches return results in pages tied to a bookmark, but this
            // stub returns every match in one list, gives back the caller's bookmark unchanged,
            // sets the row count to the number of matches and always reports the index as fully
            // built.
            TotalRowCount = sorted.Count; ResultBookmark = m_bookmark; IndexingStatus = IndexingStatus.All;
            return sorted;
        }
    }

    /// <summary>Writes property values of a custom entity; one result per property.</summary>
    public class UpdateCustomEntityProperties : RequestBase<List<UpdateCustomEntityProperties.PropertyResult>>
    {
        public class PropertyResult
        {
            public PropertyDefinition PropDef { get; set; }
            public bool Success { get; set; }
            public string Info { get; set; }
            public object OldValue { get; set; }
            public object NewValue { get; set; }
        }

        readonly CustomEntity m_entity; readonly Dictionary<PropertyDefinition, object> m_changes;
        public UpdateCustomEntityProperties(Connection connection, CustomEntity customEntity, Dictionary<PropertyDefinition, object> changes) { m_entity = customEntity; m_changes = changes ?? new Dictionary<PropertyDefinition, object>(); }
        protected override List<PropertyResult> Run()
        {
            var results = new List<PropertyResult>();
            foreach (var kv in m_changes)
            {
                var r = new PropertyResult { PropDef = kv.Key, NewValue = kv.Value, OldValue = StoreEntities.GetValue(m_entity, kv.Key) };
                try
                {
                    if (kv.Key.SystemName == "Name" || kv.Key.SystemName == "CustomEntityName") Store.RenameCustomEntity(m_entity.Id, Convert.ToString(kv.Value));
                    else StoreEntities.SetValue(m_entity, kv.Key, kv.Value);
                    r.Success = true;
                }
                catch (Exception ex) { r.Info = ex.Message; }
                results.Add(r);
            }
            return results;
        }
    }
}

namespace Connectivity.Request.Document.Request.Label
{
    using Label = global::Connectivity.Services.Document.Label;

    public class GetAllLabels : RequestBase<List<Label>>
    {
        public GetAllLabels(Connection connection) { }
        protected override List<Label> Run() => Labels.Instance.GetAllLabels().Cast<Label>().ToList();
    }

    public class DeleteLabel : CommandBase
    {
        readonly Label m_label;
        public DeleteLabel(Connection connection, Label label) { m_label = label; }
        protected override void Run() => Labels.Instance.DeleteLabel(m_label.Id);
    }

    public class GetFilePathsForLabel : RequestBase<List<FilePath>>
    {
        readonly Label m_label;
        public GetFilePathsForLabel(Connection connection, Label label) { m_label = label; }
        protected override List<FilePath> Run() => Labels.Instance.GetFiles(m_label.Id).Cast<FilePath>().ToList();
    }
}

namespace Connectivity.Request.Document.Request.TrashBin
{
    using File = global::Connectivity.Services.Document.File;
    using Folder = global::Connectivity.Services.Document.Folder;

    /// <summary>The files in the trash bin (their latest versions, or every version).</summary>
    public class GetTrashedFiles : RequestBase<List<File>>
    {
        readonly bool m_latestOnly, m_hideHidden;
        public GetTrashedFiles(Connection connection, bool latestOnly, bool hideHiddenFiles) { m_latestOnly = latestOnly; m_hideHidden = hideHiddenFiles; }
        protected override List<File> Run() =>
            Store.TrashFiles().SelectMany(f => m_latestOnly ? new[] { f.Latest } : f.Versions.ToArray()).Where(v => !m_hideHidden || !v.Hidden).Select(Wrap.FileOfVersion).ToList();
    }

    /// <summary>The folders in the trash bin (top level only: those whose parent is not deleted too).</summary>
    public class GetTrashedFolders : RequestBase<List<Folder>>
    {
        readonly bool m_topLevelOnly;
        public GetTrashedFolders(Connection connection, bool topLevelOnly) { m_topLevelOnly = topLevelOnly; }
        protected override List<Folder> Run() =>
            (m_topLevelOnly ? Store.TrashFolders() : Store.Folders.Values.Where(f => f.Deleted).ToList()).Select(Wrap.Folder).ToList();
    }

    /// <summary>Deletes a trashed file for good.</summary>
    public class TrashBinDeleteFile : CommandBase
    {
        readonly File m_file;
        public TrashBinDeleteFile(Connection connection, File file, Folder folder) { m_file = file; }
        protected override void Run() => Store.PurgeFile(m_file.MasterId);
    }

    public class TrashBinDeleteFolder : CommandBase
    {
        readonly Folder m_folder;
        public TrashBinDeleteFolder(Connection connection, Folder folder) { m_folder = folder; }
        protected override void Run() => Store.PurgeFolder(m_folder.Id);
    }

    public class TrashBinRestoreFiles : RequestBase<List<File>>
    {
        readonly File[] m_files;
        public TrashBinRestoreFiles(Connection connection, File[] files) { m_files = files ?? new File[0]; }
        protected override List<File> Run()
        {
            var restored = new List<File>(); var refused = new List<Autodesk.Connectivity.WebServices.VaultServiceErrorException>();
            foreach (File f in m_files)
                try { Store.RestoreFile(f.MasterId); restored.Add(Wrap.File(Store.GetFile(f.MasterId))); }
                catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException e) { refused.Add(e); }
            Refuse(refused);
            return restored;
        }

        /// <summary>The refusals of a restore that went on past them, as one error.</summary>
        internal static void Refuse(List<Autodesk.Connectivity.WebServices.VaultServiceErrorException> refused)
        {
            if (refused.Count > 0) throw new Autodesk.Connectivity.WebServices.VaultServiceErrorException(refused[0].ErrorCode, string.Join(Environment.NewLine, refused.Select(e => e.Message)));
        }
    }

    /// <summary>Restores trashed folders (with their trashed contents when asked).</summary>
    public class TrashBinRestoreFolders : RequestBase<List<Folder>>
    {
        readonly Folder[] m_folders; readonly bool m_contents;
        public TrashBinRestoreFolders(Connection connection, Folder[] folders, bool includeContents) { m_folders = folders ?? new Folder[0]; m_contents = includeContents; }
        protected override List<Folder> Run()
        {
            var restored = new List<Folder>(); var refused = new List<Autodesk.Connectivity.WebServices.VaultServiceErrorException>();
            foreach (Folder f in m_folders)
            {
                try { Store.RestoreFolder(f.Id, m_contents); }
                catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException e) { refused.Add(e); continue; }
                restored.Add(Wrap.Folder(f.Id));
            }
            TrashBinRestoreFiles.Refuse(refused);
            return restored;
        }
    }
}
