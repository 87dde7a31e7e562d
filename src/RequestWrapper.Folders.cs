/*
 * Wraps folder, trash bin, label, link, security, custom object and property operations as plain
 * synchronous calls. Each method builds a request object from the class's shared Connection and
 * its arguments, passes it to the executor held by the RequestRuntimeManager singleton, and then
 * reads the request's Result or other output properties. Nothing is cached or kept between calls
 * in this code; the only shared pieces are Connection and that executor. Shorter overloads fill in
 * defaults and forward to a fuller overload. The custom object search is the only path here that
 * catches exceptions; every other wrapper lets a failing request throw to its caller.
 */
using System;
using System.Collections.Generic;
using Connectivity.Common;
using Connectivity.Request.Common;
using Connectivity.Request.Document;
using Connectivity.Request.Document.Request.Acls;
using Connectivity.Request.Foundation.Currency;
using CustomEntity = Connectivity.Services.Document.CustomEntity;
using File = Connectivity.Services.Document.File;
using FilePath = Connectivity.Services.Document.FilePath;
using FileVersion = Connectivity.Services.Document.FileVersion;
using Folder = Connectivity.Services.Document.Folder;
using IEntity = Connectivity.Request.Foundation.Currency.IEntity;
using Label = Connectivity.Services.Document.Label;
using PropertyDefinition = Connectivity.Request.Foundation.Currency.PropertyDefinition;
using PropertyValues = Connectivity.Request.Foundation.Currency.PropertyValues;
using ReqAcls = Connectivity.Request.Document.Request.Acls;
using ReqCustomEntity = Connectivity.Request.Document.Request.CustomEntity;
using ReqFolder = Connectivity.Request.Document.Request.Folder;
using ReqLabel = Connectivity.Request.Document.Request.Label;
using ReqLinks = Connectivity.Request.Document.Request.Links;
using ReqTrashBin = Connectivity.Request.Document.Request.TrashBin;
using SearchCondition = Connectivity.Request.Foundation.Currency.SearchCondition;

namespace Connectivity.Explorer.Document
{
    public static partial class RequestWrapper
    {
        #region Folders

