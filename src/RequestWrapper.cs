using System;
using System.Collections.Generic;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault.Interfaces;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;
using FileVersion = Connectivity.Services.Document.FileVersion;
using Folder = Connectivity.Services.Document.Folder;
using ReqFile = Connectivity.Request.Document.Request.File;
using ReqFolder = Connectivity.Request.Document.Request.Folder;
using SyncProvider = Connectivity.Proxies.Document.DocumentServiceMethods.IMultiSiteSyncProvider;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// One place for the plug-in's calls into the request layer: each member builds the request its
    /// name says, runs it on the current connection through the request executor and hands back
    /// the request's result. Members that only touch an operation node or the local disk do that
    /// work here directly.
    /// </summary>
    public static partial class RequestWrapper
    {
        /// <summary>
        /// The connection of the signed-in session; every request runs on it.
        /// </summary>
        private static Connection Connection
        {
            get { return ConnectionManager.Instance.Connection; }
        }

        #region Files

        public static List<File> GetFilesRequestWrapper(Folder folder, File.Attributes attributes, bool currentOnly)
        {
            ReqFile.GetFiles request = new ReqFile.GetFiles(Connection, folder, attributes, currentOnly);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Null when no file lives at the given vault path.
        /// </summary>
        public static File FindFileByPath(string virtualPath)
        {
            ReqFile.FindFileByPath request = new ReqFile.FindFileByPath(Connection, virtualPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// One entry per path, in the order given; null where no file lives at that path.
        /// </summary>
        public static List<File> FindFilesByPaths(List<string> virtualPaths)
        {
            ReqFile.FindFilesByPaths request = new ReqFile.FindFilesByPaths(Connection, virtualPaths);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static File GetLatestFileRequestWrapper(File file)
        {
            ReqFile.GetLatestFile request = new ReqFile.GetLatestFile(Connection, file);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static List<File> GetLatestFilesRequestWrapper(List<File> files)
        {
            return GetLatestFilesRequestWrapper(files, false);
        }

        /// <summary>
        /// The latest state of each file, in the order given.
        /// </summary>
        public static List<File> GetLatestFilesRequestWrapper(List<File> files, bool refresh)
        {
            ReqFile.GetLatestFiles request = new ReqFile.GetLatestFiles(Connection, files, refresh);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static FileVersion GetLatestFileVersionRequestWrapper(File file, bool refresh)
        {
            ReqFile.GetLatestVersion request = new ReqFile.GetLatestVersion(Connection, file, refresh);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static FileVersion GetFileVersionRequestWrapper(File file, int versionNumber)
        {
            ReqFile.GetFileVersion request = new ReqFile.GetFileVersion(Connection, file, versionNumber);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Every version of the file, oldest first.
        /// </summary>
        public static List<FileVersion> GetFileVersionsRequestWrapper(File file, bool refresh)
        {
            ReqFile.GetFileVersions request = new ReqFile.GetFileVersions(Connection, file, refresh);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void UpdateToLatestFileVersionRequestWrapper(File file)
        {
            UpdateToLatestFileVersionRequestWrapper(file, false);
        }

        /// <summary>
        /// Brings the given file object up to the state of its latest version on the server.
        /// </summary>
        public static void UpdateToLatestFileVersionRequestWrapper(File file, bool refresh)
        {
            ReqFile.UpdateToLatestFileVersion request = new ReqFile.UpdateToLatestFileVersion(Connection, file, refresh);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// Uploads the local file as a new file in the folder and returns it.
        /// </summary>
        public static File AddFileRequestWrapper(Folder folder, string localPath, string comment,
            FileVersion.Dependency[] dependencies, BOMData bomData, FileClassification fileClass, bool hidden)
        {
            ReqFile.AddFile request = new ReqFile.AddFile(Connection, folder, localPath, comment, dependencies, bomData, fileClass, hidden);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static FileVersion CheckinFileVersionWithDependenciesRequestWrapper(File file, string comment, bool keepCheckedOut,
            string localPath, FileVersion.Dependency[] dependencies, BOMData bomData,
            bool copyBomForward, bool excludeUpdatingBomTable, bool breakDesignVisualizationLinks)
        {
            return CheckinFileVersionWithDependenciesRequestWrapper(file, comment, keepCheckedOut, localPath, dependencies, null,
                bomData, copyBomForward, excludeUpdatingBomTable, breakDesignVisualizationLinks);
        }

        /// <summary>
        /// Checks the file in from localPath (an empty or null path keeps the server's content)
        /// with the given dependencies; a null or empty newName keeps the file's name.
        /// </summary>
        public static FileVersion CheckinFileVersionWithDependenciesRequestWrapper(File file, string comment, bool keepCheckedOut,
            string localPath, FileVersion.Dependency[] dependencies, string newName, BOMData bomData,
            bool copyBomForward, bool excludeUpdatingBomTable, bool breakDesignVisualizationLinks)
        {
            ReqFile.CheckinFileVersionWithDependencies request = new ReqFile.CheckinFileVersionWithDependencies(Connection, file, comment,
                keepCheckedOut, localPath, dependencies, newName, bomData, copyBomForward, excludeUpdatingBomTable, breakDesignVisualizationLinks);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool CheckoutLatestFileVersionRequestWrapper(File file, Folder folder, string machineName, string localPath,
            string comment, string downloadPath, IMultiSiteSyncProvider syncProvider)
        {
            return CheckoutLatestFileVersionRequestWrapper(file, folder, machineName, localPath, comment, downloadPath, syncProvider, null);
        }

        /// <summary>
        /// Checks the latest version out to localPath on this machine; when downloadPath is given
        /// the file is also downloaded there. True when the file is checked out afterwards.
        /// </summary>
        public static bool CheckoutLatestFileVersionRequestWrapper(File file, Folder folder, string machineName, string localPath,
            string comment, string downloadPath, IMultiSiteSyncProvider syncProvider, FileResolutionSettings resolutionSettings)
        {
            ReqFile.CheckoutLatestFileVersion request = new ReqFile.CheckoutLatestFileVersion(Connection, file, folder, machineName,
                localPath, comment, downloadPath, syncProvider as SyncProvider, resolutionSettings);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static FileVersion UndoCheckoutRequestWrapper(File file)
        {
            return UndoCheckoutRequestWrapper(file, null);
        }

        /// <summary>
        /// Undoes the checkout; a non-empty downloadToPath also puts the server's copy there.
        /// </summary>
        public static FileVersion UndoCheckoutRequestWrapper(File file, string downloadToPath)
        {
            ReqFile.UndoCheckout request = new ReqFile.UndoCheckout(Connection, file, downloadToPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void DownloadFileVersionRequestWrapper(FileVersion fileVersion, string localPath, IMultiSiteSyncProvider syncProvider)
        {
            DownloadFileVersionRequestWrapper(fileVersion, localPath, syncProvider, null);
        }

        /// <summary>
        /// Writes the version's content to localPath, creating the directory when needed.
        /// </summary>
        public static void DownloadFileVersionRequestWrapper(FileVersion fileVersion, string localPath, IMultiSiteSyncProvider syncProvider,
            FileResolutionSettings resolutionSettings)
        {
            ReqFile.DownloadFileVersion request = new ReqFile.DownloadFileVersion(Connection, fileVersion, localPath, syncProvider as SyncProvider, resolutionSettings);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// Moves the file to the trash bin, or deletes it where the trash bin does not apply.
        /// </summary>
        public static void DeleteFileRequestWrapper(Folder folder, File file, bool unconditional)
        {
            ReqFile.DeleteFile request = new ReqFile.DeleteFile(Connection, folder, file, unconditional);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        public static void DeleteFilePermanentlyRequestWrapper(Folder folder, File file, bool unconditional)
        {
            ReqFile.DeleteFilePermanently request = new ReqFile.DeleteFilePermanently(Connection, folder, file, unconditional);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        public static void MoveFileRequestWrapper(File file, Folder sourceFolder, Folder targetFolder)
        {
            ReqFile.MoveFile request = new ReqFile.MoveFile(Connection, file, sourceFolder, targetFolder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// For each name, the paths of the latest versions of the files carrying it.
        /// </summary>
        public static List<List<FileVersion.Path>> GetLatestVersionPathsByNamesRequestWrapper(string[] fileNames)
        {
            ReqFile.GetLatestVersionPathsByNames request = new ReqFile.GetLatestVersionPathsByNames(Connection, fileNames);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// One list of delete restrictions per file, in the order given.
        /// </summary>
        public static List<List<File.DeleteRestriction>> GetFileDeleteRestrictionsRequestWrapper(List<File> files, List<Folder> folders)
        {
            ReqFile.GetFileDeleteRestrictions request = new ReqFile.GetFileDeleteRestrictions(Connection, files, folders);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static ReqFile.ReserveFiles.ReserveFilesResult ReserveFiles(List<File> files, IMultiSiteSyncProvider syncProvider)
        {
            ReqFile.ReserveFiles request = new ReqFile.ReserveFiles(Connection, files, syncProvider as SyncProvider);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static ReqFile.ValidateCheckinFile.RequestResult ValidateCheckinFileRequestWrapper(File file, string localPath)
        {
            ReqFile.ValidateCheckinFile request = new ReqFile.ValidateCheckinFile(Connection, file, localPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static Connectivity.Request.Document.Request.ExtensionHandler.CommandValidator.ValidateAddFile.RequestResult ValidateAddFileRequestWrapper(
            FileClassification fileClass, string localPath, string virtualPath)
        {
            Connectivity.Request.Document.Request.ExtensionHandler.CommandValidator.ValidateAddFile request =
                new Connectivity.Request.Document.Request.ExtensionHandler.CommandValidator.ValidateAddFile(Connection, fileClass, localPath, virtualPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        #endregion
    }
}
