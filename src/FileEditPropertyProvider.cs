/*
 * Supplies the file-specific steps of the edit-properties workflow: choosing files in a vault
 * browse dialog, reserving them, checking whether a property can be edited, applying property
 * changes and releasing reservations. The class keeps no fields, so each call reads the shared
 * connection from ConnectionManager and runs its requests synchronously through RequestExecutor.
 * Chosen and reserved files are first replaced by their latest versions, and reservation refuses a
 * file that is not checked out when its current version is not the highest checked-in one.
 * UpdateEntity turns each per-property outcome of UpdateFileProperties into a Result row. It then
 * hands off to PostSyncProperty, which can refresh the revision block after a sync in which every
 * row succeeded.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

using Connectivity.Application.VaultBase;
using Connectivity.ClientShared.Doc.Presentation.API.Dialogs;
using Connectivity.Common;
using Connectivity.Explorer.Document.Dialogs;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Document.Request.File;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using Connectivity.Explorer.Foundation;
using EntityClass = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Implementation of IEditPropertiesProvider for vault files; callers receive FileVersion
    /// entities from selection and reservation, and RemoveReservations returns File entities.
    /// </summary>
    public class FileEditPropertyProvider : IEditPropertiesProvider
    {
        #region IEditPropertiesProvider Members

        /// <summary>
        /// Returns the localized menu label for adding files to the edit-properties list.
        /// </summary>
        public string GetAddMenuText()
        {
           return Resource.editPropertiesAddFileMenuText;
        }

        /// <summary>
        /// Opens the dialog at the single selected folder in the navigation tree, or at the vault
        /// root when none is selected. It returns the FileVersion of the latest version of each
        /// chosen file, and an empty list on cancel or when no start folder can be found.
        /// </summary>
        public List<IEntity> GetEntitiesToAdd()
        {
            List<IEntity> entitiesToAdd = new List<IEntity>();

            Folder folder = null;

            // Both the navigation control and its selection set are null-checked; a selection that
            // is not a DocFolder leaves folder null and falls through to the root lookup.
            if (ExplorerApp.Application.ExplorerForm.NavigationControl != null && ExplorerApp.Application.ExplorerForm.NavigationControl.SelectionSet != null)
            {
                DocFolder explorerFolder = ExplorerApp.Application.ExplorerForm.NavigationControl.SelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;
                if (explorerFolder != null)
                {
                    folder = explorerFolder.Folder;
                }
            }
                    
            // Fallback to the vault root, fetched with a blocking request on the shared
            // connection.
            if (folder == null)
            {
                Request.Document.Request.Folder.GetRootFolder folderRequest = new Request.Document.Request.Folder.GetRootFolder(ConnectionManager.Instance.Connection);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(folderRequest);

                folder = folderRequest.Result;
            }

            // If the root request also yields null, no dialog is shown and the empty list is
            // returned.
            if (folder != null)
            {
                SelectVaultEntityWrapper.Settings settings = new SelectVaultEntityWrapper.Settings();
                settings.Title = Resource.renameSelectFilesToRename;
                settings.CurrentFolder = folder;
                settings.UseDefaultFilters = true;
                settings.DisplayRestrictionsFormAction = DuplicateFileUtil.DisplayRestrictionsForm;
			    settings.HelpContext = "ID_expeditpropref.htm";
                // Fixed key under which the selection dialog stores its persisted state for this
                // provider.
                settings.PersistenceKey = "FileEditPropertiesProvider";

                SelectVaultEntityWrapper entitySelector = new SelectVaultEntityWrapper();
                SelectVaultEntityWrapper.Results fileFolderLookupData = entitySelector.SelectVaultFiles(settings);
                if (!fileFolderLookupData.Cancelled)
                {
                    List<Connectivity.Services.Document.File> files = new List<Connectivity.Services.Document.File>(fileFolderLookupData.SelectedFiles);
                    // The latest-files request runs only for a non-empty selection, and its result
                    // replaces the list, so the returned versions are those of the latest files
                    // rather than those shown in the dialog.
                    if (files.Count > 0)
                    {
                        files = RequestWrapper.GetLatestFilesRequestWrapper(files, true);
                    }
                    foreach (Connectivity.Services.Document.File file in files)
                    {
                        entitiesToAdd.Add(file.FileVersion);
                    }
                }
            }

            return entitiesToAdd;
        }

        /// <summary>
        /// Accepts File or FileVersion entities and silently ignores any other type. restrictions
        /// is always a new dictionary; iteration refusals are keyed by FileVersion, and server
        /// refusals are keyed by File. The return holds the FileVersion of each file the server
        /// actually reserved.
        /// </summary>
        public List<IEntity> ReserveEntities(List<IEntity> entitiesToReserve, out Dictionary<IEntity, RequestStringInformation> restrictions)
        {
			restrictions = new Dictionary<IEntity, RequestStringInformation>();

			List<Connectivity.Services.Document.File> filesToReserve = new List<Connectivity.Services.Document.File>();
            List<Connectivity.Services.Document.File> latestFilesToCheck = new List<Connectivity.Services.Document.File>();
            foreach (IEntity entity in entitiesToReserve)
            {
                FileVersion fv = null;
                // A File entity contributes its FileVersion. When that is null, or the entity is
                // not a File, the entity is tried as a FileVersion, and either way the owning File
                // is queued for the latest lookup.
                Connectivity.Services.Document.File file = entity as Connectivity.Services.Document.File;
                if (file != null)
                {
                    fv = file.FileVersion;
                }
                if (fv == null)
                {
                    fv = entity as FileVersion;
                }
                if (fv != null)
                {
                    latestFilesToCheck.Add(fv.File);
                }
            }
            
            // Always call GetLatestFilesRequestWrapper(..., true). This will not return files other than the latest iteration.
            if (latestFilesToCheck.Count > 0)
            {
                latestFilesToCheck = RequestWrapper.GetLatestFilesRequestWrapper(
                    latestFilesToCheck, true);
            }

            // A file that is not checked out is refused when its version is not the highest
            // checked-in one. For example, a MaxCheckedInVersionNumber of 5 with a VersionNumber
            // of 3 is refused, while a checked-out file always passes to reservation.
            foreach (Connectivity.Services.Document.File file in latestFilesToCheck)
            {
                if (!file.CheckedOut && file.MaxCheckedInVersionNumber != file.FileVersion.VersionNumber)
                {
                    restrictions.Add(file.FileVersion, new RequestStringInformation(Resource.EditProperties,
                        Resource.editPropertiesCantEditIterationErrorMessage));
                    continue;
                }
                else
                {
                    filesToReserve.Add(file);
                }
            }

            List<IEntity> reservedEntities = new List<IEntity>();
            // The reservation request is skipped when every file was refused, which leaves the
            // return empty and only iteration restrictions reported.
            if (filesToReserve.Count > 0)
            {
                // Reserves through the command multi-site sync provider. Files the server refuses
                // come back in Restrictions and are merged into the caller's dictionary, keyed by
                // File.
                Request.Document.Request.File.ReserveFiles.ReserveFilesResult reservedResults = RequestWrapper.ReserveFiles(filesToReserve, VaultUtils.CommandMultiSiteSyncProvider);
                foreach (Connectivity.Services.Document.File file in reservedResults.ReservedFiles)
                {
                    reservedEntities.Add(file.FileVersion);
                }
                if (reservedResults.Restrictions.Count > 0)
                {
                    foreach (Connectivity.Services.Document.File file in reservedResults.Restrictions.Keys)
                    {
                        restrictions.Add(file, reservedResults.Restrictions[file]);
                    }
                }
            }
            return reservedEntities;
        }
        
        /// <summary>
        /// Releases reservations for FileVersion entities only; a File entity passed here is
        /// dropped. The request runs even when no files were collected, and the returned entities
        /// are the File objects from its result, not versions.
        /// </summary>
        public List<IEntity> RemoveReservations(List<IEntity> entities)
        {
            List<Connectivity.Services.Document.File> filesToRemove = new List<Connectivity.Services.Document.File>();
            foreach (IEntity entity in entities)
            {
                FileVersion fv = entity as FileVersion;
                if (fv != null)
                {
                    filesToRemove.Add(fv.File);
                }
            }

            Request.Document.Request.File.RemoveReservation removeReservationRequest = new Request.Document.Request.File.RemoveReservation(ConnectionManager.Instance.Connection, filesToRemove);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(removeReservationRequest);

            List<IEntity> returnList = new List<IEntity>();
            foreach (Connectivity.Services.Document.File file in removeReservationRequest.Result)
            {
                returnList.Add(file);
            }
            return returnList;
        }

        /// <summary>
        /// Answers in two server round trips. It first fetches the content source provider of the
        /// version's file, then asks whether propDef is editable for the "FILE" entity class under
        /// that provider's SystemName. A non-FileVersion entity or a null provider gives false.
        /// </summary>
        public bool IsPropertyEditableForEntity(IEntity entity, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
        {
            FileVersion fileVersion = entity as FileVersion;
            if (fileVersion == null)
            {
                return false;
            }
            Request.Document.Request.File.GetContentSourceProvider request = new Request.Document.Request.File.GetContentSourceProvider(ConnectionManager.Instance.Connection, fileVersion.File);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

            if (request.Result == null)
            {
                return false;
            }

            Request.Foundation.Requests.IsPropertyInstanceEditable propEditable =
                new Request.Foundation.Requests.IsPropertyInstanceEditable(ConnectionManager.Instance.Connection, "FILE",
                request.Result.SystemName, propDef);

            RequestRuntimeManager.Instance.RequestExecutor.Execute(propEditable);

            return propEditable.Result;
        }

        /// <summary>
        /// Accepts a FileVersion or a File, whose FileVersion is used. syncOnly chooses which
        /// command's break-link setting applies: FILE_SYNCPROP when true, FILE_UPDATERT otherwise.
        /// results always starts as a new list, and the returned entity comes from
        /// PostSyncProperty.
        /// </summary>
        public IEntity UpdateEntity(IEntity entity,
            Dictionary<Connectivity.Request.Foundation.Currency.PropertyDefinition, object> changes, bool syncOnly,
            string newIterationCommant, out List<Result> results)
        {
            FileVersion fileVersion = entity as FileVersion;
            if (fileVersion == null && entity is Connectivity.Services.Document.File)
            {
                fileVersion = ((Connectivity.Services.Document.File)entity).FileVersion;
            }
            results = new List<Result>();

            bool breakLink = BreakLinkCmdsCache.Instance.BreakLink((syncOnly) ? CommandId.FILE_SYNCPROP : CommandId.FILE_UPDATERT);

            UpdateFileProperties updateFileProperties = new UpdateFileProperties(ConnectionManager.Instance.Connection, fileVersion.File, changes, breakLink);
            // The check-in comment is set only for a non-empty string; otherwise the request keeps
            // its own value.
            if (!string.IsNullOrEmpty(newIterationCommant))
            {
                updateFileProperties.CheckInComment = newIterationCommant;
            }
            RequestRuntimeManager.Instance.RequestExecutor.Execute(updateFileProperties);

            // Each property result falls into one of three cases. A plain vault property with no
            // content-source mapping gets a success or failure message with Info. A result mapped
            // to a content source is reported as a write or a read according to its Direction. A
            // result with neither definition becomes a bare row carrying Info.
            foreach (UpdateFileProperties.UpdatePropertiesResults.PropertyResult propResult in updateFileProperties.Result.Updates)
            {
                if (propResult.ContentSourcePropDef == null && propResult.PropDef != null)
                {
                    string message = propResult.Success ? Resource.editPropertiesSuccess :
                        string.Format(Resource.editPropertiesFailure, propResult.Info);
                    results.Add(new Result(fileVersion.File.Name, propResult.PropDef.DisplayName, propResult.Success, 
                        propResult.OldValue, propResult.NewValue, message));
                }
                else if (propResult.ContentSourcePropDef != null)
                {
                    string message;
                    // Write direction: the message names the vault property and, when
                    // EntityClassId is set, the entity class display name, looked up once per such
                    // result.
                    if(propResult.Direction == MappingDirection.PropertyToContentSource)
                    {
                        if (propResult.Success)
                        {
                            if (string.IsNullOrEmpty(propResult.EntityClassId))
                            {
                                message = string.Format(Resource.editPropertiesWriteSuccess,
                                                        propResult.PropDef.DisplayName);
                            }
                            else
                            { 
                                EntityClass entityClass = FoundationRequestWrapper.GetEntityClass(propResult.EntityClassId);
                                message = string.Format(Resource.editPropertiesWithEntityClassWriteSuccess,
                                                        entityClass.DisplayName,
                                                        propResult.PropDef.DisplayName);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(propResult.EntityClassId))
                            {
                                message = string.Format(Resource.editPropertiesWriteFailure,
                                                        propResult.PropDef.DisplayName, propResult.Info);
                            }
                            else
                            {
                                EntityClass entityClass = FoundationRequestWrapper.GetEntityClass(propResult.EntityClassId);
                                message = string.Format(Resource.editPropertiesWithEntityClassWriteFailure,
                                                        entityClass.DisplayName,
                                                        propResult.PropDef.DisplayName, propResult.Info);
                            }
                        }

                        // Write rows are labelled with the content-source property through the
                        // editPropertiesFilePropertyDisplay format, not with the vault property
                        // name.
                        results.Add(new Result(fileVersion.File.Name,
                                                String.Format(Resource.editPropertiesFilePropertyDisplay,
                                                propResult.ContentSourcePropDef.DisplayName),
                                                 propResult.Success,
                                                 propResult.OldValue,
                                                 propResult.NewValue, message));
                    }
                    else
                    {
                        // Read direction: on success a non-empty Info is used verbatim as the
                        // message, replacing the standard read text, and the row is labelled with
                        // the vault property.
                        if (propResult.Success)
                        {
                            if (string.IsNullOrEmpty(propResult.Info))
                            {
                                message = string.Format(Resource.editPropertiesReadSuccess,
                                    propResult.ContentSourcePropDef.DisplayName);
                            }
                            else
                            {
                                message = propResult.Info;
                            }

                        }
                        else
                        {
                            message = string.Format(Resource.editPropertiesReadFailure,
                                propResult.ContentSourcePropDef.DisplayName, propResult.Info);
                        }

                        results.Add(new Result(fileVersion.File.Name, propResult.PropDef.DisplayName,
                            propResult.Success, propResult.OldValue, propResult.NewValue, message));
                    }
                }                
                else
                {
                    // Fallback row with an empty property label, no old or new value, and Info as
                    // the message.
                    results.Add(new Result(fileVersion.File.Name, string.Empty, propResult.Success,
                        null, null, propResult.Info));
                }
            }
            
            // PostSyncProperty decides the returned version and may append one more row to
            // results.
            return PostSyncProperty(syncOnly, results, fileVersion, updateFileProperties);
        }

        /// <summary>
        /// The revision block is refreshed only when syncOnly is true, every row in results
        /// succeeded, and the app setting UpdateRevBlockOnSyncProp is exactly "1"; a missing
        /// setting reads as null and skips it. In each skipped case UpdatedFileVersion is returned
        /// as is, even when null.
        /// </summary>
        private FileVersion PostSyncProperty(bool syncOnly, List<Result> results, FileVersion originalFileVersion, UpdateFileProperties updateRequest)
        {
            if (!syncOnly)
                return updateRequest.Result.UpdatedFileVersion;

            foreach (Result result in results)
            {
                if (!result.Success)
                    return updateRequest.Result.UpdatedFileVersion; //there is a failure in the syncing of data no need to update and revision block else lets go and update revision block 
            }

            string strUpdateRevBlockOnSyncProp = ConfigurationManager.AppSettings["UpdateRevBlockOnSyncProp"];

            if (strUpdateRevBlockOnSyncProp != "1")
                return updateRequest.Result.UpdatedFileVersion;

            // When the update produced no new version, the refresh works on the version passed in.
            FileVersion fileVersion = updateRequest.Result.UpdatedFileVersion == null ? originalFileVersion : updateRequest.Result.UpdatedFileVersion;

            try
            {

                ViewModel.UpdateRevisionBlock updateRevisionBlock = new ViewModel.UpdateRevisionBlock(fileVersion, false);
                updateRevisionBlock.MultiSiteSyncProvider = VaultUtils.CommandMultiSiteSyncProvider;

                updateRevisionBlock.RefreshRevisionBlock();

                // A success row is added only when both Restrictions and InnerRestrictions are
                // null or empty. Inner restrictions alone add no row at all, and a failure row
                // reports only the first restriction's reason.
                if (updateRevisionBlock.Restrictions == null || updateRevisionBlock.Restrictions.Count <= 0)
                {
                    if (updateRevisionBlock.InnerRestrictions == null || updateRevisionBlock.InnerRestrictions.Count <= 0)
                        results.Add(new Result(fileVersion.Name, string.Empty, true, null, null, Resource.IDS_UPDATERT_SYNCPROP_SUCCESS));
                }
                else
                    results.Add(new Result(fileVersion.Name, string.Empty, false, null, null, string.Format(Resource.IDS_UPDATERT_SYNCPROP_FAILED, updateRevisionBlock.Restrictions[0].Reason)));

                // The first version produced by the refresh becomes the returned entity.
                if (updateRevisionBlock.UpdatedFileversions != null && updateRevisionBlock.UpdatedFileversions.Count > 0)
                    fileVersion = updateRevisionBlock.UpdatedFileversions[0];
            }
            catch (Exception ex)
            {
                // Any exception becomes a failure row instead of propagating. The parsed message
                // is preferred, ex.Message is used when it is empty, and the version before the
                // refresh is returned.
                string strMessage = Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetMessage(ex);
                if (strMessage == string.Empty)
                    strMessage = ex.Message;

                results.Add(new Result(fileVersion.Name, string.Empty, false, null, null, string.Format(Resource.IDS_UPDATERT_SYNCPROP_FAILED, strMessage)));
            }
            return fileVersion;
        }     

        #endregion
    }
}
