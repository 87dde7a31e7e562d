/*
 * Helpers for downloading file versions and packaging them, plus file utilities. In package mode,
 * DownloadManager's SetLocalPath points each item's LocalPath, and a string Tag, under one
 * temporary directory, and DoFileDownload then fetches each version there. Afterwards, ZipFiles
 * streams the files into the archive opened by OpenZipstream, or MergeDwfs combines the DWF-type
 * files into one output. Both delete the temporary copies. OpenZipstream must run before ZipFiles,
 * and CloseZipstream after it. FileUtils remaps dependency lists to the latest file versions,
 * tells whether two office extensions belong to the same application, and checks who holds a
 * check-out.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraLayout.Utils;

using ICSharpCode.SharpZipLib.Zip;

using Connectivity.Common;
using Connectivity.Common.BatchPlot;
using Connectivity.Common.Utils;
using Connectivity.Common.Vault;

using Connectivity.Services.Document;
using Connectivity.Services.Item;

using Connectivity.Proxies.Document;
using Connectivity.Proxies.Item;
using Connectivity.Proxies.Framework;
using Connectivity.Proxies.Security;

using Connectivity.Explorer.User;
using Connectivity.Explorer.Admin;

using Autodesk.Connectivity.Explorer.ExtensibilityTools;

using Connectivity.Explorer.Framework;
using Connectivity.Explorer.DocumentPropertyFieldHandlers;
using Connectivity.Application.VaultBase;
using Path = System.IO.Path;


namespace Connectivity.Explorer.Document
{
	#region DownloadManager
	internal class DownloadManager : IDisposable
	{
		#region Variables
		/// <summary>
		/// Null until OpenZipstream runs; CloseZipstream closes it and resets it to null, while
		/// Dispose only drops the reference.
		/// </summary>
		private ZipOutputStream m_zipstream;
		/// <summary>
		/// The same settings object is passed to every download; DoFileDownload forces overwrite on
		/// it before each call.
		/// </summary>
		private DownloadSettings m_settings = new DownloadSettings(false, "downloadFileVersionCheckedOutFile", "getLatestConfirmReplaceNewer");
		/// <summary>
		/// Fixed at construction: SetLocalPath prefixes paths with it and ZipFiles strips it again,
		/// so both calls must see the same value.
		/// </summary>
		private string m_tempDir;
		private bool m_zipPackage;
		private bool m_dwfPackage;
		#endregion Variables

		#region Constructors
		public DownloadManager()
		{
			this.m_zipstream = null;
			m_tempDir = Connectivity.Common.Utilities.GetTemporaryDirName();
		}
		#endregion Constructors

		#region Methods

        public void OpenZipstream(string zipfile)
		{
            FileInfo info = new FileInfo(zipfile);
            // Creates the parent folder if it is missing; File.Create then replaces any existing
            // file of that name.
            if(!Directory.Exists(info.Directory.FullName))
            {
                Directory.CreateDirectory(info.Directory.FullName);
            }
			m_zipstream = new ZipOutputStream(System.IO.File.Create(zipfile));
		}

		public void CloseZipstream()
		{
			if (m_zipstream != null)
			{
				m_zipstream.Close();
				m_zipstream = null;
			}
		}

		public void Dispose()
		{
			if (this.m_zipstream != null)
			{
				this.m_zipstream = null;
			}
		}

		public void SetLocalPath(ArrayList ehiList)
		{
			foreach (EnhancedHierarchyItem ehi in ehiList)
			{
				// Paths are changed only when a package mode is on. For example, with temp dir
				// "C:\T", LocalPath "A\b.dwg" becomes "C:\T\A\b.dwg", and a string Tag gets the
				// bare temp dir inserted in front with no separator added.
				if (m_zipPackage || m_dwfPackage)
				{
					ehi.LocalPath = m_tempDir + Path.DirectorySeparatorChar + ehi.LocalPath;
					// also update the path for the output settings
					if ((ehi.Tag is string))
					{
						ehi.Tag = (ehi.Tag as string).Insert(0, m_tempDir);
					}
				}
			}

		}

        public bool DoFileDownload(EnhancedHierarchyItem ehi)
		{
            m_settings.ForceOverwrite = true;
            return EnhancedHierarchyItem.DownloadFileVersion(ehi, m_settings, VaultUtils.CommandMultiSiteSyncProvider);
		}

		public void ZipFiles(ArrayList ehiList)
		{
			string curLocalPath;
			ZipEntry entry;

			foreach (EnhancedHierarchyItem ehi in ehiList)
			{
				curLocalPath = ehi.LocalPath;
				// Reverses SetLocalPath to get the relative entry name, e.g. "C:\T\A\b.dwg"
				// becomes "A\b.dwg". Replace removes every occurrence of the temp dir, not just
				// the leading one. curLocalPath keeps the full path for reading and deleting.
				ehi.LocalPath = ehi.LocalPath.Replace(m_tempDir, string.Empty);
				ehi.LocalPath = ehi.LocalPath.TrimStart(Path.DirectorySeparatorChar);
				if ((ehi.Tag is string))
				{
					ehi.Tag = (ehi.Tag as string).Replace(m_tempDir, string.Empty);
				}

				entry = new ZipEntry(ehi.LocalPath);
				entry.CompressionMethod = ICSharpCode.SharpZipLib.Zip.CompressionMethod.Deflated;
				entry.DateTime = ehi.FileVersion.CreateDate;
				m_zipstream.PutNextEntry(entry);

				try
				{
					// Copies the file in 8192-byte chunks. The finally block closes the entry even
					// if reading fails, but the exception still ends the loop for the remaining
					// items.
					using (FileStream fileReader = System.IO.File.OpenRead(curLocalPath))
					{
						byte[] buffer = new byte[8192];
						int bytesRead;
						while ((bytesRead = fileReader.Read(buffer, 0, buffer.Length)) > 0)
						{
							m_zipstream.Write(buffer, 0, bytesRead);
						}
					}
				}
				finally
				{
					m_zipstream.CloseEntry();
				}
				// delete the temporary file
				try
				{
					// Resets read-only or other attributes so the temporary copy can be deleted;
					// failures are ignored and leave the file behind.
					System.IO.File.SetAttributes(curLocalPath, FileAttributes.Normal);
					System.IO.File.Delete(curLocalPath);
				}
				catch (Exception)
				{
				}
			}
		}

		public bool MergeDwfs(ArrayList ehiList, string outputFileName)
		{
			ArrayList inputFiles = new ArrayList();
			WMParameters param = new WMParameters();
			param.m_waterMarkText = string.Empty;
			param.m_position = DWFWatermark.Location.TL;
			param.m_size = DWFWatermark.Size.Small;
			bool result = true;
			string dwfLocalPath;

			foreach (EnhancedHierarchyItem ehi in ehiList)
			{
				// An item is merged when its file class is VaultFile or its name has a .dwf
				// extension. Every input gets the same parameters: empty watermark text, top-left
				// position, small size.
				if (ehi.FileVersion.FileClass == DocumentServiceProxy.FileClassification.VaultFile || Connectivity.Common.Utils.Path.HasExtension(ehi.File.Name, ".dwf"))
				{
					dwfLocalPath = ehi.LocalPath;

					inputFiles.Add(new DWFInputFile(dwfLocalPath, param));
				}
			}
			try
			{
				// Returns false, after showing a message, when no item qualified or the merge
				// threw; true otherwise.
				if (inputFiles.Count > 0)
				{
					DWFUtils.MergeDWFFiles(inputFiles, outputFileName, false);
				}
				else
				{
					result = false;
					CommonMessageBox.Show(Utilities.ResourceUtil.GetString("noDwfFilesSelectedForPackAndGo"), Utilities.ResourceUtil.GetString("labelPackAndGoErrorCaption"));
				}
			}
			catch (Exception exc)
			{
				result = false;
				CommonMessageBox.Show(exc);
			}
			// delete the temporary files
			foreach (EnhancedHierarchyItem ehi in ehiList)
			{
				// Runs whatever the merge outcome, and deletes every item's local file, including
				// the ones that were not merged.
				try
				{
					System.IO.File.SetAttributes(ehi.LocalPath, FileAttributes.Normal);
					System.IO.File.Delete(ehi.LocalPath);
				}
				catch (Exception)
				{
				}
			}
			return result;
		}
		#endregion

		#region Properties

		public bool ZipPackage
		{
			get { return m_zipPackage; }
			set { m_zipPackage = value; }
		}
		public bool DwfPackage
		{
			get { return m_dwfPackage; }
			set { m_dwfPackage = value; }
		}
		#endregion
	}
	#endregion

	#region FileUtils
	public class FileUtils
	{
		public static ArrayList GetLatestVersionsOfDependencies(ArrayList dependencies)
		{
			ArrayList latestFileVersionDependencies = new ArrayList();
			// A null or empty input gives an empty list. Otherwise one entry is rebuilt per input
			// dependency, in the same order.
			if (dependencies != null && dependencies.Count > 0)
			{

				Hashtable masterIdToIdFileCollection = new Hashtable();
				foreach (Connectivity.Services.Document.FileVersion.Dependency dependency in dependencies)
				{
					// The Hashtable keys collect distinct master ids. For example, dependencies
					// A→B and A→C yield keys {A, B, C}, so three ids are fetched in a single call.
					masterIdToIdFileCollection[dependency.Parent.MasterId] = null;
					masterIdToIdFileCollection[dependency.Child.MasterId] = null;
				}

				Connectivity.Services.Document.File parent, child;
				// Get the latest file iterations from the dependencies
				ArrayList masterFileIds = new ArrayList(masterIdToIdFileCollection.Keys);
				// ToArray(typeof(long)) needs every key to be a boxed long.
				long[] masterIds = (long[])masterFileIds.ToArray(typeof(long));

				ArrayList latestFiles = Files.GetLatestFilesByMasterIds(masterIds);
				foreach (Connectivity.Services.Document.File file in latestFiles)
				{
					masterIdToIdFileCollection[file.MasterId] = file;
				}
				// now create a dependency of the latest file iterations
				foreach (Connectivity.Services.Document.FileVersion.Dependency dependency in dependencies)
				{
					// Each master id is expected in the latest-files result; one that is missing
					// stays null here, and reading FileVersion from it throws. The IsManulAdd and
					// LinkType values are carried over unchanged.
					parent = masterIdToIdFileCollection[dependency.Parent.MasterId] as Connectivity.Services.Document.File;
					child = masterIdToIdFileCollection[dependency.Child.MasterId] as Connectivity.Services.Document.File;
					latestFileVersionDependencies.Add(new Connectivity.Services.Document.FileVersion.Dependency(parent.FileVersion, child.FileVersion, dependency.IsManulAdd, dependency.LinkType));
				}

			}
			return latestFileVersionDependencies;



		}

		/// <summary>
		/// Extensions (with or without the dot, any case) of one office application's documents:
		/// word processing, spreadsheets, presentations.
		/// </summary>
		private static readonly string[][] t_officeFileTypes = new string[][]
		{
			new string[] { "doc", "docx", "docm", "dot", "dotx", "dotm", "rtf" },
			new string[] { "xls", "xlsx", "xlsm", "xlsb", "xlt", "xltx", "xltm" },
			new string[] { "ppt", "pptx", "pptm", "pot", "potx", "potm", "pps", "ppsx", "ppsm" }
		};

		/// <summary>
		/// True when both extensions belong to the documents of the same office application,
		/// e.g. ".doc" and ".docx", so one file may replace the other.
		/// </summary>
		public static bool IsSameTypeOfficeFiles(string extension1, string extension2)
		{
			if (string.IsNullOrEmpty(extension1) || string.IsNullOrEmpty(extension2))
				return false;

			// TrimStart removes every leading dot, so ".docx" and "docx" compare the same.
			string ext1 = extension1.TrimStart('.');
			string ext2 = extension2.TrimStart('.');
			// The two extensions must fall in the same group, ignoring case. ".DOCX" and "rtf"
			// give true, ".doc" and ".xls" give false, and an extension found in no group gives
			// false.
			foreach (string[] fileType in t_officeFileTypes)
			{
				bool has1 = false;
				bool has2 = false;
				foreach (string ext in fileType)
				{
					has1 |= string.Compare(ext, ext1, StringComparison.OrdinalIgnoreCase) == 0;
					has2 |= string.Compare(ext, ext2, StringComparison.OrdinalIgnoreCase) == 0;
				}
				if (has1 && has2)
					return true;
			}
			return false;
		}

		public static bool IsFileCheckedOutToCurrentUser(Connectivity.Services.Document.File file)
		{
			// A file that is not checked out returns false without comparing users. Otherwise the
			// holder's id is compared with the signed-in user's id from the current vault
			// connection.
			if (!file.CheckedOut)
			{
				return false;
			}
			else
			{
				return file.CheckedOutUserId == VaultExplorerAppBase.Instance.VaultManager.Connection.SecurityContext.UserID;
			}
		}

	}
	#endregion
}
