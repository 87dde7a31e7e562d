/*
 * Provides a STEP-creation job command for .ipt and .iam files, with an administration cache of
 * its own. Sign-in initializes that cache, and IsEnabled queries it.
 */
using System;
using System.Windows.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.ClientShared.Doc.API.STEP;
using Connectivity.Common;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Job;

namespace Connectivity.Explorer.Document
{
    public class CreateSTEPCommand : BaseCreateCommand<StepCreateJob>
    {
        #region Protected Methods
        protected override void Application_VaultSignin(object sender, EventArgs e)
        {
            StepAdministrationCache.Instance.Initialize();
        }

        /// <summary>
        /// Unlike the DXF and PDF commands, this list has no .dwg or .idw entry, so only .ipt and
        /// .iam files are offered.
        /// </summary>
        protected override string[] SupportedExtensions => new[] { ".ipt", ".iam" };
        protected override string Extension { get { return "STEP"; } }
        #endregion

        #region IsEnabled
        protected override bool IsEnabled(bool refresh)
        {
            return StepAdministrationCache.Instance.IsCreateEnabled(refresh);
        }
        #endregion
    }

    internal class StepAdministrationCache : BaseAdministrationCache
    {
        private static StepAdministrationCache m_instance;
        /// <summary>
        /// The singleton is built lazily, so the instance initialized at sign-in is the one
        /// IsEnabled later queries.
        /// </summary>
        public static StepAdministrationCache Instance => m_instance ?? (m_instance = new StepAdministrationCache());

        #region Reload
        protected override void Reload()
        {
            // The shared options field is pointed at the STEP options manager before the base
            // reload, so that reload runs with the STEP manager already set.
            m_publishOptionsMgr = StepOptionsManager.Instance;
            base.Reload();
        }
        #endregion
    }
}
