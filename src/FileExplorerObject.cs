using System;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A vault file as the explorer lists, selects and drops onto it: the DocFile of the wrapped
    /// file, so code that reads the selection as a File gets it too. Two objects for the same
    /// file master are equal, whichever version each one holds.
    /// </summary>
    public class FileExplorerObject : DocFile, IDragDropExplorerObject
    {
        /// <summary>
        /// Builds the drop target of a file; FileDropHandler.RegisterDropHandler sets it. While it
        /// is unset, files take no drops.
        /// </summary>
        public static Func<FileExplorerObject, IExplorerDropHandler> GetDropHandler;

        private File m_file;
        private IExplorerDropHandler m_dropHandler;

        public FileExplorerObject(File file) : base(file?.ServerState, file?.FileService)
        {
            if (file == null)
                throw new ArgumentNullException("file");
            m_file = file;
        }

        public File File
        {
            get { return m_file; }
        }

        /// <summary>
        /// Set on the object handed to the explorer after the file's versions were purged, so
        /// listeners know the change came from a purge.
        /// </summary>
        public bool Purged { get; set; }

        #region IExplorerObject Members

        public new string Name
        {
            get
            {
                // A cloaked file shows a resource string in place of its own name.
                if (m_file.Cloaked)
                    return Utilities.ResourceUtil.GetString("cloaked");
                return m_file.Name;
            }
        }

        public object ContainedObject
        {
            get { return m_file; }
        }

        public ImageInfo GetImage()
        {
            // One image per extension, so all files of a kind share the icon.
            string name = m_file.Name ?? string.Empty;
            string extension = System.IO.Path.GetExtension(name).ToLowerInvariant();
            return new ImageInfo(extension, ExplorerApp.ImageManager.FindExtensionImage("stock16x16", name));
        }

        /// <summary>
        /// Fetches the file's latest state from the server and holds it from then on.
        /// </summary>
        public void RefreshState()
        {
            File latest = RequestWrapper.GetLatestFileRequestWrapper(m_file);
            if (latest != null)
            {
                m_file = latest;
                ResetServerState(latest);
            }
        }

        #endregion

        #region IDragDropExplorerObject Members

        public bool DragSource
        {
            get { return !m_file.Cloaked; }
        }

        public IExplorerDropHandler DropHandler
        {
            get
            {
                // Created on first use and then kept for this object.
                if (m_dropHandler == null && GetDropHandler != null)
                    m_dropHandler = GetDropHandler(this);
                return m_dropHandler;
            }
        }

        #endregion

        public override bool Equals(object obj)
        {
            FileExplorerObject other = obj as FileExplorerObject;
            return other != null && other.m_file.MasterId == m_file.MasterId;
        }

        public override int GetHashCode()
        {
            return m_file.MasterId.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
