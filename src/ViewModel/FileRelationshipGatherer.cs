/*
 * Gathers parent and child relationships for a set of root file versions through requests on the
 * shared connection, and caches them until a setting changes. GatherRelationships reloads only
 * when the requested RelationshipConfiguration differs from the last one used. LoadRelationships
 * may add files linked from folders or custom entities to the roots, gets raw relationship lists
 * from the derived class via GetFileRelationships, and has CategorizeRelationships split them into
 * per-file child and parent maps plus the collected files. An optional filter then narrows the
 * collected files. Setting GetLatest, ReleasedBiased or InitialSelectedFiles clears the cache.
 */
namespace Connectivity.Explorer.Document.ViewModel
{
    using System.Collections.Generic;
    using System.Linq;
    using Connectivity.Application.VaultBase;
    using Connectivity.Common;
    using Connectivity.Request.Document.Request;
    using Connectivity.Request.Document.Request.File;
    using Connectivity.Request.Document.Request.Links;
    using Connectivity.Request.Foundation.Currency;
    using Connectivity.Request.Runtime;
    using Connectivity.Services.Document;

    /// <summary>
    /// Derived classes supply only the two abstract fetch hooks; loading, caching, categorising and
    /// filtering all stay in this class.
    /// </summary>
    public abstract class FileRelationshipGatherer : IFileRelationshipGatherer
    {
        /// <summary>
        /// Set true only after loading and filtering finish. IsRelationshipsLoaded needs it
        /// together with a matching configuration, so a load that throws leaves it false and the
        /// next call retries.
        /// </summary>
        private bool m_relationshipsLoaded;

        /// <summary>
        /// Root file versions, held in a list of the gatherer's own. LoadRelationships may replace
        /// entries in place with newer versions of the same master.
        /// </summary>
        private List<FileVersion> m_initialSelectedFiles;

        /// <summary>
        /// Child relationships for each gathered file, with the inner map keyed by string. Each
        /// load replaces it wholesale with the CategorizeRelationships result rather than merging.
        /// </summary>
        private Dictionary<FileVersion, Dictionary<string, EntityRelationship>> m_allChildRelationships;

        /// <summary>
        /// Parent counterpart of m_allChildRelationships, filled from the same categorising result.
        /// </summary>
        private Dictionary<FileVersion, Dictionary<string, EntityRelationship>> m_allParentRelationships;

        /// <summary>
        /// Every file instance collected by CategorizeRelationships. AllGatheredFiles returns this
        /// map only when no filter is set.
        /// </summary>
        private Dictionary<FileVersion, EntityInstance> m_collectedFileInstances;

        /// <summary>
        /// Subset of m_collectedFileInstances chosen by m_fileFilter. It is rebuilt on each load
        /// and stays empty when there is no filter.
        /// </summary>
        private Dictionary<FileVersion, EntityInstance> m_filteredFileInstances;

        /// <summary>
        /// All collected relationships keyed by string. They are exposed through
        /// AllGatheredRelationships only when no filter is set.
        /// </summary>
        private Dictionary<string, EntityRelationship> m_collectedFileRelationships;
        /// <summary>
        /// Null unless passed to a constructor. When it is set, HasRelationshipInfo is false, which
        /// hides relationships from the per-file getters.
        /// </summary>
        private IFileFilter m_fileFilter;

        /// <summary>
        /// Link containers, together with m_initialCustomEntities. They are passed to
        /// GetFilesByFollowingParentLinks and decide IsLinkContainerBased, and are null when the
        /// gatherer is built without them.
        /// </summary>
        private List<Folder> m_initialFolders;

        private List<CustomEntity> m_initialCustomEntities;

        /// <summary>
        /// Chains to the single-list constructor first, so the dictionaries exist before the
        /// containers are stored.
        /// </summary>
        public FileRelationshipGatherer(List<Folder> initialFolders, List<FileVersion> initialSelectedFiles, List<CustomEntity> initialCustomEntities)
            : this(initialSelectedFiles)
        {
            this.m_initialFolders = initialFolders;
            this.m_initialCustomEntities = initialCustomEntities;
        }

