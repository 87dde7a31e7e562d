/*
 * Converts folders and files between the explorer's Connectivity.Services.Document entities and
 * VDFV currency entities. The explorer-to-VDFV direction goes through ConvertToVdfIEntity with the
 * shared ConnectionManager connection. The reverse direction returns null for null input and
 * otherwise builds explorer entities from the VDFV ones.
 */
using System.IO;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;

using Connectivity.Application.VaultBase;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation;
using Connectivity.Request.Document.Request.ExtensionHandler.Move;
using Connectivity.Request.Document.Request.ExtensionHandler;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;

using Connectivity.Common;


using VDF = Autodesk.DataManagement.Client.Framework;
using VDFV = Autodesk.DataManagement.Client.Framework.Vault;

using Connectivity.Request.Foundation.Services;
using Connectivity.Request.Foundation.Currency;



namespace Connectivity.Explorer.Document
{
    public class VdfCurrencyConverterUtil
    {
        public static VDFV.Currency.Entities.Folder ConvertExplorerFolderToVdfFolder(Folder folder)
        {

            // The as-cast yields null, rather than throwing, if the converted entity is not a
            // folder.
            VDFV.Currency.Entities.Folder vdfFolder = folder.ConvertToVdfIEntity(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection) as VDFV.Currency.Entities.Folder;
            return vdfFolder;
        }
        public static VDFV.Currency.Entities.FileIteration ConvertExplorerFileToVdfFile(Connectivity.Services.Document.File file)
        {
            VDFV.Currency.Entities.FileIteration vdfFile = file.ConvertToVdfIEntity(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection) as VDFV.Currency.Entities.FileIteration;
            return vdfFile;
        }

        public static Folder ConvertVdfFolderToExplorerFolder(VDFV.Currency.Entities.Folder vdfFolder)
        {
            if (vdfFolder == null)
            {
                return null;
            }
            // Folders are resolved through the VdfEntToReqEnt instance, and the as-cast gives null
            // if the result is not a Folder.
            IEntity folderEnt = VdfEntToReqEnt.Instance.GetRequestEntity(vdfFolder, false);
            return folderEnt as Folder;
        }

        public static Connectivity.Services.Document.File ConvertVdfFileToExplorerFile(VDFV.Currency.Entities.FileIteration vdfFile)
        {
            if (vdfFile == null)
            {
                return null;
            }
            // Files, by contrast, are wrapped in a new File built from the iteration on each call.
            Connectivity.Services.Document.File tempFile = new Connectivity.Services.Document.File(vdfFile);
            return tempFile;
        }
    }
}
