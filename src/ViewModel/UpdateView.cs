/*
 * Regenerates the DWF visualization for one file version and puts the result back into the vault
 * as a hidden attachment. Initialize checks whether the update is allowed and loads the file's
 * child dependents. CreateDwf builds per-version records, downloads the dependents into a new
 * temporary folder and runs the generator. UploadDwfs checks name uniqueness, deletes or checks
 * out and in the DWF master, attaches the results, and copies them to an optional publish folder.
 * m_context, m_fileRecord and m_dependents carry state between these steps, so the calls must run
 * in that order, with CleanUp or Dispose removing the temporary folder last.
 */
#region "Imports"

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.Extensibility.Framework;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Forms.Helpers;
using Autodesk.DataManagement.Client.Framework.Library;
using Autodesk.DataManagement.Client.Framework.Vault;
using Autodesk.DataManagement.Client.Framework.Internal;

using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault.Interfaces;
using Connectivity.Services.Document;
using Connectivity.Explorer.Document;
using Connectivity.Request.Common.Properties;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Job.Currency;

using Attributes = Connectivity.Services.Document.File.Attributes;
using DesignVisualizationAttachmentStatus = Connectivity.Services.Document.DesignVisualizationAttachmentStatus;
using File = Connectivity.Services.Document.File;
using Folder = Connectivity.Services.Document.Folder;
using FileVersion = Connectivity.Services.Document.FileVersion;
using PropertyDefinition = Connectivity.Request.Foundation.Currency.PropertyDefinition;
using PropertyValues = Connectivity.Request.Foundation.Currency.PropertyValues;
using DWFGenerator;
using Connectivity.Request.Document;
using Connectivity.Request.Common;

