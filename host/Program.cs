// The start: does the host explorer's part for the document plug-in (see README).
using System;
using System.Windows.Forms;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Form { Text = "Explorer" });
        }
    }
}
