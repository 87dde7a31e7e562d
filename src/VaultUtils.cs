using System;
using System.Collections;
using System.Windows.Forms;

using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Proxies;
using static Connectivity.Proxies.Document.DocumentServiceMethods;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Provides DCA utilities
    /// </summary>
    public class VaultUtils
    {
        /// <summary>
        /// The MultiSiteSyncProvider that is associated with the current command.
        /// If this is not null, then all calls to download a file will use this object 
        /// to manage any dialogs it chooses.
        /// </summary>
        private static Connectivity.Proxies.Document.DocumentServiceMethods.IMultiSiteSyncProvider m_currentSyncProvider;

        /// <summary>
        /// Private constructor to prevent instance creation.
        /// </summary>
        private VaultUtils()
        {
        }

        /// <summary>
        /// This allows the user settings for this form to be unique per vault as
        /// many of the Explorer's features are vault dependent.
        /// </summary>
        public static string PersistencePath()
        {
            // The path is stored per vault only while signed in; otherwise every vault shares the
            // application-wide path, so settings saved before sign-in land under a different key.
            VaultConnection vaultConnection = VaultExplorerAppBase.Instance.VaultManager.Connection;

            if (vaultConnection.IsSignedIn())
            {
                return ExplorerApp.Application.Name + @"\" + vaultConnection.VaultName;
            }

            return ExplorerApp.Application.Name;
        }

        public static string DialogSettingsKey()
        {
            return "Dialog Preferences";
        }


        /// <summary>
        /// Both File and FileVersion items reduce to their master id, so the result always holds
        /// the latest version of each file, never the version that was selected.
        /// </summary>
        public static ArrayList RefreshFileVersionListFromSelectionSet(Connectivity.Explorer.Framework.ExplorerSelectionSet selectionSet)
        {
            ArrayList fileVersionList = new ArrayList();

            // A null selection or object list yields an empty list rather than an exception.
            if (selectionSet == null || selectionSet.Objects == null)
                return fileVersionList;

            IEnumerator enumerator = selectionSet.Objects.GetEnumerator();
            while(enumerator.MoveNext())
            {
                File file = enumerator.Current as File;
                if (file != null)
                    fileVersionList.Add(file.MasterId);
                else
                {
                    FileVersion fieVer = enumerator.Current as FileVersion;
                    if (fieVer != null)
                        fileVersionList.Add(fieVer.File.MasterId);
                }
            }

            // Duplicate master ids are not removed here, so selecting two versions of one file can
            // return its latest version twice.
            return RefreshFileVersionListFromSelectionSet(fileVersionList);
        }

        /// <summary>
        /// The list must hold only boxed long values; any other element makes the array conversion
        /// throw, which the empty catch turns into an empty or partial result.
        /// </summary>
        public static ArrayList RefreshFileVersionListFromSelectionSet(ArrayList fields)
        {
            ArrayList fileVersionList = new ArrayList();
            if (fields.Count > 0)
            {
                try
                {
                    long[] fileMasterIds = (long[])fields.ToArray(typeof(long));
                    // A failure partway through keeps the versions already added, so callers can
                    // get fewer entries than ids without any error.
                    foreach (File file in Files.GetLatestFilesByMasterIds(fileMasterIds))
                        fileVersionList.Add(file.FileVersion);
                }
                catch
                {
                }
            }
            return fileVersionList;
        }

        /// <summary>
        /// Unlike the version variant, a null selection set or object list throws here.
        /// </summary>
        public static ArrayList RefreshFileListFromSelectionSet(Connectivity.Explorer.Framework.ExplorerSelectionSet selectionSet)
        {
            IEnumerator recordEnum = selectionSet.Objects.GetEnumerator();

            return RefreshFileList(recordEnum);
        }

        /// <summary>
        /// Master ids are deduplicated before the lookup, so each file appears at most once in the
        /// result.
        /// </summary>
        public static ArrayList RefreshFileList(IEnumerator recordEnum)
        {
            ArrayList fileList = new ArrayList();
            ArrayList fileMasterIdList = new ArrayList();

            while(recordEnum.MoveNext())
            {
                File file = recordEnum.Current as File;
                if (file != null)
                {
                    if (!fileMasterIdList.Contains(file.Id))
                        fileMasterIdList.Add(file.Id);
                }
                else
                {
                    FileVersion fileVersion = recordEnum.Current as FileVersion;
                    if (fileVersion != null && !fileMasterIdList.Contains(fileVersion.File.Id))
                        fileMasterIdList.Add(fileVersion.File.Id);
                }
            }

            if (fileMasterIdList.Count > 0)
            {
                try
                {
                    long[] fileMasterIds = (long[])fileMasterIdList.ToArray(typeof(long));

                    // Any lookup failure is swallowed and an empty list is returned, so callers
                    // cannot tell a failure from an empty selection.
                    fileList = Files.GetLatestFilesByMasterIds(fileMasterIds);
                }
                catch
                {
                }
            }
            return fileList;
        }

        /// <summary>
        /// Unlike the refresh variants, this keeps the exact version selected for FileVersion items
        /// and makes no server call; File items contribute their current FileVersion.
        /// </summary>
        public static ArrayList FileVersionListFromSelectionSet(Connectivity.Explorer.Framework.ExplorerSelectionSet selectionSet)
        {
            ArrayList fileVersionList = new ArrayList();

            IEnumerator enumerator = selectionSet.Objects.GetEnumerator();
            while(enumerator.MoveNext())
            {
                File file = enumerator.Current as File;
                if(file!= null)
                    fileVersionList.Add(file.FileVersion);
                else if(enumerator.Current is FileVersion)
                    fileVersionList.Add(enumerator.Current as FileVersion);
            }

            return fileVersionList;
        }

        /// <summary>
        /// Duplicates are kept, so two versions of one file add the same file twice.
        /// </summary>
        public static ArrayList FileListFromSelectionSet(Connectivity.Explorer.Framework.ExplorerSelectionSet selectionSet)
        {
            ArrayList fileList = new ArrayList();

            IEnumerator enumerator = selectionSet.Objects.GetEnumerator();
            while(enumerator.MoveNext())
            {
                Object obj = enumerator.Current;
                File file = obj as File;
                if (file != null)
                    fileList.Add(file);
                else
                {
                    FileVersion fileVersion = obj as FileVersion;
                    if (fileVersion != null)
                        fileList.Add(fileVersion.File);
                }
            }
            return fileList;
        }

        public static void RemoveDuplicateFileMastersFromFileVersionSelectionSet(Connectivity.Explorer.Framework.ExplorerSelectionSet selectionSet)
        {
            //---
            //	Sometimes duplicate file versions in the same folder will appear
            //	in the list.  Make sure that when we check in files, we only
            //	send the file version for file master once.
            //---
            if (selectionSet == null ||
                selectionSet.Objects == null || selectionSet.Objects.Count < 1)
                return;

            Type type = selectionSet.DefaultType;	
            object item0 = selectionSet.Objects[0];
            // Only a homogenous selection whose first item is a FileVersion is filtered; mixed
            // selections are left untouched.
            if (selectionSet.IsHomogenous() && item0 is FileVersion)
            {
                // The loop walks a copy because removing from the list being enumerated would
                // invalidate the enumerator.
                ArrayList v = selectionSet.Objects.Clone() as ArrayList;
                ArrayList sofar = new ArrayList();
                IEnumerator enumerator = v.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    FileVersion item = enumerator.Current as FileVersion;
                    if (item != null)
                    {
                        // The first version met for each master id is kept and later ones are
                        // removed, so selection order decides which version survives.
                        if (sofar.Contains(item.MasterId))
                        {
                            selectionSet.Objects.Remove(item);
                        }
                        else
                            sofar.Add(item.MasterId);
                    }
                }
            }
        }

        /// <summary>
        /// Sets or gets the value of the multisite sync provider used by the current command.
        /// This value should always be set to null when the operation is complete
        /// </summary>
        public static Connectivity.Proxies.Document.DocumentServiceMethods.IMultiSiteSyncProvider CommandMultiSiteSyncProvider
        {
            // This is a single static slot, so one command's provider is visible to every caller
            // until it is reset; EditCommand clears it in a finally block.
            get { return VaultUtils.m_currentSyncProvider; }
            set { VaultUtils.m_currentSyncProvider = value; }
        }



    }

    /// <summary>
    /// Provides a MultiSyncException exception
    /// </summary>
    public class MultiSyncException : System.Exception {
        /// <summary>
        /// Thrown by MultiSiteSyncProvider when the user declines a remote download and the
        /// provider was built to throw.
        /// </summary>
        public MultiSyncException() : base()
        { 
        }
    }

    /// <Desc>
    /// This object will maintain an interface which will be passed to all of the service methods
    /// that can take an ICallbackInfo object.  This object will be callback based so 
    /// that we can pick up the prompt the next time, thereby eliminating the UI duplication problem.
    /// 
    /// This design can be reused and placed into a common area in case other tools in the future
    /// wish to use the overloaded methods provided by this class.
    /// </Desc>
    public class MultiSiteSyncProvider : IMultiSiteSyncProvider
    {
        /// <summary>
        /// Indicates whether the exception should be thrown when a user hits cancel.
        /// </summary>
        private bool m_throwExceptionOnNoResponse;
        private Connectivity.Common.EPromptResponse m_lastResponse;
        private Connectivity.Explorer.Framework.ExplorerCommandContext m_commandContext;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandContext">The current command context - this allows the sync provider to feed back into the change list</param>
        /// <param name="throwExceptionOnNoResponse">Indicates whether the exception should be thrown when a user hits cancel.</param>
        public MultiSiteSyncProvider(ExplorerCommandContext commandContext, bool throwExceptionOnNoResponse)
        {
            m_throwExceptionOnNoResponse = throwExceptionOnNoResponse;
            m_commandContext = commandContext;
        }

        /// <summary>
        /// This constructor leaves the command context null and throwing disabled, so declining
        /// returns false and no change list is updated.
        /// </summary>
        public MultiSiteSyncProvider(Connectivity.Common.EPromptResponse defaultResponse)
        {
            this.DefaultResponse = defaultResponse;
        }

        /// <summary>
        /// Gets or Set the default response from the user to all prompts.
        /// If the user selected too, this value will be remembered for successive prompts.
        /// </summary>
        public Connectivity.Common.EPromptResponse DefaultResponse
        {
            get { return this.m_lastResponse; }
            set { this.m_lastResponse = value; }
        }

        /// <summary>
        /// Indicates that a user is about to synch a file that exists remotely.
        /// </summary>
        /// <param name="contextObject">The object being worked on - can be file or file version.  In this case, it will be file version.</param>
        /// <param name="fileName">The name of the file the remote data will be synched with.</param>
        public bool AskToAllowSynchWithRemoteSite(object contextObject, string fileName)
        {
            bool answerYes;
            // Once the user picks Yes to All or No to All the answer is reused and no further
            // prompt is shown for this provider instance.
            if (this.m_lastResponse != Connectivity.Common.EPromptResponse.ePromptResponseYesToAll &&
                this.m_lastResponse != Connectivity.Common.EPromptResponse.ePromptResponseNoToAll)
            {
                this.m_lastResponse = ExplorerPromptManager.PromptManager.GetAnswer("downloadRemoteFileMessage", fileName);
            }

            if (this.m_throwExceptionOnNoResponse)
            {
                // Cancel counts as a refusal here and aborts the whole operation; without
                // throwing, Cancel simply yields false.
                if (this.m_lastResponse == Connectivity.Common.EPromptResponse.ePromptResponseNo ||
                    this.m_lastResponse == Connectivity.Common.EPromptResponse.ePromptResponseNoToAll ||
                    this.m_lastResponse == Connectivity.Common.EPromptResponse.ePromptResponseCancel)
                {
                    throw new MultiSyncException();
                }
            }

            answerYes = this.m_lastResponse == Connectivity.Common.EPromptResponse.ePromptResponseYes || this.m_lastResponse == Connectivity.Common.EPromptResponse.ePromptResponseYesToAll;

            // The context object is marked updated whether the answer was yes or no, as long as no
            // exception was thrown.
            if (this.m_commandContext != null)
            {
                IExplorerObject explorerObject = contextObject as IExplorerObject;
                if (explorerObject != null)
                    this.m_commandContext.ChangeList.OnUpdate(explorerObject, true);
            }

            return answerYes;
        }
    }
}
