using System.Collections;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Interface to be implemented by all TDMS Utility extension handlers
    /// </summary>
    public interface IPackAndGoExtensionHandler
    {
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        object Context { get; set; }

        /// <summary>
        /// Gets or sets the context path.
        /// </summary>
        /// <value>The context path.</value>
        string ContextPath { get; set; }

        /// <summary>
        /// Gets the display title.
        /// </summary>
        /// <value>The display title.</value>
        string DisplayTitle { get; }

        /// <summary>
        /// This is the text that preceeds the selection list directly above the platform's progress indicator.
        /// </summary>
        /// <value>The to get text.</value>
        string ToGetText { get; }

        /// <summary>
        /// Gets the help keyword.
        /// </summary>
        /// <value>The help keyword.</value>
        string HelpKeyword { get; }

        /// <summary>
        /// Gets the default name of the package.
        /// </summary>
        /// <value>The default name of the package.</value>
        string DefaultPackageName { get; }

        /// <summary>
        /// Used to indicate that the DWF option was requested by the user on the form.
        /// </summary>
        /// <value><c>true</c> if [DWF package]; otherwise, <c>false</c>.</value>
        bool DwfPackage
        {
            // Write-only: the form pushes the user's DWF choice into the handler, and the handler
            // has to keep it itself because callers cannot read it back.
            set;
        }

        /// <summary>
        /// Builds a list containing the selection list candidates.
        /// </summary>
        /// <param name="getLatest">Set to true if the current versions are to be used.</param>
        /// <returns>list of Connectivity.Services.Document.File objects</returns>
        ArrayList GetDependents(bool getLatest);

        /// <summary>
        /// Finds the project file corresponding to a supplied file if one exists.
        /// </summary>
        /// <param name="file">The file to find the project for.</param>
        /// <returns>The project file for the supplied file, or null if not found.</returns>
        File GetProjectForFile(File file);

        /// <summary>
        /// Browses the file list for a element whose type is recognized.
        /// Only one of the types. The iDW is the prefered type, followed by the
        /// iPT and iAM. The first type encountered that it succeedes to locate is
        /// used for the file location determination.
        /// </summary>
        /// <param name="ehItems">list of EnhancedHierarchyItem objects</param>
        /// <param name="virtualRoot">The virtual root.</param>
        /// <param name="localRoot">The local root.</param>
        /// <returns>true if no validation problems</returns>
        bool FormLocalPathsFromVirtualPaths(ArrayList ehItems, string virtualRoot, string localRoot);

        /// <summary>
        /// Forms the local path from virtual path.
        /// </summary>
        /// <param name="ehi">An EnhancedHierarchyItem, with its name a ful path</param>
        /// <param name="virtualRoot">The virtual root.</param>
        /// <param name="localRoot">The local root.</param>
        /// <returns>local fully qualified path</returns>
        string FormLocalPathFromVirtualPath(EnhancedHierarchyItem ehi, string virtualRoot, string localRoot);

        /// <summary>
        /// This gives the plug-in an opportunity to manipulate what will appear in the package table
        /// when the displayed package contents table is constructed. It gets called when the plug-in
        /// is about to exit touching every item that will appear in the package.
        /// </summary>
        void PostProcess();

        /// <summary>
        /// When called, returns a list containing the names of the elements in the "to-get" set.
        /// </summary>
        /// <returns>list of Connectivity.Services.Document.File objects</returns>
        ArrayList ToGetContents();

        /// <summary>
        /// This method gets called in CellValueChanged. We override
        /// to return true if the selection list checkbox is checked.
        /// The d.ll PackScene servicing the environment uses this
        /// information to enable/disable the Setting Button on the app.
        /// </summary>
        /// <returns>true or false</returns>
        bool GetSettingButtonEnabledState();

        /// <summary>
        /// Gets the settings button method that will be used when the Setting Button Clicked event is fired.
        /// </summary>
        /// <returns>event handler or null</returns>
        SettingsButtonClickedDelegate GetSettingsButtonClickedMethod();

        /// <summary>
        /// Gets a reference to a function accepting a datarow
        /// that goes to work when the To-Get checkbox value for a
        /// Data Row changes and returns a bool for whether the
        /// change is approved. The main reason for the method's existence
        /// is to support auto fill and spell check that TDMS PackScene foisted
        /// on us, with interfacing code hosted in the d.ll. Ideally, invoking
        /// the delegate should pass a datarow and fill in the non static (to its
        /// class instance) row column names with the values derived for the "Include"
        /// checkbox state of the row.
        /// </summary>
        /// <returns>DataRow delegate</returns>
        ToGetValueChangedDelegate GetToGetValueChangedMethod();
    }
}
