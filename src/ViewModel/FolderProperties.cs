/*
 * Backs a folder's properties view. It exposes read-only details and security properties of the
 * folder passed to the constructor, along with that folder's working-folder setting, which can be
 * changed and reverted. CurrentWorkingFolder is looked up by the folder's full name on each read.
 * The constructor and SetWorkingFolder cache the value seen just before a change, and Revert
 * writes that cached value back. UNC path updates go through the shared request executor.
 */
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using System;
using Connectivity.Request.Document.Request.Folder;
using Connectivity.Request.Common;
using Connectivity.Common;
using Connectivity.Services.Foundation;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class FolderProperties
    {
        public IEntitySecurityProperties EntitySecurityProperties { get { return m_securityProperties; } }

        /// <summary>
        /// Replacing the folder does not rebuild the security properties or the cached previous
        /// working folder; both stay tied to the folder given to the constructor.
        /// </summary>
        public Folder InitFolder
        {
            get { return m_initFolder; }
            set { m_initFolder = value; }
        }

        public string InitFolderName
        {
            get
            {
                return m_initFolder.Name;
            }
        }

        /// <summary>
        /// A cloaked folder yields an empty string instead of its UNC name.
        /// </summary>
        public string InitFolderFullUncName
        {
            get 
            {
                if (!m_initFolder.Cloaked)
                {
                    return m_initFolder.FullUncName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Cuts the full name at its last '/', so "A/B/C" gives "A/B", and a name with no '/' gives
        /// an empty string.
        /// </summary>
        public string InitFolderLocation
        {
            get
            {
                String location = m_initFolder.FullName;
                int iLast = location.LastIndexOf(System.IO.Path.AltDirectorySeparatorChar);
                if (iLast != -1)
                {
                    location = location.Substring(0, iLast);
                }
                else
                {
                    location = String.Empty;
                }
                return location;
            }
        }

        public int InitFolderNumberOfChildren
        {
            get
            {
                return m_initFolder.NumberOfChildren;
            }
        }

        /// <summary>
        /// Read fresh on every access from the app's working-folder store for the current
        /// connection, keyed by the folder's full name.
        /// </summary>
        public string CurrentWorkingFolder
        {
            get
            {
                return Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance.CurrentWorkingFolder.Retrieve(
                    Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, InitFolder.FullName);
            }
        }

        public bool InitFolderIsVaultRoot
        {
            get
            {
                return m_initFolder.IsVaultRoot;
            }
        }

        public bool InitFolderIsLibrary
        {
            get
            {
                return m_initFolder.IsLibrary;
            }
        }

        public bool InitFolderIsCloaked
        {
            get
            {
                return m_initFolder.Cloaked;
            }
        }

        public FolderProperties(Folder initFolder)
        {
            m_initFolder = initFolder;
            // This must follow the assignment above, because CurrentWorkingFolder reads the
            // folder's full name. It records the starting value that Revert restores.
            m_prevWorkingFolderCache = CurrentWorkingFolder;
            m_securityProperties = new FolderSecurityProperties(initFolder);
        }

        public string SetWorkingFolder(Action<Folder> setFunc)
        {
            // The cache is refreshed before setFunc runs, so Revert undoes only the most recent
            // set, not every change since construction.
            m_prevWorkingFolderCache = CurrentWorkingFolder;
            setFunc(m_initFolder);
            return CurrentWorkingFolder;
        }

        public string SetWorkingFolderDefault()
        {
            // Clears the setting without touching the cache, so a later Revert restores the value
            // from before the last set, or from construction.
            Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance.CurrentWorkingFolder.Clear(
                    Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, InitFolder.FullName);
            return CurrentWorkingFolder;
        }

        public string Revert()
        {
            string currFolder = CurrentWorkingFolder;
            // Nothing is written or raised when the value is unchanged.
            if (currFolder != m_prevWorkingFolderCache)
            {
                Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance.CurrentWorkingFolder.Add(
                    Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, 
                    InitFolder.FullName, 
                    m_prevWorkingFolderCache ?? string.Empty);

                Connectivity.Common.Vault.CurrentWorkingFolder.RaiseWorkingFolderRefreshed();
            }
            
            return CurrentWorkingFolder;
        }

        public bool UpdateFolderUNCPath(string uncPath)
        {
            UpdateFolderUNCPath request = new UpdateFolderUNCPath(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, m_initFolder, uncPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            // Only the Success flag of the result is reported to the caller.
            return request.Result.Success;
        }

        public void RefreshFolderState()
        {
            // Wraps the folder in an explorer object so its state is refreshed through the common
            // explorer interface.
            IExplorerObject refreshFolder = new DocFolder(m_initFolder);
            refreshFolder.RefreshState();
        }

        private Folder m_initFolder;
        private string m_prevWorkingFolderCache;
        private FolderSecurityProperties m_securityProperties; 
    }
}
