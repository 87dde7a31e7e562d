using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Explorer.Framework;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Keeps the property columns of a relationship tree in step with its grid state: Apply adds
    /// a column for each visible property of the state and drops property columns the state no
    /// longer shows; SyncGridStates writes the tree's current order and widths back. The columns
    /// the tree had when the customizer was made (file name and the extra columns) stay fixed.
    /// </summary>
    public class RelationshipTreeDevExpressCustomizer : BaseDevExpressCustomizer
    {
        private readonly TreeList m_treeList;
        private readonly HashSet<string> m_fixedFields = new HashSet<string>();

        public RelationshipTreeDevExpressCustomizer(TreeList treeList, string contextName, TreeListColumnCollection fixedColumns)
            : base(treeList, contextName)
        {
            m_treeList = treeList;
            if (fixedColumns != null)
            {
                foreach (TreeListColumn column in fixedColumns)
                    m_fixedFields.Add(column.FieldName);
            }
        }

        /// <summary>
        /// The provider whose properties become columns, and the saved-layout context. With
        /// useDefaults a state without columns starts from the state's default columns.
        /// </summary>
        public void SetContext(PropertyProvider propertyProvider, string contextName, bool useDefaults)
        {
            PropertyProvider = propertyProvider;
            if (contextName != null)
                Context = contextName;
            if (useDefaults && State.Columns.Count == 0)
            {
                foreach (GridState.GridColumnData column in State.DefaultColumns)
                    State.Columns.Add(column);
            }
        }

        /// <summary>
        /// Makes the tree's property columns match the state.
        /// </summary>
        public void Apply()
        {
            List<string> wanted = State.Columns.Where(c => c.Index != -1 && !string.IsNullOrEmpty(c.PropertyKey))
                .OrderBy(c => c.Index).Select(c => c.PropertyKey).ToList();
            List<TreeListColumn> existing = m_treeList.Columns.Cast<TreeListColumn>().Where(c => !m_fixedFields.Contains(c.FieldName)).ToList();

            foreach (TreeListColumn column in existing)
            {
                if (!wanted.Contains(column.FieldName))
                    m_treeList.Columns.Remove(column);
            }

            int nextIndex = m_treeList.Columns.Cast<TreeListColumn>().Count(c => m_fixedFields.Contains(c.FieldName));
            foreach (string key in wanted)
            {
                TreeListColumn column = m_treeList.Columns.Cast<TreeListColumn>().FirstOrDefault(c => c.FieldName == key);
                GridState.GridColumnData data = State.Columns.Find(key);
                if (column == null)
                {
                    column = new TreeListColumn();
                    column.FieldName = key;
                    column.Caption = GetCaption(key);
                    column.OptionsColumn.AllowEdit = false;
                    m_treeList.Columns.Add(column);
                }
                if (data != null && data.Width > 0)
                    column.Width = data.Width;
                column.Visible = true;
                column.VisibleIndex = nextIndex++;
            }
        }

        /// <summary>
        /// Writes the tree's property columns (order and width) into the state.
        /// </summary>
        public void SyncGridStates()
        {
            int index = 0;
            foreach (TreeListColumn column in m_treeList.Columns.Cast<TreeListColumn>().Where(c => !m_fixedFields.Contains(c.FieldName)).OrderBy(c => c.VisibleIndex))
            {
                GridState.GridColumnData data = State.Columns.Find(column.FieldName);
                if (data == null)
                {
                    data = new GridState.GridColumnData(column.FieldName, column.Width);
                    State.Columns.Add(data);
                }
                data.Width = column.Width;
                data.Index = column.Visible ? index++ : -1;
            }
        }

        private string GetCaption(string key)
        {
            var definitions = PropertyProvider != null ? PropertyProvider.Definitions : null;
            if (definitions != null && definitions.ContainsKey(key))
                return definitions[key].DisplayName ?? key;
            return key;
        }
    }
}
