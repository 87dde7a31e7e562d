/*
 * Holds the duplicate search settings, an on/off flag and a list of folders, and moves them to and
 * from the server's analytics service. Read loads the server configuration into this object and
 * looks up each configured folder by id. Save sends the current flag and folder ids back.
 * DoseServerSupportDS probes the server by requesting the configuration and treats only a missing
 * endpoint as no support.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Document.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Connectivity.Explorer.Document.ViewModel
{
    public class DuplicateSearchSettings
    {
        /// <summary>
        /// Starts as an empty list so Read can add to it without setup.
        /// </summary>
        private List<GridControlFolder> m_Folders = new List<GridControlFolder>();
        public List<GridControlFolder> Folders
        {
            get { return m_Folders; }
            set { m_Folders = value; }
        }

        public bool Enabled { get; set; }

        public static bool DoseServerSupportDS()
        {
            // The fetched configuration is not used; the call only tests whether the service
            // answers.
            try
            {
                Connection conn = ConnectionManager.Instance.Connection;
                DuplicateSearchConfiguration configuration1 = conn.WebServiceManager.AnalyticsService.GetDuplicateSearchConfiguration();
            }
            catch (Exception ex)
            {
                // Any other exception is swallowed, so the method still returns true.
                if (ex.InnerException?.GetType() == typeof(System.ServiceModel.EndpointNotFoundException))
                    return false;
            }
            return true;
        }

        public void Save()
        {

            // Each folder contributes only its id; the list order is kept in the array.
            DuplicateSearchConfiguration configuration = new DuplicateSearchConfiguration()
            {
                Enabled = this.Enabled,
                DuplicateSearchFolderConfigurationArray = this.Folders.Select(e => new DuplicateSearchFolderConfiguration() { FolderId = e.GetFolder().Id }).ToArray()
            };
            Connection conn = ConnectionManager.Instance.Connection;
            // When WebServiceManager is null, the call is skipped and nothing is saved.
            conn.WebServiceManager?.AnalyticsService.SetDuplicateSearchConfiguration(configuration);
        }

        public bool Read()
        {
            try
            {
                Connection conn = ConnectionManager.Instance.Connection;
                DuplicateSearchConfiguration configuration = conn?.WebServiceManager?.AnalyticsService.GetDuplicateSearchConfiguration();
                if (configuration != null)
                {
                    this.Enabled = configuration.Enabled;
                    // New folders are appended, so entries already in Folders stay.
                    foreach (DuplicateSearchFolderConfiguration entry in configuration.DuplicateSearchFolderConfigurationArray)
                    {
                        Folder folder = conn.WebServiceManager.DocumentService.GetFolderById(entry.FolderId);
                        // Ids whose lookup returns null are skipped.
                        if (folder != null)
                        {
                            Folders.Add(new GridControlFolder(folder));
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and give false, the same result as a null
                // configuration.
                Library.ShowError(ex, null);
            }
            return false;
        }
    }
}
