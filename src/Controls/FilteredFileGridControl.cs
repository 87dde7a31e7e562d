/*
 * Declares the handler signature for reporting a newly selected version number, passed as an int
 * with its sender.
 */
using System.Windows.Forms;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.Controls
{
    public delegate void SelectedVersionChangedHandler(object sender, int versionNum);
}
