/*
 * Supplies browse operations for saved-search folder entities of the SEARCHFOLDER class. A
 * folder's children are whatever has been stored on its SearchedEntities property. Its parent is
 * the one given when the folder was constructed. The tree therefore reflects values set by other
 * code rather than a query made here. Every entity reports that it can be browsed, and copy design
 * returns null.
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
    public class SearchEntityProvider : Autodesk.DataManagement.Client.Framework.Vault.Interfaces.IEntityOperationProvider
    {
        #region IEntityOperationProvider Members

        public string[] SupportedEntityClasses
        {
            get { return new string[] { SearchEntityClassIds.SEARCHFOLDER }; }
        }

        /// <summary>
        /// Returns a new list on each call, so callers can change it without touching the folder.
        /// Entities that are not folders, and folders whose SearchedEntities is null, give an empty
        /// list rather than null.
        /// </summary>
        public IEnumerable<IEntity> GetBrowseChildren(Connection vltConn, IEntity entity, bool showHidden = false)
        {
            List<IEntity> coll = new List<IEntity>();
            SearchFolderEntity folder = entity as SearchFolderEntity;
            if (folder != null && folder.SearchedEntities != null)
            {
                coll.AddRange(folder.SearchedEntities);
            }
            return coll;
        }

        /// <summary>
        /// Answers true for any entity, including folders with no searched entities; those browse
        /// to an empty list.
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
        /// Entities other than SearchFolderEntity give null. A folder returns the parent passed to
        /// its constructor, which may itself be null.
        /// </summary>
        public IEntity GetParent(Connection vltConn, IEntity entity)
        {
            SearchFolderEntity folder = entity as SearchFolderEntity;
            if (folder == null)
            {
                return null;
            }
            return folder.Parent;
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
