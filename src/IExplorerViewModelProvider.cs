using System.Collections;
using System.Windows.Forms;
using Connectivity.Services.Document;
using Connectivity.Services.Document.Properties.Interfaces;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This interface provides a contract for view models to use to handle Document Explorer view states.
    /// </summary>
    public interface IExplorerViewModelProvider
    {
        #region Data Model Members
        /// <summary>
        /// This is the collection of data to be used in the view model.
        /// </summary>
        ArrayList ModelData { get; set; }

        /// <summary>
        /// The object currently selected in the view; callers should not assume it is an element of
        /// ModelData, because the contract does not require that.
        /// </summary>
        object SelectedObject { get; set; }
        #endregion
    }
}
