/*
 * Supplies file and file-version properties to the explorer grids: it picks the grid state type
 * for a context, fetches stored property values from the document service or from the folder
 * view's data, and computes derived values such as vault status codes, file type codes, split date
 * and time values and attachment markers. A retrieval first turns the requested objects into a
 * dictionary keyed by version id and refreshes a master-id-to-latest-version cache. It then
 * gathers every property id it needs for one stored-values query, stores those values per object,
 * and finally calculates local values, several of which read the values just stored. The
 * background-worker entry point splits the requested definitions into groups and runs each group
 * as its own pass with progress reports, and vault status tooltips come from a code table built in
 * the constructor.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using Connectivity.Explorer.Framework;
using Connectivity.Common;
using Connectivity.Application.VaultBase;
using Connectivity.Services.Document;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using static Connectivity.Explorer.Framework.PropertyProvider;
using System.ComponentModel;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Serves as both its own definition provider and value provider, as Init sets up; when built
	/// with folder view data, lookups of latest versions, properties, checksums and working-folder
	/// matches go through that object instead of direct service calls.
	/// </summary>
	public class FileObjectTypePropertyProvider : SharedFileAndVersionPropertyProvider,  IPropertyDefinitionProvider, IPropertyValueProvider
	{
		/// <summary>
		/// Pairs a resource tooltip text with the status icon for one two-letter vault status code;
		/// the text may hold format placeholders that GetDataTip fills in.
		/// </summary>
		internal class ChecksumMetaData
		{
			public string DataTip;
			public System.Drawing.Image ChecksumImage;

			public ChecksumMetaData(string dataTip, System.Drawing.Image image)
			{
				DataTip = dataTip;
				ChecksumImage = image;
			}
		}

		/// <summary>
		/// Class Variables
		/// </summary>
		Hashtable t_hashChecksumCodes = new Hashtable();
		System.Random random = new System.Random(System.DateTime.Now.Millisecond);

        /// <summary>
        /// Static and shared by every instance: maps a public property key to the internal key
        /// whose stored value it copies. HashRemappedProperties fills it on first use, and nothing
        /// clears it.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, string> m_hashRemappedProperties = new System.Collections.Generic.Dictionary<string, string>();
		/// <summary>
		/// Cache from master id to latest FileVersion. PreProcessPropertyRetrieval clears it when
		/// each retrieval starts and, outside a folder view, fills it in one batch;
		/// GetExplorerObjectProperties and GetDataTip add missing entries after fetching a latest
		/// version, checking Contains first so Hashtable.Add does not throw on a duplicate key.
		/// </summary>
		Hashtable m_masterIdToLatestVersion = new Hashtable();

		#region Contructors
		public FileObjectTypePropertyProvider(string name)
		{
			Init(name, null);
		}

		/// <summary>
		/// With non-null folder view data, latest versions, properties and working-folder checks
		/// are resolved through it; the single-argument constructor passes null instead.
		/// </summary>
		public FileObjectTypePropertyProvider(string name, FolderViewData folderViewData)
		{
			Init(name, folderViewData);
		}

		/// <summary>
		/// Shared by both constructors. Besides naming the provider and wiring it as its own
		/// definition and value provider, it fills t_hashChecksumCodes with one entry per vault
		/// status code.
		/// </summary>
		private void Init(string name, FolderViewData folderViewData)
		{
			this.Name = name;

			this.DefinitionProvider = this;
			this.ValueProvider = this;

			this.m_folderViewData = folderViewData;

			// Builds 24 codes from four first letters (M checked out by the logged-in user, O
			// checked out by another, N not checked out, L locked) and six second letters (C
			// latest, N newer, O older, X missing, F no working folder, L long name), matching the
			// codes the vault status calculation emits. X, F and L share the missing icon; only
			// the icon size depends on the setting.
			if (UseLargeStatusIcons.Setting)
			{
				t_hashChecksumCodes.Add("MC", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouLatest"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckOutCurrentBigger)));
				t_hashChecksumCodes.Add("MN", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouNewer"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckOutNewBigger)));
				t_hashChecksumCodes.Add("MO", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouOlder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckOutOldBigger)));
				t_hashChecksumCodes.Add("MX", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouMissing"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckOutMissingBigger)));
				t_hashChecksumCodes.Add("MF", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouNoWorkingFolder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckOutMissingBigger)));
                t_hashChecksumCodes.Add("ML", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouLongFileName"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckOutMissingBigger)));

				t_hashChecksumCodes.Add("OC", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherLatest"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckedOutCurrentBigger)));
				t_hashChecksumCodes.Add("ON", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherNewer"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckedOutNewBigger)));
				t_hashChecksumCodes.Add("OO", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherOlder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckedOutOldBigger)));
				t_hashChecksumCodes.Add("OX", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherMissing"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckedOutMissingBigger)));
				t_hashChecksumCodes.Add("OF", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherNoWorkingFolder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckedOutMissingBigger)));
                t_hashChecksumCodes.Add("OL", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherLongFileName"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckedOutMissingBigger)));

				t_hashChecksumCodes.Add("NC", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutLatest"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutCurrentBigger)));
				t_hashChecksumCodes.Add("NN", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutNewer"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutNewBigger)));
				t_hashChecksumCodes.Add("NO", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutOlder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutOldBigger)));
				t_hashChecksumCodes.Add("NX", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutMissing"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissingBigger)));
				t_hashChecksumCodes.Add("NF", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutNoWorkingFolder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissingBigger)));
                t_hashChecksumCodes.Add("NL", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutLongFileName"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissingBigger)));

				t_hashChecksumCodes.Add("LC", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedLatest"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedCurrentBigger)));
				t_hashChecksumCodes.Add("LN", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedNewer"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedNewBigger)));
				t_hashChecksumCodes.Add("LO", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedOlder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedOldBigger)));
				t_hashChecksumCodes.Add("LX", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedMissing"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedMissingBigger)));
				t_hashChecksumCodes.Add("LF", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedNoWorkingFolder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedMissingBigger)));
                t_hashChecksumCodes.Add("LL", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedLongFileName"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedMissingBigger)));
				// Returns early so the small-icon entries below are not added; adding the same
				// keys a second time would make Hashtable.Add throw.
				return;
			}
			t_hashChecksumCodes.Add("MC", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouLatest"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckOutCurrent)));
			t_hashChecksumCodes.Add("MN", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouNewer"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckOutNew)));
			t_hashChecksumCodes.Add("MO", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouOlder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckOutOld)));
			t_hashChecksumCodes.Add("MX", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouMissing"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckedOutMissing)));
			t_hashChecksumCodes.Add("MF", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouNoWorkingFolder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckedOutMissing)));
            t_hashChecksumCodes.Add("ML", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutYouLongFileName"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusMyCheckedOutMissing)));
			
			t_hashChecksumCodes.Add("OC", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherLatest"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckOutCurrent)));
			t_hashChecksumCodes.Add("ON", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherNewer"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckOutNew)));
			t_hashChecksumCodes.Add("OO", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherOlder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckOutOld)));
			t_hashChecksumCodes.Add("OX", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherMissing"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckedOutMissing)));
			t_hashChecksumCodes.Add("OF", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherNoWorkingFolder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckedOutMissing)));
            t_hashChecksumCodes.Add("OL", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusCheckedOutOtherLongFileName"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusCheckedOutMissing)));
			
			t_hashChecksumCodes.Add("NC", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutLatest"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutCurrent)));
			t_hashChecksumCodes.Add("NN", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutNewer"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutNew)));
			t_hashChecksumCodes.Add("NO", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutOlder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutOld)));
			t_hashChecksumCodes.Add("NX", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutMissing"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissing)));
			t_hashChecksumCodes.Add("NF", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutNoWorkingFolder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissing)));
            t_hashChecksumCodes.Add("NL", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutLongFileName"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissing)));
			
			t_hashChecksumCodes.Add("LC", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedLatest"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedCurrent)));
			t_hashChecksumCodes.Add("LN", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedNewer"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedNew)));
			t_hashChecksumCodes.Add("LO", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedOlder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedOld)));
			t_hashChecksumCodes.Add("LX", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedMissing"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedMissing)));
			t_hashChecksumCodes.Add("LF", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedNoWorkingFolder"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedMissing)));
            t_hashChecksumCodes.Add("LL", new ChecksumMetaData(Utilities.ResourceUtil.GetString("fileStatusLockedLongFileName"), DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusLockedMissing)));

		}

		//When the BaseExplorerForm asks for a grid state entity to save and to 
		//retrieve, this method will figure out what Entity to return based on the given context.
		public virtual Type GetPersistentGridStateType(string context)
		{
			//default to FolderViewGridState
			Type t = typeof(FolderViewGridState);
			// Any context other than "AdvancedSearch", including "Files Grid" and null, keeps the
			// FolderViewGridState default.
			switch (context)
			{
				case "Files Grid":
					break;
				case "AdvancedSearch":
					t = typeof(AdvancedFileSearchGridState);
					break;
			}
			return t;
		}
        #endregion

		/// <summary>
		/// Returns the static public-to-internal key map, filling it on the first call. For each
		/// entry the internal property's id joins the stored-values query, and the default case of
		/// the local calculation copies the value stored under the internal key into the public
		/// key.
		/// </summary>
		private Dictionary<string, string> HashRemappedProperties
		{
			get
			{
				// The count is tested before the lock is taken, and the fill assigns through the
				// indexer, so a second fill rewrites the same five entries instead of throwing as
				// Add would on a duplicate.
				if (m_hashRemappedProperties.Count <= 0)
				{
					Monitor.Enter(m_hashRemappedProperties);
					try
					{
						m_hashRemappedProperties["FileName!629B48CA-AD53-45f5-83FD-0B02574DAB20!string"] = "0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar";
						m_hashRemappedProperties["CheckInDate!A4FEACBE-68E6-4d7e-BAF5-7CFB4C0BFF63!datetime"] = "1!84f067ca-dcfb-4864-b2bd-7a5671bf553a!datetime";
						m_hashRemappedProperties["Comment!7EB3A061-3D76-419e-8F7E-F124D705A28B!string"] = "1!6da2a644-4bdd-411b-aeb5-972e2ca1504c!nvarchar";
						m_hashRemappedProperties["UserName!286334D3-C8FA-4eeb-A485-238D2FABECE4!string"] = "0!4f7c80a7-9a91-4be9-bddb-23bb47183ad0!nvarchar";
						m_hashRemappedProperties["Version!FF999420-65F2-4d1b-A069-583A933EA49B!string"] = "0!6da2a644-4bdd-411b-aeb5-972e2ca1504c!int";
                        
					}
					finally
					{
						Monitor.Exit(m_hashRemappedProperties);
					}
				}
				return m_hashRemappedProperties;
			}
		}

		#region IPropertyValueProvider methods

		/// <summary>
		/// Background entry point. Definitions are split into five groups, and each non-empty group
		/// becomes a pass whose results go out through worker.ReportProgress as
		/// PropertyRetrievalIncrementalResults, in the order table, iProc, sql, image and vault
		/// status. Cancellation is checked between passes and, in the vault status pass, before
		/// each object.
		/// </summary>
		public void GetPropertyValues(BackgroundWorker worker, PropertyRetrievalArguments args)
		{
			// With no objects nothing is fetched and no progress is reported.
			if (0 == args.RetrievalObjects.Length)
				return;

			// Built once and reused by every pass below; this call also resets and refills the
			// latest-version cache.
			Dictionary<long, IExplorerObject> safeRetrievalObjects = this.PreProcessPropertyRetrieval(args.RetrievalObjects);

			PropertyDefinitions tableDefinitions = new PropertyDefinitions();
			PropertyDefinitions sqlDefinitions = new PropertyDefinitions();
			PropertyDefinitions iProcDefinitions = new PropertyDefinitions();
			PropertyDefinitions vaultStatusDefinitions = new PropertyDefinitions();
			PropertyDefinitions imageDefinitions = new PropertyDefinitions();

			// A definition joins the first group it matches: the file name and file type keys,
			// then image data types, then the onsite key, then vault status, and otherwise iProc.
			foreach (PropertyDefinition propDef in args.Definitions)
			{
				if (String.Compare(propDef.Key, "0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar") == 0 || 		//FILE_NAME
					String.Compare(propDef.Key, "FileType!e28f7c85-91c3-4646-8f3f-08872ac58004!string") == 0)	//FILE_TYPE
				{
					tableDefinitions.Add(propDef);
					continue;
				}
				else if (String.Compare(propDef.DataType, "image", true) == 0)
				{
					imageDefinitions.Add(propDef);
					continue;
				}
				else if (String.Compare(propDef.Key, "3!84f067ca-dcfb-4864-b2bd-7a5671bf553a!bit") == 0)		//ONSITE
				{								//Does doc server support checkout elsewhere (ie can we do a remote resolve)
					// The onsite definition joins the sql group only when this proxy is discovered
					// on the connection; otherwise the if chain ends without adding it to any
					// group, so this method retrieves no value for it.
					if (VaultExplorerAppBase.Instance.VaultManager.Connection.IsProxyDiscovered("Connectivity.Proxies.Item",
																								"Connectivity.Proxies.Item.ItemServiceMethods"))
					{
						sqlDefinitions.Add(propDef);
						continue;
					}
				}
				else if (String.Compare(propDef.Key, "VaultStatus!569272ec-20e3-4fb1-8c29-a980eae7966a!string") == 0)	//VAULT_STATUS
				{
					vaultStatusDefinitions.Add(propDef);
					continue;
				}
				else
				{
					iProcDefinitions.Add(propDef);
					continue;
				}
			}

			// One pass per non-empty group plus the passes PropertyUtils counts for images.
			// Example: one table, three iProc, no sql and one vault status definition, with no
			// image passes, give 3; the table pass reports 100 / 3 * 1 = 33 and the iProc pass 66,
			// since integer division runs before the multiply.
			int passCount = (tableDefinitions.Count > 0 ? 1: 0) + (iProcDefinitions.Count > 0 ? 1 : 0) + (sqlDefinitions.Count > 0 ? 1 : 0) + (vaultStatusDefinitions.Count > 0 ? 1 : 0);
			passCount += Connectivity.Application.VaultBase.PropertyUtils.CalculateMimePasses(imageDefinitions.Count, args.RetrievalObjects.Length);

			int passIndex = 1;

			if (worker.CancellationPending)
				return;

			{
				// singleArgs carries the full object list, but the overload called here works from
				// the dictionary it is given, so the dictionary's entries decide which objects are
				// processed.
				PropertyRetrievalArguments singleArgs = new PropertyRetrievalArguments( args.RetrievalObjects, tableDefinitions.Values );
				PropertyRetrievalIncrementalResults inc = new PropertyRetrievalIncrementalResults();
				if (tableDefinitions.Count > 0)
				{
					inc.Values = this.GetPropertyValues(safeRetrievalObjects, singleArgs);
					inc.Definitions = tableDefinitions.Values;
					worker.ReportProgress(100 / passCount * passIndex, inc);
					passIndex++;
				}

				if (worker.CancellationPending)
					return;

				singleArgs = new PropertyRetrievalArguments( args.RetrievalObjects, iProcDefinitions.Values );
				inc = new PropertyRetrievalIncrementalResults();
				if (iProcDefinitions.Count > 0)
				{
					inc.Values = this.GetPropertyValues(safeRetrievalObjects, singleArgs);
					inc.Definitions = iProcDefinitions.Values;
					worker.ReportProgress(100 / passCount * passIndex, inc);
					passIndex++;
				}

				if (worker.CancellationPending)
					return;

				singleArgs = new PropertyRetrievalArguments( args.RetrievalObjects, sqlDefinitions.Values );
				inc = new PropertyRetrievalIncrementalResults();
				if (sqlDefinitions.Count > 0)
				{
					inc.Values = this.GetPropertyValues(safeRetrievalObjects, singleArgs);
					inc.Definitions = sqlDefinitions.Values;
					worker.ReportProgress(100 / passCount * passIndex, inc);
					passIndex++;
				}

				// Image definitions are handed to PropertyUtils, which reports its own progress;
				// its return value advances passIndex so the vault status pass continues from
				// there.
				passIndex += Connectivity.Application.VaultBase.PropertyUtils.ProcessMimeProperties(this, imageDefinitions, worker, args.RetrievalObjects, passCount, passIndex);

				if (worker.CancellationPending)
					return;

				singleArgs = new PropertyRetrievalArguments (args.RetrievalObjects, vaultStatusDefinitions.Values );
				inc = new PropertyRetrievalIncrementalResults();
				if (vaultStatusDefinitions.Count > 0)
				{
					//Check for worker.CancellationPending inside loop
					const int minChunkSize = 32;
					// The vault status pass is sent in chunks so results reach the grid while
					// later objects are still being computed. Chunk size is a tenth of the
					// requested object count with a floor of 32: 500 objects give 50, while 100
					// objects give 10, raised to 32.
					int chunkSize = (args.RetrievalObjects.Length / 10);
					chunkSize = (chunkSize < minChunkSize ? minChunkSize : chunkSize);
					Dictionary<long, IExplorerObject> subsetRetrievalObjects = new Dictionary<long, IExplorerObject>(1);
					int idx = 0;
					foreach (long cur in safeRetrievalObjects.Keys)
					{
						idx++;
						if (worker.CancellationPending)
							return;
						subsetRetrievalObjects.Add(cur, safeRetrievalObjects[cur]);
						// A chunk is flushed every chunkSize objects and at the last object. With
						// 100 objects and size 32 the flushes come after objects 32, 64, 96 and
						// 100.
						if (idx % chunkSize == 0 || idx == safeRetrievalObjects.Count)
						{
							inc = new PropertyRetrievalIncrementalResults();
							inc.Values = this.GetPropertyValues(subsetRetrievalObjects, singleArgs);
							inc.Definitions = vaultStatusDefinitions.Values;
							// Every chunk reports the same percentage, taken from passIndex - 1;
							// in the example above that is 100 / 3 * 2 = 66.
							worker.ReportProgress(100 / passCount * (passIndex - 1), inc);
							// Emptied after each flush so the next chunk starts fresh; the values
							// for this chunk are already held in inc.
							subsetRetrievalObjects.Clear();
						}
					}
                    // passIndex advances once, after all chunks of this pass.
                    passIndex++;
				}
			}
		}

		/// <summary>
		/// Each call runs PreProcessPropertyRetrieval itself, which clears and refills the
		/// latest-version cache, then converts the per-object Hashtable into
		/// PropertyRetrievalValues.
		/// </summary>
		public PropertyRetrievalValues GetPropertyValues( PropertyRetrievalArguments args )
		{
			// convert to a hash so we can do c2 stuff and then convert back to a ep-friendly array
			Hashtable values = new Hashtable();
			GetExplorerObjectProperties(PreProcessPropertyRetrieval(args.RetrievalObjects), args.RetrievalObjects, args.Definitions, values);
			return PropertyRetrievalValues.FromHashtable( values );
		}

		/// <summary>
		/// Takes a dictionary the caller already built, so the cache is not reset; the background
		/// entry point uses this to share one preprocessing across all passes and chunks.
		/// </summary>
		public virtual PropertyRetrievalValues GetPropertyValues( Dictionary<long, IExplorerObject> idToExplorerObjectDict, PropertyRetrievalArguments args )
		{
			// convert to a hash so we can do c2 stuff and then convert back to a ep-friendly array
			Hashtable values = new Hashtable();
			GetExplorerObjectProperties(idToExplorerObjectDict, args.RetrievalObjects, args.Definitions, values);
			return PropertyRetrievalValues.FromHashtable( values );
		}

		/// <summary>
		/// Maps each File or FileVersion to the version id its stored values are keyed by; other
		/// object types are left out. A File is keyed by its latest version's id from the folder
		/// view, or by its own FileVersion outside one; a FileVersion is keyed by its own
		/// VersionId.
		/// </summary>
		private Dictionary<long, IExplorerObject> PreProcessPropertyRetrieval(IEnumerable explorerObjects)
		{
            Dictionary<long, IExplorerObject> safeRetrievalObjects 
                = new Dictionary<long, IExplorerObject>();

            // Cleared on every call, so cached latest versions last only until the next retrieval
            // starts.
            m_masterIdToLatestVersion.Clear();

			try
			{
				// If we're not dealing wih a folder view, get a list of MasterIds and fetch
				//  all the latest versions in one DB call.
				if (null == m_folderViewData)
				{
					// Outside a folder view, master ids are collected without duplicates so the
					// latest files come back from a single GetLatestFilesByMasterIds call.
					ArrayList masterIds = new ArrayList();
					foreach (IExplorerObject explorerObj in explorerObjects)
					{
						if (explorerObj is Connectivity.Services.Document.File)
						{
							Connectivity.Services.Document.File file = explorerObj as Connectivity.Services.Document.File;
							if (!masterIds.Contains(file.MasterId))
								masterIds.Add(file.MasterId);
						}
						else if (explorerObj is Connectivity.Services.Document.FileVersion)
						{
							FileVersion version = explorerObj as Connectivity.Services.Document.FileVersion;
							if (!masterIds.Contains(version.MasterId))
								masterIds.Add(version.MasterId);
						}
					}

					// No files or versions: the empty dictionary is returned before the second
					// loop.
					if (0 == masterIds.Count)
						return safeRetrievalObjects;

					// Each returned file's FileVersion is cached by master id for
					// GetExplorerObjectProperties and GetDataTip.
					IList files = Files.GetLatestFilesByMasterIds( (long[]) masterIds.ToArray(typeof(Int64)) );
					foreach (Connectivity.Services.Document.File file in files)
					{
						this.m_masterIdToLatestVersion[file.MasterId] = file.FileVersion;
					}
				}

				// Two objects with the same version id, such as a File and its own current
				// FileVersion, make Dictionary.Add throw; the empty catch below then returns what
				// was added up to that point.
				foreach (IExplorerObject explorerObj in explorerObjects)
				{

					if (explorerObj is Connectivity.Services.Document.File)
					{
						if( null != this.m_folderViewData ) {
							Connectivity.Services.Document.File file = explorerObj as Connectivity.Services.Document.File;
							Connectivity.Services.Document.FileVersion fileVersion = this.m_folderViewData.GetLatestVersion(file);
							safeRetrievalObjects.Add( fileVersion.VersionId, file as IExplorerObject );
						} else {
							Connectivity.Services.Document.File file = explorerObj as Connectivity.Services.Document.File;
							Connectivity.Services.Document.FileVersion fileVersion = file.FileVersion;
							safeRetrievalObjects.Add( fileVersion.VersionId, file as IExplorerObject);
						}
					}
					else if(explorerObj is Connectivity.Services.Document.FileVersion)
					{
						Connectivity.Services.Document.FileVersion fileVersion = explorerObj as Connectivity.Services.Document.FileVersion;
						safeRetrievalObjects.Add( fileVersion.VersionId, fileVersion as IExplorerObject);
					}
				}
			}
			catch {}

			// After any exception in the loops above, including from the service call, the
			// dictionary is returned as built so far, possibly empty, and callers fetch values
			// only for its entries.
			return safeRetrievalObjects;
		}

        /// <summary>
        /// Public form for callers holding plain objects rather than a prepared dictionary; it
        /// preprocesses first, which also resets the latest-version cache, then fills results with
        /// one Hashtable of values per explorer object.
        /// </summary>
        public void GetExplorerObjectProperties(IEnumerable explorerObjects, IEnumerable properties, Hashtable results)
        {
            var idToExplorerObjectDict = this.PreProcessPropertyRetrieval(explorerObjects);
            this.GetExplorerObjectProperties(idToExplorerObjectDict, explorerObjects, properties, results);
        }


        /// <summary>
        /// Fills results[explorerObject] with a Hashtable from property key to value, working from
        /// idToExplorerObjectDict. Two phases run in an order that matters: one stored-values query
        /// covering every property id needed, stored under internal keys, and then local
        /// calculation of DataProvider-sourced definitions, several of which read what the first
        /// phase stored.
        /// </summary>
        private void GetExplorerObjectProperties(Dictionary<long, IExplorerObject> idToExplorerObjectDict, IEnumerable explorerObjects, IEnumerable properties, Hashtable results)
		{
			ArrayList objects = new ArrayList();
			Dictionary<string, string> remappedProperties = this.HashRemappedProperties;

			// if there are no objects to process, exit.
			if (0 == idToExplorerObjectDict.Keys.Count) return;

			// propertyIds lists ids for the stored-values query without duplicates; internalKeys
			// maps each id back to the key its value is stored under; propertyList holds
			// definitions computed locally.
			ArrayList propertyIds = new ArrayList();
			ArrayList propertyList = new ArrayList();
			Hashtable internalKeys = new Hashtable();
			// Non-DataProvider definitions are fetched as stored and need nothing more;
			// DataProvider definitions are computed locally, and some also add the id of an
			// internal property they read later.
			foreach (PropertyDefinition prop in properties)
			{
				// get data protocol values out of the database directly
				if (prop.Source != PropertyDefinition.PropertyDefinitionSource.DataProvider)
				{
					if (!propertyIds.Contains(prop.Id))
						propertyIds.Add(prop.Id);

					internalKeys[prop.Id] = prop.Key;
					continue;
				}

				// get sql-functions out of the database directly
				if (remappedProperties.ContainsKey(prop.Key))
				{
					// Adds the id of the internal property the remap table names, so the default
					// case can later copy its stored value into the public key.
					PropertyDefinition remappedProp = (PropertyDefinition)this.m_internalPropertyList[remappedProperties[prop.Key].ToString()];
					if (!propertyIds.Contains(remappedProp.Id))
					{
						propertyIds.Add(remappedProp.Id);
						internalKeys[remappedProp.Id] = remappedProp.Key;
					}
				}

				// all other values must be calculated locally
				propertyList.Add(prop);

				// The attachments case needs the stored count from this internal property, so its
				// id and key are added here for the query.
				if (prop.Key == "Attachments!a2afed65-8561-481f-a783-4e2e79ea54e9!string")
				{
					PropertyDefinition remappedProp = (PropertyDefinition)this.m_internalPropertyList["0!e5fe04ec-9ff6-49c8-a8e2-dd06bbdfcec4!int"];
					if (!propertyIds.Contains(remappedProp.Id))
					{
						propertyIds.Add(remappedProp.Id);
					}
					internalKeys[remappedProp.Id] = remappedProp.Key;
				}

				// None of these would show up in the above check as no items match this condition.  If there is a future
				// mapping of a date or time property that was previously stored in the same column of the DB, this will 
				// need to get broken out (e.g. when CheckInDate and CheckInTime aren't stored in the same DB column anymore.)
				if (prop.Key.EndsWith(TIME_ONLY_EXTENSION) || prop.Key.EndsWith(DATE_ONLY_EXTENSION))
				{
					// Split date and time definitions drop the final nine characters of their key
					// and fetch the internal property found under the rest; the local phase later
					// reads that value to build the date or the time part.
					PropertyDefinition remappedProp =
						(PropertyDefinition)this.m_internalPropertyList[prop.Key.Substring(0, prop.Key.Length - 9)];
					if (!propertyIds.Contains(remappedProp.Id))
						propertyIds.Add(remappedProp.Id);

					internalKeys[remappedProp.Id] = remappedProp.Key;
					continue;
				}
			}

			// get the values in one query
			ArrayList persistedProperties = null;
			ArrayList versionIds = new ArrayList(idToExplorerObjectDict.Keys);
			// No query runs when there are no ids or no objects, which leaves persistedProperties
			// null. Outside a folder view the document service is queried; inside one, the folder
			// view data's GetProperties is used instead.
			if (0 != propertyIds.Count && 0 != versionIds.Count)
			{
				if (null == m_folderViewData)
					persistedProperties = Files.GetProperties((long[])versionIds.ToArray(typeof(Int64)), (long[])propertyIds.ToArray(typeof(Int64)));
				else
					persistedProperties = m_folderViewData.GetProperties(versionIds, propertyIds);
			}

			if (null != persistedProperties)
			{
				// Each returned item is filed under the object its FileVersionId maps to, in a
				// Hashtable created on first use, with the key recovered through internalKeys.
				foreach (Connectivity.Services.Document.File.Property.Item item in persistedProperties)
				{
					Connectivity.Explorer.Framework.IExplorerObject currentObject = null;
					if (idToExplorerObjectDict.ContainsKey(item.FileVersionId))
					{
						currentObject = idToExplorerObjectDict[item.FileVersionId];
					}

					Hashtable objectProperties = results[currentObject] as Hashtable;
					if (null == objectProperties)
					{
						objectProperties = new Hashtable();
						results[currentObject] = objectProperties;
					}

					string key = internalKeys[item.PropertyDefinitionId] as string;
					// For this key the stored value is replaced by the file's FileStatusString,
					// taken from the owning File when the object is a FileVersion.
					if (key == "5!4b42be8a-137a-401c-b9b2-2eaf8619224a!nvarchar")
					{
						string status = String.Empty;
						if (currentObject is File)
						{
							File currentFile = currentObject as File;
							status = currentFile.FileStatusString;
						}
						else if (currentObject is FileVersion)
						{
							FileVersion currentVersion = currentObject as FileVersion;
							status = currentVersion.File.FileStatusString;
						}

						objectProperties[key] = status;
					}
					else
					{
						objectProperties[key] = item.Value;
					}
				}
			}
			
			// Local phase. It runs only when some definition must be computed, and first resolves
			// for each object the File, the version whose values apply (fileVersion) and the
			// latest version (currentVersion).
			if (0 < propertyList.Count)
			{
				foreach (IExplorerObject explorerObj in idToExplorerObjectDict.Values)
				{
					Connectivity.Services.Document.FileVersion fileVersion = null;
					Connectivity.Services.Document.File file = null;
					FileVersion currentVersion = null;
				
                    // For a File, fileVersion and currentVersion are both the latest version,
                    // taken from the folder view, from the cache, or from a GetLatestFileVersion
                    // call whose result is then cached.
                    if (explorerObj is Connectivity.Services.Document.File)
					{
						file = explorerObj as Connectivity.Services.Document.File;

                        // when in a folder view we can save a lot of time by asking for the 
                        //  latest version when we ask for FileViewData 
                        if( null != m_folderViewData ) {
						    fileVersion = m_folderViewData.GetLatestVersion(file);
                            currentVersion = fileVersion;
					    } else if (this.m_masterIdToLatestVersion.Contains(file.MasterId)) {
                            fileVersion = this.m_masterIdToLatestVersion[file.MasterId] as Connectivity.Services.Document.FileVersion;
                            currentVersion = fileVersion;
                        } else {
							file.GetLatestFileVersion();
							fileVersion = file.FileVersion;
							currentVersion = fileVersion;
							this.m_masterIdToLatestVersion.Add(file.MasterId, currentVersion);
						}
					}
					else if (explorerObj is Connectivity.Services.Document.FileVersion)
					{
						// For a FileVersion outside a folder view, fileVersion stays the version
						// itself while currentVersion is the latest; inside a folder view both
						// become the latest version.
						fileVersion = explorerObj as Connectivity.Services.Document.FileVersion;
						file = fileVersion.File;
						if( null != m_folderViewData ) {
							fileVersion = m_folderViewData.GetLatestVersion(file);
							currentVersion = fileVersion;
					    } else if (this.m_masterIdToLatestVersion.Contains(file.MasterId)) {
							currentVersion = this.m_masterIdToLatestVersion[file.MasterId] as Connectivity.Services.Document.FileVersion;
						} else {
                            file.GetLatestFileVersion();
							currentVersion = file.FileVersion;
							this.m_masterIdToLatestVersion.Add(currentVersion.MasterId, currentVersion);
                        }
					}

					// Objects that are neither File nor FileVersion leave both null and are
					// skipped.
					if (null != fileVersion && null != file)
					{
						Connectivity.Application.VaultBase.ApplicationClass app = VaultExplorerAppBase.Instance;

						// Stays 0 when there is no connection or security context, and vault
						// status then compares the checkout user id with 0.
						long loggedInUserId = 0;
						if (null != app.VaultManager.Connection && null != app.VaultManager.Connection.SecurityContext)
							loggedInUserId = app.VaultManager.Connection.SecurityContext.UserID;

						// Reuses the Hashtable the stored-values phase may have made for this
						// object, so computed values sit beside the stored ones they read.
						Hashtable hashCurrentObjectProperties = results[explorerObj] as Hashtable;
						if (null == hashCurrentObjectProperties)
						{
							hashCurrentObjectProperties = new Hashtable();
							results[explorerObj] = hashCurrentObjectProperties; 
						}

						foreach (PropertyDefinition propertyDef in propertyList)
						{
							// Builds a date-only or time-only value from the internal date-time
							// property fetched in the first phase.
							if (propertyDef.Key.EndsWith(TIME_ONLY_EXTENSION) || propertyDef.Key.EndsWith(DATE_ONLY_EXTENSION))
							{
								PropertyDefinition remappedProp =
									(PropertyDefinition)this.m_internalPropertyList[propertyDef.Key.Substring(0, propertyDef.Key.Length - 9)];

                                Connectivity.Services.Document.File.Property.Item item = null;

								// when in a folder view we ask for cached FileViewData 
								DateTime dtVal = DateTime.MinValue;
                                // In a folder view the value comes from its cached property for
                                // the latest version's id; otherwise from what the first phase
                                // stored under the internal key. A missing value leaves
                                // DateTime.MinValue.
                                if (null != m_folderViewData)
                                {
                                    item = m_folderViewData.GetCachedProperty((long)currentVersion.Id, remappedProp.Id);
                                    if (null != item) dtVal = Convert.ToDateTime(item.Value);
                                }
                                else
                                {
                                    Object myObj = hashCurrentObjectProperties[remappedProp.Key];
                                    if (null != myObj) dtVal = Convert.ToDateTime(hashCurrentObjectProperties[remappedProp.Key]);
                                }
								// MinValue counts as no value and yields DBNull.
								if (DateTime.MinValue != dtVal)
								{
									if (propertyDef.Key.EndsWith(DATE_ONLY_EXTENSION))
									{
										hashCurrentObjectProperties[propertyDef.Key] = dtVal.Date;
									}
									else if (propertyDef.Key.EndsWith(TIME_ONLY_EXTENSION))
									{
										// date will be rendered using formatting rules from the grid, datetime isn't always
										//  sufficient in that it'll cause weird date values in certain grids (FileView & HistoryView are precentage based)
										DateTime time = new DateTime(1, 1, 1, dtVal.Hour, dtVal.Minute, 0);
										// Only hour and minute are kept, on year 1, month 1, day
										// 1: a value at 14:37:52 becomes 14:37:00 on that day.
										hashCurrentObjectProperties[propertyDef.Key] = time;
									}
								}
								else hashCurrentObjectProperties[propertyDef.Key] = DBNull.Value;
							}
							else
							{
								switch (propertyDef.Key)
								{
								#region 4!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar(50)	//VAULT_STATUS
									// Builds the two-letter code that keys t_hashChecksumCodes.
									// First letter: N when not checked out, M when checked out by
									// the logged-in user, O when checked out by someone else, with
									// L replacing any of these when locked. Second letter: how the
									// working-folder copy compares, F when no working folder is
									// found, X when there is no folder view data. Example: locked
									// and the local copy matching the latest version gives "LC".
									case "VaultStatus!569272ec-20e3-4fb1-8c29-a980eae7966a!string" :
										{
											string vaultStatus = !file.CheckedOut
												? "N"
												: ((null != currentVersion && currentVersion.File.CheckedOutUserId == loggedInUserId )
												? "M" : "O" );

											string strStatus = vaultStatus;

											if( file.Locked ) {
												strStatus = "L";
											}

											// check to see if the file is safe to open (ie compare this version and the one in the working folder
											if(m_folderViewData != null)
											{
												// The working folder is looked up for the folder
												// view's folder; with no folder, or a null or empty
												// result, the code gets F.
												Connectivity.Services.Document.Folder folder = m_folderViewData.Folder;
												string parentWorkingFolder = string.Empty;
												if(null != folder)
													parentWorkingFolder = app.CurrentWorkingFolder.Retrieve(folder.FullName );

												//If there was an exception retrieving any working folder, cancel out
												if( null != parentWorkingFolder && String.Empty != parentWorkingFolder ) {
													// build the fully qualified path and
													//  test to see if its safe to open.
													string safePath = parentWorkingFolder + "\\" + file.Name;
													CheckSumStates checksumState = CheckSumStates.Latest;
													try 
													{ 
														System.IO.FileInfo fInfo = new System.IO.FileInfo(safePath);
														if( fInfo.Exists ) {
																if (null != this.m_folderViewData)														
																{
																	// A state stored earlier for this file is reused
																	// from the folder view data, so the checksum is not
																	// recalculated while that stored state exists.
																	if (this.m_folderViewData.HasFileVersionMatch(file))
																	{
																		checksumState = (CheckSumStates) m_folderViewData.GetFileVersionMatch(file);
																	}
																	else
																	{
																		int checksumCalculated = 0;
																		if( null != m_folderViewData ) {
																			checksumCalculated = m_folderViewData.GetChecksum(file, safePath);
																		} else {
																			checksumCalculated = LocalFileChecksumCache.Instance.GetChecksum(safePath);
																		}
																		// -1 from the checksum call gives Intederminate,
																		// which the switch below shows with C, the same as
																		// Latest.
																		if (-1 == checksumCalculated)
																		{
																			checksumState = CheckSumStates.Intederminate;
																		}
																		else if (checksumCalculated == m_folderViewData.GetLatestVersion(file).Checksum)
																		{
																			checksumState = CheckSumStates.Latest;
																		}
																		else if ( checksumCalculated != m_folderViewData.GetLatestVersion(file).Checksum )
																		{
																			// Not the latest: versions are scanned from the last
																			// index down, and the first with the same checksum
																			// gives Older; if none matches the state stays
																			// Newer.
																			SortedList checksumList = m_folderViewData.GetFileVersions (file);
																			checksumState = CheckSumStates.Newer;
																			for( int i = checksumList.Count - 1; i > -1; i-- )
																			{
																				FileVersion file1 = checksumList.GetByIndex(i) as FileVersion;
																				if( file1.Checksum == checksumCalculated )
																				{
																					checksumState = CheckSumStates.Older;
																					break;
																				}
																			}
																		}
																	}
															}
														}
														else {
															checksumState = CheckSumStates.Missing;
														}
													}
													catch (System.IO.PathTooLongException) 
													{
														// A path over the length limit makes FileInfo throw
														// PathTooLongException, giving the L second letter.
														checksumState = CheckSumStates.LongName;
													}
												
													// Stores the state, Missing and LongName included,
													// so later lookups for this file take the
													// stored-state path above.
													if( null != this.m_folderViewData )
														this.m_folderViewData.SetFileVersionMatch(file, (int)checksumState );

													// Appends the second letter; for example N with
													// Older gives "NO".
													switch (checksumState)
													{
														case CheckSumStates.Latest:
														case CheckSumStates.Intederminate:
															strStatus += "C";
															break;
														case CheckSumStates.Newer:
															strStatus += "N";
															break;
														case CheckSumStates.Older:
															strStatus += "O";
															break;
														case CheckSumStates.Missing:
															strStatus += "X";
															break;
                                                        case CheckSumStates.LongName:
                                                            strStatus += "L";
                                                            break;
												}
											}
												else strStatus = strStatus + "F";
											}
											else
											{
												// Without folder view data no working-folder check
												// runs and the code ends in X, such as "MX".
												strStatus = strStatus + "X";
											}
											hashCurrentObjectProperties[propertyDef.Key] = strStatus;
										}
										break;
								#endregion
								#region 5!4b42be8a-137a-401c-b9b2-2eaf8619224a!nvarchar(50)	//ICON
									case "Icon!C59AB699-CA76-442d-9F38-673002ACCE15!image" :
									case "FileType!e28f7c85-91c3-4646-8f3f-08872ac58004!string" :
										{
											string fileTypeDescr = String.Empty;

											// File type code: CF or CM for the two content classes
											// of the file's own FileVersion, otherwise the
											// lowercase extension of the name, so "Report.TXT"
											// gives ".txt". The icon key gets the same code.
											if (file.FileVersion.FileClass == Connectivity.Proxies.Document.DocumentServiceProxy.FileClassification.ContentFile)
												fileTypeDescr = "CF";
											else if (file.FileVersion.FileClass == Connectivity.Proxies.Document.DocumentServiceProxy.FileClassification.ContentMasterFile)
												fileTypeDescr = "CM";
											else
											{
												string ext = new System.IO.FileInfo(file.Name).Extension;
												// A name with no extension gives ".".
												if (ext == string.Empty) ext = ".";
												fileTypeDescr = ext.ToLower();
											}
											hashCurrentObjectProperties[propertyDef.Key] = fileTypeDescr;
										}
										break;
								#endregion
									case "OnSite!688FF500-D1DC-4e9f-8CD6-5DF55D15F696!bit":
                                        // Stores the negation of fileVersion.OnSite, or DBNull
                                        // when the internal list holds no definition under this
                                        // key.
                                        PropertyDefinition remappedProp = (PropertyDefinition)this.m_internalPropertyList[propertyDef.Key];

                                        if (null != remappedProp)
                                            hashCurrentObjectProperties[propertyDef.Key] = !fileVersion.OnSite;
                                        else
                                            hashCurrentObjectProperties[propertyDef.Key] = DBNull.Value;
										break;
								#region 5!6c6a654f-9687-4a9e-8450-c2edbed5033e!nvarchar(256)	//FOLDER_PATH
									case "VaultPath!6c6a654f-9687-4a9e-8450-c2edbed5033e!string" :
										// Left unset when the file has no FilePath.
										if (null != file.FilePath)
											hashCurrentObjectProperties[propertyDef.Key] = file.FilePath.Folder.FullName;
										break;
								#endregion
								#region 4!7EB3A061-3D76-419e-8F7E-F124D705A28B	//Attachments
									case "Attachments!a2afed65-8561-481f-a783-4e2e79ea54e9!string":
                                        // Reads the count stored in the first phase under the
                                        // internal definition's key; more than zero gives
                                        // m_hasAttachments, otherwise m_noAttachments. A missing
                                        // count is null, which Convert.ToInt32 turns into 0.
                                        PropertyDefinition def = m_internalPropertyList["0!e5fe04ec-9ff6-49c8-a8e2-dd06bbdfcec4!int"];
										if (null != def)
											hashCurrentObjectProperties[propertyDef.Key] = (0 < Convert.ToInt32( hashCurrentObjectProperties[def.Key] )) ? this.m_hasAttachments : this.m_noAttachments;
										else
											hashCurrentObjectProperties[propertyDef.Key] = DBNull.Value;
										break;
								#endregion
									// Remapped keys copy the value stored under their internal key
									// in the first phase; any other key gets no entry here.
									default:
										// copy properties around
										if( remappedProperties.ContainsKey(propertyDef.Key) ) {
											hashCurrentObjectProperties[propertyDef.Key] = hashCurrentObjectProperties[remappedProperties[propertyDef.Key]];
										}
										break;
								}
							}
						}
					}
				}
			}
		}

		#endregion

		#region IPropertyDefinitionProvider methods
		/// <summary>
		/// Always reports no property editor, and assignments have no effect.
		/// </summary>
		public IPropertyEditor PropertyEditor
		{
			get {return null;}
			set {}
		}

		/// <summary>
		/// Starts from the base tooltip and replaces it for the onsite and vault status keys; every
		/// other key keeps the base text.
		/// </summary>
		public override string GetDataTip( IExplorerObject explorerObject, PropertyDefinition propDef, object currentCellValue, string strCurrentValue )
		{
			string strTip = base.GetDataTip (explorerObject, propDef, currentCellValue, strCurrentValue);

			Connectivity.Services.Document.File file = explorerObject as Connectivity.Services.Document.File;

			switch (propDef.Key)
			{
			#region 12!688FF500-D1DC-4e9f-8CD6-5DF55D15F696!bit		//ONSITE
				case "OnSite!688FF500-D1DC-4e9f-8CD6-5DF55D15F696!bit" :
					// file is null when the object is a FileVersion, so the version itself is
					// used in that case.
					FileVersion onSiteVersion = (null != file) ? file.FileVersion : explorerObject as FileVersion;
					// The tip stays unchanged when the object is neither a File nor a FileVersion.
					if (null == onSiteVersion)
						break;
					if (onSiteVersion.OnSite)
					{
						strTip = Utilities.ResourceUtil.GetString("isLocalToolTip");
					}
					else
					{
						strTip = Utilities.ResourceUtil.GetString("isRemoteToolTip");
					}
					break;
				#endregion
				#region 5!FF999420-65F2-4d1b-A069-583A933EA49B	//VAULT_STATUS and 5!16e3728d-f592-44e5-b5d9-f0037e061492
				case "VaultStatus!569272ec-20e3-4fb1-8c29-a980eae7966a!string" :
					// Vault status tooltips are built only for File objects; a FileVersion keeps
					// the base text.
					if (null != file)
					{
						{
							FileVersion currentVersion;
							// The latest version is resolved the same way as in the value
							// calculation, so the tooltip names the creator and date of that same
							// version.
							if (null != this.m_folderViewData)
							{
								currentVersion = m_folderViewData.GetLatestVersion (file);
							}
							else if (this.m_masterIdToLatestVersion.Contains(file.MasterId))
							{
								currentVersion = this.m_masterIdToLatestVersion[file.MasterId] as Connectivity.Services.Document.FileVersion;
							}
							else
							{
								file.GetLatestFileVersion();
								currentVersion = file.FileVersion;
								m_masterIdToLatestVersion.Add (file.MasterId, currentVersion);
							}

							// The cell value is the two-letter code from the vault status
							// calculation; a code missing from the table gives the generic unknown
							// text.
							ChecksumMetaData metaData = t_hashChecksumCodes[currentCellValue.ToString()] as ChecksumMetaData;
							if( null != metaData )
							{
								switch( currentCellValue.ToString() )
								{
									case "MI":
									case "MC":
									case "MN":
									case "MO":
									case "MX":
									case "MF":
									case "ML":
										// Checked out by the logged-in user: the resource text
										// gets the latest version's formatted creation date as its
										// only argument.
										strTip = String.Format( metaData.DataTip, Connectivity.Common.Utilities.FormatDateTime(currentVersion.CreateDate));
										break;
									//O status
									case "OI":
									case "OC":
									case "ON":
									case "OO":
									case "OX":
									case "OF":
									case "OL":
										// Checked out by another user: the creator's name and the
										// formatted date are passed, in that order.
										strTip = String.Format( metaData.DataTip, currentVersion.CreateUserName, Connectivity.Common.Utilities.FormatDateTime(currentVersion.CreateDate));
										break;
									default:
										// Locked and not-checked-out codes use the resource text
										// as it is.
										strTip = metaData.DataTip;
										break;
								}
							}
				
							else
							{
								strTip = Utilities.ResourceUtil.GetString("vaultStatusUnknown");
							}
						}
					}
					break;
				#endregion
			}

			return strTip;
		}

		/// <summary>
		/// The text that describes the file's vault status (who has it checked out, how the
		/// working folder copy compares), as the tooltip of the vault status column gives it.
		/// </summary>
		public string GetFileVaultStatusDescription(FileExplorerObject fileExplorerObject)
		{
			// Computes the status code for one file through the same pipeline the grid uses and
			// turns it into the grid's tooltip text; returns empty when there is no file or no
			// status definition.
			if (fileExplorerObject == null || fileExplorerObject.File == null)
				return string.Empty;

			PropertyDefinition statusDef = this.m_internalPropertyList["VaultStatus!569272ec-20e3-4fb1-8c29-a980eae7966a!string"];
			if (statusDef == null)
				return string.Empty;

			IExplorerObject file = fileExplorerObject.File as IExplorerObject;
			Hashtable results = new Hashtable();
			// Goes through the public overload, so the latest-version cache is reset before the
			// value is computed.
			GetExplorerObjectProperties(new object[] { file }, new PropertyDefinition[] { statusDef }, results);

			Hashtable values = results[file] as Hashtable;
			// When no value was computed, the unknown text is returned instead of a tooltip.
			object statusCode = (values != null) ? values[statusDef.Key] : null;
			if (statusCode == null)
				return Utilities.ResourceUtil.GetString("vaultStatusUnknown");
			// The code is passed as both the cell value and its string form, matching what the
			// grid supplies.
			return GetDataTip(file, statusDef, statusCode, statusCode.ToString());
		}

		/// <summary>
		/// Appends the vault status definition to both lists after the base setup. Its DataProvider
		/// source makes GetExplorerObjectProperties compute it locally, so its id is not part of
		/// the stored-values query.
		/// </summary>
		public override Connectivity.Explorer.Framework.PropertyDefinitions InitPropertyList()
		{
			base.InitPropertyList();
			PropertyDefinition propDef = new PropertyDefinition( 0, "VaultStatus!569272ec-20e3-4fb1-8c29-a980eae7966a!string", Utilities.ResourceUtil.GetString("propertyVaultStatusName"), "string" );
			propDef.Source = PropertyDefinition.PropertyDefinitionSource.DataProvider;
			this.m_propertyList.Add (propDef);
			this.m_internalPropertyList.Add (propDef);
			return this.m_propertyList;
		}

		#endregion
	}
}
