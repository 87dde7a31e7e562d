using System;
using System.IO;
using System.Web;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.BatchPlot;
using Connectivity.Common.Windows;
using Connectivity.Explorer.Framework;
using Connectivity.Proxies.Document;
using static Connectivity.Proxies.Document.DocumentServiceMethods;
using Connectivity.Proxies.Utils;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A vault file as the explorer shows, downloads, links to and plots it.
    /// </summary>
    public class DocFile : Connectivity.Services.Document.File, IExplorerObject, IDownloadable, IUrlGenerator, IPlotable
    {
        internal DocFile(ServerState serverState, Connectivity.Services.Document.Files fileService) : base(serverState, fileService)
        {
        }

        #region Overridden Members

        public override string ToString()
        {
            // The hidden-name format is used only when the file is hidden and the visibility
            // setting is not Visible.
            if (HiddenFilesVisibility.Setting != Connectivity.Services.Document.File.Attributes.Visible && Hidden)
                return Utilities.ResourceUtil.Format("hiddenFileNameFormat", Name);
            else
                return base.ToString();
        }

        #endregion Overridden Members

        #region IExplorerObject Members

        string IExplorerObject.Name
        {
            get
            {
                // A cloaked file shows a resource string in place of its own name.
                if (Cloaked) return Utilities.ResourceUtil.GetString("cloaked");
                else return Name;
            }
        }

        void IExplorerObject.RefreshState()
        {
            // The file is fetched again by its version id, and this object's server state is
            // replaced with the result.
            Connectivity.Services.Document.File file = Files.GetFileByVersionId(this);
            ResetServerState(file);
        }

        object IExplorerObject.ContainedObject { get { return this; } }

        Connectivity.Request.Foundation.Currency.ImageInfo IExplorerObject.GetImage() { return FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Document); }

        public int GetImageIndex(ImageType typeEnum)
        {
            if (FileVersion.FileClass == Connectivity.Proxies.Document.DocumentServiceProxy.FileClassification.DesignVisualization)
                return FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Drawing);
            else if (FileVersion.FileClass == Connectivity.Proxies.Document.DocumentServiceProxy.FileClassification.Drawing)
                return FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.DesignVisualization);
            else
                return ExplorerApp.ImageManager.FindExtensionIndex("stock16x16", Name);
        }

        #endregion IExplorerObject Members

        #region IDownloadable Members

        void IDownloadable.Download(string directory, string filename)
        {
            FileVersion.DownloadFileVersion(directory, filename, new MultiSiteSyncProvider(EPromptResponse.No));
        }

        /// <summary>
        /// This is the size of the current version only.
        /// </summary>
        long IDownloadable.DownloadSize
        {
            get { return FileVersion.FileSize; }
        }

        #endregion IDownloadable Members

        #region IUrlGenerator Members

        /// <summary>
        /// Generate an URL for the given data object, which is usually a tag.
        /// </summary>
        /// <param name="tagData">An object which is a data set from a tag. May be null.</param>
        /// <returns>The URL pointing to this file.</returns>
        /// <remarks>
        /// In task of generating URLs, we need to keep balance between correctness
        /// of the URL (always pointing to the right object) and real-time capability.
        /// In our cases, we choose a balance between these stage, that is, although
        /// in rare cases the generated URL may not point the right object, in many
        /// cases actually the object will remain unchanged throughout a user process,
        /// during which the URL is valid. So we prefer real-time capability and let
        /// user take the minor risk.
        /// In another word, the URL is just a link, don't trust it always.
        /// </remarks>
        public Uri GenerateUrl(object tagData)
        {
            // Only the first parent folder is used, so ParentFolders must hold at least one entry.
            // For example, "$/Designs" and "a b.dwg" join to "$/Designs/a b.dwg", which UrlEncode
            // turns into "%24%2fDesigns%2fa+b.dwg".
            string fileFullName = ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0].FullName + "/";
            string cryptedFileFullName = HttpUtility.UrlEncode(fileFullName + Name);
            string vaultName = VaultExplorerAppBase.Instance.VaultManager.Connection.VaultName;
            string host = VaultExplorerAppBase.Instance.VaultManager.Connection.Host;

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (host.StartsWith("https://"))
                builder.Append(host);
            else
            {
                builder.Append("http://");
                builder.Append(host);
            }
            builder.Append("/");
            builder.Append("AutodeskDM/Services/EntityDataCommandRequest.aspx?");
            builder.Append("Vault=");
            builder.Append(vaultName);
            builder.Append("&ObjectId=");
            builder.Append(cryptedFileFullName);
            builder.Append("&ObjectType=File&Command=Select");


            // The Uri constructor throws if the assembled string is not a valid absolute URI.
            Uri uri = new Uri(builder.ToString());
            return uri;
        }

        /// <summary>
        /// Determine whether given tag data can support URL generation.
        /// </summary>
        /// <param name="tagData">An object which is a data set from a tag. May be null.</param>
        /// <returns>
        /// Always true.
        /// </returns>
        public bool IsUrlAvailable(object tagData)
        {
            // The answer never depends on tagData, which GenerateUrl also ignores.
            return true;
        }

        #endregion

        #region IPlotable Members

        public System.Collections.Generic.List<FileVersion> GetReleatedFileVersions()
        {
            FileVersion fileVersion = FileVersion;
            // Related versions come from the current version's own IPlotable implementation.
            return (fileVersion as IPlotable).GetReleatedFileVersions();
        }

        public string LifeCycleState
        {
            // No lifecycle state is reported for a file.
            get { return null; }
        }

        public System.Collections.Generic.List<FileVersion> GetFileVersions()
        {
            FileVersion fileVersion = FileVersion;
            return (fileVersion as IPlotable).GetFileVersions();
        }

        #endregion
    }
}
