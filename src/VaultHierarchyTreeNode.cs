using System.Collections.Generic;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A node in the vault tree is either a file with an entity or a folder without one, and
    /// IsFolder tells the two apart. Parent is null at the root.
    /// </summary>
    public class VaultHierarchyTreeNode
    {
        #region Members

        private string m_name;
        private string m_fullName;
        private bool m_isFolder;
        private IEntity m_entity;

        private VaultHierarchyTreeNode m_parent;
        private List<VaultHierarchyTreeNode> m_children;

        private FolderType m_folderType;

        #endregion

        #region Constructor

        /// <summary>
        /// Tree node for a file entity.
        /// </summary>
        /// <param name="entInst">The entity instance.</param>
        /// <param name="parentNode">The parent node.</param>
        public VaultHierarchyTreeNode(EntityInstance entInst, VaultHierarchyTreeNode parentNode)
        {
            m_name = entInst.Entity.EntityName;
            // The full name is the folder's full name plus a backslash and the entity name. The
            // entity instance must already have a folder, or this throws.
            m_fullName = entInst.Folder().FullName + "\\" + m_name;
            m_isFolder = false;
            m_entity = entInst.Entity;

            m_parent = parentNode;
            m_children = new List<VaultHierarchyTreeNode>();

            // File nodes always have FolderType.None. Only the folder constructor sets a real
            // folder type.
            m_folderType = FolderType.None;
        }

        /// <summary>
        /// Tree node for a folder.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="fullName">Full name of the folder.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="folderType">Type of the folder.</param>
        public VaultHierarchyTreeNode(string name, string fullName, VaultHierarchyTreeNode parentNode, FolderType folderType)
        {
            m_name = name;
            m_fullName = fullName;
            m_isFolder = true;
            // Folder nodes carry no entity, so code must check IsFolder before using Entity.
            m_entity = null;

            m_parent = parentNode;
            m_children = new List<VaultHierarchyTreeNode>();

            m_folderType = folderType;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return m_name; }
        }
        
        /// <summary>
        /// Gets the full name of the folder.
        /// </summary>
        /// <value>The full name.</value>
        public string FullName
        {
            get { return m_fullName; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is folder.
        /// </summary>
        /// <value>true if this instance is folder; otherwise, false.</value>
        public bool IsFolder
        {
            get { return m_isFolder; }
        }

        /// <summary>
        /// Gets the entity.
        /// </summary>
        /// <value>The entity.</value>
        public IEntity Entity
        {
            get { return m_entity; }
        }

        /// <summary>
        /// Gets the type of the folder.
        /// </summary>
        /// <value>The type of the folder.</value>
        public FolderType FolderType
        {
            get { return m_folderType; }
        }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public VaultHierarchyTreeNode Parent
        {
            get { return m_parent; }
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <value>The children.</value>
        public List<VaultHierarchyTreeNode> Children
        {
            // The live list is returned, so callers add children directly. Nothing here sets a
            // child's parent or checks for duplicates.
            get { return m_children; }
        }

        #endregion
    }
}
