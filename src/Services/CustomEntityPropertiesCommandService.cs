/*
 * Opens the properties dialog for a custom entity when the first selected object is a custom
 * entity. It builds a property provider from the entity's class and wraps the entity and provider
 * in a view model for the form. After the dialog closes, the entity is added to the command
 * context's change list. Any other first object leaves the method doing nothing.
 */
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Document.Commands;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Document.Services;
using Connectivity.Explorer.Document.Settings;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Foundation;
using Autodesk.DataManagement.Client.Framework.Forms;
using Vault = Autodesk.DataManagement.Client.Framework.Vault.Forms.Library;
using VaultForms = Autodesk.DataManagement.Client.Framework.Vault.Forms;
using Connectivity.Explorer.Document.Admin;

namespace Connectivity.Explorer.Document.Services
{
    public class CustomEntityPropertiesCommandService : IPropertiesCommandService
    {
        public void OnExecute(ExplorerCommandContext context)
        {
            ExplorerSelectionSet selSet = context.CurrentSelectionSet;
            // Only the first selected object is examined. Unlike the file and folder services, a
            // different type is silently ignored instead of throwing.
            if (selSet.Objects[0] is CustomEntityExplorerObject)
            {
				
                CustomEntityExplorerObject sel = selSet.Objects[0] as CustomEntityExplorerObject;
                // The entity class is looked up by the entity's class id, because the provider is
                // keyed on that class.
                EntityClass entityClass = FoundationRequestWrapper.GetEntityClass(sel.CustomEntity.EntityClassId);

                var provider = new CustomEntityObjectTypePropertyProvider(entityClass, typeof(CustomEntityExplorerObject));
                var vm = new CustomEntityProperties(sel, provider);

                using (CustomEntityPropertiesForm form = new CustomEntityPropertiesForm(vm))
                {
                    // The dialog result is not checked, so the entity is added to the change list
                    // after the form closes, even if the user cancelled.
                    form.ShowDialog();
                }

				//Mark dirty.
				sel.CustomEntity.AddToUpdateList(context.ChangeList, true);

            }
        }
    }
}
