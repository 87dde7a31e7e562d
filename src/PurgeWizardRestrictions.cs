using System;
using System.Windows.Forms;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Purge wizard page that lists why some versions cannot be purged and lets the user go on
    /// anyway. Going on runs the purge, whose results the next page shows.
    /// </summary>
    public class PurgeWizardRestrictions : UserControl, ThemedWizardDialog.IPage
    {
        private readonly Purge m_viewModel;
        private readonly PurgeRestrictionsControl m_restrictionsControl;

        public PurgeWizardRestrictions(ThemedWizardDialog wizard)
            : this()
        {
            // Null when the wizard's model is not a Purge; Next is then refused.
            m_viewModel = wizard.DataModel as Purge;
            m_restrictionsControl.ViewModel = m_viewModel;
        }

        public PurgeWizardRestrictions()
        {
            m_restrictionsControl = new PurgeRestrictionsControl();
            m_restrictionsControl.Dock = DockStyle.Fill;
            Controls.Add(m_restrictionsControl);
        }

        #region IPage

        /// <summary>
        /// Purges with the rules and restriction choice made so far; an error is shown and keeps
        /// the page.
        /// </summary>
        public bool OnNextButtonPressed(ThemedWizardDialog workFlow)
        {
            if (m_viewModel == null)
                return false;

            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                m_viewModel.DoPurgeOperation();
                return true;
            }
            catch (Exception ex)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null);
                return false;
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }

        public bool OnBackButtonPressed(ThemedWizardDialog workFlow)
        {
            return true;
        }

        #endregion
    }
}
