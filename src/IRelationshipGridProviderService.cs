using System;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Interface for Dependency Grid Provider Service
    /// </summary>
    public interface IRelationshipGridProviderService
    {
        /// <summary>
        /// Set the Provider to an associated command (ie. multiple commands may use the same provider)
        /// </summary>
        void SetProvider(Type command, IRelationshipGridProvider provider);

        /// <summary>
        /// Determines whether or not a command has a provider associated to it
        /// </summary>
        bool HasProvider(Type command);

        /// <summary>
        /// Returns the provider for a command
        /// </summary>
        IRelationshipGridProvider GetProvider(Type command);
    }
}
