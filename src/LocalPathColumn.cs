/*
 * Supplies shared setup for read-only columns keyed "WorkingFolder": a string column with the
 * working-column caption, 130 wide with a minimum of 50, that never allows editing and never
 * reports a changed value, leaving the displayed value to subclasses.
 */
using System;

using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Base for read-only grid columns that display the local working path of a file.
    /// </summary>
    public abstract class LocalPathColumn : RelationshipGridColumn
    {
        public LocalPathColumn()
            : base("WorkingFolder")
        {
            this.m_caption = Resource.workingColumnCaption;
            this.m_width = 130;
            this.m_minWidth = 50;
            this.m_dataType = typeof(string);
        }

        public override void SetParentGrid(FileRelationshipGrid parentGrid)
        {
            base.SetParentGrid(parentGrid);
        }

        public override bool IsColumnEditable(IEntity entity)
        {
            return false;
        }

        public override bool IsColumnValueChanged(IEntity entity, Object currentUiValue)
        {
            return false;
        }
    }
}
