// Stand-in for the client request layer: runtime requests (Connectivity.Request.Runtime): relationship categorizing, folder search, undo check-out enablement.
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Runtime
{
    /// <summary>Marks a gatherer of relationships the runtime can drive.</summary>
    public interface IRelationshipGatherer { }

    /// <summary>Undo check-out applies when every file is checked out to the current user.</summary>
    public class CanUndoCheckoutEntities : RequestBase<bool>
    {
        readonly List<IEntity> m_entities;
        public CanUndoCheckoutEntities(Connection connection, List<IEntity> entities) { m_entities = entities ?? new List<IEntity>(); }
        protected override bool Run() => m_entities.Count > 0 && m_entities.All(global::Connectivity.Request.Document.Request.File.CanCheckinHelper.CheckedOutToMe);
    }

    /// <summary>Sorts the relationships of the selected versions into child and parent relationships per version, the gathered versions and all relationships by key.</summary>
    public class CategorizeRelationships : RequestBase<CategorizeRelationships.CategorizeRelationshipsResult>
    {
        public class CategorizeRelationshipsResult
        {
            public Dictionary<FileVersion, Dictionary<string, EntityRelationship>> allChildRelationships = new Dictionary<FileVersion, Dictionary<string, EntityRelationship>>();
            public Dictionary<FileVersion, Dictionary<string, EntityRelationship>> allParentRelationships = new Dictionary<FileVersion, Dictionary<string, EntityRelationship>>();
            public Dictionary<FileVersion, EntityInstance> collectedFileInstances = new Dictionary<FileVersion, EntityInstance>();
            public Dictionary<string, EntityRelationship> collectedFileRelationships = new Dictionary<string, EntityRelationship>();
        }

        readonly List<FileVersion> m_selected; readonly List<List<EntityRelationship>> m_relationships; readonly bool m_includeLibraries;
        public CategorizeRelationships(Connection connection, List<FileVersion> selectedFiles, List<List<EntityRelationship>> relationships, bool includeLibraryFiles)
        { m_selected = selectedFiles ?? new List<FileVersion>(); m_relationships = relationships ?? new List<List<EntityRelationship>>(); m_includeLibraries = includeLibraryFiles; }

        static bool InLibrary(FileVersion fv)
        {
            var store = ServerStore.Instance;
            for (FolderRec f = store.FindFolder(store.GetFile(fv.MasterId).FolderId); f != null; f = store.FindFolder(f.ParentId)) if (f.IsLibrary) return true;
            return false;
        }

        protected override CategorizeRelationshipsResult Run()
        {
            var r = new CategorizeRelationshipsResult();
            EntityInstance Instance(EntityInstance i)
            {
                var fv = (FileVersion)i.Entity;
                if (!r.collectedFileInstances.TryGetValue(fv, out EntityInstance known)) r.collectedFileInstances[fv] = known = i;
                return known;
            }
            foreach (FileVersion fv in m_selected) Instance(new EntityInstance(fv));
            foreach (EntityRelationship rel in m_relationships.SelectMany(l => l ?? new List<EntityRelationship>()))
            {
                if (!(rel.Parent?.Entity is FileVersion parent) || !(rel.Child?.Entity is FileVersion child)) continue;
                if (!m_includeLibraries && InLibrary(child) && !m_selected.Contains(child)) continue;
                Instance(rel.Parent); Instance(rel.Child);
                r.collectedFileRelationships[rel.Key] = rel;
                if (!r.allChildRelationships.TryGetValue(parent, out var children)) r.allChildRelationships[parent] = children = new Dictionary<string, EntityRelationship>();
                children[rel.Key] = rel;
                if (!r.allParentRelationships.TryGetValue(child, out var parents)) r.allParentRelationships[child] = parents = new Dictionary<string, EntityRelationship>();
                parents[rel.Key] = rel;
            }
            return r;
        }
    }

    /// <summary>Searches folders below the given folders by conditions on their properties (name, category, dates...).</summary>
    public class FindFoldersBySearchConditions : RequestBase<FindFoldersBySearchConditions.SearchResult>
    {
        public class SearchResult
        {
            public List<Folder> Folders { get; } = new List<Folder>();
            public string ResultBookmark { get; set; }
            public Exception Exception { get; set; }
        }
        readonly List<Folder> m_folders; readonly bool m_recurse; readonly List<SearchCondition> m_conditions; readonly List<PropertySortDefinition> m_sort; readonly string m_bookmark;
        public FindFoldersBySearchConditions(Connection connection, List<Folder> folders, bool recurse, List<SearchCondition> conditions, List<PropertySortDefinition> sortConditions, bool removeCloaked, string bookmark)
        { m_folders = folders ?? new List<Folder>(); m_recurse = recurse; m_conditions = conditions ?? new List<SearchCondition>(); m_sort = sortConditions; m_bookmark = bookmark; }
        protected override SearchResult Run()
        {
            var r = new SearchResult();
            try
            {
                var found = new List<Folder>(); var seen = new HashSet<long>();
                foreach (Folder start in m_folders)
                {
                    IEnumerable<FolderRec> candidates = m_recurse ? Store.DescendantFolders(start.Id) : Store.ChildFolders(start.Id);
                    foreach (FolderRec f in candidates.Where(f => !f.Deleted && !f.Cloaked))
                        if (seen.Add(f.Id) && m_conditions.All(c => SearchMatch.Matches(c, StoreEntities.Folder(f)))) found.Add(Wrap.Folder(f));
                }
                r.Folders.AddRange(SearchMatch.Sort(found, m_sort));
                // The given bookmark is handed back unchanged and every match comes in this one
                // result, unlike the Vault search service, which pages its results and returns a
                // new bookmark for the next page.
                r.ResultBookmark = m_bookmark;
            }
            catch (Exception ex) { r.Exception = ex; }
            return r;
        }
    }
}
