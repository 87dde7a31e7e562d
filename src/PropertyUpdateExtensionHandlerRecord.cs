using System;
using static Connectivity.Services.Document.File.Property;

namespace Connectivity.Explorer.Document
{
    /// <summary>PropertyUpdateExtensionHandlerRecord is a
    /// wrapper around a property update that allows the client (extension handler)
    /// to return whether it succeeded or not and a reason.</summary>

	public class PropertyUpdateExtensionHandlerRecord
	{
		#region Member_Variables
		private bool m_success;
		private string m_reason;
        private string m_filename;
        private long m_fileMasterId;
        private object m_originalValue;
        private object m_newValue;
        private string m_propertyName;
        private Definition[] m_propDefs;
        private System.Collections.Hashtable m_hashPropDefToUpdate;
        /// <summary>
        /// A property change asks for a BOM update unless the handler clears this.
        /// </summary>
        private bool m_updateBom = true;
		#endregion

        #region Constructor

        /// <summary>Constructor</summary>
        public PropertyUpdateExtensionHandlerRecord(long fileMasterId, string filename, string propertyName, Definition[] propDefs, object originalValue, object newValue)
        {
            m_fileMasterId = fileMasterId;
            m_filename = filename;
            m_propertyName = propertyName;
            m_propDefs = propDefs;
            //need to keep track of which propDefs have been updated...
            m_hashPropDefToUpdate = new System.Collections.Hashtable(propDefs.Length);
            m_originalValue = originalValue;
            m_newValue = newValue;
        }

        #endregion
        #region Properties
        //define public properties
        /// <summary>Gets or sets whether the data update was successful.</summary>
        public bool Success
		{
			get
			{
				return m_success;
			}
			set
			{
				m_success = value;
			}
		}
        /// <summary>Gets or sets the reason supplied by the data change in the extension handler or
        /// by the data change handler.</summary>
		public string Reason
		{
			get
			{
				return m_reason;
			}
			set
			{
				m_reason = value;
			}
		}

        /// <summary>Gets or sets whether this change will initiate a BOM update. This defaults
        /// to true.</summary>
        public bool UpdateBom
        {
            get 
            {
                return m_updateBom; 
            }
            set
            {
                m_updateBom = value;
            }
        }

        /// <summary>Gets the FileMasterID of the file updated.</summary>
        public long FileMasterId
        {
            get
            {
                return m_fileMasterId;
            }
        }
        /// <summary>Gets the name of the file updated.</summary>
        public string Filename
        {
            get
            {
                return m_filename;
            }
        }
        /// <summary>Gets the original property value.</summary>
        public object OriginalValue
        {
            get
            {
                return m_originalValue;
            }
        }
        /// <summary>Get the revised property value.</summary>
        public object NewValue
        {
            get 
            {
                return m_newValue;
            }
        }
        /// <summary>Gets the <see cref="Connectivity.Services.Document.File.Property.Definition">PropertyDefinitions</see> 
        /// affected by the update.</summary>
        public Definition[] PropDefs
        {
            get
            {
                return m_propDefs;
            }
        }

        /// <summary>Gets the display name for the 
        /// <see cref="Connectivity.Services.Document.File.Property.Definition">PropertyDefinition</see> value updated.</summary>
        public string PropertyName
        {
            get
            {
                return m_propertyName;
            }
        }
        /// <summary>Gets the string version of the original value.</summary>
        public string OriginalValueString
        {
            get
            {
                if (m_originalValue != null)
                {
                    return m_originalValue.ToString();
                }
                // Callers get an empty string rather than null when the value is missing.
                return String.Empty;        // empty vs. null string
            }
        }
        /// <summary>Gets the string version ofthe revised, new, value.</summary>
        public string NewValueString
        {
            get
            {
                if (m_newValue != null)
                {
                    return m_newValue.ToString();
                }
                return String.Empty;        // empty vs. null string
            }
        }

        #endregion

        #region Public_Methods
        /// <summary>Returns the current state of the update along the
        /// <see cref="Connectivity.Services.Document.File.Property.Definition">PropertyDefinition</see> parameter.</summary>
        /// <param name="propDef"><c>Connectivity.Services.Document.File.Property.Definition</c> definition to check</param>
        public bool GetPropValueSet(Definition propDef)
        {
            // A definition never set reports false, the same as one explicitly set to failure.
            return (m_hashPropDefToUpdate.Contains(propDef) && Convert.ToBoolean(m_hashPropDefToUpdate[propDef]));
        }

        /// <summary>Sets the current state of the update along the
        /// <see cref="Connectivity.Services.Document.File.Property.Definition">PropertyDefinition</see> parameter.</summary>
        /// <param name="propDef"><c>Connectivity.Services.Document.File.Property.Definition</c> definition to set</param>
        /// <param name="success"><c>bool</c> value to assign</param>
        public void SetPropValueSet(Definition propDef, bool success)
        {
            // Setting the same definition again overwrites the earlier result.
            m_hashPropDefToUpdate[propDef] = success;
        }
        #endregion
    }
}
