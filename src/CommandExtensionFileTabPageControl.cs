/*
 * Hosts an extension's user control as a tab and forwards tab activation and deactivation to the
 * extension's dispatcher, tagged with the tab id. The control is created by reflection; a failure
 * to create it is shown as a label inside the tab. The other IExplorerControl members do nothing:
 * no selection provider, customizer or commands, and SetSelection reports success at once.
 */
using System;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A preview tab an extension adds: it hosts the extension's own user control under the
    /// extension's label and tells the extension, through its dispatcher, which object the tab
    /// shows.
    /// </summary>
    public class CommandExtensionFileTabPageControl : TabPageControl, IExplorerControl
    {
        private readonly string m_id;
        private readonly string m_label;
        private readonly Control m_userControl;
        private readonly ICommandExtensionTabEventDispatcher m_dispatcher;
        /// <summary>
        /// Created empty and never filled by this class.
        /// </summary>
        private readonly ExplorerSelectionSet m_selectionSet = new ExplorerSelectionSet();

        public CommandExtensionFileTabPageControl(string id, string label, Type userControlType, ICommandExtensionTabEventDispatcher dispatcher)
        {
            m_id = id;
            m_label = label;
            m_dispatcher = dispatcher;

            if (userControlType != null)
            {
                try
                {
                    // The cast yields null when the type is not a Control, in which case nothing
                    // is added to the tab.
                    m_userControl = Activator.CreateInstance(userControlType) as Control;
                }
                catch (Exception ex)
                {
                    // Shows the exception message in the tab's place so the failure is visible
                    // instead of an empty page.
                    m_userControl = new System.Windows.Forms.Label { Text = ex.Message, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
                }
            }
            // Null when no type was given or the type is not a Control; the dispatcher then
            // receives null as the control.
            if (m_userControl != null)
            {
                m_userControl.Dock = DockStyle.Fill;
                Controls.Add(m_userControl);
            }
        }

        public string Id
        {
            get { return m_id; }
        }

        public override string Label
        {
            get { return m_label; }
        }

        #region IExplorerControl Members

        public Control Control
        {
            get { return this; }
        }

        public void Activate(IExplorerObject activatedObject)
        {
            // The extension receives the tab id, its control and the shown object; Deactivate
            // sends null for the object.
            if (m_dispatcher != null)
                m_dispatcher.SelectionChanged(m_id, m_userControl, activatedObject);
        }

        public void Deactivate()
        {
            if (m_dispatcher != null)
                m_dispatcher.SelectionChanged(m_id, m_userControl, null);
        }

        public ExplorerSelectionSet SelectionSet
        {
            get { return m_selectionSet; }
        }

        public ISelectionProvider SelectionProvider
        {
            get { return null; }
        }

        public void SetSelection(IExplorerObject selection, SetSelectionCallback callback)
        {
            // Completes immediately with success, since the tab keeps no selection of its own.
            if (callback != null)
                callback(true);
        }

        public ICustomizer Customizer
        {
            get { return null; }
        }

        public CommandProviderSet CommandProviders
        {
            get { return null; }
        }

        #endregion
    }
}
