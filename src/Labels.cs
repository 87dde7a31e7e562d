using System.Collections;

using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Labels is just a pass through now, all logic should go down into SDK space, we join it when needed.
    /// This is just used to work around the tight bounds we have between the Explorer and Document SDK
    /// </summary>
    public class Labels
    {
        /// <summary>
        /// Looked up on every call, so each method uses whatever Folders.DocumentService holds at
        /// that moment.
        /// </summary>
        private static Connectivity.Services.Document.Labels LabelServices
        {
            get { return Folders.DocumentService.LabelServices; }
        }

        /// <summary>
        /// Every method passes its arguments through unchanged; results and errors are the label
        /// service's own.
        /// </summary>
        public static ArrayList GetFiles(long labelId)
        {           
            return LabelServices.GetFiles(labelId);
        }

        public static void DeleteLabel(long labelId)
        {            
            LabelServices.DeleteLabel(labelId);
        }

        public static ArrayList GetAllLabels()
        {
            return LabelServices.GetAllLabels();
        }

        public static Label AddLabel(Folder folder, string labelName, string labelComment)
        {
            return LabelServices.AddLabel(folder, labelName, labelComment);
        }

        public static Label GetLabelByName(string labelName)
        {
            return LabelServices.GetLabelByName(labelName);
        }

        public static Label UpdateLabel(Label label, string newName, string newComment)
        {
            return LabelServices.UpdateLabel(label, newName, newComment);
        }
    }
}
