/*
 * Keeps a lazily created, shared copy of three job queue settings read from the Vault server:
 * whether the queue is enabled, the maximum display count and the retry count. Instance builds the
 * copy through CreateCache on first access, and ClearCache drops it so the next access reads the
 * server again. Each update method writes only when the value differs from the cached one and
 * changes the cache only after the server call succeeds; on failure it shows the error and returns
 * false. The enabled flag, the maximum display count and the retry count each go through a
 * different server call.
 */
using System;
using System.Globalization;

using Autodesk.DataManagement.Client.Framework.CommonServices;
using Autodesk.DataManagement.Client.Framework.Vault;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Internal.ConnectionServiceMethods;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Request.Vault.Request.Vault;
using Connectivity.Request.Runtime;
using Connectivity.Common;
using Connectivity.Services.Job;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This class stores the job queue options settings cache, 
    /// please note this is not a list cache
    /// each time when job properties dialog is opened
    /// it will read the current options from vault
    /// </summary>
    public class JobQueueOptionsCache
    {
        /// <summary>
        /// Default kept when the server returns no value or reading fails before this value is set.
        /// </summary>
        private int m_iJobQueueMaxDisplay = 10000 ;
        private bool m_bJobQueueEnabled = false;
        private int m_iJobQueueRetryCount = 0;

        /// <summary>
        /// Option names used both when reading at cache creation and when writing updates.
        /// </summary>
        public const string JOBQUEUEMAXDISPLAY = "JobQueueMaximumDisplayCount";
        public const string JOBQUEURETRYDISPLAY = "JobQueueRetryDisplayCount";

        /// <summary>
        /// Shared instance; null until first access and again after ClearCache.
        /// </summary>
        private static JobQueueOptionsCache m_instance = null;

        public JobQueueOptionsCache()
        {

        }

        private void InitializeCache()
        {
        }

        public static JobQueueOptionsCache Instance
        {
            get
            {
                if (m_instance == null)
                {
                    CreateCache();
                }

                return m_instance;
            }
        }

        /// <summary>
        /// The setter changes only the cached flag and sends nothing to the server;
        /// UpdateJobQueueOptions writes it through.
        /// </summary>
        public bool JobQueueEnabled
        {
            get
            {
                return m_bJobQueueEnabled;
            }
            set
            {
                m_bJobQueueEnabled = value;
            }
        }

        public int JobQueueMaximumDisplay
        {
            get
            {
                return m_iJobQueueMaxDisplay;
            }
        }

        public int JobQueueRetryDisplay
        {
            get
            {
                return m_iJobQueueRetryCount;
            }
        }

        public bool UpdateJobQueueOptions(bool bQueueEnabled)
        {

            // An unchanged value makes no server call and still returns true.
            if (bQueueEnabled != m_bJobQueueEnabled)
            {
                try
                {
                    JobQueueServices.Instance.SetJobQueueEnabled(ConnectionManager.Instance.Connection, bQueueEnabled);
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex);
                    return false;
                }

                m_bJobQueueEnabled = bQueueEnabled;
            }

            return true;
        }
        public bool UpdateJobQueueRetryOptions(bool bQueueRetryEnabled)
        {
            // Parses as (count > 0) == enabled, since relational operators bind tighter than
            // equality; e.g. with a cached count of 3, true leaves it alone, false writes 0, and
            // with 0 cached true writes 1.
            if (m_iJobQueueRetryCount > 0 == bQueueRetryEnabled)
                return true;
            return UpdateJobQueueRetryDisplay(bQueueRetryEnabled ? 1 : 0);
        }
        public bool UpdateJobQueueRetryDisplay(int iQueueRetryDisplay)
        {
            if (iQueueRetryDisplay != m_iJobQueueRetryCount)
            {
                try
                {
                    // Formatted with the invariant culture so the stored option text is plain
                    // digits.
                    KnowledgeVaultServiceMethods.SetSystemOption(ConnectionManager.Instance.Connection,
                        JOBQUEURETRYDISPLAY, iQueueRetryDisplay.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex);
                    return false;
                }

                m_iJobQueueRetryCount = iQueueRetryDisplay;
            }
            return true;
        }

        public bool UpdateJobQueueMaximumDisplay(int iQueueMaxDisplay)
        {
            if (iQueueMaxDisplay != m_iJobQueueMaxDisplay)
            {
                try
                {
                    SetVaultOption vaultOption = new SetVaultOption(
                            ConnectionManager.Instance.Connection,
                            JOBQUEUEMAXDISPLAY,
                            iQueueMaxDisplay.ToString(CultureInfo.InvariantCulture));
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(vaultOption);
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex);
                    return false;
                }

                m_iJobQueueMaxDisplay = iQueueMaxDisplay;
            }
            return true;
        }

        private static void CreateCache()
        {
            // The instance is assigned before any read, so Instance returns an object even if
            // reading fails; the reads run in order and a failure keeps values already read and
            // defaults for the rest.
            m_instance = new JobQueueOptionsCache();

            try
            {
                // read from web service
                m_instance.JobQueueEnabled =
                    JobQueueServices.Instance.GetJobQueueEnabled(ConnectionManager.Instance.Connection);

                GetVaultOption getVaultOption = new GetVaultOption(
                        ConnectionManager.Instance.Connection,
                        JOBQUEUEMAXDISPLAY);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(getVaultOption);

                // A null result keeps the 10000 default.
                if (getVaultOption.Result != null)
                {
                    m_instance.m_iJobQueueMaxDisplay = int.Parse(getVaultOption.Result,
                        CultureInfo.InvariantCulture);
                }
                // Parsed with the current culture; null or non-numeric text throws and is
                // swallowed below, leaving the retry count at 0.
                m_instance.m_iJobQueueRetryCount = int.Parse(
                    KnowledgeVaultServiceMethods.GetSystemOption(ConnectionManager.Instance.Connection, JOBQUEURETRYDISPLAY));

            }
            // nothing to do
            catch (Exception)
            {
            }
        }

        public static void ClearCache()
        {
            m_instance = null;
        }

    }
}
