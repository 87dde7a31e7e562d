/*
 * Represents one saved-search folder in the entity tree, with a display name, an optional parent
 * and the entities it currently shows. Its iteration id is worked out once at construction.
 * Equality and hashing use that id together with the name and LinkInfo. SearchEntityProvider reads
 * SearchedEntities and Parent from it when the tree is browsed.
 */
using System;
using System.Collections.Generic;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using System.ComponentModel;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Library;
using Connectivity.Explorer.Framework;
using ImageInfo = Connectivity.Request.Foundation.Currency.ImageInfo;

namespace Connectivity.Explorer.Document.Services
{
    [Browsable(false)]
    public class SearchFolderEntity : IEntity, ICloneable, IEntityImageProvider
    {
        private EntityClass _eclass = null;
        private IEntity _parent = null;
        private string _displayName = Resource.SavedSearchDisplayName;
        private long _id = 0; //this will be generated in the constructor based on the entity class and display name fields.

        public SearchFolderEntity(IEntity parent, string displayname)
        {
            this._parent = parent;
            this._displayName = displayname;
            this._eclass = ExplorerApp.Application.GetVdfConnection().ConfigurationManager.GetEntityClass(SearchEntityClassIds.SEARCHFOLDER);
            // The id is computed only here. Later changes through the EntityName setter leave it
            // as it was, so a renamed folder keeps the id of its original name.
            this._id = EntityIDGenerator.Generate(this._eclass, this._displayName);
        }

        public IEntity Parent
        {
            get { return _parent; }
        }

        #region IEntity Members

        /// <summary>
        /// Filled in by the code that runs the search. Null is allowed and browses as no children.
        /// </summary>
        public IEnumerable<IEntity> SearchedEntities { get; set; }

        public EntityClass EntityClass
        {
            get
            {
                // Covers the case where the constructor's lookup returned null because the class
                // was not yet registered. The lookup repeats on each access until it succeeds, but
                // the id already computed is not updated.
                if (_eclass == null)
                {
                    _eclass = ExplorerApp.Application.GetVdfConnection().ConfigurationManager.GetEntityClass(SearchEntityClassIds.SEARCHFOLDER);
                }
                return _eclass;
            }
        }

        public string EntityClassId
        {
            get { return SearchEntityClassIds.SEARCHFOLDER; }
        }

        public long EntityIterationId
        {
            get { return _id; }
        }

        public long EntityMasterId
        {
            get { return -1; }
        }

        public string EntityName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public bool IsCloaked
        {
            get { return false; }
        }

        public Link LinkInfo { get; set; }

        #endregion

        /// <summary>
        /// Two folders are equal only when type, id and name all match and their LinkInfo values
        /// are both null or equal to each other. A null LinkInfo never equals a set one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != this.GetType())
            {
                return false;
            }
            if (((SearchFolderEntity)obj).EntityIterationId != this.EntityIterationId
                 || ((SearchFolderEntity)obj).EntityName != this.EntityName)
            {
                return false;
            }
            if (this.LinkInfo == null && ((SearchFolderEntity)obj).LinkInfo != null ||
                this.LinkInfo != null && ((SearchFolderEntity)obj).LinkInfo == null)
            {
                return false;
            }
            return this.LinkInfo == null || ((SearchFolderEntity)obj).LinkInfo == null || (LinkInfo.Equals(((SearchFolderEntity)obj).LinkInfo));

        }

        /// <summary>
        /// The copy gets the current name and the same parent, so its id is worked out again from
        /// that name. LinkInfo and SearchedEntities are not carried over.
        /// </summary>
        public object Clone()
        {
            return new SearchFolderEntity(this._parent, this._displayName);
        }

        /// <summary>
        /// Hashes LinkInfo when it is set, otherwise the id. Equal folders always agree on whether
        /// LinkInfo is null, so they take the same branch and hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            if (LinkInfo == null)
            {
                return EntityIterationId.GetHashCode();
            }
            else
            {
                return LinkInfo.GetHashCode();
            }
        }

        public override string ToString()
        {
            return EntityName;
        }

        #region IEntityImageProvider Members

        const string SAVED_SEARCH_FOLDERS_TAG = "SavedSearchFolders";
        public ImageInfo GetImage(ShellIconSize size)
        {
            // Every folder uses the same tag at every size. The image is passed as a factory
            // rather than loaded here.
            return new ImageInfo(SAVED_SEARCH_FOLDERS_TAG, () =>
                {
                    return Framework.FrameworkImages.GetImage(FrameworkImages.ImageIds16.SaveSearchGroup);
                });
        }
        #endregion
    }
}
