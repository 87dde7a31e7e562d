namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This service is used by Export Tab to inform file explorer which view should it display to user and
    /// what context menu item should be used for retrieving data to be displayed by custom view.
    /// </summary>
    public class ViewTabProviderService : IViewTabProviderService
    {
        /// <summary>
        /// Null until assigned; readers must handle null.
        /// </summary>
        private IViewTabProvider m_viewTabProvider;

        public ViewTabProviderService() {}

        public IViewTabProvider Provider
        {
            get { return m_viewTabProvider; }
            set { m_viewTabProvider = value; }
        }
    }
}
