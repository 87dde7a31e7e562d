using System;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Describes one tab a preview pane shows: its id, the control type that fills it and the
    /// constructor arguments that control gets. TabManager keeps these per object type; each
    /// preview pane creates its own control from it.
    /// </summary>
    public class TabPageDescription
    {
        private readonly string m_id;
        private readonly Type m_controlType;
        private readonly object[] m_args;

        public TabPageDescription(string id, Type controlType)
            : this(id, controlType, null)
        {
        }

        public TabPageDescription(string id, Type controlType, object[] args)
        {
            if (controlType == null)
                throw new ArgumentNullException("controlType");
            m_id = id;
            m_controlType = controlType;
            m_args = args;
        }

        public string Id
        {
            get { return m_id; }
        }

        public Type ControlType
        {
            get { return m_controlType; }
        }

        /// <summary>
        /// The custom entity subtype the tab is for; null for a tab every subtype shows.
        /// </summary>
        public string SubType { get; set; }

        /// <summary>
        /// A new control for this tab, built with the stored arguments. Each call builds another
        /// one, so every preview pane gets its own.
        /// </summary>
        public object CreateInstance()
        {
            if (m_args == null || m_args.Length == 0)
                return Activator.CreateInstance(m_controlType);
            return Activator.CreateInstance(m_controlType, m_args);
        }

        public override string ToString()
        {
            return m_id ?? m_controlType.Name;
        }
    }
}
