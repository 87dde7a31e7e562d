/*
 * Declares service contracts for searching folders and files by property conditions, caching child
 * search folders, running a properties command, and describing a searchable filter. The search
 * contract offers paged calls that take a start bookmark and hand back a result bookmark,
 * alongside calls that take no bookmark at all. A filter supplies search conditions and custom
 * working folders held for a search folder. LookForTypes is a bit-flag set naming which kinds of
 * entity to look for.
 */
using System;
using System.Collections.Generic;
using Connectivity.Request.Foundation.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

namespace Connectivity.Explorer.Document.Services
{
    public interface IPropertiesCommandService
    {
        void OnExecute(Framework.ExplorerCommandContext context);
    }

    public interface ISearchResultCache
    {
        void AddChildSearchFolder(Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity searchFolderEntity);
        void AddChildSearchFolders(List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> searchFolders);

        void ClearSearchFolderCache();
    }

    public interface ISearchService
    {
        IEnumerable<PropertyDefinition> GetSearchableProperties();

        /// <summary>
        /// Takes a start bookmark and returns a result bookmark through an out parameter, while the
        /// SearchForAll variants below take neither.
        /// </summary>
        List<Connectivity.Services.Document.FileVersion> SearchForFiles(List<Connectivity.Services.Document.Folder> folders, Boolean searchSubFolders, List<SearchCondition> searchConditions, List<PropertySortDefinition> sortConditions, String startBookmark, out string resultBookmark);
        List<Connectivity.Services.Document.Folder> SearchForFolders(List<Connectivity.Services.Document.Folder> folders, Boolean searchSubFolders, List<SearchCondition> searchConditions, List<PropertySortDefinition> sortConditions, String startBookmark, out string resultBookmark);

        List<Connectivity.Services.Document.FileVersion> SearchForAllFiles(List<Connectivity.Services.Document.Folder> folders, Boolean searchSubFolders, List<SearchCondition> searchConditions, List<PropertySortDefinition> sortConditions);
        List<Connectivity.Services.Document.Folder> SearchForAllFolders(List<Connectivity.Services.Document.Folder> folders, Boolean searchSubFolders, List<SearchCondition> searchConditions, List<PropertySortDefinition> sortConditions);
    }

    public interface ISearchableEntityFilter
    {
        IEnumerable<SearchCondition> SearchConditions { get; }

        /// <summary>
        /// The list of folders that are stored to associate with a search folder rather than the standard sticky folders.
        /// </summary>
        IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder> CustomWorkingFolders { get; }
    }

    /// <summary>
    /// Each value is a distinct power of two so values combine with bitwise OR, and All is 1 | 2 |
    /// 4 = 7.
    /// </summary>
    [Flags]
    public enum LookForTypes
    {
        Files = 1,
        Folders = 2,
        Items = 4,

        All = Files | Folders | Items
    }

    [System.ComponentModel.Browsable(false)]
    public enum SearchFolderMasterEntityImage
    {
        Default,
        AssociatedDrawing
    }
}
