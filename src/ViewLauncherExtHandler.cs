using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;

using Connectivity.Common;
using Connectivity.Common.Windows;

namespace Connectivity.Explorer.Document
{
    /// <summary>ViewLauncherExtHandler launches the file to be viewed in the application
    /// associated with its type.</summary>
	public class ViewLauncherExtHandler : IViewLauncherExtensionHandler
	{
		#region Public Methods

        /// <summary>
        /// Returns the view file restriction for a file. No restriction is applied.
        /// </summary>
        /// <param name="fileName">the file to return the restriction for</param>
        /// <returns>An empty string</returns>
		public string GetViewFileRestriction(string fileName)
		{
			// An empty string means no restriction applies to any file.
			return String.Empty;
		}

        /// <summary>Starts the file to be viewed in the application associated with it.
        /// The args hash is not used.</summary>
        /// <param name="fileToView">the file to be viewed</param>
        /// <param name="args">Hashtable containing settings for the viewer</param>
		public void LaunchViewer(string fileToView, Hashtable args)
		{
            //launch the process to run the file in that application
            Process.Start(fileToView);
        }
		#endregion
	}
}
