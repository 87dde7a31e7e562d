using System.Collections;

namespace Connectivity.Explorer.Document
{
	// Encapsulates Event Logic
	public class ExplorerModelEventManager
	{
		// Delegates
		public delegate void ExplorerModelDataChanged(ICollection node);

		// Events
		public event ExplorerModelDataChanged DataChangedEvent;

		// Store modified nodes until they are reported
		private Hashtable m_modifiedNodes = new Hashtable();

		// Private Vars
		bool m_transacting = false;
		/// <summary>
		/// Created on the first read of EventManager. Until then, NodeChanged does nothing.
		/// </summary>
		static ExplorerModelEventManager m_eventManager = null;

		// Private Constructor
		private ExplorerModelEventManager()
		{}

		private void ReleaseManager()
		{
			DataChangedEvent = null;
		}

		public void BeginTransaction()
		{
			m_transacting = true;
		}

		public void EndTransaction()
		{
			m_transacting = false;
			// Passing null flushes the nodes stored during the transaction without adding one.
			NodeChanged(null);
		}

		private void NodeHasChanged(object node)
		{

			// Nothing to do if nobody listens
			if (DataChangedEvent == null)
			{
				return;
			}

			// Store node and return
			if (m_transacting)
			{
				// Keying by the node itself means a node changed several times is reported once.
				m_modifiedNodes[node] = node;
				return;
			}

			if (node != null)
				m_modifiedNodes[node] = node;

			if (m_modifiedNodes.Count > 0)
			{
				// Listeners get the live Values collection. It is emptied right after the call, so
				// they must not keep it.
				DataChangedEvent(m_modifiedNodes.Values);
				m_modifiedNodes.Clear();	// Clear here or pass a copy to every listener
			}
		}

		static public ExplorerModelEventManager EventManager
		{
			// Returns the single instance
			get
			{
				if (m_eventManager == null)
				{
					m_eventManager = new ExplorerModelEventManager();
				}
				return m_eventManager;
			}
		}
		static public void NodeChanged(object obj)
		{
			if (m_eventManager != null)
				m_eventManager.NodeHasChanged(obj);
		}

		// Releases the single instance and its listeners
		static public void Release()
		{
			if (m_eventManager != null)
			{
				m_eventManager.ReleaseManager();
				// After Release, NodeChanged is ignored until EventManager is read again, which
				// creates a new instance with no listeners.
				m_eventManager = null;
			}
		}

	}
}
