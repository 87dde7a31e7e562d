/*
 * Searches and replaces text in the new-name column of the copy design tree. FindNext walks
 * visible nodes cyclically from the focused node in the chosen direction and stops once it has
 * checked the index stored in m_initialFocusedIndex; the Find button resets that stop point to the
 * current focus. Replace and Replace All run only on nodes that Matches accepts and write the
 * changed name into the node's cell. An empty search text or a tree without a third column matches
 * nothing.
 */
using System;
using System.Collections.Generic;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Find and replace over the new file names of the copy design tree. The search walks the
    /// visible nodes from the focused one, wraps at the end and stops at the node that was focused
    /// when searching began. A replace writes the node's new-name cell, so the copy dialog checks
    /// and applies the name as if the user had typed it.
    /// </summary>
    public class CopyDesignFindAndReplace : ThemedFindAndReplaceDialog
    {
        /// <summary>
        /// The new file name is the tree's third column (index 2), as CopyForm edits it.
        /// </summary>
        private const int NewNameColumnIndex = 2;

        private readonly TreeList m_treeList;
        private readonly ViewModel.Copy m_viewModel;
        /// <summary>
        /// Not readonly: OnFindButtonClick moves it to the current focus each time a new search
        /// starts.
        /// </summary>
        private int m_initialFocusedIndex;

        public CopyDesignFindAndReplace(TreeList treeList, bool isReplace, string searchText, bool matchCase, bool directionDown,
            int initialFocusedIndex, ViewModel.Copy viewModel)
            : base(isReplace, searchText ?? string.Empty, matchCase, directionDown)
        {
            m_treeList = treeList;
            m_viewModel = viewModel;
            // A negative index means none was given, so the current focus is used; FocusedIndex
            // reads m_treeList, which is why that field is set first.
            m_initialFocusedIndex = initialFocusedIndex >= 0 ? initialFocusedIndex : FocusedIndex;
            MatchPanelVisible = true;
        }

        /// <summary>
        /// The visible index where the wrap-around search stops.
        /// </summary>
        public int InitialFocusedIndex
        {
            get { return m_initialFocusedIndex; }
        }

        public bool DirectionDown
        {
            get { return SearchDirectionDown; }
        }

        private int FocusedIndex
        {
            // With no focused node, the search starts as if index 0 were focused.
            get { return m_treeList.FocusedNode != null ? m_treeList.GetVisibleIndexByNode(m_treeList.FocusedNode) : 0; }
        }

        private TreeListColumn NameColumn
        {
            // Null when the tree has fewer than three columns; Matches and FindNext then treat
            // every node as a non-match.
            get { return NewNameColumnIndex < m_treeList.Columns.Count ? m_treeList.Columns[NewNameColumnIndex] : null; }
        }

        protected override void OnFindButtonClick()
        {
            base.OnFindButtonClick();
            m_initialFocusedIndex = FocusedIndex;
            FindNext();
        }

        protected override void OnReplaceButtonClick()
        {
            base.OnReplaceButtonClick();
            // Replaces only when the focused node actually contains the text, then moves on to the
            // next match.
            if (m_treeList.FocusedNode != null && Matches(m_treeList.FocusedNode))
                Replace(m_treeList.FocusedNode);
            FindNext();
        }

        protected override void OnReplaceAllButtonClick()
        {
            base.OnReplaceAllButtonClick();
            // The visible nodes are gathered before any cell is written, so the replacements run
            // over the list as it was at the start.
            List<TreeListNode> nodes = new List<TreeListNode>();
            for (int i = 0; m_treeList.GetNodeByVisibleIndex(i) != null; i++)
                nodes.Add(m_treeList.GetNodeByVisibleIndex(i));
            foreach (TreeListNode node in nodes)
            {
                if (Matches(node))
                    Replace(node);
            }
        }

        public override void FindNext()
        {
            base.FindNext();
            ReachedEnd = false;

            // Counts visible nodes by probing indexes until the tree returns null.
            int count = 0;
            while (m_treeList.GetNodeByVisibleIndex(count) != null)
                count++;
            if (count == 0 || NameColumn == null)
            {
                ReachedEnd = true;
                return;
            }

            int index = FocusedIndex;
            for (int step = 0; step < count; step++)
            {
                // Wraps around both ends; with 5 nodes, moving down from 4 gives 0 and moving up
                // from 0 gives 4.
                index = SearchDirectionDown ? (index + 1) % count : (index - 1 + count) % count;
                TreeListNode node = m_treeList.GetNodeByVisibleIndex(index);
                if (node != null && Matches(node))
                {
                    SearchTextFound = true;
                    m_treeList.FocusedColumn = NameColumn;
                    m_treeList.SetFocusedNode(node);
                    return;
                }
                // Checked after the match test, so the starting node is still examined. Example: 5
                // nodes, focus and stop point at 2, searching down visits 3, 4, 0, 1, 2, then
                // stops.
                if (index == m_initialFocusedIndex)
                    break;
            }

            // The message depends on SearchTextFound: when it is true the end of the list is
            // reported, otherwise that nothing was found.
            Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(
                SearchTextFound ? Resource.messageEndOfList : Resource.messageNotFoundInList,
                Resource.findCompleteCaption, ButtonConfiguration.OK);
            ReachedEnd = true;
        }

        private string NameOf(TreeListNode node)
        {
            // A null cell value reads as an empty name.
            return Convert.ToString(node[NameColumn]) ?? string.Empty;
        }

        private bool Matches(TreeListNode node)
        {
            // Returning false for empty text also keeps Replace, which only runs after a match,
            // from looping forever on IndexOf of an empty string.
            if (string.IsNullOrEmpty(SearchText) || NameColumn == null)
                return false;
            StringComparison comparison = MatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            return NameOf(node).IndexOf(SearchText, comparison) >= 0;
        }

        /// <summary>
        /// Replaces every occurrence of the search text in the node's new name.
        /// </summary>
        private void Replace(TreeListNode node)
        {
            string name = NameOf(node);
            StringComparison comparison = MatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            int start = 0;
            int hit;
            // Copies the text between matches and appends the replacement; "abcab" with "ab"
            // replaced by "x" becomes "xcx".
            while ((hit = name.IndexOf(SearchText, start, comparison)) >= 0)
            {
                result.Append(name, start, hit - start).Append(ReplaceText ?? string.Empty);
                start = hit + SearchText.Length;
            }
            result.Append(name.Substring(start));
            // The cell is written only when the name actually changed.
            if (result.ToString() != name)
                node[NameColumn] = result.ToString();
        }
    }
}
