/*
 * Supplies the pack-and-go command with the files attached to one label, optionally narrowed to
 * design visualization files. The caller sets Context to the label and sets DwfPackage before
 * asking for dependents. The title, default package name and to-get list all read the label's
 * name, and local path mapping is passed through to the shared hierarchy helpers.
 */
using System.IO;
using System.Collections;
using Connectivity.Services.Document;
using Connectivity.Proxies.Document;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// A extension handler for the PackAndGo of files in a Label.
	/// </summary>
	public class PackAndGoLabelsHandler : IPackAndGoExtensionHandler
	{
		public ExplorerCommandContext m_context;
		public Label m_label;
		public bool m_dwfPackage;
		public string m_folderPath = string.Empty;
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public PackAndGoLabelsHandler()
		{
		}
		#region Implementation of IPackAndGoExtensionHandler
		#region Properties
		public object Context
		{
			get{return m_label;}
			set
			{
				// An object that is not a Label sets m_label to null.
				m_label = value as Label;
			}
		}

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

		public string DisplayTitle
		{
			get
			{
				return string.Format(Document.Utilities.ResourceUtil.GetString("packLabelTitle"),m_label.Name);
			}
		}

		public string ToGetText
		{
			get
			{
				return Document.Utilities.ResourceUtil.GetString("packLabelsToGet");
			}
		}
		
		public string HelpKeyword
		{
			get
			{
				return string.Empty;
			}
		}
		public string DefaultPackageName
		{
			get{return System.IO.Path.GetFileNameWithoutExtension(m_label.Name);}
		}

		public bool DwfPackage
		{
			set{ m_dwfPackage = value;}
		}

		#endregion
		#region Methods
		public ArrayList GetDependents(bool getLatest)
		{
			ArrayList references = this.m_label.GetFiles();
			ArrayList ehilist = new ArrayList();
			ArrayList resultList = new ArrayList();

			if(references.Count > 0)
			{
				foreach(Connectivity.Services.Document.FilePath fileFolderPath in references)
				{
					Connectivity.Services.Document.File file = fileFolderPath.File;
					// Each virtual path is the folder path plus the file name, e.g. $/Designs and
					// a.dwf give $/Designs/a.dwf, paired with the version exposed by the file.
					ehilist.Add(new EnhancedHierarchyItem(fileFolderPath.Folder.FullName + "/" +
						fileFolderPath.File.Name, file.FileVersion));
				}
			}

			if(m_dwfPackage == true)
			{
				foreach(EnhancedHierarchyItem ehi in ehilist)
				{
					// An item is kept if the server classifies it as a design visualization or its
					// name ends in .dwf, so either test alone is enough.
					if(ehi.FileVersion.FileClass == DocumentServiceProxy.FileClassification.DesignVisualization || Connectivity.Common.Utils.Path.HasExtension(ehi.File.Name, ".dwf"))
					{
						resultList.Add(ehi);
					}
				}
			}
			else
			{
				// Without the DWF option every label file is returned, and an empty label yields
				// an empty list.
				resultList = ehilist;
			}
			return resultList;
		}

		public Connectivity.Services.Document.File GetProjectForFile (Connectivity.Services.Document.File file)
		{
			// No project lookup is done for labels, so null is returned for every file.
			return null;
		}

		public bool FormLocalPathsFromVirtualPaths(ArrayList ehItems, string virtualRoot, string localRoot)
		{
			return EnhancedHierarchyItem.FormLocalPathsFromVirtualPaths(ehItems, virtualRoot, localRoot);
		}

		public string FormLocalPathFromVirtualPath(EnhancedHierarchyItem ehi, string virtualRoot, 
			string localRoot)
		{
			return VaultHierarchyItem.FormLocalPathFromVirtualPath(ehi.VirtualPath, virtualRoot, localRoot);
		}

		public void PostProcess()
		{
		}

		public System.Collections.ArrayList ToGetContents()
		{
			System.Collections.ArrayList toGetContents = new ArrayList();
			toGetContents.Add(this.m_label.Name);
			return toGetContents;
		}

		/// <summary>
		/// Null here and in the next method means no settings or to-get change handler is supplied.
		/// </summary>
		public SettingsButtonClickedDelegate GetSettingsButtonClickedMethod()
		{
			return null;
		}

		public ToGetValueChangedDelegate GetToGetValueChangedMethod()
		{
			return null;
		}

		public bool GetSettingButtonEnabledState()
		{
			return true;
		}

		#endregion
		#endregion
	}
}
