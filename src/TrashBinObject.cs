/*
 * Base for trash bin entries. It wraps an existing drag-drop explorer object and forwards drag,
 * drop handler, name, image and refresh members to it, while ContainedObject is always null.
 * Equality and hashing also go through the wrapped object. Two entries wrapping equal objects
 * therefore compare equal and hash alike.
 */
using System;

using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;


namespace Connectivity.Explorer.Document
{
    abstract class TrashBinObject : IDragDropExplorerObject
    {
        readonly IDragDropExplorerObject m_node;

        internal TrashBinObject(IDragDropExplorerObject explorerNode)
        {
            m_node = explorerNode;
        }

        /// <summary>
        /// The wrapped object seen as a plain IExplorerObject. Name, image, refresh, ToString and
        /// equality all route through this property.
        /// </summary>
        internal IExplorerObject Proxy
        {
            get { return m_node; }
        }

        #region IExplorerObject Members

        public bool DragSource
        {
            get { return m_node.DragSource; }
        }

        public IExplorerDropHandler DropHandler
        {
            get { return m_node.DropHandler; }
        }

        public string Name
        {
            get { return Proxy.Name; }
        }

        public object ContainedObject
        {
            get { return null; }
        }

        public ImageInfo GetImage()
        {
            return Proxy.GetImage();
        }

        public void RefreshState()
        {
            Proxy.RefreshState();
        }
        #endregion

        #region Object Overrides

        public override string ToString()
        {
            return Proxy.ToString();
        }

        public override int GetHashCode()
        {
            return Proxy.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Equal only to another TrashBinObject of any subclass whose wrapped object is equal.
            // A bare explorer object is never equal to a wrapper around it.
            return (obj is TrashBinObject) && (Proxy.Equals(((TrashBinObject)obj).Proxy));
        }

        #endregion
    }
}
