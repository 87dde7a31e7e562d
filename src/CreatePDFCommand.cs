/*
 * Supplies a PDF-creation job command for .dwg and .idw files, along with its administration
 * cache. Sign-in initializes the cache, and the command later reads its enablement from that same
 * cache instance.
 */
using System;
using Connectivity.ClientShared.Doc.API.PDF;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Job;

namespace Connectivity.Explorer.Document
{
    public class CreatePDFCommand : BaseCreateCommand<PdfCreateJob>
    {
        #region Protected Methods
        protected override void Application_VaultSignin(object sender, EventArgs e)
        {
            PdfAdministrationCache.Instance.Initialize();
        }

        protected override string[] SupportedExtensions => new[] { ".dwg", ".idw" };
        protected override string Extension { get { return "PDF"; } }
        #endregion

        #region IsEnabled
        protected override bool IsEnabled(bool refresh)
        {
            return PdfAdministrationCache.Instance.IsCreateEnabled(refresh);
        }
        #endregion
    }

    internal class PdfAdministrationCache : BaseAdministrationCache
    {
        private static PdfAdministrationCache m_instance;
        /// <summary>
        /// The instance is created on first access and reused afterwards, so sign-in initialization
        /// and IsEnabled work on the same object.
        /// </summary>
        public static PdfAdministrationCache Instance => m_instance ?? (m_instance = new PdfAdministrationCache());

        #region Reload
        protected override void Reload()
        {
            // The PDF options manager is assigned before the base reload runs, so it is already in
            // place when that reload executes.
            m_publishOptionsMgr = PdfOptionsManager.Instance;
            base.Reload();
        }
        #endregion
    }
}
