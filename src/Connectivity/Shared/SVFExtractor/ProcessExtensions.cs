using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

namespace Connectivity.Shared.SVFExtractor
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// Gets the id of the parent process of the given process.
        /// </summary>
        public static int GetParentProcessId(this Process p)
        {
            // Looks the process up in WMI by its id to read its parent id.
            ManagementObject mo = new ManagementObject("win32_process.handle='" + p.Id.ToString() + "'");
            mo.Get();
            return Convert.ToInt32(mo["ParentProcessId"]);
        }

        public static IEnumerable<Process> GetChildProcesses(this Process p)
        {
            var results = new ManagementObjectSearcher(
               "SELECT * " +
               "FROM Win32_Process " +
               "WHERE ParentProcessId=" + p.Id);

            foreach (ManagementObject mo in results.Get())
            {
                Process process = null;
                try
                {
                    // GetProcessById throws ArgumentException when no process with that id is
                    // running any more.
                    process = Process.GetProcessById(Convert.ToInt32(mo["ProcessId"]));
                }
                catch (ArgumentException)
                {
                    // When generating svf tree structure, an extraction process might spawn off new process and exit
                    // To account for this scenario, we will ignore the process that has already exited
                    continue;
                }

                // Results are lazy: each child is resolved as the caller iterates.
                yield return process;
            }
        }

        public static void KillAndWait(this Process p)
        {
            try
            {
                // Both exceptions caught below are swallowed, so a return does not prove the
                // process has ended.
                p.Kill();
                p.WaitForExit();
            }
            catch(System.ComponentModel.Win32Exception)
            {
                // Native method calls are failing as we are trying to do some form of a dll unloading in an access violation. 
                // Gcm1103PC can throw this exception in its finalize. If the parent process can catch an exception and wait while the 
                // child crashes, we need to catch the exception or the parent process will just crash.             
            }
            catch (InvalidOperationException) 
            {
                // Safeguard against trying to terminate a process that may have already been ended. 
            }
        }

        public static void KillAllChildren(this Process p)
        {
            foreach (Process child in p.GetChildProcesses())
            {
                // Grandchildren are killed first. Once their parent dies, a ParentProcessId query
                // could no longer find them.
                child.KillAllChildren();
                // Windows can reuse a dead parent's id, so the parent link is read again before
                // killing.
                try
                {
                    if (child.GetParentProcessId() == p.Id)
                    {
                        child.KillAndWait();
                    }
                }
                catch (ManagementException e)
                {
                    // The child exited on its own after being listed; move on to the next one.
                    if (e.ErrorCode != ManagementStatus.NotFound)
                    {
                        throw;
                    }
                }
            }
        }

        public static void KillTree(this Process p)
        {
            try
            {
                p.KillAllChildren();
            }
            finally
            {
                // The root process is killed even if killing a child throws.
                p.KillAndWait();
            }
        }
    }
}
