/*
 * Opens files for viewing. LaunchViewer chooses by the ViewInfo's ViewFileType between a
 * configured viewer executable and the shell's default handler for the file. A viewer that fails
 * to start or is missing is reported as returned error text, while a missing file to view throws.
 * GetViewerTempDir gives the folder path under the temporary folder into which a given version is
 * placed for viewing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Linq;
using System.Text;

using Microsoft.Win32;

using Connectivity.Application.VaultBase;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Autodesk.DataManagement.Client.Framework.Internal;
using Services = Connectivity.Services.Document;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    public static class ViewUtils
    {
        /// <summary>
        /// Compared with the lower-cased FileInfo.Extension, which keeps its leading dot, so
        /// entries must be lowercase and dotted; both lists send a file to the viewer in the InvRo
        /// case.
        /// </summary>
        public static string[] InventorViewViewableFileTypes = new string[]
        { ".iam", ".ipt", ".idw", ".dwg" };
        public static string[] InvRoExtendedViewableFileTypes = new string[]
        { ".ipn", ".ide" };

        /// <summary>
        /// Opens the file described by the given ViewInfo. Viewable files are passed to the
        /// configured viewer (with the project file, if one is given); all other files are
        /// opened through the shell. Returns an error message, or an empty string.
        /// </summary>
        /// <summary>
        /// The local folder a version is downloaded to for viewing: one folder per file and
        /// version under the user's temporary folder, so versions of the same name do not meet.
        /// The folder is not created here.
        /// </summary>
        public static string GetViewerTempDir(Connectivity.Services.Document.FileVersion fv)
        {
            // For MasterId 42 and version 3 this gives <temp>\DocumentViews\42\3, so two versions
            // of one file never share a folder.
            return Path.Combine(Path.GetTempPath(), "DocumentViews", fv.MasterId.ToString(), fv.VersionNumber.ToString());
        }

        /// <summary>
        /// Returns an empty string on success or an error text when a viewer cannot be started or
        /// is not installed; shell launches are not guarded, so their failures propagate.
        /// </summary>
        public static string LaunchViewer(ViewInfo viewInfo)
        {
            string retErrMsgString = string.Empty;

            switch (viewInfo.ViewFileType)
            {
                case ViewFileType.InvRo:
                    string errMsgString = string.Empty;
                    string projectFile = string.Empty;

                    FileInfo fileInfo = new FileInfo(viewInfo.FileToView);
                    // Checked before any folder is created or process started, so a missing file
                    // leaves nothing behind.
                    if (!fileInfo.Exists)
                    {
                        throw new FileNotFoundException(viewInfo.FileToView);
                    }

                    ///////////////////////////////////////////////////////////
                    // get the parameters from the ViewInfo instance
                    // 
                    if (viewInfo.Arguments != null)
                    {
                        if (viewInfo.Arguments.ContainsKey("ProjectFile"))
                        {
                            // A value that is not a string yields null here.
                            projectFile = viewInfo.Arguments["ProjectFile"] as string;

                        }
                        // check for XREFPATH token and create each of the listed folders.
                        if (viewInfo.Arguments.ContainsKey("XREFPATH"))
                        {
                            string xrefPath = viewInfo.Arguments["XREFPATH"] as string;
                            if (!string.IsNullOrEmpty(xrefPath))
                            {
                                // XREFPATH holds a semicolon-separated list of folders; each is
                                // created with its parents, and a failing entry is skipped so the
                                // viewer still starts.
                                string[] paths = xrefPath.Split(';');
                                foreach (string path in paths)
                                {
                                    try
                                    {
                                        DirectoryInfo diXRef = Directory.CreateDirectory(path);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }

                        if (viewInfo.Arguments.ContainsKey("WORKSPACE"))
                        {
                            // The WORKSPACE folder is created the same way, with failures ignored.
                            string vaultPath = viewInfo.Arguments["WORKSPACE"] as string;
                            try
                            {
                                // Create all missing StructuredWorkspacePath folders.
                                DirectoryInfo diWorkspace = Directory.CreateDirectory(vaultPath);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Lower-casing lets ".IAM" match the lowercase lists.
                    string sExt = fileInfo.Extension.ToLower();
                    if (InventorViewViewableFileTypes.Contains(sExt)
                        || InvRoExtendedViewableFileTypes.Contains(sExt))
                    {
                        string viewerpath = viewInfo.ViewerPath;
                        // A null or nonexistent viewer path produces the not-installed message
                        // instead of an exception.
                        if (viewerpath != null && File.Exists(viewerpath))
                        {
                            try
                            {
                                StringBuilder arguments = new StringBuilder();

                                // Pass the project file to the viewer when one is defined.
                                if (projectFile != string.Empty)
                                {
                                    // With project C:\p\a.ipj and file C:\f\x.iam the arguments
                                    // become /S /IPJ:"C:\p\a.ipj" "C:\f\x.iam"; the quotes keep
                                    // paths with spaces whole.
                                    arguments.Append("/S ");
                                    arguments.Append("/IPJ:");
                                    arguments.Append('\"');
                                    arguments.Append(projectFile);
                                    arguments.Append('\"');
                                    arguments.Append(' ');
                                }

                                arguments.Append('\"');
                                arguments.Append(viewInfo.FileToView);
                                arguments.Append('\"');

                                Process process = new Process();

                                // Only used in the case of Autodesk Inventor
                                // Setup to run the invrollauncher.exe
                                ProcessStartInfo startInfo = new ProcessStartInfo
                                {
                                    UseShellExecute = true,
                                    FileName = viewerpath,
                                    Arguments = arguments.ToString(),
                                };

                                process.StartInfo = startInfo;

                                // With UseShellExecute a failure to start throws Win32Exception,
                                // caught below.
                                process.Start();
                            }
                            catch (Win32Exception winEx)
                            {
                                // The placeholder %1 in the system message is replaced by the
                                // viewer path so the user sees which program failed.
                                errMsgString = winEx.Message.Replace(@"%1", viewerpath);
                            }
                        }
                        else
                        {
                            errMsgString = Resource.InvRoNotInstalledError;
                        }
                    }
                    else
                    {
                        // use Shell Execute functionality
                        ProcessStartInfo startInfo = new ProcessStartInfo
                        {
                            UseShellExecute = true,
                            FileName = viewInfo.FileToView,
                        };

                        // Other extensions open through the shell's default handler; a
                        // Win32Exception here is not caught.
                        Process process = new Process();
                        process.StartInfo = startInfo;

                        process.Start();
                    }

                    retErrMsgString = errMsgString;
                    break;

                // A missing file throws a plain Exception; only .dwg is launched, and any other
                // extension does nothing and returns an empty string.
                case ViewFileType.Legacy:
                    string errMsg = string.Empty;

                    FileInfo fi = new FileInfo(viewInfo.FileToView);
                    if (!fi.Exists)
                    {
                        throw new System.Exception();
                    }
                    string filePath = fi.Extension.ToLower();
                    if (filePath == ".dwg")
                    {
                        string viewerpath = viewInfo.ViewerPath;
                        // Without a usable viewer the .dwg file goes to the shell handler instead.
                        if (viewerpath == null || !File.Exists(viewerpath))
                        {

                            ProcessStartInfo startInfo = new ProcessStartInfo
                            {
                                UseShellExecute = true,
                                FileName = viewInfo.FileToView,
                            };


                            Process process = new Process();
                            process.StartInfo = startInfo;
                            process.Start();

                        }
                        else
                        {
                            // use the viewer to launch..
                            try
                            {
                                // The file path is wrapped in quotes so a path with spaces stays
                                // one argument.
                                string arguments = string.Format(@"""{0}""", viewInfo.FileToView);

                                ProcessStartInfo startInfo = new ProcessStartInfo
                                {
                                    UseShellExecute = true,
                                    FileName = viewerpath,
                                
                                    Arguments = arguments,
                                };

                                Process process = new Process();
                                process.StartInfo = startInfo;
                                process.Start();
                            }
                            catch (Win32Exception winEx)
                            {
                                errMsg = winEx.Message.Replace(@"%1", viewerpath);
                            }
                        }
                    }
                    retErrMsgString = errMsg;
                    break;
                // ReadOnly and any unlisted type open through the shell and return an empty
                // string; start failures propagate to the caller.
                case ViewFileType.ReadOnly:
                default:
                    ProcessStartInfo startInformation = new ProcessStartInfo
                    {
                        UseShellExecute = true,
                        FileName = viewInfo.FileToView,
                    };

                    Process proc = new Process();
                    proc.StartInfo = startInformation;
                    proc.Start();

                    break;
            }

            return retErrMsgString;
        }
    }
}
