/*
 * Creates a new custom entity of one subtype and wraps the result in an explorer object, which the
 * instance keeps for later reads. The subtype given to the constructor supplies the id used for
 * creation and the display name put into Title.
 */
namespace Connectivity.Explorer.Document.ViewModel
{
    using Connectivity.Application.VaultBase;
    using Connectivity.Explorer.Document;
    using Connectivity.Request.Common;
    using Connectivity.Request.Foundation.Currency;
    using Connectivity.Request.Foundation.Requests;
    using Connectivity.Services.Document;

    public class AddCustomEntity
    {
        private CustomEntitySubtype m_subType;
        private CustomEntityExplorerObject m_newCustomEntity;

        public AddCustomEntity(CustomEntitySubtype subtype)
        {
            m_subType = subtype;
        }
        /// <summary>
        /// Null until CreateCustomEntity has run; each later call replaces it.
        /// </summary>
        public CustomEntityExplorerObject NewCustomEntity
        {
            get { return m_newCustomEntity; }
        }
        public string Title
        {
            get { return string.Format(Resource.addCustomEntityTitle, m_subType.DisplayName); }
        }

        public string HelpKeyword
        {
            get { return "ID_exp_custom_object_create_ref.htm"; }
        }

        public CustomEntityExplorerObject CreateCustomEntity(string name)
        {
            // set up to call web service
            CustomEntity customEntity = RequestWrapper.AddCustomEntity(m_subType.SubtypeId, name);
            GetEntityClassFromCustomEntitySubtype getEntityClassReq
                = new GetEntityClassFromCustomEntitySubtype(ConnectionManager.Instance.Connection, m_subType);
            
            // The explorer object is built by the type cache from the entity returned by the add
            // request, not from the name passed in.
            m_newCustomEntity = CustomEntityTypeCache.Instance.CreateCustomEntityExplorerObjectInstance(customEntity);
            return m_newCustomEntity;
        }
    }
}
