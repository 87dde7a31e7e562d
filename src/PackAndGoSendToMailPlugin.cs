/*
 * Sends pack-and-go output as mail attachments through Mapi. Configure must run first: it makes a
 * unique temporary folder and sets LocalPath to that folder or to a package file inside it, named
 * by package type. Deliver then collects whatever exists at LocalPath and hands the file paths to
 * Mapi.SendFiles. Equality, hashing and ToString all rest on DisplayName.
 */
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Explorer.Document.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Connectivity.Explorer.Document
{
    public class PackAndGoSendToMailPlugin : IPackAndGoSendToPlugin
    {
        /// <summary>
        /// Empty until Configure runs; after that it holds either a directory path (Unzipped) or a
        /// single package file path inside that directory.
        /// </summary>
        private string m_localPath = string.Empty;
        private PackageEnum m_packageType = PackageEnum.DWF;

        public string DisplayName
        {
            get
            {
                return Resource.SendToMailPlugin_DisplayName;
            }
        }

        public string LocalPath
        {
            get
            {
                return m_localPath;
            }
        }

        public string Destination
        {
            get
            {
                return Resource.EmailRecipentText;
            }
        } 

        public bool OutputStructureAvailable
        {
            get
            {
                return false;
            }
        }

        public PackAndGoSettings VaultHierachySettings
        {
            get
            {
                // Built anew on each read: dependents, attachments and library files are included,
                // while visualization files are excluded by the filter below.
                var relationShipConfiguration = new RelationshipConfiguration
                {
                    RelationshipOptions = RelationshipOptions.IncludeDependents | RelationshipOptions.IncludeAttachments | RelationshipOptions.IncludeLibraryFiles
                };

                var packAndGoSettings = new PackAndGoSettings(relationShipConfiguration, VisualizationFilterEnum.Exclude);
                return packAndGoSettings;
            }
        }

        public bool Configure(PackageEnum packageType, string defaultPackageName)
        {
            m_packageType = packageType;
            // A fresh Guid name gives each Configure call its own temporary subdirectory, so
            // packages from repeated sends do not overwrite each other.
            DirectoryInfo destinationSubDirectory = RequestWrapper.GetTemporaryDirectoryRequestWrapper(Guid.NewGuid().ToString());

            // For example, name "Part1" with ZIP gives "<temp>\<guid>\Part1.zip", while Unzipped
            // keeps just "<temp>\<guid>". A package type other than these four gets no extension.
            if(packageType == PackageEnum.Unzipped)
            {
                m_localPath = destinationSubDirectory.FullName;
            }
            else
            {
                m_localPath = destinationSubDirectory.FullName + Path.DirectorySeparatorChar + defaultPackageName;

                if(packageType == PackageEnum.ZIP)
                {
                    m_localPath += ".zip";
                }
                else if(packageType == PackageEnum.DWF)
                {
                    m_localPath += ".dwf";
                }
                else if(packageType == PackageEnum.DWFx)
                {
                    m_localPath += ".dwfx";
                }
            }
            return true;
        }

        public bool Deliver()
        {
            // If nothing exists at LocalPath yet, this list is empty and is still passed to Mapi.
            List<string> deliverableFiles = GetAllDeliverables();
            Mapi.SendFiles(deliverableFiles);

            return true;
        }

        public override bool Equals(object obj)
        {
            IPackAndGoSendToPlugin plugin = obj as IPackAndGoSendToPlugin;

            if (plugin == null)
            {
                return false;
            }
            else
            {
                // Plugins count as equal whenever their display names match, even if their types
                // differ; GetHashCode uses the same value to stay consistent.
                return DisplayName.Equals(plugin.DisplayName);
            }
        }

        public override int GetHashCode()
        {
            return DisplayName.GetHashCode();
        }

        public override string ToString()
        {
            return DisplayName;
        }

        private List<string> GetAllDeliverables()
        {
            List<string> deliverableFiles = new List<string>();

            // A single package file is checked first; an unzipped folder is searched through all
            // its subdirectories.
            if (File.Exists(LocalPath))
            {
                deliverableFiles.Add(LocalPath);
            }
            else if(Directory.Exists(LocalPath))
            {
                deliverableFiles.AddRange(Directory.GetFiles(LocalPath, "*", SearchOption.AllDirectories));
            }

            return deliverableFiles;
        }
    }
}
