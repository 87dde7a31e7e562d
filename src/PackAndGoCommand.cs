/*
 * Adds the Pack and Go command to the explorer for file and file-version selections. OnUpdate
 * enables it only when every selected object is one of those two kinds. OnExecute builds the view
 * model from the selection and lets PackAndGoForm pick the package type and destination, then
 * hands both to Pack. Pack gathers the filtered dependents and downloads each distinct version
 * under its vault folder path into a working folder. It then merges DWF/DWFx files or builds a zip
 * (an unzipped package stays as loose files) and asks the destination to deliver. Exceptions
 * raised along the way end up in OnExecute's error dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Common;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using static Connectivity.Proxies.Document.DocumentServiceMethods;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Services.Document;
using PluginOperationNode = Connectivity.Explorer.Document.PluginOperationNode;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Pack and Go: packs the selected files with the files they use (as the relationship
    /// settings say) into one package of the type the user picks and hands it to the destination
    /// picked (a folder, mail, ...). The files keep their vault folder structure inside the package.
    /// </summary>
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    public class PackAndGoCommand : ExplorerCommand
    {
        public PackAndGoCommand()
        {
        }

        /// <summary>
        /// What is packed: by default the selected files and file versions.
        /// </summary>
        protected virtual IPackAndGo GetViewModel(ExplorerCommandContext context)
        {
            List<FileVersion> fileVersions = CommandUtils.RefreshFileVersionListFromSelectionSet(context.CurrentSelectionSet);
            // A null or empty list means nothing packable was selected; OnExecute shows the "no
            // files selected" error for the null this returns.
            if (fileVersions == null || fileVersions.Count == 0)
                return null;

            // Only the first selected file's name is used: it picks the extension handler and goes
            // into the context shared by all the selected versions.
            string firstName = fileVersions[0].Name;
            PackAndGoContext packAndGoContext = new PackAndGoContext(firstName, ExtensionHandlers.Find<Connectivity.Request.Document.Currency.ExtensionHandler.IPackAndGoExtensionHandler>(firstName));
            PackAndGoFileVersionImpl viewModel = new PackAndGoFileVersionImpl(fileVersions, packAndGoContext, true);
            // The first file's folder: a single selected file keeps its vault path in the package.
            viewModel.ContextPath = fileVersions[0].File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection).First().FullName + Path.AltDirectorySeparatorChar;
            return viewModel;
        }

        /// <summary>
        /// The extension handler of what is packed, where it has its own (a label's); none for files.
        /// </summary>
        protected virtual IPackAndGoExtensionHandler GetHandler()
        {
            // A null handler makes PackAndGoForm take its title and Settings action from the view
            // model instead.
            return null;
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // The command is always shown but enabled only for a non-empty selection made up
            // entirely of files and file versions, so one folder in a mixed selection disables it.
            commandState.Visible = true;
            commandState.Enabled = context.CurrentSelectionSet != null &&
                context.CurrentSelectionSet.Objects.Count > 0 &&
                context.CurrentSelectionSet.Objects.Cast<object>().All(o => o is FileExplorerObject || o is FileVersionExplorerObject);
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                // GetViewModel is virtual, so a derived command can pack something other than the
                // selection; a null result stops here with an error.
                IPackAndGo viewModel = GetViewModel(context);
                if (viewModel == null)
                {
                    Library.ShowError(Resource.noFilesSelectedForPackAndGo, Resource.labelPackAndGoErrorCaption);
                    return;
                }
                // The default destination is found before the form opens so the form can preselect
                // it.
                IPackAndGoSendToPlugin destination = GetDestination();
                IPackAndGoSendToService service = CommonApp.Instance.Services.Get<IPackAndGoSendToService>();
                // When the service lists no plug-ins, the only choice offered is that default,
                // e.g. the destination folder plug-in.
                List<IPackAndGoSendToPlugin> destinations = service != null && service.AllPlugin != null && service.AllPlugin.Count > 0 ? service.AllPlugin : new List<IPackAndGoSendToPlugin> { destination };
                using (PackAndGoForm form = new PackAndGoForm(viewModel, GetHandler(), destinations, destination))
                {
                    // Cancel returns without packing; the chosen destination is read inside the
                    // using block, before the form and its combo box are disposed.
                    if (form.ShowDialog() != DialogResult.OK)
                        return;
                    destination = form.Destination;
                }
                // The form's OK handler has already stored the chosen package type in the view
                // model, so Pack sees it.
                Pack(viewModel, destination);
            }
            catch (Exception ex)
            {
                // Any exception, including a merge exception rethrown by Pack, is reported here
                // instead of propagating.
                Library.ShowError(ex, null);
            }
        }

        /// <summary>
        /// The registered default destination; the destination folder when none is registered.
        /// </summary>
        private static IPackAndGoSendToPlugin GetDestination()
        {
            // The order is the service's default plug-in, else its first registered one, else a
            // new destination folder plug-in, so the result is never null.
            IPackAndGoSendToService service = CommonApp.Instance.Services.Get<IPackAndGoSendToService>();
            IPackAndGoSendToPlugin plugin = service != null ? service.DefaultPlugin : null;
            if (plugin == null && service != null && service.AllPlugin != null)
                plugin = service.AllPlugin.FirstOrDefault();
            return plugin ?? new PackAndGoSendToDestinationFolderPlugin();
        }

        /// <summary>
        /// Gathers the files, copies them under their vault paths into a working folder, writes
        /// the package where the destination wants it, and delivers it.
        /// </summary>
        protected void Pack(IPackAndGo viewModel, IPackAndGoSendToPlugin destination)
        {
            // The destination's hierarchy settings are applied to the view model before the
            // destination is configured and before dependents are gathered.
            viewModel.ConfigureVaultFileHierarchy(destination.VaultHierachySettings);
            // A false result, such as a cancelled folder dialog in the folder plug-in, stops
            // before anything is downloaded.
            if (!destination.Configure(viewModel.PackageType, viewModel.DefaultPackageName))
                return;

            List<PluginOperationNode> unfiltered, filtered, projectFiles;
            // Only the filtered list is packed; the unfiltered list and the project files are kept
            // on the view model.
            viewModel.GetDependents(false, false, viewModel.IsRevisionSupported, viewModel.CurrentRelationshipConfig,
                out unfiltered, out filtered, out projectFiles);
            viewModel.UnFilteredOpNodes = unfiltered;
            // Null project files become an empty list.
            viewModel.ProjectFiles = projectFiles ?? new List<PluginOperationNode>();

            List<FileVersion> versions = new List<FileVersion>();
            foreach (PluginOperationNode node in filtered ?? new List<PluginOperationNode>())
            {
                // Versions are de-duplicated by Id: a part reached through two assemblies is
                // downloaded once.
                if (node != null && node.FileVersion != null && !versions.Any(v => v.Id == node.FileVersion.Id))
                    versions.Add(node.FileVersion);
            }
            if (versions.Count == 0)
            {
                // A DWF or DWFx package keeps only view files: none left means none has a view file.
                bool visualization = viewModel.PackageType == PackageEnum.DWF || viewModel.PackageType == PackageEnum.DWFx;
                Library.ShowError(visualization ? Resource.noVisualizationFilesSelectedForPackAndGo : Resource.noFilesSelectedForPackAndGo, Resource.labelPackAndGoErrorCaption);
                return;
            }

            // An unzipped package downloads straight into the destination's LocalPath (the chosen
            // folder). Other types use a new temporary directory named by a fresh GUID, so each
            // run gets its own directory.
            bool unzipped = viewModel.PackageType == PackageEnum.Unzipped;
            DirectoryInfo workDir = unzipped
                ? new DirectoryInfo(destination.LocalPath)
                : RequestWrapper.GetTemporaryDirectoryRequestWrapper(Guid.NewGuid().ToString());

            List<EnhancedHierarchyItem> items = Download(versions, workDir);

            if (!unzipped)
            {
                // DWF and DWFx packages merge the visualization files into the destination path.
                // "No visualization files" shows an error and stops, and a merge failure is
                // rethrown to OnExecute.
                if (viewModel.PackageType == PackageEnum.DWF || viewModel.PackageType == PackageEnum.DWFx)
                {
                    bool noVisualizationFiles;
                    Exception mergeException;
                    viewModel.MergeVisualizationFiles(items, destination.LocalPath, out noVisualizationFiles, out mergeException);
                    if (noVisualizationFiles)
                    {
                        Library.ShowError(Resource.noVisualizationFilesSelectedForPackAndGo, Resource.labelPackAndGoErrorCaption);
                        return;
                    }
                    if (mergeException != null)
                        throw mergeException;
                }
                else if (viewModel.CreateZipFile(items, destination.LocalPath, null, workDir) == null)
                {
                    // A null result from CreateZipFile counts as a failed zip.
                    Library.ShowError(Resource.packAndGoZipfileErrorMessage, Resource.packAndGoZipfileErrorCaption);
                    return;
                }
                // Reached only after a successful merge or zip; the downloaded copies are then
                // removed, while an unzipped package skips this and keeps its files as the
                // package.
                viewModel.DeleteLocalFiles(items, null);
            }

            // Delivery runs for every package type, after the files or package are in place.
            destination.Deliver();
        }

        /// <summary>
        /// Each version lands at its vault path below workDir ("$/Designs/a.ipt" gives
        /// workDir\Designs\a.ipt).
        /// </summary>
        private static List<EnhancedHierarchyItem> Download(List<FileVersion> versions, DirectoryInfo workDir)
        {
            List<EnhancedHierarchyItem> items = new List<EnhancedHierarchyItem>();
            // One sync provider is shared by all the downloads in this call.
            IMultiSiteSyncProvider syncProvider = new MultiSiteSyncProvider(EPromptResponse.No_to_All);
            foreach (FileVersion version in versions)
            {
                Folder[] parents = RequestWrapper.GetParentFolders(version.File);
                // Only the first parent folder is used; a file with none is treated as lying in
                // the root "$", so it lands directly in workDir.
                string folderPath = (parents != null && parents.Length > 0) ? parents[0].FullName : "$";
                string virtualPath = folderPath + "/" + version.Name;

                // "$/Designs/Sub" becomes "/Designs/Sub", then "Designs/Sub", then "Designs\Sub"
                // on Windows.
                string relative = folderPath.TrimStart('$').TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
                string localDir = Path.Combine(workDir.FullName, relative);
                // CreateDirectory also creates missing intermediate folders and does nothing when
                // the folder already exists.
                Directory.CreateDirectory(localDir);
                string localPath = Path.Combine(localDir, version.Name);

                RequestWrapper.DownloadFileVersionRequestWrapper(version, localPath, syncProvider);

                // The item keeps the vault-style path ("$/Designs/a.ipt") for the package layout
                // and the local path where the copy was written.
                EnhancedHierarchyItem item = new EnhancedHierarchyItem(virtualPath, version);
                item.LocalPath = localPath;
                items.Add(item);
            }
            return items;
        }
    }
}
