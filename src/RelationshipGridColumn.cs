using System;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Connectivity.Request.Foundation.Currency;
using DevExpress.XtraEditors.Repository;
using System.Drawing;
using DevExpress.Utils;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Internal.Currency.Binding;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Request.Runtime;
using Connectivity.Application.VaultBase;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Forms.Controls;
using Autodesk.DataManagement.Client.Framework.Vault;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Extensibility.PropertyMappers;
using Autodesk.DataManagement.Client.Framework.Vault.Extensibility.UIExtension;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.Forms.Navigation;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using System.Resources;
using WW = Autodesk.Connectivity.WebServices;
using IEntity = Connectivity.Request.Foundation.Currency.IEntity;

namespace Connectivity.Explorer.Document
{
    // the basic structure we should store about the grid columns
    public abstract class RelationshipGridColumn
    {
        // Name of the property that this column is displaying
        protected string m_fieldName = null;

        // The column caption displayed on the grid header
        protected string m_caption = string.Empty;

        // The default width that is used on startup
        protected int m_width = 75;

        // The minimum width is used if the user attempts to resize the
        // column smaller than the m_width variable.
        protected int m_minWidth = 20;

        // The type of th edata that this column is displaying
        protected Type m_dataType = typeof(object); // default to object

        // The editor to be registered with the column
        protected RepositoryItem m_columnEditor;

        // The horizontal alignment of the column data cells.
        protected HorzAlignment m_alignment = HorzAlignment.Default;
        
        // The header image 
        protected Image m_columnHeaderImage;

        // The parent grid
        protected FileRelationshipGrid m_relationshipGrid = null;

        /// <summary>
        /// fieldName is stored as given and is the column's only fixed identity; it has no setter.
        /// </summary>
        protected RelationshipGridColumn(string fieldName)
        {
            m_fieldName = fieldName;
        }

        // the column header caption
        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }

        // gets the field name
        public string FieldName
        {
            get { return m_fieldName; }
        }

        // Get/Set the width of the column
        public int Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        // Gets/Sets the minimum width of the column.
        public int MinWidth
        {
            get { return m_minWidth; }
            set { m_minWidth = value; }
        }

        // Gets/Sets the editor to be registered with the column
        public RepositoryItem ColumnEditor
        {
            get { return m_columnEditor; }
            set { m_columnEditor = value; }
        }

        // The data type the column is dispalying
        public Type DataType
        {
            get { return m_dataType; }
            set { m_dataType = value; }
        }

        // Gets/Sets the horizontal alignment of the column data cells.
        public HorzAlignment TextAlignment
        {
            get { return m_alignment; }
            set { m_alignment = value; }
        }

        // Gets/Sets the optional header image of the column.
        public Image ColumnHeaderImage
        {
            get { return m_columnHeaderImage; }
            set { m_columnHeaderImage = value; }
        }

        /// <summary>
        /// Gets the relationship column value from the specified entity
        /// </summary>
        public abstract object GetColumnValue(IEntity entity);

        /// <summary>
        /// The function determines whether the column is editable at this
        /// time. 
        /// </summary>
        public abstract bool IsColumnEditable(IEntity entity);

        /// <summary>
        /// Determines whether the current UI value for a column entry 
        /// differs from the existing value
        /// </summary>
        public abstract bool IsColumnValueChanged(IEntity entity, Object currentUiValue);

        /// <summary>
        /// Sets the reference to the parent grid object
        /// </summary>
        public virtual void SetParentGrid(FileRelationshipGrid parentGrid)
        {
            // Held until Dispose, which clears it to break the reference from the column to the
            // grid.
            m_relationshipGrid = parentGrid;
        }

        /// <summary>
        /// Given a new value that a user is attempting to commit to the grid
        /// this function provides the column with a chance to "intercept" the new
        /// value and determine is the new value passes any criteria that this column has 
        /// specified is necessary for this column's value. If the old value is acceptable,
        /// the column can either return null as the "good" value, or return a re-calculated
        /// good value. In the later case, the columns GetColumnValue(entity) will return the new value,
        /// which will be either the old value or a proposed value.
        /// </summary>
        public virtual bool ValidateNewValue(IEntity entity, Object newValue,
            out Object proposedValue, out String errorMessage)
        {
            // Out parameters must be assigned on every path; null here means keep the value the
            // user entered.
            proposedValue = null;
            errorMessage = null;

            // allow the property to be set
            return true;
        }

        /// <summary>
        /// Free any resources associated with this object
        /// </summary>
        public virtual void Dispose()
        {
            // Only the grid reference is released; the editor and header image are left to their
            // owners.
            m_relationshipGrid = null;
        }
    }
}
