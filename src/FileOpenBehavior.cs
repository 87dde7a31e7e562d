using System;
using System.Collections.Generic;
using System.Linq;

using Connectivity.Explorer.Foundation;
using Connectivity.Request.Document.Currency.ExtensionHandler;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A utility class that helps with loading behavior keys and corresponding
    /// display strings.  This information is loaded from configuration files
    /// and user preferences.
    /// </summary>
    public class FileOpenBehavior
    {
        /// <summary>
        /// Gets the list of user configurable open extensions.
        /// </summary>
        public List<IOpenExtensionHandler> OpenExtensionHandlers { get; private set; }

        /// <summary>
        /// Keyed by the handler's full type name. It holds one entry per loaded handler, and the
        /// value may be null when the user has no preference.
        /// </summary>
        private Dictionary<string, string> m_configuredBehaviorKeysByHandlerName;

        #region Constants

        private const string CATEGORY = "Explorer Options";
        private const string PROPERTY = "File Open Behaviors";

        #endregion Constants

        /// <summary>
        /// Initializes instance of FileOpenBehavior.
        /// </summary>
        public FileOpenBehavior()
        {
            OpenExtensionHandlers = LoadHandlers();
            m_configuredBehaviorKeysByHandlerName = LoadConfig();
        }

        /// <summary>
        /// Retrieves the configured behavior key for the handler's type name.
        /// </summary>
        /// <param name="handler">open extension handler</param>
        /// <returns>behavior key, or null if none is configured</returns>
        public string GetHandlerConfiguredBehaviorKey(IOpenExtensionHandler handler)
        {
            string behaviorKey = null;

            string typeName = handler.GetType().FullName;
            // Handlers loaded later or of another type have no entry, so they return null.
            if( m_configuredBehaviorKeysByHandlerName.ContainsKey(typeName) )
            {
                behaviorKey = m_configuredBehaviorKeysByHandlerName[ typeName ];
            }

            return behaviorKey;
        }

        /// <summary>
        /// Adds an entry for type names not seen at load time. A null or empty key is kept in
        /// memory but ignored by Commit.
        /// </summary>
        public void SetHandlerConfiguredBehaviorKey(IOpenExtensionHandler handler, string key)
        {
            string typeName = handler.GetType().FullName;

            if( m_configuredBehaviorKeysByHandlerName.ContainsKey( typeName ) )
            {
                m_configuredBehaviorKeysByHandlerName[typeName] = key;
            }
            else
            {
                m_configuredBehaviorKeysByHandlerName.Add( typeName, key );
            }
        }

        /// <summary>
        /// Stores open extension configured behavior keys by user.
        /// </summary>
        public void Commit()
        {
            // overrides configuration file keys
            foreach (string typeName in m_configuredBehaviorKeysByHandlerName.Keys)
            {
                string behaviorKey = m_configuredBehaviorKeysByHandlerName[ typeName ];

                if( string.IsNullOrEmpty( behaviorKey ) == false )
                {
                    FileOpenBehaviorPreference.Set( typeName, behaviorKey );
                }
            }
        }

        /// <summary>
        /// Loads handler list from Configuration file.
        /// </summary>
        /// <returns>returns the list of handlers</returns>
        private List<IOpenExtensionHandler> LoadHandlers()
        {
            List<IOpenExtensionHandler> openExtHandlers = new List<IOpenExtensionHandler>();

            ExtensionHandlerServiceConfig config = ExtensionHandlerServiceConfig.Instance;
            for ( int i = 0; i < config.ExtensionHandlers.Count; ++i)
            {
                string name = config.ExtensionHandlers[i].Name;
                // Type.GetType returns null for names it cannot resolve. Such entries, and entries
                // whose interface is not IOpenExtensionHandler, are skipped silently.
                System.Type handlerInterface = Type.GetType(config.ExtensionHandlers[i].Interface);
                System.Type handlerType = Type.GetType(config.ExtensionHandlers[i].Type);
                int priority = config.ExtensionHandlers[i].Priority;
                System.Type handlerGroup = Type.GetType(config.ExtensionHandlers[i].Group);

                //Ensure type is an IOpenExtensionHandler
                if (handlerInterface == typeof(IOpenExtensionHandler) && handlerType != null)
                {
                    // A configured type that does not implement the interface stops loading
                    // entirely instead of being skipped.
                    if (!handlerInterface.IsAssignableFrom(handlerType))
                    {
                        string errorMessage = string.Format("{0} is not an instance of type {1}", 
                                                             handlerType.Name , 
                                                             handlerInterface.Name);
                        throw new Exception(errorMessage);
                    }

                    // Each handler is created through its parameterless constructor.
                    openExtHandlers.Add((IOpenExtensionHandler)Activator.CreateInstance(handlerType));
                }

            }

            return openExtHandlers;
        }

        /// <summary>
        /// Loads custom configuration by user if any.
        /// </summary>
        /// <returns>user configuration.</returns>
        private Dictionary<string, string> LoadConfig()
        {
            Dictionary<string, string> configuredBehaviorKeysByTypeName = new Dictionary<string, string>();

            //load from configuration files
            foreach (IOpenExtensionHandler handler in OpenExtensionHandlers)
            {
                string typeName = handler.GetType().FullName;

                //retrieve from user preference
                string behaviorKey = FileOpenBehaviorPreference.Get(typeName);

                configuredBehaviorKeysByTypeName.Add(typeName, behaviorKey);
            }

            return configuredBehaviorKeysByTypeName;
        }
    }
}
