/*
 * Supplies the "import from file" entry for picking content source property definitions.
 * GetContentSourcePropDefs first runs a request that builds the open-file filter from the initial
 * provider. It then shows an open-file dialog that starts in the last-used import folder, or in
 * the current working folder when none is stored, and saves the chosen folder as a preference.
 * Next it runs a request that reads definitions from the chosen file. On success the out
 * parameters receive the definitions, the first definition's provider and the file's names;
 * cancellation or a failed read returns false.
 */
using System.Collections.Generic;
using Connectivity.Request.Document.Request.File;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Request.Runtime;
using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Utils;
using System.IO;
using System.Windows.Forms;
using Connectivity.Explorer.Foundation.Admin.Services;

namespace Connectivity.Explorer.Document.Admin
{
    public class FileImportContentSourcePropDefProvider : IImportContentSourcePropDefProvider
    {
        public string MenuItemCaption
        {
            get { return Resource.importFromFile; }
        }

        /// <summary>
        /// The argument is ignored, so the one capability check gives the same answer for every
        /// provider.
        /// </summary>
        public bool SupportsContentSourceProvider(ContentSourceProvider csProvider)
        {
            return ExplorerApp.Instance.Capabilities.IsCapabilitySupported(Connectivity.Explorer.Foundation.Capabilities.MappingFromFilesOutsideVault);
        }

        public bool GetContentSourcePropDefs(System.Windows.Forms.Control parent, string eclassId, ContentSourceProvider initialcsProvider,
            out ContentSourceProvider csProvider, out string sourceDisplayName, out string sourceFullName, out List<ContentSourcePropertyDefinition> results, out string errorMessage)
        {
            // Every out parameter is set before any return. If the user cancels, the caller gets
            // the initial provider, empty strings and an empty list.
            csProvider = initialcsProvider;

            sourceDisplayName = string.Empty;
            sourceFullName = string.Empty;
            errorMessage = string.Empty;

            results = new List<ContentSourcePropertyDefinition>();

            // grab the filter to use for openfiledialog
            var filtGet = new GetFileFilterFromContentSourceProvider(initialcsProvider);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(filtGet);

            // The filter is read from the request after Execute returns, and it is handed
            // unchanged to the dialog's Filter.
            string strFilter = filtGet.Result;

            // Allow the user to select a file and then return that selection
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = Resource.ImportPropertySelectFileTitle;
                // Several files may be picked, but only FileName, the first selection, is used
                // below.
                ofd.Multiselect = true;
                ofd.FilterIndex = 1;
                ofd.Filter = strFilter;

                // The working folder becomes the default that the stored preference overrides.
                var initialDir = VaultExplorerAppBase.Instance.CurrentWorkingFolder.Retrieve(ConnectionManager.Instance.Connection, "$");

                // grab the last-used import directory, falling back to the current working folder.
                initialDir = Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Get("FileBrowser", "ImportContentSourcePropDefLocation", initialDir);                

                ofd.InitialDirectory = initialDir;
                // Cancelling, or ending with no file name, returns false with errorMessage still
                // empty, which tells the caller nothing went wrong.
                if (ofd.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(ofd.FileName)) return false;

                using (new CurrentCursorChanger(Cursors.WaitCursor))
                {
                    // Save the path of the import file for later use the next time the
                    // properties are selected
                    FileInfo fi = new FileInfo(ofd.FileName);
                    // The folder is stored before the file is read, so it is remembered even if
                    // the read fails.
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Set("FileBrowser", "ImportContentSourcePropDefLocation", fi.Directory.FullName);

                    var request = new GetContentSourcePropertyDefinitionsFromFile(ConnectionManager.Instance.Connection, eclassId, ofd.FileName);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    if (request.Result.Success)
                    {
                        foreach (ContentSourcePropertyDefinition csPropDef in request.Result.CSPropDefs)
                        {
                            results.Add(csPropDef);
                        }
                    }
                    else
                    {
                        // On failure the names stay empty and results stays empty, and only
                        // errorMessage carries information.
                        errorMessage = request.Result.FailureMessage;
                        return false;
                    }
                }

                if (results.Count > 0)
                {
                    // If the file yields no definitions, csProvider keeps the initial provider and
                    // the method still returns true.
                    csProvider = results[0].Provider;
                }

                // SafeFileName has no path: for C:\data\parts.csv it is parts.csv, while FileName
                // keeps the full path.
                sourceDisplayName = ofd.SafeFileName;
                sourceFullName = ofd.FileName;
                return true;
            }
        }
    }
}
