/*
 * Builds a display view of one custom entity: its name, a 32 by 32 icon from its subtype, a type
 * name, a lifecycle state and its security properties. The constructor does all of the work. It
 * runs requests through the shared request executor and asks the property provider for the
 * entity's values. If the provider passed in is not a custom-entity provider, it returns after
 * setting the entity and the security properties, so Icon, TypeName and LifecycleStateDescription
 * stay null.
 */
using System.Collections.Generic;
using System.Linq;

using Connectivity.Explorer.Framework;

using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;

using Connectivity.Common;
using Microsoft.CSharp;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class CustomEntityProperties
    {
        // contains the properties that are used when Custom Entities are properties.
        public CustomEntityProperties(CustomEntityExplorerObject customEntity, PropertyProvider provider)
        {
            m_customEntity = customEntity;

            m_securityProperties = new CustomEntitySecurityProperties(customEntity);

            // A provider of any other type casts to null here, which leaves only Name and
            // EntitySecurityProperties filled in.
            m_provider = provider as CustomEntityObjectTypePropertyProvider;

            // if we couldn't get a valid property provider then just bail
            if (m_provider == null)
                return;

            // get thumbnail property definition
            GetPropertyDefinition getDef = new GetPropertyDefinition(Application.VaultBase.ConnectionManager.Instance.Connection, "Thumbnail");
            RequestRuntimeManager.Instance.RequestExecutor.Execute(getDef);
            Connectivity.Request.Foundation.Currency.PropertyDefinition thumb = getDef.Result;

            // gets stuff not already set, we need this in this thread
            m_provider.LoadDefinitions();

            List<Connectivity.Request.Foundation.Currency.PropertyDefinition> defs = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>();
            
            // Both definitions are looked up by system name after LoadDefinitions, so one
            // GetPropertyValues call below can fetch the values for this single entity.
            defs.Add( m_provider.Definitions[ "CustomEntityName" ] );          
            defs.Add(m_provider.Definitions["State"]);
            
            // set properties
            PropertyProvider.PropertyRetrievalArguments args = new PropertyProvider.PropertyRetrievalArguments(new List<IExplorerObject>(new IExplorerObject[] { m_customEntity }), defs);
            PropertyProvider.PropertyRetrievalValues propResults = m_provider.GetPropertyValues(args);

            // Retrieve the type name from the custom entity class
            GetCustomEntitySubtypeByEntityClassId getSubType = new GetCustomEntitySubtypeByEntityClassId(Application.VaultBase.ConnectionManager.Instance.Connection, m_customEntity.CustomEntity.EntityClassId);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(getSubType);
            CustomEntitySubtype subType = getSubType.Result;

            // The icon comes from the subtype found by the entity's class id, requested at 32 by
            // 32.
            Icon = subType.GetImage(32, 32);
            // Set the other properties
            string name = propResults.GetValue(m_customEntity, "CustomEntityName") as string;
            // TypeName is taken from the CustomEntityName property, not from the subtype, and a
            // missing or non-string value becomes an empty string.
            TypeName = name == null ? string.Empty : name;

            string lifecycleState = propResults.GetValue(m_customEntity, "State") as string;
            // A null or non-string State likewise becomes an empty string, so once the constructor
            // gets this far neither text property is null.
            LifecycleStateDescription = lifecycleState == null ? string.Empty : lifecycleState;
        }

        public string Name
        {
            // Reads through to the entity on each call instead of being captured in the
            // constructor.
            get { return m_customEntity.Name; }
        }

        public System.Drawing.Image Icon { get; private set; }
        public string TypeName { get; private set; }
        public string LifecycleStateDescription { get; private set; }
        public IEntitySecurityProperties EntitySecurityProperties { get { return m_securityProperties; } }

        private CustomEntityExplorerObject m_customEntity;
        private CustomEntityObjectTypePropertyProvider m_provider;
        private CustomEntitySecurityProperties m_securityProperties;
    }
}
