/*
 * Hosts a browser control that loads a web viewer page and feeds it either a plain local file or
 * SVF viewer data made from a DWF/DWFX file. The constructor resolves the viewable vault file, its
 * download ticket and an optional watermark, then creates the browser with an LMVObject exposed to
 * page script as "lmvObject" plus two resource callbacks. Before each resource loads,
 * OnBeforeResourceLoadHandler makes sure the requested SVF part exists in a per-instance cache
 * directory: it downloads the part from the server filestore when the server reports it available,
 * else it translates the source file locally. Dispose removes that cache directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Connectivity.Services.Document;
using Connectivity.Common.Utils;

namespace Connectivity.Explorer.Document
{
    using Connectivity.Shared.SVFExtractor;
    using Connectivity.Shared.SVFExtractor.Objects;
    using global::Autodesk.Connectivity.WebServices;  
    using System.Diagnostics;   
    using System.ServiceModel;
    using System.Web;
    using Connectivity.Explorer.Framework;
    using DataManagement.Common.Logging;
    using Connectivity.Application.VaultBase;
    using Path = System.IO.Path;

    internal class LMVWrapperControl: IDisposable
    {
       
        private string sourceFilePath;
        private string baseDirectory;
        private string svfCacheDirName;
        private File file;
        /// <summary>
        /// Holds the download tickets for the one viewable file id; later calls use Single(), which
        /// throws unless the array has exactly one entry.
        /// </summary>
        private ByteArray[] tickets;
        private WmParam wmParam;
        private Control chromeBrowser;        
        /// <summary>
        /// Matching ignores case, so ".DWF" and ".dwfx" both route to the SVF path.
        /// </summary>
        private static readonly HashSet<string> ALLOWED_EXTENSIONS_FOR_SVF = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { ".dwf", ".dwfx" };
        private static readonly string BUBBLE_JSON = "bubble.json";
        /// <summary>
        /// A completed load of this resource is taken as the sign that the preview has finished
        /// loading.
        /// </summary>
        private static readonly string LATEST_CLEAR_FILE_IN_LOADING = "objects_offs.json.gz";
        private bool isDisposed = false;

        public LMVWrapperControl( string sourceFilePath, string baseDirectory, FileVersion selectedFileVersion,Action<bool> callbackNotification)
        {

            this.sourceFilePath = sourceFilePath;
            this.baseDirectory = baseDirectory;
            // With no selected version the id is 0, so file and tickets stay null and every
            // missing SVF part is produced by local translation instead of a download.
            long fileId = selectedFileVersion == null ? 0 : RequestWrapper.GetViewableFileVersion(selectedFileVersion).Id;
            if (fileId > 0)
            {
                this.file = Connectivity.Proxies.Document.DocumentServiceMethods.Instance.GetFileById(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, fileId);
                this.tickets = Connectivity.Proxies.Document.DocumentServiceMethods.Instance.GetDownloadTicketsByFileIds(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, new long[] { fileId });
                FileVersion currentFileState = new FileVersion(this.file);
                if (DWFUtils.WatermarkInfoDelegate != null)
                {
                    // A failing watermark delegate is swallowed and wmParam stays null, so the
                    // preview still opens without a watermark.
                    try
                    {
                        //WaterMark applies on the file level.
                        //For the client, it will be applied to the whole BOM structure
                        //To compromise, we will only watermark the opened file.
                        Connectivity.Services.Document.WMParameters wmParams = DWFUtils.WatermarkInfoDelegate(currentFileState);
                        wmParam = ConverWaterMark(wmParams);
                    }
                    catch
                    { }
                }
            }

            //Create the LMV Wrapper.
            string webPageName = string.Format(ExplorerApp.Application.ForgeViewerUri, Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection.Server) + "/lmvViewer_v28.html";
            FileInfo fileInfo = new FileInfo(sourceFilePath); 

            //base dir =  c:\temp\designexplorer..  filepath = c:\temp\designexploer\100_00_201_1\100_00_201_1.dwf
            string objectPath = fileInfo.FullName.Substring(this.baseDirectory.Length + 1);

            LMVObject callbackObject = null;

            // For DWF/DWFX the page is pointed at bubble.json, and a timestamped cache folder,
            // down to milliseconds, keeps this instance's SVF output apart from other instances.
            if (ALLOWED_EXTENSIONS_FOR_SVF.Contains(fileInfo.Extension))
            {
                callbackObject = new LMVObject(BUBBLE_JSON, selectedFileVersion, callbackNotification);
                svfCacheDirName = "svf_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff"); //per file
            }
            else
            {
                callbackObject = new LMVObject(objectPath);
            }

            // Non-SVF previews are served straight from the base directory.
            string browserDir = string.IsNullOrEmpty(svfCacheDirName) ? this.baseDirectory : Path.Combine(this.baseDirectory, svfCacheDirName);
            chromeBrowser = LocalViewer.CreateBrowser(webPageName, "lmvObject", callbackObject, browserDir, OnBeforeResourceLoadHandler, OnResourceLoadCompleteCallback);
        }   

        #region "Public"
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless.
            if (this.isDisposed)
                return;

            if (disposing)
            {
                if (chromeBrowser != null && chromeBrowser.IsDisposed == false)
                    chromeBrowser.Dispose();

                // Delete temporary SVF files
                if (svfCacheDirName != null)
                {
                    // Deletes the whole per-instance SVF tree; an IO error here propagates to the
                    // caller of Dispose.
                    string dir = Path.Combine(baseDirectory, svfCacheDirName);
                    if (Directory.Exists(dir))
                        Directory.Delete(dir, true);

                    // Clearing the name keeps a later call from trying the delete again.
                    svfCacheDirName = null;
                }
            }

            this.isDisposed = true;
        }
        
        private void OnBeforeResourceLoadHandler(string url)
        {
            FileInfo fileInfo = new FileInfo(sourceFilePath);           
            // Non-SVF or missing sources need no preparation; the browser reads the file from disk
            // as it is.
            if (!fileInfo.Exists || !ALLOWED_EXTENSIONS_FOR_SVF.Contains(fileInfo.Extension))
                return;

            // Just assume https://localview
            string partName = url.Replace("https://localview/", "").Replace("/", "\\");
            string dir = Path.Combine(baseDirectory, svfCacheDirName);
            string local = Path.Combine(dir, partName);
            // A part already on disk, downloaded or translated earlier, is served as it is.
            if (System.IO.File.Exists(local))
                return;

            if (file == null)
            {
                GenrateSVFFile(url);
                return;
            }

            FileStatus status = FileStatus.ResourcePartNotExists;
            // Only Vault Professional asks the server; otherwise, or if the query throws, the
            // status stays ResourcePartNotExists and the part is produced locally.
            if (ExplorerApp.IsVaultProfessional)
            {
                try
                {
                    status = GetSVFFileStatus(tickets.Single().Bytes, wmParam, file, partName);
                }
                catch (Exception )
                { }
            }

            bool res = false;
            if (status == FileStatus.ResourcePartExists)
                res = DownloadSVFPart(file, tickets, wmParam, dir, partName);

            // A failed or skipped download falls back to local translation.
            if (!res)
                GenrateSVFFile(url);
        }

        private void OnResourceLoadCompleteCallback(CefSharp.IRequest request, CefSharp.IResponse response)
        {
            // Only successful responses to default-policy requests count; the URL's last segment
            // is compared exactly, e.g. ".../output/1/objects_offs.json.gz" matches.
            if ((response.StatusCode == 200) && request.ReferrerPolicy == CefSharp.ReferrerPolicy.Default)
            {
                if (file != null && !string.IsNullOrEmpty(request.Url) && request.Url.Substring(request.Url.LastIndexOf("/") + 1).Equals(LATEST_CLEAR_FILE_IN_LOADING))
                {
                    FilePreviewerManager.Instance.CurrentPreviewMasterId = file.MasterId;
                }
            }
        }
        
        /// <summary>
        /// Copies the watermark fields one to one; a size other than Small or Large becomes Medium,
        /// and a position other than Center or Repeat becomes Default.
        /// </summary>
        private static WmParam ConverWaterMark(Connectivity.Services.Document.WMParameters wmParams)
        {
            WmParam wmParam = new WmParam();
            wmParam.FontName = wmParams.m_fontName;
            wmParam.WmText = wmParams.m_waterMarkText;
            wmParam.ColorAlpha =  wmParams.m_colorAlpha;
            wmParam.ColorBlue = wmParams.m_colorBlue;
            wmParam.ColorGreen = wmParams.m_colorGreen;
            wmParam.ColorRed = wmParams.m_colorRed;
            switch (wmParams.m_size)
            { 
                case DWFMerger.DWFWatermark.Size.Small  :
                    wmParam.Size = WmSize.Small;
                    break;
                case DWFMerger.DWFWatermark.Size.Large:
                        wmParam.Size = WmSize.Large;
                    break;
                default:
                        wmParam.Size = WmSize.Medium;
                    break;
            }

            switch (wmParams.m_position)
            { 
                case DWFMerger.DWFWatermark.Location.Center:
                     wmParam.Position = WmLocation.Center;
                    break;
                case DWFMerger.DWFWatermark.Location.Repeat:
                    wmParam.Position = WmLocation.Repeat;
                    break;
                default:
                    wmParam.Position =  WmLocation.Default;
                    break;


            }


            return wmParam;

        }



        private void GenrateSVFFile(string url)
        {
            // Acts only on the request for the bubble URL, compared case-insensitively; requests
            // for other parts do nothing here, because one translation writes all parts into the
            // cache folder.
            if (url != null && url.Equals(new LMVObject(BUBBLE_JSON).getFile(), StringComparison.CurrentCultureIgnoreCase))
            {
                //Check the ext
                FileInfo fileInfo = new FileInfo(sourceFilePath);
                if (!fileInfo.Exists || !ALLOWED_EXTENSIONS_FOR_SVF.Contains(fileInfo.Extension))
                    return;

                string dir = Path.Combine(baseDirectory, svfCacheDirName);
                // An existing bubble.json means the folder was already translated, so translation
                // is not repeated.
                if (System.IO.File.Exists(Path.Combine(dir, BUBBLE_JSON)))
                    return;

                string executableDir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                // The translator is expected in a "Translator" folder next to the running
                // executable.
                string svfTranslatorPath = Path.Combine(executableDir, "Translator");

                SVFTranslationStatus result = SVFLibrary.GenerateSVFToDir(svfTranslatorPath, sourceFilePath, dir);
                if (!result.IsSuccessful)
                {
                    // A failed translation is only traced; the viewer then finds the requested
                    // resources missing.
                    Trace.WriteLine("SVFGeneration failed for " + sourceFilePath + " " + result.Exception?.ToString());
                }
            }
        }

        /// <summary>
        /// Writes one SVF part to its cache path and returns true only if the download finished;
        /// any failure returns false, leaving the caller to fall back to translation.
        /// </summary>
        private bool DownloadSVFPart(File file, ByteArray[] tickets, WmParam wmParam, string svfOutDir, string partName)
        {
            bool result = false;
            using (MemoryStream stream = new MemoryStream())
            {
                try
                {
                    var fileIteration = new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, file);
                    string svfFilePath = Path.Combine(svfOutDir, partName);

                    string folderName = Path.GetDirectoryName(svfFilePath);
                    // Parts can sit in nested subfolders, so the folder chain is created first.
                    Directory.CreateDirectory(folderName);

                    FileStream fileStream = null;
                    bool deleteFile = false;
                    try
                    {
                        // FileMode.Create overwrites any leftover file at the same path.
                        fileStream = new FileStream(svfFilePath, FileMode.Create);
                        Autodesk.DataManagement.Client.Framework.Vault.ExtensionMethods.FileExtensionMethods.DownloadSVFFileInParts(fileIteration, wmParam, fileStream, tickets.Single(), partName);
                        result = true;
                    }
                    catch (Exception )
                    {
                        deleteFile = true;
                        // The partial file is deleted in finally, then the exception goes on to the
                        // outer catch, which turns any error into false.
                        throw;
                    }
                    finally
                    {
                        fileStream?.Close();

                        // Removes the incomplete part so a later request does not serve a
                        // truncated file from the cache.
                        if (deleteFile && System.IO.File.Exists(svfFilePath))
                        {
                            try
                            {
                                System.IO.File.Delete(svfFilePath);
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
                catch (Exception)
                {
                    result = false;
                }
                finally
                {
                    stream.Close();
                }

            }

            return result;
        }

        /// <summary>
        /// Reports whether the server can supply the named SVF part; files not on site always give
        /// false without a server call, and the reported length is ignored.
        /// </summary>
        private bool IsSVFVizAvailable(byte[] ticketBytes, WmParam wmParam, File file, string partName)
        {
            bool isAvailable = false;

            if ( file.IsOnSite )
            {
                long fileLength;

                isAvailable = Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection.WebServiceManager.FilestoreService.GetSvfPartFileSize(ticketBytes, wmParam, partName, out fileLength);
            }

            return isAvailable;
        }

        /// <summary>
        /// Checks for the bubble first: if the server has it, the requested part is assumed
        /// present. Otherwise an SVF job is queued for the file as a leaf and the specific part is
        /// checked right away, with no wait in between, so a freshly queued job usually gives
        /// ResourcePartNotExists.
        /// </summary>
        private FileStatus GetSVFFileStatus(byte[] ticketBytes, WmParam wmParam, File file, string partName)
        {
            FileStatus status = FileStatus.ResourcePartExists;

            bool asChild = false;
            bool isCoreAssembly = false; // design2d file is a leaf file

            bool isAvailable = IsSVFVizAvailable(ticketBytes, wmParam, file, BUBBLE_JSON);

            FilestoreService filestoreSerivce = Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection.WebServiceManager.FilestoreService;
            if (!isAvailable)
            {   //Start job
                bool job = filestoreSerivce.QueueSVFGenerateJob(ticketBytes, wmParam, asChild, isCoreAssembly);
                if (job)
                {
                    bool check = IsSVFVizAvailable(ticketBytes, wmParam, file, partName);
                    if (!check)
                        status = FileStatus.ResourcePartNotExists;
                }
                else
                    status = FileStatus.TranslationJobFailed;
            }
            return status;
        }
        #endregion

        #region "Properties"

        public IntPtr Handle
        {
            get { return chromeBrowser.Handle; }
        }

        public bool Visible
        {
            get { return chromeBrowser.Visible; }
            set { chromeBrowser.Visible = value; }
        }

        #endregion

        #region "Nested"
        /// <summary>
        /// ResourcePartExists is the only value that leads to a server download; the other two lead
        /// to local translation.
        /// </summary>
        private enum FileStatus
        {
            TranslationJobFailed,
            ResourcePartNotExists,
            ResourcePartExists
        }

        //This class will be accessed from JS  
        class LMVObject
        {
            /// <summary>
            /// State behind the methods the viewer page calls; markup is off unless the constructor
            /// finds a design file state.
            /// </summary>
            string previewFilePath;
            FileVersion designFileState;     // Design itself
            Action<bool> callbackNotification;
            bool allowMarkupEdit;
            bool markupSupported;

            /// <summary>
            /// Used for plain previews and for the bubble URL comparison: no version, no markup, no
            /// callback.
            /// </summary>
            public LMVObject(string previewFilePath)
                : this(previewFilePath, null, null)
            {
            }

            /// <summary>
            /// Contrust lmv object when the file is stored in FilePreviewer
            /// </summary>
            /// <param name="previewFilePath"></param>
            /// <param name="selectedFileVersion"></param>
            /// <param name="callbackNotification"></param>
            public LMVObject(string previewFilePath, Connectivity.Services.Document.FileVersion selectedFileVersion, Action<bool> callbackNotification)
            {
                this.previewFilePath = previewFilePath;
                this.callbackNotification = callbackNotification;

                allowMarkupEdit = false;
                markupSupported = false;
                // Markup editing is allowed only when the design state found is the latest
                // version, judged by equal VersionId; an older version still shows markups
                // read-only.
                if (selectedFileVersion != null && MarkupUtils.IsMarkupSupport())
                {
                    this.designFileState = MarkupUtils.FindDesignFileState(selectedFileVersion);
                    if (this.designFileState != null)
                    {
                        FileVersion version = MarkupUtils.GetLatestVersion(designFileState);
                        this.allowMarkupEdit = (version != null && version.VersionId == designFileState.VersionId);

                        this.markupSupported = true;
                    }
                }
            }

            public string getFile()
            {
                // GenrateSVFFile builds its comparison URL the same way, so the prefix must stay
                // in step between the two.
                return LocalViewer.LMVPreviewUrl+previewFilePath;
            }

            public string getAnalyticsId()
            {
                return "Autodesk_Vault_Thick_Client";
            }

            public bool getAnalyticsOptedIn()
            {
                // Reports to the page whether usage analytics are enabled.
                return CIPService.GetInstance().IsEnabled;
            }

            public MarkupRowData[] getMarkup()
            {
                // Errors while reading markups are shown to the user and the page receives an
                // empty array instead of an exception.
                if (this.markupSupported)
                {
                    try
                    {
                        return MarkupUtils.GetMarkups(designFileState, this.allowMarkupEdit);
                    }
                    catch (Exception ex)
                    {
                        Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, Resource.fileViewInLMV);
                        return new MarkupRowData[0];
                    }
                }
                return new MarkupRowData[0];
            }

            public MarkupRowData[] createMarkup(MarkupRowData[] markupRows)
            {
                // Creation needs both markup support and an editable latest version; on success
                // the host is notified in silent mode.
                if (this.canMarkupBeEdited())
                {
                    try
                    {
                        MarkupRowData[] markups = MarkupUtils.CreateMarkups(designFileState, markupRows);
                        this.NotifyCaller(true);
                        return markups;
                    }
                    catch (Exception ex)
                    {
                        Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, Resource.fileViewInLMV);
                        return new MarkupRowData[0];
                    }
                }
                return new MarkupRowData[0];

            }

            public MarkupRowData[] updateMarkup(MarkupRowData[] markupRows)
            {
                // Same edit gate and silent notification as createMarkup; failures show an error
                // and return an empty array.
                if (this.canMarkupBeEdited())
                {
                    try
                    {
                        MarkupRowData[] markups = MarkupUtils.UpdateMarkups(designFileState, markupRows);
                        this.NotifyCaller(true);
                        return markups;
                    }
                    catch (Exception ex)
                    {
                        Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, Resource.fileViewInLMV);
                        return new MarkupRowData[0];
                    }
                }
                return new MarkupRowData[0];
            }

            public void deleteMarkup(MarkupRowData[] markupRows)
            {
                // Deletion returns nothing, so the page gets no signal of failure beyond the error
                // dialog shown here.
                if (this.canMarkupBeEdited())
                {
                    try
                    {
                        MarkupUtils.DeleteMarkups(designFileState, markupRows);
                        this.NotifyCaller(true);
                    }
                    catch (Exception ex)
                    {
                        Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, Resource.fileViewInLMV);
                    }
                }
            }

            public bool canMarkupBeEdited()
            {
                return this.markupSupported && this.allowMarkupEdit;
            }

            public bool isMarkupSupported()
            {
                return this.markupSupported;
            }

            public bool supportsUserInitiatedHostAction()
            {
                // The page offers the host action only when markup is supported and a callback was
                // supplied.
                return this.markupSupported && this.callbackNotification != null;
            }

            public void doUserInitiatedHostAction()
            {
                // Passes false, which marks the notification as user-initiated rather than the
                // silent one sent after markup edits.
                this.NotifyCaller(false);
            }

            private void NotifyCaller(bool silent)
            {
                // A null callback, as with the single-argument constructor, makes notification a
                // no-op.
                this.callbackNotification?.Invoke(silent);
            }

        }
        #endregion
    }
}
