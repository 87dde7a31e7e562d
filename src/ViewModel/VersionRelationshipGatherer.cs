/*
 * Supplies the two fetch hooks of FileRelationshipGatherer by running relationship requests on the
 * shared connection. Each constructor passes its arguments straight to the matching base
 * constructor.
 */
namespace Connectivity.Explorer.Document.ViewModel
{
    using System.Collections.Generic;
    using Connectivity.Application.VaultBase;
    using Connectivity.Common;
    using Connectivity.Request.Document.Request;
    using Connectivity.Request.Document.Request.File;
    using Connectivity.Request.Foundation.Shared;
    using Connectivity.Request.Runtime;    
    using Connectivity.Services.Document;      

    public sealed class VersionRelationshipGatherer : FileRelationshipGatherer, IRelationshipGatherer
    {
        /// <summary>
        /// Constructor for VersionRelationshipGatherer
        /// </summary>
        /// <param name="initialSelectedFiles">The initial set of files</param>
        public VersionRelationshipGatherer(List<FileVersion> initialSelectedFiles)
            : base(initialSelectedFiles)
        {
        }

        public VersionRelationshipGatherer(List<Folder> initialFolders, List<FileVersion> initialSelectedFiles, List<CustomEntity> initialCustomEntities)
            : base(initialFolders, initialSelectedFiles, initialCustomEntities) 
        {
        }

        public VersionRelationshipGatherer(List<Folder> initialFolders, List<FileVersion> initialSelectedFiles, List<CustomEntity> initialCustomEntities, IFileFilter filter)
            : base(initialFolders, initialSelectedFiles, initialCustomEntities, filter)
        {
        }

        /// <summary>
        /// Used when GetLatest is true. It builds a GetLatestFileRelationships request with the
        /// association types, recursion, related-document, hidden and released-biased values, runs
        /// it, and returns the result lists.
        /// </summary>
        protected override List<List<EntityRelationship>> GetLatestFileRelationships(
            List<FileVersion> initialSeletedFiles,
            FileAssociationTypeEnum parentAssociationType,
            bool parentRecurse,
            FileAssociationTypeEnum childAssociationType,
            bool childRecurse,
            bool includeRelatedDocuments,
            bool includeHidden,
            bool includeLinks,
            bool releasedBiased)
        {
            var getLatestFileRelationships = new GetLatestFileRelationships(
                ConnectionManager.Instance.Connection,
                initialSeletedFiles,
                parentAssociationType,
                parentRecurse,
                childAssociationType,
                childRecurse,
                includeRelatedDocuments,
                includeHidden,
                releasedBiased);

            // Execute runs before Result is read; the lists go back to LoadRelationships for
            // CategorizeRelationships.
            RequestRuntimeManager.Instance.RequestExecutor.Execute(getLatestFileRelationships);
            return getLatestFileRelationships.Result;            
        }

        /// <summary>
        /// Used when GetLatest is false. It runs a GetFileRelationships request for the given
        /// versions with the association, recursion, related-document and hidden values.
        /// </summary>
        protected override List<List<EntityRelationship>> GetCorrectFileRelationships(
            List<FileVersion> initialSeletedFiles, 
            FileAssociationTypeEnum parentAssociationType, 
            bool parentRecurse, 
            FileAssociationTypeEnum childAssociationType, 
            bool childRecurse, 
            bool includeRelatedDocuments, 
            bool includeHidden,
            bool includeLinks,
            bool releasedBiased)
        {
            var getFileRelationshipsReq = new GetFileRelationships(
                ConnectionManager.Instance.Connection,
                initialSeletedFiles,
                parentAssociationType,
                parentRecurse,
                childAssociationType,
                childRecurse,
                includeRelatedDocuments,
                includeHidden);

            // Execute runs before Result is read, and the result is returned unchanged to the base
            // class.
            RequestRuntimeManager.Instance.RequestExecutor.Execute(getFileRelationshipsReq);
            return getFileRelationshipsReq.Result;
        }
    }
}
