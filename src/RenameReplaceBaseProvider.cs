/*
 * Builds the property provider for the rename and replace grids by wrapping the provider
 * registered for file explorer objects. It also points the grid at RenameGridState for its saved
 * layout.
 */
using System;

using Connectivity.Explorer.Framework;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors;
using Autodesk.Connectivity.WebServices;
using Connectivity.Request.Foundation.Currency;
using DataManagement.Common.Logging;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This provider is the base property provider for the Rename/Replace UI.
    /// Every Class that deals with rename/replace should derive from this class.
    /// </summary>
    public class RenameReplaceBaseProvider : MultiPropertyProvider
    {
        #region Constructors
        public RenameReplaceBaseProvider() : base(typeof(FileExplorerObject))
        {
            PropertyProvider parentProp = ExplorerApp.PropertyManager.GetProviderCache( typeof(FileExplorerObject) );
            // If there is no cached provider for file objects, or it has no search provider, no
            // inner provider is added.
            if (parentProp == null || parentProp.SearchProvider == null)
                return;

            // A cached provider whose object type is the bare IExplorerObject is not added either.
            if (parentProp.ObjectType.Equals(typeof(IExplorerObject)))
                return;
            
            PropertyProvider propCopy = ExplorerApp.PropertyManager.GetProviderCopy(parentProp.ObjectType);
            
            // The copy from GetProviderCopy is added when one is returned; otherwise the cached
            // provider itself is used.
            Providers.Add( propCopy ?? parentProp );
        }
        #endregion

        #region Virtual Functions
        public override System.Type GetPersistentGridStateType(string context)
        {
            return typeof(RenameGridState);
        }

        /// <summary>
        /// Cell appearance is left unchanged for every row.
        /// </summary>
        public override void ModifyCellStyle( IExplorerObject explorerObject,
                                              Connectivity.Request.Foundation.Currency.PropertyDefinition propDef,
                                              object cellValue,
                                              DevExpress.Utils.AppearanceObject appearance)
        {
        }
        #endregion
    }
}
