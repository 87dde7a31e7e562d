/*
 * Caches folder lookups by path, so only the first request for a given path string goes through
 * RequestWrapper and later requests return the stored folder.
 */
using System.Collections.Generic;
using Autodesk.Connectivity.WebServices;

namespace Connectivity.Explorer.Document
{
    public class FolderPathCache
    {
        public Connectivity.Services.Document.Folder GetFolderByPath(string folderPath)
        {
            if (m_folderPathToFolder.ContainsKey(folderPath)) {
                return m_folderPathToFolder[folderPath];
            }
            // Keys use the default case-sensitive comparison, so paths that differ only in case
            // are fetched and cached separately; a null result is cached too.
            Connectivity.Services.Document.Folder newFolder = RequestWrapper.GetFolderByPathRequestWrapper(folderPath);
            m_folderPathToFolder.Add(folderPath, newFolder);

            return newFolder;
        }

        private Dictionary<string, Connectivity.Services.Document.Folder> m_folderPathToFolder = new Dictionary<string, Connectivity.Services.Document.Folder>();
    }

}
