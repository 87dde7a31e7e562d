/*
 * Lazily created shared cache of publish settings: the publish options XML plus three DWF publish
 * folder settings, namely attachment enabled, folder location and folder structure. CreateCache
 * resets the PublishOptionsManager for the current connection, reads the options XML, fetches the
 * three folder settings through RequestWrapper, and stores all four together through
 * InitializeCache. Each update method compares the new value with the cached one, sends a change
 * to the server, and updates the cache only after that call returns. ClearCache makes the next
 * Instance access build a fresh cache from the server.
 */
using System;
using Autodesk.DataManagement.Client.Framework.Vault;

using Autodesk.DataManagement.Client.Framework.CommonServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Internal.ConnectionServiceMethods;
using Connectivity.ClientShared.Doc.API.Options;
using Connectivity.Application.VaultBase;
using Autodesk.DataManagement.Client.Framework.Vault.Internal.ConnectionServiceMethods.CredentialCache;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Options;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This class stores the publish options settings cache, 
    /// please note this is not a list cache
    /// each time when the publish options dialog is opened
    /// it will read the current options from vault
    /// </summary>
    public class PublishOptionsCache
    {
        /// <summary>
        /// Stays null until InitializeCache runs, so it is still null if creating the cache failed.
        /// </summary>
        private string m_publishOptionsXml;
        private bool m_bEnableDwfPublishFolder = false;
        private string m_dwfPublishFolderLocation = string.Empty;
        private bool m_bDwfPublishFolderStructure;

        /// <summary>
        /// Shared instance; null until first access and again after ClearCache.
        /// </summary>
        private static PublishOptionsCache m_instance = null;

        public PublishOptionsCache()
        {

        }
        
        /// <summary>
        /// Called only after all four reads succeed, so a failure never leaves a mix of read and
        /// default values.
        /// </summary>
        private void InitializeCache( string optionsXml,
                                      bool bEnableDwfPublishFolder,
                                      string dwfPublishFolderLocation,
                                      bool bDwfPublishFolderStructure )
        {
            m_publishOptionsXml = optionsXml;
            m_bEnableDwfPublishFolder = bEnableDwfPublishFolder;
            m_dwfPublishFolderLocation = dwfPublishFolderLocation;
            m_bDwfPublishFolderStructure = bDwfPublishFolderStructure;
        }

        public static PublishOptionsCache Instance
        {
            get
            {
                if (m_instance == null)
                {
                    CreateCache();
                }

                return m_instance;
            }
        }

        public string OptionsXml
        {
            get
            {
                return m_publishOptionsXml;
            }
        }

        public bool EnableDwfPublishFolder
        {
            get
            {
                return m_bEnableDwfPublishFolder;
            }
        }

        public string DwfPublishFolderLocation
        {
            get
            {
                return m_dwfPublishFolderLocation;
            }
        }

        public bool DwfPublishFolderStructure
        {
            get
            {
                return m_bDwfPublishFolderStructure;
            }
        }

        /// <summary>
        /// Returns nothing; a save failure is shown to the user and the cached XML keeps its old
        /// value.
        /// </summary>
        public void UpdateOptionsXml(string optionsXml)
        {
            // Comparison ignores case, so XML that differs only in letter case, e.g. "<A/>"
            // against "<a/>", counts as unchanged and is not saved; a null cached value differs
            // from any non-null string.
            if (string.Compare(m_publishOptionsXml, optionsXml, true) != 0)
            {
                try
                {
                    PublishOptionsManager optionsManager = PublishOptionsManager.Instance;
                    optionsManager.SaveOptions(optionsXml);
                    
                    // Set only after SaveOptions returns, so the cache never holds XML that failed
                    // to save.
                    m_publishOptionsXml = optionsXml;
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex);
                }
            }
        }

        // Updates the publish folder option value in cache and Request for updating in server software
        public bool UpdateDwfPublishFolderLocation(string publishFolder, bool showErrMessages)
        {
            try
            {
                // Location comparison ignores case, so a path differing only in letter case makes
                // no server call and returns true.
                if (string.Compare(m_dwfPublishFolderLocation, publishFolder, true) != 0)
                {
                    RequestWrapper.SetDWFPublishFolderLocationRequestWrapper(publishFolder);
                    m_dwfPublishFolderLocation = publishFolder;
                }
            }
            catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException)
            {
                // The caller decides whether the error is shown; all three folder setters use the
                // same shared-server permission message.
                if (showErrMessages)
                    Library.ShowError(Resource.permissionsSharedServerNameError,
                                      Resource.adminErrorDlgTitle);
                return false;
            }

            return true;
        }

        public bool UpdateDwfPublishFolderStructure(bool publishFolderStructure, bool showErrMessages)
        {
            try
            {
                // An unchanged value makes no server call and returns true.
                if (m_bDwfPublishFolderStructure != publishFolderStructure)
                {
                    RequestWrapper.SetDWFPublishFolderStructureRequestWrapper(publishFolderStructure);
                    m_bDwfPublishFolderStructure = publishFolderStructure;
                }
            }
            catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException)
            {
                if (showErrMessages)
                    Library.ShowError(Resource.permissionsSharedServerNameError,
                                      Resource.adminErrorDlgTitle);
                return false;
            }

            return true;
        }

        // Updates the 'Attach Published Folder' option value in cache and Request for updating in server software
        public bool UpdateEnableDwfPublishFolderOptions(bool enablePublishFolder, bool showErrMessages)
        {
            try
            {
                // An unchanged value makes no server call and returns true; the cache is updated
                // only after the server request returns.
                if (m_bEnableDwfPublishFolder != enablePublishFolder)
                {
                    RequestWrapper.SetEnableDWFAttachmentRequestWrapper(enablePublishFolder);
                    m_bEnableDwfPublishFolder = enablePublishFolder;
                }
            }
            catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException)
            {
                if (showErrMessages)
                    Library.ShowError(Resource.permissionsSharedServerNameError,
                                  Resource.adminErrorDlgTitle);
                return false;
            }

            return true;
        }

        private static void CreateCache()
        {
            // The instance is assigned before reading, so on failure Instance still returns an
            // object with defaults: null XML, attachment disabled, empty location and structure
            // false.
            m_instance = new PublishOptionsCache();

            string optionsXml = null;
            
            try
            {
                //read existing settings
                PublishOptionsManager optionsManager = PublishOptionsManager.Instance;
                // The manager is reset with the current connection and its options read before the
                // XML string is taken from it.
                optionsManager.Reset(ConnectionManager.Instance.Connection);
                optionsManager.ReadPublishOptions();

                optionsXml = optionsManager.GetPublishOptionsString();

                // Read current option value and store in cache variable
                bool bEnableDwfPublishFolder =
                    RequestWrapper.GetEnableDWFAttachmentRequestWrapper();

                string dwfPublishFolderLocation =
                    RequestWrapper.GetDWFPublishFolderLocationRequestWrapper();

                bool bDwfPublishFolderStructure =
                    RequestWrapper.GetDWFPublishFolderStructureRequestWrapper();

                m_instance.InitializeCache(optionsXml, bEnableDwfPublishFolder, dwfPublishFolderLocation,
                                           bDwfPublishFolderStructure);

            }
            catch (Exception ex)
            {
                // Any read failure is shown to the user here instead of being thrown to the caller
                // of Instance.
                Library.ShowError(ex);
            }
        }

        public static void ClearCache()
        {
            // The next Instance access reads all settings from the server again.
            m_instance = null;
        }
    }
}
