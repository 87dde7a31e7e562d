/*
 * Runs a revision block update over a list of file versions, one file at a time. For each file it
 * builds a context and a parameter provider, checks the file out into a new temp folder, applies
 * the update, and checks the file back in. If the view option is set, it then regenerates and
 * uploads the file's DWF view. A finally block undoes the checkout when a later step failed,
 * deletes the temp folder and records the latest version. Per-file state is held in fields that
 * are reset at the start of each file, so the steps must run in order on one thread. Errors go
 * into two restriction lists, and progress is raised through ProcessUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Services.Document;
using Autodesk.DataManagement.Client.Framework.Vault.Services;
using Connectivity.Request.Common.Currency;
using System.IO;
using DataManagement.Common.Logging;
using RequestFramenwork = Connectivity.Request.Runtime;
using Connectivity.Application.VaultBase;
using ServiceDocument = Connectivity.Services.Document;
using RequestRevisionBlock = Connectivity.Request.Document;
using RTExtension = Connectivity.Request.Document.Currency.ExtensionHandler;
using DocRTApi = Connectivity.ClientShared.Doc.API.RevisionBlock;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class UpdateRevisionBlock
    {
        #region UpdateRevisionBlock

        /// <summary>
        /// Percent runs from 0 up to below 100; it is raised once per file, before that file is
        /// processed.
        /// </summary>
        public delegate void OnProcessUpdated(int percent, string Message);
        public event OnProcessUpdated ProcessUpdated;

        /// <summary>
        /// Set by CheckOutCurrentFile and read by check-in and CleanUp; empty means no checkout was
        /// attempted for the current file.
        /// </summary>
        private string m_tempRootFolder = string.Empty;
        private string m_tempDrawingFile = string.Empty;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="fileVersion"></param>
        public UpdateRevisionBlock(FileVersion fileVersion, bool updateViewOption)
        {
            this.InitializeViewModel(new List<FileVersion> { fileVersion }, updateViewOption);
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="fileVersions"></param>
        public UpdateRevisionBlock(List<FileVersion> fileVersions, bool updateViewOption)
        {
            this.InitializeViewModel(fileVersions, updateViewOption);
        }

        /// <summary>
        /// File Version list that will be updated.
        /// </summary>
        private List<FileVersion> m_originalFileVersions = new List<FileVersion>();

        /// <summary>
        /// Step flags for the current file; CleanUp reads them to decide whether the checkout must
        /// be undone.
        /// </summary>
        private bool m_updateViewOption;
        private bool m_checkOutSuc = false;
        private bool m_updateSuc = false;
        private bool m_checkInSuc = false;

        /// <summary>
        /// Replaced with the latest version after checkout and again after check-in, so later steps
        /// work on the checked-out copy.
        /// </summary>
        private FileVersion m_currentFileVersion = null;
        private RTExtension.UpdateRevisionBlockContext m_currentURBContext = null;
        private RTExtension.IUpdateRTParameterProvider m_currentURBParameter = null;

        /// <summary>
        /// Returns the sign of the VersionId comparison without subtracting, so large ids cannot
        /// overflow, and sorts in ascending version order.
        /// </summary>
        private class FileVersionCompareByVersion : IComparer<FileVersion>
        {
            public int Compare(FileVersion x, FileVersion y)
            {
                if (x.VersionId > y.VersionId)
                {
                    return 1;
                }
                else if (x.VersionId < y.VersionId)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary> Function to initialize Update Revisionblock ViewModel
        /// </summary>
        /// <param name="fileVersions"></param>
        /// <param name="updateViewOption"></param>
        private void InitializeViewModel(List<FileVersion> fileVersions, bool updateViewOption)
        {
            // Copies the caller's list, so later changes to that list do not affect a run.
            m_originalFileVersions = new List<FileVersion>();
            m_originalFileVersions.AddRange(fileVersions);
            m_updateViewOption = updateViewOption;
        }

        /// <summary>
        /// Refresh Revision Block
        /// </summary>
        public bool RefreshRevisionBlock()
        {
            try
            {
                // An empty list returns false at once, with no progress raised.
                if (this.m_originalFileVersions == null || this.m_originalFileVersions.Count <= 0)
                {
                    return false;
                }

                int index = 0;
                foreach (FileVersion fileVersion in this.m_originalFileVersions)
                {
                    // Computed before index is incremented, so the value never reaches 100; for
                    // example, 4 files give 0, 25, 50 and 75, and 3 files give 0, 33 and 66
                    // through long integer division.
                    int percent = (int)((index) * PERCENT_RATIO / this.m_originalFileVersions.Count);
                    index++;

                    if (this.ProcessUpdated != null)
                    {
                        // Progress is raised before the cancel check, so a handler that sets
                        // Canceled in response stops the run before this file is touched.
                        this.ProcessUpdated(percent, string.Format(Connectivity.Explorer.Document.Resource.IDS_UPDATERT_PROCESSBAR_TEXT, fileVersion.Name));
                    }

                    if (this.Canceled)
                    {
                        // Files processed before cancellation stay checked in; the method returns
                        // false only on cancellation or an empty list.
                        return false;
                    }

                    // Per-file exceptions are caught inside this call, so the loop moves on to the
                    // next file; the catches below only see exceptions that escape it, such as
                    // those from its finally block.
                    UpdateRevisionBlockForSingleFile(fileVersion);
                }

                return true;
            }
            catch (RTExtension.UpdateRTInnerException ex)
            {
                // Keyed by an empty string because no single file can be named at this level.
                this.m_innerRestrictions.Add(string.Empty, ex.Message);
                if (string.IsNullOrEmpty(ex.Message) == false)
                {
                    Logger.LogInformation(string.Format(this.m_logFormat, "RefreshRevisionBlock", ex.Message));
                }
            }
            catch (DocRTApi.DataException ex)
            {
                this.m_innerRestrictions.Add(string.Empty, ex.Message);
                if (string.IsNullOrEmpty(ex.Message) == false)
                {
                    Logger.LogInformation(string.Format(this.m_logFormat, "RefreshRevisionBlock", ex.Message));
                }
            }
            
            // Still reports true after a caught error; callers learn of it only through
            // InnerRestrictions.
            return true;
        }

        /// <summary> Single File Revision Block update
        /// </summary>
        /// <param name="originalFvItem"></param>
        private void UpdateRevisionBlockForSingleFile(FileVersion originalFvItem)
        {
            // Reset for each file so that CleanUp never acts on a previous file's flags or temp
            // paths.
            m_checkOutSuc = false;
            m_updateSuc = false;
            m_checkInSuc = false;

            m_tempRootFolder = string.Empty;
            m_tempDrawingFile = string.Empty;

            m_currentFileVersion = originalFvItem;

            // Update data
            try
            {
                // 1. Prepare data
                bool suc = this.PrepareUpdateData();
                if (suc == false)
                {
                    // Each early return still runs the finally block, so the cleanup and the UI
                    // list update happen for failed files too.
                    return;
                }

                // 2. Check Out Drawing, make it Current
                m_checkOutSuc = this.CheckOutCurrentFile();
                if (m_checkOutSuc == false)
                {
                    return;
                }

                // 3. Update Revision Block Values
                m_updateSuc = this.UpdateRevisionBlockCore();
                if (m_updateSuc == false)
                {
                    return;
                }

                // 4 Check In Drawing
                m_checkInSuc = this.CheckInCurrentFile();
                if (m_checkInSuc == false)
                {
                    return;
                }

                if (this.m_updateViewOption)
                {
                    // The DWF view is regenerated only after a successful check-in; its problems
                    // are added to Restrictions, not thrown.
                    this.UpdateViewForFileVersion(this.m_currentFileVersion);
                }

                return;
            }
            catch (RTExtension.UpdateRTInnerException ex)
            {
                // Known update and data errors are keyed by file name in InnerRestrictions; all
                // other exceptions go to Restrictions below.
                this.m_innerRestrictions.Add(originalFvItem.Name, ex.Message);
                if (string.IsNullOrEmpty(ex.Message) == false)
                {
                    Logger.LogInformation(string.Format(this.m_logFormat, "UpdateRevisionBlockForSingleFile", ex.Message));
                }

                return;
            }
            catch (DocRTApi.DataException ex)
            {
                this.m_innerRestrictions.Add(originalFvItem.Name, ex.Message);
                if (string.IsNullOrEmpty(ex.Message) == false)
                {
                    Logger.LogInformation(string.Format(this.m_logFormat, "UpdateRevisionBlockForSingleFile", ex.Message));
                }

                return;
            }
            catch (Exception ex)
            {
                string errorMessage = null;
                // Translates the exception through the framework parser; a null result falls back
                // to the raw message.
                errorMessage = Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetMessage(ex);
                // If translation failed, use original message instead
                errorMessage = errorMessage ?? ex.Message;
                m_restrictions.Add(originalFvItem.Name, errorMessage);
                if (string.IsNullOrEmpty(errorMessage) == false)
                {
                    Logger.LogInformation(string.Format(this.m_logFormat, "UpdateRevisionBlockForSingleFile", errorMessage));
                }

                return;
            }
            finally
            {
                // CleanUp must run before PrepareUIFileUpdate, so the version fetched afterwards
                // reflects an undone checkout. As a result, a file is added to UpdatedFileversions
                // even when a step failed.
                this.CleanUp();
                this.PrepareUIFileUpdate();
            }
        }

        /// <summary> Prepares data for Update Revisionblock process
        /// </summary>
        private bool PrepareUpdateData()
        {
            // Cleared first, so an exception thrown below leaves no context or provider from the
            // previous file.
            this.m_currentURBContext = null;
            this.m_currentURBParameter = null;

            // A null context and a context that refuses the version both become a not-supported
            // error, which is recorded in InnerRestrictions.
            this.m_currentURBContext = m_currentFileVersion.CreateContext();
            if (this.m_currentURBContext == null)
            {
                throw RTExtension.UpdateRTInnerException.CreateNotSupportedException();
            }

            if (this.m_currentURBContext.CanUpdateRevisionBlock(m_currentFileVersion) == false)
            {
                throw RTExtension.UpdateRTInnerException.CreateNotSupportedException();
            }

            // Created from the version as it is before checkout; UpdateRevisionBlockCore points
            // the provider at the checked-out version before using it.
            this.m_currentURBParameter = UpdateRevisionBlock.GetUpdateParameter(m_currentFileVersion);

            // A null revision is rejected only after the context checks pass, and it also ends up
            // in InnerRestrictions.
            if (m_currentFileVersion.RevisionInfo.IsNullRevision == true)
            {
                throw DocRTApi.DataException.CreateNoRevisionException();
            }

            return true;
        }
        
        /// <summary> Checks out the current file version
        /// </summary>
        private bool CheckOutCurrentFile()
        {
            // The file needs at least one parent folder because the checkout below targets the
            // first one.
            if (this.m_currentFileVersion == null || this.m_currentFileVersion.File == null
                || this.m_currentFileVersion.File.ParentFolders(ConnectionManager.Instance.Connection) == null
                || this.m_currentFileVersion.File.ParentFolders(ConnectionManager.Instance.Connection).Count() <= 0)
            {
                m_restrictions.Add(m_currentFileVersion.Name, Connectivity.Explorer.Document.Resource.checkOutErrorWarningText);
                return false;
            }

            // Prepare parameters.
            m_tempRootFolder = Connectivity.Common.FileSystemRequest.GetTemporaryDirectory(Guid.NewGuid().ToString("N")).FullName;
            // The local copy keeps the file's own name inside that folder, and check-in reads it
            // from this path.
            m_tempDrawingFile = Path.Combine(m_tempRootFolder, m_currentFileVersion.Name);

            var resolutionSettings = new RequestRevisionBlock.Currency.FileResolutionSettings();
            resolutionSettings.IgnoreResolve = true;

            ServiceDocument.File file = this.m_currentFileVersion.File;
            // Checks out the latest version to the first parent folder, using the machine name and
            // the resource checkout comment.
            bool ret = RequestWrapper.CheckoutLatestFileVersionRequestWrapper(file, m_currentFileVersion.File.ParentFolders(ConnectionManager.Instance.Connection)[0], System.Environment.MachineName, m_tempRootFolder, Connectivity.Explorer.Document.Resource.IDS_UPDATERT_CHECKOUT_COMMENT,
                m_tempDrawingFile, this.MultiSiteSyncProvider, resolutionSettings);
            if (ret == false || file == null || file.FileVersion == null)
            {
                m_restrictions.Add(m_currentFileVersion.Name, Connectivity.Explorer.Document.Resource.checkOutErrorWarningText);
                return false;
            }

            // Switches to the version the checkout produced, so the update and the check-in
            // operate on it.
            this.m_currentFileVersion = RequestWrapper.GetLatestFileVersionRequestWrapper(file, false);
            return true;
        }

        /// <summary> Updates the revision block values of the current file version
        /// </summary>
        private bool UpdateRevisionBlockCore()
        {
            this.m_currentURBParameter.FileVersion = this.m_currentFileVersion;
            // A false result leaves m_updateSuc false, so CleanUp undoes the checkout and no
            // check-in happens.
            bool ret = this.m_currentURBContext.UpdateRevisionBlock(this.m_currentURBParameter);
            if (ret == false)
            {
                m_restrictions.Add(this.m_currentFileVersion.Name, Connectivity.Explorer.Document.Resource.IDS_UPDATERT_ERROR);
            }

            return ret;
        }

        /// <summary> Checks in the current file version
        /// </summary>
        private bool CheckInCurrentFile()
        {
            // The child dependencies of the checked-out version, with all attributes, are passed
            // back so that check-in keeps them.
            var deps = RequestWrapper.GetChildDependenciesRequestWrapper(this.m_currentFileVersion, ServiceDocument.File.Attributes.All);
            ServiceDocument.File file = this.m_currentFileVersion.File;
            // BOMData is passed as is, and the flag after it is true exactly when that version has
            // no BOM data.
            RequestWrapper.CheckinFileVersionWithDependenciesRequestWrapper(file, m_checkInComment,
                false, m_tempDrawingFile, deps.ToArray(), this.m_currentFileVersion.BOMData(ConnectionManager.Instance.Connection),
                false, this.m_currentFileVersion.BOMData(ConnectionManager.Instance.Connection) == null, true);

            this.m_currentFileVersion = RequestWrapper.GetLatestFileVersionRequestWrapper(file, false);
            // Returns true whenever no exception is thrown; if check-in throws, m_checkInSuc stays
            // false and CleanUp undoes the checkout.
            return true;
        }

        /// <summary> WorkFlow clean up for single File version of Update Revisionblock process 
        /// </summary>
        private void CleanUp()
        {
            // Undo the check out.
            try
            {
                if (this.m_checkOutSuc == true)
                {
                    // The checkout is undone only when it succeeded and the update or check-in did
                    // not; after a full success the new version stays checked in.
                    if (this.m_updateSuc == false || this.m_checkInSuc == false)
                    {
                        RequestWrapper.UndoCheckoutRequestWrapper(this.m_currentFileVersion.File, m_tempDrawingFile);
                    }
                }
            }
            catch (Exception clearEx)
            {
                string errorMessage = null;
                errorMessage = Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetMessage(clearEx);
                // If translation failed, use original message instead
                errorMessage = errorMessage ?? clearEx.Message;
                // An undo failure is recorded instead of thrown, so the temp folder cleanup below
                // still runs.
                m_restrictions.Add(this.m_currentFileVersion.Name, errorMessage);
            }

            try
            {
                // Clean up the local files.
                if (m_tempRootFolder == null || m_tempRootFolder == string.Empty)
                {
                    return;
                }

                // Any deletion failure is swallowed, so it cannot replace the file's recorded
                // outcome.
                DirectoryInfo tempDir = new DirectoryInfo(m_tempRootFolder);
                if (tempDir.Exists != false)
                {
                    RequestWrapper.DeleteLocalDirectoryRequestWrapper(tempDir);
                }
            }
            catch
            {
            }
        }

        /// <summary> Prepares revised File version for UI updatation in Update Revision Block process
        /// </summary>
        private void PrepareUIFileUpdate()
        {
            // Fetches the latest version again, which is either the checked-in result or the
            // version restored by the undo.
            m_currentFileVersion = RequestWrapper.GetLatestFileVersionRequestWrapper(m_currentFileVersion.File, false);
            m_updatedFileversions.Add(m_currentFileVersion);
        }

        /// <summary>
        /// Updates the File Version associated dwf file.
        /// </summary>
        /// <param name="updatedFileversion"></param>
        private void UpdateViewForFileVersion(FileVersion updatedFileversion)
        {
            // Runs Initialize, then CreateDwf, then UploadDwfs, and each later step runs even if
            // an earlier one reported restrictions; all restrictions are appended to this run's
            // list.
            UpdateView dwfRefreshVM = new UpdateView(updatedFileversion);
            RestrictionReasonPairs res = dwfRefreshVM.Initialize();
            if (res != null && res.Count > 0)
            {
                this.m_restrictions.AddRange(res);
            }

            // The sync provider is assigned after Initialize but before the DWF is created and
            // uploaded.
            dwfRefreshVM.MultiSiteSyncProvider = this.MultiSiteSyncProvider;
            res = dwfRefreshVM.CreateDwf(out bool hasHiddenFile);
            if (res != null && res.Count > 0)
            {
                this.m_restrictions.AddRange(res);
            }

            res = dwfRefreshVM.UploadDwfs(out hasHiddenFile);
            if (res != null && res.Count > 0)
            {
                this.m_restrictions.AddRange(res);
            }

        }

        #region private variables

        private const long INVALID_ID = -1;
        /// <summary>
        /// Declared as long, so the percent product is computed in 64-bit before the cast back to
        /// int.
        /// </summary>
        private const long PERCENT_RATIO = 100;
        private bool m_canceled = false;
        /// <summary>
        /// Defaults to the resource comment; set CheckInComment before the run to override it.
        /// </summary>
        private string m_checkInComment = Connectivity.Explorer.Document.Resource.IDS_UPDATERT_CHECKIN_COMMENT;
        private RestrictionReasonPairs m_restrictions = new RestrictionReasonPairs();
        private RestrictionReasonPairs m_innerRestrictions = new RestrictionReasonPairs();
        private List<FileVersion> m_updatedFileversions = new List<FileVersion>();
        /// <summary>
        /// The {0} slot takes the method name and the {1} slot takes the message.
        /// </summary>
        private string m_logFormat = "Connectivity.Explorer.Document.ViewModel.UpdateRevisionBlock.{0} | '{1}' ";

        #endregion

        /// <summary>
        /// Canceled.
        /// </summary>
        public bool Canceled
        {
            // Set from the progress handler; it is read only between files, so the file in
            // progress always finishes.
            get { return this.m_canceled; }
            set { this.m_canceled = value; }
        }

        /// <summary>
        /// Revised File version list.
        /// </summary>
        public List<FileVersion> UpdatedFileversions
        {
            // Returns the live list, which grows as files are processed.
            get { return m_updatedFileversions; }
        }

        /// <summary>
        /// Restriction lists.
        /// </summary>
        public RestrictionReasonPairs Restrictions
        {
            get { return m_restrictions; }
        }

        /// <summary>
        /// Holds update and data errors keyed by file name, or by an empty string when raised
        /// outside a single file.
        /// </summary>
        public RestrictionReasonPairs InnerRestrictions
        {
            get { return m_innerRestrictions; }
        }

        /// <summary>
        /// MultiSiteSyncProvider.
        /// </summary>
        public Connectivity.Common.Vault.Interfaces.IMultiSiteSyncProvider MultiSiteSyncProvider
        {
            get;
            set;
        }

        public static RTExtension.IUpdateRTParameterProvider GetUpdateParameter(FileVersion fileVersion)
        {
            // Builds a new provider, and with it a new data proxy, on each call.
            return new UpdateRTParameterProvider(fileVersion);
        }

        public string CheckInComment
        {
            get { return m_checkInComment; }
            set { m_checkInComment = value; }
        }

        #endregion
    }
}
