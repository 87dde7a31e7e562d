/*
 * Holds one change between a child and a parent object, with separate addition, removal and update
 * flags, all fixed at construction.
 */
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	public class UpdateItem
	{
		private IExplorerObject m_child;
		private IExplorerObject m_parent;
		private bool m_bAddition;
		private bool m_bRemoval;
		/// <summary>
		/// This initializer is always replaced, since the only constructor assigns the flag.
		/// </summary>
		private bool m_bUpdate=true;

		public UpdateItem(IExplorerObject child, IExplorerObject parent, bool bAddition, bool bRemoval, bool bUpdate)
		{
			m_child = child;
			m_parent = parent;
			m_bAddition = bAddition;
			m_bRemoval = bRemoval;
			m_bUpdate = bUpdate;
		}
		
		public IExplorerObject Child
		{
			get { return m_child; }
		}

		public IExplorerObject Parent
		{
			get { return m_parent; }
		}

		public bool Addition
		{
			get { return m_bAddition; }
		}

		public bool Removal
		{
			get { return m_bRemoval; }
		}
		public bool Update
		{
			get{return m_bUpdate;}
		}
	}
}
