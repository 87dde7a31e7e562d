using System;
using System.IO;
using System.Collections.Generic;

using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Looks up the property update extension handlers for a file and caches them
    /// per file extension.
    /// </summary>
    public class PropertyEditData
    {
        private Dictionary<string, List<IPropertyUpdateExtensionHandler>> m_extensionToPropertyUpdateInterface;

        public PropertyEditData()
        {
        }

        public List<IPropertyUpdateExtensionHandler> GetAllPropertyUpdateInterfaces(FileVersion fileVersion)
        {
            // Path.GetExtension returns an empty string for a name without an extension, and all
            // such files of one class share one cache entry.
            string extensionName = Path.GetExtension(fileVersion.Name);

            if ((extensionName != null) && (extensionName != string.Empty))
            {
                extensionName = extensionName.ToLower();
            }

            string cacheKey = extensionName + "|" + fileVersion.FileClass.ToString();

            if (m_extensionToPropertyUpdateInterface == null)
            {
                m_extensionToPropertyUpdateInterface = new Dictionary<string, List<IPropertyUpdateExtensionHandler>>();
            }
            else if (m_extensionToPropertyUpdateInterface.ContainsKey(cacheKey))
            {
                return m_extensionToPropertyUpdateInterface[cacheKey];
            }

            // Handlers are resolved from the file name and class of the first file seen with this
            // extension and class. Later files with the same extension and class reuse that entry.
            object[] pUpdateHandlers = ExplorerApp.Instance.ExtHandlerManager.GetCommandHandler("document.propertyupdate", fileVersion.Name, fileVersion.FileClass.ToString());

            if (pUpdateHandlers == null || pUpdateHandlers.Length == 0)
            {
                return null;
            }

            List<IPropertyUpdateExtensionHandler> propertyUpdateHandlers = new List<IPropertyUpdateExtensionHandler>(pUpdateHandlers.Length);
            for (int i = 0; i < pUpdateHandlers.Length; ++i)
            {
                // Objects that do not implement the interface are stored as null entries, and the
                // count is kept.
                propertyUpdateHandlers.Add(pUpdateHandlers[i] as IPropertyUpdateExtensionHandler);
            }

            m_extensionToPropertyUpdateInterface.Add(cacheKey, propertyUpdateHandlers);

            return propertyUpdateHandlers;
        }

        /// <summary>
        /// Return the interface of the appropriate property update handler.
        /// </summary>
        public IPropertyUpdateExtensionHandler GetPropertyUpdateInterface(FileVersion fileVersion)
        {
            IPropertyUpdateExtensionHandler commandInterface = null;

            List<IPropertyUpdateExtensionHandler> handlers = GetAllPropertyUpdateInterfaces(fileVersion);
            if (handlers != null && handlers.Count > 0)
            {
                // Only the first handler is used, which may be null under the cast above.
                commandInterface = handlers[0];
            }

            return commandInterface;
        }
    }
}
