using System;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Used to provide information for the CopyFileWithBehavior request method to Plugin clients
    /// </summary>
    public class CopyFileWithBehaviorEventArgs : EventArgs
    {
        private PluginOperationNode m_opNode;
        private Folder m_folder;
        private string m_comment;
        private FileVersion.Dependency[] m_dependenciesArray;
        private BOMData m_bomData;
        private bool m_previouslyHandled;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="opNode"></param>
        /// <param name="folder"></param>
        /// <param name="comment"></param>
        /// <param name="dependencies"></param>
        /// <param name="bomData"></param>
        /// <param name="previouslyHandled"></param>
        public CopyFileWithBehaviorEventArgs(PluginOperationNode opNode, Folder folder, string comment, FileVersion.Dependency[] dependencies,
                                             BOMData bomData, bool previouslyHandled)
        {
            // No argument is checked; any of the references may be null.
            m_opNode = opNode;
            m_folder = folder;
            m_comment = comment;
            // The array is stored as passed, not copied, so changes to its elements by the caller
            // or a plug-in are visible through Dependencies. Null is accepted unchanged.
            m_dependenciesArray = dependencies;
            m_bomData = bomData;
            m_previouslyHandled = previouslyHandled;
        }

        /// <summary>
        /// PluginOpNode
        /// </summary>
        public PluginOperationNode OpNode
        {
            get { return m_opNode; }
        }

        /// <summary>
        /// Folder
        /// </summary>
        public Folder Folder
        {
            get { return m_folder; }
        }

        /// <summary>
        /// Comment
        /// </summary>
        public string Comment
        {
            get { return m_comment; }
        }

        /// <summary>
        /// Dependencies array
        /// </summary>
        public FileVersion.Dependency[] Dependencies
        {
            // Returns the stored array itself, so a plug-in can replace its elements in place.
            get { return m_dependenciesArray; }
        }

        /// <summary>
        /// BomData
        /// </summary>
        public BOMData BomData
        {
            get { return m_bomData;
            }
        }

        /// <summary>
        /// PreviouslyHandled
        /// </summary>
        public bool PreviouslyHandled
        {
            // The only settable member; every other value stays as the constructor received it. A
            // plug-in sets this to true once it has handled the copy, and the value is read back
            // from this same instance afterwards.
            get { return m_previouslyHandled; }
            set { m_previouslyHandled = value; }
        }
    }
}
