// Stand-in for the job queue services and job definitions: jobs are queued in the in-memory ServerStore.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server;
using VConn = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Services.Job
{
    /// <summary>A job to queue: type, description and parameters.</summary>
    public abstract class JobDefinition
    {
        protected JobDefinition(string jobType, string description) { JobType = jobType; Description = description; }
        public string JobType { get; }
        public string Description { get; set; }
        public int Priority { get; set; } = 10;
        public Dictionary<string, string> Params { get; } = new Dictionary<string, string>();
        /// <summary>Queues this job on the server.</summary>
        public long Queue() => ServerStore.Instance.AddJob(JobType, Description, Priority, Params).Id;
    }

    /// <summary>A job that makes a file (PDF, STEP, ...) from a file version.</summary>
    public abstract class FileCreateJob : JobDefinition
    {
        protected FileCreateJob(string jobType, string what, string vault, long fileVersionId, string fileName) : base(jobType, "Create " + what + ": " + fileName)
        {
            Params["EntityClassId"] = "FILE"; Params["FileVersionId"] = fileVersionId.ToString(); Params["VaultName"] = vault ?? "";
        }
    }
    public class PdfCreateJob : FileCreateJob
    {
        public PdfCreateJob() : this(null, 0, "") { }
        public PdfCreateJob(string vault, long fileVersionId, string fileName) : base("PDF.Create", "PDF", vault, fileVersionId, fileName) { }
    }
    public class StepCreateJob : FileCreateJob
    {
        public StepCreateJob() : this(null, 0, "") { }
        public StepCreateJob(string vault, long fileVersionId, string fileName) : base("STEP.Create", "STEP", vault, fileVersionId, fileName) { }
    }

    /// <summary>One job parameter.</summary>
    public class JobParamInfo
    {
        public JobParamInfo(string name, string value) { Name = name; Value = value; }
        public string Name { get; }
        public string Value { get; }
    }

    /// <summary>Job queue services reached with a connection.</summary>
    public class JobQueueServices
    {
        public static JobQueueServices Instance { get; } = new JobQueueServices();
        public long AddJob(VConn connection, string jobType, List<JobParamInfo> parameters, string description, int priority) =>
            ServerStore.Instance.AddJob(jobType, description, priority, (parameters ?? new List<JobParamInfo>()).ToDictionary(p => p.Name, p => p.Value)).Id;
        public bool GetJobQueueEnabled(VConn connection) => ServerStore.Instance.GetSetting("JobQueueEnabled", "true") == "true";
        public void SetJobQueueEnabled(VConn connection, bool enabled) => ServerStore.Instance.SetSetting("JobQueueEnabled", enabled ? "true" : "false");
    }

    /// <summary>A markup to store on a file version: its data and thumbnail.</summary>
    public class MarkupRow
    {
        public string Data { get; set; }
        public string Thumbnail { get; set; }
    }

    /// <summary>Holds the content-source property label providers, the defaults and those per entity class.</summary>
    public class ImportContentSourcePropDefService
    {
        readonly List<Connectivity.Request.Document.Request.File.IImportContentSourcePropDefProvider> m_defaults = new List<Connectivity.Request.Document.Request.File.IImportContentSourcePropDefProvider>();
        readonly Dictionary<string, List<Connectivity.Request.Document.Request.File.IImportContentSourcePropDefProvider>> m_byClass = new Dictionary<string, List<Connectivity.Request.Document.Request.File.IImportContentSourcePropDefProvider>>();
        public void RegisterDefaultProviders(List<Connectivity.Request.Document.Request.File.IImportContentSourcePropDefProvider> providers) { m_defaults.Clear(); m_defaults.AddRange(providers); }
        public void RegisterProviders(global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass entityClass, List<Connectivity.Request.Document.Request.File.IImportContentSourcePropDefProvider> providers) =>
            m_byClass[entityClass?.Id ?? ""] = new List<Connectivity.Request.Document.Request.File.IImportContentSourcePropDefProvider>(providers);
        public List<Connectivity.Request.Document.Request.File.IImportContentSourcePropDefProvider> GetProviders(string entityClassId) =>
            entityClassId != null && m_byClass.TryGetValue(entityClassId, out var l) ? l : m_defaults;
    }
}

namespace Autodesk.Connectivity.JobProcessor.Extensibility
{
    /// <summary>The job that makes a design visualization (DWF) file of a file version.</summary>
    public class DwfCreateJob : global::Connectivity.Services.Job.FileCreateJob
    {
        public DwfCreateJob(string vault, long fileVersionId, string fileName) : base("DWF.Create", "visualization file", vault, fileVersionId, fileName) { }
    }
}

namespace Connectivity.Services.Currency
{
    /// <summary>Asks whether files with an extension may be moved or renamed with their links fixed (all may, unless the server setting lists the extension).</summary>
    public class IsMoveRenameForExtensionAllowed : global::Connectivity.Request.Foundation.IRequest
    {
        readonly string m_extension;
        public IsMoveRenameForExtensionAllowed(VConn connection, string extension) { m_extension = extension ?? ""; }
        public bool Result { get; private set; }
        public void Execute() =>
            Result = !ServerStore.Instance.GetSetting("MoveRenameDisallowedExtensions", "").Split(';').Any(e => e.Length > 0 && string.Equals(e.TrimStart('.'), m_extension.TrimStart('.'), StringComparison.OrdinalIgnoreCase));
    }
}
