/*
 * Shows a file's general facts as read-only name and value rows in a details list. The dialog
 * passes in the FileProperties view model through InitializeControl. Fill builds the rows at that
 * point if the control's handle already exists, and otherwise on Load. Reads that may throw go
 * through SafeRead, so a failing location or property lookup leaves a blank value or drops the
 * property rows instead of breaking the tab.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// General tab of the file properties dialog: name, location, size, creator and the file's
    /// status properties, read-only.
    /// </summary>
    public class FileGeneralTabControl : TabPageControl, IFileProperty
    {
        private readonly ListView m_listView;
        private FileProperties m_viewModel;

        public FileGeneralTabControl()
        {
            m_listView = new ListView();
            m_listView.View = View.Details;
            m_listView.FullRowSelect = true;
            m_listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            m_listView.Dock = DockStyle.Fill;
            m_listView.Columns.Add(Resource.IDS_GENERALTEB_PROPERTY_NAME, 160);
            m_listView.Columns.Add(Resource.IDS_GENERALTEB_PROPERTY_VALUE, 300);
            Controls.Add(m_listView);
            // Filling on Load covers a model set before the handle exists, and InitializeControl
            // covers one set after it.
            Load += (s, e) => Fill();
        }

        public override string Label
        {
            get { return Resource.FileProperty_GeneralTabPage; }
        }

        public override string HelpContext
        {
            get { return "ID_PropertiesCommandFileGeneral"; }
        }

        /// <summary>
        /// Every user sees the general tab.
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        public bool ValidateToDismiss
        {
            get { return true; }
        }

        public void InitializeControl(FileProperties fileProperties)
        {
            m_viewModel = fileProperties;
            if (IsHandleCreated)
                Fill();
        }

        /// <summary>
        /// Nothing on this tab can be changed, so there is nothing to commit.
        /// </summary>
        public void UpdateInformation(ref bool isOk)
        {
        }

        private void Fill()
        {
            // Clearing first makes a second call rebuild the rows instead of adding duplicates.
            m_listView.Items.Clear();
            if (m_viewModel == null)
                return;

            AddRow(Utilities.ResourceUtil.GetString("generalTabFileName"), m_viewModel.FileName);
            // A location read that throws shows as an empty value, because AddRow turns null into
            // an empty string.
            AddRow(Utilities.ResourceUtil.GetString("generalTabLocation"), SafeRead(() => m_viewModel.FileLocation));
            AddRow(Utilities.ResourceUtil.GetString("generalTabSize"), m_viewModel.FileSize);
            AddRow(Utilities.ResourceUtil.GetString("generalTabCreatedBy"), m_viewModel.FileCreateUserName);

            var definitions = SafeRead(() => m_viewModel.GetPropertyDefinitions());
            Dictionary<string, object> values = definitions == null ? null : SafeRead(() => m_viewModel.GetProperties(definitions));
            // A failed definition or value read drops every property row but keeps the four rows
            // above.
            if (definitions == null || values == null)
                return;
            // Values come keyed by their property (the check-in date, then the status); the check-in date shows
            // under its label, the status under its display name as its description.
            foreach (KeyValuePair<string, object> value in values)
            {
                // FindIndex gives -1 for a key with no matching definition. For example, a key at
                // position 0 gets the check-in date label, position 1 gets the status description,
                // and position 3 or -1 shows under the raw key.
                int index = definitions.FindIndex(d => d != null && d.Moniker == value.Key);
                if (index == 1)
                    AddRow(definitions[1].DisplayName, m_viewModel.GetFileVaultStatusDescription());
                else
                    AddRow(index == 0 ? Utilities.ResourceUtil.GetString("generalTabCheckInDate") : value.Key, value.Value == null ? string.Empty : value.Value.ToString());
            }
        }

        private void AddRow(string name, string value)
        {
            ListViewItem item = new ListViewItem(name ?? string.Empty);
            item.SubItems.Add(value ?? string.Empty);
            m_listView.Items.Add(item);
        }

        /// <summary>
        /// Any exception from read becomes null, and the class constraint is what allows null to be
        /// returned.
        /// </summary>
        private static T SafeRead<T>(Func<T> read) where T : class
        {
            try { return read(); }
            catch { return null; }
        }
    }
}
