/*
 * Holds the file naming scheme choice per signed-in session, persisted through XmlPersister to an
 * XML file under the utility storage root's Objects folder. Both properties are serialized as XML
 * attributes. Instance loads the object lazily, and only when the item service proxy is
 * discovered; otherwise it returns null. Each constructed object subscribes to sign-out, which
 * clears the cached instance so the next access after signing in reloads the file.
 */
using System;
using System.Windows.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.User;
using Connectivity.Proxies.Item;
using Connectivity.Services.Document;
using Connectivity.Services.Job;
using System.IO;
using Connectivity.Common;



namespace Connectivity.Explorer.Document
{
	public class UseFileNamingScheme
	{
		private static UseFileNamingScheme m_instance;
		private int m_setting;
		/// <summary>
		/// Starts at -1 until a value is set or loaded.
		/// </summary>
		private int m_selectedSchemeId = -1;

		public UseFileNamingScheme()
		{
			VaultExplorerAppBase.Instance.AppSignout += new EventHandler(Application_VaultSignout);
		}

		void Application_VaultSignout(object sender, EventArgs e)
		{
			m_instance = null;
			// Removing a freshly created delegate works because delegates with the same target and
			// method compare equal.
			VaultExplorerAppBase.Instance.AppSignout -= new EventHandler(Application_VaultSignout);
		}

		public static UseFileNamingScheme Instance
		{
			get
			{
				// The proxy check is repeated on every access until an instance exists, so callers
				// must handle null.
				if (m_instance == null && VaultExplorerAppBase.Instance.VaultManager.Connection.IsProxyDiscovered("Connectivity.Proxies.Item", "Connectivity.Proxies.Item.ItemServiceMethods"))
				{
					string storageRoot = VaultPreferences.GetStorageRoot(VaultPreferences.StorageAppType.Utility, VaultPreferences.StorageServerType.Info, VaultExplorerAppBase.Instance.VaultManager.LoginPreferences);
					storageRoot += "\\Objects";
					// The Objects folder is created first so the settings file has a directory to
					// live in.
					if (!Directory.Exists(storageRoot))
					{
						Directory.CreateDirectory(storageRoot);
					}
					string settingsFile = storageRoot + "\\FileNamingSchemeSettings.xml";
					m_instance = XmlPersister.Acquire(typeof(UseFileNamingScheme), settingsFile) as UseFileNamingScheme;
				}
				return m_instance;
			}
		}

		[System.Xml.Serialization.XmlAttribute]
		public int SelectedSchemeId
		{
			get
			{
				return m_selectedSchemeId;
			}
			set
			{
				m_selectedSchemeId = value;
			}
		}

		[System.Xml.Serialization.XmlAttribute]
		public int UseFileNameScheme
		{
			get
			{
				return m_setting;
			}
			set
			{
				m_setting = value;
			}
		}
	}
}
