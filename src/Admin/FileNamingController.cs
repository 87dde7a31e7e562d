/*
 * Two controllers over the server's file naming schemes, reached through Files.
 * FileNamingController loads the schemes into a cached ArrayList when it is built, patches the
 * default flags in that cache after a default change, and drops the cache after a delete.
 * EditFileNamingController keeps no cache: it forwards add, update and delete calls and only holds
 * a selected scheme and a list that its caller sets.
 */
using System;
using System.Collections;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.Admin
{
	class FileNamingController : IFileNamingController
	{
		ArrayList m_schemes;

		public FileNamingController()
		{
			try
			{
				m_schemes = GetSchemes(true);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public ArrayList GetSchemes(bool forceSync)
		{
			// With forceSync true the server is always read; with false it is read only when the
			// cache is empty, for example after DeleteScheme cleared it.
			if (m_schemes == null || forceSync)
			{
				m_schemes = Files.GetAllFileNamingSchemes();
			}
			return m_schemes;
		}

		public void SetDefaultScheme(long schemeId)
		{
			Files.SetDefaultScheme(schemeId);
			foreach (FileNamingScheme scheme in GetSchemes(false))
			{
				// Marks the chosen scheme and clears every other one, so the cache shows the new
				// default without a server re-read.
				scheme.IsDefault = (scheme.Id == schemeId);
			}
		}

		public void DeleteScheme(long schemeId)
		{
			// The cached list is dropped so the next GetSchemes re-reads from the server.
			Files.DeleteFileNamingScheme(schemeId);
			m_schemes = null;
		}

	}

	class EditFileNamingController : IEditFileNamingController
	{
		FileNamingScheme m_selectedScheme;
		ArrayList m_schemes;

		public EditFileNamingController()
		{
		}

		public FileNamingScheme AddScheme(FileNamingScheme scheme)
		{
			return Files.AddFileNamingScheme(scheme);
		}

		public void DeleteScheme(long schemeId)
		{
			Files.DeleteFileNamingScheme(schemeId);
		}

		public FileNamingScheme SelectedScheme
		{
			get
			{
				return m_selectedScheme;
			}
			set
			{
				m_selectedScheme = value;
			}
		}

		public ArrayList SchemeList
		{
			get
			{
				return m_schemes;
			}
			set
			{
				m_schemes = value;
			}
		}

		public FileNamingScheme UpdateScheme(FileNamingScheme scheme)
		{
			return Files.UpdateFileNamingScheme(scheme);
		}
	}
}
