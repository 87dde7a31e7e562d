/*
 * Declares a disposable view for creating and uploading DWFs, exposing child dependent records and
 * a download directory. Each operation reports cancellation through an out flag and returns
 * restriction-reason pairs.
 */
using System;
using System.Collections.Generic;
using Connectivity.Application.VaultBase;
using Connectivity.Request.Common;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Document;
using Connectivity.Request.Document.Currency;

namespace Connectivity.Explorer.Document.ViewModel
{
    public interface IDwfUpdateView : IDisposable
    {
        IEnumerable<FileOperationRecord> ChildDependents { get; }
        string DownloadDirectory { get; set; }

        RestrictionReasonPairs CreateDwf(out bool isCancelled);
        RestrictionReasonPairs UploadDwfs(out bool isCancelled);
    }
}
