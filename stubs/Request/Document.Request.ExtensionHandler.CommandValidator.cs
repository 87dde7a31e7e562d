// Stand-in for the client request layer: command validation requests (Connectivity.Request.Document.Request.ExtensionHandler.CommandValidator).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using FileClassification = Autodesk.Connectivity.WebServices.FileClassification;

namespace Connectivity.Request.Document.Request.ExtensionHandler.CommandValidator
{
    /// <summary>A validator a file type may register: it can refuse adding or checking in a local file.</summary>
    public interface ICommandValidatorExtensionHandler
    {
        bool ValidateAddFile(string localFilePath, string virtualRoot, out string longResultMessage, out string shortResultMessage);
        bool ValidateCheckinFile(string localFilePath, string virtualRoot, out string longResultMessage, out string shortResultMessage);
    }

    /// <summary>Check-in applies when every file is checked out to the current user (folders and custom objects gather their files later).</summary>
    public class CanCheckinEntities : RequestBase<bool>
    {
        readonly List<IEntity> m_entities;
        public CanCheckinEntities(Connection connection, List<IEntity> entities) { m_entities = entities ?? new List<IEntity>(); }
        protected override bool Run() => m_entities.Count > 0 && m_entities.All(global::Connectivity.Request.Document.Request.File.CanCheckinHelper.CheckedOutToMe);
    }

    /// <summary>Whether a local file may be added at a server path: the file must exist, the name must be free there, and the validator of its type (if any) must accept it.</summary>
    public class ValidateAddFile : RequestBase<ValidateAddFile.RequestResult>
    {
        public class RequestResult
        {
            public bool Validate { get; set; }
            /// <summary>True when the server blocks adding design files from the explorer and this is one.</summary>
            public bool IsBlocked { get; set; }
            public string ShortResultMessage { get; set; }
            public string LongResultMessage { get; set; }
        }
        readonly string m_localPath, m_virtualPath;
        public ValidateAddFile(Connection connection, FileClassification fileClass, string localPath, string virtualPath) { m_localPath = localPath; m_virtualPath = virtualPath; }
        protected override RequestResult Run()
        {
            if (Directory.Exists(m_localPath)) return new RequestResult { Validate = true };
            if (!System.IO.File.Exists(m_localPath)) return new RequestResult { ShortResultMessage = "Missing", LongResultMessage = m_localPath + " does not exist." };
            string ext = Path.GetExtension(m_localPath).TrimStart('.').ToLowerInvariant();
            if (ServerStore.Instance.GetSetting("BlockExplorerDesignFileCheckin", "false") == "true" && global::Connectivity.Request.Document.DesignFileListModel.Load().CheckedExtensions.Contains(ext))
                return new RequestResult { IsBlocked = true, ShortResultMessage = "Blocked", LongResultMessage = "Design files must be added from their design application." };
            string target = (m_virtualPath ?? "$").TrimEnd('/') + "/" + Path.GetFileName(m_localPath);
            if (ServerStore.Instance.FindFileByPath(target) != null) return new RequestResult { ShortResultMessage = "Exists", LongResultMessage = target + " already exists." };
            var validator = ExtensionHandlers.Find<ICommandValidatorExtensionHandler>(m_localPath);
            if (validator != null && !validator.ValidateAddFile(m_localPath, m_virtualPath, out string longMsg, out string shortMsg))
                return new RequestResult { ShortResultMessage = shortMsg, LongResultMessage = longMsg };
            return new RequestResult { Validate = true };
        }
    }
}