#endregion // "Imports"

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// Wraps one file version's view update; each instance owns its own context, version records
    /// and temporary download folder.
    /// </summary>
    public class UpdateView : IDwfUpdateView, IDisposable
    {
        #region "Constructors"

        /// <summary>
        /// Only stores the version; the context, records and dependents are all built later, on
        /// demand.
        /// </summary>
        public UpdateView(FileVersion fileVersion)
        {
            m_fileVersion = fileVersion;
        }

        /// <summary>
        /// With the flag set, CheckGeneralRestrictions lets the selected version through even when
        /// it is the working copy of a checked-out file.
        /// </summary>
        public UpdateView(
            FileVersion fileVersion,
            bool bIgnoreCheckedOutRestrictionCheck 
        ) : this(fileVersion)
        {
            m_bIgnoreCheckedOutRestrictionCheck = bIgnoreCheckedOutRestrictionCheck;
        }

        #endregion //  "Constructors"

        #region "Methods"

        /// <summary>
        /// Built once from the version's name and file class, then cached. GetRestrictions,
        /// GetChildDependents and the DWF steps read m_context directly, so this getter must run
        /// first. CheckGeneralRestrictions reads it, which makes Initialize a safe first call.
        /// </summary>
        public UpdateViewContext Context
        {
            get
            {
                if (m_context != null)
                    return m_context;

                m_context = UpdateViewContextExtensions.CreateContext(
                    m_fileVersion.Name,
                    m_fileVersion.FileClass.ToString()
                );

                return m_context;
            }
        }

        /// <summary>
        /// CreateDwf sets this to a new GUID-named temporary directory; Dispose deletes whatever
        /// folder it names.
        /// </summary>
        public string DownloadDirectory { get; set; }

        public FileVersion SelectedFileVersion
        {
            get { return m_fileVersion; }
        }

        public FileRecord FileRecord
        {
            get { return m_fileRecord; }
        }

        /// <summary>
        /// Defaults to INVALIDID (-1) and is passed unchanged into the context's restriction check.
        /// </summary>
        public long ProjectFileVersionId
        {
            get { return m_projectFileVersionId; }
            set { m_projectFileVersionId = value; }
        }

        public IMultiSiteSyncProvider MultiSiteSyncProvider { get; set; }
        /// <summary>
        /// When null, the cancellation checks in CreateDwf and UploadDwfs are skipped and every
        /// step runs.
        /// </summary>
        public ICommonProgressReporter ProgressReporter { get; set; }

        /// <summary>
        /// Dependents are fetched only when no general restriction was found, so a blocked file
        /// never triggers that query.
        /// </summary>
        public RestrictionReasonPairs Initialize()
        {
            RestrictionReasonPairs restrictions = CheckGeneralRestrictions();

            if (restrictions.Count == 0)
                GetChildDependents();

            return restrictions;
        }

        /// <summary>
        /// Loaded lazily. GetChildDependents reads m_context without creating it, so Context or
        /// Initialize must have been used first.
        /// </summary>
        public IEnumerable<FileOperationRecord> ChildDependents
        {
            get
            {
                if (m_dependents == null)
                    GetChildDependents();

                return m_dependents;
            }
        }

        /// <summary>
        /// Runs preparation, dependent download and generation in that order. Cancellation is
        /// checked between stages, and a cancel returns the (usually empty) list with isCancelled
        /// set. Generation failures other than restrictions come out as a ClientException from
        /// CreateDwfImpl.
        /// </summary>
        public RestrictionReasonPairs CreateDwf(out bool isCancelled)
        {
            isCancelled = false;

            // PrepareData rebuilds m_fileRecord, which every later step, including UploadDwfs,
            // relies on.
            RestrictionReasonPairs restrictions = PrepareData();
            if (restrictions != null && restrictions.Count > 0)
                return restrictions;

            if (ProgressReporter != null && ProgressReporter.CancellationPending)
            {
                isCancelled = true;
                return restrictions;
            }

            // Every call makes a fresh folder named by a new GUID, so runs never share downloaded
            // files.
            DownloadDirectory = FileSystemRequest.GetTemporaryDirectory(Guid.NewGuid().ToString()).FullName;
            Context.DownloadDependents(DownloadDirectory);

            if (ProgressReporter != null && ProgressReporter.CancellationPending)
            {
                isCancelled = true;
                return restrictions;
            }

            // On success the generated file is recorded on the selected version's record for the
            // upload step.
            restrictions = CreateDwfImpl();
            if (restrictions != null && restrictions.Count > 0)
                return restrictions;

            if (ProgressReporter != null && ProgressReporter.CancellationPending)
                isCancelled = true;

            return restrictions;
        }

        /// <summary>
        /// Checks name uniqueness, uploads, attaches, then copies to the publish folder.
        /// Cancellation is checked only before the upload starts, so once vault changes begin they
        /// run to completion or to the first restriction.
        /// </summary>
        public RestrictionReasonPairs UploadDwfs(out bool isCancelled)
        {
            isCancelled = false;

            RestrictionReasonPairs restrictions = CheckUniqueFileNameRestrictions();
            if (restrictions != null && restrictions.Count > 0)
                return restrictions;

            if (ProgressReporter != null && ProgressReporter.CancellationPending)
            {
                isCancelled = true;
                return restrictions;
            }

            // UploadDwfsImp returns false when a delete fails or any restriction was collected;
            // either case stops before attaching.
            if (!UploadDwfsImp(out restrictions) || (restrictions != null && restrictions.Count > 0))
                return restrictions;

            restrictions = AttachDwfs();
            if (restrictions != null && restrictions.Count > 0)
                return restrictions;

            // Runs only when attaching produced no restriction.
            CopyToPublishFolder();

            return restrictions;
        }

        /// <summary>
        /// Errors from releasing the generator are swallowed so that cleanup of the download folder
        /// still happens. Passing cleanupDownload false keeps the temporary folder on disk.
        /// </summary>
        public void CleanUp(bool alwaysRelease = true, bool cleanupDownload = true)
        {
            try
            {
                DWFCreateCenter.Instance.Release(alwaysRelease);
            }
            catch { }

            if (cleanupDownload)
                Dispose();
        }

        #endregion "Methods"

        #region "Private Methods"

        //  The general restrictions are:
        //  - It is a non-cloaked file
        //  - It is not checked out
        //  - The file version associated DWF file is not checked out or locked
        //  - The extension handler supporting the public file class of the file
        //  - Any public file class specific restrictions when updating for a DWF
        private RestrictionReasonPairs CheckGeneralRestrictions()
        {
            // Checks stop at the first category that applies: a cloaked file skips the checked-out
            // and DWF checks, and any hit skips the context checks.
            RestrictionReasonPairs restrictions = new RestrictionReasonPairs();

            if (m_fileVersion.File.Cloaked)
            {
                restrictions.Add(
                    m_fileVersion.Name,
                    Resource.fileIsInaccessible
                );
            }
            else if (!m_bIgnoreCheckedOutRestrictionCheck && m_fileVersion.File.CheckedOut && (m_fileVersion.VersionNumber > m_fileVersion.File.MaxCheckedInVersionNumber))
            {
                restrictions.Add(m_fileVersion.Name, Resource.cannotAddDwf);
            }
            else
            {
                // The existing DWF can add two reasons at once, one for being checked out and one
                // for being locked.
                FileVersion dwfFileVersion = RequestWrapper.GetAssociatedDWFFileVersionRequestWrapper(m_fileVersion);

                if (dwfFileVersion != null && dwfFileVersion.File.CheckedOut)
                    restrictions.Add(
                        m_fileVersion.Name,
                        Resource.cannotUpdateViewWhenVisFileCheckedOut
                    );

                if (dwfFileVersion != null && dwfFileVersion.File.Locked)
                    restrictions.Add(
                        m_fileVersion.Name,
                        Resource.cannotUpdateViewWhenVisFileIsLocked
                    );
            }

            if (restrictions.Count == 0)
            {
                try
                {
                    // Reading Context here creates m_context, which the else branch then uses
                    // through the field.
                    if (Context.CanUpdateView(m_fileVersion) == false)
                    {
                        restrictions.Add(m_fileVersion.Name, Resource.NoVisualizationForNonCadFiles);
                    }
                    else
                    {
                        restrictions.AddRange(m_context.GetRestrictions(
                            m_fileVersion,
                            GetSupportsRevisions(),
                            GetIncludeHidden(),
                            m_projectFileVersionId
                        ));
                    }
                }
                catch (Exception e)
                {
                    restrictions.Add(
                        m_fileVersion.Name,
                        ExceptionParser.GetMessage(e)
                    );
                }
            }

            return restrictions;
        }

        private bool GetSupportsRevisions()
        {
            // Stays false when the update-view provider service or its provider is not registered.
            bool supportsRevisions = false;

            IUpdateViewProviderService updateViewProviderService =
                CommonApp.Instance.Services.Get<IUpdateViewProviderService>();

            if (updateViewProviderService != null)
            {
                if (updateViewProviderService.Provider != null)
                {
                    supportsRevisions = updateViewProviderService.Provider.SupportsRevision;
                }
            }

            return supportsRevisions;
        }

        private bool GetIncludeHidden()
        {
            // Hidden files are included in dependency and restriction queries only when the
            // visibility setting equals the Hidden attribute.
            return HiddenFilesVisibility.Setting == Attributes.Hidden;
        }

        /// <summary>
        /// Uses m_context directly, so Context or Initialize must run before this public call.
        /// </summary>
        public List<RestrictionReasonPair> GetRestrictions()
        {
            return m_context.GetRestrictions(
                m_fileVersion,
                GetSupportsRevisions(),
                GetIncludeHidden(),
                m_projectFileVersionId
            );
        }

        private void GetChildDependents()
        {
            // Replaces any earlier list. CreateDwfImpl and GetDepsNewestCheckinDate both read the
            // result.
            m_dependents = m_context.GetChildDependents(
                m_fileVersion,
                GetSupportsRevisions(),
                GetIncludeHidden()
            );
        }

        //  The "prepare data" step owns:
        //  - Retrieval of all the file version DWF attachment and its contents (file name, comment, modified date)
        //  - Setting up of an appropriate data structure to eventually handle the user's choices
        private RestrictionReasonPairs PrepareData()
        {
            // A new FileRecord is created on every call, discarding the version data of any
            // earlier run.
            m_fileRecord = new FileRecord(m_fileVersion);

            //  Create all the version records
            List<FileVersion> versions = RequestWrapper.GetFileVersionsRequestWrapper(
                m_fileVersion.File,
                false
            );

            // One record is made per version of the file; only the record matching the selected
            // version id is flagged NeedsDwf.
            foreach (FileVersion fileVersionX in versions)
            {
                VersionRecord record = new VersionRecord();

                record.Version = fileVersionX;
                if (fileVersionX.Id == m_fileVersion.Id)
                {
                    record.NeedsDwf = true;
                }

                m_fileRecord.VersionData.Add(record);
            }

            //  Sort by file version number
            m_fileRecord.VersionData.Sort(new VersionRecordComparer());

            //  For each version record, populate its optional downloaded DWF
            foreach (VersionRecord record in m_fileRecord.VersionData)
            {
                // Each version's current DWF is looked up. For versions that have one, it is keyed
                // by host version id in DwfAttachments, and its date, comment and the host's
                // attachment status are kept so a re-added copy can restore them.
                record.PreviousDwf = RequestWrapper.GetAssociatedDWFFileVersionRequestWrapper(record.Version);
                if (record.HasDwf)
                {
                    m_fileRecord.DwfAttachments.Add(record.Version.Id, record.PreviousDwf);

                    record.PreviousModDate = record.PreviousDwf.LastModDate;
                    record.PreviousComment = record.PreviousDwf.Comment;
                    record.PreviousDwfVizStatus = record.Version.FileAttachmentStatus;
                }
            }

            // Preparation ends with checks for cloaked, checked-out or name-clashing DWFs; a
            // non-empty result stops CreateDwf.
            return CheckAttachmentRestrictions();
        }

        //  The "create DWF data" step owns:
        //  - Downloading of all the dependents
        //  - Generating the DWF
        private RestrictionReasonPairs CreateDwfImpl()
        {
            // When the user chose to keep existing DWFs, those of the other versions are
            // downloaded now so they can be uploaded again.
            if (m_fileRecord.ReAddExistingDwfs())
            {
                DownloadPreviousDwfs();
            }

            VersionRecord versionRecordToGenerate = null;
            // Finds the first record flagged NeedsDwf; PrepareData flags only the selected
            // version.
            foreach (VersionRecord record in m_fileRecord.VersionData)
            {
                if (record.NeedsDwf)
                {
                    versionRecordToGenerate = record;
                    break;
                }
            }

            // Without a flagged record there is nothing to generate, so an UNKNOWN publish failure
            // is reported as a restriction.
            if (versionRecordToGenerate == null)
            {
                RestrictionReasonPairs _restrictions = new RestrictionReasonPairs();
                _restrictions.Add(
                    m_fileVersion.Name,
                    Util.GetPublishFailureMessage(DWFGeneratorStatusEnum.UNKNOWN)
                );
                return _restrictions;
            }

            // The dependents list must already be loaded. The match is the record for the selected
            // version itself, which carries the dependents the generator needs.
            FileOperationRecord record1 = m_dependents.Find(
                delegate(FileOperationRecord record) { return record.FileVersion.Equals(m_fileVersion); }
            );
            
            // Generates into DownloadDirectory using the cached publish options XML.
            CreateDwfFileResult result = m_context.CreateDwfFile(
                record1,
                DownloadDirectory,
                PublishOptionsCache.Instance.OptionsXml
            );

            //  if a version name is being used separately from the file name
            //  queue up the move to that version name instead of the generated file name
            if (record1.FileVersion.Name != record1.FileVersion.VersionName)
            {
                // For example, generated ".../part.dwf" with VersionName "part_v2" is moved to
                // ".../part_v2.dwf", and the result is rebuilt around the new path with the same
                // status.
                string ext = Path.GetExtension(result.DwfGeneratorResult.Names?.FirstOrDefault());
                string versionPath =  Path.Combine(
                    Path.GetDirectoryName(result.DwfGeneratorResult.Names?.FirstOrDefault()),
                    record1.FileVersion.VersionName
                    ) + ext;
                 System.IO.File.Move(result.DwfGeneratorResult.Names?.FirstOrDefault(), versionPath);

                result.DwfGeneratorResult = new DWFGeneratorResult(result.DwfGeneratorResult.Status, versionPath);
            }

            // Restrictions from generation are returned before the status is looked at.
            if (result.Restrictions.Count > 0)
                return result.Restrictions;

            DWFGeneratorStatusEnum status = result.DwfGeneratorResult.Status;
            // On success the record takes the new file, the current time as its date, Published
            // status and the standard update comment. AddDwfToVault and AttachDwfs later use these
            // values.
            if (status == DWFGeneratorStatusEnum.SUCCESS)
            {
                versionRecordToGenerate.GeneratedDwf = new FileInfo(result.DwfGeneratorResult.Names?.FirstOrDefault());
                versionRecordToGenerate.PreviousModDate = DateTime.Now;
                versionRecordToGenerate.PreviousDwfVizStatus = DesignVisualizationAttachmentStatus.Published;
                versionRecordToGenerate.PreviousComment = Resource.UpdateViewComment;
            }
            else
            {
                // Any non-success status is thrown rather than returned, so callers of CreateDwf
                // must handle a ClientException.
                throw new ClientException(Util.GetPublishFailureMessage(status));
            }

            return result.Restrictions;
        }

        private RestrictionReasonPairs CheckUniqueFileNameRestrictions()
        {
            RestrictionReasonPairs restrictions = new RestrictionReasonPairs();

            // When the vault does not require unique file names, the check is skipped and an empty
            // list is returned.
            if (!RequestWrapper.GetUniqueFileNameRequiredRequestWrapper())
                return restrictions;

            List<Folder> uniqueFileNameRestrictionExcludedFolders =
                DuplicateFileUtil.GetUniqueFileNameExcludedFolders();

            // Also skipped when the file's first parent folder lies inside a folder excluded from
            // the uniqueness rule.
            if (Connectivity.Common.Utilities.DoesPathExistInGivenVaultFolders(
                RequestWrapper.GetParentFolders(m_fileVersion.File)[0].FullName,
                uniqueFileNameRestrictionExcludedFolders
            ))
                return restrictions;

            // Master id of the first existing DWF attachment, or -1 when none. A duplicate with
            // this master is the file's own DWF, not a clash.
            long currentVersionMasterId = INVALIDID;
            if (m_fileRecord != null &&
                m_fileRecord.DwfAttachments != null &&
                m_fileRecord.DwfAttachments.Count > 0)
            {
                currentVersionMasterId = m_fileRecord.DwfAttachments.ElementAt(0).Value.MasterId;
            }

            string[] excludedDwfTypeMappingList = DuplicateFileUtil.GetUniqueFileNameExcludedExts();
            List<string> dwfFileNames = new List<string>(m_fileRecord.VersionData.Count);

            //  Check the file names we would like to upload against the alreay existing DWF type files
            foreach (VersionRecord vRecord in m_fileRecord.VersionData)
            {
                // The candidate name is the downloaded DWF when re-adding, else the generated one.
                // Records with neither contribute nothing.
                string fileName = string.Empty;

                if (vRecord.DownloadedDwf != null && m_fileRecord.ReAddExistingDwfs())
                {
                    fileName = vRecord.DownloadedDwf.Name;
                }
                else if (vRecord.GeneratedDwf != null)
                {
                    fileName = vRecord.GeneratedDwf.Name;
                }

                // Names whose extensions are excluded from the uniqueness rule are not checked.
                if (!fileName.Equals(string.Empty) && !Connectivity.Common.Utilities.DoesFileExtensionExistInGivenExtList(fileName, excludedDwfTypeMappingList))
                {
                    dwfFileNames.Add(fileName);
                }
            }

            // The outer loop pairs each returned list with dwfFileNames by position through index.
            List<List<FileVersion.Path>> realDupFilepathLists =
                DuplicateFileUtil.GetRealDuplicateFilePathLists(dwfFileNames.ToArray(), uniqueFileNameRestrictionExcludedFolders);

            //  Check the iterate and check the duplicated DWF attachments and compare their master Ids.
            //  If a preexisting DWF is not the one we've downloaded then it is a true dup file.  Inform
            //  the user of the duplication.  Only check the preexisting DWF duplicates (i.e. the downloaded
            //  DWF path list), since we don't know the the newly generated files(Item) will be located. 
            int index = 0;
            foreach (List<FileVersion.Path> pathList in realDupFilepathLists)
            {
                foreach (FileVersion.Path path in pathList)
                {
                    // Each duplicate path owned by another master adds one restriction named by
                    // the DWF without its extension, e.g. "part_v2.dwf" gives "part_v2".
                    if (path.File.MasterId != currentVersionMasterId)
                    {
                        restrictions.Add(Path.GetFileNameWithoutExtension(dwfFileNames[index]),
                            Resource.NonUniqueVisualizationError);
                    }
                }

                index++;
            }

            return restrictions;
        }

        //  The "upload DWF data" step owns:
        //  - Removal of any DWFs as appropriate
        //  - Addition of the new DWFs to the Vault
        //  - Completing the designation of the relationship between parent file and its child DWF
        private bool UploadDwfsImp(out RestrictionReasonPairs restrictions)
        {
            // Restrictions gathered here decide the return value; a false return also happens
            // directly when a delete fails.
            restrictions = new RestrictionReasonPairs();

            // Maps host version id to that version's current DWF version, as built by PrepareData.
            Dictionary<long, FileVersion> pDwfAttachments = m_fileRecord.DwfAttachments;

            //  Delete the master DWFs if confirmed
            File dwfFileMaster = null;
            FileVersion dwfPreviousFileVersion = null;
            Folder[] parentFolders = RequestWrapper.GetParentFolders(m_fileVersion.File);
            Folder dwfParentFolder = parentFolders[0];
            List<long> deleted_ids = new List<long>();
            bool bDwfWithDifferentFileNameFound = false;
            // When the originals are to be deleted, they are first detached from their hosts. If a
            // delete fails or throws a vault error, they are reattached before leaving.
            if (m_fileRecord.DeleteOriginalDwfs())
            {
                AttachOrDetachOriginalDwfs(true);
                if (pDwfAttachments.Count > 0)
                {
                    foreach (KeyValuePair<long, FileVersion> pair in pDwfAttachments)
                    {
                        dwfPreviousFileVersion = pair.Value;
                        dwfFileMaster = dwfPreviousFileVersion.File;
                        if (dwfFileMaster != null)
                        {
                            //  This may have been deleted already if the file version number between
                            //  the DWF and the parent match
                            if (!deleted_ids.Contains(dwfFileMaster.MasterId))
                            {
                                try
                                {
                                    bool deleted = DeleteFile(dwfFileMaster, restrictions);
                                    if (!deleted)
                                    {
                                        AttachOrDetachOriginalDwfs(false);
                                        return false;
                                    }

                                    deleted_ids.Add(dwfFileMaster.MasterId);
                                }
                                catch (VaultServiceErrorException)
                                {
                                    AttachOrDetachOriginalDwfs(false);
                                    throw;
                                }
                            }

                            dwfFileMaster = null;
                            // After deletion no master remains, and the flag sends control into
                            // the clearing step below.
                            bDwfWithDifferentFileNameFound = true;
                        }
                    }
                }
            }
            else if (pDwfAttachments.Count > 0)
            {
                // When the originals are kept, the first attachment's master becomes the file to
                // check out and in.
                dwfFileMaster = pDwfAttachments.ElementAt(0).Value.File;
            }

            m_fileRecord.VersionData.Sort(new VersionRecordComparer());

            //  Rename and Move to file name if a DWF with a different file name exists
            if (bDwfWithDifferentFileNameFound || dwfFileMaster == null)
            {
                string fileName = string.Empty;

                //  Get the name of the file that should be used for the final file name
                foreach (VersionRecord record in m_fileRecord.VersionData)
                {
                    // Read as (re-adding and downloaded) or generated. The first matching record
                    // by version order supplies the name, and its generated DWF wins over a
                    // downloaded one.
                    if (m_fileRecord.ReAddExistingDwfs() && record.DownloadedDwf != null ||
                        record.GeneratedDwf != null)
                    {
                        if (record.GeneratedDwf != null)
                        {
                            fileName = record.GeneratedDwf.Name;
                            break;
                        }
                        else
                        {
                            fileName = record.DownloadedDwf.Name;
                            break;
                        }
                    }
                }
                foreach (Folder folderX in parentFolders)
                {
                    // An existing file at that name under the first parent folder is deleted
                    // permanently so the coming add does not collide; a failed delete ends the
                    // upload with false.
                    List<File> files_by_path = RequestWrapper.FindFilesByPaths(
                        new List<string>(1) { dwfParentFolder.FullName + "/" + fileName }
                    );

                    File file_by_path = files_by_path[0];
                    if (file_by_path != null)
                    {
                        bool deleted = DeleteFile(file_by_path, restrictions);
                        if (!deleted)
                        {
                            return false;
                        }

                        bDwfWithDifferentFileNameFound = true;
                    }
                }
            }

            // Records are handled in version order. dwfFileMaster is passed by reference, so the
            // first add becomes the master that later versions are checked in against.
            foreach (VersionRecord record in m_fileRecord.VersionData)
            {
                try
                {
                    if (record.DownloadedDwf != null && m_fileRecord.ReAddExistingDwfs())
                    {
                        AddDwfToVault(record, record.DownloadedDwf, ref dwfFileMaster, parentFolders, dwfParentFolder, restrictions);
                    }
                    else if (record.GeneratedDwf != null)
                    {
                        AddDwfToVault(record, record.GeneratedDwf, ref dwfFileMaster, parentFolders, dwfParentFolder, restrictions);
                    }
                }
                catch (VaultServiceErrorException ve)
                {
                    // Error 303 is rethrown; any other vault error becomes a restriction worded
                    // for a generated or a re-added DWF.
                    if (ve.ErrorCode == 303)
                        throw;

                    string msg = ExceptionParser.GetMessage(ve);
                    if (record.GeneratedDwf != null)
                    {
                        restrictions.Add(
                            record.Version.Name,
                            string.Format(Resource.updateViewAddGeneratedFailure, msg)
                        );
                    }
                    else
                    {
                        restrictions.Add(
                            record.Version.Name,
                            string.Format(Resource.updateViewAddPreviousFailure, msg)
                        );
                    }
                }
                catch (ExtensionException ee)
                {
                    // An extension error without details records its message. Otherwise each
                    // detail is recorded as "Source : Message".
                    if (ee == null || ee.Restrictions == null || ee.Restrictions.Count() == 0)
                    {
                        restrictions.Add(
                            record.Version.Name,
                            ee.Message
                        );
                    }
                    else
                    {
                        foreach (ExtensionRestriction restriction in ee.Restrictions)
                        {
                            restrictions.Add(
                                record.Version.Name,
                                string.Format(
                                    string.Format("{0} : {1}", restriction.Source, restriction.Message)
                                )
                            );
                        }
                    }
                }
            }

            // Succeeds only when no record produced a restriction.
            return restrictions.Count == 0;
        }

        //  The "attach DWF" step owns:
        //  - Adding an attachment to the file version pointing to the DWF for each file version that has a new DWF
        private RestrictionReasonPairs AttachDwfs()
        {
            RestrictionReasonPairs restrictions = new RestrictionReasonPairs();

            foreach (VersionRecord record in m_fileRecord.VersionData)
            {
                try
                {
                    // Attaches each uploaded DWF to its host. For a generated DWF, the status
                    // saved on the record is then reapplied unless it is Unpublished; after
                    // generation that saved status is Published.
                    if (record.UploadedDwf != null)
                    {
                        RequestWrapper.AddDesignVisualizationFileAttachment(record.Version, record.UploadedDwf, false);

                        if (record.PreviousDwfVizStatus != DesignVisualizationAttachmentStatus.Unpublished &&
                            record.GeneratedDwf != null)
                        {
                            RequestWrapper.SetDesignVisualizationAttachmentStatus(
                                record.Version,
                                record.PreviousDwfVizStatus
                            );
                        }
                    }
                    else if (record.GeneratedDwf != null)
                    {
                        restrictions.Add(
                            record.Version.Name,
                            string.Format(
                                Resource.updateViewFileNotUploadedFailure,
                                record.Version.VersionNumber
                            )
                        );
                    }
                }
                catch (VaultServiceErrorException ve)
                {
                    string msg = ExceptionParser.GetMessage(ve);
                    restrictions.Add(
                        record.Version.Name,
                        string.Format(
                            Resource.updateViewAttachFileFailure,
                            record.Version.VersionNumber,
                            msg
                        )
                    );
                }
            }

            return restrictions;
        }

        //  The "copy to publish folder" step owns:
        //  - Copying all (from most recent to least) generated DWFs into a predefined destination folder
        private void CopyToPublishFolder()
        {
            // Highest checked-in version number among the uploaded DWF files, or -1 when none was
            // uploaded. The internal copy uses it to pick which copy may overwrite.
            int maxCheckedInVersion = -1;
            foreach (VersionRecord vRecord in m_fileRecord.VersionData)
            {
                if (vRecord.UploadedDwf != null &&
                    vRecord.UploadedDwf.File.MaxCheckedInVersionNumber > maxCheckedInVersion)
                {
                    maxCheckedInVersion = vRecord.UploadedDwf.File.MaxCheckedInVersionNumber;
                }
            }

            foreach (VersionRecord vRecord in m_fileRecord.VersionData)
            {
                // Only generated DWFs are copied, and only when the publish folder option is on.
                if (vRecord.GeneratedDwf != null &&
                    PublishOptionsCache.Instance.EnableDwfPublishFolder)
                {
                    string folderLocation = PublishOptionsCache.Instance.DwfPublishFolderLocation;
                    // An empty location ends the whole method, not just this record.
                    if (string.IsNullOrEmpty(folderLocation))
                        return;

                    DirectoryInfo di = new DirectoryInfo(folderLocation);
                    if (!di.Exists)
                    {
                        FileSystemRequest.CreateLocalDirectory(di.FullName);
                    }

                    // With folder structure enabled, the vault folder path is recreated under the
                    // publish folder one level at a time. parentDi ends at the deepest level,
                    // which becomes the target.
                    if (PublishOptionsCache.Instance.DwfPublishFolderStructure)
                    {
                        Folder[] parentFolders = RequestWrapper.GetParentFolders(m_fileVersion.File);

                        foreach (Folder folderX in parentFolders)
                        {
                            VirtualFolder vFolder =
                              VirtualFolder.FromVirtualFolderPath(folderX.FullName);

                            DirectoryInfo parentDi = null;
                            foreach (VirtualFolder vSubFolder in vFolder.GetSubFolderPaths())
                            {
                                string subPath = vSubFolder.FormLocalPath(di.FullName);

                                parentDi = new DirectoryInfo(subPath);
                                if (!parentDi.Exists)
                                {
                                    FileSystemRequest.CreateLocalDirectory(parentDi.FullName);
                                }
                            }

                            if (parentDi != null)
                            {
                                string fullpathWithFilename = parentDi.FullName + vRecord.GeneratedDwf.Name;
                                CopyToPublishFolderInternal(vRecord, fullpathWithFilename, maxCheckedInVersion);
                            }
                        }
                    }
                    else
                    {
                        string fullpathWithFilename = string.Empty;

                        // A location that already ends in a separator is joined by plain
                        // concatenation; any other is joined with Path.Combine.
                        if (folderLocation.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            fullpathWithFilename = folderLocation + vRecord.GeneratedDwf.Name;
                        }
                        else
                        {
                            fullpathWithFilename = Path.Combine(folderLocation, vRecord.GeneratedDwf.Name);
                        }

                        CopyToPublishFolderInternal(vRecord, fullpathWithFilename, maxCheckedInVersion);
                    }
                }
            }
        }

        private void CopyToPublishFolderInternal(VersionRecord record, string fullpathWithFilename, int maxCheckedInVersion)
        {
            // Writes when the uploaded DWF is the newest checked-in version or when no file is
            // there yet. For example, with maximum 4, version 4 overwrites, while version 3 is
            // written only if the file is missing.
            bool fileExists = System.IO.File.Exists(fullpathWithFilename);

            if ((record.UploadedDwf.VersionNumber == maxCheckedInVersion) || !fileExists)
            {
                // The DWF for a higher version of the VersionRecord.Version exists or not
                // Try to (over) write the generated DWF to the publish folder
                //
                // File conflict resolution
                // Rule applied here - Always overwrite the file if a DWF for  the record.Version.Id 
                // being is processed already exists in the filestore based on VersionRecord.UploadedDwf
                // If it is a new revision then allow the generated DWF fo overwrite the older revision  
                // If it is an older  revision (or  partner file?) allow the generated DWF for the older revision carry forward to teh publish folder
                // Why suppress other excepetions? as far as the final result that file does not exist is concern, move on :
                try
                {
                    if (fileExists)
                    {
                        // Attributes are reset to Normal so that a read-only copy left by an
                        // earlier publish can be overwritten.
                        FileSystemRequest.SetFileAttributes(fullpathWithFilename, FileAttributes.Normal);
                    }
                    // Copy errors are swallowed, so a failed publish copy never fails the upload.
                    FileSystemRequest.CopyLocalFile(record.GeneratedDwf.FullName, fullpathWithFilename, true);
                }
                catch (Exception)
                {
                    // Suppress the exception
                }
            }
        }

        private void DownloadPreviousDwfs()
        {
            // Maps host version id to record so each DWF attachment can find its host.
            Dictionary<long, VersionRecord> recordDict = m_fileRecord.GetVersionDictionary();
            foreach (KeyValuePair<long, FileVersion> pair in m_fileRecord.DwfAttachments)
            {
                long id = pair.Key;
                FileVersion dwfFileVersion = pair.Value;

                FileVersion hostFileVersion = null;
                VersionRecord recordFileVersion = null;
                if (recordDict.ContainsKey(id))
                {
                    recordFileVersion = recordDict[id];
                    hostFileVersion = recordFileVersion.Version;

                    //  Don't download - we're going to recreate this DWF
                    if (!recordFileVersion.NeedsDwf)
                    {
                        //  Create a version folder
                        string verFolder = "V" + hostFileVersion.VersionNumber.ToString(); // i.e. V2, V3, etc.
                        // For example, host version 3 downloads to DownloadDirectory\V3\ under the
                        // DWF's version name, which keeps copies from different versions apart.
                        string verFullLocation = Path.Combine(DownloadDirectory, verFolder);

                        string dwfFullDownloadLocation = Path.Combine(verFullLocation, dwfFileVersion.VersionName);

                        try
                        {
                            RequestWrapper.DownloadFileVersionRequestWrapper(
                                dwfFileVersion,
                                dwfFullDownloadLocation, this.MultiSiteSyncProvider
                            );
                        }
                        catch
                        {
                            //  if we can't download a DWF we can still move on
                            continue;
                        }

                        recordFileVersion.DownloadedDwf = new FileInfo(dwfFullDownloadLocation);
                    }
                }
            }
        }

        private RestrictionReasonPairs CheckAttachmentRestrictions()
        {
            RestrictionReasonPairs restrictions = new RestrictionReasonPairs();

            //  Go down backwards to find checkedout or cloaked DWFs
            m_fileRecord.VersionData.Sort(new VersionRecordComparer());
            for (int i = m_fileRecord.VersionData.Count - 1; i > -1; --i)
            {
                VersionRecord versionRecord = m_fileRecord.VersionData[i];
                if (versionRecord.HasDwf)
                {
                    if (versionRecord.IsDwfAttachmentCloaked)
                    {
                        RestrictionReasonPair restriction = new RestrictionReasonPair();
                        restriction.Restriction = m_fileVersion.Name;
                        restriction.Reason = string.Format(
                            Resource.visualizationFileIsInaccessible,
                            versionRecord.PreviousDwf.Name
                        );
                        restrictions.Add(restriction);
                    }

                    if (!versionRecord.IsDwfAttachmentCheckedOut)
                        break;

                    //  Must be checkedout
                    string checkedOutUser = "?";
                    PropertyDefinition propDef = CachedPropertyList.GetPropertyDefinition("CheckoutUserName");
                    if (propDef != null)
                    {
                        PropertyValues pVals = RequestWrapper.GetPropertyValuesWrapper(
                            new List<Connectivity.Request.Foundation.Currency.IEntity>(1) { versionRecord.PreviousDwf },
                            new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>(1) { propDef }
                        );

                        object value = pVals.GetValue(versionRecord.PreviousDwf, propDef);
                        if (value != null)
                            checkedOutUser = value.ToString();
                    }

                    // A checked-out DWF is reported by name and stops the search.
                    RestrictionReasonPair restriction1 = new RestrictionReasonPair();
                    restriction1.Restriction = m_fileVersion.Name;
                    restriction1.Reason = string.Format(
                        Resource.visualizationFileIsCheckedout,
                        versionRecord.PreviousDwf.Name
                    );
                    restrictions.Add(restriction1);

                    break;
                }
            }

            // Keys are lower-case names and values keep the original case, so versions whose names
            // differ only in case produce one path. Each version to be given a DWF contributes
            // both .dwf and .dwfx, e.g. "Part_v2.dwf" and "Part_v2.dwfx".
            Dictionary<string, string> typeMappingList = new Dictionary<string, string>();
            // Ends as the master of the last record in version order that has a previous DWF, or
            // -1 if none does.
            long curVersionMasterId = INVALIDID;
            foreach (VersionRecord vRecord in m_fileRecord.VersionData)
            {
                if ((m_fileRecord.ReAddExistingDwfs() && vRecord.HasDwf) || vRecord.NeedsDwf)
                {
                    if (vRecord.PreviousDwf != null)
                        curVersionMasterId = vRecord.PreviousDwf.MasterId;

                    string dwfFileName = vRecord.Version.VersionName + ".dwf";
                    string dwfxFileName = vRecord.Version.VersionName + ".dwfx";
                    string dwfFileNameKey = dwfFileName.ToLower();
                    string dwfxFileNameKey = dwfxFileName.ToLower();

                    if (!typeMappingList.ContainsKey(dwfFileNameKey))
                    {
                        typeMappingList.Add(dwfFileNameKey, dwfFileName);
                    }
                    if (!typeMappingList.ContainsKey(dwfxFileNameKey))
                    {
                        typeMappingList.Add(dwfxFileNameKey, dwfxFileName);
                    }
                }
            }

            if (typeMappingList.Count > 0)
            {
                Folder[] parentFolders = RequestWrapper.GetParentFolders(m_fileVersion.File);
                foreach (Folder folderX in parentFolders)
                {
                    //  Create a list of the possible DWF FULL paths - files pd_v1.dwf and new_v1.dwf possibly
                    //  exist in the datastore, then compare the two master Ids.
                    List<string> dwfGlobalPaths = new List<string>(typeMappingList.Count);
                    foreach (string dwfNameX in typeMappingList.Values)
                    {
                        dwfGlobalPaths.Add(folderX.FullName + "/" + dwfNameX);
                    }

                    // Results line up with dwfGlobalPaths by index, so each found file can be
                    // reported with its path.
                    List<File> files_by_path = RequestWrapper.FindFilesByPaths(dwfGlobalPaths);

                    for (int i = 0; i < files_by_path.Count; ++i)
                    {
                        File file_by_path = files_by_path[i];
                        string path = dwfGlobalPaths[i];

                        // A file at a candidate path with a different master would clash with the
                        // DWF about to be added.
                        if (file_by_path != null &&
                            file_by_path.MasterId != curVersionMasterId
                            )
                        {
                            // A visible file or a non-visualization file always clashes. A hidden
                            // visualization clashes only when some parent still depends on it, so
                            // an orphaned one is not reported.
                            if (!file_by_path.Hidden || file_by_path.FileVersion.FileClass != FileClassification.DesignVisualization)
                            {
                                RestrictionReasonPair restriction = new RestrictionReasonPair();
                                restriction.Restriction = m_fileVersion.Name;
                                restriction.Reason = string.Format(
                                    Resource.updateViewFileExistsError,
                                    path,
                                    folderX.FullName
                                );
                                restrictions.Add(restriction);
                            }
                            else
                            {
                                List<FileVersion> fileVersions = new List<FileVersion>() { file_by_path.FileVersion };

                                List<List<FileVersion.Dependency>> lDependencies = RequestWrapper.GetLatestParentDependencyAssociations(fileVersions, false);

                                if (lDependencies[0] != null && lDependencies[0].Count > 0)
                                {
                                    RestrictionReasonPair restriction = new RestrictionReasonPair();
                                    restriction.Restriction = m_fileVersion.Name;
                                    restriction.Reason = string.Format(
                                        Resource.updateViewFileExistsError,
                                        path,
                                        folderX.FullName
                                    );
                                    restrictions.Add(restriction);
                                }
                            }
                        }
                    }
                }

            }

            return restrictions;
        }

        private bool DeleteFile(File file, RestrictionReasonPairs restrictions)
        {
            // The file is deleted from every folder it lives in, and the last deleted file is
            // remembered on the record.
            Folder[] parentFolders = RequestWrapper.GetParentFolders(file);
            foreach (Folder folderX in parentFolders)
            {
                try
                {
                    RequestWrapper.DeleteFilePermanentlyRequestWrapper(folderX, file, false);
                    m_fileRecord.DeletedDwf = file;
                }
                catch (VaultServiceErrorException e)
                {
                    // Error 303 is rethrown to the caller; any other vault error is recorded
                    // against the file name and returns false.
                    if (e.ErrorCode == 303)
                        throw;

                    string msg = ExceptionParser.GetMessage(e);
                    restrictions.Add(file.Name, msg);
                    return false;
                }
            }

            return true;
        }

        private void AddDwfToVault(
            VersionRecord versionRecord,
            FileInfo localDwfInfo,
            ref File dwfFileMaster,
            Folder[] parentFolders,
            Folder dwfParentFolder,
            RestrictionReasonPairs restrictions
        )
        {
            // A re-added previous DWF gets its original modification date back. Otherwise the file
            // is dated to the newest dependent check-in. Failures here are ignored and the upload
            // goes on.
            if (versionRecord.PreviousDwf != null && versionRecord.GeneratedDwf == null)
            {
                try
                {
                    if (localDwfInfo.IsReadOnly)
                    {
                        FileSystemUtils.SetFileReadOnlyStatus(localDwfInfo, false);
                    }

                    FileSystemRequest.SetLastWriteTime(
                      localDwfInfo.FullName,
                      versionRecord.PreviousModDate
                    );
                }
                catch { }
            }
            else
            {
                try
                {
                    FileSystemRequest.SetLastWriteTime(
                        localDwfInfo.FullName,
                        GetDepsNewestCheckinDate()
                    );
                }
                catch { }
            }

            // With no master, the DWF is added as a new hidden visualization file in the first
            // parent folder and becomes the master for the remaining records.
            if (dwfFileMaster == null)
            {
                // No previous DWF - add new
                File dwfFileX = null;
                Folder targetFolder = parentFolders[0];

                // If the local file is missing nothing is added, UploadedDwf stays null, and
                // AttachDwfs later reports a generated DWF as not uploaded.
                if (localDwfInfo.Exists)
                {
                    dwfFileX = RequestWrapper.AddFileRequestWrapper(
                        targetFolder,
                        localDwfInfo.FullName,
                        versionRecord.PreviousComment,
                        null, //  dependencies
                        null, //  BOMdata
                        FileClassification.DesignVisualization,
                        true /* hidden */
                    );

                    versionRecord.UploadedDwf = dwfFileX.FileVersion;
                    dwfFileMaster = dwfFileX;
                    m_fileRecord.AddedDwf = dwfFileX;

                }
            }
            else if (versionRecord.Version.File.CheckedOut && m_fileRecord.VersionData.Count > 1 && (versionRecord.Version.VersionNumber == m_fileRecord.VersionData[m_fileRecord.VersionData.Count - 1].Version.VersionNumber))
            {
                versionRecord.UploadedDwf = m_fileRecord.VersionData[m_fileRecord.VersionData.Count - 2].UploadedDwf;
                return;
            }
            else
            {
                //  check out and check in
                File file_to_checkout = null;
                // Later versions check in on top of the DWF most recently checked in or added in
                // this run, using a clone of it; the first one uses the existing master.
                if (m_fileRecord.CheckedInDwf != null || m_fileRecord.AddedDwf != null)
                {
                    if (m_fileRecord.CheckedInDwf != null)
                    {
                        file_to_checkout = m_fileRecord.CheckedInDwf.Clone();
                    }
                    else
                    {
                        file_to_checkout = m_fileRecord.AddedDwf.Clone();
                    }
                }
                else
                {
                    file_to_checkout = dwfFileMaster;
                }

                // The local DWF becomes the content for the check-in that follows.
                RequestWrapper.CheckoutLatestFileVersionRequestWrapper(
                    file_to_checkout,
                    dwfParentFolder,
                    System.Environment.MachineName,
                    localDwfInfo.FullName,
                    versionRecord.PreviousComment,
                    null,
                    VaultUtils.CommandMultiSiteSyncProvider
                );

                bool checkinFailed = true;
                try
                {
                    // After check-in, the version becomes this record's upload and the base for
                    // the next record.
                    RequestWrapper.CheckinFileVersionWithDependenciesRequestWrapper(
                        file_to_checkout,
                        versionRecord.PreviousComment,
                        false, /* keep_checked_out */
                        localDwfInfo.FullName,
                        null, //  dependencies
                        localDwfInfo.Name,
                        null, //  BOMdata
                        true /* hidden */ ,
                        true /* thumbNail */ ,
                        false
                    ); //  release checkbox

                    checkinFailed = false;
                    versionRecord.UploadedDwf = file_to_checkout.FileVersion;
                    m_fileRecord.CheckedInDwf = file_to_checkout;
                }
                catch (VaultServiceErrorException ve)
                {
                    // Error 303 with a name change is recorded as a restriction needing a rename;
                    // every other vault error is rethrown.
                    if (ve.ErrorCode == 303 &&
                        string.Compare(file_to_checkout.Name, localDwfInfo.Name, true) != 0)
                    {
                        restrictions.Add(
                            versionRecord.Version.Name,
                            Resource.cannotUpdateViewWhenRenameRequired
                        );
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    // Any check-in that did not succeed, reported or thrown, is followed by an
                    // undo of the checkout so the DWF is not left checked out.
                    if (checkinFailed)
                    {
                        RequestWrapper.UndoCheckoutRequestWrapper(
                            file_to_checkout,
                            null //tempFileOption
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Passes isDetach into the attachment request for every record that has a previous DWF;
        /// failures on single records are ignored.
        /// </summary>
        private void AttachOrDetachOriginalDwfs(bool isDetach)
        {
            foreach (VersionRecord vRecord in m_fileRecord.VersionData)
            {
                if (vRecord.PreviousDwf != null)
                {
                    try
                    {
                        RequestWrapper.AddDesignVisualizationFileAttachment(vRecord.Version, vRecord.PreviousDwf, isDetach);
                    }
                    catch (Exception)
                    {
                        //  Fail silently
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the default DateTime (the minimum value), so an empty dependents list
        /// returns that minimum.
        /// </summary>
        private DateTime GetDepsNewestCheckinDate()
        {
            DateTime newestDate = new DateTime();
            foreach (FileOperationRecord record in m_dependents)
            {
                if (record.FileVersion.CheckInDate > newestDate)
                    newestDate = record.FileVersion.CheckInDate;
            }

            return newestDate;
        }

        #endregion // "Private Methods"

        #region "Private Data Members"

        /// <summary>
        /// The version being updated, set once by the constructor.
        /// </summary>
        FileVersion m_fileVersion;
        bool m_bIgnoreCheckedOutRestrictionCheck;
        /// <summary>
        /// Rebuilt by PrepareData; the unique-name, upload, attach and publish steps all depend on
        /// it.
        /// </summary>
        FileRecord m_fileRecord;
        /// <summary>
        /// Lazily created by Context; read directly by several methods.
        /// </summary>
        UpdateViewContext m_context;
        /// <summary>
        /// Loaded by GetChildDependents; CreateDwfImpl and GetDepsNewestCheckinDate expect it to be
        /// set.
        /// </summary>
        List<FileOperationRecord> m_dependents;
        long m_projectFileVersionId = INVALIDID;
        #endregion "Private Data Members"

        #region IDisposable Members

        /// <summary>
        /// Does nothing when no download folder was assigned. Any error while deleting is
        /// suppressed, so the folder may be left behind.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (DownloadDirectory == null || DownloadDirectory == string.Empty)
                    return;

                DirectoryInfo downloadDir =
                    new DirectoryInfo(DownloadDirectory);

                if (downloadDir.Exists)
                {
                    // Important not to stomp on any partial downloads that are mounted to the file system
                    RequestWrapper.DeleteLocalDirectoryRequestWrapper(downloadDir);
                }
            }
            catch
            {
                //  Suppress errors - we don't care if the directory still remains there
            }
        }

        #endregion

        #region Constants
        /// <summary>
        /// Marker for a missing id, used for the project version and for master-id comparisons.
        /// </summary>
        private const long INVALIDID = -1;

        #endregion
    }
}
