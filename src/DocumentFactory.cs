/*
 * Builds this explorer's concrete document objects: each Create is an explicit interface
 * implementation, so callers reach it only through the matching factory interface, and it passes
 * the server state and service straight to the new object.
 */
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Instantiate all the concrete Document objects
	/// </summary>
	public class DocumentFactory : Connectivity.Services.Document.Factory, Folder.IFactory, File.IFactory, FileVersion.IFactory
	{
		Folder Folder.IFactory.Create(ServerState serverState, Connectivity.Services.Document.Folders folderService)
		{
			return new DocFolder(serverState, folderService);
		}

		File File.IFactory.Create(ServerState serverState, Connectivity.Services.Document.Files fileService)
		{
			return new DocFile(serverState, fileService);
		}

		/// <summary>
		/// File versions are built from the same files service as files.
		/// </summary>
		FileVersion FileVersion.IFactory.Create(ServerState serverState, Connectivity.Services.Document.Files fileService)
		{
			return new DocFileVersion(serverState, fileService);
		}
	}
}
