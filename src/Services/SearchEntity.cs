/*
 * Registers the saved-search entity classes and the pieces that support them, the first time it
 * runs against the current connection. If the SEARCHMASTER class already exists, registration is
 * treated as done and later calls return without doing anything. On the first run it wires the
 * any-object property provider and registers the master and folder entity classes. It then hooks
 * up the drop handlers for both and loads the local, then the remote, saved-search managers.
 */
using Connectivity.Application.VaultBase;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Interfaces;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.PersistentId;
using System.ComponentModel;
using Connectivity.Common.Vault;
using Connectivity.Common;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using DevExpress.XtraVerticalGrid;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document.Services
{
    /// <summary>
    /// Entity class ids used by the saved-search entities and their providers. The two internal
    /// constants are passed as the second argument when the classes are registered.
    /// </summary>
    public sealed class SearchEntityClassIds
    {
        public const string SEARCHMASTER = "SEARCHMASTER";
        public const string SEARCHFOLDER = "SEARCHFOLDER";
        internal const string SAVED_SEARCHES = "MySavedSearches";
        internal const string SAVED_SRCH_FOLDER = "SavedSearchFolder";
    }

    [Browsable(false)]
    public static class SearchEntity
    {
        public static void InitializeSearchEntities()
        {
            Connection conn = ConnectionManager.Instance.Connection;
            // A non-null result means this connection already has the classes, so the whole setup
            // block is skipped and nothing is registered or loaded twice.
            EntityClass eclass = conn.ConfigurationManager.GetEntityClass(SearchEntityClassIds.SEARCHMASTER);
            if (eclass == null)
            {
                VaultCommon.ExecuteActionIgnorePermissionException(() =>
                {
                    Connectivity.Application.VaultBase.ApplicationClass app = CommonApp.Instance as Connectivity.Application.VaultBase.ApplicationClass;
                    AnyObjectType anyTypeEntity = (app.ExplorerTypeManager[typeof(IExplorerObject)] as AnyObjectType);
                    ExplorerApp.PropertyManager.AddProvider(anyTypeEntity.MultiPropertyProvider);
                    anyTypeEntity.LoadProviders(true);

                    // The classes must be registered before any SearchFolderEntity or
                    // SearchFolderMasterEntity is built, because their constructors look them up
                    // by these ids. Registering them ahead of the manager loads below keeps that
                    // order.
                    conn.ConfigurationManager.AddInternalEntityClass(SearchEntityClassIds.SEARCHMASTER, SearchEntityClassIds.SAVED_SEARCHES);
                    conn.ConfigurationManager.AddInternalEntityClass(SearchEntityClassIds.SEARCHFOLDER, SearchEntityClassIds.SAVED_SRCH_FOLDER);


                    Document.SaveSearchGroupDropHandler.RegisterDropHandler();
                    Document.SaveSearchFolderDropHandler.RegisterDropHandler();

                    ((ExplorerApp.Instance.SaveSearchMgrLocal as SaveSearchManagerLocal)).Load(true);
                    ExplorerApp.Instance.SaveSearchMgrRemote.Load();
                });
            }
        }
    }
}
