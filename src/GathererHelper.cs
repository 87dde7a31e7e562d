/*
 * Converts the files collected by an entity relationship gatherer into EnhancedHierarchyItem
 * lists, and converts such items, or plugin operation nodes, back into EntityInstance lists with a
 * parent folder resolved for each. The forward direction reads the gatherer's AllGatheredFiles
 * map. Each instance that has a folder becomes an item whose path joins that folder and the file.
 * The reverse direction keeps one instance per equal entity and picks its folder by matching a
 * virtual path against the file's parent folders through ConnectionManager.Instance.Connection.
 * The operation-node variant first fills the parent-folder cache with one bulk request, so the
 * per-node lookups after it read cached data.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Connectivity.Request.Document;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Vault;
using Connectivity.Services.Document;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Application.VaultBase;
using Connectivity.Request.Runtime;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Services.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A class containing reusable/utility logic for obtaining
    /// information from <see cref="IEntityRelationshipGatherer"/>.
    /// </summary>
    public class GathererHelper
    {
        /// <summary>
        /// Builds items for every gathered file, drops the cloaked ones, then returns the root
        /// virtual path that the remaining items share.
        /// </summary>
        public static string GetVirtualRootFromGatherer(IEntityRelationshipGatherer gatherer)
        {
            IEnumerable<EntityInstance> allUniqueEntityInstancesFromChild = gatherer.AllGatheredFiles.Values;

            List<EnhancedHierarchyItem> allEnhancedHierarchyItems = GetEnhanceHirarchyItemsByFileInstances(allUniqueEntityInstancesFromChild);

            if (allEnhancedHierarchyItems == null)
            {
                return string.Empty;
            }

            EnhancedHierarchyItem.RemoveCloakedFilesFromList(ref allEnhancedHierarchyItems); // remove all items that have cloaked = true.

            return EnhancedHierarchyItem.GetRootVirtualPath(allEnhancedHierarchyItems);
        }

        /// <summary>
        /// Returns instances only for entities that are keys in the gatherer's map, in the order of
        /// the input. Entities that are not found are skipped without error, and an entity given
        /// twice yields its instance twice.
        /// </summary>
        public static List<EntityInstance> GetFileInstancesByFileVersionsFromGatherer(IEntityRelationshipGatherer gatherer, IEnumerable<IEntity> entities)
        {
            IDictionary<IEntity, EntityInstance> allUniqueEntityInstancesFromChild = gatherer.AllGatheredFiles;
            List<EntityInstance> matchedFileInstances = new List<EntityInstance>();

            foreach (IEntity entity in entities)
            {
                if (allUniqueEntityInstancesFromChild.ContainsKey(entity))
                {
                    matchedFileInstances.Add(allUniqueEntityInstancesFromChild[entity]);
                }
            }
            return matchedFileInstances;
        }

        public static List<EnhancedHierarchyItem> GetAllEnhanceHirarchyItemsFromGatherer(IEntityRelationshipGatherer gatherer)
        {
            IEnumerable<EntityInstance> allEntityInstances = gatherer.AllGatheredFiles.Values;
            return GetEnhanceHirarchyItemsByFileInstances(allEntityInstances);
        }

        /// <summary>
        /// Narrows the gatherer's files to the given entities and then converts only those, so
        /// unmatched entities produce no item.
        /// </summary>
        public static List<EnhancedHierarchyItem> GetEnhanceHirarchyItemsByFileVersionsFromGatherer(IEntityRelationshipGatherer gatherer, IEnumerable<IEntity> entities)
        {
            IEnumerable<EntityInstance> matchedFileInstances = GetFileInstancesByFileVersionsFromGatherer(gatherer, entities);
            return GetEnhanceHirarchyItemsByFileInstances(matchedFileInstances);
        }

        /// <summary>
        /// Every instance must wrap a FileVersion, because the result of the cast is dereferenced
        /// without a null check. Instances with no folder are skipped, so the result can be shorter
        /// than the input, and a null input gives an empty list.
        /// </summary>
        public static List<EnhancedHierarchyItem> GetEnhanceHirarchyItemsByFileInstances(IEnumerable<EntityInstance> originalFileInstances)
        {
            List<EnhancedHierarchyItem> newEnhancedItems = new List<EnhancedHierarchyItem>();

            if (originalFileInstances == null)
            {
                return newEnhancedItems;
            }

            foreach (EntityInstance fileInst in originalFileInstances)
            {
                if (fileInst.Folder() != null)
                {
                    Folder parentFolder = fileInst.Folder();
                    FileVersion fileVersion = (fileInst.Entity as FileVersion);
                    string path = FolderUtils.Combine(parentFolder, fileVersion.File);
                    EnhancedHierarchyItem newItem = new EnhancedHierarchyItem(path, fileVersion);
                    // LocalPath comes from the file's checked-out spec, not from the virtual path
                    // built above.
                    newItem.LocalPath = newItem.File.CheckedOutSpec;

                    newEnhancedItems.Add(newItem);
                }
            }

            return newEnhancedItems;
        }

        /// <summary>
        /// Items whose file versions compare equal collapse into one instance. For a non-cloaked
        /// file, each later item can replace the folder, so the last item with a matching path
        /// decides it.
        /// </summary>
        public static List<EntityInstance> GetFileInstancesByEnhancedHierarchyItems(IEnumerable<EnhancedHierarchyItem> originalEnhancedItems)
        {
            List<EntityInstance> newFileInstances = new List<EntityInstance>();
            if (originalEnhancedItems == null)
            {
                return newFileInstances;
            }

            foreach (EnhancedHierarchyItem item in originalEnhancedItems)
            {
                var fileInst = new EntityInstance((IEntity)item.FileVersion);
                if (!newFileInstances.Contains(fileInst))
                {
                    // A cloaked file skips the path match and always takes the first of its parent
                    // folders.
                    if ((fileInst.Entity as FileVersion).File.Cloaked)
                    {
                        fileInst.Folder(ConnectionManager.Instance.Connection, item.File.ParentFolders(ConnectionManager.Instance.Connection)[0]);
                    }
                    else
                    {
                        Folder parentFolder = GetFolderFromPath((fileInst.Entity as FileVersion).File.ParentFolders(ConnectionManager.Instance.Connection),
                                                                item.VirtualPath,
                                                                item.Name);
                        // If no parent folder's full name matches the item's path, the instance
                        // stays without a folder but is still added.
                        if (parentFolder != null)
                        {
                            fileInst.Folder(ConnectionManager.Instance.Connection, parentFolder);
                        }
                    }
                    newFileInstances.Add(fileInst);
                }
                else if (!((fileInst.Entity as FileVersion).File.Cloaked))
                {
                    Folder parentFolder = GetFolderFromPath((fileInst.Entity as FileVersion).File.ParentFolders(ConnectionManager.Instance.Connection),
                                                            item.VirtualPath,
                                                            item.Name);
                    // The freshly built instance is swapped for the equal one already in the list,
                    // so the folder change lands on the instance that is returned.
                    int itemIndex = newFileInstances.IndexOf(fileInst);
                    fileInst = newFileInstances[itemIndex];

                    if (parentFolder != null)
                    {
                        fileInst.Folder(ConnectionManager.Instance.Connection, parentFolder);
                    }
                }
            }

            return newFileInstances;
        }

        /// <summary>
        /// Gets the file intances by operation node list.
        /// 
        /// This method makes a bulk request for the parent folders of all files
        /// whose parent folders are not cached yet.
        /// </summary>
        /// <param name="originalOpNodes">The original op nodes.</param>
        /// <returns>A list of file instances corresponding to the given list of operation nodes.</returns>
        public static List<EntityInstance> GetFileInstancesByPluginOperationNodes(IEnumerable<PluginOperationNode> originalOpNodes)
        {
            List<EntityInstance> newFileInstances = new List<EntityInstance>();
            if (originalOpNodes == null)
            {
                return newFileInstances;
            }

            // The set means a file shared by several nodes is requested only once. Files that
            // already have cached parent folders are left out of the request.
            HashSet<File> filesToRequest = new HashSet<File>();

            foreach (PluginOperationNode opNode in originalOpNodes)
            {
                // Determine the files that actually need to be requested.
                if (!opNode.FileVersion.File.HasCachedParentFolders)
                {
                    filesToRequest.Add(opNode.FileVersion.File);
                }
            }

            List<File> allFilesToRequest = new List<File>(filesToRequest);
            // The bulk result is read by position: entry i holds the parent folders of
            // allFilesToRequest[i].
            List<List<Folder>> parentFolderBulkRequest = RequestWrapper.GetParentFoldersByFilesRequestWrapper(allFilesToRequest);

            // The set's count equals the list's length because the list was copied straight from
            // the set.
            for (int i = 0; i < filesToRequest.Count; i++)
            {
                File file = allFilesToRequest[i];
                List<Folder> parentFolders = parentFolderBulkRequest[i];
                // Storing the fetched folders on each file is what lets the ParentFolders calls in
                // the next loop be answered from the cache.
                file.ParentFolders(ConnectionManager.Instance.Connection, parentFolders.ToArray());
            }

            // Same resolution as for enhanced hierarchy items, except that the path to match is
            // the node's virtual path plus the file version name.
            foreach (PluginOperationNode opNode in originalOpNodes)
            {
                var fileInst = new EntityInstance(opNode.FileVersion);

                if (!newFileInstances.Contains(fileInst))
                {
                    if ((fileInst.Entity as FileVersion).File.Cloaked)
                    {
                        fileInst.Folder(
                            ConnectionManager.Instance.Connection,
                            opNode.FileVersion.File.ParentFolders(ConnectionManager.Instance.Connection)[0]);
                    }
                    else
                    {
                        Folder parentFolder =
                            GetFolderFromPath(
                                (fileInst.Entity as FileVersion).File.ParentFolders(ConnectionManager.Instance.Connection),
                                opNode.VirtualPathPlusFileVersionName,
                                opNode.FileVersion.Name);

                        if (parentFolder != null)
                        {
                            fileInst.Folder(ConnectionManager.Instance.Connection, parentFolder);
                        }
                    }

                    newFileInstances.Add(fileInst);
                }
                else if (!((fileInst.Entity as FileVersion).File.Cloaked))
                {
                    Folder parentFolder =
                            GetFolderFromPath(
                                (fileInst.Entity as FileVersion).File.ParentFolders(ConnectionManager.Instance.Connection),
                                opNode.VirtualPathPlusFileVersionName,
                                opNode.FileVersion.Name);
                    int itemIndex = newFileInstances.IndexOf(fileInst);
                    fileInst = newFileInstances[itemIndex];

                    if (parentFolder != null)
                    {
                        fileInst.Folder(ConnectionManager.Instance.Connection, parentFolder);
                    }
                }
            }

            return newFileInstances;
        }

        /// <summary>
        /// Takes the text before the last case-insensitive occurrence of the file name and drops
        /// one more character, the separator, to get the folder name. For example,
        /// "$/Designs/Part.ipt" with "Part.ipt" finds index 10 and yields "$/Designs". That name is
        /// compared case-insensitively against each folder's FullName.
        /// </summary>
        private static Folder GetFolderFromPath(Folder[] folders, string path, string fileName)
        {
            int fileNameLastIndex = path.LastIndexOf(fileName, StringComparison.OrdinalIgnoreCase);
            string folderName = string.Empty;
            // When the file name is not in the path, folderName stays empty, so only a folder
            // whose FullName is empty could match.
            if (fileNameLastIndex != -1)
                folderName = path.Substring(0, (fileNameLastIndex - 1));

            foreach (Folder folder in folders)
            {
                if (string.Compare(folderName, folder.FullName, true) == 0)
                {
                    return folder;
                }
            }

            // Returns the first matching folder, or null when none matches.
            return null;
        }
    }
}
