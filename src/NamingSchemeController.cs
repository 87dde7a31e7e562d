/*
 * Caches the server's file naming schemes and picks one for naming operations. GetSchemes reloads
 * the cache from Files when it is null or a reload is forced. The constructor forces a load and
 * shows any exception in a message box instead of throwing, which can leave the cache null.
 * SelectedScheme lazily picks the scheme whose id matches UseFileNamingScheme's selected id,
 * falling back to the first scheme. ReserveFileNamingDescriptions reserves names under the
 * requested scheme if it exists, or under the default scheme otherwise.
 */
using System;
using Connectivity.Services.Document;
using System.Collections;
using Connectivity.Common;
using Connectivity.Explorer.Properties;

namespace Connectivity.Explorer.Document
{
    internal class NamingSchemeController : Connectivity.Services.Document.INamingSchemeController
    {

        public NamingSchemeController()
        {
            try
            {
                m_schemes = GetSchemes(true);
            }
            catch (Exception ex)
            {
                CommonMessageBox.Show(ex);
            }
        }

        #region Public Methods
        public ArrayList GetSchemes(bool forceSync)
        {
            if (m_schemes == null || forceSync == true)
            {
                m_schemes = Files.GetAllFileNamingSchemes();
            }

            return m_schemes;
        }
        #endregion

        #region Properties

        public FileNamingScheme SelectedScheme
        {
            get
            {
                // The lookup runs only while nothing is selected and the connection reports the
                // item service proxy as discovered; otherwise the current value, possibly null, is
                // returned. Each lookup forces a fresh load of the schemes.
                if (m_selectedScheme == null
                    && Application.VaultBase.VaultExplorerAppBase.Instance.VaultManager.Connection.IsProxyDiscovered(
                    "Connectivity.Proxies.Item", "Connectivity.Proxies.Item.ItemServiceMethods")
                    )
                {
                    ArrayList schemes = GetSchemes(true);

                    FileNamingScheme selectedScheme = null;

                    if (schemes.Count > 0)
                    {
                        foreach (FileNamingScheme scheme in schemes)
                        {
                            if (scheme.Id == UseFileNamingScheme.Instance.SelectedSchemeId)
                            {
                                selectedScheme = scheme;
                                break;
                            }
                        }

                        // If the stored id matches no scheme, the first scheme in list order is
                        // used. An empty list leaves the selection null, so the next read tries
                        // again.
                        if (selectedScheme != null)
                        {
                            m_selectedScheme = selectedScheme;
                        }
                        else
                        {
                            m_selectedScheme = schemes[0] as FileNamingScheme;
                        }
                    }
                }

                return m_selectedScheme;
            }
            set
            {
                m_selectedScheme = value;
            }
        }

        public NamingSchemeOptions Options
        {
            get
            {
                return m_options;
            }
            set
            {
                m_options = value;
            }
        }

        public string DefaultPrefixText
        {
            get
            {
                return m_defaultPrefixText;
            }
            set
            {
                m_defaultPrefixText = value;
            }
        }

        public string DefaultSuffixText
        {
            get
            {
                return m_defaultSuffixText;
            }
            set
            {
                m_defaultSuffixText = value;
            }
        }

        public ApplyDelegate Apply
        {
			get
			{
				return m_applyDelegate;
			}
			set
			{
				m_applyDelegate = value;
			}
        }

        public RevertDelegate Revert
        {
            get
            {
                return m_revertDelegate;
            }
            set
            {
                m_revertDelegate = value;
            }
        }
        #endregion

        public ArrayList ReserveFileNamingDescriptions(long schemeId, int size)
        {
            ArrayList schemes = GetSchemes(false);
            ArrayList result = new ArrayList();

            // Returns an empty list without a server call when no schemes are available or fewer
            // than one name is requested; GetSchemes(false) still loads the cache first if it is
            // null.
            if (schemes == null || schemes.Count < 1 || size < 1)
            {
                return result;
            }

            bool FindSchemeByID = false;
            // The fallback starts as the first scheme's id and is replaced by any scheme flagged
            // IsDefault, the last flagged one winning. Example: with schemes 5, 7 (default) and 9,
            // a request for 3 reserves from 7, while a request for 9 reserves from 9.
            long DefaultSchemeID = (schemes[0] as FileNamingScheme).Id;
            for (int i = 0; i < schemes.Count; i++)
            {
                FileNamingScheme scheme = schemes[i] as FileNamingScheme;
                if (scheme.IsDefault == true)
                {
                    DefaultSchemeID = scheme.Id;
                }
                if (scheme.Id == schemeId)
                {
                    FindSchemeByID = true;
                }
            }

            if (FindSchemeByID == true)
            {
                result = Files.ReserveFileNamingDescriptions(schemeId, size);
            }
            else
            {
                result = Files.ReserveFileNamingDescriptions(DefaultSchemeID, size);
            }

            return result;
        }

        public void RollbackFileNamingDescriptions(ArrayList fileNamingDescriptions)
        {
            Files.RollbackFileNamingDescriptions(fileNamingDescriptions);
        }


        #region Fields
        ArrayList m_schemes;
        public FileNamingScheme m_selectedScheme;
        NamingSchemeOptions m_options;
        ApplyDelegate m_applyDelegate;
        RevertDelegate m_revertDelegate;
        /// <summary>
        /// The default prefix is read from resources when the controller is constructed.
        /// </summary>
        string m_defaultPrefixText = Utilities.ResourceUtil.GetString("renameDefaultNamePrefix");
        string m_defaultSuffixText = string.Empty;
        #endregion


    }
}
