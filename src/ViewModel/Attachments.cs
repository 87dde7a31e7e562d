using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.ViewModel
{
	/// <summary>
	/// Works with the manually attached files of one file's versions. Dependencies has one slot per
	/// version, and the last slot is the latest version.
	/// </summary>
	public class Attachments
	{
		public Folder Folder { get; private set; }
		public Connectivity.Services.Document.File File { get; private set; }
		public List<FileVersion> Versions { get; private set; }
		public List<FileVersion.Dependency>[] Dependencies { get; private set; }
		public bool VersionSelected { get; private set; }
		public bool CloakedAttachments { get; private set; }
		public int SelectedFileVersionNumber { get; private set; }
		public int IndexOfLatestVersion
		{
			// Assumes Versions is sorted oldest to newest. An empty list gives -1.
			get { return Versions.Count - 1; }
		}
		public FileVersion.Dependency[] LatestOrigDeps { get; set; }
		
		public Attachments(Folder folder, Connectivity.Services.Document.File file)
		{
			this.Folder = folder;
			this.File = file;
			this.LatestOrigDeps = null;
            this.CloakedAttachments = false;
			this.Versions = RequestWrapper.GetFileVersionsRequestWrapper(this.File, true);
			// A version counts as selected when the file shown is not the latest checked-in
			// version.
			this.VersionSelected = (this.File.FileVersion.VersionNumber != this.File.MaxCheckedInVersionNumber);
			this.SelectedFileVersionNumber = this.File.FileVersion.VersionNumber;
			this.Dependencies = new List<FileVersion.Dependency>[this.Versions.Count];
		}

		#region Methods
		
		/// <summary>
		/// Create a copy of the latest dependencies and store them for comparison later.
		/// </summary>
		/// <returns></returns>
		public FileVersion.Dependency[] GetDependencies()
		{
			FileVersion.Dependency[] deps = null;
			if (this.Dependencies[this.IndexOfLatestVersion] != null)
			{
				// Copies the latest list into a new array, so later edits to the list do not
				// change the copy kept for comparison. Returns null when that list has not been
				// loaded.
				deps = new FileVersion.Dependency[this.Dependencies[this.IndexOfLatestVersion].Count];
				this.Dependencies[this.IndexOfLatestVersion].CopyTo(deps);
			}
			return deps;
		}
		
		public FileVersion GetVersionFromIndex(int index)
		{
			return this.Versions[index];
		}
		
		public ArrayList GetAttachments(List<FileVersion.Dependency> dependencies)
		{
			ArrayList list = new ArrayList();
			foreach (FileVersion.Dependency dependency in dependencies)
			{
				if (dependency.IsManulAdd)
				{
					// Cloaked attachments are not listed. They only set a flag so the UI can tell
					// that some are hidden.
					if (dependency.Child.File.Cloaked == false)
					{
						if (HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.Normal || dependency.Child.File.Hidden == false)
						{
							list.Add(new FileVersionExplorerObject(dependency.Child));
						}
					}
					else
					{
                        CloakedAttachments = true;
                    }
                }
			}
			return list;
		}
		
		public void AddAttachment(List<FileVersion.Dependency> dependencies, FileVersion current, FileVersion parent)
		{
			// GetDependencies() gives us a valid list but there may already be a manual refference to the
			// selected child so just remove it to make duplication impossable.
			this.RemoveAttachmentFile(dependencies, current.MasterId);
			
			// The path is taken from the first parent folder of the attached file, followed by the
			// version name.
			dependencies.Add(new FileVersion.Dependency(parent, current, true, null, null, false, current.File.ParentFolders(ConnectionManager.Instance.Connection)[0].FullName + Path.AltDirectorySeparatorChar + current.VersionName));
		}
		
		private bool RemoveAttachmentFile(List<FileVersion.Dependency> dependencies, long fileid)
		{
			foreach (FileVersion.Dependency dependency in dependencies)
			{
				if (dependency.IsManulAdd && dependency.Child.MasterId == fileid)
				{
					// Returns right after the removal, so the foreach never moves on after the
					// list has changed.
					dependencies.Remove(dependency);
					return true;
				}
			}
			return false;
		}

        public bool RemoveAttachment(List<FileVersion.Dependency> dependencies, FileVersion currentVersion)
        {
            foreach (FileVersion.Dependency dependency in dependencies)
            {
                if (dependency.IsManulAdd && dependency.Child.Equals(currentVersion))
                {
                    dependencies.Remove(dependency);
                    return true;
                }
            }
            return false;
        }

		/// <summary>
		/// Compares the new dependencies with LatestOrigDeps by count and then by membership. If
		/// either is null, the result is false, meaning unchanged.
		/// </summary>
		public bool DependenciesChanged(FileVersion.Dependency[] newDeps)
		{
			bool flag = false;
			if (newDeps != null && this.LatestOrigDeps != null)
			{
				List<FileVersion.Dependency> newList = new List<FileVersion.Dependency>(newDeps);
				if (this.LatestOrigDeps.Length != newDeps.Length)
				{
					flag = true;
				}
				else
				{
					foreach (FileVersion.Dependency dep in this.LatestOrigDeps)
					{
						if (!newList.Contains(dep))
						{
							flag = true;
							break;
						}
					}
				}
			}
			return flag;
		}
		
		/// <summary>
		/// Verify dependency restrictions to the explorer
		/// </summary>
		/// <param name="dependencies">The depenandices being added</param>
		/// <param name="restrictionList">The restrictionList being displayed</param>
		/// <returns></returns>
		public bool VerifyDependencies(Connectivity.Services.Document.FileVersion.Dependency[] dependencies, out ArrayList restrictionList)
		{
			restrictionList = new ArrayList();
			bool noRestrictions;
			// The file is moved to the latest version first, so the restrictions are checked
			// against its current version.
			RequestWrapper.UpdateToLatestFileVersionRequestWrapper(File, false);
			List<FileVersion.DependencyRestriction> depRestrictions = RequestWrapper.GetChildDependencyRestrictionsRequestWrapper(File.FileVersion, dependencies);
			foreach (FileVersion.DependencyRestriction dependencyRestriction in depRestrictions)
			{
				FileVersion current = null;
				foreach (FileVersion.Dependency dependency in dependencies)
				{
					if (dependency.Child.Id == dependencyRestriction.Version)
					{
						current = dependency.Child;
						break;
					}
				}

				// Restrictions are grouped per child version. current stays null if no dependency
				// matches the restricted version id.
				RestrictionGroup restriction = DependencyRestrictionGroup.GetFileRestrictions(restrictionList, current);
				if (restriction == null)
				{
					restriction = new DependencyRestrictionGroup(current);
					restrictionList.Add(restriction);
				}
				restriction.AddRestriction(dependencyRestriction.Code, string.Format(Resource.attachRestrictionInfo, dependencyRestriction.Name));
			}
			noRestrictions = restrictionList.Count == 0;

			return noRestrictions ;
		}
		#endregion Methods

        #region DependencyRestrictionGroup
        /// <summary>
        /// The DependencyRestrictionGroup class is a grouping of restriction reasons for a specific FileVersion object.
        /// </summary>
        public class DependencyRestrictionGroup : RestrictionGroup
        {
            /// <summary>
            /// The constructor for the DependencyRestrictionGroup class.
            /// </summary>
            /// <param name="restrictedVersion">The FileVersion object that these restriction reasons are for.</param>
            public DependencyRestrictionGroup(FileVersion restrictedVersion)
                : base(restrictedVersion, 2)
            { }

            /// <summary>
            /// Gets the message for the specified restriction code.
            /// </summary>
            /// <param name="code">The restriction code to return the message for.</param>
            /// <returns>Returns the message for the specific restriction code.</returns>
            protected override string GetRestrictionMessage(object code)
            {
                switch ((FileVersion.DependencyRestriction.Reason)code)
                {
                    case FileVersion.DependencyRestriction.Reason.DEPENDENTS: return Resource.attachRestrictDependants;
                    case FileVersion.DependencyRestriction.Reason.CHECKEDOUT: return Resource.attachRestrictCheckedout;
                    case FileVersion.DependencyRestriction.Reason.AUTOATTACHED: return Resource.attachRestrictAutoAttached;
                    default: return null;
                }
            }

            /// <summary>
            /// Checks if the provided restriction object contains the specified restricted object.
            /// </summary>
            /// <param name="restrictionList">The restriction object to look for the restricted object in.</param>
            /// <param name="currentVersion">The restricted object to search for.</param>
            /// <returns>Returns the restriction object if found, else it returns null.</returns>
            public static RestrictionGroup GetFileRestrictions(ArrayList restrictionList, FileVersion currentVersion)
            {
                foreach (RestrictionGroup restriction in restrictionList)
                {
                    if (restriction.GetRestrictedObject().Equals(currentVersion))
                    {
                        return restriction;
                    }
                }
                return null;
            }

            public FileVersion GetRestrictedVersion()
            {
                return GetRestrictedObject() as FileVersion;
            }
        }
        #endregion
	}
}