        /// <summary>
        /// Constructor for FileRelationshipGatherer
        /// </summary>
        /// <param name="initialSelectedFiles">The initial set of files</param>
        public FileRelationshipGatherer(List<FileVersion> initialSelectedFiles)
        {
            // Called with invalidate false because the dictionaries are only created below;
            // Invalidate here would call Clear on null fields and throw.
            this.setInitialSelectedFiles(initialSelectedFiles, false);
            this.m_allChildRelationships = new Dictionary<FileVersion, Dictionary<string, EntityRelationship>>();
            this.m_allParentRelationships = new Dictionary<FileVersion, Dictionary<string, EntityRelationship>>();
            this.m_collectedFileInstances = new Dictionary<FileVersion, EntityInstance>();
            this.m_collectedFileRelationships = new Dictionary<string, EntityRelationship>();
            this.m_filteredFileInstances = new Dictionary<FileVersion, EntityInstance>();
        }

        /// <summary>
        /// Chains through the filter constructor, which in turn runs the single-list constructor,
        /// so the dictionaries and the filter are set before the containers.
        /// </summary>
        public FileRelationshipGatherer(List<Folder> initialFolders, List<FileVersion> initialSelectedFiles, List<CustomEntity> initialCustomEntities, IFileFilter filter)
            : this(initialSelectedFiles, filter)
        {
            m_initialFolders = initialFolders;
            m_initialCustomEntities = initialCustomEntities;
        }

        public FileRelationshipGatherer(List<FileVersion> initialSelectedFiles, IFileFilter filter)
            : this(initialSelectedFiles)
        {
            this.m_fileFilter = filter;
        }

        public bool IsLinkContainerBased
        {
            get
            {
                // True when at least one folder or custom entity was given; null and empty lists
                // both count as none.
                return
                    (m_initialFolders != null && m_initialFolders.Count > 0) ||
                    (m_initialCustomEntities != null && m_initialCustomEntities.Count > 0);
            }
        }

        /// <summary>
        /// Hook used when GetLatest is true. It returns the raw relationship lists that
        /// CategorizeRelationships later sorts.
        /// </summary>
        protected abstract List<List<EntityRelationship>> GetLatestFileRelationships(
            List<FileVersion> initialSeletedFiles,
            FileAssociationTypeEnum parentAssociationType,
            bool parentRecurse,
            FileAssociationTypeEnum childAssociationType,
            bool childRecurse,
            bool includeRelatedDocuments,
            bool includeHidden,
            bool includeLinks,
            bool releasedBiased);

        /// <summary>
        /// Hook used when GetLatest is false, with the same inputs and result shape as
        /// GetLatestFileRelationships.
        /// </summary>
        protected abstract List<List<EntityRelationship>> GetCorrectFileRelationships(
            List<FileVersion> initialSeletedFiles,
            FileAssociationTypeEnum parentAssociationType,
            bool parentRecurse,
            FileAssociationTypeEnum childAssociationType,
            bool childRecurse,
            bool includeRelatedDocuments,
            bool includeHidden,
            bool includeLinks,
            bool releasedBiased);

        /// <summary>
        /// Configuration of the last finished load, stored as a copy. The default holds no options
        /// and no entity classes, but because m_relationshipsLoaded starts false, the first call
        /// still loads.
        /// </summary>
        private RelationshipConfiguration m_relationshipConfig = new RelationshipConfiguration();

        /// <summary>
        /// Defaults to true, so a new gatherer asks for the latest relationships and upgrades roots
        /// to newer versions.
        /// </summary>
        private bool m_getLatest = true;

        /// <summary>
        /// Files reached by following links from containers during the last load. It is reset at
        /// the start of each LoadRelationships.
        /// </summary>
        private List<IEntity> m_initialPregatheredEntities = new List<IEntity>();

