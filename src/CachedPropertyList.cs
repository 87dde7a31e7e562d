/*
 * Keeps a process-wide cache of vault property definitions in two Hashtables, one keyed by a
 * composite string and one by id. Every reader first checks m_refreshControl and calls Refresh
 * when it is set. Sign-in, property-change events and Invalidate only set that flag, so reloading
 * from the server waits until the next read.
 */
namespace Connectivity.Explorer.Document
{
	using System;
	using System.Collections;
	using System.IO;
	using Connectivity.Explorer.Framework;
	using Connectivity.Services.Document;
	using Connectivity.Application.VaultBase;

	/// <summary>
	/// This class provides a Hashtable of cached prop names and definitions
	/// </summary>
	public class CachedPropertyList
	{
		#region Constructor

		/// <summary>
		/// Runs once, from the static m_singleton initializer, and only hooks the two events whose
		/// handlers mark the cache stale.
		/// </summary>
		private CachedPropertyList()
		{
			VaultExplorerAppBase.Instance.AppSignin += new System.EventHandler(Application_VaultSignin);
			DocumentPropertyManagementController.DocumentPropertiesChanged += new Connectivity.Explorer.Document.DocumentPropertyManagementController.DocumentPropertiesChangedDelegate(PropertyManagementForm_DocumentPropertiesChanged);
		}
		#endregion //Constructor

		#region Methods

		public static void Refresh()
		{
			// When the cache is current this call does nothing. The flag is cleared only after the
			// loop finishes, so an exception while loading leaves it set and the next read reloads
			// from scratch.
			if(m_refreshControl == true)
			{
				m_keyToPropertyDef.Clear();
				m_idToPropertyDef.Clear();
				//GetAllPropertyDefinitions could be used instead of GetAllPropertyDefinitionsExtended if
				//I were to handle sorting and renaming.
				m_propertyDefs = Files.GetAllPropertyDefinitionsExtended();
				// Sorting by id means that when two definitions share a key, the one with the
				// lower id is the one kept in m_keyToPropertyDef.
				m_propertyDefs.Sort(new PropertyDefinitionSorter());
				foreach( Connectivity.Services.Document.File.Property.Definition propDef in m_propertyDefs )
				{
					// For example, identifier Title, set id ABC and type String give
					// Title!abc!String. Because the set id is lower-cased, set ids that differ
					// only in case produce the same key.
					string uniqueKey = propDef.PropertyIdentifier + "!" + propDef.PropertySetId.ToLower() + "!" + propDef.DataType;

					Connectivity.Explorer.Framework.PropertyDefinition cpropDef = new Connectivity.Explorer.Framework.PropertyDefinition(propDef.Id, uniqueKey, propDef.DisplayName, propDef.DataType);
					cpropDef.ValueList = propDef.ValueList;
					// Every definition is cached except the one with this exact key, which is
					// cached only when the item service proxy has been discovered on the current
					// connection.
					if(string.Compare(cpropDef.Key, "3!84f067ca-dcfb-4864-b2bd-7a5671bf553a!bit") != 0 ||
						Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance.VaultManager.Connection.IsProxyDiscovered("Connectivity.Proxies.Item", "Connectivity.Proxies.Item.ItemServiceMethods"))
					{
						if(!(m_keyToPropertyDef.Contains(cpropDef.Key)))
						{
							m_keyToPropertyDef.Add(cpropDef.Key, cpropDef);
						}	
						m_idToPropertyDef.Add(cpropDef.Id, cpropDef);
					}
				}
				m_refreshControl = false;
			}
		}

		public static void Invalidate()
		{
			m_refreshControl = true;
		}

		public static System.Collections.ArrayList GetPropertyArrayList()
		{
			if(m_refreshControl == true)
			{
				Refresh();
			}
			// Hashtable values come back in no set order, so the returned copy is not sorted by
			// id.
			return new ArrayList(m_keyToPropertyDef.Values);;
		}

		public static PropertyDefinition[] GetPropertyList()
		{
			if(m_refreshControl == true)
			{
				Refresh();
			}
			ArrayList ar = new ArrayList(m_keyToPropertyDef.Values);
			return (PropertyDefinition[])ar.ToArray(typeof( PropertyDefinition ));
		}

		//Pass the key to get a ref to the PD.
		public static PropertyDefinition GetPropertyDefinition(string key)
		{
			if(m_refreshControl == true)
			{
				Refresh();
			}

			// A missing key shows a message box naming the key and returns null, so callers must
			// check for null.
			if( m_keyToPropertyDef.Contains(key) )
			{
				return (PropertyDefinition)m_keyToPropertyDef[key];
			}
			else
			{
				string errorMsg = Document.Utilities.ResourceUtil.Format( "couldNotFindPropertyNamed", key );
				Connectivity.Common.CommonMessageBox.Show( errorMsg );
				return null;
			}
		}

		//Pass the id to get a ref to the PD.
		public static PropertyDefinition GetPropertyDefinition(long id)
		{
			if(m_refreshControl == true)
			{
				Refresh();
			}

			if( m_idToPropertyDef.Contains(id) )
			{
				return (PropertyDefinition)m_idToPropertyDef[id];
			}
			else
			{
				string errorMsg = Document.Utilities.ResourceUtil.Format("couldNotFindPropertyId", id);
				Connectivity.Common.CommonMessageBox.Show( errorMsg );
				return null;
			}
		}


		#endregion //Methods

		#region Events

		private void Application_VaultSignin(object sender, System.EventArgs e)
		{
			m_refreshControl = true;
		}

		private void PropertyManagementForm_DocumentPropertiesChanged(object sender)
		{
			m_refreshControl = true;
		}

		#endregion //Envents

		#region Member Variables

		private static CachedPropertyList m_singleton = new CachedPropertyList();

		//propdefs by key
		static Hashtable m_keyToPropertyDef = new Hashtable();
		static Hashtable m_idToPropertyDef = new Hashtable();
		static Hashtable m_dateTimeDisplayDefs = new Hashtable();
		static System.Collections.ArrayList m_propertyDefs = null;
		static bool m_refreshControl = true;

		/// <summary>
		/// Orders property definitions by id.
		/// </summary>
		private class PropertyDefinitionSorter : System.Collections.IComparer
		{
			public int Compare(object x, object y)
			{
				Connectivity.Services.Document.File.Property.Definition pdx = x as Connectivity.Services.Document.File.Property.Definition;
				Connectivity.Services.Document.File.Property.Definition pdy = y as Connectivity.Services.Document.File.Property.Definition;

				return Convert.ToInt32(pdx.Id - pdy.Id);
			}
		}

		#endregion //Member Variables
	}

}
