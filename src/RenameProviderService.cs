namespace Connectivity.Explorer.Document
{
    // The Service object. This acts as a proxy to the actual conduit object
    public class RenameProviderService : IRenameProviderService
    {
        private IRenameProvider m_renameProvider;

        public RenameProviderService()
        {
        }

        public IRenameProvider Provider
        {
            get { return m_renameProvider; }
            set { m_renameProvider = value; }
        }
    }
}