        /// <summary>
        /// Invalidate
        /// </summary>
        private void Invalidate()
        {
            // Clearing the flag forces the next GatherRelationships to reload; the maps are
            // emptied as well, so readers see no stale data in the meantime.
            this.m_relationshipsLoaded = false;
            this.m_allParentRelationships.Clear();
            this.m_allChildRelationships.Clear();
            this.m_collectedFileInstances.Clear();
            this.m_collectedFileRelationships.Clear();
            this.m_filteredFileInstances.Clear();
        }
        /// <summary>
        /// Check if the relationships have been loaded for the current relationship options
        /// </summary>
        /// <param name="relationshipConfig">The relationship options</param>
        /// <returns>Yes if loaded, otherwise no</returns>
        private bool IsRelationshipsLoaded(RelationshipConfiguration relationshipConfig)
        {
            // Equals compares both the options and the link entity classes, so a difference in
            // either forces a reload even when the flag is set.
            return relationshipConfig.Equals(this.m_relationshipConfig) && this.m_relationshipsLoaded;
        }

        /// <summary>
        /// Load the file relationships
        /// </summary>
        /// <param name="relationshipConfig">The relationship options</param>
        private void LoadRelationships(RelationshipConfiguration relationshipConfig)
        {
            // Works on a copy, so files added by following links extend only this load's roots and
            // not m_initialSelectedFiles.
            List<FileVersion> newInitialSeletedFiles = new List<FileVersion>(this.m_initialSelectedFiles);
            // Reset before the link step so that files from an earlier load do not linger once
            // links are no longer requested.
            this.m_initialPregatheredEntities = new List<IEntity>();

            // If we need to follow container based links, append those to our root list.
            if (relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeLinks) 
                && relationshipConfig.EntityClassesToRetrieveLinksFor != null
                && relationshipConfig.EntityClassesToRetrieveLinksFor.Count > 0)
            {
                // Find files linked from the current link containers.
                GetFilesByFollowingParentLinks request = new GetFilesByFollowingParentLinks(
                    ConnectionManager.Instance.Connection,
                    m_initialFolders,
                    m_initialCustomEntities,
                    relationshipConfig.EntityClassesToRetrieveLinksFor);

                // The request runs here, before request.Result is read below.
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                foreach (FileVersion fileVersion in request.Result)
                {
                    // Skips files already among the roots, so a file that is both selected and
                    // linked is sent only once.
                    if (!newInitialSeletedFiles.Contains(fileVersion))
                    {
                        newInitialSeletedFiles.Add(fileVersion);
                    }

                    // Deduplicated separately, because a linked file that was also selected still
                    // counts as pregathered.
                    if (!m_initialPregatheredEntities.Contains(fileVersion))
                    {
                        m_initialPregatheredEntities.Add(fileVersion);
                    }
                }
            }

            // With no roots at all, no relationship request is sent and the maps are simply
            // emptied.
            if (newInitialSeletedFiles.Count > 0)
            {
                // Goes through the virtual GetFileRelationships, which picks the latest or
                // exact-version hook according to GetLatest.
                List<List<EntityRelationship>> relationships = this.GetFileRelationships(newInitialSeletedFiles, relationshipConfig.RelationshipOptions);

                // The IncludeLibraryFiles flag is reduced to a bool for this request; the other
                // options were already applied during fetching.
                CategorizeRelationships request = new CategorizeRelationships(
                    ConnectionManager.Instance.Connection,
                    newInitialSeletedFiles,
                    relationships,
                    (relationshipConfig.RelationshipOptions & RelationshipOptions.IncludeLibraryFiles) != 0);

                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

                CategorizeRelationships.CategorizeRelationshipsResult result = request.Result;

                // The fields now reference the result's dictionaries, and Invalidate later clears
                // those same objects in place.
                this.m_allChildRelationships = result.allChildRelationships;
                this.m_allParentRelationships = result.allParentRelationships;
                this.m_collectedFileInstances = result.collectedFileInstances;
                this.m_collectedFileRelationships = result.collectedFileRelationships;

                // Upgrades roots to any newer versions the load found, so later loads start from
                // them.
                if (this.GetLatest)
                {
                    foreach (var fileVersion in this.m_collectedFileInstances.Keys)
                    {
                        // Matches a root with the same master and a lower version number. Example:
                        // the roots hold master 7 at version 3 and the load collected master 7 at
                        // version 5, so version 5 takes the index of the version 3 entry and the
                        // list order is kept.
                        int replaceIndex = this.m_initialSelectedFiles.FindIndex(fv => fileVersion.MasterId == fv.MasterId && fileVersion.VersionNumber > fv.VersionNumber);
                        if (replaceIndex != -1)
                        {
                            this.m_initialSelectedFiles.RemoveAt(replaceIndex);
                            this.m_initialSelectedFiles.Insert(replaceIndex, fileVersion);
                        }
                    }
                }
            }
            else
            {
                // No roots: the previous load's results are dropped, so the getters return
                // nothing.
                this.m_allChildRelationships.Clear();
                this.m_allParentRelationships.Clear();
                this.m_collectedFileInstances.Clear();
                this.m_collectedFileRelationships.Clear();
            }
        }

