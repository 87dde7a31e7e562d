using Connectivity.Common;
using Connectivity.Explorer.Document.Dialogs;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Extensions;
using Connectivity.Request.Document.Notifications;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Enumeration;
using Connectivity.Services.Document;
using Autodesk.Connectivity.WebServices;
using Page = Connectivity.Common.Page;
using Connectivity.Common.BusinessLogic;
using Connectivity.ClientShared.Doc.Request.Settings;
using Connectivity.Request.Foundation.Currency.Structs;

namespace Connectivity.Explorer.Document.Services
{
}
