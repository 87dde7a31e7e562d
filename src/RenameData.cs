/*
 * Collects the files picked for a vault rename and builds one grid record per file that holds its
 * proposed new name. It checks those names and hands the rename to extension handlers, chosen by
 * file name and class or by link type, and it can fill names from numbering schemes.
 * GetRenameInterface caches one handler per handler type in m_extensionHandlerToRenameInterface,
 * and DoRename and PostProcess later walk that cache, so every file must be looked up before those
 * calls. Records must exist, from GetInitilizedNewNames or RefreshNewNames, before the validation
 * methods, AcquireRename or GenerateNamesForRecordsWithSchema run. PostProcess ends by clearing
 * the handler cache.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document;
using Connectivity.Common;
using Connectivity.Resolve.ResolveHelper;
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Foundation.ExtensionMethods;
using Connectivity.Request.Foundation;
using Connectivity.Application.VaultBase;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Common.Vault;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Built on RenameReplaceData, which supplies RelationsEnumerator, m_relationsHashTable,
    /// m_opNodeDependents, m_filesToBeRemoved, TempDir and GetFileRelations; the overrides below
    /// replace hooks of that base.
    /// </summary>
    public class RenameData : RenameReplaceData
    {
        #region Private Data

        /// <summary>
        /// ValidateFileNames rejects a full new name that contains any of these nine characters, so
        /// "a:b.ipt" or "x|y.dwg" fails while "a-b.ipt" passes.
        /// </summary>
        private char[] illegalChars = new char[] { '"', '/', '?', '<', '>', '\\', ':', '*', '|' };


        /// <summary>
        /// Maps each file to its grid record. RefreshNewNames and GetInitilizedNewNames clear it
        /// and rebuild it from the relation keys; the validation checks, AcquireRename and the name
        /// generation all read it.
        /// </summary>
        private Dictionary<Connectivity.Services.Document.File, EnGridRecord> m_fileToEnGridRecord = new Dictionary<File, EnGridRecord>();
        /// <summary>
        /// Filled by FileReserved only when a reservation succeeds and emptied by FileRemoved; the
        /// two uniqueness checks use it to find the folder each file lives in.
        /// </summary>
        private Dictionary<File, Folder> m_fileToFolder = new Dictionary<File, Folder>();
        /// <summary>
        /// Starts true; within this class only the property reads or writes it.
        /// </summary>
        private bool m_renameFailureOccured = true;
        /// <summary>
        /// Passed by ref into each handler's GetDependents. Its parent filter is set per instance,
        /// so every new helper must get the delegate again, as the constructor and ResetCachedData
        /// do.
        /// </summary>
        private GetFileVersionDependentsHelper m_fvdHelper = new GetFileVersionDependentsHelper();
        /// <summary>
        /// One handler per concrete handler type, filled lazily by GetRenameInterface. It is null
        /// before the first successful lookup and after ClearExtensionHandlerCache, and while it is
        /// null DoRename and PostProcess do nothing.
        /// </summary>
        private Dictionary<System.Type, IRenameExtensionHandler> m_extensionHandlerToRenameInterface;

        /// <summary>
        /// This list, the next three fields and the matching properties are handed to the
        /// reference-id request in ValidateRefIdData; nothing here clears them, so entries from an
        /// earlier call stay.
        /// </summary>
        private List<Connectivity.Services.Document.File> m_restrictedFiles = new List<File>();

        private List<Connectivity.Services.Document.File> m_parentsNeedingReferenceIds = new List<File>();
        private List<Connectivity.Explorer.Framework.RestrictionsDialog.RestrictionReasonPair> m_warningRestrictions = new List<Connectivity.Explorer.Framework.RestrictionsDialog.RestrictionReasonPair>();
        private List<Connectivity.Services.Document.File> m_filesWithWarning = new List<File>();

        /// <summary>
        /// Holds the generated-number object for each record that uses a numbering scheme.
        /// GetInitilizedNewNames carries entries over to rebuilt records and
        /// CreateGFNObjectForRecords adds the missing ones.
        /// </summary>
        private Dictionary<EnGridRecord, Connectivity.Request.Foundation.GeneratedFileNumber> m_recordToGeneratedFileNumber = new Dictionary<EnGridRecord, Connectivity.Request.Foundation.GeneratedFileNumber>();


        #endregion

        #region Properties
        public bool RenameFailureOccured
        {
            get { return m_renameFailureOccured; }
            set { m_renameFailureOccured = value; }
        }

        public List<Connectivity.Services.Document.File> FilesWithWarning
        {
            get { return m_filesWithWarning; }
        }

        public List<Connectivity.Services.Document.File> RestrictedFiles
        {
            get { return m_restrictedFiles; }
        }

        public List<Connectivity.Services.Document.File> ParentsNeedingUpdateReferences
        {
            get { return m_parentsNeedingReferenceIds; }
        }

        public List<RestrictionReasonPair> WarningRestrictions
        {
            get { return m_warningRestrictions; }
        }

        /// <summary>
        /// Returns the field itself, so a caller that changes this dictionary changes the state the
        /// generation methods read.
        /// </summary>
        public Dictionary<EnGridRecord, Connectivity.Request.Foundation.GeneratedFileNumber> Record2GeneratedFileNumber
        {
            get { return m_recordToGeneratedFileNumber; }
        }

        public Dictionary<File, EnGridRecord> FileToEnGridRecord
        {
            get { return m_fileToEnGridRecord; }
        }

        /// <summary>
        /// The file naming descriptions that the names page gave the new names.
        /// </summary>
        public ArrayList CurrentFileNamingDescrs { get; } = new ArrayList();
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Passes OperationType.Rename to the base and hooks the dependents helper to
        /// FilterParentBasedOnParentExtensionHandlerImpl, so this object's handlers decide which
        /// parents to skip.
        /// </summary>
        public RenameData(List<FileVersion> fvSelectionList)
            : base(fvSelectionList, OperationType.Rename, true)
        {
            m_fvdHelper.FilterParentBasedOnParentExtensionHandler = new GetFileVersionDependentsHelper.FilterParentBasedOnParentExtensionHandlerDelegate(FilterParentBasedOnParentExtensionHandlerImpl);
        }
        #endregion Constructors


        #region Overridden Base Class Methods
        protected override void FileRemoved(File file)
        {
            // Drops the folder mapping first so a later FileReserved for the same file can add it
            // again without a duplicate key.
            if (m_fileToFolder.ContainsKey(file))
            {
                m_fileToFolder.Remove(file);
            }

            base.FileRemoved(file);
        }

        #endregion
        #region Implementation For FileVersionDependentsHelper

        bool FilterParentBasedOnParentExtensionHandlerImpl(FileVersion.Dependency fvd)
        {
            FileVersion parent = fvd.Parent;
            // An empty link makes the lookup go by the parent's file name and class, and the call
            // also puts the handler into the type cache.
            IRenameExtensionHandler ext_renameup = this.GetRenameInterface(parent.File, string.Empty);

            // A parent whose file type has no rename handler is left out (true filters it out).
            return ext_renameup == null || ext_renameup.FilterParent(fvd);
        }

        #endregion

        #region Overridden Base Class Methods
        protected override void FileReserved(File file, Folder folder, bool isReserved)
        {
            // Dictionary.Add throws if the same file is reserved twice with no FileRemoved in
            // between.
            if (isReserved)
                m_fileToFolder.Add(file, folder);

            base.FileReserved(file, folder, isReserved);
        }

        protected override List<PluginOperationNode> GetDependents(File file)
        {
            List<PluginOperationNode> dependentNodes = null;

            // With no handler for the file's type the method returns null and m_opNodeDependents
            // is not touched.
            IRenameExtensionHandler renameExtensionHandlerUp = GetRenameInterface(file, string.Empty);

            if (renameExtensionHandlerUp != null)
            {
                List<PluginOperationNode> newRelationNodes = renameExtensionHandlerUp.GetDependents(file.FileVersion, true, ref m_fvdHelper);

                List<PluginOperationNode> newParentRelation = new List<PluginOperationNode>();

                // The handler's first node is treated as the file itself; its ParentDependencies
                // drive the extra lookups, so the handler must return at least one node.
                List<PluginOperationNode> parentList = newRelationNodes[0].ParentDependencies;
                foreach (PluginOperationNode parent in parentList)
                {
                    IRenameExtensionHandler additionalRenameExtensionHandlerUp = GetRenameInterface(parent.FileVersion.File, string.Empty);
                    if (additionalRenameExtensionHandlerUp != null)
                    {
                        // Each parent's own handler may add more nodes; these go after the
                        // handler's list, so index 0 still holds the file's node.
                        newParentRelation.AddRange(additionalRenameExtensionHandlerUp.GetAdditionalDependents(parent));
                    }
                }

                newRelationNodes.AddRange(newParentRelation);

                // The indexer replaces any dependents stored for this file by an earlier call
                // instead of merging with them.
                m_opNodeDependents[file] = newRelationNodes;

                dependentNodes = m_opNodeDependents[file];

                foreach (PluginOperationNode node in dependentNodes)
                {
                    // Every node, the added ones too, gets the operation's temp directory as its
                    // local root.
                    node.LocalRootDir = TempDir.FullName;
                }
            }

            return dependentNodes;
        }

        protected override bool PrecheckReserveFile(FileVersion fv, ref ArrayList restrictionList)
        {
            // Only a missing handler or a non-null reason from the handler turns the result false;
            // each problem is also added to restrictionList as a file-name and reason pair.
            bool goodFile = true;
            IRenameExtensionHandler renameExtensionHandlerUp = null;

            // Catch any connection error that may be thrown by the GetRenameInterface.
            // Later on we will show a dialog to display any "bad" files to the user.
            try
            {
                renameExtensionHandlerUp = GetRenameInterface(fv.File, string.Empty);
            }
            catch
            {
            }

            // A lookup that threw lands here as well, so it is reported with the same no-handler
            // reason.
            if (renameExtensionHandlerUp == null)
            {
                string reason = string.Format(Resource.renameErrorNoExtensionHandler, fv.File.Name);
                restrictionList.Add(new Connectivity.Explorer.Framework.RestrictionsDialog.RestrictionReasonPair(fv.File.Name, reason));
                goodFile = false;
            }
            else if (renameExtensionHandlerUp.IsPrecheckRequired(fv))
            {
                try
                {
                    Connectivity.Request.Document.Currency.FileResolutionSettings frs = new Connectivity.Request.Document.Currency.FileResolutionSettings();
                    frs.IgnoreResolve = true;

                    // The version is downloaded flat into the temp directory under its own name,
                    // e.g. a temp dir "C:\T" and version "a.ipt" give "C:\T\a.ipt", which the
                    // handler then inspects.
                    string fvPath = this.TempDir.FullName + System.IO.Path.DirectorySeparatorChar + fv.Name;
                    RequestWrapper.DownloadFileVersionRequestWrapper(fv, fvPath, VaultUtils.CommandMultiSiteSyncProvider, frs);
                    // A null reason means the handler found nothing in the downloaded file that
                    // blocks the rename.
                    string reason = renameExtensionHandlerUp.GetRenameFileRestriction(fvPath);
                    if (reason != null)
                    {
                        restrictionList.Add(new Connectivity.Explorer.Framework.RestrictionsDialog.RestrictionReasonPair(fv.File.Name, reason));
                        goodFile = false;
                    }
                }
                catch (MultiSyncException)
                {
                    // A Multi-Sync exception could have been thrown for a variety of reasons.
                    // We will assume it is because of a missing file.
                    restrictionList.Add(new Connectivity.Explorer.Framework.RestrictionsDialog.RestrictionReasonPair(fv.File.Name, Resource.requiredFileNotDownloaded));
                }
                catch (Exception e_)
                {
                    // Any other failure is stored with the exception itself as the reason.
                    restrictionList.Add(new Connectivity.Explorer.Framework.RestrictionsDialog.RestrictionReasonPair(fv.File.Name, e_));
                }

                // Runs after the try whether the download and check worked or not, so the temp
                // directory is emptied before the next file is checked.
                RequestWrapper.DeleteLocalDirectoryRequestWrapper(this.TempDir);
            }

            return goodFile;
        }

        /// <summary>
        /// The default prefix and suffix put around a file name, the suffix before its extension.
        /// </summary>
        private static string DefaultNewName(string fileName)
        {
            // The prefix goes before the base name and the suffix before the extension: with a
            // prefix "P-" and a suffix "-S", "bracket.ipt" becomes "P-bracket-S.ipt".
            return NumberingSchemeState.GetDefaultRenamePrefix(true) + System.IO.Path.GetFileNameWithoutExtension(fileName) + NumberingSchemeState.GetDefaultRenameSuffix(true) + System.IO.Path.GetExtension(fileName);
        }

        /// <summary>
        /// Check to see if this file version has released revisions that are no longer in effect.  This check
        /// is needed in order to prevent those documents from being part of the rename operation.
        /// Associations need to have released revisions that are somewhere higher in the revision table in
        /// order to successfully resolve to the correct version when renaming the associated file.
        /// </summary>
        /// <param name="fv">The file version</param>
        /// <returns></returns>
        private bool HasHistoricalReleasedRevisions(Connectivity.Services.Document.FileVersion fv)
        {
            // The default new name is sent to ask the server about a likely target name.
            List<File.RenameRestriction> retrictionList = DocServices.Instance.GetFileRenameRestrictionsByMasterId(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, fv.File.MasterId, DefaultNewName(fv.File.Name));

            // Returns true at the first restriction with code ReleasedRevisionsNotInEffect; other
            // codes are ignored and an empty list gives false.
            foreach (File.RenameRestriction restriction in retrictionList)
            {
                if (restriction.Code == File.FileRenameRestrictionCode.ReleasedRevisionsNotInEffect)
                    return true;
            }

            return false;
        }

        protected override bool IsFixableReference(PluginOperationNode parent, PluginOperationNode child)
        {
            // This is a hack.  There isn't a good way to distinguish these relationships once we get the json back from the server.  We don't get all the Dependency
            // properties.
            string linkType = GetLinkType(parent, child);
            // With a non-empty link the handler is chosen by link type rather than by the parent's
            // file name.
            IRenameExtensionHandler renameup = this.GetRenameInterface(parent.FileVersion.File, linkType);
            return renameup.IsFixableDependent(parent, child);
        }

        #endregion Overridden Base Class Methodes

        #region Public Methods

        public void ClearExtensionHandlerCache()
        {
            // After this DoRename and PostProcess find no handlers until GetRenameInterface fills
            // the cache again, and handlers that received AcquireRename are no longer reachable
            // from this object.
            m_extensionHandlerToRenameInterface = null;
        }

        /// <summary>
        /// Dictionary would be cleared out by the client for reloading the scenario.
        /// Generated numbers would become invaliad..
        /// </summary>
        public void ResetCachedData()
        {
            // Replaces the helper that GetDependents passes to handlers; the next line hooks the
            // filter again because it belongs to the instance.
            this.m_fvdHelper = new GetFileVersionDependentsHelper();
            m_fvdHelper.FilterParentBasedOnParentExtensionHandler = new GetFileVersionDependentsHelper.FilterParentBasedOnParentExtensionHandlerDelegate(FilterParentBasedOnParentExtensionHandlerImpl);
        }

        /// <summary>
        /// Used to rebuild the name grid view.
        /// Keep the new names for records and check if the new name is an generated one while the name schecme has changed.
        /// </summary>
        /// <returns></returns>
        public List<EnGridRecord> RefreshNewNames()
        {
            List<EnGridRecord> recordList = new List<EnGridRecord>();
            // A copy is needed because the live map is cleared next and the old records must still
            // be found by file.
            Dictionary<File, EnGridRecord> oldFileToEnGridRecord = new Dictionary<File, EnGridRecord>(m_fileToEnGridRecord);
            m_fileToEnGridRecord.Clear();
            IDictionaryEnumerator relationsEnumerator = RelationsEnumerator;
            while (relationsEnumerator.MoveNext())
            {
                Connectivity.Services.Document.File file = relationsEnumerator.Key as Connectivity.Services.Document.File;
                string oldName = file.Name;
                // Files with no earlier record get the default prefix and suffix name and no
                // part-number update.
                string newNameWithoutScheme = DefaultNewName(oldName);
                bool updatePartNumber = false;
                bool supportsPartNumber = false;
                //Check if it supports part number.
                IRenameExtensionHandler renameup = GetRenameInterface(file, string.Empty);
                if (renameup != null)
                {
                    supportsPartNumber = renameup.SupportsPartNumber(oldName);
                }
                EnGridRecord oldRecord = null;
                if (oldFileToEnGridRecord.ContainsKey(file))
                {
                    oldRecord = oldFileToEnGridRecord[file];
                }

                if (oldRecord != null)
                {
                    // The kept name gets the file's current extension appended: an old NewName
                    // "bracket-01" on "bracket.ipt" gives "bracket-01.ipt". The scheme and
                    // generated number are not copied here.
                    newNameWithoutScheme = oldRecord.NewName + System.IO.Path.GetExtension(file.Name);
                    updatePartNumber = oldRecord.UpdatePartNumber;
                }

                // New record objects are built, so entries in m_recordToGeneratedFileNumber keyed
                // by the old records are not found for them.
                EnGridRecord record = new EnGridRecord(oldName, newNameWithoutScheme, supportsPartNumber, updatePartNumber);
                recordList.Add(record);
                m_fileToEnGridRecord.Add(file, record);
            }

            return recordList;
        }

        public List<RenameResult> AcquireRename(Connectivity.Services.Document.File file)
        {
            // Returns only the results of the local documentation copies made below; it stays
            // empty when the file has no handler.
            List<RenameResult> returnList = new List<RenameResult>();

            List<PluginOperationNode> relationSet = null;

            IRenameExtensionHandler renameHandlerUp = GetRenameInterface(file, string.Empty);

            if (renameHandlerUp != null)
            {
                // get relations in the structure that renameHandlerUp knows about
                // this is used later when determining locally affected files so 
                // that we may notify the correct plugins
                relationSet = GetFileRelations(file);

                // here we will check each plugin registered, and notify it of file node operations upon files which
                // that plugin is understands (the plugin should not be told of operations upon files it doesn't know about)
                // Map Extension Handler to their list of relations
                Dictionary<IRenameExtensionHandler, List<PluginOperationNode>> hndlToRelationsDictionary = new Dictionary<IRenameExtensionHandler, List<PluginOperationNode>>();

                // The the new name from the table
                EnGridRecord record = null;
                // A file that has a handler but no record reaches the throw at the end, so records
                // must be built before this is called.
                if (m_fileToEnGridRecord.ContainsKey(file))
                {
                    record = m_fileToEnGridRecord[file];
                }

                // The file's own handler always gets a list; the file's node is added to it just
                // below.
                hndlToRelationsDictionary[renameHandlerUp] = new List<PluginOperationNode>();

                if (record != null)
                {
                    PluginOperationNode node = relationSet[0];
                    // The part-number choice from the grid goes onto the file's node before any
                    // handler sees it.
                    node.UpdatePartNumber = record.UpdatePartNumber;

                    hndlToRelationsDictionary[renameHandlerUp].Add(node);
                    foreach (PluginOperationNode parent in node.ParentDependencies)
                    {
                        // check the list of dependents on the root, which is the global operation (since we're doing a rename)
                        string linkType = GetLinkType(parent, node);
                        // Each parent is grouped under the handler for the link between parent and
                        // child, which may differ from the child's handler.
                        IRenameExtensionHandler rehandlerUp2 = GetRenameInterface(parent.FileVersion.File, linkType);
                        List<PluginOperationNode> listOf = null;

                        // avoid creating a new list unless necessary
                        if (!hndlToRelationsDictionary.ContainsKey(rehandlerUp2) || hndlToRelationsDictionary[rehandlerUp2] == null)
                        {
                            listOf = new List<PluginOperationNode>();
                            listOf.Add(node);
                            hndlToRelationsDictionary[rehandlerUp2] = listOf;
                        }
                        else
                        {
                            listOf = (hndlToRelationsDictionary[rehandlerUp2]);
                        }

                        // Add the parent, which if it's used after the loop, may have a different rename
                        // handler.
                        listOf.Add(parent);
                    }

                    // GetRenameInterface returns the cached instance for a type it has already
                    // seen, so the grouping keys match the cache values by reference; handlers are
                    // called in cache order, and only those with at least one node.
                    foreach (KeyValuePair<System.Type, IRenameExtensionHandler> kvp in m_extensionHandlerToRenameInterface)
                    {
                        IRenameExtensionHandler renameup = kvp.Value;
                        if (hndlToRelationsDictionary.ContainsKey(renameup))
                        {
                            List<PluginOperationNode> nodes = hndlToRelationsDictionary[renameup];
                            if (nodes != null && nodes.Count > 0)
                                renameup.AcquireRename(file, record.FullNewName, record.UpdatePartNumber, nodes);
                        }
                    }

                    foreach (PluginOperationNode relatedNode in relationSet)
                    {
                        // If it is DWF and the file is not checked out by other user and the file is not newly added file ...
                        // Currently everything is local. Expect one task for a image and a .idw and a .dwf
                        // Now we are supposed to clone the DWF with the new name. Note: not to withdraw it. Keep the old one.
                        if (relatedNode.IsAutoPublishingDocumentation())
                        {
                            string fileExt = System.IO.Path.GetExtension(relatedNode.FileVersion.Name);
                            relatedNode.NewFileName = record.FullNewName + fileExt;

                            // The new DWF is already existing the list. But not the DWF attached in the DWF.
                            // We have to do this right here so that the LocalPath property of the relationships (and therefore the 
                            // VirtualLocalPath) are correct.

                            int iPos = relatedNode.LocalPath.LastIndexOf(relatedNode.FileVersion.File.Name);
                            if (iPos != -1)
                            {
                                RenameResult result = RenameDWFFile(relatedNode.LocalPath, relatedNode.LocalPath.Substring(0, iPos) + relatedNode.NewFileName);
                                // A null result means the target file already exists locally, and
                                // nothing is added.
                                if (result != null)
                                {
                                    returnList.Add(result);
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception(Resource.renameNoNewName);
                }
            }

            return returnList;
        }


        /// <summary>
        /// This method sends each instance of RenameUniqueIdHandler with the file name and newNames to rename
        /// </summary>
        /// <param name="progressBar">The progress notifier used when renaming</param>
        /// <param name="allRenameResults">Output. Lists the result of the rename operation</param>
        /// <param name="mapProjectNodeUsed">Output.  Lists the original node method used</param>
        /// <returns></returns>
        public bool DoRename(IProgressNotifier progressBar, out List<RenameResult> allRenameResults, out Dictionary<string, string> mapProjectNodeUsed)
        {
            // True means failure. A handler whose DoRename returns true marks failure; a handler
            // that returns false gets OnRenameSucceeded only when every result it returned
            // succeeded.
            bool failure = false;
            allRenameResults = new List<RenameResult>();
            mapProjectNodeUsed = new Dictionary<string, string>();
            if (null != m_extensionHandlerToRenameInterface)
            {

                foreach (KeyValuePair<System.Type, IRenameExtensionHandler> kvp in m_extensionHandlerToRenameInterface)
                {
                    IRenameExtensionHandler renameup = kvp.Value;
                    if (renameup != null)
                    {
                        List<RenameResult> thisRenameResult = null;
                        // The caller's mapProjectNodeUsed is passed straight to each handler, so
                        // the map returned is the one from the last handler called.
                        if (renameup.DoRename(progressBar, out thisRenameResult, out mapProjectNodeUsed))
                        {
                            failure = true;
                        }
                        else if (thisRenameResult != null && IsAllOperationSucceeded(thisRenameResult))
                        {
                            renameup.OnRenameSucceeded(ref thisRenameResult);
                        }

                        // Results are gathered from every handler, whether it failed or not.
                        if (thisRenameResult != null)
                        {
                            allRenameResults.AddRange(thisRenameResult);
                        }
                    }

                }
            }

            return failure;
        }

        public bool PostProcess(IProgressNotifier progressBar, out List<RenameResult> allRenameResults)
        {
            // True means failure, in the same sense as DoRename; one failing handler does not stop
            // the others from post-processing.
            bool failure = false;
            allRenameResults = new List<RenameResult>();
            if (null != m_extensionHandlerToRenameInterface)
            {
                foreach (KeyValuePair<System.Type, IRenameExtensionHandler> kvp in m_extensionHandlerToRenameInterface)
                {
                    List<RenameResult> thisRenameResult = null;
                    IRenameExtensionHandler renameup = kvp.Value;
                    if (renameup != null)
                    {
                        if (renameup.PostProcess(progressBar, out thisRenameResult))
                        {
                            failure = true;
                        }
                        
                        allRenameResults.AddRange(thisRenameResult);
                    }
                }
            }

            // The cache is cleared whether or not a handler failed, so a second PostProcess or
            // DoRename finds no handlers.
            ClearExtensionHandlerCache();

            return failure;
        }

        public bool ValidateFileNames(ref ArrayList restrictionList)
        {
            // Records are checked in order: empty name, then changed extension, then illegal
            // characters. The else-if chain gives each record at most one restriction, and null
            // records are skipped.
            bool dataIsCorrect = true;
            foreach (KeyValuePair<File, EnGridRecord> tempKeyValue in m_fileToEnGridRecord)
            {
                EnGridRecord record = tempKeyValue.Value;
                if (null != record)
                {
                    // Check for zero length name
                    if (record.NewName.Length <= 0)
                    {
                        string reason = string.Format(Resource.renameNoNewFilename, record.FullOldName);
                        restrictionList.Add(new RestrictionReasonPair(record.FullOldName, reason));
                        dataIsCorrect = false;
                    }
                    // Verify extension
                    else
                    {
                        string extension = System.IO.Path.GetExtension(record.FullOldName);
                        // The full new name must end with the old extension, so "a.ipt" renamed to
                        // "a.iam" is rejected.
                        if (record.FullNewName.EndsWith(extension) == false)
                        {
                            string reason = string.Format(Resource.renameCannotChangeFileExtension, record.FullOldName);
                            restrictionList.Add(new RestrictionReasonPair(record.FullOldName, reason));
                            dataIsCorrect = false;
                        }
                        // Check for illegal characters
                        else if (record.FullNewName.IndexOfAny(illegalChars) != -1)
                        {
                            string reason = string.Format(Resource.renameContainsIllegalCharacters, record.FullNewName);
                            restrictionList.Add(new RestrictionReasonPair(record.FullNewName, reason));
                            dataIsCorrect = false;
                        }
                    }
                }
            }

            return dataIsCorrect;
        }

        public bool CheckForUniqueVaultNames(ref ArrayList restrictionList)
        {
            bool isCheckForUniqueVaultNameSuccess = true;
            String parentFullName = string.Empty;
            // The server-side duplicate search runs only when the vault requires unique file
            // names; the per-folder check further down runs either way, provided this part found
            // nothing.
            if (RequestWrapper.GetUniqueFileNameRequiredRequestWrapper())
            {
                List<string> newNameCollection = new List<string>();
                List<string> oldNameCollection = new List<string>();
                List<Connectivity.Services.Document.File> fileCollection = new List<File>();
                List<Folder> excludedFolderList = DuplicateFileUtil.GetUniqueFileNameExcludedFolders();
                string[] extensionsToExclude = DuplicateFileUtil.GetUniqueFileNameExcludedExts();

                // Collect the data to check for duplicates            
                IDictionaryEnumerator relationsEnumerator = RelationsEnumerator;
                while (relationsEnumerator.MoveNext())
                {
                    List<PluginOperationNode> relationSet = relationsEnumerator.Value as List<PluginOperationNode>;

                    // Every node in each relation set is looked at, not only the selected files,
                    // but only nodes that allow checkout and have a grid record are sent.
                    foreach (PluginOperationNode file in relationSet)
                    {
                        if (file.CheckoutAllowed)
                        {
                            EnGridRecord record = null;
                            if (m_fileToEnGridRecord.ContainsKey(file.FileVersion.File))
                            {
                                record = m_fileToEnGridRecord[file.FileVersion.File];
                            }
                            if ((record != null) &&
                                (record.FullNewName.Length > 0) &&
                                (record.NewName.Length > 0) && // skip the files with the new scheme but not generated yet.
                                !Connectivity.Common.Utilities.DoesFileExtensionExistInGivenExtList(record.FullNewName, extensionsToExclude) &&
                                !Connectivity.Common.Utilities.DoesPathExistInGivenVaultFolders(file.VirtualPath.FolderPath, excludedFolderList))
                            {
                                newNameCollection.Add(record.FullNewName);
                                oldNameCollection.Add(file.FileVersion.Name);
                                fileCollection.Add(file.FileVersion.File);
                            }
                        }
                    }
                }

                if (newNameCollection.Count > 0)
                {
                    List<List<FileVersion.Path>> listDuplicateFiles
                        = DuplicateFileUtil.GetRealDuplicateFilePathLists(newNameCollection.ToArray(), excludedFolderList);

                    if (listDuplicateFiles.Count > 0)
                    {
                        // The three collections are filled side by side, so index i in each refers
                        // to the same file.
                        ArrayList list
                            = DuplicateFileUtil.GatherCheckInFilesRestrictionsList(fileCollection, oldNameCollection.ToArray(), listDuplicateFiles);

                        if (list.Count > 0)
                        {
                            foreach (RestrictionReasonPair restriction in list)
                            {
                                restrictionList.Add(restriction);
                            }

                            isCheckForUniqueVaultNameSuccess = false;
                        }
                    }
                }
            }

            // Skipped once duplicates were found above, so the user sees the vault-wide
            // restrictions first.
            if (isCheckForUniqueVaultNameSuccess)
            {
                Dictionary<Connectivity.Services.Document.Folder, List<File>> folderToVaultFiles
                    = new Dictionary<Connectivity.Services.Document.Folder, List<File>>();

                foreach (KeyValuePair<File, EnGridRecord> tempKeyValue in m_fileToEnGridRecord)
                {
                    Connectivity.Services.Document.File file = tempKeyValue.Key;
                    EnGridRecord record = tempKeyValue.Value;
                    string newName = record.FullNewName;
                    Folder parentFolder = null;

                    if (m_fileToFolder.ContainsKey(file))
                    {
                        parentFolder = m_fileToFolder[file];
                    }

                    List<File> vaultFilesToCompare = null;
                    // The file listing is fetched once per parent folder and reused for each
                    // renamed file in that folder.
                    if (folderToVaultFiles.ContainsKey(parentFolder))
                    {
                        vaultFilesToCompare = folderToVaultFiles[parentFolder];
                    }
                    else
                    {
                        vaultFilesToCompare = RequestWrapper.GetFilesRequestWrapper(parentFolder, Connectivity.Services.Document.File.Attributes.FileName, false);
                        folderToVaultFiles.Add(parentFolder, vaultFilesToCompare);
                    }

                    foreach (File vaultFile in vaultFilesToCompare)
                    {
                        // Names are compared case-insensitively; a match on the same MasterId is
                        // the file itself, so changing only case, "A.ipt" to "a.ipt", is allowed.
                        if (string.Equals(vaultFile.Name, newName, StringComparison.OrdinalIgnoreCase))
                        {
                            if (file.MasterId != vaultFile.MasterId)
                            {
                                string reason = string.Format(Resource.renameAlreadyExistInVault, record.FullNewName);
                                restrictionList.Add(new RestrictionReasonPair(record.FullOldName, reason));
                                isCheckForUniqueVaultNameSuccess = false;
                            }
                        }
                    }
                }
            }
            return isCheckForUniqueVaultNameSuccess;
        }

        public bool CheckForUniqueNewNames(ref ArrayList restrictionList)
        {
            bool dataIsCorrect = true;
            SortedList uniqueNames = new SortedList();
            foreach (KeyValuePair<File, EnGridRecord> tempKeyValue in m_fileToEnGridRecord)
            {
                Connectivity.Services.Document.File file = tempKeyValue.Key;
                EnGridRecord record = tempKeyValue.Value;

                Folder parentFolder = null;
                if (m_fileToFolder.ContainsKey(file))
                {
                    parentFolder = m_fileToFolder[file];
                }

                // The key is the folder's full name, "/" and the lower-cased new name, so two
                // files in "$/Parts" renamed "B.ipt" and "b.ipt" both give "$/Parts/b.ipt" and the
                // record reached later is flagged. Only the name part is lower-cased, not the
                // folder.
                string newName = parentFolder.FullName + "/" + record.FullNewName.ToLower();
                if (uniqueNames.Contains(newName))
                {
                    string reason = string.Format(Resource.renameIsNotUnique, newName);
                    restrictionList.Add(new RestrictionReasonPair(record.FullOldName, reason));
                    dataIsCorrect = false;
                    // Don't break out of loop.  Not unique records are concerned other records.  
                }
                else
                {
                    // Only the key matters; the value stays null.
                    uniqueNames.Add(newName, null);
                }
            }

            return dataIsCorrect;
        }

        /// <summary>
        /// Collect the sorted list of new names/action and update records(file info)
        /// </summary>
        /// <param name="numberingSchemes"></param>
        /// <returns></returns>
        public List<EnGridRecord> GetInitilizedNewNames(List<INumberingScheme> numberingSchemes)
        {
            List<EnGridRecord> recordList = new List<EnGridRecord>();
            // Copies are taken before both maps are rebuilt, so the old records and their
            // generated numbers can still be looked up per file.
            Dictionary<EnGridRecord, Connectivity.Request.Foundation.GeneratedFileNumber> oldRecordToGeneratedFileNumber = new Dictionary<EnGridRecord, Connectivity.Request.Foundation.GeneratedFileNumber>(m_recordToGeneratedFileNumber);
            m_recordToGeneratedFileNumber.Clear();
            Dictionary<Connectivity.Services.Document.File, EnGridRecord> oldFileToEnGridRecord = new Dictionary<File, EnGridRecord>(m_fileToEnGridRecord);
            INumberingScheme fmsDefaultNumberingScheme = null;
            List<long> schemeIDs = new List<long>();
            foreach (INumberingScheme scheme in numberingSchemes)
            {
                schemeIDs.Add(scheme.SchemeID);
                if (scheme.DefaultStatus == NumberingSchemeDefaultStatus.Project)
                {
                    // When several schemes have project default status, the loop keeps the last
                    // one.
                    fmsDefaultNumberingScheme = scheme;
                }
            }

            m_fileToEnGridRecord.Clear();
            IDictionaryEnumerator relationsEnumerator = RelationsEnumerator;
            while (relationsEnumerator.MoveNext())
            {
                Connectivity.Services.Document.File file = relationsEnumerator.Key as Connectivity.Services.Document.File;
                string oldName = file.Name;
                string newNameWithoutScheme = string.Empty;
                // This variable with a capital O carries the record's NewNameWithoutScheme; the
                // one above it is the name shown in the grid.
                string newNameWithOutScheme = string.Empty;
                bool updatePartNumber = true;
                INumberingScheme selectedScheme = null;
                GeneratedFileNumber generatedFileNumber = null;

                EnGridRecord oldRecord = null;
                if (oldFileToEnGridRecord.ContainsKey(file))
                {
                    oldRecord = oldFileToEnGridRecord[file];
                }

                if (oldRecord != null)
                {
                    newNameWithoutScheme = oldRecord.NewName + System.IO.Path.GetExtension(file.Name);
                    updatePartNumber = oldRecord.UpdatePartNumber;
                    newNameWithOutScheme = oldRecord.NewNameWithoutScheme;
                    // The old scheme is kept only if a scheme with the same ID is still offered,
                    // and the offered instance replaces the old one.
                    if ((null != oldRecord.NumberingScheme) && schemeIDs.Contains(oldRecord.NumberingScheme.SchemeID))
                    {
                        foreach (INumberingScheme scheme in numberingSchemes)
                        {
                            if (scheme.SchemeID == oldRecord.NumberingScheme.SchemeID)
                                selectedScheme = scheme;
                        }
                    }

                    // The generated-number object follows the file to its new record, so
                    // CreateGFNObjectForRecords will not make a fresh one.
                    if (oldRecordToGeneratedFileNumber.ContainsKey(oldRecord))
                    {
                        generatedFileNumber = oldRecordToGeneratedFileNumber[oldRecord];
                    }
                }
                else
                {
                    //new file name prefix & suffix
                    if (fmsDefaultNumberingScheme == null)
                        newNameWithoutScheme = DefaultNewName(oldName);
                    else
                    {
                        string generatedFileNo = string.Empty;
                        foreach (Connectivity.Request.Foundation.NumberingSchemeField field in fmsDefaultNumberingScheme.Fields)
                        {
                            // The default name is the field defaults joined in order with no
                            // extension, e.g. fields with defaults "AB" and "001" give "AB001".
                            generatedFileNo = generatedFileNo + field.DefaultValue;
                        }
                        newNameWithoutScheme = generatedFileNo;
                    }
                    selectedScheme = fmsDefaultNumberingScheme;
                }

                //check the extension
                bool supportsPartNumber = false;
                IRenameExtensionHandler renameup = GetRenameInterface(file, string.Empty);
                if (renameup != null)
                {
                    supportsPartNumber = renameup.SupportsPartNumber(oldName);
                }
                updatePartNumber = updatePartNumber && supportsPartNumber;

                EnGridRecord record = new EnGridRecord(oldName, newNameWithoutScheme, supportsPartNumber, updatePartNumber);
                record.NumberingScheme = selectedScheme;
                // When no earlier value exists, this falls back to prefix, the record's OldName
                // and suffix.
                record.NewNameWithoutScheme = StringUtils.IsNullOrEmpty(newNameWithOutScheme) ? (NumberingSchemeState.GetDefaultRenamePrefix(true) + record.OldName + NumberingSchemeState.GetDefaultRenameSuffix(true)) : newNameWithOutScheme;
                if (generatedFileNumber != null)
                {
                    m_recordToGeneratedFileNumber.Add(record, generatedFileNumber);
                }
                recordList.Add(record);
                m_fileToEnGridRecord.Add(file, record);
            }

            return recordList;
        }

        /// <summary>
        /// Generate new name for the records contains scheme and selectable
        /// </summary>
        public bool GenerateNamesForRecordsWithSchema(bool uniqueFileNameRequired, bool matchName)
        {
            // Order matters: every scheme record needs its number object before targets can be
            // chosen, and targets must be chosen before names are assigned.
            CreateGFNObjectForRecords();
            //Record to GFN object which is needed to generate the name
            Dictionary<EnGridRecord, GeneratedFileNumber> record2AimGFNObjDict = GetAimGFNObjectForRecords(uniqueFileNameRequired, matchName);
            // Returns false when no record has a positive scheme ID and a number object, so no
            // name is changed.
            if ((null == record2AimGFNObjDict.Keys) || (record2AimGFNObjDict.Keys.Count <= 0))
            {
                return false;
            }
            GenerateNameForRecords(record2AimGFNObjDict);
            return true;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Get the rename interface based on file name or link type
        /// If link is empty we use the file name as key to check the extension
        /// If link is not empty we use link as key to find out the rename handler.
        /// </summary>
        /// <param name="file"></param>
        private IRenameExtensionHandler GetRenameInterface(Connectivity.Services.Document.File file, string link)
        {
            IRenameExtensionHandler renameup = null;
            object[] hndlrs = null;

            if (Connectivity.Common.StringUtils.IsNullOrEmpty(link))
            {
                // Handlers are asked for the "document.rename" command by file name and file class
                // when there is no link, otherwise by link alone.
                hndlrs = ExplorerApp.Instance.ExtHandlerManager.GetCommandHandler("document.rename", file.Name, file.FileVersion.FileClass.ToString());
            }
            else
            {
                // Use link type to get the handler
                hndlrs = ExplorerApp.Instance.ExtHandlerManager.GetCommandHandler("document.rename", link, string.Empty);
            }

            if (hndlrs == null || hndlrs.Length == 0)
            {
                return null;
            }

            // Only the first handler offered is used; if it does not implement
            // IRenameExtensionHandler, null is returned and nothing is cached.
            renameup = hndlrs[0] as IRenameExtensionHandler;

            if (renameup == null)
            {
                return null;
            }

            System.Type renameupType = renameup.GetType();

            if (m_extensionHandlerToRenameInterface == null)
            {
                m_extensionHandlerToRenameInterface = new Dictionary<System.Type, IRenameExtensionHandler>();
            }
            else if (m_extensionHandlerToRenameInterface.ContainsKey(renameupType))
            {
                return m_extensionHandlerToRenameInterface[renameupType];
            }

            m_extensionHandlerToRenameInterface.Add(renameupType, renameup);
            return renameup;
        }

        private RenameResult RenameDWFFile(string fileNameOld, string fileNameNew)
        {
            // Returns a failed result when the source is missing, a successful one after copying,
            // and null when the target already exists.
            System.IO.FileInfo fileExistingOld = new System.IO.FileInfo(fileNameOld);
            if (!fileExistingOld.Exists)
            {
                return new RenameResult(fileNameOld, fileNameNew, false);
            }
            System.IO.FileInfo fileExistingNew = new System.IO.FileInfo(fileNameNew);
            if (!fileExistingNew.Exists)
            {
                // The old file is kept because the extension handler might need to query it again.
                System.IO.File.Copy(fileNameOld, fileNameNew);

                return new RenameResult(fileNameOld, fileNameNew, true);
            }
            else
            {
                return null; // Let it fail in the extension handler.
            }
        }

        private bool IsAllOperationSucceeded(List<RenameResult> renameResult)
        {
            // A null or empty list counts as full success; one result with Success false is enough
            // to fail.
            if (null == renameResult)
                return true;
            foreach (RenameResult result in renameResult)
            {
                if (!result.Success)
                    return false;
            }
            return true;
        }

        #endregion

        /// <returns>restrction list only</returns>
        public ArrayList ValidateRefIdData()
        {
            // Every file in the operation is sent, not only those picked by the user.
            List<File> restrictedFiles = new List<File>(m_relationsHashTable.Keys);

            // The member lists are passed in; whatever they hold afterwards is what the properties
            // expose and what the next two lines add to the removal set.
            ArrayList requestReferenceList = RequestWrapper.GetNoRefIdRestrictions(restrictedFiles, FileVersion.DependencyRelationEnum.RequiresReferenceId,
                                                                              m_restrictedFiles, m_warningRestrictions, m_filesWithWarning,
                                                                              m_parentsNeedingReferenceIds);

            // Restricted and warned files are added to the base's m_filesToBeRemoved set.
            m_filesToBeRemoved.UnionWith(m_restrictedFiles);
            m_filesToBeRemoved.UnionWith(m_filesWithWarning);

            return requestReferenceList;
        }

        /// <summary>
        /// Create a GeneratedFileNumber which stand for a file.
        /// </summary>
        private void CreateGFNObjectForRecords()
        {
            foreach (EnGridRecord record in m_fileToEnGridRecord.Values)
            {
                // Records that already have a number object, such as those carried over by
                // GetInitilizedNewNames, keep it as is.
                if ((null != record.NumberingScheme) && (record.NumberingScheme.SchemeID > 0) && !m_recordToGeneratedFileNumber.ContainsKey(record))
                {
                    List<String> fieldList = new List<string>();
                    foreach(NumberingSchemeField field in record.NumberingScheme.Fields)
                    {
                        // Field defaults are passed in the scheme's field order to seed the new
                        // number object.
                        fieldList.Add(field.DefaultValue);
                    }
                    Connectivity.Request.Foundation.GeneratedFileNumber newFileNo = new Connectivity.Request.Foundation.GeneratedFileNumber(record.NumberingScheme, fieldList);
                    m_recordToGeneratedFileNumber.Add(record, newFileNo);
                }
            }
        }

        /// <summary>
        /// In some cases we need save the partial (prefix) for reuse.
        /// For example:
        /// If we rename 10 item with same prefix. They should have the same prefix.
        /// Either they all should have that prefix generated out or all of them 
        ///  or all of them should have renameInBatchs enabled.
        ///  To identify these objects matchName withOldNameAsKey parameter is designed.
        /// 
        /// </summary>
        /// <param name="uniqueFileNameRequired"></param>
        /// <param name="matchName"></param>
        /// <returns>A dictionary record to it's reused GeneratedFileNumber object</returns>
        private Dictionary<EnGridRecord, GeneratedFileNumber> GetAimGFNObjectForRecords(bool uniqueFileNameRequired, bool matchName)
        {
            Dictionary<EnGridRecord, GeneratedFileNumber> record2AimGFNObjDict = new Dictionary<EnGridRecord, GeneratedFileNumber>();
            foreach (Connectivity.Services.Document.File file in m_fileToEnGridRecord.Keys)
            {
                EnGridRecord record = m_fileToEnGridRecord[file];
                // Records without a scheme, with a non-positive scheme ID or without a number
                // object are left out, so their NewName is never touched by generation.
                if ((record != null) && (null != record.NumberingScheme) && (record.NumberingScheme.SchemeID > 0) && m_recordToGeneratedFileNumber.ContainsKey(record)
                    && (null != m_recordToGeneratedFileNumber[record]))
                {
                    GeneratedFileNumber currentGFNObj = m_recordToGeneratedFileNumber[record];
                    foreach (EnGridRecord key in record2AimGFNObjDict.Keys)
                    {
                        //Select the target GFN obj for the record. 
                        if (matchName && (null != key.NumberingScheme) && (0 == string.Compare(key.OldName, record.OldName, true)) && key.NumberingScheme.SchemeID > 0
                            && (key.NumberingScheme.SchemeID == record.NumberingScheme.SchemeID) && null != Record2GeneratedFileNumber[key] &&
                            (0 == string.Compare(currentGFNObj.PartialNumber, Record2GeneratedFileNumber[key].PartialNumber, true)))
                        {
                            //for uniqueFileName, extension should be different
                            if ((!uniqueFileNameRequired) || (string.Compare(key.Extension, record.Extension, true) != 0))
                            {
                                if (record2AimGFNObjDict.ContainsKey(record))
                                {
                                    break;
                                }
                                else
                                {
                                    // B takes the object A was mapped to, not A's own, so a chain
                                    // of matches all share the first record's object.
                                    record2AimGFNObjDict.Add(record, record2AimGFNObjDict[key]);
                                    break;
                                }
                            }
                        }
                    }
                    //No target screen.
                    if (!record2AimGFNObjDict.ContainsKey(record))
                    {
                        record2AimGFNObjDict.Add(record, currentGFNObj);
                    }
                }
            }
            return record2AimGFNObjDict;
        }
        /// <summary>
        /// Invoke the generator to generate the file num for nameGrid.
        /// </summary>
        /// <param name="record2AimGFNObjDict"></param>
        private void GenerateNameForRecords(Dictionary<EnGridRecord, GeneratedFileNumber> record2AimGFNObjDict)
        {
            // Records are grouped by target object so each object's FinalNumber is called once;
            // three records sharing one object get a single call and the same NewName.
            Dictionary<GeneratedFileNumber, List<EnGridRecord>> sameGFNObjRecordsDict = new Dictionary<GeneratedFileNumber, List<EnGridRecord>>();
            foreach (EnGridRecord record in record2AimGFNObjDict.Keys)
            {
                GeneratedFileNumber currentGFNObj = record2AimGFNObjDict[record];
                if (!sameGFNObjRecordsDict.ContainsKey(currentGFNObj))
                {
                    sameGFNObjRecordsDict.Add(currentGFNObj, new List<EnGridRecord>());
                }
                sameGFNObjRecordsDict[currentGFNObj].Add(record);
            }
            foreach (GeneratedFileNumber tempGFNObj in sameGFNObjRecordsDict.Keys)
            {
                String finalFileNum = tempGFNObj.FinalNumber();
                foreach (EnGridRecord record in sameGFNObjRecordsDict[tempGFNObj])
                {
                    record.NewName = finalFileNum;
                }
            }
        }
    }
}
