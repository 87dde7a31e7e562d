/*
 * Represents a saved-search root node that holds a set of child entities and picks its icon from a
 * SearchFolderMasterEntityImage value. Children are added through AddChildSearchFolder or
 * AddChildSearchFolders and emptied with ClearSearchFolderCache. SearchMasterEntityProvider hands
 * this set out as the node's browse children. The id is computed once in the constructor. Equality
 * uses that id and LinkInfo but, unlike the folder entity, not the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class SearchFolderMasterEntity : IEntity, ICloneable, IEntityImageProvider, ISearchResultCache
    {
        private EntityClass _eclass = null;
        private string _displayName = Resource.MySavedSearchDisplayName;
        /// <summary>
        /// Created in the constructor, so it is not null afterwards. The set keeps out children
        /// that are equal by their own Equals and GetHashCode.
        /// </summary>
        private HashSet<IEntity> _searchFolders = null;
        private long _id = 0; //this will be generated in the constructor based on the entity class and display name fields.
        /// <summary>
        /// Chooses which icon GetImage returns, and is copied into clones.
        /// </summary>
        private SearchFolderMasterEntityImage _entityImage;
        public SearchFolderMasterEntity(string displayname, SearchFolderMasterEntityImage entImg = SearchFolderMasterEntityImage.Default)
        {
            _searchFolders = new HashSet<IEntity>();
            this._displayName = displayname;
            this._eclass = ExplorerApp.Application.GetVdfConnection().ConfigurationManager.GetEntityClass(SearchEntityClassIds.SEARCHMASTER);
            this._id = EntityIDGenerator.Generate(this._eclass, this._displayName);
            this._entityImage = entImg;
        }

        /// <summary>
        /// Exposes the live set, not a copy, so later adds and clears show up in anything still
        /// holding it.
        /// </summary>
        public IEnumerable<IEntity> SearchFolders
        {
            get { return _searchFolders; }
        }

        #region IEntity Members

        public EntityClass EntityClass
        {
            get
            {
                // Retries the lookup when the constructor ran before the class was registered. The
                // id is not recomputed.
                if (_eclass == null)
                {
                    _eclass = ExplorerApp.Application.GetVdfConnection().ConfigurationManager.GetEntityClass(SearchEntityClassIds.SEARCHMASTER);
                }
                return _eclass;
            }
        }

        public string EntityClassId
        {
            get { return SearchEntityClassIds.SEARCHMASTER; }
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

        #region ICloneable Members

        public object Clone()
        {
            // Keeps the name and icon choice, but the copy starts with no children and no
            // LinkInfo.
            return new SearchFolderMasterEntity(this._displayName, this._entityImage);
        }

        #endregion

        /// <summary>
        /// Two masters with the same id compare equal even if one is renamed afterwards, since the
        /// name is not checked. LinkInfo must be null on both or equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != this.GetType())
            {
                return false;
            }
            if (((SearchFolderMasterEntity)obj).EntityIterationId != this.EntityIterationId)
            {
                return false;
            }
            if (this.LinkInfo == null && ((SearchFolderMasterEntity)obj).LinkInfo != null ||
                this.LinkInfo != null && ((SearchFolderMasterEntity)obj).LinkInfo == null)
            {
                return false;
            }
            return this.LinkInfo == null || ((SearchFolderMasterEntity)obj).LinkInfo == null || ((this.LinkInfo).Equals(((SearchFolderMasterEntity)obj).LinkInfo));
        }

        public override int GetHashCode()
        {
            // Hashes LinkInfo when set, otherwise the id, matching the branches Equals uses.
            if (this.LinkInfo == null)
            {
                return EntityIterationId.GetHashCode();
            }
            else
            {
                return this.LinkInfo.GetHashCode();
            }
        }
        #region IEntityImageProvider Members
        const string MASTER_SAVED_SEARCH_FOLDERS_TAG = "MySavedSearchDisplayName";
        public ImageInfo GetImage(ShellIconSize size)
        {
            Func<System.Drawing.Image> imgFactory;
            // AssociatedDrawing selects the associated-drawing icon. Default and any other value
            // fall back to the master icon. Both share one tag.
            switch (this._entityImage)
            {
                case SearchFolderMasterEntityImage.AssociatedDrawing:
                    imgFactory = () =>
                    {
                        return Explorer.Document.DocImages.GetImage(Explorer.Document.DocImages.ImageIds16.AssociatedDrawingFile);
                    };
                    break;
                case SearchFolderMasterEntityImage.Default:
                default:
                    imgFactory = () =>
                    {
                        return Explorer.Document.DocImages.GetImage(Explorer.Document.DocImages.ImageIds16.SearchMasterEntity);
                    };
                    break;
            }
            return new ImageInfo(MASTER_SAVED_SEARCH_FOLDERS_TAG, imgFactory);
        }
        
        #endregion
        public override string ToString()
        {
            return _displayName;
        }

        /// <summary>
        /// Adding an entity the set already holds leaves it unchanged. For a SearchFolderEntity
        /// without LinkInfo, "already holds" means one with the same id and name.
        /// </summary>
        public void AddChildSearchFolder(IEntity searchFolderEntity)
        {
            if (!this._searchFolders.Contains(searchFolderEntity))
            {
                this._searchFolders.Add(searchFolderEntity);
            }
        }

        /// <summary>
        /// Applies the same rule to each item. The list itself must not be null, and duplicates
        /// within it end up in the set once.
        /// </summary>
        public void AddChildSearchFolders(List<IEntity> searchFolders)
        {
            foreach (var sf in searchFolders)
            {
                if (!this._searchFolders.Contains(sf))
                {
                    this._searchFolders.Add(sf);
                }
            }
        }

        /// <summary>
        /// Removes only the children; the name, id and LinkInfo stay.
        /// </summary>
        public void ClearSearchFolderCache()
        {
            if (this._searchFolders != null)
            {
                this._searchFolders.Clear();
            }
        }


    }
}
