/*
 * Shows a local path for each file version in a relationship grid by calling a delegate that
 * outside code supplies. The static UseDelegateForLocalPathColumnCreated event fires from the
 * constructor, so subscribers can set GetLocalPathForFileVersion on each new column. Grid change
 * events maintain a map from version Id to FileVersion. GetColumnValue looks a version up in that
 * map and asks the delegate for its path each time a cell is read.
 */
using System;
using System.Collections.Generic;

using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document;
using Connectivity.Services.Document;

using Autodesk.Connectivity.WebServices;

using Connectivity.Common.Vault;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Shared;
using Connectivity.Request.Document.Request;
using Connectivity.Services.Document.Common;
using Connectivity.Common;

namespace Connectivity.Explorer.Document
{
    public class UseDelegateForLocalPathColumn : LocalPathColumn
    {
        public static event EventHandler UseDelegateForLocalPathColumnCreated;
        public delegate String GetLocalPathForFileVersionDelegate(FileVersion version);

        // Delegate to call for getting the local path
        private GetLocalPathForFileVersionDelegate m_getLocalPathForFileVersionDelegate;
        /// <summary>
        /// May be null, in which case GetColumnValue shows an empty string; Dispose resets it to
        /// null.
        /// </summary>
        public GetLocalPathForFileVersionDelegate GetLocalPathForFileVersion
        {
            get { return m_getLocalPathForFileVersionDelegate; }
            set { m_getLocalPathForFileVersionDelegate = value; }
        }

        #region Private data members for the class

        /// <summary>
        /// Filled using the version Id but read and cleared using EntityIterationId, so these must
        /// match for a row to get a path.
        /// </summary>
        Dictionary<long, FileVersion> m_mapIterIdToFileVersion = new Dictionary<long, FileVersion>();

        #endregion Private data members for the class

        #region Constructor

        public UseDelegateForLocalPathColumn()
        {
            // Raised with this column as the sender and null event arguments, before SetParentGrid
            // can have attached the column to any grid.
            if (UseDelegateForLocalPathColumnCreated != null)
                UseDelegateForLocalPathColumnCreated(this, null);
        }

        public override void SetParentGrid(FileRelationshipGrid parentGrid)
        {
            base.SetParentGrid(parentGrid);
            if (parentGrid != null)
                parentGrid.EntityCollectionChanged += new FileRelationshipGrid.EntityCollectionChangedDelegate(parentGrid_FileCollectionChanged);
        }

        #endregion Constructor

        #region Disposal

        public override void Dispose()
        {
            GetLocalPathForFileVersion = null;
            if (this.m_relationshipGrid != null)
                this.m_relationshipGrid.EntityCollectionChanged -= new FileRelationshipGrid.EntityCollectionChangedDelegate(parentGrid_FileCollectionChanged);

            base.Dispose();
        }

        #endregion Disposal

        #region Get data for a file

        /// <summary>
        /// Removals are applied before additions, and the indexer assignment overwrites an existing
        /// entry for the same version Id instead of throwing.
        /// </summary>
        void parentGrid_FileCollectionChanged(object sender, FileRelationshipGrid.EntityCollectionChangedEventArgs args)
        {
            if (m_relationshipGrid == null || m_relationshipGrid.RelationshipGatherer == null)
                return;

            IEnumerable<EntityInstance> instances = GathererHelper.GetFileInstancesByFileVersionsFromGatherer(m_relationshipGrid.RelationshipGatherer, args.AddedEntities);

            if (args.RemovedEntities != null)
            {
                foreach (IEntity entity in args.RemovedEntities)
                {
                    if (m_mapIterIdToFileVersion.ContainsKey(entity.EntityIterationId))
                        m_mapIterIdToFileVersion.Remove(entity.EntityIterationId);
                }
            }

            if (instances != null)
            {
                foreach (EntityInstance instance in instances)
                {
                    FileVersion fileVersion = instance.Entity as FileVersion;
                    m_mapIterIdToFileVersion[fileVersion.Id] = fileVersion;
                }
            }
        }

        // Get data for a file
        public override Object GetColumnValue(IEntity entity)
        {
            if (entity == null || !m_mapIterIdToFileVersion.ContainsKey(entity.EntityIterationId))
                return String.Empty;

            FileVersion fileVersion = m_mapIterIdToFileVersion[entity.EntityIterationId];
            // The path is computed at read time, so a delegate set after the rows arrived still
            // takes effect.
            if (m_getLocalPathForFileVersionDelegate != null)
                return m_getLocalPathForFileVersionDelegate(fileVersion);
            else
                return String.Empty;
        }

        #endregion Get data for a file
    }
}
