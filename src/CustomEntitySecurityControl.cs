/*
 * Security tab for a custom entity, built on EntitySecurityControl. InitializeControl keeps the
 * entity-security part of the view model, UpdateInformation commits its changes, and the tab is
 * visible only when HasAdminPermissions is true.
 */
namespace Connectivity.Explorer.Document
{
    public partial class CustomEntitySecurityControl : EntitySecurityControl, ICustomEntityProperty
    {
        public CustomEntitySecurityControl() 
        {
            InitializeComponent();
        }

        /// <summary>
        /// Label content for the TabPage
        /// </summary>
        public override string Label
        {
            get
            {
                return Resource.CustomEntityProperty_SecurityTabPage;
            }
        }

        /// <summary>
        /// HelpContext
        /// </summary>
        public override string HelpContext
        {
            get { return "ID_CUSTOMENTITYSECURITYTAB.HTM"; }
        }

        public void InitializeControl(Connectivity.Explorer.Document.ViewModel.CustomEntityProperties viewModel)
        {
            // Only the EntitySecurityProperties part of the shared view model is kept. In the
            // preview the tab is disabled after this call, so there it is shown read-only.
            m_viewModel = viewModel.EntitySecurityProperties;
		}

        public bool UpdateInformation()
        {
            // Requires InitializeControl to have run first, because the committed changes come
            // from the view model set there.
            this.m_viewModel.CommitChanges();

            return true;
        }

        public bool IsVisible()
        {
            return HasAdminPermissions;
        }
    }
}
