/*
 * Wraps a document-service file version so the explorer can show, compare, download, link to and
 * batch-plot it. The explorer-facing name hides cloaked files, and the icon is chosen by file
 * classification before falling back to the file extension. Versions sort by version number, and
 * each download passes a sync provider built with the No_to_All prompt response. URL generation
 * reads the host and vault name from the current vault connection and the path from the file's
 * first parent folder, while plotting asks an extension handler registered under a fixed gateway
 * id for the files related to this version.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Application.VaultBase;
using static Connectivity.Proxies.Document.DocumentServiceMethods;

namespace Connectivity.Explorer.Document
{

    public class DocFileVersion : FileVersion, IExplorerObject, IComparable, IDownloadable, IUrlGenerator, Connectivity.Common.BatchPlot.IPlotable
    {
        /// <summary>
        /// The constructor is internal, so only this assembly creates instances; both arguments go
        /// straight to the FileVersion base.
        /// </summary>
        internal DocFileVersion(ServerState serverState, Connectivity.Services.Document.Files fileService):
            base (serverState, fileService)
        {
        }


        #region IExplorerObject Members


        /// <summary>
        /// Returns the file name or cloaked depending on the situation.
        /// </summary>
        string IExplorerObject.Name
        {
            get
            {
                // When the owning file is cloaked, a localized "cloaked" string is returned in
                // place of the real name.
                return (this.File.Cloaked) ? Utilities.ResourceUtil.GetString("cloaked") : base.Name;
            }
        }


        /// <summary>
        /// Refreshes the state of the file version. The file version state properties update to match the
        /// matching file.
        /// </summary>
        void IExplorerObject.RefreshState()
        {
            // Fetches the service's copy of the same file and version number, then copies its
            // state onto this instance.
            FileVersion match = Files.GetFileVersion(this.File, this.VersionNumber);
            this.RefreshState(match);
        }

        object IExplorerObject.ContainedObject { get { return this; } }

        Connectivity.Request.Foundation.Currency.ImageInfo IExplorerObject.GetImage() { return FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Document); }

        public int GetImageIndex(ImageType typeEnum)
        {
            ImageManager imageMan = ExplorerApp.ImageManager;

            // Library files and library visualization attachments get fixed icons, and only other
            // classes reach the extension lookup.
            if (this.FileClass == Connectivity.Proxies.Document.DocumentServiceProxy.FileClassification.LibraryFile)
                return FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Image_113);

            if (this.FileClass == Connectivity.Proxies.Document.DocumentServiceProxy.FileClassification.LibraryDesignVisualizationAttachment)
                return FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Image_114);

            // An empty name gives the extension lookup nothing to match, so a fixed placeholder
            // name is passed instead.
            return (this.Name.Length > 0) ?
                imageMan.FindExtensionIndex("stock16x16", this.Name) :
                imageMan.FindExtensionIndex("stock16x16", ".sasasas");
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares this object to the given object and returns a negative value if this object
        /// is  &lt; obj, zero if equal, or positive if this object is &gt; obj.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// Thrown when the given object is not a DocFileVersion object.
        /// </exception>
        int IComparable.CompareTo(object obj)
        {
            DocFileVersion fv = obj as DocFileVersion;

            // Any argument that is not a DocFileVersion, null included, throws.
            if (fv == null)
            {
                throw new ArgumentException();
            }

            // Comparing version 3 with version 5 gives -2, so the lower version sorts first.
            return (this.VersionNumber - fv.VersionNumber);
        }
		#endregion

		#region File

		/// <summary>
		/// Hides the base File property while still reading and writing the base value.
		/// </summary>
		public new File File
		{
			get
			{
				return base.File;
			}
			set
			{
				base.File = value;
			}
		}

		#endregion

		#region IDownloadable Members

		void IDownloadable.Download(string directory, string filename)
		{
			// Each call builds a fresh provider rather than sharing one between downloads.
			IMultiSiteSyncProvider syncProvider = new MultiSiteSyncProvider(EPromptResponse.No_to_All);
			this.DownloadFileVersion(directory, filename, syncProvider);
		}

		#endregion

        #region IDownloadable Members


        /// <summary>
        /// Returns the size of the file in bytes.
        /// </summary>
        long IDownloadable.DownloadSize
        {
            get
            {
                return this.FileSize;
            }
        }

        #endregion

        #region IUrlGenerator Members

        public Uri GenerateUrl(object tagData)
        {
            File.GetLatestFileVersion();
            File f = File;

            // Only the first parent folder is used, and its full path, a slash and this version's
            // name are URL-encoded as one object id.
            string folder = f.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0].FullName + "/";
            string encodeStr = HttpUtility.UrlEncode(folder + this.Name);

            string vaultName = ((VaultExplorerAppBase)VaultExplorerAppBase.Instance).VaultManager.Connection.VaultName;
            string host = ((VaultExplorerAppBase)VaultExplorerAppBase.Instance).VaultManager.Connection.Host;

            StringBuilder url = new StringBuilder();
            if (host.StartsWith("https://"))
            {
                url.Append(host);
            }
            else
            {
                url.Append("http://");
                url.Append(host);
            }
            url.Append("/");
            url.Append("AutodeskDM/Services/EntityDataCommandRequest.aspx?");
            // The query carries the vault name, the encoded object id, the fixed object type File
            // and the command Select.
            url.Append("Vault=");
            url.Append(vaultName);
            url.Append("&ObjectId=");
            url.Append(encodeStr);
            url.Append("&ObjectType=File&Command=Select");

            return new Uri(url.ToString());
        }

        public bool IsUrlAvailable(object tagData)
        {
            // Reports a URL as available for every tagData value.
            return true;
        }

        #endregion

        #region IPlotable Members

        public System.Collections.Generic.List<FileVersion> GetReleatedFileVersions()
        {
            System.Collections.Generic.List<FileVersion> files = new System.Collections.Generic.List<FileVersion>();
            files.Add(this);
            string gatewayId = "document.batchplot";
            Connectivity.Common.BatchPlot.IPrintHandler handler = null;
            try
            {
                // Asks for the batch-plot handler with an empty command first; if that throws, it
                // retries with "print". Only the first handler returned is used.
                object[] handlers = (object[])ExplorerApp.Instance.ExtHandlerManager.GetCommandHandler(gatewayId, this.File.Name, string.Empty);
                handler = handlers[0] as Connectivity.Common.BatchPlot.IPrintHandler;
            }
            catch
            {
                object[] handlers = (object[])ExplorerApp.Instance.ExtHandlerManager.GetCommandHandler(gatewayId, this.File.Name, "print");
                handler = handlers[0] as Connectivity.Common.BatchPlot.IPrintHandler;
            }
            // The result is keyed by input version, so the entry for this version is the one
            // returned.
            System.Collections.Generic.Dictionary<FileVersion, System.Collections.Generic.List<FileVersion>> returnFiles = handler.GetRelatedFiles(files, false);
            return returnFiles[this];
        }

        public string LifeCycleState
        {
            // This type has no lifecycle state, so the property always returns null.
            get { return null; }
        }

        public System.Collections.Generic.List<Connectivity.Services.Document.FileVersion> GetFileVersions()
        {
            // The plot input is a one-item list holding only this version.
            System.Collections.Generic.List<FileVersion> files = new System.Collections.Generic.List<FileVersion>();
            files.Add(this);
            return files;
        }

        #endregion
    }
}
