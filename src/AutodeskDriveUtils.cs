/*
 * Wraps connected-drive helpers for document code. It checks whether a path lies in a drive
 * workspace and lets the user pick a location in a browser dialog. It also turns each known
 * vault-point drive root into a pack-and-go send-to plugin. Failures in the workspace check or the
 * root lookup are swallowed and yield false or an empty plugin list.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    using Item = Connectivity.Explorer.ConnectedDrive.Item;
    using ConnectedDriveUtils = Connectivity.Explorer.ConnectedDrive.ConnectedDriveUtils;
    using AutodeskDriveBrowserDialog = Connectivity.Explorer.ConnectedDrive.AutodeskDriveBrowserDialog;
    using WhiteListType = Connectivity.Explorer.ConnectedDrive.WhiteListType;

    public class AutodeskDriveUtils
    {
        public static bool IsPathUnderAutodeskDriveControl(string path)
        {
            // A null, empty or whitespace path counts as not under drive control and is never passed
            // to the workspace check.
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            // Any exception from the workspace check is reported as not under drive control.
            try
            {
                return ConnectedDriveUtils.IsPathInWorkspace(path);
            }
            catch
            {
                return false;
            }
        }

        public static string BrowseToLocation(string rootPath)
        {
            // The dialog is restricted to the given root and to known vault points, and it is
            // disposed when the method returns.
            using (AutodeskDriveBrowserDialog dlg = new AutodeskDriveBrowserDialog(new []{rootPath}, WhiteListType.KNOWN_VAULT_POINTS))
            {
                // Any result other than OK returns null; otherwise the selected item's full path
                // is returned.
                var result = dlg.ShowDialog() == DialogResult.OK ? dlg.SelectedItem.FullPath : null;
                return result;
            }
        }

        public static IEnumerable<IPackAndGoSendToPlugin> GetDrivePlugins()
        {
            List<IPackAndGoSendToPlugin> drivePlugins = new List<IPackAndGoSendToPlugin>();
            // An exception stops the loop but keeps the plugins already added, so the result may
            // be partial or empty but is never null.
            try
            {
                Item[] valultAndProjects = GetAvailableConnectors();
                foreach(Item i in valultAndProjects)
                {
                    drivePlugins.Add(new PackAndGoSendToAutodeskDrivePlugin(i.Name, i.FullPath));
                }
            }
            catch
            {
            }
            return drivePlugins;
        }

        private static Item[] GetAvailableConnectors()
        {
            return ConnectedDriveUtils.GetDriveRoots(WhiteListType.KNOWN_VAULT_POINTS);
        }

    }
}
