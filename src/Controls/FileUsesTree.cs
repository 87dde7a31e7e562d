/*
 * Tree of a file version's child dependencies, with manually added ones grouped under a single
 * attachment header. Each LoadEntity variant stores a closure that captures the revision, latest
 * and release options plus the folder view data. The base EntityTree reaches that closure through
 * GetDirectChildrenInfoFunc to fetch each node's children. Stats are reset to zero on every load
 * and recomputed when node expansion completes, and StatsChanged is raised each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Services.Document;
using Connectivity.Explorer.Foundation.Controls;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document.Controls
{
    public sealed class FileUsesTree : EntityTree
    {
        private GetDirectChildrenInfoDelegate m_getDirectChildrenInfoFunc;
        /// <summary>
        /// Raised after every SetStats call, both on load and after each expansion; handlers read
        /// DirectChildrenCount and TotalChildrenCount.
        /// </summary>
        public event EventHandler StatsChanged;
        public FileUsesTree( string contextName ) : base( contextName )
        {
            DirectChildrenCount = 0;
            TotalChildrenCount = 0;
            this.ExpandNodesCompleted += FileUsesTree_ExpandNodesCompleted;
        }

        public int DirectChildrenCount { get; private set; }
        public int TotalChildrenCount { get; private set; }

        public void LoadEntity_NonRevisionBased( FileVersion fileVersion, PropertyProvider provider, FolderViewData folderViewData, bool getLatest )
        {
            this.LoadEntity_( fileVersion, provider, folderViewData, false, getLatest, false );
        }

        public void LoadEntity_RevisionBased( FileVersion fileVersion, PropertyProvider provider, FolderViewData folderViewData, bool getLatest, bool releaseBiased )
        {
            this.LoadEntity_( fileVersion, provider, folderViewData, true, getLatest, releaseBiased );
        }

        private void LoadEntity_( FileVersion fileVersion, PropertyProvider provider, FolderViewData folderViewData, bool revisionBased, bool getLatest, bool releaseBiased )
        {
            base.LoadEntity( fileVersion, provider );
            // The closure captures this load's options, so later expansions keep using them until
            // the next load replaces it.
            m_getDirectChildrenInfoFunc = e => GetDirectChildren( e, revisionBased, getLatest, releaseBiased, folderViewData );
            SetStats( 0, 0 );
        }

        protected override GetDirectChildrenInfoDelegate GetDirectChildrenInfoFunc()
        {
            return m_getDirectChildrenInfoFunc;
        }

        private static IChildrenInfo GetDirectChildren( IEntity entity, bool revisionBased, bool getLatest, bool releaseBiased, FolderViewData folderViewData )
        {
            FileVersion fileVersion = (FileVersion)entity;
            List<FileVersion.Dependency> dependencies = folderViewData.GetChildDependencies( fileVersion, getLatest, releaseBiased );
            // Splits on IsManulAdd: true entries become attachments under one header and false
            // entries become plain child nodes. For example, three dependencies with one true give
            // one header holding one attachment, plus two file nodes.
            var lookup = dependencies.ToLookup( d => d.IsManulAdd );
            List<FileVersion> attachments = lookup[true].Select( d => d.Child ).ToList();
            List<FileVersion> files = lookup[false].Select( d => d.Child ).ToList();
            // No header is made without attachments, so such nodes show only their files.
            Header header = ( attachments.Count == 0 ) ? null : CreateAttachmentHeader( attachments );

            IEnumerable<IHeader> headers = header == null ? Enumerable.Empty<IHeader>() : new Header[] { header };
            return new ChildrenInfo( headers, files );
        }


        private static Header CreateAttachmentHeader( IEnumerable<IEntity> entities )
        {
            return new Header( Resource.manualAttachments, FrameworkImages.GetImageInfo( FrameworkImages.ImageIds16.AttachmentIcon ), entities );
        }

        private void computeStats()
        {
            // The stats come from the two counts returned by countDirectChildrenOfRoot and
            // countDescendantsOfRoot.
            SetStats( countDirectChildrenOfRoot(), countDescendantsOfRoot() );
        }

        /// <summary>
        /// Both counts are replaced before StatsChanged fires, so handlers see a matching pair.
        /// </summary>
        private void SetStats( int directParents, int totalParents )
        {
            DirectChildrenCount = directParents;
            TotalChildrenCount = totalParents;
            fireStatsChanged();
        }

        private void FileUsesTree_ExpandNodesCompleted( object sender, EventArgs e )
        {
            computeStats();
        }

        private void fireStatsChanged()
        {
            EventHandler changed = this.StatsChanged;
            if ( changed != null )
            {
                changed( this, EventArgs.Empty );
            }
        }
    }
}
