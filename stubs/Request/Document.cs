// Stand-in for the client request layer: shared types of Connectivity.Request.Document (history filters, the layer's strings).
using System;

namespace Connectivity.Request.Document
{
    /// <summary>A filter of a file's history view (the plug-in's filters also sort the versions they get).</summary>
    public interface IHistoryFilterProvider
    {
        string DisplayName { get; }
    }

    /// <summary>Strings of the request layer.</summary>
    public static class Resource
    {
        public static string userDefinedGroupName => "User Defined";
        public static string editPropertyNoChangesNecessaryMessage => "No changes necessary.";
    }
}
