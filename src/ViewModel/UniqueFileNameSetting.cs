/*
 * Holds the vault's unique-file-name settings: the on/off switch, the excluded folders and the
 * excluded extensions, each exclusion list with its own enabled flag. Read loads these values from
 * the server for editing, and Save writes all five back over the current connection.
 */
using System;
using System.Collections.Generic;


using System.Linq;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Internal;
using Autodesk.Connectivity.WebServices;
using Connectivity.Application.VaultBase;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.ViewModel;

public class UniqueFileNameSetting
{
	private List<GridControlFolder> m_Folders = new List<GridControlFolder>();

	private List<string> m_FileExts = new List<string>();

	public List<GridControlFolder> Folders
	{
		get
		{
			return m_Folders;
		}
		set
		{
			m_Folders = value;
		}
	}

	public List<string> FileExts
	{
		get
		{
			return m_FileExts;
		}
		set
		{
			m_FileExts = value;
		}
	}

	public bool UniqueFileNameEnabled { get; set; }

	public bool AllowedFolderEnabled { get; set; }

	public bool AllowedFileExtEnabled { get; set; }

	public void Save()
	{
		Connection connection = ConnectionManager.Instance.Connection;
		KnowledgeVaultServices.Instance.SetUniqueFileNameRequired(connection, UniqueFileNameEnabled);
		KnowledgeVaultServices.Instance.SetUniqueFileNameExcludedFoldersAllowed(connection, AllowedFolderEnabled);
		// Only folder ids are sent to the server.
		KnowledgeVaultServices.Instance.SetUniqueFileNameExcludedFolders(connection, Folders.Select((GridControlFolder e) => e.GetFolder().Id).ToArray());
		KnowledgeVaultServices.Instance.SetUniqueFileNameExcludedExtsAllowed(connection, AllowedFileExtEnabled);
		// Every "*" is stripped before saving, so "*.ipt" is stored as ".ipt".
		KnowledgeVaultServices.Instance.SetUniqueFileNameExcludedExts(connection, FileExts.Select((string i) => i.Replace("*", "")).ToArray());
	}

	public bool Read()
	{
		Connection connection = ConnectionManager.Instance.Connection;
		try
		{
			UniqueFileNameEnabled = KnowledgeVaultServices.Instance.GetUniqueFileNameRequired(connection);
			AllowedFileExtEnabled = KnowledgeVaultServices.Instance.GetUniqueFileNameExcludedExtsAllowed(connection);
			string[] source = KnowledgeVaultServices.Instance.GetUniqueFileNameExcludedExts(connection);
			// If the server returns no extensions, FileExts keeps its current contents.
			if (source != null && source.Any())
			{
				// Each stored extension gets a "*" prefix and the list is sorted, so ".ipt" is
				// shown as "*.ipt".
				FileExts = (from ext in source
					select "*" + ext into obj
					orderby obj
					select obj).ToList();
			}
			AllowedFolderEnabled = KnowledgeVaultServices.Instance.GetUniqueFileNameExcludedFoldersAllowed(connection);
			long[] uniqueFileNameExcludedFolders = KnowledgeVaultServices.Instance.GetUniqueFileNameExcludedFolders(connection);
			// Folders that are found are added to whatever Folders already holds. An id that
			// resolves to null is skipped.
			foreach (long id in uniqueFileNameExcludedFolders)
			{
				Autodesk.Connectivity.WebServices.Folder folderById = connection.WebServiceManager.DocumentService.GetFolderById(id);
				if (folderById != null)
				{
					Folders.Add(new GridControlFolder(folderById));
				}
			}
			return true;
		}
		catch (VaultServiceCommunicationException)
		{
			string message = new VaultServiceErrorExceptionParser().GetMessage(241);
			Library.ShowError(message, null);
		}
		catch (Exception ex)
		{
			Library.ShowError(ex, null);
		}
		return false;
	}
}
