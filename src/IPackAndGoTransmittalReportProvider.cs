/*
 * Transmittal report provider that also supplies a Windows Forms control and validates the
 * selected template.
 */
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    public interface IPackAndGoTransmittalReportProvider : ITransmittalReportProvider
    {
        Control TransmittalReportControl { get; }
        bool ValidateSelectedTemplate();
    }
}
