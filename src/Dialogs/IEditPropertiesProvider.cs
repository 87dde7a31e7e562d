using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Request.Document;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using Connectivity.Services.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Common;
using Connectivity.ClientShared.Doc.Presentation.API;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Currency;
using Path = System.IO.Path;

namespace Connectivity.Explorer.Document.Dialogs
{
    /// <summary>
    /// Supplies the entity list and the reserve, edit and release steps behind the edit properties
    /// dialog.
    /// </summary>
    public interface IEditPropertiesProvider
    {
        string GetAddMenuText();
        List<IEntity> GetEntitiesToAdd();

        /// <summary>
        /// Reserves the list of entities passed in and returns what reservations were successfully reserved.
        /// </summary>
        List<IEntity> ReserveEntities(List<IEntity> entitiesToReserve, out Dictionary<IEntity, Connectivity.Request.Common.Currency.RequestStringInformation> restrictions);

        /// <summary>
        /// Removes reservations for the entities passed in if they are reserved by the user, and returns what reservations were successfully relenquished.
        /// </summary>
        List<IEntity> RemoveReservations(List<IEntity> entites);

        /// <summary>
        /// Returns true if the property type is editible for the specified file.
        /// </summary>
        bool IsPropertyEditableForEntity(IEntity entity, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef);

        /// <summary>
        /// Updates the entity with the specific property values.
        /// </summary>
        /// <returns>This method returns the new entity if it caused a new version to be created or a new folder to be created.</returns>
        IEntity UpdateEntity(IEntity entity, Dictionary<Connectivity.Request.Foundation.Currency.PropertyDefinition, object> changes, bool syncOnly, string newIterationComment, out List<Connectivity.ClientShared.Doc.Presentation.API.Dialogs.Result> results);

    }
}
