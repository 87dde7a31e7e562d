/*
 * Gives vault file objects a preview view. The first call wraps a new FileViewControl in a
 * ViewProvider and stores it in a static field. Later calls return that provider while the field
 * stays set.
 */
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public class VaultFileObjectType : FileObjectType
    {
        #region Member Variables
        internal static ViewProvider m_viewProvider;
        #endregion 
        public VaultFileObjectType()
        {

        }

        #region IObjectType Members

        public override IViewProvider PreviewViewProvider(IExplorerObject instance)
        {
                if (m_viewProvider == null)
                {
                    IExplorerControl view = new FileViewControl();
                    m_viewProvider = new ViewProvider(view, false);
                }
                return m_viewProvider;
        }

        #endregion
    }
}
