/*
 * Keeps a registry of tab page descriptions for each project type, plus a set of tab hosts keyed
 * by name. Both are static, so each TabManager instance and caller shares them. Each instance
 * holds only its own list of tab page controls. Pages are added, inserted, replaced and removed in
 * each type's list, and GetTabPages hands that same list out.
 */
using System;
using System.Collections.Generic;


using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public class TabManager
    {


        #region Properties

        public List<TabPageControl> TabPageControls
        {
            get { return m_tabPageControls; }

        }
        #endregion

        #region Methods

        /// <summary>
        /// Belongs to each instance and starts empty. The TabPageControls property returns this
        /// same list, so callers fill and change it directly.
        /// </summary>
        private List<TabPageControl> m_tabPageControls = new List<TabPageControl>();

        private static Dictionary<string, ICommandExtensionTabHost> m_tabHosts = new Dictionary<string, ICommandExtensionTabHost>();

        public static Dictionary<string, ICommandExtensionTabHost> TabHosts
        {
            get { return m_tabHosts; }
        }

        public static void AddHost(ICommandExtensionTabHost host)
        {
            // Dictionary.Add throws ArgumentException if a host with the same HostName is already
            // registered.
            m_tabHosts.Add(host.HostName, host);
        }


        private static Dictionary<Type, List<TabPageDescription>> m_combinedTabDescs = new Dictionary<Type, List<TabPageDescription>>();


        /// <summary>
        /// The first page for a type creates that type's list. Later pages are appended in call
        /// order.
        /// </summary>
        public static void AddPage(Type projectType, TabPageDescription tabPagedesc)
        {
            List<TabPageDescription> tabPageDescs;
            if (!m_combinedTabDescs.ContainsKey(projectType))
            {
                tabPageDescs = new List<TabPageDescription>();
                tabPageDescs.Add(tabPagedesc);
                m_combinedTabDescs[projectType] = tabPageDescs;
            }
            else
            {
                tabPageDescs = m_combinedTabDescs[projectType];
                tabPageDescs.Add(tabPagedesc);
            }
        }

        /// <summary>
        /// For a type with no list yet, the index is ignored and a new list holds only this page.
        /// Otherwise an index past the end appends. With [A, B], inserting C at 5 gives [A, B, C],
        /// and inserting C at 1 gives [A, C, B]. A negative index makes List.Insert throw.
        /// </summary>
        public static void InsertPage(Type projectType, TabPageDescription tabPageDesc, int index)
        {

            List<TabPageDescription> tabPageDescs;
            if (!m_combinedTabDescs.ContainsKey(projectType))
            {
                tabPageDescs = new List<TabPageDescription>();
                tabPageDescs.Add(tabPageDesc);
                m_combinedTabDescs[projectType] = tabPageDescs;
            }
            else
            {
                tabPageDescs = m_combinedTabDescs[projectType];

                if (index > tabPageDescs.Count)
                    tabPageDescs.Add(tabPageDesc);
                else
                    tabPageDescs.Insert(index, tabPageDesc);
            }
        }

        /// <summary>
        /// Replaces the first equal entry in place, so the page keeps its position. Returns false
        /// when the type is unknown or the old page is absent.
        /// </summary>
        public static bool ReplacePage(Type projectType, TabPageDescription oldTabPageDesc, TabPageDescription newTabPageDesc)
        {
            bool bRetVal = false;
            if (m_combinedTabDescs.ContainsKey(projectType))
            {
                List<TabPageDescription> tabPageDescs = m_combinedTabDescs[projectType];
                int index = tabPageDescs.IndexOf(oldTabPageDesc);
                if (index != -1)
                {
                    tabPageDescs[index] = newTabPageDesc;
                    bRetVal = true;
                }
            }
            return bRetVal;
        }

        public static bool RemovePage(Type projectType, TabPageDescription tabPageDesc)
        {
            bool bRetVal = false;
            if (m_combinedTabDescs.ContainsKey(projectType))
            {
                List<TabPageDescription> tabPageDescs = m_combinedTabDescs[projectType];
                // List.Remove removes only the first equal entry.
                bRetVal = tabPageDescs.Remove(tabPageDesc);
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns the registry's own list rather than a copy, so changes the caller makes show up
        /// for every later caller. Returns null for a type that has never had pages added.
        /// </summary>
        public static List<TabPageDescription> GetTabPages(Type projectType)
        {
            if (m_combinedTabDescs.ContainsKey(projectType))
                return m_combinedTabDescs[projectType];
            return null;
        }


        #endregion
    }
}
