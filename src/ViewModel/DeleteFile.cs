/*
 * Prepares and carries out the deletion of a set of vault files. PruneFiles collects the selected
 * files into a dictionary keyed by master id, with one entry per file. It then pulls in the files'
 * design-visualization attachments, remembers the parent of each attachment, and builds the
 * file-to-dependency map that ReorderFileArrayList later reads through the check-in ordering
 * callback. GetRestrictions asks the service for delete restrictions, and DeleteCurrentFile or
 * DeleteFiles then issue the deletes and record each success at the front of the shared
 * DeleteFilesData list. PruneFiles must therefore run on an instance before ReorderFileArrayList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;

using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

using File = Connectivity.Services.Document.File;
using Folder = Connectivity.Services.Document.Folder;
using FileVersion = Connectivity.Services.Document.FileVersion;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class DeleteFile
    {
        #region Private variables

        /// <summary>
        /// Holds the selected files plus their attachments, keyed by master id, so a file reached
        /// through several selections appears only once.
        /// </summary>
        private FileDictionary m_prunedFileDictionary = new FileDictionary();
        /// <summary>
        /// Maps an attachment's master id to the selected file it was found for; only attachments
        /// that were not already in the pruned set get an entry.
        /// </summary>
        private Dictionary<long, File> m_designVisualizationParent = new Dictionary<long, File>();
        /// <summary>
        /// Stays null until PruneFiles sets it at its end; the reorder callback reads it.
        /// </summary>
        private Dictionary<File, List<FileVersion.Dependency>> m_fileToAssociations;

        #endregion

        #region Public methods

        /// <summary>
        /// Every entry in selections must be an IExplorerObject; a file object gives its file
        /// directly, and a file-version object gives the file that version belongs to.
        /// </summary>
        public void PruneFiles(ArrayList selections)
        {
            foreach (IExplorerObject selection in selections)
            {
                File file = null;
                if (selection is FileExplorerObject)
                {
                    file = ((FileExplorerObject)selection).File;
                }
                else if (selection is FileVersionExplorerObject)
                {
                    FileVersionExplorerObject fileVersion = selection as FileVersionExplorerObject;
                    file = fileVersion.FileVersion.File;
                }

                // Repeated selections, such as two versions of the same file, add the file once.
                if (!m_prunedFileDictionary.ContainsKey(file.MasterId))
                {
                    m_prunedFileDictionary.Add(file);
                }
            }

            m_prunedFileDictionary.RefreshFiles();
            // The attachment query and the pairing by position below both use this one list, so
            // its order must not change between them.
            List<File> selectionList = m_prunedFileDictionary.GetFilesList();
            List<FileVersion> designVisualizationAttachmentsList = RequestWrapper.GetDesignVisualizationAttachmentsRequestWrapper(selectionList);

            // i counts every entry, so each attachment is paired with the selected file at the
            // same position; this assumes the service returns one entry per selected file in
            // the same order.
            int i = 0;
            foreach (FileVersion designVisualizationAttachment in designVisualizationAttachmentsList)
            {
                if (designVisualizationAttachment != null)
                {
                    // An attachment that is itself selected, or that was already found for an
                    // earlier file, keeps its first entry and gets no parent recorded.
                    if (!m_prunedFileDictionary.ContainsKey(designVisualizationAttachment.File.MasterId))
                    {
                        m_prunedFileDictionary.Replace(designVisualizationAttachment.File);
                        m_designVisualizationParent[designVisualizationAttachment.File.MasterId] = selectionList[i];
                    }
                }
                i++;
            }

            // This runs after the attachments are added, so they are included in the folder
            // lookup.
            m_prunedFileDictionary.PopulateParentFolders();

            // get the file to association list so that we can re-order the list.
            m_fileToAssociations = GetFileToAssociations();
        }

        public IEnumerable<File> GetPrunedFiles()
        {
            return m_prunedFileDictionary.Values;
        }

        public Dictionary<long, File> GetDesignVisualizationParent()
        {
            return m_designVisualizationParent;
        }

        #region Reoder File selections

        /// <summary>
        /// Wraps each file's version in a hierarchy item with an empty parent string and lets the
        /// check-in workflow set the order, using ProcessReorderFileChildDepencencies for each
        /// item's children. When parentToChild is true, that order is reversed. Null or empty input
        /// returns a new empty list without calling the workflow.
        /// </summary>
        public List<File> ReorderFileArrayList(List<File> originalList, bool parentToChild)
        {
            List<File> reorderedList = new List<File>();
            if (originalList == null || originalList.Count == 0)
            {
                return reorderedList;
            }

            List<EnhancedHierarchyItem> ehiList = new List<EnhancedHierarchyItem>();
            string parentStringMT = string.Empty;
            foreach (File file in originalList)
            {
                ehiList.Add(new EnhancedHierarchyItem(parentStringMT, file.FileVersion));
            }

            CheckInWorkflow checkInWorkflow = new CheckInWorkflow();
            // The handler reads m_fileToAssociations, so PruneFiles must have run on this instance
            // first.
            checkInWorkflow.ProcessEstablishOrderOfCheckInGetChildDepencenciesHandler = ProcessReorderFileChildDepencencies;

            List<CheckInWorkflow.ItemWithChildren> workingList = checkInWorkflow.EstablishOrderOfCheckIn(ehiList);

            if (parentToChild)
            {
                workingList.Reverse();
            }

            foreach (CheckInWorkflow.ItemWithChildren ehi in workingList)
            {
                // Each ordered item contributes only its file, so the result has one entry per
                // item the workflow returned.
                reorderedList.Add(ehi.m_ehi.File);
            }

            return reorderedList;
        }

        #endregion Reoder File selections

        /// <summary>
        /// Deletes one file from the folder recorded for its master id and records the deletion.
        /// The file is skipped when it is in the restrictions list and the delete is not
        /// unconditional. A design-visualization file with a known parent is also skipped when that
        /// parent is restricted. Service error 1050 is collected per folder in
        /// parentFolderToError1050Files instead of being thrown; other service errors are rethrown.
        /// </summary>
        public void DeleteCurrentFile(File currentfile, ref DeleteFilesData deleteFilesData, ref Dictionary<Folder, List<File>> parentFolderToError1050Files)
        {
            // The master id must be a key in MapMasterIdToParentFolder, which PreForRestrictions
            // fills. CurrentFolder is stored on the shared data so that the delete and the error
            // handling use the same folder.
            Folder currentFolder = deleteFilesData.MapMasterIdToParentFolder[currentfile.MasterId];
            deleteFilesData.CurrentFolder = currentFolder;

            // A file counts as restricted when any restriction group's restricted object equals
            // it.
            if (deleteFilesData.Unconditional || (!DeleteRestrictionGroup.IsFileRestricted(deleteFilesData.Restrictions, currentfile)))
            {
                try
                {
                    if (currentfile.FileVersion.FileClass == FileClassification.DesignVisualization)
                    {
                        if (deleteFilesData.DesignVisualizationParent.ContainsKey(currentfile.MasterId))
                        {
                            // test if this parent restricted
                            // DeleteRestrictionGroup.IsFileRestricted determines which parent type is passed to it (File or Folder)
                            if (deleteFilesData.Unconditional || (!DeleteRestrictionGroup.IsFileRestricted(deleteFilesData.Restrictions, deleteFilesData.DesignVisualizationParent[currentfile.MasterId])))
                            {
                                RequestWrapper.DeleteFileRequestWrapper(deleteFilesData.CurrentFolder, currentfile, deleteFilesData.Unconditional);
                            }
                            else
                            {
                                // A restricted parent leaves the attachment in place and records
                                // nothing, with no error raised.
                                return;
                            }
                        }
                        else
                        {
                            RequestWrapper.DeleteFileRequestWrapper(deleteFilesData.CurrentFolder, currentfile, deleteFilesData.Unconditional);
                        }
                    }
                    else
                    {
                        RequestWrapper.DeleteFileRequestWrapper(deleteFilesData.CurrentFolder, currentfile, deleteFilesData.Unconditional);
                    }
                    DeletedFileInfo afile = new DeletedFileInfo();
                    afile.removedFile = new FileExplorerObject(currentfile);
                    afile.parentFolder = new DocFolder(deleteFilesData.CurrentFolder);
                    // Inserting at index 0 keeps the most recent deletion first in DeletedList.
                    deleteFilesData.DeletedList.Insert(0, afile);
                }
                catch (VaultServiceErrorException ex)
                {
                    // Collected instead of thrown, so the call returns normally for this file and
                    // the caller gets the failed files grouped by folder.
                    if (ex.ErrorCode == 1050)
                    {
                        //The individual file was under a parent folder and the delete failed due to parent folder restrictions
                        List<File> error1050Files = null;
                        if (parentFolderToError1050Files.ContainsKey(deleteFilesData.CurrentFolder))
                        {
                            // add to list
                            error1050Files = parentFolderToError1050Files[deleteFilesData.CurrentFolder];
                        }
                        else
                        {
                            error1050Files = new List<File>();
                            // The list is added before it is filled; the dictionary holds the same
                            // list reference, so the file added below still shows up there.
                            parentFolderToError1050Files.Add(deleteFilesData.CurrentFolder, error1050Files);
                        }

                        // add the file to the list for this parent folder
                        error1050Files.Add(currentfile);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
        }

        public void UpdateOnlySelectionToLatestFileVersion(object currentSelection)
        {
            //Update only the selection
            FileVersionExplorerObject fileVersionExplorerObject = currentSelection as FileVersionExplorerObject;
            if (fileVersionExplorerObject != null)
            {
                // Only a file-version selection is updated, to its file's latest version; any
                // other object is ignored.
                RequestWrapper.UpdateToLatestFileVersionRequestWrapper(fileVersionExplorerObject.FileVersion.File, false);
            }
        }

        /// <summary>
        /// Deletes every file in the list from one given folder without checking restrictions,
        /// recording each at the front of DeletedList. A service error stops the loop and
        /// propagates, and the deletes already made stay recorded.
        /// </summary>
        public void DeleteFiles(List<File> filesForParent, Folder parentFolder, ref DeleteFilesData data)
        {
            foreach (File currentFile in filesForParent)
            {
                RequestWrapper.DeleteFileRequestWrapper(parentFolder, currentFile, data.Unconditional);
                DeletedFileInfo delFile = new DeletedFileInfo();
                delFile.removedFile = new FileExplorerObject(currentFile);
                delFile.parentFolder = new DocFolder(parentFolder);
                data.DeletedList.Insert(0, delFile);
            }
        }

        #region Get Restrictions

        /// <summary>
        /// Repeatedly asks the service for delete restrictions on paired file and folder lists,
        /// getting one result entry per pair, and builds a restriction group for the file of each
        /// restricted pair. Restricted pairs are then removed and the remaining pairs are asked
        /// again. This continues until a round finds no restriction or either list is empty.
        /// Example: for pairs A, B and C where only B is restricted, the first round makes one
        /// group for B and the second round asks about A and C.
        /// </summary>
        public ArrayList GetRestrictions(List<File> selections, List<Folder> folders)
        {
            ArrayList restrictionsList = new ArrayList();
            bool hasRestriction = false;

            // These are copies, so the caller's lists are not changed by the removals below.
            List<File> restrictedFiles = new List<File>(selections);
            List<Folder> restrictedFolders = new List<Folder>(folders);

            do
            {
                // Snapshot for this round: allFiles[i] must line up with listOfRestrictions[i]
                // while restrictedFiles shrinks.
                List<File> allFiles = new List<File>(restrictedFiles);
                List<Folder> allFolders = new List<Folder>(restrictedFolders);

                hasRestriction = false;

                List<System.Collections.Generic.List<File.DeleteRestriction>> listOfRestrictions = RequestWrapper.GetFileDeleteRestrictionsRequestWrapper(allFiles, allFolders);

                int i = 0;

                foreach (System.Collections.Generic.List<File.DeleteRestriction> dr in listOfRestrictions)
                {
                    if ((dr != null) && (dr.Count > 0))
                    {
                        hasRestriction = true;

                        // Index i pairs this restriction list with the file sent at the same
                        // position.
                        RestrictionGroup newGroup = new DeleteFile.DeleteRestrictionGroup(allFiles[i]);

                        foreach (File.DeleteRestriction dr1 in dr)
                        {
                            newGroup.AddRestriction(dr1.Code, dr1.Info);
                        }

                        restrictionsList.Add(newGroup);
                    }

                    ++i;
                }

                i = 0;
                int removed = 0;

                //Parent files/folders are restricted and will not be considered for checking
                foreach (System.Collections.Generic.List<File.DeleteRestriction> dr in listOfRestrictions)
                {
                    if ((dr != null) && (dr.Count > 0))
                    {
                        // Removing by position keeps the file and folder lists paired.
                        restrictedFiles.RemoveAt(i - removed);
                        restrictedFolders.RemoveAt(i - removed);
                        // Each removal shifts the later entries left by one, so i - removed is the
                        // current position. For example, restrictions at positions 1 and 3 remove
                        // index 1 and then index 3 - 1 = 2.
                        removed++;
                    }

                    ++i;
                }
            } while (hasRestriction && ((restrictedFiles.Count > 0) && (restrictedFolders.Count > 0)));

            return restrictionsList;
        }
        #endregion Get Restrictions

        /// <summary>
        /// Records the first folder as the file's parent for deletion, then adds one file and
        /// folder pair per folder to the restriction lists, so the same file appears once for each
        /// folder. folders must not be empty, because folders[0] is read.
        /// </summary>
        public void PreForRestrictions(File currentFile, Folder[] folders, ref Dictionary<long, Folder> mapMasterIdToParentFolder, ref List<File> restrictFiles, ref List<Folder> restrictFolders)
        {
            //We are deleting the selected file for this parent
            mapMasterIdToParentFolder[currentFile.MasterId] = folders[0];
            foreach (Folder folder in folders)
            {
                restrictFiles.Add(currentFile);
                restrictFolders.Add(folder);
            }
        }

        #endregion Public methods

        #region Support methods

        /// <summary>
        /// Starts from the reference-association dependencies of the pruned files. For each
        /// attachment parent that already has an entry, it adds a dependency from the parent to the
        /// attachment when no existing dependency points at the attachment's master id. Parents
        /// without an entry get nothing added.
        /// </summary>
        private Dictionary<File, List<FileVersion.Dependency>> GetFileToAssociations()
        {
            Dictionary<File, List<FileVersion.Dependency>> fileToAssociations = m_prunedFileDictionary.GetChildDependencies(File.Attributes.ReferenceAssociations);

            // check if we have a dv attachment
            if (m_designVisualizationParent != null)
            {
                // if the attachment isn't in the dependency map make a new dependency for it and add to map
                foreach (var designVisualizationParentItem in m_designVisualizationParent)
                {
                    List<FileVersion.Dependency> fileVersions;

                    if (fileToAssociations.TryGetValue(designVisualizationParentItem.Value, out fileVersions))
                    {
                        if (!fileVersions.Any((d) => d.Child.MasterId == designVisualizationParentItem.Key))
                        {
                            // The child version comes from the map's keys matched by master id; if
                            // no key matches, the child passed is null.
                            fileVersions.Add(new FileVersion.Dependency(designVisualizationParentItem.Value.FileVersion,
                                                                        fileToAssociations.Keys.FirstOrDefault((i) => i.MasterId == designVisualizationParentItem.Key)?.FileVersion,
                                                                        true, null, null, false, null));
                        }
                    }
                }
            }

            return fileToAssociations;
        }

        private List<FileVersion.Dependency> ProcessReorderFileChildDepencencies(EnhancedHierarchyItem ehi)
        {
            // Files in the prepared map use its dependencies; any other file falls back to a
            // service request for its reference associations.
            if (m_fileToAssociations.ContainsKey(ehi.File))
            {
                return m_fileToAssociations[ehi.File];
            }
            else
            {
                return RequestWrapper.GetChildDependenciesRequestWrapper(ehi.FileVersion,
                    File.Attributes.ReferenceAssociations);
            }
        }
        #endregion Support methods

        #region DeletedReastrictionGroup class

        /// <summary>
        /// Restriction group for a single file, shown by file name, that turns delete restriction
        /// codes into messages.
        /// </summary>
        public class DeleteRestrictionGroup : RestrictionGroup
        {
            public DeleteRestrictionGroup(File restrictedFile) :
                base(restrictedFile, FileColumnKeyEnum.FileName)
            {
            }

            protected override string GetRestrictionMessage(object code)
            {
                // The code is cast to the file delete reason. Both file-link reasons share one
                // message, and any reason not listed maps to the general restriction error.
                switch ((File.DeleteRestriction.Reason)code)
                {
                    case File.DeleteRestriction.Reason.Dependants:
                        return Connectivity.Explorer.Document.Resource.deleteFileRestrictDependants;
                    case File.DeleteRestriction.Reason.OtherCheckOut:
                        return Connectivity.Explorer.Document.Resource.deleteFileRestrictCheckedout;
                    case File.DeleteRestriction.Reason.LinkDependants:
                        return Connectivity.Explorer.Document.Resource.deleteFolderRestrictLinked;
                    case File.DeleteRestriction.Reason.AttachmentDependants:
                        return Connectivity.Explorer.Document.Resource.deleteFolderRestrictAttached;
                    case File.DeleteRestriction.Reason.Label:
                        return Connectivity.Explorer.Document.Resource.deleteFileRestrictLabeled;
                    case File.DeleteRestriction.Reason.FileControlledByCO:
                        return Connectivity.Explorer.Document.Resource.deleteRestrictionFileControlledByCO;
                    case File.DeleteRestriction.Reason.FileAttachedToChangeOrder:
                        return Connectivity.Explorer.Document.Resource.deleteRestrictionFileAttachedToChangeOrder;
                    case File.DeleteRestriction.Reason.FileAttachedToForumMessage:
                        return Connectivity.Explorer.Document.Resource.deleteRestrictionFileAttachedToForumMessage;
                    case File.DeleteRestriction.Reason.Released:
                        return Connectivity.Explorer.Document.Resource.deleteFileRestrictReleased;
                    case File.DeleteRestriction.Reason.FileLinkDependent:
                    case File.DeleteRestriction.Reason.FileLinkDependentLocked:
                        return Connectivity.Explorer.Document.Resource.deleteFileHasFileLinkRestriction;
                    default:
                        return Connectivity.Explorer.Document.Resource.restrictionError;
                }
            }

            /// <summary>
            /// Each entry in the list must be a RestrictionGroup. The method returns true when any
            /// group's restricted object equals this file, and an empty list gives false.
            /// </summary>
            public static bool IsFileRestricted(System.Collections.ArrayList restrictionList, File currentfile)
            {
                foreach (RestrictionGroup group in restrictionList)
                {
                    if (group.GetRestrictedObject().Equals(currentfile))
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        #endregion DeletedReastrictionGroup class
    }
}
