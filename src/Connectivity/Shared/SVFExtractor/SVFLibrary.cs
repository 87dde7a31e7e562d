/*
 * Converts a 2D visualization file to SVF by running the external dwf2web_launch.exe translator,
 * then zips or reads that output. GenerateSVFAndPackageToZip copies the source into a new temp
 * folder, calls GenerateSVFToDir, zips the result and copies the zip to the target folder,
 * deleting the temp folder on every path. GenerateSVFToDir runs the translator, flattens its
 * "output" subfolder, renames subdirectories to numbers and passes that rename map to the bubble
 * JSON merge. The read methods delegate to ZipUtils.
 */
using Connectivity.Shared.SVFExtractor.Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Configuration = System.Configuration;

namespace Connectivity.Shared.SVFExtractor
{
    public class SVFLibrary
    {
        /// <summary>
        /// Set once by the static constructor; GenerateSVFInternal waits at most this long for the
        /// translator.
        /// </summary>
        private static readonly TimeSpan TRANSLATOR_DWF2SVFJOB_TIMEOUT;

        static SVFLibrary()
        {
            // Five minutes stays unless DWF2LMVTranslationTimeoutMins parses as a positive
            // integer; a missing, non-numeric, zero or negative value, or an exception while
            // reading settings, keeps it. Example: "12" gives twelve minutes, "0" keeps five.
            TimeSpan timeout = TimeSpan.FromMinutes(5.0);
            try
            {
                string timeoutStr = Configuration.ConfigurationManager.AppSettings.Get("DWF2LMVTranslationTimeoutMins");

                if (int.TryParse(timeoutStr, out int timeoutMins) && timeoutMins > 0)
                {
                    timeout = TimeSpan.FromMinutes(timeoutMins);
                }
            }
            catch { /* Use the default timeout */}

            TRANSLATOR_DWF2SVFJOB_TIMEOUT = timeout;
        }

        public static SVFTranslationStatus GenerateSVFToDir(string dwfLmvToolsDir, string sourceVizFile, string outputDir)
        {
            // Any false result, including a translator executable that is not found, is reported
            // as the timeout status.
            if (!GenerateSVFInternal(dwfLmvToolsDir, sourceVizFile, outputDir))
            {
                return SVFTranslationStatus.TimeoutErr;
            }

            // Contents of the "output" subfolder are copied up into outputDir and the subfolder is
            // deleted, so renaming and merging work on outputDir's top level.
            IOUtil.CopyDirectory(new DirectoryInfo(Path.Combine(outputDir, "output")), new DirectoryInfo(outputDir));
            IOUtil.DeleteDirectory(new DirectoryInfo(Path.Combine(outputDir, "output")), true);
            
            //Rename GUID Subdirs
            var renameMap = RenameGUIDSubDirs(outputDir);

            //Generate Merged JSON in Root Dir
            if (!BubbleJSONUtils.MergeBubbleJSONAndFixUrnPaths(outputDir, renameMap, out Exception mergeException))
            {
                return new SVFTranslationStatus(false, mergeException);
            }
            
            return SVFTranslationStatus.Success;
        }

        public static SVFTranslationStatus GenerateSVFAndPackageToZip(string dwfLmvToolsDir, string sourceVizFileFilestorePath, string sourceVizFileOriginalName,
                                                                        FileInfo svfZipOutLoc)
        {
            // A GUID-named folder under the system temp path keeps each call's files apart; the
            // finally block deletes it however the method ends.
            string tempDir = Path.Combine(Path.GetTempPath(), "_svf", Guid.NewGuid().ToString());
            try
            {
                CreateTmpDirectoryWithPermissions(tempDir);

                // The copy is given sourceVizFileOriginalName, so the translator sees the original
                // file name; the check below reports a copy that did not appear.
                IOUtil.CopyFile(new DirectoryInfo(tempDir), new FileInfo(sourceVizFileFilestorePath), sourceVizFileOriginalName);
                string sourceVizFile = Path.Combine(tempDir, sourceVizFileOriginalName);
                if (!File.Exists(sourceVizFile))
                {
                    return new SVFTranslationStatus(false, new IOException("Unable to copy " + sourceVizFileFilestorePath + " to temp dir."));
                }

                string outDir = Path.Combine(tempDir, Guid.NewGuid().ToString());
                CreateTmpDirectoryWithPermissions(outDir);

                SVFTranslationStatus status = GenerateSVFToDir(dwfLmvToolsDir, sourceVizFile, outDir);
                if (!status.IsSuccessful)
                {
                    return status;
                }

                // The zip is built in the temp folder under the target's file name and then copied
                // into the target's folder, which must already exist because it is not created
                // here.
                string tempZip = Path.Combine(tempDir, svfZipOutLoc.Name);
                ZipUtils.ZipContents(new DirectoryInfo(outDir), new FileInfo(tempZip));
                if (!File.Exists(tempZip))
                {
                    return new SVFTranslationStatus(false, new IOException(tempZip + " Zip Error.."));
                }

                if (!Directory.Exists(Path.GetDirectoryName(svfZipOutLoc.FullName)))
                {
                    return new SVFTranslationStatus(false, new IOException(Path.GetDirectoryName(svfZipOutLoc.FullName) + " doesn't exist."));
                }
                IOUtil.CopyFile(svfZipOutLoc.Directory, new FileInfo(tempZip));
                return SVFTranslationStatus.Success;
            }
            catch (Exception ex)
            {
                // Exceptions from any step become a failed status carrying the exception instead
                // of propagating.
                return new SVFTranslationStatus(false, ex);
            }
            finally
            {
                IOUtil.DeleteDirectory(new DirectoryInfo(tempDir), true);
            }
        }

