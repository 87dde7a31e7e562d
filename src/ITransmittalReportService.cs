/*
 * Registers transmittal report provider types by service name and returns providers by name; also
 * declares a save-report callback.
 */
using System;

namespace Connectivity.Explorer.Document
{
    public interface ITransmittalReportService
    {
        void Register(string serviceName, Type providerType);
        ITransmittalReportProvider GetProvider(string serviceName);
    }

    public delegate void SaveReportEvent(string filePath);
}
