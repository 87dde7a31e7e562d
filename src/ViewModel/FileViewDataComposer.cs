/*
 * Turns the files and relationships collected by one relationship gatherer into data for three
 * views: a folder tree, a flat list and a design tree of relationships. Each method builds a
 * request from the gatherer's current results, runs it through the shared request executor and
 * returns the request's Result. Whatever the gatherer holds at the moment of the call is what gets
 * composed.
 */
using System.Collections.Generic;

using System.Linq;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Request.File;
using Connectivity.Services.Document;
using Connectivity.Common;
using Connectivity.Request.Document.Request.Folder;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class FileViewDataComposer
    {
        public FileViewDataComposer(IEntityRelationshipGatherer gatherer)
        {
            m_gatherer = gatherer;
        }

        public VaultHierarchyTreeNode GetFolderViewData()
        {
            var files = m_gatherer.AllGatheredFiles.Values;
            var request = new GetFolderViewData(files);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public List<VaultHierarchyTreeNode> GetListViewData()
        {
            var files = m_gatherer.AllGatheredFiles.Values;
            var request = new GetListViewData(files);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

            return request.Result;
        }

        public List<FileRelationshipTreeNode> GetDesignViewData()
        {
            // Selected entities come first, and pregathered ones are appended only if Contains
            // does not already find them. For example, selected {A, B} and pregathered {B, C} give
            // {A, B, C}. The list constructor requires a non-null selected sequence.
            List<IEntity> mainInstances = new List<IEntity>(m_gatherer.InitialSelectedEntities);

            // A null pregathered sequence is treated as empty.
            if (m_gatherer.InitialPregatheredEntities != null)
            {
                foreach (IEntity entity in m_gatherer.InitialPregatheredEntities)
                {
                    if (!mainInstances.Contains(entity))
                        mainInstances.Add(entity);
                }
            }

            // Each boolean is one bit of the gatherer's RelationshipOptions flags, and it is true
            // when that bit is set.
            var request = new GetDesignViewData(
                m_gatherer.HasRelationshipInfo,
                (m_gatherer.RelationshipOptions & RelationshipOptions.IncludeRelatedDocs) != 0,
                (m_gatherer.RelationshipOptions & RelationshipOptions.IncludeParents) != 0,
                (m_gatherer.RelationshipOptions & RelationshipOptions.RecurseParents) != 0,
                (m_gatherer.RelationshipOptions & RelationshipOptions.IncludeDependents) != 0,
                (m_gatherer.RelationshipOptions & RelationshipOptions.IncludeAttachments) != 0,
                mainInstances,
                m_gatherer.AllGatheredRelationships,
                m_gatherer.AllChildRelationships,
                m_gatherer.AllParentRelationships);

            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

            return request.Result;
        }

        private IEntityRelationshipGatherer m_gatherer;
    }
}
