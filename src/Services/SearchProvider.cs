/*
 * Runs searches against the vault in two ways. SearchProvider executes a saved search through the
 * search provider attached to its property provider and hands back one set of results.
 * SearchService sends file and folder search requests through the shared request executor and
 * gathers paged results by following the bookmark each request returns. It also lists the
 * searchable string properties for files and folders. Request errors are shown with
 * Library.ShowError and turn into empty results or null rather than exceptions.
 */
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Document.Request.File;
using Connectivity.Request.Common;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Common;
using System.Collections;
using Connectivity.Request.Runtime;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Services.Document;
using Connectivity.Request.Document.Request.Folder;
using Connectivity.Request.Document;
using VDF = Autodesk.DataManagement.Client.Framework;

namespace Connectivity.Explorer.Document.Services
{
    #region ISearchProvider
    public static class SearchProvider
    {
        /// <summary>
        /// Turns on link inclusion in the saved search's own parameters before searching, so the
        /// change stays on the object. Makes one Search call with a fresh page context and discards
        /// the page marker, result limit, indexing status and total. The results go into
        /// pEntityResults, and the method returns whether they are non-null.
        /// </summary>
        public static bool FindEntities(SaveSearchObject searchObject, ref IList<IExplorerObject> pEntityResults)
        {
            var sp = searchObject.SearchParameters;
            sp.IncludeLinks = true;
            PropertyProvider pp = sp.PropertyProvider;
            ISearchProvider searchProvider = pp.SearchProvider;
            var searchData = new SearchData(sp, null);
            GridPageController.PageContext ctx = new GridPageController.PageContext();
            string nextPageMarker;
            int maxResults;
            IndexingStatus status;
            int total;
            pEntityResults = searchProvider.Search(searchData, ctx, out nextPageMarker, out maxResults, out status, out total);
            return pEntityResults != null;
        }
    }
    #endregion
    #region ISearchService
    class SearchService : ISearchService
    {
        VDF.Vault.Currency.Connections.Connection _connection;
        public SearchService(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection)
        {
            _connection = connection;
        }
        /// <summary>
        /// Removes duplicates using the definition type's own equality. Any exception while
        /// gathering them is shown to the user and yields null.
        /// </summary>
        public virtual IEnumerable<Request.Foundation.Currency.PropertyDefinition> GetSearchableProperties()
        {
            List<Request.Foundation.Currency.PropertyDefinition> properties = null;
            try
            {
                properties = OnGetSearchableProperties();
                return properties.Distinct();
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
            }
            return null;
        }

        /// <summary>
        /// Keeps requesting pages until the bookmark comes back empty or equal to the one just
        /// sent. For example, with an empty folders list, or when a request fails, SearchForFiles
        /// hands back the bookmark it was given. The loop then ends after one pass with whatever
        /// was collected.
        /// </summary>
        public List<FileVersion> SearchForAllFiles(List<Folder> folders, bool searchSubFolders, List<SearchCondition> searchConditions, List<PropertySortDefinition> sortConditions)
        {
            var startBookmark = "startBookmark";
            var resultBookmark = startBookmark;
            var fileVersions = new List<FileVersion>();

            while (!string.IsNullOrEmpty(resultBookmark))
            {
                fileVersions.AddRange(SearchForFiles(folders, searchSubFolders, searchConditions, sortConditions, startBookmark, out resultBookmark));
                // Stops when the returned bookmark equals the one sent; otherwise the same page
                // would be requested again without end.
                if (startBookmark.Equals(resultBookmark))
                {
                    break;
                }

                startBookmark = resultBookmark;
            }

            return fileVersions;
        }

        /// <summary>
        /// Uses the same paging loop as SearchForAllFiles, built on SearchForFolders.
        /// </summary>
        public List<Folder> SearchForAllFolders(List<Folder> folders, bool searchSubFolders, List<SearchCondition> searchConditions, List<PropertySortDefinition> sortConditions)
        {
            var startBookmark = "startBookmark";
            var resultBookmark = startBookmark;
            var foundFolders = new List<Folder>();

            while (!string.IsNullOrEmpty(resultBookmark))
            {
                foundFolders.AddRange(SearchForFolders(folders, searchSubFolders, searchConditions, sortConditions, startBookmark, out resultBookmark));
                if (startBookmark.Equals(resultBookmark))
                {
                    break;
                }

                startBookmark = resultBookmark;
            }

            return foundFolders;
        }