        public static Folder GetRootFolderRequestWrapper()
        {
            // The request is bound to Connection when it is built, so it runs against whatever
            // Connection holds at the time of the call.
            ReqFolder.GetRootFolder request = new ReqFolder.GetRootFolder(Connection);
            // Execute must finish before Result is read. Every wrapper in this file keeps that
            // order: build the request, execute it, then read its outputs.
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static Folder GetFolderByPathRequestWrapper(string folderPath)
        {
            // Forwards with refresh set to false, so a plain path lookup may be answered from the
            // folder cache rather than read again from the server.
            return GetFolderByPathRequestWrapper(folderPath, false);
        }

        /// <summary>
        /// Null when no folder lives at the path; refresh reads the folder again from the server
        /// instead of the folder cache.
        /// </summary>
        public static Folder GetFolderByPathRequestWrapper(string folderPath, bool refresh)
        {
            // Both the path string and the refresh flag go to the request unchanged; nothing is
            // checked or normalised here first.
            ReqFolder.GetFolderByPath request = new ReqFolder.GetFolderByPath(Connection, folderPath, refresh);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Null for the root folder.
        /// </summary>
        public static Folder GetParentFolderRequestWrapper(Folder folder)
        {
            // Callers walking up the tree can stop when this returns null, since the root folder
            // has no parent.
            ReqFolder.GetParentFolder request = new ReqFolder.GetParentFolder(Connection, folder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The subfolders of the folder; recurse takes in every level below it.
        /// </summary>
        public static List<Folder> GetFoldersRequestWrapper(Folder folder, bool recurse)
        {
            // With recurse false, only the folder's direct subfolders are returned.
            ReqFolder.GetFolders request = new ReqFolder.GetFolders(Connection, folder, recurse);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The folders the file lives in, its own folder first.
        /// </summary>
        public static Folder[] GetParentFolders(File file)
        {
            // Returns an array, while GetParentFoldersByFilesRequestWrapper returns lists. That
            // batch form does several files in one request.
            ReqFolder.GetParentFolders request = new ReqFolder.GetParentFolders(Connection, file);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// One list of parent folders per file, in the order given.
        /// </summary>
        public static List<List<Folder>> GetParentFoldersByFilesRequestWrapper(List<File> files)
        {
            // The outer list follows the order of the files passed in, so a caller can pair result
            // i with files[i].
            ReqFolder.GetParentFoldersByFiles request = new ReqFolder.GetParentFoldersByFiles(Connection, files);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static Folder AddFolderRequestWrapper(Folder parentFolder, string folderName, bool isLibrary)
        {
            // The isLibrary flag goes to the request unchanged. The new folder comes back as the
            // result so it can be used without a second lookup.
            ReqFolder.AddFolder request = new ReqFolder.AddFolder(Connection, parentFolder, folderName, isLibrary);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Moves the folder to the trash bin and returns the index under which the delete was
        /// recorded.
        /// </summary>
        public static int DeleteFolderRequestWrapper(Folder folder, bool unconditional)
        {
            // The unconditional flag is passed through unchanged. The returned int is the
            // request's own result and is not checked or changed here.
            ReqFolder.DeleteFolder request = new ReqFolder.DeleteFolder(Connection, folder, unconditional);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void MoveFolderRequestWrapper(Folder folder, Folder targetFolder)
        {
            // Takes the folder and its new parent; returns nothing, so callers holding the old
            // folder object must fetch it again for updated data.
            ReqFolder.MoveFolder request = new ReqFolder.MoveFolder(Connection, folder, targetFolder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        public static bool FolderPathExistsRequestWrapper(string folderPath)
        {
            // Answers existence with a bool. GetFolderByPathRequestWrapper answers the same
            // question with a null result when no folder is found.
            ReqFolder.FolderPathExists request = new ReqFolder.FolderPathExists(Connection, folderPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Every folder along the path from the root down to the path itself, keyed by its full
        /// path; the value is null for a folder that does not exist.
        /// </summary>
        public static Dictionary<string, Folder> GetAllFoldersFromFolderPath(string folderPath)
        {
            // A caller can look up any prefix of the path in the returned dictionary and test the
            // value for null to find where the existing part of the tree ends.
            ReqFolder.GetAllFoldersFromFolderPath request = new ReqFolder.GetAllFoldersFromFolderPath(Connection, folderPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool IsFactoryFolderRequestWrapper(Folder folder)
        {
            // The folder is handed over as is, and the request's bool comes back unchanged.
            ReqFolder.IsFactoryFolder request = new ReqFolder.IsFactoryFolder(Connection, folder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Drops the cached folder tree so the next folder read goes to the server.
        /// </summary>
        public static void RefreshFolderCache()
        {
            // Takes no entity, so it affects every later folder read made through this connection
            // rather than one folder.
            ReqFolder.RefreshFolderCache request = new ReqFolder.RefreshFolderCache(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        #endregion

        #region Trash bin

        public static List<File> GetTrashedFilesRequestWrapper(bool latestOnly, bool hideHiddenFiles)
        {
            // latestOnly and hideHiddenFiles are passed straight to the request; this wrapper
            // filters nothing itself.
            ReqTrashBin.GetTrashedFiles request = new ReqTrashBin.GetTrashedFiles(Connection, latestOnly, hideHiddenFiles);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The folders in the trash bin; topLevelOnly leaves out folders trashed with a parent.
        /// </summary>
        public static List<Folder> GetTrashedFoldersRequestWrapper(bool topLevelOnly)
        {
            // With topLevelOnly false, folders trashed along with a parent are listed alongside
            // that parent.
            ReqTrashBin.GetTrashedFolders request = new ReqTrashBin.GetTrashedFolders(Connection, topLevelOnly);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void TrashBinDeleteFileRequestWrapper(File file, Folder folder)
        {
            // The request receives the folder as well as the file, so the same file is named
            // together with a particular folder.
            ReqTrashBin.TrashBinDeleteFile request = new ReqTrashBin.TrashBinDeleteFile(Connection, file, folder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        public static void TrashBinDeleteFolderRequestWrapper(Folder folder)
        {
            // Takes only the folder; unlike the file form, no second argument is passed.
            ReqTrashBin.TrashBinDeleteFolder request = new ReqTrashBin.TrashBinDeleteFolder(Connection, folder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// The files restored to their folders.
        /// </summary>
        public static List<File> TrashBinRestoreFilesRequestWrapper(File[] files)
        {
            // The result list is separate from the input array, so callers should use the returned
            // files rather than the ones they passed in.
            ReqTrashBin.TrashBinRestoreFiles request = new ReqTrashBin.TrashBinRestoreFiles(Connection, files);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The folders restored; includeContents restores the files trashed with them too.
        /// </summary>
        public static List<Folder> TrashBinRestoreFoldersRequestWrapper(Folder[] folders, bool includeContents)
        {
            // With includeContents false, only the folders themselves are asked to be restored.
            ReqTrashBin.TrashBinRestoreFolders request = new ReqTrashBin.TrashBinRestoreFolders(Connection, folders, includeContents);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        #endregion

        #region Labels and links

        public static List<Label> GetAllLabelsRequestWrapper()
        {
            // Takes no filter; every label the request returns comes back in one list.
            ReqLabel.GetAllLabels request = new ReqLabel.GetAllLabels(Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void DeleteLabelRequestWrapper(Label label)
        {
            // Nothing is returned, so callers holding the label or lists from
            // GetAllLabelsRequestWrapper must drop or reload them.
            ReqLabel.DeleteLabel request = new ReqLabel.DeleteLabel(Connection, label);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// The file versions the label holds, each with its folder.
        /// </summary>
        public static List<FilePath> GetFilePathsForLabelRequestWrapper(Label label)
        {
            // Each FilePath pairs a version with a folder, so the same file version can appear
            // once for each folder it is placed in.
            ReqLabel.GetFilePathsForLabel request = new ReqLabel.GetFilePathsForLabel(Connection, label);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Links each entity into the folder.
        /// </summary>
        public static void AddFolderLinksRequestWrapper(Folder folder, List<IEntity> entities)
        {
            // The entity list goes to the request as one batch in a single call rather than one
            // call per entity.
            ReqLinks.AddFolderLinks request = new ReqLinks.AddFolderLinks(Connection, folder, entities);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// Links each entity to the custom object.
        /// </summary>
        public static void AddCustomEntityLinksRequestWrapper(CustomEntity customEntity, List<IEntity> entities)
        {
            // Same batch pattern as AddFolderLinksRequestWrapper, but the target is a custom
            // object instead of a folder.
            ReqLinks.AddCustomEntityLinks request = new ReqLinks.AddCustomEntityLinks(Connection, customEntity, entities);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        #endregion

        #region Security

        public static EntAclSets GetEntityAclSetsRequestWrapper(FileVersion fileVersion)
        {
            // The three GetEntityAclSetsRequestWrapper overloads differ only in the entity type
            // given to the request constructor. The compiler picks one from the argument's static
            // type.
            ReqAcls.GetEntityAclSets request = new ReqAcls.GetEntityAclSets(Connection, fileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static EntAclSets GetEntityAclSetsRequestWrapper(Folder folder)
        {
            // Folder form of the same request; the result type is the same as for file versions.
            ReqAcls.GetEntityAclSets request = new ReqAcls.GetEntityAclSets(Connection, folder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static EntAclSets GetEntityAclSetsRequestWrapper(CustomEntity customEntity)
        {
            // Custom object form; it builds the same request type as the two overloads above.
            ReqAcls.GetEntityAclSets request = new ReqAcls.GetEntityAclSets(Connection, customEntity);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// A new system access control list holding the given entries.
        /// </summary>
        public static Acl CreateSystemAclRequestWrapper(Ace[] entries)
        {
            // The returned Acl has the type that SetSystemAclRequestWrapper expects, so the two
            // calls chain: create from entries, then apply to an entity.
            ReqAcls.CreateSystemAcl request = new ReqAcls.CreateSystemAcl(Connection, entries);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void SetSystemAclRequestWrapper(FileVersion fileVersion, Acl acl)
        {
            // Applies the given Acl to a file version and returns nothing, so any ACL sets read
            // earlier are out of date afterwards.
            ReqAcls.SetSystemAcl request = new ReqAcls.SetSystemAcl(Connection, fileVersion, acl);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        public static void SetSystemAclRequestWrapper(CustomEntity customEntity, Acl acl)
        {
            // Custom object form. The SetSystemAclRequestWrapper overloads shown take either a
            // file version or a custom object.
            ReqAcls.SetSystemAcl request = new ReqAcls.SetSystemAcl(Connection, customEntity, acl);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// Whether the signed-in user holds the permission with the given id.
        /// </summary>
        public static bool IsUserAllowed(long permissionId)
        {
            // The request type is written out in full because this file has no using directive for
            // its namespace.
            Connectivity.Request.Foundation.Requests.IsUserAllowed request = new Connectivity.Request.Foundation.Requests.IsUserAllowed(Connection, permissionId);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        #endregion

        #region Custom objects

        public static CustomEntity AddCustomEntity(long subtypeId, string name)
        {
            // Both the subtype id and the name go to the request unchanged; the created custom
            // object is returned.
            ReqCustomEntity.AddCustomEntity request = new ReqCustomEntity.AddCustomEntity(Connection, subtypeId, name);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Without overrideRestrictions a restricted delete throws and deletes nothing.
        /// </summary>
        public static void DeleteCustomEntities(long[] customEntityIds, bool overrideRestrictions)
        {
            // Ids are passed as one array, so all of them travel in a single request.
            ReqCustomEntity.DeleteCustomEntities request = new ReqCustomEntity.DeleteCustomEntities(Connection, customEntityIds, overrideRestrictions);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// One entry per id, in the order given; null where no custom object has that id.
        /// </summary>
        public static List<CustomEntity> FindCustomEntitiesByPersistableIds(List<string> persistableIds)
        {
            // Because entries line up with the input order, result i answers persistableIds[i].
            ReqCustomEntity.FindCustomEntitiesByPersistableIds request = new ReqCustomEntity.FindCustomEntitiesByPersistableIds(Connection, persistableIds);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static IList<CustomEntity> FindCustomEntitiesBySearchConditions(List<SearchCondition> searchConditions,
            List<PropertySortDefinition> sortConditions, string bookmark, ref string resultBookmark, ref int totalRowCount,
            ref IndexingStatus indexingStatus, ref Exception searchException)
        {
            // The cast to List<string> picks the list overload. A bare null would match both the
            // string and the list overloads and would not compile. A null list means all subtypes.
            return FindCustomEntitiesBySearchConditions((List<string>)null, searchConditions, sortConditions, bookmark,
                ref resultBookmark, ref totalRowCount, ref indexingStatus, ref searchException);
        }

        public static IList<CustomEntity> FindCustomEntitiesBySearchConditions(string subtypeName, List<SearchCondition> searchConditions,
            List<PropertySortDefinition> sortConditions, string bookmark, ref string resultBookmark, ref int totalRowCount,
            ref IndexingStatus indexingStatus, ref Exception searchException)
        {
            // Wraps the name in a one-element list. A null subtypeName therefore yields a list
            // holding one null entry, not a null list, so it does not ask for all subtypes.
            return FindCustomEntitiesBySearchConditions(new List<string> { subtypeName }, searchConditions, sortConditions, bookmark,
                ref resultBookmark, ref totalRowCount, ref indexingStatus, ref searchException);
        }

        /// <summary>
        /// One page of the custom objects of the named subtypes (all subtypes when null) that meet
        /// the conditions. A failed search hands its exception back in searchException and returns
        /// an empty list.
        /// </summary>
        public static IList<CustomEntity> FindCustomEntitiesBySearchConditions(List<string> subtypeNames, List<SearchCondition> searchConditions,
            List<PropertySortDefinition> sortConditions, string bookmark, ref string resultBookmark, ref int totalRowCount,
            ref IndexingStatus indexingStatus, ref Exception searchException)
        {
            // The try block covers building the request as well as running it, so a failure in
            // either step ends in the catch.
            try
            {
                ReqCustomEntity.FindCustomEntitiesBySearchConditions request = new ReqCustomEntity.FindCustomEntitiesBySearchConditions(
                    Connection, subtypeNames, searchConditions, sortConditions, bookmark);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                // The ref outputs are set only after Execute succeeds. On failure resultBookmark,
                // totalRowCount and indexingStatus keep whatever values the caller passed in.
                resultBookmark = request.ResultBookmark;
                totalRowCount = request.TotalRowCount;
                indexingStatus = request.IndexingStatus;
                return request.Result;
            }
            catch (Exception e)
            {
                // Every Exception is caught, so nothing escapes this method. On success
                // searchException is left untouched, so callers should set it to null before the
                // call to tell success from failure.
                searchException = e;
                // A new empty list is returned on each failure, so an empty result alone does not
                // show whether the search failed or found nothing; check searchException.
                return new List<CustomEntity>();
            }
        }

        #endregion

        #region Properties

        public static PropertyValues GetPropertyValuesWrapper(List<IEntity> entities, List<PropertyDefinition> propertyDefinitions)
        {
            // Passes null for the connection, which the overload below replaces with Connection.
            return GetPropertyValuesWrapper(null, entities, propertyDefinitions);
        }

        /// <summary>
        /// The values of the given properties on the given entities; a null connection means the
        /// current one.
        /// </summary>
        public static PropertyValues GetPropertyValuesWrapper(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection,
            List<IEntity> entities, List<PropertyDefinition> propertyDefinitions)
        {
            // connection ?? Connection uses the caller's connection when one is given and falls
            // back to Connection only when it is null. The constant true is passed to the request
            // on every call.
            Connectivity.Request.Foundation.Requests.GetPropertyValues request = new Connectivity.Request.Foundation.Requests.GetPropertyValues(
                connection ?? Connection, entities, propertyDefinitions, true);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        #endregion
    }
}
