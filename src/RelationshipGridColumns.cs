using System.Collections.Generic;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    // stores the list of grid columns 
    public sealed class RelationshipGridColumns
    {
        private List<RelationshipGridColumn> m_folderViewColumns;
        private List<RelationshipGridColumn> m_listViewColumns;
        private List<RelationshipGridColumn> m_designViewColumns;

        public RelationshipGridColumns()
        {
            m_folderViewColumns = new List<RelationshipGridColumn>();
            m_listViewColumns = new List<RelationshipGridColumn>();
            m_designViewColumns = new List<RelationshipGridColumn>();
        }

        /// <summary>
        /// Contains a list of columns that will be visible when 
        /// the grid is in Folder View mode.
        /// </summary>
        public List<RelationshipGridColumn> FolderViewColumns
        {
            // The same list instance is always returned, so changes made through it persist.
            get { return m_folderViewColumns; }
        }

        /// <summary>
        /// Contains a list of columns that will be visible when 
        /// the grid is in List View mode.
        /// </summary>
        public List<RelationshipGridColumn> ListViewColumns
        {
            get { return m_listViewColumns; }
        }

        /// <summary>
        /// Contains a list of columns that will be visible when 
        /// the grid is in Design View mode.
        /// </summary>
        public List<RelationshipGridColumn> DesignViewColumns
        {
            get { return m_designViewColumns; }
        }
    }
}
