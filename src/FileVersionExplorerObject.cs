using System;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// One version of a vault file as the explorer lists and selects it (history, uses, where
    /// used and attachment lists): the DocFileVersion of the wrapped version, so code that reads
    /// the selection as a FileVersion gets it too. Two objects for the same version are equal.
    /// </summary>
    public class FileVersionExplorerObject : DocFileVersion, IExplorerObject
    {
        private FileVersion m_fileVersion;

        public FileVersionExplorerObject(FileVersion fileVersion) : base(fileVersion?.ServerState, fileVersion?.FileService)
        {
            if (fileVersion == null)
                throw new ArgumentNullException("fileVersion");
            m_fileVersion = fileVersion;
        }

        public FileVersion FileVersion
        {
            get { return m_fileVersion; }
        }

        #region IExplorerObject Members

        public new string Name
        {
            get
            {
                // Cloaked files show a localized label instead of their real name.
                if (m_fileVersion.File != null && m_fileVersion.File.Cloaked)
                    return Utilities.ResourceUtil.GetString("cloaked");
                return m_fileVersion.Name;
            }
        }

        public object ContainedObject
        {
            get { return m_fileVersion; }
        }

        public ImageInfo GetImage()
        {
            string name = m_fileVersion.Name ?? string.Empty;
            string extension = System.IO.Path.GetExtension(name).ToLowerInvariant();
            return new ImageInfo(extension, ExplorerApp.ImageManager.FindExtensionImage("stock16x16", name));
        }

        /// <summary>
        /// Fetches this version again from the server and holds it from then on.
        /// </summary>
        public void RefreshState()
        {
            FileVersion match = RequestWrapper.GetFileVersionRequestWrapper(m_fileVersion.File, m_fileVersion.VersionNumber);
            if (match != null)
            {
                m_fileVersion = match;
                RefreshState(match);
            }
        }

        #endregion

        public override bool Equals(object obj)
        {
            FileVersionExplorerObject other = obj as FileVersionExplorerObject;
            return other != null && other.m_fileVersion.Id == m_fileVersion.Id;
        }

        public override int GetHashCode()
        {
            return m_fileVersion.Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
