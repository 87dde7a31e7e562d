using System;
using System.Collections;
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Windows = Connectivity.Common.Windows;
using DocumentServiceProxy = Connectivity.Proxies.Document.DocumentServiceProxy;
using FileVersion = Connectivity.Services.Document.FileVersion;
using Utilities = Connectivity.Explorer.Document.Utilities;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// This class is the form handler for the Pack and Go extension
	/// </summary>
	public class PackAndGoExtHandler : IPackAndGoExtensionHandler
	{
		/// <summary>
		/// Both values start from the persisted PackAndGoSettings and change only through the
		/// settings dialog. This class never writes them back.
		/// </summary>
		private FileVersion.DependencyRelationEnum m_relation;
		private DwfFilterEnum m_dwfFilter;
		private FileVersion m_fileVersion;
		private bool m_dwfPackage = false;

		/// <summary>
		/// Remembers whether Context was given a FileVersion (true) or a File (false), so the
		/// getter hands back the same kind of object.
		/// </summary>
		private bool m_isFileVersion = false;
		/// <summary>
		/// Highest checked-in version number, captured when Context is set; it stays -1 until then.
		/// </summary>
		private int m_latestVersionNumber = -1;

		private string m_folderPath = string.Empty;


		/// <summary>
		/// Constructor
		/// </summary>
		public PackAndGoExtHandler()
		{
			// initialize with the last setting chosen by the user
			ViewModel.RelationshipOptions options = PackAndGoSettings.DefaultDependencyRelationSetting.RelationshipOptions;
			m_relation = (FileVersion.DependencyRelationEnum)(((options & ViewModel.RelationshipOptions.IncludeDependents) != 0 ? 1 : 0) | ((options & ViewModel.RelationshipOptions.IncludeParents) != 0 ? 2 : 0));
			m_dwfFilter = (DwfFilterEnum)PackAndGoSettings.DefaultVisualizationFilterSetting;
		}

		#region IPackAndGoExtensionHandler Implementation
		/// <summary>
		/// Setting/Getting the file version to which pack and 
		/// go extension applies 
		/// </summary>
		public object Context
		{
			get
			{
				if (m_isFileVersion)
				{
					return (m_fileVersion);
				}
				else
				{
					// Context must have been set before it is read, since m_fileVersion is used
					// here.
					return (m_fileVersion.File);
				}
			}

			set
			{
				// Anything that is not a File is taken as a FileVersion, so value must be one of
				// the two.
				File file = value as File;
				FileVersion fileVersion = value as FileVersion;

				if (file != null)
				{
					m_fileVersion = file.FileVersion;
					m_isFileVersion = false;
				}
				else
				{
					m_fileVersion = fileVersion;
					m_isFileVersion = true;
				}

				// Captured once here. GetNewValue compares against it to drop a trailing version
				// that has not been checked in.
				m_latestVersionNumber = m_fileVersion.File.MaxCheckedInVersionNumber;
			}
		}

		/// <summary>
		/// Returns the file path(root-folder). It returns empty if not 
		/// applicable.
		/// </summary>
		public string ContextPath
		{
			get
			{
				return m_folderPath;
			}
			set
			{
				m_folderPath = value;
			}
		}

		/// <summary>
		/// Title to appear at the top of the pack and go dialog 
		/// caption
		/// </summary>
		public string DisplayTitle
		{
			get
			{
				string strDisplay = string.Empty;
				if (m_fileVersion != null)
				{
					strDisplay = 
						string.Format(Utilities.ResourceUtil.GetString("packTitle"),
						m_fileVersion.Name);
				}

				return (strDisplay);
			}
		}

		/// <summary>
		/// Text that appears next to the "get" combobox
		/// </summary>
		public string ToGetText
		{
			get
			{
				return Utilities.ResourceUtil.GetString("packVersionsToGet");
			}
		}

		/// <summary>
		/// Context sensitive help keyword
		/// </summary>
		public string HelpKeyword
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Default package file name. The default package file name 
		/// is fileName without 
		/// the extensions. Example, if the file name is a.3dm.sat.sat
		/// the default package file name is a.zip
		/// </summary>
		public string DefaultPackageName
		{
			get
			{
				string strDefaultFileName = m_fileVersion.Name;
				// Strips one extension per pass: "a.3dm.sat.sat" becomes "a.3dm.sat", then
				// "a.3dm", then "a".
				while(System.IO.Path.HasExtension(strDefaultFileName))
				{
					strDefaultFileName = 
						System.IO.Path.GetFileNameWithoutExtension(
						strDefaultFileName);
				}
				return (strDefaultFileName);
			}
		}

        public bool DwfPackage
        {
            set
            {
                m_dwfPackage = value;
            }
        }
		/// <summary>
		/// Gets the list of filtered files from the list of dependents
		/// </summary>
		/// <param name="getLatest">flag to tell if we need the latest
		/// version of the files</param>
		/// <returns>list of filtered dependent</returns>
		public ArrayList GetDependents(bool getLatest)
		{
			// Dependents are gathered for the version currently selected, restricted to checked-in
			// files.
			ArrayList dependentVersionList = 
				EnhancedHierarchyItem.GetDependencyList(m_fileVersion, 
				m_relation, 
				getLatest,
				true,
				false,
				File.Attributes.CheckedIn);

            // A DWF package always uses the Only filter, regardless of the user's saved filter.
            if (m_dwfPackage == true)
            {
                return (FilterList(dependentVersionList, DwfFilterEnum.Only,m_fileVersion));
            }
            else
            {
			    return (FilterList(dependentVersionList, m_dwfFilter, m_fileVersion));
            }
		}

		/// <summary>
		/// Gets the parent of
		/// </summary>
		/// <param name="file">a file</param>
		/// <returns>The project parent of the file.</returns>
		/// <remarks>Projects are not used</remarks>
		public File GetProjectForFile(File file)
		{
			// Projects are not used
			return null;
		}
		
		/// <summary>
		/// Forms the local paths for the list. An EnhancedHierarchyItem contains 
		/// path information in two formats - LocalPath and VirtualPath. 
		/// VirtualPath refers to 
		/// the logical path of the file in the vault view; LocalPath refers to 
		/// the local workspace 
		/// path of the file. This method takes the EnhancedHierarchyItems in 
		/// the ehItems list and  
		/// uses the VirtualPath information to fill in the LocalPath 
		/// information in each item.
		/// 
		/// virtualRoot and localRoot are used to strip out the root portion of 
		/// the virtual path, which is then replaced with the localRoot.
		/// For example, in the vault view, all paths start with "$/" - before 
		/// adding a virtual path to a local path, the  
		/// "$/" can be replaced with the desired local path.
		/// If the virtualRoot and localRoot are null, the DefaultLocalPath 
		/// will be used.
		/// </summary>
		/// <param name="ehItems">An ArrayList of version items for input</param>
		/// <param name="virtualRoot">A virtualRoot which will be stripped out 
		/// of the original VirtualPath of the item</param>
		/// <param name="localRoot">A new localRoot which will be used to 
		/// replace the original virtual path</param>
		/// <returns>whether or not the form is successul</returns>
		public bool FormLocalPathsFromVirtualPaths(ArrayList ehItems, 
			string virtualRoot, 
			string localRoot)
		{
			return (EnhancedHierarchyItem.FormLocalPathsFromVirtualPaths(
				ehItems,
				virtualRoot,
				localRoot));
		}

		/// <summary>
		/// Forms a local path from the virtual path of the EnhancedHierarchyItem.
		/// 
		/// VaultHierarchyItem defines FormaLocalPathFromVirtualPath since in the
		/// vault view, enhanced hierarchy items do not have any localpath
		/// information and so we use the virtual path information to form the
		/// local path information
		/// </summary>
		/// <param name="ehi">Enhanced Hierarchy item</param>
		/// <param name="virtualRoot">virtual root</param>
		/// <param name="localRoot">local root</param>
		/// <returns>local path</returns>
		public string FormLocalPathFromVirtualPath(EnhancedHierarchyItem ehi, 
			string virtualRoot, 
			string localRoot)
		{
			string str = VaultHierarchyItem.FormLocalPathFromVirtualPath(
				ehi.VirtualPath,
				virtualRoot,
				localRoot);
			return str;
		}
		/// <summary>
		/// Any post executions to do on a successful Pack and Go
		/// </summary>
		public void PostProcess()
		{
			//nothing to do
		}

		/// <summary>
		/// Version contents to appear next to the "to get" combobox
		/// </summary>
		/// <returns>strings to appear in the combobox</returns>
		public ArrayList ToGetContents()
		{	
			return  GetContents(m_fileVersion); 
		}

		/// <summary>
		/// Delegate to the method to process the settings button click
		/// </summary>
		/// <returns>Delegate to the settings button method</returns>
		public SettingsButtonClickedDelegate GetSettingsButtonClickedMethod()
		{
			return new SettingsButtonClickedDelegate(this.SettingsButtonClicked);
		}

		/// <summary>
		/// Method to execute when the settings button is clicked
		/// </summary>
		/// <returns>Dialog result</returns>
		public DialogResult SettingsButtonClicked()
		{
			PackRelationshipSettingsForm relationshipSettingsForm
				= new PackRelationshipSettingsForm(m_dwfPackage);
			// The form starts from the handler's current values. They are replaced only on OK, so
			// Cancel leaves them as they were.
			relationshipSettingsForm.Relations = m_relation;
			relationshipSettingsForm.dwfFilter = m_dwfFilter;

			DialogResult dlgResult = relationshipSettingsForm.ShowDialog();
			if (dlgResult == DialogResult.OK)
			{
				// get the new relations from the form
				m_relation = relationshipSettingsForm.Relations;
				m_dwfFilter = relationshipSettingsForm.dwfFilter;
			}
			return dlgResult;
		}

		/// <summary>
		/// Delegate to the method to execute when "to get" combobox is changed
		/// </summary>
		/// <returns>delegate to the method</returns>
		public ToGetValueChangedDelegate GetToGetValueChangedMethod()
		{
			return new ToGetValueChangedDelegate(this.OnToGetValueChanged);
		}

		/// <summary>
		/// Method to execute when "to get" combobox selection changes
		/// </summary>
		/// <param name="selectedIndex">The current index of the 
		/// combobox</param>
		public void OnToGetValueChanged(int selectedIndex)
		{
			// get the new value of file version from the combo box
			string oldName = m_fileVersion.Name;
			// After this call, m_fileVersion is the version picked in the combobox.
			m_fileVersion = GetNewValue(m_fileVersion, 
						selectedIndex, m_latestVersionNumber);
			
			// ContextPath must contain the old file name; the part from its last occurrence on is
			// replaced. Example: "C:\pack\a.dwg" with old name "a.dwg" and new name "b.dwg" gives
			// "C:\pack\b.dwg".
			string path = ContextPath.Substring(0, ContextPath.LastIndexOf(oldName));
			ContextPath = path + m_fileVersion.Name;
		}

		/// <summary>
		/// We want to enable the setting button
		/// </summary>
		/// <returns>true</returns>
		public bool GetSettingButtonEnabledState()
		{
			return true;
		}
		#endregion

		#region Public helper methods
		/// <summary>
		/// This method gets the various versions of the fileversion in a 
		/// ArrayList
		/// </summary>
		/// <param name="fileVersion">A valid Property object</param>
		/// <returns>A list of PropertyValue objects with their ToString() 
		/// methods over-ridden</returns>
		public static ArrayList GetContents(FileVersion fileVersion)
		{
			// Result is the "latest" label first, then one entry per remaining version, newest
			// first. For checked-in versions 1, 2 and 3, that gives [latest(3), 3, 2, 1].
			ArrayList stringArrayList = new ArrayList();

			// The last entry of this list is treated as the newest version, and the list must not
			// be empty.
			ArrayList files = fileVersion.File.GetVersions();

			//first thing to go from list are any versions that 
			//haven't been checked in
			if(((FileVersion)files[files.Count - 1]).File.CheckedOut == true)
			{
				files.Remove(files[files.Count - 1]);
			}

			FileVersion latestVersion 
				= (FileVersion)files[files.Count - 1];

			string latestVersionString 
				= string.Format(Utilities.ResourceUtil.GetString(
				"getPreviousVersionLatestComboEntry"),
				latestVersion.VersionNumber);
			stringArrayList.Add(latestVersionString);

			//reverse the list and start returning the contents 
			//back into the arraylist. 
			files.Reverse();
			foreach(FileVersion version in files)
			{
				stringArrayList.Add(Utilities.ResourceUtil.GetString(
						"toGetKeyword") + version.VersionNumber);
			}
			return stringArrayList;
		}

		/// <summary>
		/// This method will return the new file version based on 
		/// the selectedIndex and the latest version number that is 
		/// checked into vault
		/// </summary>
		/// <param name="fileVersion">A valid FileVersion object</param>
		/// <param name="selectedIndex">The index into a ordered array of versions
		/// </param>
		/// <param name="latestVersionNumber">The latest version number</param>
		/// <returns>A valid FileVersion object</returns>
		public static FileVersion GetNewValue(FileVersion fileVersion, 
													int selectedIndex, 
													int latestVersionNumber)
		{
			// Rebuilt from the server on each call, so the index refers to the list as it stands
			// now.
			ArrayList files = fileVersion.File.GetVersions();
			
			//first thing to go from list are any versions that 
			//haven't been checked in
			
			if(((FileVersion)files[files.Count - 1]).VersionNumber > latestVersionNumber)
			{
				files.Remove(files[files.Count - 1]);
			}

			files.Reverse();

			// selectedIndex counts the combobox's "latest" label as entry 0, so both 0 and 1 map to
			// the newest kept version.
			return (FileVersion)(files[Math.Max(selectedIndex - 1, 0)]);
		}

		/// <summary>
		/// Filters the list of dwf files depending on the option selected by the user
		/// </summary>
		/// <param name="ehiList">The list of EnhancedHierarchyItems to filter</param>
		/// <param name="dwfFilter">The enums value to apply the filter</param>
		/// <param name="fileVersion">Check for dwf is omitted in case the 
		/// files selected in packngo dialog is itself a dwf file</param>
		public static ArrayList FilterList(ArrayList ehiList,
										   DwfFilterEnum dwfFilter,
                                           FileVersion fileVersion)
		{
			ArrayList newList = new ArrayList();

			// Exclude drops Design-class .dwf items unless the item is the selected file itself,
			// matched by MasterId.
			if (dwfFilter == DwfFilterEnum.Exclude)
			{
				foreach (EnhancedHierarchyItem ehi in ehiList)
                {
                    if (fileVersion != null)
                    {
                        if (!(Connectivity.Common.Utils.Path.HasExtension(
                              ehi.File.Name, ".dwf") &&
                              ehi.FileVersion.FileClass ==
                              DocumentServiceProxy.FileClassification.Design &&
                              fileVersion.File.MasterId != ehi.File.MasterId))
                        {
                            newList.Add(ehi);
                        }
                    } 
				}				
			}
			else if (dwfFilter == DwfFilterEnum.Only)
			{
				// Only keeps an item if it is Design-class or has a .dwf extension; either
				// condition is enough.
				foreach (EnhancedHierarchyItem ehi in ehiList)
                {
                    if (DocumentServiceProxy.FileClassification.Design ==
                        ehi.FileVersion.FileClass ||
                        Connectivity.Common.Utils.Path.
                        HasExtension(ehi.File.Name, ".dwf"))
                    {
                        newList.Add(ehi);
                    }
				}				
			}
            else
            {
                // Include, or any other value, returns the same list instance rather than a copy.
                newList = ehiList;
            }

			return newList;
		}		
		#endregion Public methods
	}
}
