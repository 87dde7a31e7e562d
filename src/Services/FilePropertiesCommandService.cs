/*
 * Shows the file properties dialog for the first selected object, which may be a file or a file
 * version. Both cases end up editing a FileExplorerObject. When the dialog returns OK, the command
 * context's change list is notified about that object. Any other selection type raises an
 * ArgumentException before a dialog is shown.
 */
using System;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Explorer.Document.Services;
using Connectivity.Explorer.Document.Settings;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Foundation;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Forms;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Commands.Forms;
using UIFramework = Autodesk.DataManagement.Client.Framework;
using Connectivity.Explorer.Document.Admin;

namespace Connectivity.Explorer.Document.Services
{
    public class FilePropertiesCommandService : IPropertiesCommandService
    {
        public void OnExecute(ExplorerCommandContext context)
        {
            ExplorerSelectionSet selSet = context.CurrentSelectionSet;
            DialogResult result = DialogResult.None;
            FileExplorerObject sel = null;

            // Only the first selected object decides which branch runs.
            if (selSet.Objects[0] is FileExplorerObject)
            {
                // For a file, the cached provider for FileExplorerObject is passed to the view
                // model directly.
                var propProvider = ExplorerApp.PropertyManager.GetProviderCache(typeof(FileExplorerObject));
                sel = selSet.Objects[0] as FileExplorerObject;
                FilePropertiesForm fPropForm = new FilePropertiesForm(new FileProperties(sel, propProvider));
                result = fPropForm.ShowDialog();

            }
            else if (selSet.Objects[0] is FileVersionExplorerObject)
            {
				// For a version, a new FileObjectTypePropertyProvider is built from the name of
				// the FileVersionExplorerObject provider cache, rather than using the cache object
				// itself.
				var propProvider = new FileObjectTypePropertyProvider(ExplorerApp.PropertyManager.GetProviderCache(typeof(FileVersionExplorerObject)).Name);
                FileVersionExplorerObject tempSel = selSet.Objects[0] as FileVersionExplorerObject;
                // The version's File is wrapped, so the dialog shows and updates the file the
                // version belongs to, not the specific version.
                sel = new FileExplorerObject(tempSel.FileVersion.File);
                using (FilePropertiesForm fPropForm = new FilePropertiesForm(new FileProperties(sel, propProvider)))
                {
                    result = fPropForm.ShowDialog();
                }
            }   
            else
            {
                // Thrown before any dialog is shown.
                throw new ArgumentException("Selection must be FileExplorerObject or FileVersionExplorerObject.");
            }

            try
            {
                // Only an OK result marks the object as updated. Cancel or any other result leaves
                // the change list untouched.
                if (result == DialogResult.OK && sel != null)
                    context.ChangeList.OnUpdate(sel);
            }
            catch (Exception ex)
            {
                // A failure while updating the change list is shown to the user instead of being
                // thrown to the caller.
                UIFramework.Forms.Library.ShowError(ex);
            }
        }
    }   
}
