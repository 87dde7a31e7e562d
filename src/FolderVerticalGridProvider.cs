/*
 * Serves the vertical property grid for DocFolder objects. It wraps folders in bound objects,
 * groups a multi-selection into wildcard entries per category, routes edits to
 * EditPropertiesCommand, and bulk loads property values. Whether editing is offered depends on an
 * IEditPropertiesProvider registered under "FLDR" in the same service registry. That provider is
 * looked up again on each access, so registering it later still takes effect. Compliance failures
 * are fetched only when a single folder is shown.
 */
using System.Collections.Generic;
using System.Linq;

using Connectivity.Common;
using Connectivity.Explorer.Document.Dialogs;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Provides services for the <see cref="VerticalGridControl"/> to support displaying and editing 
    /// <see cref="Folder"/> properties.
    /// </summary>
    public class FolderVerticalGridProvider : IVerticalGridProvider
    {
        #region Public Methods

        /// <summary>
        /// Adds a new instance to the common service registry keyed by the DocFolder type.
        /// </summary>
        public static void Register()
        {
            FolderVerticalGridProvider docProvider = new FolderVerticalGridProvider();
            CommonApp.Instance.Services.Add<IVerticalGridProvider, System.Type>(docProvider, typeof(DocFolder));
        }

        #endregion

        /// <summary>
        /// Not cached; null when no "FLDR" provider is registered, which turns off both editing
        /// checks below.
        /// </summary>
        private IEditPropertiesProvider EditPropertiesProvider
        {
            get
            {
                return CommonApp.Instance.Services.Get<IEditPropertiesProvider, string>("FLDR");
            }
        }

        #region IVerticalGridProvider Members

        /// <summary>
        /// Objects that are not DocFolder get null instead of a bound object.
        /// </summary>
        public VerticalGridBoundObject GetBoundObject(object explorerObject)
        {
            if (explorerObject is DocFolder)
            {
                DocFolder folder = explorerObject as DocFolder;

                return new FolderVerticalGridBoundObject(folder);
            }
            return null;
        }

        /// <summary>
        /// Groups folders by category name, skipping any without a cached parent or category info.
        /// For example, two folders in category A and one in B give two entries, with counts 2 and
        /// 1, each carrying its bound objects.
        /// </summary>
        public IList<WildcardListItem> GetWildcards(IList<VerticalGridBoundObject> boundObjects)
        {
            List<WildcardListItem> wildcards = new List<WildcardListItem>();
            Dictionary<string, List<VerticalGridBoundObject>> folders = new Dictionary<string, List<VerticalGridBoundObject>>();
            foreach (VerticalGridBoundObject boundObj in boundObjects)
            {
                if (boundObj is FolderVerticalGridBoundObject)
                {
                    FolderVerticalGridBoundObject fgroup = boundObj as FolderVerticalGridBoundObject;
                    if (fgroup.Folder.CachedParentFolder != null && fgroup.Folder.CategoryInfo != null)
                    {
                        List<VerticalGridBoundObject> folderList;
                        if (folders.ContainsKey(fgroup.Folder.CategoryInfo.CategoryName))
                        {
                            folderList = folders[fgroup.Folder.CategoryInfo.CategoryName];
                        }
                        else
                        {
                            folderList = new List<VerticalGridBoundObject>();
                            folders[fgroup.Folder.CategoryInfo.CategoryName] = folderList;
                        }

                        folderList.Add(boundObj);
                    }
                }
            }

            if (folders.Count >= 1)
            {
                foreach (KeyValuePair<string, List<VerticalGridBoundObject>> pair in folders)
                {
                    wildcards.Add(new WildcardListItem(string.Format(Resource.MultipleFoldersSelectedForPropertyControl,
                                                                    pair.Key, pair.Value.Count), pair.Value));
                }
            }

            return wildcards;
        }

        /// <summary>
        /// Refused when any selected object is the vault root. The null-conditional chain treats
        /// non-folder objects and missing folders as not root.
        /// </summary>
        public bool CanEditProperties(IList<VerticalGridBoundObject> boundObjects)
        {
            return (EditPropertiesProvider != null) &&
                    !boundObjects.Any(obj => (obj.BoundObject as DocFolder)?.Folder?.IsVaultRoot == true);
        }

        public bool SupportsSelectedPropertyEditing
        {
            get
            {
                return EditPropertiesProvider != null;
            }
        }

        public bool SupportsHeterogeneousEdits
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Non-folder bound objects are dropped silently, so the command receives only DocFolder
        /// items plus the requested properties.
        /// </summary>
        public void EditProperties(IList<VerticalGridBoundObject> boundObjects, List<Connectivity.Request.Foundation.Currency.PropertyDefinition> specificProperties)
        {
            IList<IExplorerObject> objects = new List<IExplorerObject>();
            foreach (VerticalGridBoundObject boundObj in boundObjects)
            {
                if (boundObj.BoundObject is DocFolder)
                {
                    objects.Add((DocFolder)boundObj.BoundObject);
                }
            }
            EditPropertiesCommand command = new EditPropertiesCommand(objects, specificProperties);
            command.Execute();
        }

        /// <summary>
        /// Property values load in batches of maxObjectsPerRequest under the "FLDR" entity class.
        /// Compliance failures are requested only for exactly one folder, so a multi-selection gets
        /// no failure data.
        /// </summary>
        public void BulkLoadPropertyValues(IList<VerticalGridBoundObject> boundObjects, List<string> propertiesToIgnore, int maxObjectsPerRequest)
        {
            VerticalGridLoadingUtilities.BulkLoadPropertyValues("FLDR", GetEntityFromObjectFunc, boundObjects, propertiesToIgnore, maxObjectsPerRequest);
            if (boundObjects.Count == 1)
            {
                FolderVerticalGridBoundObject folderObject = boundObjects[0] as FolderVerticalGridBoundObject;
                if (folderObject != null)
                {
                    Dictionary<Connectivity.Request.Foundation.Currency.PropertyDefinition, ComplianceFailures> failures = FoundationRequestWrapper.GetPropertyComplianceFailures(folderObject.Folder);
                    boundObjects[0].Failures = failures;
                }
            }
        }

        /// <summary>
        /// Maps a bound object to its Folder entity for the bulk loader, or null for any other
        /// bound object type.
        /// </summary>
        private IEntity GetEntityFromObjectFunc(VerticalGridBoundObject boundObject)
        {
            FolderVerticalGridBoundObject folderObject = boundObject as FolderVerticalGridBoundObject;
            if (folderObject != null)
            {
                return folderObject.Folder;
            }
            return null;
        }
        #endregion
    }
}