        /// <summary>
        /// Virtual, so a derived class can change how options become request arguments; the base
        /// turns the option flags into association types and booleans.
        /// </summary>
        protected virtual List<List<EntityRelationship>> GetFileRelationships(List<FileVersion> initialSeletedFiles, RelationshipOptions relationshipOptions)
        {
            // Check the global hidden files setting flag
            if (HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.Hidden)
            {
                // Hidden files are requested only while they are shown (the Hidden setting).
                relationshipOptions |= RelationshipOptions.IncludeHiddenFiles;
            }

            // Convert relationship options to the appropriate file association type
            RelationshipOptionsExtensionMethods.ConvertToFileAssocType(
                relationshipOptions,
                out FileAssociationTypeEnum parentAssociationType,
                out FileAssociationTypeEnum childAssociationType);

            // Child recursion is always passed as true, while parent recursion follows
            // RecurseParents. relationshipOptions is a value parameter, so the hidden flag added
            // above never reaches the stored configuration.
            return GetLatest ?
                GetLatestFileRelationships(
                    initialSeletedFiles,
                    parentAssociationType,
                    (relationshipOptions & RelationshipOptions.RecurseParents) != 0,
                    childAssociationType,
                    true,
                    (relationshipOptions & RelationshipOptions.IncludeRelatedDocs) != 0,
                    (relationshipOptions & RelationshipOptions.IncludeHiddenFiles) != 0,
                    (relationshipOptions & RelationshipOptions.IncludeLinks) != 0,
                    ReleasedBiased) :
                GetCorrectFileRelationships(
                    initialSeletedFiles,
                    parentAssociationType,
                    (relationshipOptions & RelationshipOptions.RecurseParents) != 0,
                    childAssociationType,
                    true,
                    (relationshipOptions & RelationshipOptions.IncludeRelatedDocs) != 0,
                    (relationshipOptions & RelationshipOptions.IncludeHiddenFiles) != 0,
                    (relationshipOptions & RelationshipOptions.IncludeLinks) != 0,
                    ReleasedBiased);
        }

        /// <summary>
        /// Whether we get the latest or not
        /// </summary>
        public bool GetLatest
        {
            get
            {
                return this.m_getLatest;
            }
            set
            {
                // Each assignment invalidates, even for an unchanged value, because the cached
                // data depends on this choice but IsRelationshipsLoaded compares only the
                // configuration.
                this.m_getLatest = value;
                this.Invalidate();
            }
        }

        private bool m_releaseBiased;

        /// <summary>
        /// Whether we get the released or not
        /// </summary>
        public bool ReleasedBiased
        {
            get
            {
                return this.m_releaseBiased;
            }
            set
            {
                // Invalidates for the same reason as GetLatest: the value goes to the fetch hooks
                // but is not part of the compared configuration.
                this.m_releaseBiased = value;
                this.Invalidate();
            }
        }

        public bool HasRelationshipInfo
        {
            // True only when no filter was given. With a filter, the per-file getters return empty
            // maps and AllGatheredRelationships returns null.
            get { return m_fileFilter == null; }
        }

        /// <summary>
        /// Get or sets the initial selected files
        /// </summary>
        public List<FileVersion> InitialSelectedFiles
        {
            get
            {
                return this.m_initialSelectedFiles;
            }
            set
            {
                // Assigning invalidates, so the next GatherRelationships reloads even when the
                // configuration is equal.
                this.setInitialSelectedFiles(value, true);
            }
        }


