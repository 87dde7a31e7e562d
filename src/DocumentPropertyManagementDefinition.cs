/*
 * Adapter that exposes a document-service property definition through IPropertyManagementPropDef.
 * Each interface member reads or writes the wrapped definition directly, so setting DisplayName or
 * State changes the same object that PropDef returns. The only conversions are the int cast of the
 * State enum and the type name that PropertyUtils looks up from DataType.
 */
using Connectivity.Explorer.Framework;
using Connectivity.Common;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// An adapter for a Connectivity.Services.Document.File.Property.Definition
	/// </summary>
	public class DocumentPropertyManagementDefinition : IPropertyManagementPropDef
	{
	    /// <summary>
	    /// Set once in the constructor and never replaced; every member reads through this single
	    /// instance.
	    /// </summary>
	    private Connectivity.Services.Document.File.Property.Definition m_propDef;

		public DocumentPropertyManagementDefinition(Connectivity.Services.Document.File.Property.Definition propDef)
		{
		    m_propDef = propDef;
		}

		public Connectivity.Services.Document.File.Property.Definition PropDef
		{
			get
			{
				return m_propDef;
			}
		}

        /// <summary>
        /// Turns the raw DataType string into a type name by way of PropertyUtils.
        /// </summary>
        string IPropertyManagementPropDef.GetPropertyDefinitionTypeName()
        {
            return PropertyUtils.GetPropertyDefinitionTypeName(m_propDef.DataType);
        }

        string IPropertyManagementPropDef.DisplayName
        {
	        get
	        {
		        return m_propDef.DisplayName;
	        }
	        set
	        {
		        m_propDef.DisplayName = value;
	        }
        }

        string IPropertyManagementPropDef.ColumnName
        {
            get
            {
                return m_propDef.ColumnName;
            }
        }

        int IPropertyManagementPropDef.State
        {
	        get
	        {
                // The enum crosses the interface as its integer value; the setter casts back, and
                // a cast to an enum stores any int, even one that StateEnum does not define.
                return (int)m_propDef.State;
	        }
	        set
	        {
                m_propDef.State = (Connectivity.Services.Document.File.Property.Definition.StateEnum)value;
	        }
        }

        string IPropertyManagementPropDef.OriginalDisplayName
        {
	        get
	        {
		        return m_propDef.OriginalDisplayName;
	        }
        }

        string IPropertyManagementPropDef.DataType
        {
	        get
	        {
		        return m_propDef.DataType;
	        }
        }

        long IPropertyManagementPropDef.UsageCount
        {
	        get
	        {
		        return m_propDef.UsageCount;
	        }
        }

        bool IPropertyManagementPropDef.IsDefaultProperty
        {
	        get
	        {                
                return m_propDef.IsDefaultProperty;
            }
        }
    }
}