        public static ZipPartInfo GetSVFPartInfoFromZip(FileInfo svfZipLoc, string relativePath)
        {
            return ZipUtils.GetEntry(svfZipLoc, relativePath);
        }

        /// <summary>
        /// Reads bytes firstByte through lastByte, both inclusive, of the entry into a seekable
        /// memory stream; complete is true when the range ends at the entry's last byte.
        /// </summary>
        public static Stream OpenReadSVFPartFromZip(FileInfo svfZipFileInfo, string relativePath, long firstByte, long lastByte, out bool complete, out ZipPartInfo partInfo)
        {
            return ZipUtils.ReadEntry(svfZipFileInfo, relativePath, firstByte, lastByte, out complete, out partInfo);
        }

        private static bool GenerateSVFInternal(string dwfLmvToolsDir, string sourceVizFile, string outDir)
        {
            // Returns false without starting a process when the executable is missing from the
            // tools folder's 2D subfolder.
            string dwf2LmvExePath = Path.Combine(dwfLmvToolsDir, @"2D", "dwf2web_launch.exe");
            
            if (!File.Exists(dwf2LmvExePath))
            {
                return false;
            }
            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.WorkingDirectory = Path.Combine(dwfLmvToolsDir, @"2D");
            processInfo.FileName = "dwf2web_launch.exe";
            processInfo.CreateNoWindow = true;

            processInfo.Arguments = "index.json \"" + sourceVizFile + "\" -o \"" + outDir + "\" -quiet";
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processInfo.UseShellExecute = true;

            Process proc = Process.Start(processInfo);
            // The result reports only whether the process exited within the timeout; its exit code
            // is not consulted.
            bool exitStatus = proc.WaitForExit((int)TRANSLATOR_DWF2SVFJOB_TIMEOUT.TotalMilliseconds);
            if (!exitStatus)
            {
                proc.KillTree();
                //wait for process to exit - as kill (to force exit) is async
                Thread.Sleep(10000);

            }

            return exitStatus;
        }

        /// <summary>
        /// Renames each top-level subdirectory, in enumeration order, to the next positive integer
        /// not used as an original directory name, and returns old name to new name for the JSON
        /// merge. Example: directories "2" and "abc" become "1" and "3", since 2 is skipped.
        /// </summary>
        private static IReadOnlyDictionary<string, string> RenameGUIDSubDirs(string svfDir)
        {
            Dictionary<string, string> renameMap = new Dictionary<string, string>();
            DirectoryInfo subDirInfo = new DirectoryInfo(svfDir);
            // Holds the original names case-insensitively and is never updated, so a new number
            // never equals the name of a directory still waiting to be renamed.
            var availableDirs = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var sub in subDirInfo.EnumerateDirectories())
            {
                availableDirs.Add(sub.Name);
            }

            int idx = 0;

            foreach(var sub in subDirInfo.EnumerateDirectories())
            {
                while (availableDirs.Contains((++idx).ToString()))
                {
                }

                renameMap[sub.Name] = idx.ToString();
                IOUtil.RenameDirectory(sub, renameMap[sub.Name]);
            }

            return renameMap;
        }       

        /// <summary>
        /// Creates the folder and adds an allow rule giving Authenticated Users full control,
        /// inherited by child folders and files.
        /// </summary>
        private static DirectoryInfo CreateTmpDirectoryWithPermissions(string tempDir)
        {
            DirectoryInfo tDirInfo = new DirectoryInfo(tempDir);
            tDirInfo.Create();
            System.Security.Principal.IdentityReference usersSID = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.AuthenticatedUserSid, null);
            System.Security.AccessControl.DirectorySecurity dSecurity = tDirInfo.GetAccessControl(System.Security.AccessControl.AccessControlSections.Access);
            System.Security.AccessControl.InheritanceFlags inherit = System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit;
            dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(usersSID, System.Security.AccessControl.FileSystemRights.FullControl, inherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
            tDirInfo.SetAccessControl(dSecurity);
            return tDirInfo;
        }        
    }
}
