/*
 * Registers the document plugin's explorer object types with the application's type manager. A
 * single static plugin instance is created once and reused across Initialize and Uninitialize.
 */
using System.Collections;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	public class Factory
	{
        private static VaultApplicationPlugin m_docVaultPlugin;

        public static void Initialize()
		{
            //Initialize VaultApplicationPlugin
            if (m_docVaultPlugin == null)
            {
                m_docVaultPlugin = new VaultApplicationPlugin();
            }
            // Runs on every Initialize call, including when the plugin already exists.
            m_docVaultPlugin.Initialize();

            //register explorer object types
            ArrayList docObjTypes = m_docVaultPlugin.ExplorerObjectTypes;
            if (docObjTypes != null)
            {
                for (int i = 0; i < docObjTypes.Count; i++)
                {
                    // Entries that are not IExplorerObjectType are skipped.
                    IExplorerObjectType objType = docObjTypes[i] as IExplorerObjectType;
                    if (objType != null)
                    {
                        ExplorerApp.Application.ExplorerTypeManager.Register(objType);
                    }
                }
            }
		}

        public static void Uninitialize()
		{
            if (m_docVaultPlugin == null)
            {
                // Does nothing if Initialize was never called. The instance is not cleared, so a
                // later Initialize reuses it.
                return;
            }
            m_docVaultPlugin.Uninitialize();
		}

		public Factory()
		{
		}

	}
}
