using System;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Currency;

namespace Connectivity.Explorer.Document.UI
{
    /// <summary>
    /// Turns the restrictions a server refusal carries into the rows a restrictions dialog lists.
    /// </summary>
    public static class RestrictionUtil
    {
        /// <summary>
        /// The restricted object's name is the restriction's first parameter; the reason is the
        /// rest of its parameters, or its code when it has no more.
        /// </summary>
        public static void GenerateRestrictionAndReason(ExceptionRestriction restriction, out string objectName, out string reason)
        {
            string[] parameters = (restriction != null ? restriction.Params : null) ?? new string[0];

            objectName = parameters.Length > 0 ? parameters[0] : string.Empty;

            string details = string.Join(", ", parameters.Skip(1).Where(p => !string.IsNullOrEmpty(p)));
            if (details.Length > 0)
                reason = details;
            else
                reason = restriction != null ? restriction.RestrictionCode.ToString() : string.Empty;
        }
    }
}
