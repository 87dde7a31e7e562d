/*
 * Tracks the files and file versions chosen for a purge, asks the purge service for restrictions
 * on them, and runs the purge. The PurgeVersions flag picks one of two paths: by version ids, or
 * by file master ids with the keep-count, age and comment filters read from a static
 * SelectionCriterion shared by every instance. The flag should be set before versions are added,
 * because versions are only stored while it is true. UpdateFilePurgeRestrictions fills the
 * restriction list that AnyVersionsToPurge reads. DoPurgeOperation fills the status list and then
 * UpdateFilesList with the files the caller should refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.Services.Protocols;

using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.User;
using Connectivity.Proxies.Security;
using Connectivity.Proxies.Utils;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// This data model has been to allow multiple views of the same data.  The wizard is
	/// a good example.  It was first decided to create different dialogs with different
	/// navigation to support viewing and modification of the data, but that proved to be 
	/// overly restrictive and a monolithic wizard dialog was ultimately created to achieve
	/// this goal.
	/// </summary>
	public class PurgeWizardDataModel
	{
		#region constructor

		public PurgeWizardDataModel()
		{
		}

		#endregion

		#region methods

		/// <summary>
		/// Null or empty input is ignored. The owning file of each version is always added too, so
		/// the restriction and refresh steps, which work per file, still see it.
		/// </summary>
		public void AddFileVersionsToSelectionSet( FileVersion[] fileVersionsList )
		{
		    if ((fileVersionsList == null) || (fileVersionsList.Length == 0))
            {
                return;
            }

		    // Versions are kept only in version mode; in file mode just their files are added.
		    if (PurgeVersions)
            {
                m_selectedFileVersions.AddRange( fileVersionsList );
            }

		    // Make sure the files are also added since they keep track of the purge 
            // restriction information
            File[] filesList = new File[fileVersionsList.Length];
            for (int index = 0; index < fileVersionsList.Length; index++)
            {
                filesList[index] = fileVersionsList[index].File;
            }

            AddFilesToSelectionSet(filesList);
		}

		/// <summary>
		/// Adds each file once, using ArrayList.IndexOf equality, and keeps the existing order.
		/// </summary>
		public void AddFilesToSelectionSet( File[] files )
		{
			foreach( File fileoid in files )
			{
				// add the file only if it is not already added
				if( m_selectedFiles.IndexOf( fileoid ) == - 1 )
				{
                    // A file with no path gets one built from the first parent folder the server
                    // returns. If no parents come back, the path stays null.
                    if (fileoid.FilePath == null)
                    {
                        Folder[] fileParents = Files.GetParentFolders(fileoid);
                        if (fileParents != null)
                        {
                            fileoid.FilePath = new FilePath(fileoid, fileParents[0]);
                        }
                    }
					m_selectedFiles.Add( fileoid );
				}				
			}
		}

		/// <summary>
		/// ArrayList.Remove does nothing for a file that is not in the set.
		/// </summary>
		public void RemoveFilesFromSelectionSet( File[] files )
		{
			foreach( File fileoid in files )
			{
				m_selectedFiles.Remove( fileoid );				
			}
		}

		/// <summary>
		/// Linear search by master id that returns the first match, or null when none matches.
		/// </summary>
		public Connectivity.Services.Document.File FindFileInSelectionSet( long fileMasterId )
		{
			foreach( Connectivity.Services.Document.File fileoid in this.m_selectedFiles )
			{
				if( fileoid.MasterId == fileMasterId )
				{
					return fileoid;
				}
			}
			return null;
		}

        /// <summary>
        /// Replaces the restriction list using the current mode and selection. On an empty
        /// selection it returns early and leaves the previous list unchanged.
        /// </summary>
        public void UpdateFilePurgeRestrictions()
        {
            if (m_bPurgeVersions)
            {
                long[] versionIds = GetVersionIds();
                if ( versionIds == null )
                {
                    return;
                }

                try
                {
                    m_purgeRestrictionList = PurgeServer.GetFilePurgeRestrictionsByIterationIds(versionIds);
                }
                catch ( Exception e )
                {
                    // Service errors are shown to the user and not rethrown. The null list then
                    // makes AnyVersionsToPurge report true when files are selected.
                    CommonMessageBox.Show( e );
                    m_purgeRestrictionList = null;
                }
                
            }
            else
            {
                long[] masterIds;
                int   keepCount;
                int   minAge;
                string exclude;
                // File mode sends the same keep, age and comment filters that the purge itself
                // uses, so the restrictions match what DoFilesPurge would do.
                CollectPurgeParms( out masterIds, out keepCount, out minAge, out exclude );
                if ( masterIds == null )
                {
                    return;
                }
            
                try
                {
                    m_purgeRestrictionList = PurgeServer.GetFilePurgeRestrictionsByMasterIds(masterIds, keepCount, minAge, exclude);
                }
                catch ( Exception e )
                {
                    CommonMessageBox.Show( e );
                    m_purgeRestrictionList = null;
                }
            }
        }

        /// <summary>
        /// Returns false only when every selected file has a restriction with code 7. For example,
        /// with 3 files and two such matches it returns true. An empty selection returns false,
        /// because 0 equals 0.
        /// </summary>
        public bool AnyVersionsToPurge()
        {
            int versionsAllowed = 0;

            foreach( File fileoid in m_selectedFiles )
            {
                long fileMasterId = fileoid.MasterId;
                // With no restriction list the count stays 0, so any non-empty selection reports
                // true.
                if (m_purgeRestrictionList == null)
                {
                    break;
                }
                foreach (PurgeRestriction purgeRestriction in m_purgeRestrictionList)
                {
					if (purgeRestriction.FileMasterId == fileMasterId && (int)purgeRestriction.Code == 7)
                    {
						versionsAllowed++;
						// One matching restriction is enough for a file, which keeps the count
						// from exceeding the number of files.
						break;
                    }
                }
            }

            if (versionsAllowed == m_selectedFiles.Count)
            {
                return false;
            }

            return true;
        }

		/// <summary>
		/// Master ids come back null when no files are selected, and callers treat that as nothing
		/// to do. When a toggle is off its default is used: keep 1, age 0, no comment exclusion.
		/// For example, VersionsExceptLatestToggle on with VersionsExceptLatest 3 gives keepCount
		/// 3.
		/// </summary>
		private void CollectPurgeParms( out long[] masterIds, out int keepCount,
            out int minAge, out string exclude )
        {
            masterIds = null;
            keepCount = 1;
            minAge = 0;
            exclude = string.Empty;

			if (m_selectedFiles.Count == 0) return;

			masterIds = new long[m_selectedFiles.Count];
			for( int index = 0; index < m_selectedFiles.Count; index++ )
			{
                // The cast relies on AddFilesToSelectionSet being the only way items get into this
                // list.
                Connectivity.Services.Document.File fileoid = m_selectedFiles[index] as Connectivity.Services.Document.File;
				masterIds[index] = fileoid.MasterId;
			}

            if ( this.VersionsExceptLatestToggle )
            {
                keepCount = this.VersionsExceptLatest;
            }
            if ( this.VersionsOlderThanDaysToggle )
            {
                minAge = this.VersionsOlderThanDays;
            }
            if ( this.ExcludeCommentsLikeToggle )
            {
                exclude = this.ExcludeCommentsLike;
            } 
        }

		/// <summary>
		/// Purges whole files by master id with the collected filters. With no selection it returns
		/// without touching the status list.
		/// </summary>
		private void DoFilesPurge()
        {
            long[] masterIds;
            int keepCount;
            int minAge;
            string exclude;
            CollectPurgeParms( out masterIds, out keepCount, out minAge , out exclude );
            if ( masterIds == null )
            {
                return;
            }

			try
			{
                // The Unconditional service calls are used only when the user chose to ignore
                // restrictions.
                if (this.IgnorePurgeRestrictions)
                {
                    m_purgeStatusList = PurgeServer.PurgeFilesByMasterIdsUnconditional(masterIds, keepCount, minAge, exclude);
                }
                else
                {
                    m_purgeStatusList = PurgeServer.PurgeFilesByMasterIds(masterIds, keepCount, minAge, exclude);
                }
			}
			catch( Exception e )
			{
				// The status list is cleared before the exception is passed up, so
				// DoPurgeOperation skips UpdateView and callers do not read stale results.
				m_purgeStatusList = null;
				throw e;
			}
		}

		/// <summary>
		/// Returns null instead of an empty array for an empty version set. Both purge and
		/// restriction callers check for that.
		/// </summary>
		private long[] GetVersionIds()
		{
			if( m_selectedFileVersions.Count == 0 )
			{
				return null;
			}

			long[] fileVersionIds = new long[ m_selectedFileVersions.Count ];
			for( int index = 0; index < m_selectedFileVersions.Count; index++ )
			{
				FileVersion fileVersion = m_selectedFileVersions[ index ] as FileVersion;
				fileVersionIds[ index ] = fileVersion.VersionId;
			}

            return fileVersionIds;
		}

		/// <summary>
		/// Purges exactly the selected versions by id. The keep, age and comment filters do not
		/// apply on this path.
		/// </summary>
		private void DoFileVersionsPurge()
		{
            long[] fileVersionIds = GetVersionIds();
            if ( fileVersionIds == null )
            {
                return;
            }

			try
			{
                if (this.IgnorePurgeRestrictions)
                {
                    m_purgeStatusList = PurgeServer.PurgeFilesByIterationIdsUnconditional(fileVersionIds);
                }
                else
                {
                    m_purgeStatusList = PurgeServer.PurgeFilesByIterationIds(fileVersionIds);
                }
			}
			catch( Exception e )
			{
				m_purgeStatusList = null;
				throw e;
			}
		}

        //Perform the purge operation
		public void DoPurgeOperation()
		{
            // The same flag decides how items were stored when they were added, so it must not
            // change between selecting and purging.
            if (m_bPurgeVersions)
            {
                DoFileVersionsPurge();
            }
            else
            {
                DoFilesPurge();
            }

            // UpdateView runs only when the purge did not throw.
            UpdateView();
		}
        
		/// <summary>
		/// In version mode the files still exist after the purge, so their latest state is fetched
		/// again by master id. In file mode the selection list itself is handed over as the list to
		/// refresh.
		/// </summary>
		private void UpdateView()
		{
            if ( m_bPurgeVersions )
            {
				long[] masterIds = new long[m_selectedFiles.Count];
				int index = 0;
				foreach( File file in m_selectedFiles )
				{
					masterIds[index++] = file.MasterId;
				}
				m_updateFilesList = Files.GetLatestFilesByMasterIds(masterIds);
            }
            else
            {
                // This shares the same ArrayList object, so later changes to the selection also
                // show up in UpdateFilesList.
                m_updateFilesList = this.m_selectedFiles;
            }
		}

		/// <summary>
		/// Probes the server with a single version id: the first selected file's current version,
		/// or else the first selected version. When both sets are empty, the array's default
		/// element is sent.
		/// </summary>
		public bool HasPurgePermissions()
		{
            bool isPermitted = true;
			long[] filesIds = new long[1];

			if( m_selectedFiles.Count > 0 )
			{
				Connectivity.Services.Document.File fileoid = m_selectedFiles[ 0 ] as Connectivity.Services.Document.File;
				filesIds[ 0 ] = fileoid.FileVersion.VersionId;
			}
			else if( m_selectedFileVersions.Count > 0 )
			{
				FileVersion fileVersion = m_selectedFileVersions[ 0 ] as FileVersion;
				filesIds[ 0 ] = fileVersion.VersionId;
			}            

            try
            {
				m_purgeRestrictionList = PurgeServer.GetFilePurgeRestrictionsByIterationIds(filesIds);
            }
            catch ( SoapException se )
            {                
                String errorCode = Connectivity.Common.Utilities.GetExceptionErrorCode(se);				
				// Only SOAP error code 303 denies permission and shows the error. Any other SOAP
				// error leaves the result true, and exceptions that are not SOAP exceptions are
				// not caught here.
				if (errorCode == "303")
				{					
					isPermitted = false;
                    CommonMessageBox.Show(se);
				}        
            }
			// The probe's restrictions are discarded whatever the outcome, so
			// UpdateFilePurgeRestrictions must run again before AnyVersionsToPurge is used.
			m_purgeRestrictionList = null;

            return isPermitted;
		}

		#endregion

        #region properties

        /// <summary>
        /// These six properties read and write the static SelectionCriterion, so a value set
        /// through one model is seen by every other instance.
        /// </summary>
        public int VersionsExceptLatest
        {
            get { return SelectionCriterion.VersionsExceptLatestValue; }
            set { SelectionCriterion.VersionsExceptLatestValue = value; }
        }

        public bool VersionsExceptLatestToggle
        {
            get { return SelectionCriterion.VersionsExceptLatestToggle; }
            set { SelectionCriterion.VersionsExceptLatestToggle = value; }
        }

        public int VersionsOlderThanDays
        {
            get { return SelectionCriterion.VersionsOlderThanValue; }
            set { SelectionCriterion.VersionsOlderThanValue = value; }
        }

        public bool VersionsOlderThanDaysToggle
        {
            get { return SelectionCriterion.VersionsOlderThanToggle; }
            set { SelectionCriterion.VersionsOlderThanToggle = value; }
        }

        public string ExcludeCommentsLike
        {
            get { return SelectionCriterion.VersionsWithCommentLikeValue; }
            set { SelectionCriterion.VersionsWithCommentLikeValue = value; }
        }

        public bool ExcludeCommentsLikeToggle
        {
            get { return SelectionCriterion.VersionsWithCommentLikeToggle; }
            set { SelectionCriterion.VersionsWithCommentLikeToggle = value; }
        }

        /// <summary>
        /// Set this before adding versions; AddFileVersionsToSelectionSet stores versions only
        /// while it is true.
        /// </summary>
        public bool PurgeVersions
        {
            get { return m_bPurgeVersions; }
            set { m_bPurgeVersions = value; }
        }

		/// <summary>
		/// Returns the live internal list, not a copy.
		/// </summary>
		public ICollection SelectedFiles
		{
			get { return m_selectedFiles; }
		}

		internal ICollection<Connectivity.Services.Document.Purge.Restriction> PurgeRestrictions
		{
			get { return m_purgeRestrictionList; }
		}

		internal ICollection<Connectivity.Services.Document.Purge.Status> PurgeStatusCollection
		{
			get { return m_purgeStatusList; }
		}

		public bool IgnorePurgeRestrictions
		{
			get { return m_ignorePurgeRestrictions; }
			set { m_ignorePurgeRestrictions = value; }
		}
                
		/// <summary>
		/// Stays null until DoPurgeOperation completes, unless a caller sets it.
		/// </summary>
		public ArrayList UpdateFilesList
        {
            get { return m_updateFilesList; }
            set { m_updateFilesList = value; }
        }
        
        #endregion

        #region variables

		/// <summary>
		/// Holds File objects in insertion order, without duplicates.
		/// </summary>
		private ArrayList m_selectedFiles = new ArrayList( 100 );
		/// <summary>
		/// Holds FileVersion objects, filled only in version mode.
		/// </summary>
		private ArrayList m_selectedFileVersions = new ArrayList( 40 );
		private ICollection<Connectivity.Services.Document.Purge.Restriction> m_purgeRestrictionList;
		private ICollection<Connectivity.Services.Document.Purge.Status> m_purgeStatusList;
		private ArrayList m_updateFilesList;
		private bool m_ignorePurgeRestrictions;

        private bool m_bPurgeVersions;
        // The purge options, kept in the preferences by the view model's selection criterion.
        private static readonly ViewModel.SelectionCriterion SelectionCriterion = new ViewModel.SelectionCriterion();
        private int  m_versionsExceptLatest = SelectionCriterion.VersionsExceptLatestValue;
        private bool m_versionsExceptLatestToggle = SelectionCriterion.VersionsExceptLatestToggle;
        private int  m_versionsOlderThanDays = SelectionCriterion.VersionsOlderThanValue;
        private bool m_versionsOlderThanDaysToggle = SelectionCriterion.VersionsOlderThanToggle;
        private string m_excludeCommentsLike = SelectionCriterion.VersionsWithCommentLikeValue;
        private bool   m_excludeCommentsLikeToggle = SelectionCriterion.VersionsWithCommentLikeToggle;
        #endregion
    }
}
