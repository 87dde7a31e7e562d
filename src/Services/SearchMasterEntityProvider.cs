/*
 * Supplies browse operations for the SEARCHMASTER class, the root of the saved-search tree.
 * Browsing a SearchFolderMasterEntity yields its SearchFolders set. The master is treated as a
 * top-level node with no parent. Copy design and selectable revisions return null.
 */
using System;
using System.Collections.Generic;
using Connectivity.Application.VaultBase;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Interfaces;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.PersistentId;
using System.ComponentModel;
using Connectivity.Common.Vault;
using Connectivity.Common;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document.Services
{
    [Browsable(false)]
    public class SearchMasterEntityProvider : Autodesk.DataManagement.Client.Framework.Vault.Interfaces.IEntityOperationProvider
    {
        #region IEntityOperationProvider Members

        public string[] SupportedEntityClasses
        {
            get { return new string[] { SearchEntityClassIds.SEARCHMASTER }; }
        }

        /// <summary>
        /// Returns the master's own set, not a copy. Any other entity gives null, unlike the folder
        /// provider, which returns an empty list.
        /// </summary>
        public IEnumerable<IEntity> GetBrowseChildren(Connection vltConn, IEntity entity, bool showHidden = false)
        {
            SearchFolderMasterEntity root = entity as SearchFolderMasterEntity;
            if (root != null)
            {
                return root.SearchFolders;
            }
            return null;
        }

        /// <summary>
        /// True for every entity, so a master with no folders still shows as expandable and browses
        /// to an empty set.
        /// </summary>
        public bool CanBrowseChildren(Connection vltConn, IEntity entity)
        {
            return true;
        }

        IDictionary<Link, IEntity> IEntityOperationProvider.ConvertLinksToEntities(Connection vltConn, IEnumerable<Link> links)
        {
            return null;
        }

        /// <summary>
        /// Always null, because masters sit at the top of the saved-search tree.
        /// </summary>
        public IEntity GetParent(Connection vltConn, IEntity entity)
        {
            return null;
        }

        public IEnumerable<EntityRevision> GetSelectableRevisions(Connection vltConn, IEntity entity)
        {
            return null;
        }

        public bool CanDownloadOrCheckoutEntities(Connection vltConn, IEnumerable<IEntity> entities)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<FileIteration> GetInitialFilesToDownloadOrCheckout(Connection vltConn, IEnumerable<IEntity> entities, bool getLatest, bool includeHiddenFiles, out bool filesLostFromDataSource)
        {
            throw new NotImplementedException();
        }

        public IDictionary<PersistableIdEntInfo, IEntity> ConvertEntInfosToEntities(Connection vltConn, IEnumerable<PersistableIdEntInfo> entInfos)
        {
            throw new NotImplementedException();
        }

        public ICopyDesignEntityOperationProvider CopyDesign
        {
            get { return null; }
        }

        #endregion
    }
}
