/*
 * PurgeServer is a static pass-through: each method hands its arguments unchanged to the document
 * service's purge services, read from Folders.DocumentService on every call, and returns the
 * result as is. Purges target either file masters, with a count to keep, a minimum age and a
 * comment, or specific iterations, and the Unconditional variants take the same arguments as their
 * plain forms.
 */
using System.Collections;
using System.Collections.Generic;
using Connectivity.Services.Document;
using Connectivity.Services.Document.Purge;

namespace Connectivity.Explorer.Document
{
	public class PurgeServer
	{	
		private static Connectivity.Services.Document.PurgeServer<PurgeRestriction> PurgeServices
		{
			get { return Folders.DocumentService.PurgeServices; }
		}

		/// <summary>
		/// Takes an exclude string where the master purge calls take a comment; every value passes
		/// through untouched.
		/// </summary>
		public static PurgeRestriction[] GetFilePurgeRestrictionsByMasterIds(long[] fileMasterIds, int keepCount, int minAge, string exclude)
		{
			return PurgeServices.GetFilePurgeRestrictionsByMasterIds(fileMasterIds, keepCount, minAge, exclude);			
		}

		public static PurgeRestriction[] GetFilePurgeRestrictionsByIterationIds(long[] fileVersionIds)
		{
			return PurgeServices.GetFilePurgeRestrictionsByIterationIds(fileVersionIds);
		}

		public static ICollection<Connectivity.Services.Document.Purge.Status> PurgeFilesByMasterIds(long[] fileMasterIds, int keepCount, int minAge, string comment)
		{
			return PurgeServices.PurgeFilesByMasterIds(fileMasterIds, keepCount, minAge, comment);
		}

		public static ICollection<Connectivity.Services.Document.Purge.Status> PurgeFilesByIterationIds(long[] fileVersionIds)
		{
			return PurgeServices.PurgeFilesByIterationIds(fileVersionIds);
		}


		public static ICollection<Connectivity.Services.Document.Purge.Status> PurgeFilesByMasterIdsUnconditional(long[] fileMasterIds, int keepCount, int minAge, string comment)
		{
			return PurgeServices.PurgeFilesByMasterIdsUnconditional(fileMasterIds, keepCount, minAge, comment);			
		}

		public static ICollection<Connectivity.Services.Document.Purge.Status> PurgeFilesByIterationIdsUnconditional(long[] fileVersionIds)
		{
			return PurgeServices.PurgeFilesByIterationIdsUnconditional(fileVersionIds);
		}

	}
}
