/*
 * Shows each file's vault folder path in a read-only "VaultFolder" column. The column subscribes
 * to its grid's EntityCollectionChanged event when attached and unsubscribes on Dispose. Each
 * change drops removed entities from the m_virtualPaths cache. For every added version found
 * through the relationship gatherer, it stores the path built from the instance's folder and its
 * file; GetColumnValue reads only this cache.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document;
using Connectivity.Common.Vault;
using static Connectivity.Services.Document.Folders;

using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Shared;
using Connectivity.Request.Document.Request;
using Connectivity.Services.Document.Common;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    // displays virtual paths of files
    // similar to check column, it cannot be enabled, but is displayed
    public class VirtualFolderColumn : RelationshipGridColumn
    {
        /// <summary>
        /// Written using the file version Id but read and removed using EntityIterationId.
        /// </summary>
        Dictionary<long, string> m_virtualPaths = new Dictionary<long, string>();

        public VirtualFolderColumn()
            : base("VaultFolder")
        {
            /* default settings for column */
            this.m_caption = Resource.virtualColumnCaption;
            this.m_width = 130;
            this.m_minWidth = 50;
            this.m_dataType = typeof(string);
        }

        #region Disposal of the column

        public override void Dispose()
        {
            // Removing by method group matches the handler that SetParentGrid added.
            if (this.m_relationshipGrid != null)
                this.m_relationshipGrid.EntityCollectionChanged -= this.parentGrid_FileCollectionChanged;

            base.Dispose();
        }

        #endregion Disposal of the column

        #region Tell the column it's been added to a grid and prepare it.

        public override void SetParentGrid(FileRelationshipGrid parentGrid)
        {
            base.SetParentGrid(parentGrid);
            if (parentGrid != null)
                parentGrid.EntityCollectionChanged += this.parentGrid_FileCollectionChanged;
        }

        #endregion Tell the column it's been added to a grid and prepare it.

        #region Indicate pass-thru functions

        public override object GetColumnValue(IEntity entity)
        {
            // Null entities and entities missing from the cache show an empty string.
            if (entity == null || !m_virtualPaths.ContainsKey(entity.EntityIterationId))
                return String.Empty;

            return m_virtualPaths[entity.EntityIterationId];
        }

        // Indicates if the column is editable for this file
        public override bool IsColumnEditable(IEntity entity)
        {
            return false;
        }

        public override bool IsColumnValueChanged(IEntity entity, Object currentUiValue)
        {
            return false;
        }

        #endregion Indicate pass-thru functions

        #region Function to update the data for the file list

        private void parentGrid_FileCollectionChanged(object sender, FileRelationshipGrid.EntityCollectionChangedEventArgs args)
        {
            // With no grid or gatherer nothing is updated, so entities added at that moment stay
            // missing and display empty.
            if (m_relationshipGrid == null || m_relationshipGrid.RelationshipGatherer == null)
                return;

            IEnumerable<EntityInstance> instances = GathererHelper.GetFileInstancesByFileVersionsFromGatherer(m_relationshipGrid.RelationshipGatherer, args.AddedEntities);

            if (args.RemovedEntities != null)
            {
                foreach (IEntity entity in args.RemovedEntities)
                {
                    if (m_virtualPaths.ContainsKey(entity.EntityIterationId))
                        m_virtualPaths.Remove(entity.EntityIterationId);
                }
            }

            if (instances != null)
            {
                // Each instance gets its own path string; when several instances share one version
                // Id, the one handled last decides what is stored.
                foreach (EntityInstance instance in instances)
                {
                    string splitterString = "; ";
                    StringBuilder virtualPath = new StringBuilder();

                    // The folder is taken from the instance, and FolderUtils.Combine joins it with
                    // the instance's file to give the displayed path.
                    Folder vltFolder = instance.Folder();

                    if (virtualPath.ToString() != string.Empty)
                        virtualPath.Append(splitterString);

                    FileVersion fileVersion = instance.Entity as FileVersion;
                    string path = FolderUtils.Combine(vltFolder, fileVersion.File);

                    virtualPath.Append(path);

                    // Existing entries are overwritten instead of added again, so repeated
                    // additions keep one path per version.
                    if (m_virtualPaths.ContainsKey(fileVersion.Id))
                        m_virtualPaths[fileVersion.Id] = virtualPath.ToString();
                    else
                        m_virtualPaths.Add(fileVersion.Id, virtualPath.ToString());
                }
            }
        } // end of file_collection_changed

        #endregion Function to update the data for the file list
    } // class virtualFolderColumn
}
