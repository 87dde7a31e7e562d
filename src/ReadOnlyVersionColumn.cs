using System;

using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Explorer.Document;

using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Shared;
using Connectivity.Request.Document.Request;
using Connectivity.Services.Document.Common;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This column displays the file version number of each file in the relationship grid.
    /// It is a ReadOnly column, which means it cannot be edited.  The text is centered in the column.
    /// </summary>
    public class ReadOnlyVersionColumn : RelationshipGridColumn
    {
        /// <summary>
        /// Version numbers are returned as strings even though the data type is int. This column's
        /// sorting and filtering depend on which of these the grid uses.
        /// </summary>
        public ReadOnlyVersionColumn()
            : base("Version")
        {
            //set default state for this column
            this.m_caption = Resource.VersionColumnName;
            this.m_width = 60;
            this.m_minWidth = 50;
            this.m_dataType = typeof(int);
            this.m_alignment = DevExpress.Utils.HorzAlignment.Center;
        }

        #region Pass-thru functions to help this class serve as a ReadOnly column

        public override object GetColumnValue(IEntity entity)
        {
            // Anything that is not a FileVersion, including null, shows an empty string.
            if (entity is FileVersion == true)
                return ((FileVersion)entity).VersionNumber.ToString();

            return string.Empty;
        }

        // Indicates if the column is editable for this file
        public override bool IsColumnEditable(IEntity entity)
        {
            return false;
        }

        public override bool IsColumnValueChanged(IEntity entity, Object currentUiValue)
        {
            return false;
        }

        #endregion Pass-thru functions to help this class serve as a Readonly column
    }
}
