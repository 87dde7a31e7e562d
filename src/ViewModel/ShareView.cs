/*
 * Drives one share-view export of a single file version. It checks restrictions, publishes the
 * file into a collaboration package inside a fresh temporary folder, uploads it through a shared
 * IShareViewProxy, and records usage attributes. The PublishContext is created lazily and reused
 * by the restriction check and every publish call. CreateOutputFile tries direct collaboration
 * export when the host supports it, LMV export for .nwd files, or else DWF export; the DWF is
 * converted by an external translator and zipped into a .collaboration archive. The resulting path
 * goes into m_collabPath, which UploadOutputFile reads, so CreateOutputFile must run first;
 * Dispose deletes the temporary folder.
 */
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault.Interfaces;
using Connectivity.Common.Vault.Interfaces.ShareView;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Document.Request.ExtensionHandler.Publish;
using DWFGenerator;
using DWFGenerator.DWFLibrary.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using PublishContext = Connectivity.Request.Document.Currency.ExtensionHandler.PublishContext;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class ShareView : IDisposable
    {
        /// <summary>
        /// Extension of the zipped LMV packages and of the final share-view file built from them.
        /// </summary>
        private const string COLLAB_EXT = ".collaboration";

        /// <summary>
        /// Package to upload. It is reset at the start of each CreateOutputFile and set only when a
        /// route actually produces a file, so it can stay null after a failed run.
        /// </summary>
        private string m_collabPath;
        /// <summary>
        /// Per-run temporary folder named by a new GUID; all publish output is written under it and
        /// Dispose deletes it.
        /// </summary>
        private string m_downloadDirectory;
        private PublishContext m_context;
        private readonly Connectivity.Services.Document.FileVersion m_fileVersion;
        private IShareViewProxy m_shareViewProxy;
        private string m_shareViewName;
        private string m_viewerID;
        /// <summary>
        /// The caller's chosen options. They are handed to DWFCreateCenter only in the Inventor
        /// option mode and cleared after publishing in that mode.
        /// </summary>
        private Dictionary<string, object> m_activeOptionToVal;
        /// <summary>
        /// Attribute name/value pairs sent with the usage waypoint.
        /// </summary>
        private Dictionary<string, string> m_CIPAttributes;
        /// <summary>
        /// Native routine that zips a whole directory into one file; it packages the LMV output.
        /// </summary>
        [DllImport(@"SimpleShareDataWrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SimpleShareDataWrapper_Zip(string sourceDirectoryPath, string destinationFilePath);

        public ShareView(Connectivity.Services.Document.FileVersion fileVersion)
        {
            m_fileVersion = fileVersion;
            // The proxy is shared through the app's service registry. The first ShareView creates
            // it, attaches the log handler and registers it; later instances take the registered
            // proxy from Services.
            m_shareViewProxy = CommonApp.Instance.Services.Get<IShareViewProxy>();

            // ReSharper disable once RedundantCheckBeforeAssignment
            if (m_shareViewProxy == null)
            {
                m_shareViewProxy = ShareViewProxyFactory.CreateInstance(ExplorerApp.Application.ExplorerForm.Handle);

                m_shareViewProxy.OnLog += VaultExplorerAppBase.Instance.ShareViewProxyLog;
                CommonApp.Instance.Services.Add(m_shareViewProxy);
            }

            m_CIPAttributes = new Dictionary<string, string>();
            // Added up front so every waypoint carries the extension, e.g. ".dwg".
            CIPAddAttributes("FileExtension", Path.GetExtension(fileVersion.Name));
        }

        public PublishContext Context
        {
            get
            {
                // Created on first access and cached for this object's lifetime, so the
                // restriction check and all publish calls share one context.
                if (m_context != null) return m_context;

                m_context = PublishContextExtensions.CreateContext(m_fileVersion.Name, m_fileVersion.FileClass.ToString());

                return m_context;
            }
        }

        public string ShareViewName
        {
            set { m_shareViewName = value; }
            get { return m_shareViewName; }
        }

        public IMultiSiteSyncProvider MultiSiteSyncProvider { get; set; }
        public Connectivity.Services.Document.FileVersion SelectedFileVersion { get { return m_fileVersion; } }

        #region Initialize

        public bool UseEntitlementCheck { get { return m_shareViewProxy.UseEntitlementCheck; } }

        public bool? ReadyToExecute { get { return m_shareViewProxy.ReadyToExecute; } }

        /// <summary>
        /// An empty collection means nothing blocks the share.
        /// </summary>
        public Connectivity.Request.Common.Currency.RestrictionReasonPairs Initialize()
        {
            var restrictions = CheckGeneralRestrictions();

            return restrictions;
        }

        public bool HostAppSupportExportLMV()
        {
            // The extension comes from the version's string form, and only ".nwd" matches. The
            // comparison is case-sensitive, so ".NWD" returns false.
            var fileExtension = Path.GetExtension(m_fileVersion.ToString());
            if (fileExtension == ".nwd")
            {
                return true;
            }
            return false;
        }

        public bool DoesHostApplicationSupportShareView()
        {
            return Context.CanPublish(m_fileVersion, PublishFormatType.ExportCollaboration);
        }

        /// <summary>
        /// Determines what kind of plugin settings options(Inventor or Document) should be displayed.
        /// </summary>
        public ShareViewsOptionMode DetermineOptionCategory()
        {
            // Only .iam and .ipt select Inventor mode; .dwg, .idw and any other extension give
            // ListOfOption.
            var fileExtension = Path.GetExtension(m_fileVersion.ToString());

            switch (fileExtension)
            {
                // drawing files on server with Inventor extension should be checked with Document options
                case ".iam":
                case ".ipt":
                    return ShareViewsOptionMode.Inventor;
                case ".dwg":
                case ".idw":
                    return ShareViewsOptionMode.ListOfOption;
                default:
                    return ShareViewsOptionMode.ListOfOption;
            }
        }

        /// <summary>
        /// Saves the options to be used on Save.
        /// </summary>
        public void SaveActiveOptions(Dictionary<string, object> activeOptionToValue)
        {
            // The dictionary is copied, so later changes by the caller don't reach the publish;
            // passing null throws.
            m_activeOptionToVal = new Dictionary<string, object>(activeOptionToValue);
        }

        #endregion Initialize
        #region UploadOutputFile

        public CreateDwfFileResult CreateOutputFile()
        {
            try
            {
                m_collabPath = null;
                // Each call starts a new GUID-named temporary folder, and Dispose deletes it
                // later.
                m_downloadDirectory = Connectivity.Common.FileSystemRequest.GetTemporaryDirectory(Guid.NewGuid().ToString()).FullName;

                CreateDwfFileResult fileResult = null;

                // Options are placed on DWFCreateCenter before any publish call and removed again
                // in the finally block.
                SetShareViewOptionsForPublish();
                if (DoesHostApplicationSupportShareView())
                {
                    fileResult = PublishToCollaboration();
                    // GENERATE_LMV switches to the DWF route. Any other non-success status, or a
                    // null result, is returned as is with no package path.
                    if (fileResult?.DwfGeneratorResult != null)
                    {
                        if (fileResult.DwfGeneratorResult.Status == DWFGeneratorStatusEnum.SUCCESS)
                        {
                            m_collabPath = fileResult.DwfGeneratorResult.Names?.FirstOrDefault();
                            RenameOutputFile();
                        }
                        else if (fileResult.DwfGeneratorResult.Status == DWFGeneratorStatusEnum.GENERATE_LMV)
                        {
                            fileResult = PublishToCollaborationUsingDWF(ref m_collabPath, m_shareViewName);
                        }
                    }
                }
                else if (HostAppSupportExportLMV())
                {
                    // Only .nwd files reach this branch; a missing or unsuccessful LMV result
                    // falls back to the DWF route.
                    fileResult = PublishToCollaborationUsingLMV(ref m_collabPath, m_shareViewName);
                    if (fileResult?.DwfGeneratorResult == null || fileResult.DwfGeneratorResult.Status != DWFGeneratorStatusEnum.SUCCESS)
                    {
                        fileResult = PublishToCollaborationUsingDWF(ref m_collabPath, m_shareViewName);
                    }
                }
                else
                {
                    fileResult = PublishToCollaborationUsingDWF(ref m_collabPath, m_shareViewName);
                }

                return fileResult;
            }
            finally
            {
                // This runs on success and on exceptions. Inventor options are detached and
                // cleared so they don't carry into a later run, and the DWFCreateCenter instance
                // is released.
                if (DetermineOptionCategory() == ShareViewsOptionMode.Inventor)
                {
                    DWFCreateCenter.Instance.InventorSharedViewOptionsNamedValueMap = null;
                    m_activeOptionToVal?.Clear();
                }

                DWFCreateCenter.ReleaseExistingInstance(true);
            }
        }

        private void SetShareViewOptionsForPublish()
        {
            if (DetermineOptionCategory() == ShareViewsOptionMode.Inventor)
            {
                DWFCreateCenter.Instance.InventorSharedViewOptionsNamedValueMap = m_activeOptionToVal;
            }
        }

        private void RenameOutputFile()
        {
            // Renaming is skipped when the base name already equals the share view name, e.g.
            // "bracket.ipt" with the name "bracket". Otherwise the output moves to the share view
            // name, keeping its extension and folder; File.Move throws if that target already
            // exists.
            if (Path.GetFileNameWithoutExtension(SelectedFileVersion.ToString()) == m_shareViewName)
            {
                return;
            }

            var parentDirectory = Path.GetDirectoryName(m_collabPath);
            var fileExtension = Path.GetExtension(m_collabPath);

            var newCollabPath = Path.Combine(parentDirectory, m_shareViewName + fileExtension);

            System.IO.File.Move(m_collabPath, newCollabPath);
            m_collabPath = newCollabPath;
        }

        public IUploadFileResponse UploadOutputFile()
        {
            // This reads the path set by CreateOutputFile; m_viewerID is only updated on a
            // successful upload.
            var response = m_shareViewProxy.UploadFile(m_collabPath);
            if (response.Status == StatusCode.Success)
            {
                m_viewerID = response.UploadedFileID;
            }

            return response;
        }

        #endregion

        public bool SSOLogin()
        {
            var success = m_shareViewProxy.SSOLogin();
            return success;
        }

        public ServiceEntitlement GetServiceEntitlement()
        {
            return m_shareViewProxy.GetServiceEntitlement();
        }

        public void ReloadSharedViews()
        {
            m_shareViewProxy.ReloadSharedViews();
        }

        public void DisplayErrorInSharedViewsPanel(SharedViewsErrorType errorType)
        {
            m_shareViewProxy.DisplayErrorInSharedViewsPanel(errorType);
        }
        #region Finalize

        /// <summary>
        /// Cleans up after complete Share View process.
        /// </summary>
        public void CleanUp()
        {
            Dispose();
        }

        public void CIPAddAttributes(string AttributeName, string AttributeValue)
        {
            // The first value for a name is kept, and later calls with the same name are ignored.
            if (!m_CIPAttributes.ContainsKey(AttributeName))
            {
                m_CIPAttributes.Add(AttributeName, AttributeValue);
            }
        }

        public void RecordCustomWaypoint()
        {
            var cipService = CommonApp.Instance.Services.Get<CIPService>();
            // The event name is built from the segments EDM and ShareView, and it is sent with
            // every attribute collected so far.
            cipService.RecordCustomWaypoint(CIPService.Dotify(new string[] { "EDM", "ShareView" } ), m_CIPAttributes, "EDM.CommandState", true);
        }

        #endregion

        #region Restrictions

        /// <summary>
        /// Check general restriction related to file
        /// </summary>
        /// <returns> List of RestrictionReasonPair</returns>
        private Connectivity.Request.Common.Currency.RestrictionReasonPairs CheckGeneralRestrictions()
        {
            Connectivity.Request.Common.Currency.RestrictionReasonPairs results = new Connectivity.Request.Common.Currency.RestrictionReasonPairs();

            // A cloaked file skips the server query, so only this one reason is reported.
            if (m_fileVersion.File.Cloaked)
            {
                results.Add(m_fileVersion.Name, Resource.fileIsInaccessible);
            }

            if (!results.Any())
            {
                try
                {
                    results.AddRange(this.Context.GetRestrictions(m_fileVersion));
                }
                catch (Exception ex)
                {
                    // Errors from creating the context or querying restrictions become an entry
                    // for this file carrying the exception message, instead of propagating.
                    results.Add(m_fileVersion.Name, ex.Message);
                }
            }

            return results;
        }

        #endregion
        
        public static bool IsFileFormatSupported(string fileName)
        {
            // Fixed extension list, matched by the Path helper; HostAppSupportExportLMV and
            // DetermineOptionCategory use narrower subsets of it.
            return Common.Utils.Path.HasExtension(fileName, new string[] { ".dwg", ".iam", ".ipt", ".idw", ".nwd", ".nwf", ".nwc", ".ifc", ".dwf", ".dwfx" });
        }

        #region Publish Helper Methods
        private CreateDwfFileResult PublishToCollaboration()
        {
            var dwfFileResult = Context.Publish(ConnectionManager.Instance.Connection, m_fileVersion, m_downloadDirectory, PublishFormatType.ExportCollaboration, GetSupportsRevisions(), GetIncludeHidden());

            return dwfFileResult;
        }

        private CreateDwfFileResult CreateDWF()
        {
            // Loads the cached publish options before the DWF publish; CreateLMV does the same
            // before the LMV publish.
            PublishOptionsManager.Instance.SetPublishOptionsString(PublishOptionsCache.Instance.OptionsXml);
            var dwfFileResult = Context.Publish(ConnectionManager.Instance.Connection, m_fileVersion, m_downloadDirectory, PublishFormatType.ExportDWF, GetSupportsRevisions(), GetIncludeHidden());

            return dwfFileResult;
        }
        private CreateDwfFileResult CreateLMV()
        {
            PublishOptionsManager.Instance.SetPublishOptionsString(PublishOptionsCache.Instance.OptionsXml);
            var dwfFileResult = Context.Publish(ConnectionManager.Instance.Connection, m_fileVersion, m_downloadDirectory, PublishFormatType.ExportLMV, GetSupportsRevisions(), GetIncludeHidden());

            return dwfFileResult;
        }
				private CreateDwfFileResult PublishToCollaborationUsingDWF(ref string collabFilePath, string shareViewName)
        {
            // Cleared first, so the caller sees null unless the package is actually produced.
            collabFilePath = null;
            var dwfFileResult = CreateDWF();
            if(dwfFileResult != null && dwfFileResult.DwfGeneratorResult.Status == DWFGeneratorStatusEnum.SUCCESS)
            {
                var origDwfPath = dwfFileResult.DwfGeneratorResult.Names?.FirstOrDefault() ;

                string newDwfPath = string.Empty;
                // The DWF gets a random name before translation, and that name also names the zip.
                // For example, "ab12cd34.efg.dwf" leads to "ab12cd34.efg.dwf.collaboration" inside
                // the LMV output folder.
                string newDwfName = Path.GetRandomFileName() + ".dwf";
                if (File.Exists(origDwfPath))
                {
                    newDwfPath = Path.Combine(Path.GetDirectoryName(origDwfPath), newDwfName);
                    File.Move(origDwfPath, newDwfPath);
                }

                // Translation and zipping run in sequence: the translator fills a new folder, then
                // the whole folder is zipped.
                string lmvDirectory = GenerateLMVFromDWF(newDwfPath);
                string lmvCollabPath = GetCollaborationFileFromLMV(lmvDirectory, newDwfName);

                try
                {
                    if (File.Exists(lmvCollabPath))
                    {
                        // The final package sits beside the original DWF and is named after the
                        // share view.
                        collabFilePath = Path.Combine(Path.GetDirectoryName(origDwfPath), shareViewName + COLLAB_EXT);
                        File.Move(lmvCollabPath, collabFilePath);
                    }
                }
                catch (Exception)
                {
                    // A failed move whose target path is 260 characters or longer is reported with
                    // the name-too-long message; any other failure is rethrown unchanged.
                    if (collabFilePath.Length >= 260)
                    {
                        throw new ApplicationException(Resource.addFilesNameTooLongError);
                    }

                    throw;
                }   
            }
            
            return dwfFileResult;
        }
        private CreateDwfFileResult PublishToCollaborationUsingLMV(ref string collabFilePath,string shareViewName)
        {
            
            collabFilePath = null;
            // Random base name for the zip created inside the LMV output folder.
            string newLMVName = System.IO.Path.GetRandomFileName();
            var lmvFileResult = CreateLMV();
            if (lmvFileResult?.DwfGeneratorResult != null && lmvFileResult.DwfGeneratorResult.Status == DWFGeneratorStatusEnum.SUCCESS)
            {
                // The first output name is treated as the LMV output directory and zipped in
                // place.
                string lmvCollabPath = GetCollaborationFileFromLMV(lmvFileResult.DwfGeneratorResult.Names?.FirstOrDefault(), newLMVName);
                try
                {
                    if (File.Exists(lmvCollabPath))
                    {
                        // The final package goes into the parent of the LMV folder and is named
                        // after the share view.
                        collabFilePath = Path.Combine(Path.GetDirectoryName(lmvFileResult.DwfGeneratorResult.Names?.FirstOrDefault()), shareViewName + COLLAB_EXT);
                        File.Move(lmvCollabPath, collabFilePath);
                    }
                }
                catch (Exception)
                {
                    if (collabFilePath.Length >= 260)
                    {
                        throw new ApplicationException(Resource.addFilesNameTooLongError);
                    }

                    throw;
                }
            }
            return lmvFileResult;
        }
        private static bool GetSupportsRevisions()
        {
            // Whether revisions are supported comes from the application's capability list and is
            // passed to every publish call.
            return ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions");
        }

        private static bool GetIncludeHidden()
        {
            // Hidden files are included only when the visibility setting equals HiddenFiles.
            return HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.HiddenFiles;
        }
        #endregion

        #region Generate LMV_SVF
        private string GenerateLMVFromDWF(string dwfPath)
        {
            // Translator tools are looked up in a Translator folder beside the calling assembly's
            // location.
            string currentDirectory = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            var translatorDirectory = Path.Combine(currentDirectory, "Translator");
            // Each conversion gets its own GUID subfolder of the run folder, so it is deleted with
            // it.
            var lmvOutputDirectory = Path.Combine(m_downloadDirectory, Guid.NewGuid().ToString());

            
            Directory.CreateDirectory(lmvOutputDirectory);
            //lmvOutputDirectory is a tmp directory which is deleted when share view closes.

            //Convert .DWF to LMV_SVF
            var dwf2WebProcessStartInfo = new ProcessStartInfo();
            dwf2WebProcessStartInfo.WorkingDirectory = Path.Combine(translatorDirectory, "2D");
            dwf2WebProcessStartInfo.FileName = "dwf2web_launch.exe";
            dwf2WebProcessStartInfo.CreateNoWindow = true;
            // Yields: index.json "<dwf path>" -o "<output folder>" -quiet. Both paths are quoted
            // so that spaces in them survive.
            dwf2WebProcessStartInfo.Arguments = "index.json" + " \"" + dwfPath + "\" -o \"" + lmvOutputDirectory + "\" -quiet";
            dwf2WebProcessStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            dwf2WebProcessStartInfo.UseShellExecute = true;
            Process proc = Process.Start(dwf2WebProcessStartInfo);
            // Blocks until the translator exits; the caller then zips whatever the output folder
            // contains.
            proc.WaitForExit();

            return lmvOutputDirectory;
        }

        #endregion

        #region CollaborationFile Creation
        private static string GetCollaborationFileFromLMV(string outputDir, string fileName)
        {
            // The zip is written inside the directory being zipped, e.g.
            // "out\ab12cd34.efg.collaboration" for folder "out".
            var collabPath = Path.Combine(outputDir, fileName + ShareView.COLLAB_EXT);

            //Zip the directory
            SimpleShareDataWrapper_Zip(outputDir, collabPath);

            return collabPath;
        }
        #endregion

        public void Dispose()
        {
            // Any failure while deleting is swallowed, so disposal does not throw from here.
            try
            {
                // Nothing to delete if CreateOutputFile has never run.
                if (string.IsNullOrEmpty(m_downloadDirectory)) return;

                if (System.IO.Directory.Exists(m_downloadDirectory))
                {
                    Document.RequestWrapper.DeleteLocalDirectoryRequestWrapper(new System.IO.DirectoryInfo(m_downloadDirectory));
                }
            }
            catch {}
        }
    }
}
