using System;
using System.Runtime.InteropServices;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Writes one property value into a structured-storage property set under the given
	/// IPropertySetStorage.
	/// </summary>
	public class PropertyStorage
	{
		#region Private Members

		private IPropertyStorage m_propStg;
		private IPropertySetStorage m_parentIPropSetStg;

		#endregion Private Members

		#region Construction

		/// <summary>
		/// Only the parent set storage is kept. The property storage is opened anew on every
		/// update.
		/// </summary>
		internal PropertyStorage(IPropertySetStorage iPropSetStg)
		{
			m_parentIPropSetStg = iPropSetStg;
		}

		#endregion Construction

		#region Public Methods

		public bool UpdateProperties(Connectivity.Services.Document.File.Property.Definition propDef, object newValue)
		{
			long hr = -1;

			// Try to get IPropertyStorage associated with the property set's FMTID (FMTID:Format Identifier)
			String strPropSetId = PropertyUpdateUtils.FormatGuidString(propDef.PropertySetId);
			Guid propSetId = new Guid(strPropSetId);
			try
			{
				// If the definition's set will not open, the user-defined set is tried next. If
				// that also fails, the user-defined set is created.
				hr = m_parentIPropSetStg.Open( ref propSetId,
											   Modes.STGM_READWRITE | Modes.STGM_SHARE_EXCLUSIVE,
											   out m_propStg);
				if (hr != 0)
					throw new COMException();
			}
			catch
			{
				// Try for User defined properties if we had no luck
				try
				{   // unable to open, so release and try to create
					ReleaseInterface();
					Guid userPropSetId = new Guid(PropertySetIds.UserProprtySetId);
					hr = m_parentIPropSetStg.Open( ref userPropSetId,
												   Modes.STGM_READWRITE | Modes.STGM_SHARE_EXCLUSIVE,
												   out m_propStg);
					if (hr != 0)
						throw new COMException();
				}
				catch
				{
					ReleaseInterface();
					Guid cls = Guid.Empty;
					Guid userPropSetId = new Guid(PropertySetIds.UserProprtySetId);
					try
					{
						// create property in user-defined property set
						hr = m_parentIPropSetStg.Create(ref userPropSetId, ref cls,0,(uint)(Modes.STGM_READWRITE | Modes.STGM_SHARE_EXCLUSIVE),out m_propStg);
						// A non-zero HRESULT from Create counts as failure, and nothing is
						// written.
						if (hr != 0)
						{
							ReleaseInterface();
							return false;
						}
					}
					catch
					{
						ReleaseInterface();
						return false;
					}
				}
			}

			// Build the PROPSPEC struct
			PROPSPEC propspec = new PROPSPEC();
			int propId = 0;

			// Get a pointer to the underlining structure
			if (IsSummaryProperty(propDef))
			{
				// Get the numeric ID from the indentifier if it's 
				// in the specified ranges defined in msdn
				// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/stg/stg/property_identifiers.asp
				propId = GetPropertyIdFromIndentifier(propDef.PropertyIdentifier);				
			}
			// A numeric ID is used only for summary or document-summary sets whose identifier
			// parses as a number. For example, "4" is written as PROPID 4. Anything else is
			// written by ColumnName.
			if (propId != 0)
			{
				propspec.ulKind = (int)PRSPEC.PRSPEC_PROPID;
				propspec.Name_Or_ID = new IntPtr(propId);
			}
			else
			{
				propspec.ulKind = (int)PRSPEC.PRSPEC_LPWSTR;
				// The name is copied to COM task memory as a Unicode string, as PRSPEC_LPWSTR
				// expects.
				propspec.Name_Or_ID = Marshal.StringToCoTaskMemUni(propDef.ColumnName);
			}

			// Set property value
			Variant variant = new Variant();
			variant = variant.FromObject(newValue, true);

			// create the property in the spec'ified or default category
			int numProps = 1;
			// Exactly one value is written. PID_FIRST_USABLE is the lowest ID the storage may
			// assign to a new named property.
			hr = m_propStg.WriteMultiple(numProps, ref propspec, ref variant, (uint)protspec.PID_FIRST_USABLE);

			// The storage is released on both the failure path and the success path.
			if (hr != 0)
			{
				ReleaseInterface();
				return false;
			}

			ReleaseInterface();
			return true;
		}

		#endregion Public Methods

		#region Private Methods

		private void ReleaseInterface()
		{
			if (m_propStg != null)
			{
				Marshal.ReleaseComObject(m_propStg);
			}
		}

		private bool IsSummaryProperty(Connectivity.Services.Document.File.Property.Definition propDef)
		{
			String propertySetId = PropertyUpdateUtils.FormatGuidString(propDef.PropertySetId);
			// Set IDs are compared case-insensitively after formatting, so GUID letter case does
			// not matter.
			if (String.Compare(propertySetId, PropertySetIds.SummaryProprtySetId, true) == 0)
				return true;
			if (String.Compare(propertySetId, PropertySetIds.DocSummaryProprtySetId, true) == 0)
				return true;

			return false;
		}

		/// <summary>
		/// Returns 0 for null or non-numeric identifiers. The caller treats 0 as "write by name".
		/// </summary>
		private int GetPropertyIdFromIndentifier(string propIdentifier)
		{
			try
			{
				int propId = Int32.Parse(propIdentifier);
				return propId;
			}
			catch
			{
				return 0;
			}
		}

		#endregion Private Methods
	}
}
