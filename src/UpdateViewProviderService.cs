using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This service is used by Export Tab to inform file explorer which view should it display to user and
    /// what context menu item should be used for retrieving data to be displayed by custom view.
    /// </summary>
    public class UpdateViewProviderService : IUpdateViewProviderService
    {
        /// <summary>
        /// Null until the export tab assigns a provider; readers must handle null.
        /// </summary>
        private IUpdateViewProvider m_updateViewProvider;
        
        public UpdateViewProviderService() {}

        public IUpdateViewProvider Provider
        {
            get { return m_updateViewProvider; }
            set { m_updateViewProvider = value;}
        }
    }
}
