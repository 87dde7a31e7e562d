using Connectivity.Explorer.Framework;
using Connectivity.Request.Vault;
using Autodesk.Connectivity.WebServices;
using DWFGenerator;
using DWFMergerUtil;
using ReferenceIdsGenerator;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation;
using Connectivity.Application.VaultBase.Request;
using Connectivity.Explorer.Document;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This service is used by DWF export extension to inform file explorer which view should it display to user and
    /// what context menu item should be used for retrieving data to be displayed by custom view.
    /// </summary>
    public class AttachmentProviderService : IAttachmentProviderService
    {
        /// <summary>
        /// Set by the export extension; this stays null until something assigns it.
        /// </summary>
        private ExplorerCommand m_attachmentCmd;

        public ExplorerCommand Provider
        {
            get { return m_attachmentCmd; }
            set { m_attachmentCmd = value; }
        }
    }
}
