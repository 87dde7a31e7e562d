using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Connectivity.Proxies.Document.DocumentServiceMethods;
using Connectivity.Common;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Brings the files of a label back to the versions the label holds: each file whose latest
    /// version is another one gets the labeled content, with the labeled version's dependencies,
    /// checked in as its new latest version.
    /// </summary>
    public class RestoreLabelUtil
    {
        /// <summary>
        /// Restores every file of filePaths and returns the versions made. Nothing is changed when
        /// a file that needs restoring is checked out by someone other than userId; the exception
        /// names those files.
        /// </summary>
        public List<FileVersion> Restore(List<FilePath> filePaths, string comment, long userId)
        {
            List<FileVersion> restored = new List<FileVersion>();
            if (filePaths == null || filePaths.Count == 0)
                return restored;

            // Files whose latest version is not the labeled one.
            List<KeyValuePair<FilePath, FileVersion>> toRestore = new List<KeyValuePair<FilePath, FileVersion>>();
            List<string> restricted = new List<string>();
            foreach (FilePath filePath in filePaths)
            {
                FileVersion labeled = filePath.File.FileVersion;
                FileVersion latest = RequestWrapper.GetLatestFileVersionRequestWrapper(filePath.File, true);
                if (latest == null || labeled == null || latest.Id == labeled.Id)
                    continue;

                File latestFile = latest.File;
                if (latestFile.CheckedOut && latestFile.CheckedOutUserId != userId)
                    restricted.Add(filePath.FullName);
                else
                    toRestore.Add(new KeyValuePair<FilePath, FileVersion>(filePath, labeled));
            }

            if (restricted.Count > 0)
                throw new Exception(Resource.labelRestoreCheckedoutRestrictionReason + Environment.NewLine + string.Join(Environment.NewLine, restricted));

            DirectoryInfo workDir = RequestWrapper.GetTemporaryDirectoryRequestWrapper(Guid.NewGuid().ToString());
            IMultiSiteSyncProvider syncProvider = new MultiSiteSyncProvider(EPromptResponse.No_to_All);
            try
            {
                foreach (KeyValuePair<FilePath, FileVersion> pair in toRestore)
                {
                    FilePath filePath = pair.Key;
                    FileVersion labeled = pair.Value;
                    File file = RequestWrapper.GetLatestFileVersionRequestWrapper(filePath.File, true).File;

                    string localPath = Path.Combine(workDir.FullName, labeled.Id.ToString() + "_" + labeled.Name);
                    RequestWrapper.DownloadFileVersionRequestWrapper(labeled, localPath, syncProvider);

                    if (!file.CheckedOut)
                        RequestWrapper.CheckoutLatestFileVersionRequestWrapper(file, filePath.Folder, Environment.MachineName, localPath,
                            Resource.labelRestoreCheckoutComment, null, syncProvider);

                    List<FileVersion.Dependency> dependencies = RequestWrapper.GetChildDependenciesRequestWrapper(labeled) ?? new List<FileVersion.Dependency>();
                    FileVersion newVersion = RequestWrapper.CheckinFileVersionWithDependenciesRequestWrapper(file, comment, false, localPath,
                        dependencies.ToArray(), null, false, false, false);
                    if (newVersion != null)
                        restored.Add(newVersion);
                }
            }
            finally
            {
                try { workDir.Delete(true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
            return restored;
        }
    }
}