        /// <summary>
        /// invalidate is false only when called from the constructor, where the maps do not exist
        /// yet.
        /// </summary>
        private void setInitialSelectedFiles(List<FileVersion> files, bool invalidate)
        {
            var clones = EntityRelationshipGathererUtil.CloneAndRemoveLinkInfoForEntities(files);
            // ToList gives the gatherer its own list, which LoadRelationships later edits in
            // place.
            this.m_initialSelectedFiles = clones.ToList();

            if (invalidate)
            {
                this.Invalidate();
            }
        }

        IEnumerable<IEntity> IEntityRelationshipGatherer.InitialSelectedEntities
        {
            get { return this.InitialSelectedEntities; }
        }

        /// <summary>
        /// Get or sets the initial selected files
        /// </summary>
        public List<IEntity> InitialSelectedEntities
        {
            get
            {
                // Returns a new list on each call, so callers cannot change the roots through it.
                return new List<IEntity>(this.m_initialSelectedFiles);
            }
            set
            {
                // Each item is cast to FileVersion, so a non-file entity throws
                // InvalidCastException. The assignment then goes through InitialSelectedFiles and
                // invalidates.
                this.InitialSelectedFiles = new List<FileVersion>(from FileVersion fv in value select fv);
            }
        }

        /// <summary>
        /// Exposes the current list; the next load replaces it with a new one instead of changing
        /// this one.
        /// </summary>
        public IEnumerable<IEntity> InitialPregatheredEntities => m_initialPregatheredEntities;

        public RelationshipOptions RelationshipOptions
        {
            get
            {
                // Options of the last finished load, or None before any load.
                return m_relationshipConfig.RelationshipOptions;
            }
        }

        /// <summary>
        /// Get relationships of the gathered files
        /// </summary>
        /// <param name="relationshipConfiguration">The options</param>
        public void GatherRelationships(RelationshipConfiguration relationshipConfiguration)
        {
            if (!IsRelationshipsLoaded(relationshipConfiguration))
            {
                // Cleared first, so that if loading or filtering throws, the next call does not
                // treat the half-built data as loaded.
                this.m_relationshipsLoaded = false;

                this.LoadRelationships(relationshipConfiguration);

                // Emptied on every reload; without a filter it stays empty.
                this.m_filteredFileInstances.Clear();
                if (m_fileFilter != null)
                {
                    IEnumerable<EntityInstance> filteredFiles = this.m_fileFilter.Filter(this.m_collectedFileInstances.Values);
                    foreach (var ei in filteredFiles)
                    {
                        // Keyed by each instance's entity as FileVersion. Add throws if the filter
                        // returns two instances for the same file.
                        m_filteredFileInstances.Add(ei.Entity as FileVersion, ei);
                    }                    
                }

                // The configuration is stored only after this point, as a copy with its own class
                // list, so later edits to the caller's object cannot make the next comparison
                // match.
                this.m_relationshipsLoaded = true;

                // Store the relationship options
                m_relationshipConfig = new RelationshipConfiguration(relationshipConfiguration);
            }
        }
        public IDictionary<string, EntityRelationship> GetChildRelationships(FileVersion fileVersion)
        {
            // Also returns an empty map when a filter is set or the file was not gathered. On a
            // hit, the cached map itself is returned, so changes to it alter the cache.
            if (HasRelationshipInfo && this.m_allChildRelationships.ContainsKey(fileVersion))
            {
                return this.m_allChildRelationships[fileVersion];
            }
            else
            {
                return new Dictionary<string, EntityRelationship>();
            }
        }

        public IDictionary<string, EntityRelationship> GetChildRelationships(IEntity entity)
        {
            // Non-file entities get an empty map.
            FileVersion fileVersion = entity as FileVersion;
            IDictionary<string, EntityRelationship> rels = fileVersion != null ? GetChildRelationships(fileVersion) : new Dictionary<string, EntityRelationship>();
            return rels;
        }