        /// <summary>
        /// Searches only the latest versions of files that are not hidden. With no folders, no
        /// request is sent and the method returns an empty list with the bookmark unchanged. On a
        /// failed request the error is shown and an empty list returned, again with the bookmark
        /// unchanged, which also ends the paging loop in SearchForAllFiles.
        /// </summary>
        public List<FileVersion> SearchForFiles(List<Folder> folders, bool searchSubFolders, List<SearchCondition> searchConditions, List<PropertySortDefinition> sortConditions, string startBookmark, out string resultBookmark)
        {
            var includeHiddenFiles = false;
            var onlyLatestVersion = true;
            var fileVersions = new List<FileVersion>();
            // Set before any request so that every early return leaves it equal to the incoming
            // bookmark.
            resultBookmark = startBookmark;
            var attrFilter = new Connectivity.Services.Document.File.Attributes();

            FindFileVersions request = null;
            if (folders.Count != 0)
            {
                request = new FindFileVersions(_connection, folders, searchSubFolders, includeHiddenFiles, searchConditions, sortConditions, onlyLatestVersion, attrFilter, true, startBookmark);
                Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            }
            // A null request here means no folders were given; a request without a result is
            // treated the same way.
            if (request?.Result != null)
            {
                if (request.Result.Exception != null)
                {
                    Library.ShowError(request.Result.Exception);
                    return new List<FileVersion>();
                }
                fileVersions.AddRange(request.Result.FileVersions);
                resultBookmark = request.Result.ResultBookmark;
            }
            return fileVersions;
        }

        /// <summary>
        /// Mirrors SearchForFiles for folders. No folders means no request, and a failed request
        /// shows the error and returns an empty list with the bookmark unchanged.
        /// </summary>
        public List<Folder> SearchForFolders(List<Folder> folders, bool searchSubFolders, List<SearchCondition> searchConditions, List<PropertySortDefinition> sortConditions, string startBookmark, out string resultBookmark)
        {
            var foundFolders = new List<Folder>();

            FindFoldersBySearchConditions request = null;
            resultBookmark = startBookmark;
            if (folders.Count != 0)
            {
                request = new FindFoldersBySearchConditions(_connection, folders, searchSubFolders, searchConditions, sortConditions, true, startBookmark);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            }
            if (request?.Result != null)
            {
                if (request.Result.Exception != null)
                {
                    Library.ShowError(request.Result.Exception);
                    return new List<Folder>();
                }
                foundFolders.AddRange(request.Result.Folders);
                resultBookmark = request.Result.ResultBookmark;
            }
            return foundFolders;
        }

        /// <summary>
        /// File definitions come first, then folder ones. Any duplicates across the two are left
        /// for GetSearchableProperties to remove.
        /// </summary>
        protected virtual List<Request.Foundation.Currency.PropertyDefinition> OnGetSearchableProperties()
        {
            var propDefList = GetPropertyDefinitions("FILE");
            propDefList.AddRange(GetPropertyDefinitions("FLDR"));
            return propDefList;
        }

        protected List<Connectivity.Request.Foundation.Currency.PropertyDefinition> GetPropertyDefinitions(string entityClassId)
        {
            return GetPropertyDefinitions(_connection, entityClassId);
        }
        /// <summary>
        /// Runs the request through the shared executor and reads each definition from the value
        /// side of the result pairs. Only definitions that are searchable and of string type are
        /// kept, so other data types never appear as searchable properties.
        /// </summary>
        List<Connectivity.Request.Foundation.Currency.PropertyDefinition> GetPropertyDefinitions(VDF.Vault.Currency.Connections.Connection vdfConn, string entityClassId)
        {
            var pDefList = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>();
            var request = new Request.Foundation.Requests.GetPropertyDefinitions(vdfConn, entityClassId);
            Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            var foundPropertyDefinitions = request.Result;  
            foreach (var pDef in foundPropertyDefinitions)
            {
                if (pDef.Value.DataType == Request.Foundation.Currency.PropertyDefinition.EDataType.String
                    && pDef.Value.IsSearchable
                    )
                {
                    pDefList.Add(pDef.Value);
                }
            }
            return pDefList;
        }
    }
    #endregion
}
