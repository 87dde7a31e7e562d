/*
 * Checks in a selection of vault files in dependency order. EstablishOrderOfCheckIn wraps each
 * selected item with its child dependencies and numbers the items so that selected children come
 * before their parents. Checkin then walks that order. For each item it rebuilds the dependency
 * array, sends the local file only when its checksum differs from the vault's, and then deletes or
 * re-stamps the local copy. Public delegate fields let callers hook in before and after the whole
 * run, before and after each item, and for each dependency. The returned list of new versions
 * grows with each step and is also used to point later parents at children that were just checked
 * in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.FileSystem;
using Autodesk.DataManagement.Client.Framework.Vault.Library;
using Autodesk.DataManagement.Client.Framework.Currency;
using Connectivity.Application.VaultBase;
using ConnectionManager = Connectivity.Application.VaultBase.ConnectionManager;

namespace Connectivity.Explorer.Document
{
    public class CheckInWorkflow
    {
        /// <summary>
        /// Receives any exception thrown inside the ordering or item loop. If it is null the
        /// exception is swallowed, and the versions gathered before the failure are still returned.
        /// </summary>
        public delegate void CheckInErrorDelegate(Exception ex);
        public CheckInErrorDelegate CheckInErrorHandler;

        /// <summary>
        /// Called once with the sorted list before any item is processed. The loop then iterates
        /// that same list object, so any reordering or removal done here changes what gets checked
        /// in.
        /// </summary>
        public delegate void PreProcessCheckinOperationDelegate(List<ItemWithChildren> orderedItemWithChildren);
        public PreProcessCheckinOperationDelegate PreProcessCheckinOperationHandler;

        /// <summary>
        /// Returning true ends the whole remaining run, not just the current item, because Checkin
        /// leaves the loop with break.
        /// </summary>
        public delegate bool PreProcessCheckinStepDelegate(ItemWithChildren itemWithChildren);
        public PreProcessCheckinStepDelegate PreProcessCheckinStepHandler;

        /// <summary>
        /// May substitute a different dependency, or return null to drop it. A dropped dependency
        /// leaves a null slot at its index in the array sent with the check-in.
        /// </summary>
        public delegate Connectivity.Services.Document.FileVersion.Dependency ProcessCheckinGetFileVersionDependencyDelegate(Connectivity.Services.Document.FileVersion.Dependency fvd, ItemWithChildren itemWithChildren);
        public ProcessCheckinGetFileVersionDependencyDelegate ProcessCheckinGetFileVersionDependencyHandler;

        /// <summary>
        /// Called after each checked-in item. The new version it receives can be null if the file
        /// reported none.
        /// </summary>
        public delegate void PostProcessCheckinStepDelegate(ItemWithChildren itemWithChildren, Connectivity.Services.Document.FileVersion newFileVersion);
        public PostProcessCheckinStepDelegate PostProcessCheckinStepHandler;

        /// <summary>
        /// Runs once after the loop, including after an exception was caught, but not when the
        /// selection was null or empty.
        /// </summary>
        public delegate void PostProcessCheckinOperationDelegate();
        public PostProcessCheckinOperationDelegate PostProcessCheckinOperationHandler;

        /// <summary>
        /// EstablishOrderOfCheckIn calls this without a null check. If it is unset, the resulting
        /// exception is caught in Checkin and reported through CheckInErrorHandler, and nothing is
        /// checked in.
        /// </summary>
        public delegate List<Connectivity.Services.Document.FileVersion.Dependency> ProcessEstablishOrderOfCheckInGetChildDepencenciesDelegate(EnhancedHierarchyItem ehi);
        public ProcessEstablishOrderOfCheckInGetChildDepencenciesDelegate ProcessEstablishOrderOfCheckInGetChildDepencenciesHandler;

        /// <summary>
        /// The createRev argument is not passed on; everything else is forwarded unchanged.
        /// </summary>
        public List<Connectivity.Services.Document.FileVersion> Checkin(List<EnhancedHierarchyItem> selectedEnhancedHierarchyItems, string comment, bool keepCheckedOutState, bool deleteLocalCopyState, Boolean createRev, Boolean breakDwfLinks)
        {
            //createRev currently ignored in Vault perhaps in future Revision Creation will be used.
            return Checkin(selectedEnhancedHierarchyItems, comment, keepCheckedOutState, deleteLocalCopyState, breakDwfLinks);
        }
        public List<Connectivity.Services.Document.FileVersion> Checkin(List<EnhancedHierarchyItem> selectedEnhancedHierarchyItems, string comment, bool keepCheckedOutState, bool deleteLocalCopyState, Boolean breakDwfLinks)
        {

            List<Connectivity.Services.Document.FileVersion> fvls = new List<Connectivity.Services.Document.FileVersion>();

            // An empty or null selection returns at once, and no handler of any kind is invoked.
            if (selectedEnhancedHierarchyItems == null || selectedEnhancedHierarchyItems.Count == 0) return fvls;

            try
            {
                // go through the items.
                // we shall establish the order to commit fileversions in.
                List<ItemWithChildren> sortedItems = EstablishOrderOfCheckIn(selectedEnhancedHierarchyItems);

                FolderPathCache folderPathCache = new FolderPathCache();
                // PreProcessCheckinOperationDelegate
                if (PreProcessCheckinOperationHandler != null)
                    PreProcessCheckinOperationHandler(sortedItems);

                foreach (ItemWithChildren itemWithChildren in sortedItems)
                {
                    // PreProcessCheckinStepDelegate
                    bool skip = false;
                    if (PreProcessCheckinStepHandler != null)
                        skip = PreProcessCheckinStepHandler(itemWithChildren);
                    // The skip flag ends the run here, leaving the items already checked in as
                    // they are.
                    if (skip)
                        break;


                    // get the FileVersion dependency list.
                    EnhancedHierarchyItem enhancedHierarchyItem = itemWithChildren.m_ehi;

                    // Stays null when the item has no child dependencies, and is passed to the
                    // check-in request as null.
                    Connectivity.Services.Document.FileVersion.Dependency[] metaFileVersionDependency = null;
						
                    if (itemWithChildren.m_childDependencies != null && itemWithChildren.m_childDependencies.Count > 0)
                    {
                        metaFileVersionDependency = new Connectivity.Services.Document.FileVersion.Dependency[itemWithChildren.m_childDependencies.Count];

                        for (int i = 0; i < itemWithChildren.m_childDependencies.Count; i++)
                        {
                            Connectivity.Services.Document.FileVersion.Dependency origfvd = itemWithChildren.m_childDependencies[i];

                            // ProcessCheckinGetFileVersionDependencyDelegate
                            Connectivity.Services.Document.FileVersion.Dependency fvd = origfvd;
                            if (ProcessCheckinGetFileVersionDependencyHandler != null)
                                fvd = ProcessCheckinGetFileVersionDependencyHandler(fvd, itemWithChildren);
                            if (fvd != null)
                            {
                                // we are going to set the same parent for each dependency.
                                // we'll also make sure that we are setting the version of the
                                // child depending on whether or not we're updating them all.

                                // do we have an updated file version for the master id

                                Connectivity.Services.Document.FileVersion updatedFileVersion = null;
                                // handle updating checked out copies after they have been updated by a prior operation (ie Excel macros).
                                foreach (var xfvl in fvls)
                                {
                                    Connectivity.Services.Document.FileVersion cfv = xfvl;
                                    // Scans every version checked in earlier in this run. If
                                    // several share the child's master id, the last match in the
                                    // list wins.
                                    if (xfvl.MasterId == fvd.Child.MasterId)
                                    {
                                        // A child checked in with keepCheckedOutState is still
                                        // checked out. Its latest version is fetched again, so any
                                        // change made to it after its check-in is picked up.
                                        if (xfvl.File.CheckedOut)
                                            cfv = RequestWrapper.GetLatestFileVersionRequestWrapper(xfvl.File, true);

                                        updatedFileVersion = cfv;
                                    }
                                }
                                // When the child was not checked in during this run, the
                                // dependency keeps the child version originally recorded for it.
                                if (updatedFileVersion == null)
                                    updatedFileVersion = fvd.Child;
                                // end
                                metaFileVersionDependency[i] = new Connectivity.Services.Document.FileVersion.Dependency(enhancedHierarchyItem.FileVersion,
                                    updatedFileVersion, fvd.IsManulAdd, fvd.LinkType, fvd.RefId, fvd.PathChanged, fvd.ChildPath);
                            }
                        }
                    }

                    // file strings
                    if (System.IO.File.Exists(enhancedHierarchyItem.LocalPath) == false)
                    {
                        string errMsg = null;
                        if ((enhancedHierarchyItem.LocalPath == null) || (enhancedHierarchyItem.LocalPath.Length < 1))
                        {
                            errMsg = Resource.checkInFileNotFoundMessage2;
                        }
                        else
                        {
                            errMsg = string.Format(Resource.checkInFileNotFoundMessage, enhancedHierarchyItem.LocalPath);
                        }
                        System.Windows.Forms.DialogResult result = Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(errMsg, Resource.checkInErrorDlgTitle);
                        break;
                    }

                    // If the file content did not change don't send the local path
                    // e.g. Change user name or change life cycle state
                    long vaultFileChecksum = 0;
                    // Chooses which vault checksum to compare against. For example, if the item
                    // holds version 3 but the file's highest checked-in version is 5, the checksum
                    // of version 5 is fetched from the server. If the item holds version 5 or
                    // later, its own checksum is used.
                    if (enhancedHierarchyItem.File.MaxCheckedInVersionNumber <= enhancedHierarchyItem.FileVersion.VersionNumber)
                    {
                        vaultFileChecksum = enhancedHierarchyItem.FileVersion.Checksum;
                    }
                    else
                    {
                        Connectivity.Services.Document.FileVersion fv = enhancedHierarchyItem.File.GetFileVersion(ConnectionManager.Instance.Connection, enhancedHierarchyItem.File.MaxCheckedInVersionNumber);
                        vaultFileChecksum = fv.Checksum;
                    }


                    // An empty path tells the check-in request that the content is unchanged, so
                    // no file data is uploaded. This covers edits such as a name or lifecycle
                    // change.
                    string localCopyToSend = string.Empty;
                    FileIdentity fi = FileIdentityCacheService.Cache.GetFileIdentity(new FilePathAbsolute( enhancedHierarchyItem.LocalPath), /* refresh = */ false);
                    FileIdentity.Identity fd = fi.GetCorrectIdentity(/* refresh = */ false);
                    // The local identity comes from the cache without refreshing it. A stale
                    // cached checksum can therefore decide whether the file is uploaded.
                    if (fd.Checksum != vaultFileChecksum)
                    {
                        localCopyToSend = enhancedHierarchyItem.LocalPath;
                    }

                    // When no cached BOM data exists, the request is told to modify the BOM,
                    // through the flag computed as oldbomData == null.
                    Connectivity.Services.Document.BOMData oldbomData = enhancedHierarchyItem.FileVersion.GetCacheBOMData();
                    // do the check-in
                    RequestWrapper.CheckinFileVersionWithDependenciesRequestWrapper(
                        enhancedHierarchyItem.FileVersion.File,
                        enhancedHierarchyItem.ForceCheckinComment == string.Empty ? comment : enhancedHierarchyItem.ForceCheckinComment,
                        keepCheckedOutState,
                        localCopyToSend,
                        metaFileVersionDependency,
                        enhancedHierarchyItem.ForceCheckinName != string.Empty ? enhancedHierarchyItem.ForceCheckinName : (enhancedHierarchyItem.File.Name == enhancedHierarchyItem.CheckInName ? null : enhancedHierarchyItem.CheckInName),
                        oldbomData,
                        false,
                        oldbomData == null,//modifyBom flag to beset
                        breakDwfLinks
                    );

                    // The new version is read back from the file object after the request, not
                    // from a return value. A null result is not added to the list but is still
                    // passed to the local-file update and the step handler.
                    Connectivity.Services.Document.FileVersion newFileVersion = enhancedHierarchyItem.File.FileVersion;
                    if (newFileVersion != null)
                    {
                        fvls.Add(newFileVersion);
                    }

                    // update the local copy: delete it, or apply the vault file data and metadata to it.
                    System.IO.FileInfo localFileInfo = new System.IO.FileInfo(itemWithChildren.m_ehi.LocalPath);
                    // The local path is checked again here because it was only known to exist
                    // before the check-in request ran.
                    if (localFileInfo.Exists)
                    {
                        if (deleteLocalCopyState)
                        {
                            Connectivity.Common.FileSystemRequest.DeleteLocalFile(localFileInfo);
                        }
                        else
                        {
                            RequestWrapper.ApplyVaultFileDataTimeToLocalFileRequestWrapper(localFileInfo, newFileVersion);
                            // The local copy becomes read-only unless the file stays checked out,
                            // so it stays writable only while it may still be edited.
                            Autodesk.DataManagement.Client.Framework.Internal.FileSystemUtils.SetFileReadOnlyStatus(localFileInfo, !keepCheckedOutState);
                            int localFilecheckSum = Connectivity.Common.FileSystemRequest.CalcChecksum(localFileInfo.FullName);
                            // Records the vault checksum, cast to int, along with the vault dates
                            // and the freshly computed local checksum. Later comparisons can then
                            // tell whether the local copy still matches this version.
                            VaultLocalFileMetaData metadata = new VaultLocalFileMetaData((int)(newFileVersion.Checksum), newFileVersion.LastModDate, newFileVersion.CreateDate, localFilecheckSum);
                            Autodesk.DataManagement.Client.Framework.Vault.Internal.VaultLocalFileMetaDataUtils.WriteMetaData(metadata, new FilePathAbsolute( localFileInfo.FullName));

                        }
                    }


                    // PostProcessCheckinStepDelegate
                    if (PostProcessCheckinStepHandler != null)
                        PostProcessCheckinStepHandler(itemWithChildren, newFileVersion);
                }
            }
            catch (Exception exceptionError)
            {
                // Only exceptions are routed here. A step handler's skip or a missing file ends
                // the run without calling it.
                if (CheckInErrorHandler != null)
                    CheckInErrorHandler(exceptionError);
            }
            // PostProcessCheckinOperationDelegate
            if (PostProcessCheckinOperationHandler != null)
                PostProcessCheckinOperationHandler();
            // Holds one entry for each item whose check-in produced a version, in check-in order.
            return fvls;
        }


        /// <summary>
        /// Pairs a selected item with its child dependencies and its position in the check-in
        /// order.
        /// </summary>
        public class ItemWithChildren
        {
            public EnhancedHierarchyItem m_ehi;
            public List<Connectivity.Services.Document.FileVersion.Dependency> m_childDependencies;
            /// <summary>
            /// A value of -1 means the item has not been ordered yet. Ordered items get consecutive
            /// numbers starting at 0, each used once.
            /// </summary>
            public int m_addOrder = -1;
        }



        /// <summary>
        /// Builds wrappers in selection order and then assigns positions in repeated passes until a
        /// pass changes nothing. Any item still at -1 is appended at the end.
        /// </summary>
        public List<ItemWithChildren> EstablishOrderOfCheckIn(List<EnhancedHierarchyItem> selectedFiles)
        {
            // build objects that will carry the EnhancedHierarchyItems and 
            // some additional properties that we will need to track.
            List<ItemWithChildren> sortThese = new List<ItemWithChildren>();
            foreach (EnhancedHierarchyItem ehi in selectedFiles)
            {
                ItemWithChildren iwc = new ItemWithChildren();
                iwc.m_ehi = ehi;
                // The handler's list becomes the item's dependency list for both ordering and
                // check-in. A null or empty list makes the item a leaf.
                iwc.m_childDependencies = ProcessEstablishOrderOfCheckInGetChildDepencenciesHandler(ehi);
                sortThese.Add(iwc);
            }

            // sort the list using the procedure:
            // 1. go through the selection and look for any leaves.
            // 2. once you find a leaf, assign it the next addOrder.
            // 3. go through the selection again and look for any item whose children in the selection all have an addOrder.
            // 4. assign such an item the next addOrder and flag that a modification was made.
            // 5. repeat until we find no modifications.
            // 6. if some items are still missing addOrder numbers at this point, then
            //      it means we have a circular reference to resolve.  In this case, add the null addOrder value
            //      at the end of the list.

            int iOrder = 0;
            bool foundNoModifications = false;
            bool keepGoing = false;
            // Within one pass, items are visited in list order, so a parent can be numbered in the
            // same pass as a child listed before it. For example, with [A, B] where A depends on
            // B: the first pass skips A and gives B 0, and the second pass gives A 1.
            do
            {
                keepGoing = false;
                foreach (ItemWithChildren iwc in sortThese)
                {
                    if (iwc.m_addOrder == -1)
                    {
                        if (iwc.m_childDependencies == null || iwc.m_childDependencies.Count == 0)
                        {
                            // item is a leaf
                            iwc.m_addOrder = iOrder;
                            ++iOrder;
                            // Any assignment forces another pass, because it may unblock a parent
                            // seen earlier in this pass.
                            keepGoing = true;
                        }
                        else
                        {
                            bool isChildOfInterest = true;
                            foreach (Connectivity.Services.Document.FileVersion.Dependency fvd in iwc.m_childDependencies)
                            {
                                for (int i = 0; i < sortThese.Count; i++)
                                {
                                    ItemWithChildren iwc2 = sortThese[i];
                                    // Only children that are part of the selection can block a
                                    // parent. Children outside the selection are ignored here.
                                    if (iwc2.m_ehi.FileVersion.MasterId == fvd.Child.MasterId)
                                    {
                                        if (iwc2.m_addOrder == -1)
                                        {
                                            isChildOfInterest = false;
                                            break;
                                        }
                                    }
                                }
                                if (isChildOfInterest == false)
                                    break;
                            }

                            if (isChildOfInterest == true)
                            {
                                iwc.m_addOrder = iOrder;
                                ++iOrder;
                                keepGoing = true;
                            }
                        }
                    }
                }

                // A pass with no new assignments ends the loop. Every remaining -1 item then
                // depends, directly or through others, on something left unordered, such as a
                // cycle.
                if (keepGoing == false)
                    foundNoModifications = true;

            } while (foundNoModifications == false);

            // resort the list to be in the order we wish to add the files
            // and append any circular references to the end of the line.
            List<ItemWithChildren> sortedList = new List<ItemWithChildren>(sortThese.Count);
            // iOrder equals the number of ordered items. Scanning for each value from 0 to iOrder
            // - 1 places them by position, at a cost of n² comparisons.
            for (int i = 0; i < iOrder; i++)
            {
                foreach (ItemWithChildren iwc in sortThese)
                {
                    if (iwc.m_addOrder == i)
                    {
                        sortedList.Add(iwc);
                    }
                }
            }
            // circular references
            foreach (ItemWithChildren iwc in sortThese)
            {
                if (iwc.m_addOrder == -1)
                    sortedList.Add(iwc);
            }
            return sortedList;
        }
    }
}
