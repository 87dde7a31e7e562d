/*
 * Adapts one file version to the revision table parameter provider interface. The constructor
 * builds a data proxy over the shared connection for that version. GetData passes the caller's
 * headers and rows through that proxy and turns the stored result into an update parameter.
 */
using System;
using System.Collections.Generic;
using Connectivity.Services.Document;
using RTExtension = Connectivity.Request.Document.Currency.ExtensionHandler;
using DocRTApi = Connectivity.ClientShared.Doc.API.RevisionBlock;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class UpdateRTParameterProvider : RTExtension.IUpdateRTParameterProvider
    {
        /// <summary>
        /// Bound to the version given to the constructor; assigning FileVersion later does not
        /// rebuild this proxy.
        /// </summary>
        private DocRTApi.FileDataProxy m_fileProxy;

        public UpdateRTParameterProvider(FileVersion fileVersion)
        {
            this.FileVersion = fileVersion;
            this.m_fileProxy = new DocRTApi.FileDataProxy(ConnectionManager.Instance.Connection, fileVersion);
        }

        public FileVersion FileVersion
        {
            get;
            set;
        }

        public RTExtension.UpdateRTParameter GetData(List<string> columHeaders, List<Tuple<Dictionary<string, string>, bool>> rows)
        {
            var nativeBlock = new DocRTApi.NativeBlock() { ColumnHeaders = columHeaders, Rows = rows };
            // The proxy compares the native block with the stored data; the true argument is
            // passed through unchanged.
            DocRTApi.VaultBlock vaultData = this.m_fileProxy.GetData(nativeBlock, true);
            if (vaultData.UpToDate == true)
            {
                // Null signals that the stored data already matches, so the caller has nothing to
                // apply.
                return null;
            }

            return new RTExtension.UpdateRTParameter(vaultData.Rows, vaultData.IdColumns, vaultData.ColumnHeaders, vaultData.VisibleRowStartIndex);
        }
    }
}
