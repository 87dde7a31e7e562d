/*
 * Offers a DXF-creation job command for .dwg, .idw and .ipt files. It hands setup and enablement
 * to a DXF administration cache, which is initialized at Vault sign-in.
 */
using System;
using Connectivity.ClientShared.Doc.API.DXF;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Job;

namespace Connectivity.Explorer.Document
{
    public class CreateDXFCommand : BaseCreateCommand<DxfCreateJob>
    {
        #region Protected Methods
        protected override void Application_VaultSignin(object sender, System.EventArgs e)
        {
            DxfAdministrationCache.Instance.Initialize();
        }

        protected override string[] SupportedExtensions => new[] { ".dwg", ".idw", ".ipt" };
        protected override string Extension { get { return "DXF"; } }
        #endregion

        #region IsEnabled
        /// <summary>
        /// The refresh flag is passed straight to the cache, and the cache's answer alone decides
        /// whether the command is enabled.
        /// </summary>
        protected override bool IsEnabled(bool refresh)
        {
            return DxfAdministrationCache.Instance.IsCreateEnabled(refresh);
        }
        #endregion
    }
}
