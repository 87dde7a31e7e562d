using System;
using System.IO;
using System.Windows.Forms;
using Connectivity.Explorer.Document.ViewModel;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Pack and Go destination that writes the package into a folder the user picks: one package
    /// file there, or the loose files for an unzipped package. The files are already in place
    /// once written, so delivering only checks that they are there.
    /// </summary>
    public class PackAndGoSendToDestinationFolderPlugin : IPackAndGoSendToPlugin
    {
        private string m_localPath = string.Empty;
        private string m_destinationFolder = string.Empty;

        public string DisplayName
        {
            get { return Resource.SendToDestinationFolderPlugin_DisplayName; }
        }

        public string LocalPath
        {
            get { return m_localPath; }
        }

        /// <summary>
        /// The folder picked by the user; empty until Configure succeeds.
        /// </summary>
        public string Destination
        {
            get { return m_destinationFolder; }
        }

        /// <summary>
        /// The package keeps the vault folder structure inside the destination folder.
        /// </summary>
        public bool OutputStructureAvailable
        {
            get { return true; }
        }

        public PackAndGoSettings VaultHierachySettings
        {
            get
            {
                return new PackAndGoSettings(PackAndGoSettings.DefaultDependencyRelationSetting, PackAndGoSettings.DefaultVisualizationFilterSetting);
            }
        }

        /// <summary>
        /// Asks for the destination folder. False when the user cancels; an existing package file
        /// of the same name is replaced only if the user agrees.
        /// </summary>
        public bool Configure(PackageEnum packageType, string defaultPackageName)
        {
            string extension = packageType == PackageEnum.Unzipped ? string.Empty : packageType == PackageEnum.DWF ? ".dwf" : packageType == PackageEnum.DWFx ? ".dwfx" : ".zip";
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = string.Format(Resource.downloadDestinationLabel, defaultPackageName + extension);
                dlg.ShowNewFolderButton = true;
                if (Directory.Exists(m_destinationFolder))
                    dlg.SelectedPath = m_destinationFolder;
                if (dlg.ShowDialog() != DialogResult.OK)
                    return false;
                m_destinationFolder = dlg.SelectedPath;
            }

            if (packageType == PackageEnum.Unzipped)
            {
                m_localPath = m_destinationFolder;
                return true;
            }

            m_localPath = Path.Combine(m_destinationFolder, defaultPackageName + extension);

            if (File.Exists(m_localPath))
            {
                DialogResult answer = MessageBox.Show(string.Format(Resource.packAndGoZipfileExistsMessage, m_localPath),
                    Resource.packAndGoZipfileExistsCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (answer != DialogResult.Yes)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when the package file or folder is where Configure put it.
        /// </summary>
        public bool Deliver()
        {
            return File.Exists(m_localPath) || Directory.Exists(m_localPath);
        }

        public override bool Equals(object obj)
        {
            // Plug-ins with the same display name are the same destination.
            IPackAndGoSendToPlugin plugin = obj as IPackAndGoSendToPlugin;
            return plugin != null && DisplayName.Equals(plugin.DisplayName);
        }

        public override int GetHashCode()
        {
            return DisplayName.GetHashCode();
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
