/*
 * Each method wraps one update-view operation in a request object. It builds the request with the
 * shared connection from ConnectionManager, runs it through the runtime's request executor, and
 * returns its Result read right after Execute returns. CreateContext produces the
 * UpdateViewContext that every extension method takes, so callers obtain it first. The later calls
 * use that context to ask whether a version can be updated, list restrictions or child dependents,
 * download dependents and create a DWF file.
 */
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Request.Common;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Document.Request.ExtensionHandler.UpdateView;
using Connectivity.Services.Document;
using Connectivity.Request.Common.Currency;
using System.Collections.Generic;
using System.IO;

namespace Connectivity.Explorer.Document.ViewModel
{
    public static class UpdateViewContextExtensions
    {
        public static UpdateViewContext CreateContext(string fileName, string fileClass)
        {
            // The extension is passed without its leading dot, so model.abc gives abc. A name with
            // no extension gives an empty string, and only the first dot is trimmed from what
            // GetExtension returns.
            var fileExtension = Path.GetExtension(fileName).TrimStart(new[] { '.' });
            var request = new GetUpdateViewContext(ConnectionManager.Instance.Connection, fileExtension, fileClass);
            // Result is read straight after Execute, so the request's result must be available
            // once Execute returns.
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

            return request.Result;
        }

        public static bool CanUpdateView(this UpdateViewContext context, FileVersion fileVersion)
        {
            var request = new CanUpdateView(ConnectionManager.Instance.Connection, context, fileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

            return request.Result;
        }

        public static List<RestrictionReasonPair> GetRestrictions(this UpdateViewContext context,
            FileVersion fileVersion, bool supportsRevision, bool includeHidden, long projectFileVersionId)
        {
            var request = new GetRestrictions(ConnectionManager.Instance.Connection, context, fileVersion, supportsRevision,
                    includeHidden, projectFileVersionId);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

            return request.Result;
        }

        public static List<FileOperationRecord> GetChildDependents(this UpdateViewContext context,
                                                                   FileVersion fileVersion,
                                                                   bool supportsRevision,
                                                                   bool includeHidden)
        {
            var request = new GetChildDependents(ConnectionManager.Instance.Connection, context, fileVersion,
                                                 supportsRevision, includeHidden);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

            return request.Result;
        }

        /// <summary>
        /// No result is read here; the call is made only for what the request does with
        /// downloadPath.
        /// </summary>
        public static void DownloadDependents(this UpdateViewContext context, string downloadPath)
        {
            var request = new DownloadDependents(ConnectionManager.Instance.Connection, context, downloadPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// The publish options are handed over as an XML string unchanged, together with the
        /// working folder the request uses.
        /// </summary>
        public static CreateDwfFileResult CreateDwfFile(this UpdateViewContext context, FileOperationRecord file, string workingFolder, string publishOptionsXml)
        {
            var request = new CreateDwfFile(ConnectionManager.Instance.Connection, context, file, workingFolder, publishOptionsXml);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

            return request.Result;
        }

        /// <summary>
        /// Unlike the other methods, this one takes no context and builds no request; it releases
        /// the shared DWF creation center instance directly and passes true.
        /// </summary>
        public static void ReleaseDwfGenerator()
        {
            DWFGenerator.DWFCreateCenter.Instance.Release(true);
        }
    }
}
