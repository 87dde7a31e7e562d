/*
 * Shows, for each file version in a relationship grid, the checked-out spec of its file, read from
 * a per-version cache. Attaching to a grid subscribes to its EntityCollectionChanged event. Each
 * change removes cached entries for removed entities and stores File.CheckedOutSpec for the added
 * versions found through the grid's relationship gatherer. GetColumnValue reads only this cache,
 * and Dispose detaches the handler again.
 */
using System;
using System.Collections.Generic;

using Connectivity.Common.Vault;
using Connectivity.Explorer.Document;
using Connectivity.Services.Document.Common;
using Connectivity.Services.Document;

using Autodesk.Connectivity.WebServices;
using Connectivity.Services.Document.Context;

using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Shared;
using Connectivity.Request.Document.Request;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This class defines a grid column that displays the checked-out local path of each file.
    /// </summary>
    public class LocalPathIsCheckoutSpecFolderColumn : LocalPathColumn
    {
        /// <summary>
        /// Filled using the file version Id but read and cleared using EntityIterationId, so the
        /// two must match for a file to show a path.
        /// </summary>
        Dictionary<long, string> m_workingPaths = new Dictionary<long, string>();

        public LocalPathIsCheckoutSpecFolderColumn()
        {
        }

        public override void SetParentGrid(FileRelationshipGrid parentGrid)
        {
            base.SetParentGrid(parentGrid);

            if (parentGrid != null)
                parentGrid.EntityCollectionChanged += new FileRelationshipGrid.EntityCollectionChangedDelegate(parentGrid_FileCollectionChanged);
        }

        public override void Dispose()
        {
            // Removing a newly created delegate works because delegates for the same method and
            // target compare equal.
            if (this.m_relationshipGrid != null)
                this.m_relationshipGrid.EntityCollectionChanged -= new FileRelationshipGrid.EntityCollectionChangedDelegate(parentGrid_FileCollectionChanged);

            base.Dispose();
        }

        private void parentGrid_FileCollectionChanged(object sender, FileRelationshipGrid.EntityCollectionChangedEventArgs args)
        {
            if (m_relationshipGrid == null || m_relationshipGrid.RelationshipGatherer == null)
                return;

            // Instances for the added entities are looked up before removals are applied, and
            // additions are written afterwards, so an entity both removed and added keeps its new
            // entry.
            IEnumerable<EntityInstance> instances = GathererHelper.GetFileInstancesByFileVersionsFromGatherer(m_relationshipGrid.RelationshipGatherer, args.AddedEntities);

            if (args.RemovedEntities != null)
            {
                foreach (IEntity entity in args.RemovedEntities)
                {
                    if (m_workingPaths.ContainsKey(entity.EntityIterationId))
                        m_workingPaths.Remove(entity.EntityIterationId);
                }
            }

            if (instances != null)
            {
                foreach (EntityInstance instance in instances)
                {
                    FileVersion fileVersion = instance.Entity as FileVersion;
                    if (m_workingPaths.ContainsKey(fileVersion.Id))
                        m_workingPaths[fileVersion.Id] = fileVersion.File.CheckedOutSpec;
                    else
                        m_workingPaths.Add(fileVersion.Id, fileVersion.File.CheckedOutSpec);
                }
            }
        }

        // Get data for a file
        public override Object GetColumnValue(IEntity entity)
        {
            // Null entities and entities missing from the cache, including those added while no
            // gatherer was available, show an empty string.
            if (entity == null || !m_workingPaths.ContainsKey(entity.EntityIterationId))
                return String.Empty;

            return m_workingPaths[entity.EntityIterationId];
        }
    }
}
