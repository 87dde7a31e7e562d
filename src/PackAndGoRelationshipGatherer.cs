/*
 * Adapts a pack-and-go view model to both the file and the entity relationship gatherer
 * interfaces, so either kind of caller sees the same gathered files. GatherRelationships asks the
 * view model for dependents, writes the unfiltered nodes and project files back onto it, and
 * indexes the file instances of the filtered nodes by FileVersion in one shared map. The
 * file-keyed AllGatheredFiles exposes that map directly, while the entity-keyed view rebuilds it
 * from fresh instance copies. Relationship queries report no information and return empty
 * dictionaries. Set GetLatest and ReleasedBiased before gathering; until the first gather the map
 * is empty.
 */
using System;
using System.Collections.Generic;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework.Explorer;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Implements the IFileRelationshipGatherer and the IEntityRelationshipGatherer so that PackandGo can support both files and items
    /// </summary>
    public class PackAndGoRelationshipGatherer : IFileRelationshipGatherer, IEntityRelationshipGatherer
    {
        /// <summary>
        /// View model that both supplies the dependents and receives the unfiltered nodes and
        /// project files from each gather.
        /// </summary>
        private IPackAndGo m_iPackAndGoViewModel;
        /// <summary>
        /// Gathered instances keyed by file version; filled only by GatherRelationships and shared
        /// by both AllGatheredFiles views.
        /// </summary>
        private Dictionary<FileVersion, EntityInstance> m_allGatheredFiles;
        public PackAndGoRelationshipGatherer(IPackAndGo iPackAndGoViewModel)
                                            
        {
            m_iPackAndGoViewModel = iPackAndGoViewModel;
            m_allGatheredFiles = new Dictionary<FileVersion, EntityInstance>();
        }

        #region properties
        /// <summary>
        /// Read by GatherRelationships and passed straight to the view model, so a change takes
        /// effect on the next gather only.
        /// </summary>
        public bool GetLatest { get; set; }
        public bool ReleasedBiased { get; set; }

        /// <summary>
        /// Always false, matching the empty relationship dictionaries returned below.
        /// </summary>
        public bool HasRelationshipInfo
        {
            get { return false; }
        }

        /// <summary>
        /// The getter always yields null and the setter discards its value, so anything a caller
        /// assigns here is lost.
        /// </summary>
        public List<FileVersion> InitialSelectedFiles
        {
            get { return null; }
            set { }
        }
        #endregion

        #region Methods

        public void GatherRelationships(RelationshipConfiguration relationshipConfiguration)
        {
            List<Connectivity.Explorer.Document.PluginOperationNode> opNodes;
            List<Connectivity.Explorer.Document.PluginOperationNode> filteredOpNodes;
            List<Connectivity.Explorer.Document.PluginOperationNode> projectFiles;

            // Revision support is read from the application capabilities on every call, so it
            // follows the capabilities at gather time. The three out lists come back as all nodes,
            // the filtered nodes indexed below, and the project files.
            m_iPackAndGoViewModel.GetDependents(GetLatest, ReleasedBiased, ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions"), relationshipConfiguration, out opNodes, out filteredOpNodes, out projectFiles);

            // Stored on the view model before indexing, so it holds the unfiltered set even though
            // only the filtered nodes reach the map.
            m_iPackAndGoViewModel.UnFilteredOpNodes = opNodes;
            m_iPackAndGoViewModel.ProjectFiles = projectFiles;
            IEnumerable<EntityInstance> fileInstances = Connectivity.Explorer.Document.GathererHelper.GetFileInstancesByPluginOperationNodes(filteredOpNodes);

            // Each gather replaces the previous result rather than adding to it.
            m_allGatheredFiles.Clear();
            foreach (EntityInstance fileInstance in fileInstances)
            {
                // Dictionary.Add needs each instance's entity to be a distinct FileVersion: a
                // duplicate, or an entity that is not a FileVersion and so casts to null, throws.
                m_allGatheredFiles.Add(fileInstance.Entity as FileVersion, fileInstance);
            }
        }

        public RelationshipOptions RelationshipOptions
        {
            get { return RelationshipOptions.None; }
        }

        public IDictionary<string, EntityRelationship> GetChildRelationships(FileVersion fileVersion)
        {
            return new Dictionary<string, EntityRelationship>();
        }

       
        public IDictionary<string, EntityRelationship> GetParentRelationships(FileVersion fileVersion)
        {
            return new Dictionary<string, EntityRelationship>();
        }
        #endregion
        #region IRelationshipEntityGatherer

        /// <summary>
        /// Builds a new IEntity-keyed dictionary from the current file map on every read; changes
        /// made to it do not reach m_allGatheredFiles.
        /// </summary>
        IDictionary<Connectivity.Request.Foundation.Currency.IEntity, EntityInstance> IEntityRelationshipGatherer.AllGatheredFiles
        {
            get
            {
                IDictionary<FileVersion, EntityInstance> fileInstance = AllGatheredFiles;
                Dictionary<Connectivity.Request.Foundation.Currency.IEntity, EntityInstance> projFileInstances = new Dictionary<Connectivity.Request.Foundation.Currency.IEntity, EntityInstance>();
                foreach (var fileVersion in fileInstance)
                {
                    projFileInstances[fileVersion.Key] = getEntityInstance(fileVersion.Value);
                }
                return projFileInstances;
            }
        }
        /// <summary>
        /// Makes a new instance over the same entity and copies the folder through the current
        /// connection, so the entity view never hands out the stored instances themselves.
        /// </summary>
        private EntityInstance getEntityInstance(EntityInstance fileInstance)
        {
            EntityInstance fileInstanceCopy = new EntityInstance(fileInstance.Entity);
            fileInstanceCopy.Folder(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, fileInstance.Folder());
            return fileInstanceCopy;
        }
        IDictionary<string, EntityRelationship> IEntityRelationshipGatherer.AllGatheredRelationships
        {
            get
            {
                var links = new Dictionary<string, EntityRelationship>();
                return links;
            }
        }
       

        IDictionary<Connectivity.Request.Foundation.Currency.IEntity, Dictionary<string, EntityRelationship>> IEntityRelationshipGatherer.AllParentRelationships
        {
            get
            {
                throw new NotImplementedException("PackAndGoRelationshipGatherer.AllParentRelationships");
            }
        }

        IDictionary<Connectivity.Request.Foundation.Currency.IEntity, Dictionary<string, EntityRelationship>> IEntityRelationshipGatherer.AllChildRelationships
        {
            get
            {
                throw new NotImplementedException("PackAndGoRelationshipGatherer.AllChildRelationships");
            }
        }
        #endregion

        public IEnumerable<Connectivity.Request.Foundation.Currency.IEntity> InitialSelectedEntities
        {
            get { return null; }
        }

        public IEnumerable<Connectivity.Request.Foundation.Currency.IEntity> InitialPregatheredEntities
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the live map, so edits by callers change what both views report until the next
        /// gather clears it.
        /// </summary>
        public IDictionary<FileVersion, EntityInstance> AllGatheredFiles
        {
            get { return m_allGatheredFiles; } 
        }


        public IDictionary<FileVersion, Dictionary<string, EntityRelationship>> AllParentRelationships
        {
            get
            {
                throw new NotImplementedException("PackAndGoRelationshipGatherer.AllParentRelationships");
            }
        }

        public IDictionary<FileVersion, Dictionary<string, EntityRelationship>> AllChildRelationships
        {
            get
            {
                throw new NotImplementedException("PackAndGoRelationshipGatherer.AllChildRelationships");
            }
        }

        public IDictionary<string, EntityRelationship> AllGatheredRelationships
        {
            get { return new Dictionary<string, EntityRelationship>(); }
        }

        /// <summary>
        /// The entity overloads mirror the file ones: a fresh empty dictionary per call, with no
        /// lookup.
        /// </summary>
        public IDictionary<string, EntityRelationship> GetChildRelationships(Connectivity.Request.Foundation.Currency.IEntity entity)
        {
            Dictionary<string, EntityRelationship> dic = new Dictionary<string, EntityRelationship>();
            return dic;
        }

        public IDictionary<string, EntityRelationship> GetParentRelationships(Connectivity.Request.Foundation.Currency.IEntity entity)
        {
            Dictionary<string, EntityRelationship> dic = new Dictionary<string, EntityRelationship>();
            return dic;
        }
    }

}
