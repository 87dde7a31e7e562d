/*
 * Wraps a FileVersion as a RestrictionGroup for dependency dialogs, turns dependency restriction
 * reasons into resource strings, and finds the group for a given version in a list.
 */
using System;
using System.Collections;
using Connectivity.Services.Document;
using Connectivity.Utilities;
using Connectivity.Explorer.Document.Utilities;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// This provides restriction information for processes involving FileDependency objects
	/// it is used specifically to provide dependency dialogs with information about restricted children
	/// </summary>
	public class DependencyRestrictionGroup : RestrictionGroup
	{
		/// <summary>
		/// Initializes a new instance of the DependencyRestrictionGroup class.
		/// </summary>
		public DependencyRestrictionGroup(FileVersion restrictedVersion) : base(restrictedVersion, 2)
		{
		}

        #region Public members

        /// <summary>
        /// The code is unboxed as a DependencyRestriction.Reason, so any other boxed type makes the
        /// cast throw; each of three reasons maps to its resource string, and any other reason
        /// gives null.
        /// </summary>
        protected override string GetRestrictionMessage(object code)
        {
            switch ((FileVersion.DependencyRestriction.Reason)code)
            {
                case FileVersion.DependencyRestriction.Reason.HasDependants:
                    return ResourceUtil.GetString("attachRestrictDependants");
                case FileVersion.DependencyRestriction.Reason.IsCheckedOut:
                    return ResourceUtil.GetString("attachRestrictCheckedout");
                case FileVersion.DependencyRestriction.Reason.AutomaticAttachment:
                    return ResourceUtil.GetString("attachRestrictAutoAttached");
            }

            return null;
        }

        /// <summary>
        /// Searches the list in order with Equals on each group's restricted object and returns the
        /// first match; it returns null for an empty list or when nothing matches, and every
        /// element must be a RestrictionGroup or the foreach cast throws.
        /// </summary>
        public static RestrictionGroup GetFileRestrictions(ArrayList restrictionList, FileVersion currentVersion)
        {
            foreach (RestrictionGroup restrictGroup in restrictionList)
            {
                if (restrictGroup.GetRestrictedObject().Equals(currentVersion))
                    return restrictGroup;
            }

            return null;
        }

        public FileVersion GetRestrictedVersion()
        {
            // Because of the as cast, a group whose restricted object is not a FileVersion returns
            // null instead of throwing.
            return base.GetRestrictedObject() as FileVersion;
        }

        #endregion
	}
}