        /// <summary>
        /// Returns the cached map directly, whether or not a filter is set.
        /// </summary>
        public IDictionary<FileVersion, Dictionary<string, EntityRelationship>> AllChildRelationships
        {
            get { return m_allChildRelationships; }
        }

        /// <summary>
        /// Builds new outer and inner dictionaries on every access, so its cost grows with the
        /// number of relationships; the relationship objects themselves are shared.
        /// </summary>
        IDictionary<IEntity, Dictionary<string, EntityRelationship>> IEntityRelationshipGatherer.AllChildRelationships
        {
            get
            {
                Dictionary<IEntity, Dictionary<string, EntityRelationship>> retDict = new Dictionary<IEntity, Dictionary<string, EntityRelationship>>();
                foreach (var fv in this.m_allChildRelationships.Keys)
                {
                    retDict[fv] = new Dictionary<string, EntityRelationship>();

                    foreach (var kvp in this.m_allChildRelationships[fv])
                    {
                        retDict[fv][kvp.Key] = kvp.Value;
                    }
                }

                return retDict;
            }
        }

        /// <summary>
        /// Follows the same rules as GetChildRelationships, applied to parent relationships.
        /// </summary>
        public IDictionary<string, EntityRelationship> GetParentRelationships(FileVersion fileVersion)
        {
            if (HasRelationshipInfo && this.m_allParentRelationships.ContainsKey(fileVersion))
            {
                return this.m_allParentRelationships[fileVersion];
            }
            else
            {
                return new Dictionary<string, EntityRelationship>();
            }
        }

        public IDictionary<string, EntityRelationship> GetParentRelationships(IEntity entity)
        {
            FileVersion fileVersion = entity as FileVersion;
            IDictionary<string, EntityRelationship> rels = fileVersion != null ? GetParentRelationships(fileVersion) : new Dictionary<string, EntityRelationship>();
            return rels;
        }

        public IDictionary<FileVersion, Dictionary<string, EntityRelationship>> AllParentRelationships
        {
            get { return m_allParentRelationships; }
        }

        /// <summary>
        /// Copies into new dictionaries on every access, in the same way as the child version
        /// above.
        /// </summary>
        IDictionary<IEntity, Dictionary<string, EntityRelationship>> IEntityRelationshipGatherer.AllParentRelationships
        {
            get
            {
                Dictionary<IEntity, Dictionary<string, EntityRelationship>> retDict = new Dictionary<IEntity, Dictionary<string, EntityRelationship>>();
                foreach (var fv in this.m_allParentRelationships.Keys)
                {
                    retDict[fv] = new Dictionary<string, EntityRelationship>();

                    foreach (var kvp in this.m_allParentRelationships[fv])
                    {
                        retDict[fv][kvp.Key] = kvp.Value;
                    }
                }

                return retDict;
            }
        }

        /// <summary>
        /// With a filter set, only the filtered files are returned.
        /// </summary>
        public IDictionary<FileVersion, EntityInstance> AllGatheredFiles
        {
            get
            {
                if(HasRelationshipInfo)
                {
                    return m_collectedFileInstances;
                }

                return m_filteredFileInstances;
            }
        }

        /// <summary>
        /// Copies whichever map AllGatheredFiles chooses into a new dictionary keyed by IEntity.
        /// </summary>
        IDictionary<IEntity, EntityInstance> IEntityRelationshipGatherer.AllGatheredFiles
        {
            get
            {
                var gatheredFiles = AllGatheredFiles;

                Dictionary<IEntity, EntityInstance> retDict = new Dictionary<IEntity, EntityInstance>();
                foreach (var kvp in gatheredFiles)
                {
                    retDict[kvp.Key] = kvp.Value;
                }

                return retDict;
            }
        }

        public IDictionary<string, EntityRelationship> AllGatheredRelationships
        {
            get
            {
                // Returns null, not an empty map, when a filter is set.
                return HasRelationshipInfo ? this.m_collectedFileRelationships : null;
            }            
        }

        IDictionary<string, EntityRelationship> IEntityRelationshipGatherer.AllGatheredRelationships
        {
            get
            {
                return this.AllGatheredRelationships;
            }
        }
    }
}
