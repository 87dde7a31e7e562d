/*
 * Default validator that accepts everything. Both validate methods clear their messages and return
 * true, and the DWF and BOM hooks do no work and report success, with GenerateDwfs handing back an
 * empty temp directory.
 */
using System.Collections;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Common;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// This class implements the default command validator extension handler.
	/// </summary>
	public class CommandValidatorExtHandler : ICommandValidatorExtensionHandler
	{
		public CommandValidatorExtHandler()
		{
		}

		bool ICommandValidatorExtensionHandler.ValidateAddFile(string localFilePath, 
			string virtualRoot, out string longResultMessage, out string shortResultMessage)
		{
			// Out parameters must be assigned before returning; null messages go back with the
			// success result.
			longResultMessage = null;
			shortResultMessage = null;

			return true;
		}

		bool ICommandValidatorExtensionHandler.ValidateCheckinFile(string localFilePath, 
			string virtualRoot, out string longResultMessage, out string shortResultMessage)
		{
			longResultMessage = null;
			shortResultMessage = null;

			return true;
		}

		bool ICommandValidatorExtensionHandler.GenerateDwfs(ArrayList files, out string tempDir)
		{
			// An empty string, not null, is returned as the temp directory.
			tempDir = string.Empty;
            return true;
        }

        bool ICommandValidatorExtensionHandler.GenerateBom(ArrayList files, string templateName)
        {
            return true;
        }
    }
}
