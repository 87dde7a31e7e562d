using Connectivity.Common;
using Connectivity.Explorer.Document.Dialogs;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using Autodesk.Connectivity.WebServices;
using Page = Connectivity.Common.Page;
using Connectivity.Common.BusinessLogic;
using Connectivity.ClientShared.Doc.Request.Settings;

namespace Connectivity.Explorer.Document.Services
{
}
