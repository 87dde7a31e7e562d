/*
 * Caches CRC32 checksums of local files, keyed by lower-cased full path, and recomputes one only
 * when the file's last write time differs from the stored record. One shared instance holds the
 * table; GetChecksum first calls CanCalcChecksum, which rejects missing or read-locked files, and
 * returns 0 for those.
 */
using System;
using System.IO;
using System.Collections;
using Connectivity.Common ;
using Connectivity.Explorer.Document ;

namespace Connectivity.Explorer.Document
{
    // [C#] Singleton implemented in C#.
	public class LocalFileChecksumCache
	{
		private LocalFileChecksumCache()
		{
		}

		public static LocalFileChecksumCache Instance
		{
			get {return (m_instance);}
		}

		public bool	CanCalcChecksum(string filepath)
		{
			filepath = filepath.ToLower () ;
			FileInfo FI = new FileInfo (filepath) ;
            filepath = FI.FullName;

			if (!FI.Exists)
			{
				return false ;
			}

            if (FolderUtils.IsFileLocked(filepath, FileAccess.Read))
			{
				return false ;
			}
			return true ;
		}

		public int GetChecksum(string filepath)
		{
			// Lower-casing before resolving the full path lets names differing only in case share
			// one cache entry.
			filepath = filepath.ToLower () ;
			FileInfo FI = new FileInfo (filepath) ;
            filepath = FI.FullName;

			if (!CanCalcChecksum (filepath))
			{
				return (0) ;
			}

			ChecksumRecord	record = null ;

			// Locking the single instance serializes every lookup, removal and insertion in the
			// Hashtable.
			lock (m_instance)
			{
				bool	calcChecksum = false ;

				if (m_hashFilepathToChecksumRecord.Contains (filepath))
				{
					record = m_hashFilepathToChecksumRecord [filepath] as ChecksumRecord ;
					if (record.TimeStamp != FI.LastWriteTime)
					{
						// Any mismatch, older or newer, marks the record stale; removing it keeps
						// the Add below from throwing on a duplicate key.
						m_hashFilepathToChecksumRecord.Remove(filepath) ;
						calcChecksum = true ;
					}
				}
				else
					calcChecksum = true ;

				if (calcChecksum)
				{
					int	crc32 = Connectivity.Common.Checksum.CalcCRC32 (filepath) ;
                    record = new ChecksumRecord(FI.LastWriteTime, crc32);
					m_hashFilepathToChecksumRecord.Add (filepath, record) ;
				}
			}

			return record.Checksum ;
		}

		private	static	LocalFileChecksumCache	m_instance = new LocalFileChecksumCache () ;
		private	Hashtable	m_hashFilepathToChecksumRecord = new Hashtable () ;

		public class ChecksumRecord
		{
			public ChecksumRecord(DateTime timeStamp, int checksum)
			{
				m_fileTimeStamp = timeStamp ;
				m_checksum = checksum ;
			}

			public DateTime TimeStamp
			{
				get {return (m_fileTimeStamp);}
				set {m_fileTimeStamp = value;}
			}

			public int Checksum
			{
				get {return (m_checksum);}
				set {m_checksum = value;}
			}

			private DateTime	m_fileTimeStamp ;
			private	int			m_checksum ;
		}
	}
}
