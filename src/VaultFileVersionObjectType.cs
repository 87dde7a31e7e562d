/*
 * Shares VaultFileObjectType's static preview provider, creating it here if it is still null, so
 * files and file versions use one FileViewControl.
 */
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public class VaultFileVersionObjectType : FileVersionObjectType
    {
        public VaultFileVersionObjectType()
        {

        }
        #region IObjectType Members

        public override IViewProvider PreviewViewProvider(IExplorerObject instance)
        {
            if (VaultFileObjectType.m_viewProvider == null)
            {
                IExplorerControl view = new FileViewControl();
                VaultFileObjectType.m_viewProvider = new ViewProvider(view, false);
            }
            return VaultFileObjectType.m_viewProvider;
        }

        #endregion
    }
}
