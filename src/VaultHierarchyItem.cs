/*
 * Models entries of a virtual hierarchy whose paths use '/' separators, and builds a tree from a
 * set of them. Each item takes its Name from its last path segment and has a check flag that a
 * lock can pin on or off, with every real change reported to ExplorerModelEventManager.
 * FindCommonRootPath finds the deepest folder prefix that the items share.
 * TreeFromVaultHierarchyItems uses that prefix as the root node's name, sorts the items by path
 * and inserts each remaining relative path one segment at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;

namespace Connectivity.Explorer.Document
{
	public class VaultHierarchyItem
	{
		/// <summary>
		/// None lets Checked change freely, while On and Off force every later assignment of
		/// Checked to true or false.
		/// </summary>
		public enum CheckLockState
		{
			None = 0,
			On = 1,
			Off = 2
		}

		private string m_virtualPath;
		private string m_name;
		private bool m_checked = true;
		private CheckLockState m_checkLockState = CheckLockState.None;
		private long m_sizeInBytes = 0;   // used to hold size of the file
		private object m_tag;
		protected bool m_isDirectory = false;
		protected bool m_excluded = false;

		public VaultHierarchyItem (string virtualPath)
		{
			VirtualPath = virtualPath;
		}

		public string VirtualPath
		{
			get { return m_virtualPath; }
			set
			{
				// A null path is stored as empty, and Name is the text after the last '/', so
				// "$/A/b.ipt" gives "b.ipt". With no '/' the name is not reassigned, so a new item
				// keeps a null Name.
				if (value == null)
				{
					m_virtualPath = String.Empty;
				}
				else
				{
					m_virtualPath = value;
				}
				if (m_virtualPath.Length > 0)
				{
					int idx = m_virtualPath.LastIndexOf(System.IO.Path.AltDirectorySeparatorChar);
					if (idx != -1)
					{
						m_name = m_virtualPath.Substring (idx + 1, m_virtualPath.Length - idx - 1);
					}
				}
			}		
		}

		public string Name
		{	
			get { return m_name; }
		}

		public bool Checked
		{
			get { return m_checked; }
			set
			{
				// The lock overrides whatever value the caller passes in.
				if (m_checkLockState == CheckLockState.On)
				{
					value = true;
				}
				else if (m_checkLockState == CheckLockState.Off)
				{
					value = false;
				}

				// NodeChanged fires only on an actual change, so assigning the current value again
				// raises no event.
				if (m_checked != value)
				{
					m_checked = value;
					ExplorerModelEventManager.NodeChanged(this);
				}
			}
		}

		public CheckLockState CheckLock
		{
			get 
			{ 
				return m_checkLockState; 
			}
			set
			{
				// The lock is stored before Checked is set, so the setter applies it, and a
				// resulting change raises NodeChanged; setting None leaves the current value as it
				// is.
				m_checkLockState = value;
				if (m_checkLockState == CheckLockState.Off)
				{
					Checked = false;
				}
				else if (m_checkLockState == CheckLockState.On)
				{
					Checked = true;
				}
			}
		}

		public object Tag
		{
			get { return m_tag; }
			set	{ m_tag = value; }

		}
		public long Size
		{
			get { return m_sizeInBytes; }
			set { m_sizeInBytes = value; }
		}

		public bool IsDirectory
		{
			get	{ return m_isDirectory; }
			set { m_isDirectory = value;}
		}

		// set this to true if it should not be copied to working folder
		public bool Excluded
		{
			get { return m_excluded; }
			set { m_excluded = value; }
		}

		/// <summary>
		/// The local path that mirrors virtualPath below virtualRoot under localRoot, e.g.
		/// "$/A/B/x.ipt" with root "$/A" and "C:\Work" gives "C:\Work\B\x.ipt".
		/// </summary>
		public static string FormLocalPathFromVirtualPath(string virtualPath, string virtualRoot, string localRoot)
		{
			return RequestWrapper.LocalPathFromVirtualPathRequestWrapper(virtualPath, virtualRoot, localRoot);
		}

		// Find common path in terms of directory between the vhItem objects in the list.
		// If the common path is the path of the first item itself, its parent folder is returned.
		public static string FindCommonRootPath (List<VaultHierarchyItem> vhItems)
		{
			// When the common path equals the first item's own path, its parent is used instead.
			// One item "$/A/b.ipt" gives "$/A", and a folder "$/A" listed together with "$/A/x"
			// gives "$".
			string commonPath = FindCommonRootPathHelper(vhItems);
			if (commonPath != null && commonPath.Length > 0)
			{
				VaultHierarchyItem firstItem = vhItems[0];
				if (commonPath == firstItem.VirtualPath)
				{
					int idx = firstItem.VirtualPath.LastIndexOf(System.IO.Path.AltDirectorySeparatorChar);
					if (idx != -1)
					{
						commonPath = firstItem.VirtualPath.Substring(0, idx);
					}
				}
			}
			return commonPath;
		}

		// The same for a list held as an ArrayList of VaultHierarchyItem objects.
		public static string FindCommonRootPath (ArrayList vhItems)
		{
			// Each element is cast to VaultHierarchyItem by the foreach, so an element of another
			// type throws InvalidCastException.
			if (vhItems == null)
			{
				return null;
			}
			List<VaultHierarchyItem> list = new List<VaultHierarchyItem>(vhItems.Count);
			foreach (VaultHierarchyItem vhItem in vhItems)
			{
				list.Add(vhItem);
			}
			return FindCommonRootPath(list);
		}

		// Return null if not found
		// for example if the paths are:
		//		$/Designs/Advance Mobilization/Part 1/ABC.idw
		//		$/Designs/Advance Mobilization/Part 1/DEF.ipt
		//		$/Designs/Advance Mobilization/Part 2/ABX.idw
		//		$/Designs/Advance Mobilization/Part 2/BCD.ipt
		// then the common path is $/Designs/Advance Mobilization
		private static string FindCommonRootPathHelper (List<VaultHierarchyItem> vhItems)
		{
			if (vhItems == null || vhItems.Count == 0)
			{
				return null;
			}

			// A single item returns its full path; the public caller then trims it to the parent
			// folder.
			if (vhItems.Count == 1)
			{
				VaultHierarchyItem vhItem = vhItems[0];
				if (vhItem != null)
				{
					return vhItem.VirtualPath;
				}
				return String.Empty;
			}

			string firstPath = vhItems[0].VirtualPath;
			char[] sep = { System.IO.Path.AltDirectorySeparatorChar };
			string [] firstPathFolders = firstPath.Split(sep);

			// numFoldersMin counts how many leading segments of the first path every path seen so
			// far shares, and it only shrinks.
			int numFoldersMin = firstPathFolders.Length;
			//
			// Find common portion of paths
			//
			for (int vhIdx = 1; vhIdx < vhItems.Count; vhIdx++)
			{
				VaultHierarchyItem vhItem = vhItems[vhIdx];
				string path = vhItem.VirtualPath;
				// Splitting into at most numFoldersMin+1 pieces is enough for the comparison: the
				// first numFoldersMin pieces are single segments and the last piece holds the
				// unsplit rest. With the paths above, the first path has 5 segments, DEF.ipt keeps
				// the count at 4, and the Part 2 paths lower it to 3.
				string [] pathFolders = path.Split (sep, numFoldersMin+1);
				if (pathFolders.Length < numFoldersMin)
				{
					numFoldersMin = pathFolders.Length;
				}
				int idx;
				for (idx = 0; idx < numFoldersMin; idx++)
				{
					if (firstPathFolders[idx] != pathFolders[idx])
					{
						break;
					}
				}
				if (idx < numFoldersMin)
				{
					numFoldersMin = idx;
				}

				// A count of zero means even the first segments differ, so there is no common
				// root.
				if (numFoldersMin == 0)
				{
					return null;
				}
			}

			if (numFoldersMin == 0)
			{
				return null;
			}
			// The shared leading segments of the first path are rejoined with '/'.
			string commonPath = firstPathFolders[0];
			for (int idx = 1; idx < numFoldersMin; idx++)
			{
				commonPath += System.IO.Path.AltDirectorySeparatorChar;
				commonPath += firstPathFolders[idx];
			}
			return commonPath;
		}


	}

	/// <summary>
	/// Turns a flat list of items into a tree whose root is named by their common root path.
	/// </summary>
	public class TreeFromVaultHierarchyItems
	{
		public class Node
		{
			private List <Node> m_children = new List<Node>();
			private VaultHierarchyItem m_vhItem;
			private string m_name;

			private Node m_parent;

			public Node(VaultHierarchyItem vhItem, string name, Node parent)
			{
				m_vhItem = vhItem;
				m_name = name;
				m_parent = parent;
				// A node registers itself with its parent on construction, so it needs no separate
				// add call.
				if (m_parent != null)
				{
					m_parent.m_children.Add(this);
				}
			}

			public VaultHierarchyItem HierarchyItem
			{
				get { return m_vhItem; }
			}

			public string Name
			{
				get { return m_name; }
				set { m_name = value; }
			}

			public Node Parent
			{
				get { return m_parent; }
				set { m_parent = value; }
			}

			public Node[] Children
			{
				get 
				{
					// Returns null rather than an empty array when there are no children;
					// otherwise it returns a new array, so changing that array leaves the node's
					// list untouched.
					if (m_children.Count == 0)
					{
						return null;
					}

					Node[] children = new Node[m_children.Count];
					for (int i = 0; i < m_children.Count; i++)
					{
						children[i] = m_children[i];
					}
					return children; 
				}
			}

			public int NumChildren
			{
				get { return m_children.Count; }
			}

			public void RemoveChild (Node node)
			{
				m_children.Remove (node);
			}

			public Node FindChildByName (string name)
			{
				if (m_children != null)
				{
					foreach (Node node in m_children)
					{
						// Returns the first child whose name matches exactly, using a
						// case-sensitive comparison.
						if (node.Name == name)
						{
							return node;
						}
					}
				}

				return null;
			}

			public void AddRecord(VaultHierarchyItem vhItem, string curPath)
			{
				char [] sep = { System.IO.Path.AltDirectorySeparatorChar };
				string [] fileParts = curPath.Split (sep);
				Node parentNode = this;
				// Walks the segments from this node, reusing any child with a matching name. Only
				// a newly created last node receives vhItem, while intermediate folders are
				// created with a null item. If the last node already exists, vhItem is not
				// attached, so a duplicate path keeps the first item.
				for (int i = 0; i < fileParts.Length; i++)
				{
					Node curNode = parentNode.FindChildByName (fileParts[i]);
					if (curNode == null)
					{
						if (i == fileParts.Length - 1)
						{
							curNode = new Node (vhItem, fileParts[i], parentNode);
						}
						else
						{
							curNode = new Node (null, fileParts[i], parentNode);
						}
					}
					parentNode = curNode;
				}
			}

			public string VirtualPath
			{
				get
				{
					List<Node> nodes = new List<Node>(10);
					// Gathers ancestors up to the root, then appends their names from the root
					// down. Root "$/A", "B" and "x.ipt" give "$/A/B/x.ipt".
					for (Node src = this; src != null; src = src.Parent)
					{
						nodes.Add(src);
					}
					StringBuilder sb = new StringBuilder(256);
					int i = nodes.Count;
					while(i > 0)
					{
						i--;
						Node node1 = nodes[i];
						sb.Append(node1.Name);
						if (i > 0)
						{
							sb.Append(System.IO.Path.AltDirectorySeparatorChar);
						}
					}

					return sb.ToString();

				}
			}

			public bool IsFolder
			{
				get
				{
					// A node with no item, such as the root or an intermediate folder, reports
					// false even when it has children.
					if (m_vhItem == null)
					{
						return false;
					}

					return m_vhItem.IsDirectory;
				}
			}

			public void Dump (StreamWriter sw, int level)
			{
				// Indents by four dots per level, so "x" at level 2 prints as "........x".
				string tabbedString = m_name.PadLeft ((4*level) + m_name.Length, '.');
				sw.WriteLine (tabbedString);

				foreach (Node node in m_children)
				{
					node.Dump (sw, level+1);
				}
			}
		}

		private Node m_rootNode;

		internal class SortByPath : System.Collections.IComparer
		{		
			public int Compare (object x, object y)
			{
				VaultHierarchyItem vhItemX = x as VaultHierarchyItem;
				VaultHierarchyItem vhItemY = y as VaultHierarchyItem;

				// String.Compare is culture-sensitive, and a path sorts before every longer path
				// it prefixes, so a folder's own item comes before its contents.
				return String.Compare (vhItemX.VirtualPath, vhItemY.VirtualPath); 
			}
		}
		internal class SortByLength : System.Collections.IComparer
		{		
			public int Compare (object x, object y)
			{
				VaultHierarchyItem vhItemX = x as VaultHierarchyItem;
				VaultHierarchyItem vhItemY = y as VaultHierarchyItem;

				// Orders items by path length, with shorter paths first.
				return vhItemX.VirtualPath.Length - vhItemY.VirtualPath.Length;
			}
		}

		public TreeFromVaultHierarchyItems (ArrayList arrOfItems)
		{
			//
			// First verify that the list of VaultHierarchyItem instances has valid 
			// items.  Do this by looking for common root path.  If none found,
			// simply return 
			//
			if (arrOfItems == null || arrOfItems.Count < 1)
				return; 

			List<VaultHierarchyItem> vhItems = new List<VaultHierarchyItem>(arrOfItems.Count);
			foreach (VaultHierarchyItem vhItem in arrOfItems)
			{
				vhItems.Add (vhItem);
			}

			// Items with no shared root leave Root null.
			string commonRootPath = VaultHierarchyItem.FindCommonRootPath(vhItems);
			if (commonRootPath == null || commonRootPath.Length == 0)
			{
				return;
			}

			//
			// Sort the paths to make insertion of nodes in our tree easier
			//
			arrOfItems.Sort (new SortByPath());

			// The caller's ArrayList is left sorted in place.
			m_rootNode = new Node (null, commonRootPath, null);
			foreach (VaultHierarchyItem vhItem in arrOfItems)
			{
				// Only paths longer than the root plus its '/' are added, with that prefix
				// removed, so root "$/A" turns "$/A/B/x.ipt" into "B/x.ipt" and skips "$/A"
				// itself.
				if (vhItem.VirtualPath.Length > commonRootPath.Length + 1)
				{
					string curPath = vhItem.VirtualPath.Substring(commonRootPath.Length + 1);

					if (curPath.Length > 0)
					{
						m_rootNode.AddRecord (vhItem, curPath);
					}
				}
			}
		}

		public Node Root
		{ 
			get { return m_rootNode; }
			set { m_rootNode = value; }
		}

	}
}
