/*
 * An instance views one file version. It resolves a view context from the file's name and class,
 * chooses a viewer for model files and gets a temporary directory. It then hands all of that to
 * LaunchViewer, which fetches view info and calls whatever handler is attached to the static
 * OnLaunchViewer event. Static helpers serve callers around that path: one checks restrictions by
 * throwing, one caches a download in a temporary folder, one sets the command state and one builds
 * visualization warnings. The only instance state is the file version, which ViewFileVersion reads
 * without a null check.
 */
using System;
using System.IO;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Common;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Common.Currency;
using System.Linq;
using Connectivity.Common.Vault;
using Autodesk.Connectivity.JobProcessor.Extensibility;
using System.Runtime.InteropServices;


// The View class attempts to do everything required to view a file.  From determining if the file is viewable to 
// displaying the viewer.  If it is, the viewer can be called from here.

namespace Connectivity.Explorer.Document.ViewModel
{
    public class View
    {
        #region Members
        /// <summary>
        /// The version every instance method works on; it is set by the public constructor or by
        /// FileVersionToView.
        /// </summary>
        private FileVersion m_fileVersion;
        #endregion

        #region Constructor
        // made View() private to prevent calling the default View().
        private View() { }

        public View(FileVersion fv)
        {
            m_fileVersion = fv;
        }
        #endregion

