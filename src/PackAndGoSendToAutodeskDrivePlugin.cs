using System;
using Connectivity.Explorer.Framework;
using System.Windows.Forms;
using Connectivity.Explorer.ExtensibilityObjects;
using Connectivity.Explorer.Document.ViewModel;

namespace Connectivity.Explorer.Document
{
	public class PackAndGoSendToAutodeskDrivePlugin : IPackAndGoSendToPlugin
	{
		private string m_displayName;
		private string m_fullPath;
		public string DisplayName => m_displayName;

		// Holds the local path of the 3rd party drive targetDir
		private string m_localPath = string.Empty;

		//holds the current destination package format 
		private PackageEnum m_packageType = PackageEnum.DWF;

		public string LocalPath => m_localPath;

		//Returns the local path of the selected target package
		public string Destination => m_localPath;

		/// <summary>
		/// driveName becomes the display name and also the identity used by Equals and GetHashCode.
		/// </summary>
		public PackAndGoSendToAutodeskDrivePlugin(string driveName, string fullPath)
		{
			m_displayName = driveName;
			m_fullPath = fullPath;
		}

		public bool OutputStructureAvailable => true;

		public PackAndGoSettings VaultHierachySettings
		{
			get
			{
				//Configure common settings for the drive destination
				RelationshipConfiguration configuration = new RelationshipConfiguration();

				// should include attachments, dependents, library files
				configuration.RelationshipOptions =
					RelationshipOptions.IncludeDependents
					| RelationshipOptions.IncludeAttachments
					| RelationshipOptions.IncludeLibraryFiles;

				// configure pag settings
				PackAndGoSettings settings = new PackAndGoSettings
															   (
															   configuration,
															   VisualizationFilterEnum.Exclude
															   );
				return settings;
			}
		}

		/// <summary>
		/// Lets the user pick a destination folder on the drive and builds the target package path
		/// from it and the default package name.
		/// </summary>
		/// <returns>True if a destination was chosen, false if the package type is not supported
		/// or the user cancels.</returns>
		public bool Configure(PackageEnum packageType, string defaultPackageName)
		{
			m_packageType = packageType;

			// Unzipped passes this check but has no switch case, so extension stays null and the
			// path is just the chosen folder, since concatenating null adds nothing.
			if ((packageType == PackageEnum.Zip ||
				packageType == PackageEnum.DWF ||
				packageType == PackageEnum.DWFx ||
				packageType == PackageEnum.Unzipped))
			{
				string extension = null;
				switch (packageType)
				{
					case PackageEnum.Zip:
						// Builds the file suffix; with name "Pkg" and folder "C:\Drive" the result
						// is "C:\Drive//Pkg.zip".
						extension = @"//" + defaultPackageName + ".zip";
						break;
					case PackageEnum.DWF:
						extension = @"//" + defaultPackageName + ".dwf";
						break;
					case PackageEnum.DWFx:
						extension = @"//" + defaultPackageName + ".dwfx";
						break;
				}
				// Shows the wait cursor while the drive browser opens and restores it when the
				// block exits.
				using (new Common.Utils.CurrentCursorChanger(Cursors.WaitCursor))
				{
					var destDirPath = AutodeskDriveUtils.BrowseToLocation(m_fullPath);
					// A null result means the user cancelled; m_localPath keeps its previous value
					// and false is returned.
					if (destDirPath != null)
					{
						m_localPath = destDirPath + extension;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Delivers the package to the destination chosen in Configure.
		/// </summary>
		/// <returns>True if the package was delivered successfully</returns>
		public bool Deliver()
		{
			return true;
		}

		/// <summary>
		/// Two plugins are equal when their display names match, whatever their paths; the hash
		/// code uses the same name to stay consistent.
		/// </summary>
		public override bool Equals(object obj)
		{
			IPackAndGoSendToPlugin plugin = obj as IPackAndGoSendToPlugin;
			if (plugin == null)
			{
				return false;
			}
			return (this.DisplayName.Equals(plugin.DisplayName));
		}
		public override int GetHashCode()
		{
			return DisplayName.GetHashCode();
		}
		public override string ToString()
		{
			return (this.DisplayName);
		}
	}
}
