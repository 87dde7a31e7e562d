// Stand-in for the client request layer: restrictions and messages the requests report (Connectivity.Request.Common.Currency).
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using FileVersion = Connectivity.Services.Document.FileVersion;

namespace Connectivity.Request.Common.Currency
{
    /// <summary>A restriction (what is restricted, e.g. a file name) and its reason.</summary>
    public class RestrictionReasonPair
    {
        public RestrictionReasonPair() { }
        public RestrictionReasonPair(string restriction, string reason) { Restriction = restriction; Reason = reason; }
        public string Restriction { get; set; }
        public string Reason { get; set; }
        public override string ToString() => Restriction + ": " + Reason;
    }

    public class RestrictionReasonPairs : List<RestrictionReasonPair>
    {
        public RestrictionReasonPairs() { }
        public RestrictionReasonPairs(IEnumerable<RestrictionReasonPair> pairs) : base(pairs) { }
        public void Add(string restriction, string reason) => Add(new RestrictionReasonPair(restriction, reason));
    }

    /// <summary>A short and a long message about one entity.</summary>
    public class RequestStringInformation
    {
        public RequestStringInformation(string shortMsg, string longMsg) { ShortMsg = shortMsg; LongMsg = longMsg; }
        public string ShortMsg { get; }
        public string LongMsg { get; }
        public override string ToString() => LongMsg ?? ShortMsg;
    }

    /// <summary>A restriction a handler reported: its source (handler or file) and message.</summary>
    public class ExtensionRestriction
    {
        public ExtensionRestriction(string source, string message) { Source = source; Message = message; }
        public string Source { get; }
        public string Message { get; }
    }

    /// <summary>The restrictions the handler of a context reports for a version (publish or view update).</summary>
    public class GetRestrictions : RequestBase<List<RestrictionReasonPair>>
    {
        readonly Func<IEnumerable<RestrictionReasonPair>> m_get;
        public GetRestrictions(Connection connection, PublishContext context, FileVersion fileVersion) { m_get = () => context.Handler.GetRestrictions(fileVersion); }
        public GetRestrictions(Connection connection, UpdateViewContext context, FileVersion fileVersion, bool supportsRevision, bool includeHidden, long projectFileVersionId)
        { m_get = () => context.Handler.GetRestrictions(fileVersion, supportsRevision, includeHidden, projectFileVersionId); }
        protected override List<RestrictionReasonPair> Run() => (m_get() ?? Enumerable.Empty<RestrictionReasonPair>()).ToList();
    }
}
