// Stand-in for namespaces of the shared client libraries that the plug-in imports but takes no type from: each holds one marker so the import resolves.
namespace Connectivity.Common.Telemetry { /// <summary>Usage reporting: nothing is reported.</summary>
    public static class TelemetryNamespace { public const bool Enabled = false; } }
namespace Connectivity.Common.PropertySync { /// <summary>Property synchronization between files and their properties.</summary>
    public static class PropertySyncNamespace { } }
namespace Connectivity.Common.Log { /// <summary>Client logging (see DataManagement.Common.Logging.Logger).</summary>
    public static class LogNamespace { } }
namespace Connectivity.Common.Logging { /// <summary>Client logging (see DataManagement.Common.Logging.Logger).</summary>
    public static class LoggingNamespace { } }
namespace Connectivity.Common.Extensions { /// <summary>Extension methods of the shared client.</summary>
    public static class ExtensionsNamespace { } }
namespace Connectivity.Common.Currency { /// <summary>Shared client currency types.</summary>
    public static class CurrencyNamespace { } }
namespace Connectivity.Common.CommonDialog { /// <summary>Shared client dialogs.</summary>
    public static class CommonDialogNamespace { } }
namespace Connectivity.Common.BusinessLogic { /// <summary>Shared client business logic.</summary>
    public static class BusinessLogicNamespace { } }
namespace Connectivity.Common.View { /// <summary>Shared client views.</summary>
    public static class ViewNamespace { } }
namespace Connectivity.Common.Vault.Presenter.Presenters { /// <summary>Presenters of the shared vault views.</summary>
    public static class PresentersNamespace { } }
namespace Connectivity.Common.Vault.Explorer { /// <summary>Shared vault explorer parts.</summary>
    public static class ExplorerNamespace { } }
namespace Connectivity.Common.Vault.Entities { /// <summary>Shared vault entities.</summary>
    public static class EntitiesNamespace { } }
namespace Connectivity.ClientShared.Doc.Request { /// <summary>Requests of the shared document client.</summary>
    public static class RequestNamespace { } }
namespace Connectivity.ClientShared.Doc.Request.Settings { /// <summary>Settings requests of the shared document client.</summary>
    public static class SettingsNamespace { } }
namespace Connectivity.ClientShared.Doc.Request.Query { /// <summary>Query requests of the shared document client.</summary>
    public static class QueryNamespace { } }
namespace Connectivity.ClientShared.Doc.Presentation { /// <summary>Presentation of the shared document client.</summary>
    public static class PresentationNamespace { } }
namespace Connectivity.ClientShared.Doc.API.Utilities { /// <summary>Utilities of the shared document client.</summary>
    public static class UtilitiesNamespace { } }
namespace Connectivity.ClientShared.Doc.API.DocSettings { /// <summary>Document settings of the shared document client.</summary>
    public static class DocSettingsNamespace { } }
namespace Connectivity.ClientShared.Doc.API.CommonEnums { /// <summary>Enumerations of the shared document client.</summary>
    public static class CommonEnumsNamespace { } }
namespace Connectivity.IO.Vault { /// <summary>Client file input and output with the vault.</summary>
    public static class VaultIONamespace { } }
namespace Connectivity.Resolve.ResolveHelper { /// <summary>Reference resolving helpers.</summary>
    public static class ResolveHelperNamespace { } }
namespace Connectivity.Foundation { /// <summary>Client foundation.</summary>
    public static class FoundationNamespace { } }
namespace Connectivity.Framework { /// <summary>Client framework.</summary>
    public static class FrameworkNamespace { } }
namespace Connectivity.Framework.Vault { /// <summary>Client framework for the vault.</summary>
    public static class VaultFrameworkNamespace { } }
namespace Utilities { /// <summary>General utilities.</summary>
    public static class UtilitiesNamespace { } }
namespace Connectivity.Explorer.DocumentPropertyFieldHandlers { /// <summary>Property field handlers of documents.</summary>
    public static class DocumentPropertyFieldHandlersNamespace { } }
namespace Connectivity.Explorer.ExtensibilityObjects { /// <summary>Explorer extensibility objects.</summary>
    public static class ExtensibilityObjectsNamespace { } }
namespace Connectivity.Explorer.Fjord { /// <summary>Explorer helpers of the Fjord release.</summary>
    public static class FjordNamespace { } }
namespace Connectivity.Explorer.ProjectFiles { /// <summary>Project file helpers of the explorer.</summary>
    public static class ProjectFilesNamespace { } }
namespace Connectivity.Explorer.Properties { /// <summary>Explorer property helpers.</summary>
    public static class PropertiesNamespace { } }
namespace Connectivity.ClientShared.Doc.API.Foundation { /// <summary>Foundation of the shared document client (preferences go through the SDK's Library.ApplicationPreferences).</summary>
    public static class DocFoundationNamespace { } }