        #region Properties
        public FileVersion FileVersionToView
        {
            get { return m_fileVersion; }
            set { m_fileVersion = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns LaunchViewer's message text, which is either the view info message or what the
        /// launch handler returned. It is not a success flag and may be null.
        /// </summary>
        public string ViewFileVersion()
        {
            var fileName = m_fileVersion.Name;
            var fileClass = m_fileVersion.FileClass.ToString();
            var context = RequestWrapper.GetViewContextRequestWrapper(fileName, fileClass);
            
            // Inventor Viewer Options to set the viewer.
            if (context.Handler.ViewFileType == ViewFileType.Models)
            {
                // Only model files have their viewer application chosen from the stored viewer
                // setting; other view types leave the handler untouched here.
                context.Handler.SetViewerApplication(InventorViewerOption.Setting);
            }

            // LaunchViewer passes this directory's full name when it requests view info.
            DirectoryInfo di = RequestWrapper.GetViewerTemporaryDirectoryRequestWrapper(m_fileVersion);
            return LaunchViewer(context, m_fileVersion, di);
        }

        #region Static View Methods
        /// <summary>
        /// Never returns false. It returns true when the version is accessible. Otherwise it
        /// throws: with the lost-selection message for a null or unreadable version, and with the
        /// inaccessible message for a cloaked file.
        /// </summary>
        public static bool CheckForRestrictions(FileVersion fv)
        {
            bool bFileRestricted = false;

            if (fv == null)
            {
                // This might happen if the item has just been purged. 
                throw new Exception(Resource.itemsLostFromSelectionSet);
            }

            // NOTE: There is no need to check for IsViewable because the FileRelatedInfo has already run against the file.
            if (fv.File.Cloaked)
            {
                // The caller's copy is cloaked, so no server lookup is made.
                bFileRestricted = true;
            }
            else
            {
                FileVersion fileVersion = null;

                try
                {
                    // The version is fetched again so that a cloak missing from the caller's copy
                    // is still caught. Any failure in the lookup is reported as an item lost from
                    // the selection.
                    fileVersion = RequestWrapper.GetFileVersionRequestWrapper(fv.File, fv.VersionNumber);
                }
                catch
                {
                    // This is probably a file thats been purged.
                    throw new Exception(Resource.itemsLostFromSelectionSet);
                }

                if (fileVersion.File.Cloaked)
                    bFileRestricted = true;
            }

            if (bFileRestricted)
            {
                throw new Exception(Resource.fileIsInaccessible);
            }
            return true;
        }

        // Method to get temperary Viewer directory
        public static string GetTempViewerDirectory()
        {
            // The returned path is a fixed-named temporary folder that DownloadVersionToView uses
            // as its download cache.
            DirectoryInfo tempDirectory = FileSystemRequest.GetTemporaryDirectory("AutoDeskViewer");
            return tempDirectory.FullName;
        }

        // Method to get temporary Viewer file name to downlaod
        public static void DownloadVersionToView(FileVersion viewFileVersion, out string fullFileName)
        {
            var tempDirectory = GetTempViewerDirectory();
            // The version id is put in front of the name so that versions of the same file get
            // distinct cache files; id 42 and name part.abc give 42part.abc.
            var localFile = viewFileVersion.VersionId + viewFileVersion.Name;
            var path = Path.Combine(tempDirectory, localFile);
            // An existing file at that path is reused without downloading. fullFileName is set to
            // the path in both cases.
            if (!System.IO.File.Exists(path))
            {
                var providerSyncronizationProvider = VaultUtils.CommandMultiSiteSyncProvider;
                RequestWrapper.DownloadFileVersionRequestWrapper(viewFileVersion, path, providerSyncronizationProvider);
            }
            fullFileName = path;
        }

        /// <summary>
        /// Enables the command for every name except those ending in .exe, .bat or .js. The
        /// comparison ignores case, so readme.JS is disabled. A null version leaves the state as it
        /// was.
        /// </summary>
        public static void UpdateCommandState(FileVersion fv, ref ExplorerCommand.CommandState commandState)
        {
            if (fv == null) return;
            FileInfo fi = new FileInfo(fv.Name);
            if ((string.Compare(fi.Extension, ".exe", true) == 0) || (string.Compare(fi.Extension, ".bat", true) == 0) || (string.Compare(fi.Extension, ".js", true) == 0))
            {
                commandState.Enabled = false;
                return;
            }
            else
            {
                commandState.Enabled = true;
                return;
            }
        }

        /// <summary>
        /// Early exits return an empty string, but when the later checks find no warning the result
        /// is null. bIsMessage is set to true only by the view tab provider.
        /// </summary>
        public static string CheckFileForWarnings(FileVersion fileVersion, out bool bIsMessage)
        {
            string strWarningMessage = null;
            bIsMessage = false;

            // check file extension. if PU is being viewed, do not throw warning, since its not essential.
            if (Connectivity.Common.Utilities.CheckForVisualizationFileExtension(fileVersion.Name))
                return string.Empty;

            // Get associated vizualization attachment fileversion.
            FileVersion dwfFileVersion = RequestWrapper.GetAssociatedDWFFileVersionRequestWrapper(fileVersion);
            if (dwfFileVersion == null) // no attachment exists
                return string.Empty;


            bool isDirectModelReferenceCompliant = true;
            DesignVisualizationAttachmentStatus desVizAttachmentStatus = fileVersion.FileAttachmentStatus;

            // A missing-dependencies or stale attachment counts as not compliant, and this flag
            // picks between the paired messages below.
            if ((desVizAttachmentStatus == DesignVisualizationAttachmentStatus.MissingDependencies) ||
                (desVizAttachmentStatus == DesignVisualizationAttachmentStatus.StaleAttachment))
                {
                isDirectModelReferenceCompliant = false;
                }

            // With revision support, the warning text and bIsMessage come entirely from the
            // registered view tab provider. If no provider is registered, the result is null.
            if (ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions"))
            {

                var vizProviderService = CommonApp.Instance.Services.Get<IViewTabProviderService>();
                var viewTabProvider = vizProviderService.Provider;
                if (viewTabProvider != null)
                    strWarningMessage = viewTabProvider.CheckFileForVisualizationWarnings(fileVersion, dwfFileVersion,
                        desVizAttachmentStatus, out bIsMessage);
            }
            else
            {
                // For the latest checked-in version whose links are not all latest, children are
                // newer. Non-compliance selects the combined message instead of the plain one.
                if (fileVersion.VersionNumber == fileVersion.File.MaxCheckedInVersionNumber && 
                    !(RequestWrapper.AreLinksLatestRequestWrapper(fileVersion, false)))
                {
                    if (!isDirectModelReferenceCompliant)
                    {
                        strWarningMessage = Resource.warningVizFileNotCompliantAndChildrenAreNewer;
                    }
                    else
                    {
                        strWarningMessage = Resource.warningVizFileChildrenAreNewer;
                    }
                }
                else if ((fileVersion.VersionNumber < fileVersion.File.MaxCheckedInVersionNumber))
                {
                    // This branch is for older versions: they get the previous-version message, or
                    // its non-compliant variant.
                    if (!isDirectModelReferenceCompliant)
                    {
                        strWarningMessage = Resource.warningVizFilePrevVersionNotCompliant;
                    }
                    else
                    {
                        strWarningMessage = Resource.viewPreviousVersion;
                    }
                }
                else if (!isDirectModelReferenceCompliant)
                {
                    // The latest version with current links warns only when its attachment is not
                    // compliant.
                    strWarningMessage = Resource.warningVizFileNotCompliant;
                }
            }
               
            return strWarningMessage;
        }
        #endregion   // Static methods
        #endregion   // Methods


        #region Private Methods
        public delegate string LaunchViewerDelegate(ViewInfo viewInfo);
        /// <summary>
        /// The event is static, so one handler serves every View instance. Its return value becomes
        /// the message. With no subscriber, the view info message is returned unchanged.
        /// </summary>
        public static event LaunchViewerDelegate OnLaunchViewer;
        /// <summary>
        /// Model and specialized views call the handler only when view info asks to start a
        /// process. Other view types call it unconditionally, and any exception it throws reaches
        /// the caller.
        /// </summary>
        private string LaunchViewer(ViewContext viewContext, FileVersion fileVersion, DirectoryInfo di)
        {
            string message = null;
            // Set file version for viewing.
            var viewInfo = RequestWrapper.GetViewInfoRequestWrapper(viewContext, fileVersion, di.FullName);
            message = viewInfo.Message;
            switch (viewInfo.ViewFileType)
            {
                case ViewFileType.Models:
                    if (viewInfo.StartProcess)
                    {
                        // At most two attempts. A general exception on the first attempt is
                        // retried. On the second, it sets the unexpected-viewer message and
                        // deletes the temp directory. A COMException is not retried; it sets the
                        // no-viewer message and reaches the break below, as do a success and a
                        // missing handler.
                        for (int count = 0; count < 2; count++)
                        {
                            if (OnLaunchViewer != null)
                            {
                                try
                                {
                                    message = OnLaunchViewer(viewInfo);
                                }
                                catch (System.Runtime.InteropServices.COMException)
                                {
                                    message = Resource.noViewerError;
                                }
                                catch (System.Exception)
                                {
                                    if (count == 1)
                                    {
                                        message = Resource.unexpectedViewerError;
                                        FileSystemRequest.DeleteLocalDirectory(viewInfo.TempDirectory);
                                        break;
                                    }
                                    continue;
                                }
                            }
                            break;
                        }
                    }
                    else if (viewInfo.HasDownloadException)
                    {
                        FileSystemRequest.DeleteLocalDirectory(viewInfo.TempDirectory);
                        // After a failed download, the temp directory is cleared and view info is
                        // requested once more, so the download is retried a single time. If the
                        // retry's download fails again, the directory is only cleared.
                        viewInfo = RequestWrapper.GetViewInfoRequestWrapper(viewContext, fileVersion, di.FullName);
                        if (viewInfo.StartProcess)
                        {
                            for (int count = 0; count < 2; count++)
                            {
                                if (OnLaunchViewer != null)
                                {
                                    try
                                    {
                                        message = OnLaunchViewer(viewInfo);
                                    }
                                    catch (System.Runtime.InteropServices.COMException)
                                    {
                                        message = Resource.noViewerError;
                                    }
                                    catch (System.Exception)
                                    {
                                        if (count == 1)
                                        {
                                            message = Resource.unexpectedViewerError;
                                            FileSystemRequest.DeleteLocalDirectory(viewInfo.TempDirectory);
                                            break;
                                        }
                                        continue;
                                    }
                                }
                                break;
                            }
                        }
                        else if (viewInfo.HasDownloadException)
                        {
                            // No third attempt is made; the message from the second view info is
                            // returned.
                            FileSystemRequest.DeleteLocalDirectory(viewInfo.TempDirectory);
                        }
                    }
                    break;

                case ViewFileType.Specialized:
                    if (viewInfo.StartProcess)
                    {
                        if (OnLaunchViewer != null)
                        {
                            try
                            {
                                message = OnLaunchViewer(viewInfo);
                            }
                            catch (System.Exception exc)
                            {
                                // Specialized views are not retried. The exception's own text
                                // becomes the message, and the temp directory is removed.
                                message = exc.Message;
                                FileSystemRequest.DeleteLocalDirectory(viewInfo.TempDirectory);
                            }
                        }
                    }
                    else if (viewInfo.HasDownloadException)
                    {
                        FileSystemRequest.DeleteLocalDirectory(viewInfo.TempDirectory);
                    }
                    break;

                default:
                    // No StartProcess or download check is made for other view types, and handler
                    // exceptions are not caught.
                    if (OnLaunchViewer != null)
                        message = OnLaunchViewer(viewInfo);
                    break;
            }
            return message;
        }

        #endregion   // Private Methods
    }
}
