using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Foundation;
using Connectivity.ClientShared.Doc.Presentation.API;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document.ViewModel
{
}
