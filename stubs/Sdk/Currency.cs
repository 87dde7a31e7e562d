// Stand-in for the client SDK's base currency: local paths, restrictions, exception parsing and local file-system helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Currency;

namespace Autodesk.DataManagement.Client.Framework.Currency
{
    /// <summary>An absolute local path.</summary>
    public abstract class PathAbsolute
    {
        protected PathAbsolute(string path) { FullPath = path == null ? null : Path.GetFullPath(path); }
        public string FullPath { get; }
        public override string ToString() => FullPath;
        public override bool Equals(object obj) => obj is PathAbsolute p && GetType() == p.GetType() && string.Equals(FullPath, p.FullPath, StringComparison.OrdinalIgnoreCase);
        public override int GetHashCode() => (FullPath ?? string.Empty).ToLowerInvariant().GetHashCode();
    }

    /// <summary>An absolute local file path.</summary>
    public class FilePathAbsolute : PathAbsolute
    {
        public FilePathAbsolute(string path) : base(path) { }
    }

    /// <summary>An absolute local folder path.</summary>
    public class FolderPathAbsolute : PathAbsolute
    {
        public FolderPathAbsolute(string path) : base(path) { }
        public FilePathAbsolute Combine(string fileName) => new FilePathAbsolute(Path.Combine(FullPath, fileName));
    }

    /// <summary>Why an operation cannot be done on an entity.</summary>
    public class Restriction
    {
        public Restriction(string entityName, string reason, bool isError = true) { EntityName = entityName; Reason = reason; IsError = isError; }
        public string EntityName { get; }
        public string Reason { get; }
        public bool IsError { get; }
    }

    /// <summary>A restriction the server reported in an error: its code and parameters.</summary>
    public class ExceptionRestriction : Restriction
    {
        public ExceptionRestriction(int restrictionCode, string[] parameters, string reason)
            : base(parameters != null && parameters.Length > 0 ? parameters[0] : string.Empty, reason) { RestrictionCode = restrictionCode; Params = parameters ?? new string[0]; }
        public int RestrictionCode { get; }
        public string[] Params { get; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Library
{
    /// <summary>An error raised by the client libraries.</summary>
    public class ClientException : Exception
    {
        public ClientException(string message) : base(message) { }
        public ClientException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Reads messages, titles, error codes and restrictions out of exceptions (server errors carry a code).</summary>
    public static class ExceptionParser
    {
        static Exception Innermost(Exception ex)
        {
            while (ex != null && (ex is System.Reflection.TargetInvocationException || ex is AggregateException) && ex.InnerException != null) ex = ex.InnerException;
            return ex;
        }

        static int? Code(Exception ex)
        {
            for (var e = ex; e != null; e = e.InnerException)
                if (e is Autodesk.Connectivity.WebServices.VaultServiceErrorException v) return v.ErrorCode;
            return null;
        }

        /// <summary>The server error code as text, or an empty string when the exception carries none.</summary>
        public static string GetErrorCode(Exception ex) => Code(ex)?.ToString() ?? string.Empty;

        public static string GetMessage(Exception ex)
        {
            ex = Innermost(ex);
            if (ex == null) return string.Empty;
            int? code = Code(ex);
            if (code != null && string.IsNullOrEmpty(ex.Message)) return new Autodesk.Connectivity.WebServices.VaultServiceErrorExceptionParser().GetMessage(code.Value);
            return ex.Message;
        }

        public static string GetTitle(Exception ex)
        {
            int? code = Code(ex);
            return code != null ? "Error " + code.Value : "Error";
        }

        /// <summary>The restrictions of a server error: one per error, with the code and the message as parameters.</summary>
        public static IList<ExceptionRestriction> GetRestrictions(Exception ex)
        {
            var list = new List<ExceptionRestriction>();
            for (var e = ex; e != null; e = e.InnerException)
                if (e is Autodesk.Connectivity.WebServices.VaultServiceErrorException v)
                    list.Add(new ExceptionRestriction(v.ErrorCode, v.Restrictions != null && v.Restrictions.Length > 1 ? v.Restrictions : new[] { string.Empty, v.Message }, v.Message));
            return list;
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Internal
{
    /// <summary>Local file helpers.</summary>
    public static class FileSystemUtils
    {
        public static void SetFileReadOnlyStatus(FilePathAbsolute path, bool readOnly) { if (path?.FullPath != null) SetFileReadOnlyStatus(new FileInfo(path.FullPath), readOnly); }

        public static void SetFileReadOnlyStatus(FileInfo file, bool readOnly)
        {
            if (file == null) return;
            file.Refresh();
            if (file.Exists && file.IsReadOnly != readOnly) file.IsReadOnly = readOnly;
        }

        /// <summary>Gives the local file the date (creation and last write).</summary>
        public static void ApplyDateTimeToFile(FilePathAbsolute path, DateTime date)
        {
            var fi = new FileInfo(path.FullPath);
            if (!fi.Exists) return;
            bool ro = fi.IsReadOnly;
            if (ro) fi.IsReadOnly = false;
            fi.CreationTime = date; fi.LastWriteTime = date;
            if (ro) fi.IsReadOnly = true;
        }
    }

    /// <summary>Reads the application's configuration (appSettings, then environment variables).</summary>
    public static class AppConfigurationManager
    {
        public static string GetString(string key) =>
            System.Configuration.ConfigurationManager.AppSettings[key] ?? Environment.GetEnvironmentVariable(key);
    }
}

namespace Autodesk.DataManagement.Client.Framework.Internal.ExtensionMethods
{
    /// <summary>Typed reads of configuration values.</summary>
    public static class NameValueCollectionExtensions
    {
        /// <summary>The value of the key converted to T, or the default when it is missing or does not convert.</summary>
        public static T Get<T>(this System.Collections.Specialized.NameValueCollection collection, string key, T defaultValue)
        {
            string text = collection?[key];
            if (string.IsNullOrEmpty(text)) return defaultValue;
            try
            {
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)(type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (Exception) { return defaultValue; }
        }
    }
}
