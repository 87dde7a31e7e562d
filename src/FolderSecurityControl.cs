using System;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;


namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// User control used to modify the security (Access Control List) of
    /// an Vault folder.
    /// </summary>
    public class FolderSecurityControl : EntitySecurityControl, IFolderProperty
    {
        /// <summary>
        /// The security tab's label
        /// </summary>
        public override string Label
        {
            get { return Resource.FileProperty_SecurityTabPage; }
        }

        /// <summary>
        /// Used to provide correct context sensitive help.
        /// </summary>
        public override String HelpContext
        {
            get
            {
                return "ID_PropertiesCommandFolderSecurity";
            }
        }

        /// <summary>
        /// Commit Changes
        /// </summary>
        public void UpdateInformation(ref bool isOk)
        {
            // isOk is never changed, so this commit never reports failure to its caller.
            // InitializeControl must have set m_viewModel first.
            m_viewModel.CommitChanges();
        }

        /// <summary>
        /// The security tab is only visible if the user is an Admin
        /// </summary>
        bool IFolderProperty.Visible
        {
            // Explicit interface member, reachable only through IFolderProperty. It hides the tab
            // from users without admin permissions.
            get { return HasAdminPermissions; }
        }

        /// <summary>
        /// Initialize the view model
        /// </summary>
        /// <param name="folderPropertiesViewModel">model containing folder properties</param>
        public void InitializeControl(FolderProperties folderPropertiesViewModel)
        {
            // Must run before UpdateInformation, which commits through this view model.
            m_viewModel = folderPropertiesViewModel.EntitySecurityProperties;
        }

        /// <summary>
        /// Overriden to ensure values are valid.
        /// </summary>
        public bool ValidateToDismiss
        {
            // Whether the dialog may close depends only on the base class's ValidOverride.
            get { return ValidOverride; }
        }
    }
}
