// The start: does the host explorer's part for the document plug-in (see README) and no more.
using System;
using System.Reflection;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The server replacement, the shell, the plug-in (loaded from its assembly by name, as a host loads plug-ins),
            // sign-in and the main window; the content folder is named by DOCSERVER_CONTENT if set.
            Type plugin = Assembly.Load("Connectivity.Explorer.Document").GetType("Connectivity.Explorer.Document.VaultApplicationPlugin", true);
            var shell = ShellStart.Start(plugin);
            Application.Run(shell.Form);
        }
    }
}
