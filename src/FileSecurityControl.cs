using System;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Security tab of the file properties dialog: the file's access control list.
    /// </summary>
    public class FileSecurityControl : EntitySecurityControl, IFileProperty
    {
        public override string Label
        {
            get { return Resource.FileProperty_SecurityTabPage; }
        }

        public override string HelpContext
        {
            get { return "ID_PropertiesCommandFileSecurity"; }
        }

        /// <summary>
        /// Only administrators see the security tab.
        /// </summary>
        public bool Visible
        {
            get { return HasAdminPermissions; }
        }

        public bool ValidateToDismiss
        {
            get { return ValidOverride; }
        }

        public void InitializeControl(FileProperties fileProperties)
        {
            m_viewModel = fileProperties.EntitySecurityProperties;
        }

        public void UpdateInformation(ref bool isOk)
        {
            m_viewModel.CommitChanges();
        }
    }
}
