/*
 * Gathers selected folders together with, depending on RelationshipOptions, their subfolders,
 * their chain of ancestor folders and folders reached through links. Each folder is recorded once,
 * and each parent-child pair is recorded as an EntityRelationship. GatherRelationships calls
 * LoadRelationships, which clears all maps through Reset and then walks each selected folder.
 * AddGatheredEntity registers folders, AddChildFolderRelationship files subfolders under their
 * parent, and AddParentFolderRelationship files ancestors under the folder below them. Both
 * relationship helpers also copy new relationships into the flat AllGatheredRelationships map, and
 * the result stays cached until the options change.
 */
using System.Collections.Generic;
using System.Linq;
using Connectivity.Application.VaultBase;

using Connectivity.Request.Document.Request.Links;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Runtime;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation.Shared;
using RelationType = Connectivity.Services.Document.RelationType;
using Connectivity.Common;
using Connectivity.Explorer.Document;
using Folder = Connectivity.Services.Document.Folder;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class FolderRelationshipGatherer : IEntityRelationshipGatherer
    {
         #region methods

        public FolderRelationshipGatherer(IEnumerable<Folder> initialSelectedFolders)
        {
            // Keeps the folders returned by
            // EntityRelationshipGathererUtil.CloneAndRemoveLinkInfoForEntities as a list, which
            // every reload walks in order.
            var foldersOnly = EntityRelationshipGathererUtil.CloneAndRemoveLinkInfoForEntities<Folder>(initialSelectedFolders);
            m_initialSelectedFolders= foldersOnly.ToList<Folder>();
        }

        /// <summary>
        /// Each entity is cast with as, so an entity that is not a Folder enters the selection as
        /// null.
        /// </summary>
        public FolderRelationshipGatherer(IEnumerable<Request.Foundation.Currency.IEntity> initialSelectedEntities) : this(initialSelectedEntities.Select(e => e as Folder))
        {
        }

        /// <summary>
        /// Always reads false, and the setter discards any value.
        /// </summary>
        public bool GetLatest
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Like GetLatest, fixed at false and writes are ignored.
        /// </summary>
        public bool ReleasedBiased
        {
            get { return false; }
            set { }
        }

        //This value indicates if this instance has relationship info
        //The interface implementation must set this to true in order for the framework to use this IRelationshipGatherer implementation
        public bool HasRelationshipInfo
        {
            get { return true; }
        }

        //All initial selected entities
        public IEnumerable<IEntity> InitialSelectedEntities
        {
            get { return m_initialSelectedFolders; }
        }

        //All initial pregathered entities
        public IEnumerable<IEntity> InitialPregatheredEntities
        {
            get { return Enumerable.Empty<IEntity>(); }
        }

        /// <summary>
        /// Reloads only when no load has completed or the options differ from the last load; the
        /// class list in the configuration is not compared. The flag and options are set after
        /// LoadRelationships returns, so a load that throws is retried on the next call.
        /// </summary>
        public void GatherRelationships(RelationshipConfiguration relationshipConfiguration)
        {
            if(!IsRelationshipsLoaded(relationshipConfiguration.RelationshipOptions))
            {
                LoadRelationships(relationshipConfiguration);
                m_relationshipsLoaded = true;
                m_relationshipOptions = relationshipConfiguration.RelationshipOptions;
            }
        }

        //The RelationshipOptions that was used to gather the relationships.
        public RelationshipOptions RelationshipOptions
        {
            get { return m_relationshipOptions; }
        }

        /// <summary>
        /// HasRelationshipInfo is always true, so this returns the entity's map of child
        /// relationships when it is a key, else the shared empty map.
        /// </summary>
        public IDictionary<string, EntityRelationship> GetChildRelationships(IEntity entity)
        {
            if (HasRelationshipInfo && m_allChildRelationships.ContainsKey(entity))
            {
                return m_allChildRelationships[entity];
            }
            return s_emptyRelationships;
        }

        //Key is the parent entity, value is a dictionary of child relationships associated with this parent
        public IDictionary<IEntity, Dictionary<string, EntityRelationship>> AllChildRelationships
        {
            get { return m_allChildRelationships; }
        }

        /// <summary>
        /// Keys here are child folders, so this returns the relationships to the folder's parent as
        /// gathered, or the shared empty map.
        /// </summary>
        public IDictionary<string, EntityRelationship> GetParentRelationships(IEntity entity)
        {
            if (HasRelationshipInfo && m_allParentRelationships.ContainsKey(entity))
            {
                return m_allParentRelationships[entity];
            }
            return s_emptyRelationships;
        }

        //Key is the child entity, value is a dictionary of parent relationships associated with this child
        public IDictionary<IEntity, Dictionary<string, EntityRelationship>> AllParentRelationships
        {
            get { return m_allParentRelationships; }
        }

        /// <summary>
        /// Despite the name, this holds every gathered folder with its EntityInstance.
        /// </summary>
        public IDictionary<IEntity, EntityInstance> AllGatheredFiles
        {
            get { return m_allGatheredEntities; }
        }

        public IDictionary<string, EntityRelationship> AllGatheredRelationships
        {
            get
            {
                return HasRelationshipInfo ? m_allGatheredRelationships : s_emptyRelationships;
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// True only when a load has completed with options equal to the given ones.
        /// </summary>
        private bool IsRelationshipsLoaded(RelationshipOptions relationshipOptions)
        {
            return relationshipOptions == m_relationshipOptions && m_relationshipsLoaded;
        }

        /// <summary>
        /// Walks up from the folder with one GetParentFolder call per step, nearest parent first,
        /// and stops before a null parent or the vault root, which is never included. Example: for
        /// C under B under A under the root, recursing gives [B, A] and not recursing gives [B]. A
        /// folder directly under the root gives an empty list.
        /// </summary>
        private IEnumerable<Folder> GetParentFolders(Folder folder, bool bRecurse)
        {
            var parentFolders = new List<Folder>();
            while(true)
            {
                var parentFolder = folder.GetParentFolder(ConnectionManager.Instance.Connection);
                if(parentFolder == null || parentFolder.IsVaultRoot)
                    return parentFolders;

                parentFolders.Add(parentFolder);
                if(!bRecurse)
                    return parentFolders;

                folder = parentFolder;
            }
        }

        /// <summary>
        /// The first relationship stored under a key wins; later ones with the same key are
        /// dropped.
        /// </summary>
        private void AddGatheredRelationship(string strRelationshipKey, EntityRelationship relationship)
        {
            if(!m_allGatheredRelationships.ContainsKey(strRelationshipKey))
            {
                m_allGatheredRelationships.Add(strRelationshipKey, relationship);
            }
        }

        /// <summary>
        /// A new folder's EntityInstance is built with its parent folder, which costs one more
        /// GetParentFolder call; a folder already present returns its existing instance.
        /// </summary>
        private EntityInstance AddGatheredEntity(Folder folder)
        {
            if(m_allGatheredEntities.ContainsKey(folder))
            {
                return m_allGatheredEntities[folder];
            }
            var entityInstance = new EntityInstance(folder, folder.GetParentFolder(ConnectionManager.Instance.Connection));
            m_allGatheredEntities.Add(folder, entityInstance);
            return entityInstance;
        }

        /// <summary>
        /// Gets or creates the map of child relationships stored under this parent folder.
        /// </summary>
        private Dictionary<string, EntityRelationship> GetChildFolderRelationship(Folder folder)
        {
            if (m_allChildRelationships.ContainsKey(folder))
            {
                return m_allChildRelationships[folder];
            }
            var relationships = new Dictionary<string, EntityRelationship>();
            m_allChildRelationships.Add(folder, relationships);
            return relationships;
        }

        /// <summary>
        /// The folder returned by GetParentFolder must already be a key of m_allGatheredEntities,
        /// or the indexer throws KeyNotFoundException. The relationship is filed under that parent,
        /// not necessarily under the selected folder. A key already present returns the stored
        /// relationship and adds nothing.
        /// </summary>
        private EntityRelationship AddChildFolderRelationship(Folder childFolder)
        {
            var childEntity = AddGatheredEntity(childFolder);
            var parentFolder = childFolder.GetParentFolder(ConnectionManager.Instance.Connection);
            var parentEntity = m_allGatheredEntities[parentFolder];

            // Folder pairs use RelationType.FileParentChild with an empty string, and
            // relationship.Key decides duplicates in both maps.
            var relationship = new EntityRelationship(parentEntity, childEntity, RelationType.FileParentChild, string.Empty);
            var key = relationship.Key;
            var childRelationships = GetChildFolderRelationship(parentFolder);
            if (childRelationships.ContainsKey(key))
            {
                return childRelationships[key];
            }
            childRelationships.Add(key, relationship);
            AddGatheredRelationship(key, relationship);
            return relationship;
        }

        /// <summary>
        /// Gets or creates the map of parent relationships stored under this child folder.
        /// </summary>
        private Dictionary<string, EntityRelationship> GetParentFolderRelationship(Folder folder)
        {
            if (m_allParentRelationships.ContainsKey(folder))
            {
                return m_allParentRelationships[folder];
            }
            var relationships = new Dictionary<string, EntityRelationship>();
            m_allParentRelationships.Add(folder, relationships);
            return relationships;
        }

        /// <summary>
        /// The child folder must already be gathered, or the indexer throws. LoadRelationships
        /// ensures this by passing the selected folder first and then each ancestor it has just
        /// added.
        /// </summary>
        private EntityRelationship AddParentFolderRelationship(Folder parentFolder, Folder childFolder)
        {
            var parentEntity = AddGatheredEntity(parentFolder);
            var childEntity = m_allGatheredEntities[childFolder];

            var relationship = new EntityRelationship(parentEntity, childEntity, RelationType.FileParentChild, string.Empty);
            var key = relationship.Key;
            var parentRelationships = GetParentFolderRelationship(childFolder);
            if (parentRelationships.ContainsKey(key))
            {
                return parentRelationships[key];
            }
            parentRelationships.Add(key, relationship);
            AddGatheredRelationship(key, relationship);
            return relationship;
        }

        private void Reset()
        {
            m_allChildRelationships.Clear();
            m_allParentRelationships.Clear();
            m_allGatheredEntities.Clear();
            m_allGatheredRelationships.Clear();
            m_relationshipsLoaded = false;
        }

        private void LoadRelationships(RelationshipConfiguration relationshipConfig)
        {
            Reset();
            // The three flags are read once so every selected folder is processed with the same
            // options.
            var bIncludeDependents = relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeDependents);
            var bIncludeParents = relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeParents);
            var bRecurseParents = relationshipConfig.RelationshipOptions.Test(RelationshipOptions.RecurseParents);

            foreach(var parentFolder in m_initialSelectedFolders)
            {
                // The selected folder is gathered first, because AddChildFolderRelationship looks
                // up the parent of each subfolder in the gathered map.
                AddGatheredEntity(parentFolder);
                if(bIncludeDependents)
                {
                    // Subfolders are requested with true; any folder in the result whose parent
                    // was not gathered earlier makes AddChildFolderRelationship throw.
                    var childFolders = FolderServices.Instance.GetFolders(ConnectionManager.Instance.Connection, parentFolder, true);
                    foreach(var childFolder in childFolders)
                    {
                        AddChildFolderRelationship(childFolder);
                    }
                }

                if(bIncludeParents)
                {
                    // prevParentFolder moves up one level per step, so each ancestor is linked to
                    // the folder directly below it. Example: with [B, A] for C, this adds (B over
                    // C) and then (A over B).
                    var parentFolders = GetParentFolders(parentFolder, bRecurseParents);
                    var prevParentFolder = parentFolder;
                    foreach (var folder in parentFolders)
                    {
                        AddParentFolderRelationship(folder, prevParentFolder);
                        prevParentFolder = folder;
                    }
                }
            }

            // Links are followed when IncludeLinks is set and the class list holds any folder
            // class, checked through EntityClassUtils.IsFolder. The request gets all selected
            // folders and the dependents flag.
            if (relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeLinks) && relationshipConfig.EntityClassesToRetrieveLinksFor != null && relationshipConfig.EntityClassesToRetrieveLinksFor.Find(e => EntityClassUtils.IsFolder(e.Id)) != null)
            {
                var linkRequest = new Connectivity.Request.Document.Request.Links.GetFoldersByFollowingFolderLinks(ConnectionManager.Instance.Connection, m_initialSelectedFolders, bIncludeDependents);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(linkRequest);

                // Linked folders are only gathered as entities; no relationships are recorded for
                // them.
                foreach (var folder in linkRequest.Result)
                {
                    AddGatheredEntity(folder);
                }
            }
        }
        /// <summary>
        /// Shared by every instance for all lookup misses, so writing to a returned map changes it
        /// for all callers.
        /// </summary>
        private static readonly Dictionary<string, EntityRelationship> s_emptyRelationships =
            new Dictionary<string, EntityRelationship>();

        #endregion helpers

        #region fields
        /// <summary>
        /// May hold nulls when built from entities that are not folders.
        /// </summary>
        private List<Folder> m_initialSelectedFolders;

        /// <summary>
        /// Keyed by parent folder; each value maps relationship keys to child relationships.
        /// </summary>
        private readonly Dictionary<IEntity, Dictionary<string, EntityRelationship>> m_allChildRelationships =
            new Dictionary<IEntity, Dictionary<string, EntityRelationship>>();
        /// <summary>
        /// Keyed by child folder; each value maps relationship keys to parent relationships.
        /// </summary>
        private readonly Dictionary<IEntity, Dictionary<string, EntityRelationship>> m_allParentRelationships =
            new Dictionary<IEntity, Dictionary<string, EntityRelationship>>();
        private readonly Dictionary<IEntity, EntityInstance> m_allGatheredEntities = new Dictionary<IEntity, EntityInstance>();
        /// <summary>
        /// Every relationship from both maps, once per key.
        /// </summary>
        private readonly Dictionary<string, EntityRelationship>  m_allGatheredRelationships = new Dictionary<string, EntityRelationship>();

        /// <summary>
        /// Options of the last completed load, compared by IsRelationshipsLoaded.
        /// </summary>
        private RelationshipOptions m_relationshipOptions;
        private bool m_relationshipsLoaded;

        #endregion fields
    }
}
