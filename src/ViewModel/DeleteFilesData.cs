/*
 * Holds the shared state for one delete run, passed between the delete steps. It carries the
 * deleted results with the newest first, the parent folder for each master id, the current folder,
 * whether restrictions are ignored, the attachment parents and the restriction groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Autodesk.Connectivity.WebServices;

using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

using File = Connectivity.Services.Document.File;
using Folder = Connectivity.Services.Document.Folder;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class DeleteFilesData
    {
		public List<DeletedFileInfo> DeletedList = new List<DeletedFileInfo>();
		public List<File> OrderedFiles = null;
		public Dictionary<long, Folder> MapMasterIdToParentFolder = null;
		public Folder CurrentFolder = null;
		public bool Unconditional;
		public Dictionary<long, File> DesignVisualizationParent = null;
		public ExplorerCommandContext Context;
		public ArrayList Restrictions = null;
		public VaultServiceErrorException Exception = null;
		public ICommonProgressReporter ProgressBarReporter = null;
    }
}
