using System;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Immutable edge from a parent node to one child node, holding the link details captured when
    /// the child was added.
    /// </summary>
    public class PluginVersionDependency
    {
        #region De/Constructors

        public PluginVersionDependency(PluginOperationNode dep, bool manualAdd, string linkType, string refId, bool pathChanged, string childPath)
        {
             m_dependent     = dep;
             m_manualAdd     = manualAdd;
             m_linkType      = linkType;
             m_refId         = refId;
             m_pathChanged   = pathChanged;
             m_childPath     = childPath;
        }

        #endregion

        #region Public Properties

        
        /// <summary>
        /// Determines whether the dependency was manually added.
        /// </summary>
        /// <value>
        /// <c>true</c> if [manual add]; otherwise, <c>false</c>.
        /// </value>
        public bool ManualAdd
        {
            get { return m_manualAdd; }
        }

        /// <summary>
        /// Gets the link type.
        /// </summary>
        /// <value>
        /// The link type.
        /// </value>
        public string LinkType
        {
            get { return m_linkType; }
        }

        /// <summary>
        /// Gets the operation node.
        /// </summary>
        /// <value>
        /// The operation node.
        /// </value>
        public PluginOperationNode OperationNode
        {
            get { return m_dependent; }
        }

        /// <summary>
        /// Gets the reference id.
        /// </summary>
        /// <value>
        /// The reference id.
        /// </value>
        public string RefId
        {
            get { return m_refId; }
        }

        /// <summary>
        /// Gets a value indicating whether [path changed].
        /// </summary>
        /// <value><c>true</c> if [path changed]; otherwise, <c>false</c>.</value>
        public bool PathChanged
        {
            get { return m_pathChanged; }
        }

        public string ChildPath
        {
            get { return m_childPath; }
        }

        #endregion

        #region Private Properties

        private PluginOperationNode m_dependent;
        private bool m_manualAdd = false;
        private string m_linkType;
        private string m_refId;
        private bool m_pathChanged;
        /// <summary>
        /// Empty by default, but the constructor always overwrites it with the value passed in,
        /// which may be null.
        /// </summary>
        private string m_childPath = String.Empty;

        #endregion
    }
}
