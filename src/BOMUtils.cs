using System;
using System.Collections.Generic;
using System.IO;
using Connectivity.Services.Document;

using Connectivity.Application.VaultBase;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Utilities for BOM structure generation
    /// </summary>
    public class BOMUtils
    {
        
        /// <summary>
        /// Extract BOMData from files
        /// </summary>
        /// <param name="opNodes">A list of file operation nodes</param>
        /// <returns>A list of BOMData, each corresponding to the operation node in the same index of the opNodes.</returns>
        public static System.Collections.ArrayList ExtractBOMFromFiles(System.Collections.ArrayList opNodes)
        {
            List<PluginOperationNode> nodes = new List<PluginOperationNode>(opNodes.Count);
            foreach (PluginOperationNode opNode in opNodes)
                nodes.Add(opNode);
            return new System.Collections.ArrayList(ExtractBOMFromFiles(nodes));
        }

        /// <summary>
        /// Extract BOMData from files
        /// </summary>
        /// <param name="opNodes">A list of file operation nodes</param>
        /// <returns>A list of BOMData, each corresponding to the operation node in the same index of the opNodes.</returns>
        public static List<BOMData> ExtractBOMFromFiles(List<PluginOperationNode> opNodes)
        {
            // Keyed by file version id so children can be matched to nodes in the same batch; Add
            // throws if two nodes share a version id.
            Dictionary<long, PluginOperationNode> opNodesDict = new Dictionary<long, PluginOperationNode>();
            List<BOMData> bomDataList = new List<BOMData>();
            BOMData bomData = null;

            foreach (PluginOperationNode opNode in opNodes)
                opNodesDict.Add(opNode.FileVersion.Id, opNode);

            foreach (PluginOperationNode opNode in opNodes)
            {
                // Only core assembly dependencies are read, so other dependency kinds never become
                // child nodes here.
                List<FileVersion.Dependency> dependencies = RequestWrapper.GetChildDependenciesRequestWrapper(opNode.FileVersion, File.Attributes.CoreAssembly);                
                List<PluginOperationNode> childOpNodeList = new List<PluginOperationNode>();	

                if (dependencies.Count > 0)
                {
                    foreach (FileVersion.Dependency dependency in dependencies)
                    {
                        File childFile = dependency.Child.File;
						// The child is moved to its latest version before the lookup, so a node
						// only matches when the batch holds that latest version id.
						RequestWrapper.UpdateToLatestFileVersionRequestWrapper(childFile, false);
                        if (opNodesDict.ContainsKey(childFile.FileVersion.Id))
                            childOpNodeList.Add(opNodesDict[dependency.Child.File.FileVersion.Id]);
                    }
                }
                
                string fileName = string.Empty;
                // A non-empty NewFileName means a renamed target, so the BOM is built for the new
                // name in the same directory as LocalPath.
                if (opNode.NewFileName != null && opNode.NewFileName.Length > 0)
                {
                    FileInfo fileInfo = new FileInfo(opNode.LocalPath);
                    fileName = fileInfo.DirectoryName + Path.DirectorySeparatorChar + opNode.NewFileName;
                }
                else
                {
                    fileName = opNode.LocalPath;
                }
                // childOpNodeList holds only children that are also in this batch; others keep
                // their vault names in the BOM.
                bomData = ExtractBOM(fileName, opNode.FileVersion, childOpNodeList);

				if (opNode.UpdatePartNumber)
				{
					// The root component is looked up by the resolved file name, e.g.
					// "Bracket_new.ipt" when NewFileName is set.
					int rootCompIndex = bomData.FindComponentIndex(opNode.FileVersion.Id, opNode.FileVersion.MasterId, Path.GetFileName(fileName));
					if( rootCompIndex >= 0 )
						bomData.UpdatePartNumber(bomData.GetComponentDefId(rootCompIndex), Path.GetFileNameWithoutExtension(opNode.NewFileName));
				}

                // Results stay in input order, so index i of the result matches opNodes[i].
                bomDataList.Add(bomData);
            }

            return bomDataList;
        }

        /// <summary>
        /// extracts BOMDate from CAD file and file in the vault
        /// </summary>
        /// <param name="fileVersion">FileVersion of the File</param>
        /// <param name="fileName">File Name of the CAD file</param>
        public static BOMData ExtractBOM(string fileName, FileVersion fileVersion, List<PluginOperationNode> childOpNodeList)
        {
            BOMData bomData = null;
            string xRefName = null;

     
            // The builder context is fetched once per file and reused for every renamed child
            // below.
            Connectivity.Request.Document.Currency.ExtensionHandler.BomBuilderContext _bomBuilderContext = RequestWrapper.GetBomBuildContextRequestWrapper(fileName);

            // BOM data comes from the latest checked-in version, not the version passed in; if
            // that is missing the method returns null.
            FileVersion fileVer = fileVersion.File.GetFileVersion(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, fileVersion.File.MaxCheckedInVersionNumber);
            if (fileVer != null)
            {
                
                bomData = fileVer.BOMData(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection);
                if (bomData == null)
                    return null;
                int numComponents = bomData.NumComponents;
                
                for (int compIndex = 0; compIndex < numComponents; compIndex++)
                {
                    if (bomData.IsComponentInternal(compIndex))
                    {
                        // In case of an IPart
                        // Very rarely, users can create empty .ipt(.idw) files from Vault client. CAD plugin
                        // does not have a record for these externally created .ipt(part),
                        // and will not send us to check if there are internal components or not.
                        // A work around here is to check if the ID of the rootnode of this .ipt file
                        // is zero. If it is zero, we know it is an empty .ipt file and can call CAD plugin
                        // to do checking
                        if (bomData.GetComponentDefId(compIndex) == 0)
                        {
                            // Only internal components with a zero definition id get a name from
                            // the CAD side; others keep the name stored in the vault.
                            xRefName = RequestWrapper.GetComponentNameRequestWrapper(fileName, bomData.IsComponentInternal(compIndex));

                            if (xRefName != null)
                            {
                                bomData.SetComponentName(compIndex, xRefName);
                            }
                        }
                    }
                    else
                    {
                        File foundFile = null;

                        long versionId = bomData.GetComponentXRefID(compIndex);

                        // Zero or negative ids mark components with no vault reference, so they
                        // skip the lookup and keep their ids.
                        if ( versionId > 0 )
                            foundFile = DocServices.Instance.GetFileByVersionId(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, versionId);

						if (foundFile != null)
						{
							
							// A reference to an older version is moved forward so its id can match
							// the operation nodes, which hold latest versions.
							if (foundFile.FileVersion.VersionNumber != foundFile.MaxCheckedInVersionNumber)
							{
								//File is not latest version
								RequestWrapper.UpdateToLatestFileVersionRequestWrapper(foundFile, true);
							}
							foreach (PluginOperationNode operationNode in childOpNodeList)
							{
								if (operationNode.FileVersion.Id == foundFile.FileVersion.Id )
								{
									//XRef File name in BOMData will be changed because of name resolution
									string newXrefFileName;
									FileInfo xrefFileInfo = new FileInfo(operationNode.LocalPath);
									// An empty NewFileName means no rename; the current vault name
									// is used in the node's local directory.
									if (operationNode.NewFileName != string.Empty)
									{
										newXrefFileName = xrefFileInfo.DirectoryName + Path.DirectorySeparatorChar + operationNode.NewFileName;
									}
									else
									{
										//In the case of Dependency Window.
										newXrefFileName = xrefFileInfo.DirectoryName + Path.DirectorySeparatorChar + operationNode.FileVersion.Name;
                                    }
                                    xRefName = RequestWrapper.GetComponentNameRequestWrapper(_bomBuilderContext, newXrefFileName, bomData.IsComponentInternal(compIndex));

									if (xRefName != null)
									{
										bomData.SetComponentName(compIndex, xRefName);
									}
								}
							}
			 
							// The XRef id is always rewritten to the found file's current version
							// id, even when no child node matched.
							bomData.SetComponentXRefID(compIndex, foundFile.FileVersion.Id);
						}
					}
				}
			}

			return bomData;
		}

		/// <summary>
		/// Update BOMStructure after upload 
		/// </summary>
		/// <param name="opNode">operation node</param>
		/// <param name="findPhantomMethod">The delegate for FindPhantomDelegate</param>
		/// 
		/// <returns>updated BOMData</returns>
		public static BOMData UpdateBOMData(PluginOperationNode opNode, BOMData.FindPhantomComponentHelper findPhantomMethod, bool updatePartNumber)
		{
			// The phantom helper must be set before any update so later component operations can
			// resolve phantom parts.
			BOMData bomData = opNode.FileVersion.BOMData(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection);
            bomData.FindPhantomComponentDelegate = findPhantomMethod;
			// The root is updated first, then each child; manually added dependencies and ignored
			// nodes are skipped.
			UpdateBOMDataFromOpNode(bomData, opNode, updatePartNumber, true);
			foreach (PluginVersionDependency versionDependency in opNode.ChildDependencies)
			{
				if (!versionDependency.ManualAdd && versionDependency.OperationNode.OperationType != PluginOperationNode.FileOperationType.Ignore)
				{
					UpdateBOMDataFromOpNode(bomData, versionDependency.OperationNode, versionDependency.OperationNode.UpdatePartNumber, false);
				}
			}
			return bomData;
		}
		
		/// <summary>
		/// Update BOMData based on the opNode's operation type 
		/// </summary>
		/// <param name="bomData">bomData to be updated</param>
		/// <param name="opNode">operation node</param>
		private static void UpdateBOMDataFromOpNode(BOMData bomData, PluginOperationNode opNode, bool updatePartNumber, bool updateRootComponent)
		{
			//Get index of the component
			int componentIndex = -1;

			// The root is taken by position; children are matched by original version, then by
			// local name without extension.
			if (updateRootComponent)
				componentIndex = bomData.GetRootComponentIndex();
			else
			{
				// Find by file version ID and MasterID
				componentIndex = bomData.FindComponentIndex(opNode.OriginalFileVersion.Id, opNode.OriginalFileVersion.MasterId, opNode.OriginalFileName);

				// If can't find by the original file name, check against the local file name
				if( componentIndex == -1 )
					componentIndex = bomData.FindComponentIndex( opNode.OriginalFileVersion.Id, opNode.OriginalFileVersion.MasterId, Path.GetFileNameWithoutExtension(opNode.LocalPath) );
			}

			// A node with no matching component leaves the BOM unchanged, and no part number
			// update happens.
			if (componentIndex == -1)
				return;
				
			switch (opNode.OperationType)
			{
				case PluginOperationNode.FileOperationType.Copy:
				{
					// The copy gets the name the CAD side builds from the target path, and the
					// copied file's version id.
					String filePath = opNode.NewFilePath + Path.DirectorySeparatorChar + opNode.NewFileName;
					String xRefName = RequestWrapper.GetComponentNameRequestWrapper(filePath, bomData.IsComponentInternal(componentIndex));

					//Edit the instance in the bomData file
					bomData.CopyBOMNode(componentIndex, xRefName, opNode.FileVersion.Id, updatePartNumber);

					// Refresh jsonBOMData for copied assemblies
					RefreshBOMFromPhantom(opNode, bomData, componentIndex);
					
					break;
				}
				case PluginOperationNode.FileOperationType.Reuse:
				{
					// Refresh jsonBOMData for reused assemblies
					RefreshBOMFromPhantom(opNode, bomData, componentIndex);
					break;
				}
				case PluginOperationNode.FileOperationType.Rename:
				{
					bool isInternal = bomData.IsComponentInternal(componentIndex);
					
					if (isInternal)
					{
						String filePath = opNode.NewFilePath + Path.DirectorySeparatorChar + opNode.NewFileName;
						String xRefName = RequestWrapper.GetComponentNameRequestWrapper(filePath, isInternal);
						if (xRefName != null)
						{
							bomData.SetComponentName(componentIndex, xRefName);
						}
					}
					else if (opNode.NewFileName != string.Empty)
					{
						//Get the newly named file in the vault and read that file's data
						FileVersion foundFile = DocServices.Instance.GetLatestFileVersion(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, opNode.FileVersion.File);
						BOMData originalBomData = foundFile.BOMData(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection);
						if (originalBomData != null)
						{
							int originalBomDataIndex = originalBomData.GetRootComponentIndex();
							bomData.ReplaceComponent(componentIndex, originalBomData, originalBomDataIndex, foundFile.Id);
							
						}
					}
					break;
				}
				case PluginOperationNode.FileOperationType.Replace:
				{
					if (bomData.IsComponentInternal(componentIndex))
					{
						String filePath = opNode.NewFilePath + Path.DirectorySeparatorChar + opNode.NewFileName;
						String xRefName = RequestWrapper.GetComponentNameRequestWrapper(filePath, true);
						if (xRefName != null)
						{
							bomData.SetComponentName(componentIndex, xRefName);
						}
						// An XRef id of -1 means no vault link, so only linked internal components
						// get the new version id.
						if (bomData.GetComponentXRefID(componentIndex) != -1)
						{
							long newVersionId = opNode.NewFileInVault.Id;
							bomData.SetComponentXRefID(componentIndex, newVersionId);
						}
					}
					else
					{
						//replace internal ref files with another ref files
						//remove instance and create instance to the new file

						//If the file is already in another ref instance in one component, do not replace, but remove old
						int index = bomData.FindComponentIndex(opNode.NewFileInVault.Id, opNode.NewFileInVault.MasterId, opNode.NewFileName);
						// If the new file is already a component, the old instance points at it,
						// so the same part is not added twice.
						if (index != -1)
						{
							bomData.ReplaceInstance(componentIndex, index);
						}
						else
						{
							BOMData originalBomData = RequestWrapper.GetBOMDataByFileVersionRequestWrapper(opNode.NewFileInVault);
							if (originalBomData != null)
							{
								int originalBomDataIndex = originalBomData.GetRootComponentIndex();
								bomData.ReplaceComponent(componentIndex, originalBomData, originalBomDataIndex, opNode.NewFileInVault.Id);

							}
						}
			             
			            

					}
					
					break;
				}
				case PluginOperationNode.FileOperationType.Ignore:
				{
					// Ignored files are removed as instances from the parent BOM.
					bomData.RemoveComponentInstance(componentIndex);
					break;
				}
				case PluginOperationNode.FileOperationType.Add:
				{
					break;
				}
			}

			// Done after the switch so the part number follows any change made there;
			// GetComponentDefId reads componentIndex again.
			if( updatePartNumber )
				bomData.UpdatePartNumber(bomData.GetComponentDefId(componentIndex), Path.GetFileNameWithoutExtension(opNode.NewFileName));
                            
		}

		/// <summary>
        /// Update jsonBomData for the phantom components
		/// </summary>
		/// <param name="opNode"></param>
		/// <param name="bomData"></param>
		/// <param name="compIndex"></param>
		private static void RefreshBOMFromPhantom(PluginOperationNode opNode, BOMData bomData, int compIndex)
		{
			// Only external phantom components are refreshed, from the cached BOM of the
			// operation's version.
			if (bomData.IsPhantom(compIndex) && !bomData.IsComponentInternal(compIndex))
			{
				BOMData phantomBOMData = opNode.FileVersion.GetCacheBOMData();
				if (phantomBOMData != null)
				{
					bomData.RefreshPhantom(compIndex, phantomBOMData, opNode.FileVersion.Id);
				}
			}
       
		}

	}
}
