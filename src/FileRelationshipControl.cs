/*
 * The frame handles no relationship logic itself. Button clicks and toggles reach protected
 * virtual hooks that do nothing here, and derived classes push state back through SetViewButtons
 * and SetIncludeButtons and swap the displayed view through ViewControl. Toggles set in code still
 * reach the hooks, with SuppressToggleEvents true while that happens.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The frame of a relationship grid: a tool strip with the view buttons (folder, list), the
    /// include-dependents and include-parents toggles, the settings button and a status text,
    /// above a host area that shows the current view's control.
    /// </summary>
    public class FileRelationshipControl : UserControl
    {
        private readonly ToolStrip m_toolStrip;
        private readonly ToolStripButton m_folderViewButton;
        private readonly ToolStripButton m_listViewButton;
        private readonly ToolStripButton m_includeDependentsButton;
        private readonly ToolStripButton m_includeParentsButton;
        private readonly ToolStripButton m_settingsButton;
        private readonly ToolStripLabel m_statusLabel;
        private readonly Panel m_viewHost;
        private Control m_viewControl;

        public FileRelationshipControl()
        {
            m_toolStrip = new ToolStrip();
            m_toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            m_toolStrip.Dock = DockStyle.Top;

            // The view buttons are not CheckOnClick, so their checked look changes only through
            // SetViewButtons.
            m_folderViewButton = new ToolStripButton(null, DocImages.GetImage(DocImages.ImageIds16.FolderView), (s, e) => OnViewButtonClicked(ViewOption.FolderView));
            m_folderViewButton.ToolTipText = Resource.FileRelationshipControl_Tooltip_FolderView;
            m_listViewButton = new ToolStripButton(null, DocImages.GetImage(DocImages.ImageIds16.ListView), (s, e) => OnViewButtonClicked(ViewOption.ListView));
            m_listViewButton.ToolTipText = Resource.FileRelationshipControl_Tooltip_ListView;

            m_includeDependentsButton = new ToolStripButton(null, Resource.IncludeDependents_16);
            // CheckOnClick flips Checked on each click, which raises CheckedChanged and passes the
            // new state to the hook.
            m_includeDependentsButton.CheckOnClick = true;
            m_includeDependentsButton.ToolTipText = Resource.FileRelationshipControl_Tooltip_IncludeDependents;
            m_includeDependentsButton.CheckedChanged += (s, e) => OnIncludeDependentsChanged(m_includeDependentsButton.Checked);

            m_includeParentsButton = new ToolStripButton(null, Resource.IncludeParents_16);
            m_includeParentsButton.CheckOnClick = true;
            m_includeParentsButton.ToolTipText = Resource.FileRelationshipControl_Tooltip_IncludeParents;
            m_includeParentsButton.CheckedChanged += (s, e) => OnIncludeParentsChanged(m_includeParentsButton.Checked);

            m_settingsButton = new ToolStripButton(null, Resource.Settings_16, (s, e) => OnSettingsButtonClicked());
            m_settingsButton.ToolTipText = Resource.FileRelationshipControl_Tooltip_Settings;

            m_statusLabel = new ToolStripLabel();
            // Right alignment keeps the status text at the far end of the strip, after the
            // buttons.
            m_statusLabel.Alignment = ToolStripItemAlignment.Right;

            m_toolStrip.Items.AddRange(new ToolStripItem[]
            {
                m_folderViewButton, m_listViewButton, new ToolStripSeparator(),
                m_includeDependentsButton, m_includeParentsButton, m_settingsButton, m_statusLabel
            });

            m_viewHost = new Panel();
            m_viewHost.Dock = DockStyle.Fill;

            // The tool strip is added last, so it is docked first and takes the top edge before
            // the host panel fills the rest.
            Controls.Add(m_viewHost);
            Controls.Add(m_toolStrip);
        }

        /// <summary>
        /// The control of the view shown; setting it replaces the one shown before.
        /// </summary>
        public Control ViewControl
        {
            get { return m_viewControl; }
            set
            {
                // Assigning the control already shown does nothing. A replaced control is only
                // removed from the host, not disposed, so whoever created it still owns it.
                if (m_viewControl == value)
                    return;
                if (m_viewControl != null)
                    m_viewHost.Controls.Remove(m_viewControl);
                m_viewControl = value;
                if (m_viewControl != null)
                {
                    // Fill docking makes the view take the whole host area below the tool strip.
                    m_viewControl.Dock = DockStyle.Fill;
                    m_viewHost.Controls.Add(m_viewControl);
                }
            }
        }

        public string StatusInfo
        {
            get { return m_statusLabel.Text; }
            // Null is stored as an empty text.
            set { m_statusLabel.Text = value ?? string.Empty; }
        }

        public bool IsStatusInfoVisible
        {
            get { return m_statusLabel.Visible; }
            set { m_statusLabel.Visible = value; }
        }

        public bool IsSettingsButtonVisible
        {
            get { return m_settingsButton.Visible; }
            set { m_settingsButton.Visible = value; }
        }

        public bool IsIncludeDependentsButtonVisible
        {
            get { return m_includeDependentsButton.Visible; }
            set { m_includeDependentsButton.Visible = value; }
        }

        public bool IsIncludeParentsButtonVisible
        {
            get { return m_includeParentsButton.Visible; }
            set { m_includeParentsButton.Visible = value; }
        }

        /// <summary>
        /// Sets the toggles without raising their change handlers.
        /// </summary>
        protected void SetIncludeButtons(bool includeDependents, bool includeParents)
        {
            // The flag is reset in finally, so it cannot stay set if a hook throws.
            m_suppressToggleEvents = true;
            try
            {
                m_includeDependentsButton.Checked = includeDependents;
                m_includeParentsButton.Checked = includeParents;
            }
            finally
            {
                m_suppressToggleEvents = false;
            }
        }

        /// <summary>
        /// Setting Checked in SetIncludeButtons still raises CheckedChanged, and the handlers still
        /// call the hooks. Overrides read SuppressToggleEvents to tell a programmatic set from a
        /// user click.
        /// </summary>
        private bool m_suppressToggleEvents;

        protected bool SuppressToggleEvents
        {
            get { return m_suppressToggleEvents; }
        }

        protected void SetViewButtons(ViewOption view)
        {
            // For these two options exactly one button is checked; any other ViewOption value
            // clears both.
            m_folderViewButton.Checked = view == ViewOption.FolderView;
            m_listViewButton.Checked = view == ViewOption.ListView;
        }

        /// <summary>
        /// Empty here, so the toolbar does nothing until a derived class overrides these hooks.
        /// </summary>
        protected virtual void OnViewButtonClicked(ViewOption view)
        {
        }

        protected virtual void OnIncludeDependentsChanged(bool include)
        {
        }

        protected virtual void OnIncludeParentsChanged(bool include)
        {
        }

        protected virtual void OnSettingsButtonClicked()
        {
        }
    }
}
