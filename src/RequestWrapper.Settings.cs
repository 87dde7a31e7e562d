using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Connectivity.Common;
using Connectivity.Request.Document;
using Connectivity.Services.Document;
using FileVersion = Connectivity.Services.Document.FileVersion;
using ReqKnowledgeVault = Connectivity.Request.Document.Request.KnowledgeVault;

namespace Connectivity.Explorer.Document
{
    public static partial class RequestWrapper
    {
        #region Server settings

        /// <summary>
        /// Whether design files may only be checked in from their design applications.
        /// </summary>
        public static bool GetBlockExplorerDesignFileCheckinRequestWrapper()
        {
            ReqKnowledgeVault.GetBlockExplorerDesignFileCheckin request = new ReqKnowledgeVault.GetBlockExplorerDesignFileCheckin(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The file extensions the server treats as design files.
        /// </summary>
        public static DesignFileListModel GetDesignFileListRequestWrapper()
        {
            ReqKnowledgeVault.GetDesignFileList request = new ReqKnowledgeVault.GetDesignFileList(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Whether file names must be unique across the vault.
        /// </summary>
        public static bool GetUniqueFileNameRequiredRequestWrapper()
        {
            ReqKnowledgeVault.GetUniqueFileNameRequired request = new ReqKnowledgeVault.GetUniqueFileNameRequired(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool GetEnforceWorkingFolderRequestWrapper()
        {
            ReqKnowledgeVault.GetEnforceWorkingFolder request = new ReqKnowledgeVault.GetEnforceWorkingFolder(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool GetEnforceInventorProjectFileRequestWrapper()
        {
            ReqKnowledgeVault.GetEnforceInventorProjectFile request = new ReqKnowledgeVault.GetEnforceInventorProjectFile(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The vault path of the project file the server enforces; empty when none is set.
        /// </summary>
        public static string GetInventorProjectFileLocationRequestWrapper()
        {
            ReqKnowledgeVault.GetInventorProjectFileLocation request = new ReqKnowledgeVault.GetInventorProjectFileLocation(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool GetEnableDWFAttachmentRequestWrapper()
        {
            ReqKnowledgeVault.GetEnableDWFAttachment request = new ReqKnowledgeVault.GetEnableDWFAttachment(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void SetEnableDWFAttachmentRequestWrapper(bool enable)
        {
            ReqKnowledgeVault.SetEnableDWFAttachment request = new ReqKnowledgeVault.SetEnableDWFAttachment(Connection, enable);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        public static string GetDWFPublishFolderLocationRequestWrapper()
        {
            ReqKnowledgeVault.GetDWFPublishFolderLocation request = new ReqKnowledgeVault.GetDWFPublishFolderLocation(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void SetDWFPublishFolderLocationRequestWrapper(string folderPath)
        {
            ReqKnowledgeVault.SetDWFPublishFolderLocation request = new ReqKnowledgeVault.SetDWFPublishFolderLocation(Connection, folderPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        public static bool GetDWFPublishFolderStructureRequestWrapper()
        {
            ReqKnowledgeVault.GetDWFPublishFolderStructure request = new ReqKnowledgeVault.GetDWFPublishFolderStructure(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void SetDWFPublishFolderStructureRequestWrapper(bool keepFolderStructure)
        {
            ReqKnowledgeVault.SetDWFPublishFolderStructure request = new ReqKnowledgeVault.SetDWFPublishFolderStructure(Connection, keepFolderStructure);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// Which commands break the link between a file and its visualization attachment.
        /// </summary>
        public static BreakVisualizationLinks GetBreakDesignVisualizationLinkCommandListRequestWrapper()
        {
            ReqKnowledgeVault.GetBreakDesignVisualizationLinkCommandList request = new ReqKnowledgeVault.GetBreakDesignVisualizationLinkCommandList(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void SetBreakDesignVisualizationLinkCommandListRequestWrapper(BreakVisualizationLinks breakLinks)
        {
            ReqKnowledgeVault.SetBreakDesignVisualizationLinkCommandList request = new ReqKnowledgeVault.SetBreakDesignVisualizationLinkCommandList(Connection, breakLinks);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        #endregion

        #region Caches

        /// <summary>
        /// Forgets the cached project file, so the next read takes the current settings.
        /// </summary>
        public static void ClearInventorProjectFileCacheWrapper()
        {
            Connectivity.Request.Vault.Request.InventorProjectFile.ClearInventorProjectFileCache request =
                new Connectivity.Request.Vault.Request.InventorProjectFile.ClearInventorProjectFileCache();
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// Forgets every cached property value and definition.
        /// </summary>
        public static void ClearPropertyCacheWrapper()
        {
            Connectivity.Request.Foundation.Currency.ClearPropertyCache request = new Connectivity.Request.Foundation.Currency.ClearPropertyCache(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        #endregion

        #region Local files and paths

        /// <summary>
        /// A new empty directory of the given name under the user's temporary directory.
        /// </summary>
        public static DirectoryInfo GetTemporaryDirectoryRequestWrapper(string name)
        {
            DirectoryInfo directory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), name));
            if (directory.Exists)
                DeleteLocalDirectoryRequestWrapper(directory);
            directory.Create();
            directory.Refresh();
            return directory;
        }

        /// <summary>
        /// The directory a viewer reads the version's files from, one per version.
        /// </summary>
        public static DirectoryInfo GetViewerTemporaryDirectoryRequestWrapper(FileVersion fileVersion)
        {
            DirectoryInfo directory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "Viewer", fileVersion.Id.ToString()));
            directory.Create();
            directory.Refresh();
            return directory;
        }

        /// <summary>
        /// Deletes the directory with everything in it, read-only files included; a missing
        /// directory is left alone. Callers clean up temporary directories with it, so a file that
        /// another program still holds open stays behind instead of failing the operation.
        /// </summary>
        public static void DeleteLocalDirectoryRequestWrapper(DirectoryInfo directory)
        {
            directory.Refresh();
            if (!directory.Exists)
                return;
            try
            {
                foreach (FileInfo file in directory.GetFiles("*", SearchOption.AllDirectories))
                {
                    file.Attributes = FileAttributes.Normal;
                }
                directory.Delete(true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Deletes the file even when it is read-only; a missing file is left alone.
        /// </summary>
        public static void DeleteLocalFileRequestWrapper(FileInfo file)
        {
            file.Refresh();
            if (!file.Exists)
                return;
            file.Attributes = FileAttributes.Normal;
            file.Delete();
        }

        public static void SetFileAttributesRequestWrapper(string path, FileAttributes attributes)
        {
            if (System.IO.File.Exists(path))
                System.IO.File.SetAttributes(path, attributes);
        }

        /// <summary>
        /// Gives the local file the date of the version it now holds.
        /// </summary>
        public static void ApplyVaultFileDataTimeToLocalFileRequestWrapper(FileInfo localFile, FileVersion fileVersion)
        {
            localFile.Refresh();
            if (!localFile.Exists)
                return;
            FileAttributes attributes = localFile.Attributes;
            localFile.Attributes = FileAttributes.Normal;
            localFile.LastWriteTime = fileVersion.CreateDate;
            localFile.Attributes = attributes;
        }

        /// <summary>
        /// The text with every path separator written as the given one.
        /// </summary>
        public static string FormatUserReadablePath(string text, char separator)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return text.Replace('\\', separator).Replace('/', separator);
        }

        /// <summary>
        /// The local path that mirrors the vault path below virtualRoot under localRoot; a vault
        /// path outside virtualRoot goes to its place in the working folder.
        /// </summary>
        public static string LocalPathFromVirtualPathRequestWrapper(string virtualPath, string virtualRoot, string localRoot)
        {
            string relative = RelativeTo(virtualPath, virtualRoot);
            int cut = relative.LastIndexOf('/');
            if (!string.IsNullOrEmpty(virtualRoot) && relative.StartsWith("$/") && cut > 0)
            {
                return Path.Combine(Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance.CurrentWorkingFolder.Retrieve(relative.Substring(0, cut)), relative.Substring(cut + 1));
            }
            relative = relative.TrimStart('$');
            string[] parts = relative.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            string result = localRoot ?? string.Empty;
            foreach (string part in parts)
            {
                result = Path.Combine(result, part);
            }
            return result;
        }

        /// <summary>
        /// The vault path that mirrors the local path below localRoot under virtualRoot.
        /// </summary>
        public static string VirtualPathFromLocalPathRequestWrapper(string localPath, string localRoot, string virtualRoot)
        {
            string relative = RelativeTo(localPath, localRoot);
            string[] parts = relative.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            string result = (virtualRoot ?? "$").TrimEnd('/', '\\');
            foreach (string part in parts)
            {
                result += "/" + part;
            }
            return result;
        }

        /// <summary>
        /// The part of path below root (compared without case), or the whole path when it does not
        /// start with root.
        /// </summary>
        private static string RelativeTo(string path, string root)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;
            string normalizedPath = path.Replace('\\', '/');
            string normalizedRoot = (root ?? string.Empty).Replace('\\', '/').TrimEnd('/');
            if (normalizedRoot.Length > 0 &&
                normalizedPath.StartsWith(normalizedRoot, StringComparison.OrdinalIgnoreCase) &&
                (normalizedPath.Length == normalizedRoot.Length || normalizedPath[normalizedRoot.Length] == '/'))
            {
                return normalizedPath.Substring(normalizedRoot.Length);
            }
            return normalizedPath;
        }

        /// <summary>
        /// The deepest local directory that holds every given file and folder.
        /// </summary>
        public static string FindRootFolderRequestWrapper(string[] filesAndFolders)
        {
            string root = null;
            foreach (string item in filesAndFolders)
            {
                string parent = Path.GetDirectoryName(Path.GetFullPath(item).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                if (parent == null)
                    continue;
                if (root == null)
                {
                    root = parent;
                    continue;
                }
                while (root != null && RelativeTo(parent, root) == parent.Replace('\\', '/'))
                {
                    root = Path.GetDirectoryName(root);
                }
            }
            return root ?? string.Empty;
        }

        /// <summary>
        /// The name with the number at the end of its base name raised by one ("a.ipt" gives
        /// "a1.ipt", "a9.ipt" gives "a10.ipt", "a009.ipt" gives "a010.ipt").
        /// </summary>
        public static string IncrementFileNameRequestWrapper(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            string baseName = fileName.Substring(0, fileName.Length - extension.Length);
            Match match = Regex.Match(baseName, @"(\d+)$");
            if (!match.Success)
                return baseName + "1" + extension;
            string digits = match.Groups[1].Value;
            string next = (decimal.Parse(digits) + 1).ToString().PadLeft(digits.Length, '0');
            return baseName.Substring(0, match.Index) + next + extension;
        }

        #endregion
    }
}
