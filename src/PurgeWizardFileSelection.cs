/*
 * Lists the purge view model's SelectedFiles as checked rows, each row's Tag holding its File, and
 * keeps the view model as the only store of the selection: every change goes to the view model
 * first and the list is then rebuilt from SelectedFiles. The add-dependents button asks the view
 * model for the files the checked ones use and restores earlier unchecks after the rebuild. Next
 * removes unchecked files from the selection set and refuses when nothing is left checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// First page of the purge wizard: the files whose versions are purged, each with a check
    /// box, and a choice to add the files the checked ones use. Unchecked files leave the purge
    /// when the user goes on.
    /// </summary>
    public class PurgeWizardFileSelection : UserControl, ThemedWizardDialog.IPage
    {
        private readonly Purge m_viewModel;
        private readonly System.Windows.Forms.ListView m_filesList;
        private readonly Button m_addDependentsButton;

        /// <summary>
        /// Chains to the parameterless constructor first, so the list and button exist before
        /// FillList fills them.
        /// </summary>
        public PurgeWizardFileSelection(ThemedWizardDialog wizard)
            : this()
        {
            // Null when the wizard's model is not a Purge; the page then lists nothing and Next
            // is refused.
            m_viewModel = wizard.DataModel as Purge;
            FillList();
        }

        public PurgeWizardFileSelection()
        {
            m_filesList = new System.Windows.Forms.ListView();
            m_filesList.View = System.Windows.Forms.View.Details;
            m_filesList.CheckBoxes = true;
            m_filesList.FullRowSelect = true;
            m_filesList.Dock = DockStyle.Fill;
            m_filesList.Columns.Add(Resource.FileRelationshipGrid_NameColumn, 250);

            m_addDependentsButton = new Button();
            m_addDependentsButton.Text = Resource.FileRelationshipControl_Tooltip_IncludeDependents;
            m_addDependentsButton.Image = Resource.IncludeDependents_16;
            m_addDependentsButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_addDependentsButton.AutoSize = true;
            m_addDependentsButton.Dock = DockStyle.Bottom;
            m_addDependentsButton.Click += OnAddDependents;

            Controls.Add(m_filesList);
            Controls.Add(m_addDependentsButton);
        }

        private void FillList()
        {
            // Clearing first means a refill after adding or removing files does not duplicate
            // rows.
            m_filesList.Items.Clear();
            if (m_viewModel == null)
                return;
            foreach (File file in m_viewModel.SelectedFiles)
            {
                ListViewItem item = new ListViewItem(file.Name);
                item.Tag = file;
                // Every refill checks all rows, so any earlier unchecks must be put back by the
                // caller.
                item.Checked = true;
                m_filesList.Items.Add(item);
            }
        }

        private List<File> CheckedFiles
        {
            // Rebuilt from the rows on each read, in list order.
            get { return m_filesList.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => (File)i.Tag).ToList(); }
        }

        /// <summary>
        /// Adds the files the checked files use; files already listed keep their check state.
        /// </summary>
        private void OnAddDependents(object sender, EventArgs e)
        {
            if (m_viewModel == null)
                return;
            // Captured before the refill, because FillList checks every row again.
            List<File> uncheckedFiles = m_filesList.Items.Cast<ListViewItem>().Where(i => !i.Checked).Select(i => (File)i.Tag).ToList();
            // When AddDependencies returns false, the list and its checks stay as they were.
            if (!m_viewModel.AddDependencies(CheckedFiles, true))
                return;
            FillList();
            // Example: A checked and B unchecked, with C added, refills as A, B, C, where only B
            // is unchecked; newly added files are checked because they are not in uncheckedFiles.
            foreach (ListViewItem item in m_filesList.Items)
                item.Checked = !uncheckedFiles.Contains((File)item.Tag);
        }

        #region IPage

        public bool OnNextButtonPressed(ThemedWizardDialog workFlow)
        {
            if (m_viewModel == null)
                return false;

            List<File> removed = m_filesList.Items.Cast<ListViewItem>().Where(i => !i.Checked).Select(i => (File)i.Tag).ToList();
            // Also true for an empty list (0 equals 0), so an empty selection shows the error and
            // keeps the page.
            if (removed.Count == m_filesList.Items.Count)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.purgeNothingToPurgeMsg, Resource.purgeNothingToPurgeTitle);
                return false;
            }
            // The view model is only called when something was unchecked; the refill makes the
            // list show the trimmed selection if the user comes back.
            if (removed.Count > 0)
            {
                m_viewModel.RemoveFilesFromSelectionSet(removed.ToArray());
                FillList();
            }
            return true;
        }

        public bool OnBackButtonPressed(ThemedWizardDialog workFlow)
        {
            return true;
        }

        #endregion
    }
}
