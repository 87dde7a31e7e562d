/*
 * Extends MultiPropertyProvider so that grid state saved for a UI context uses PagedViewGridState
 * for the paged files grid and ProjectGridState for everything else.
 */
using System;
using Connectivity.Explorer.Framework;

using Connectivity.Common;
using Connectivity.Application.VaultBase;

using Connectivity.Request.Foundation.Currency; 
using Connectivity.Explorer.Foundation;




namespace Connectivity.Explorer.Document
{
    public class MultiTypePropertyProvider : MultiPropertyProvider
    {
        public MultiTypePropertyProvider( Type type ) : base( type)
        {

        }

        //Define Persistent states based on the context/section within the UI.
        public override Type GetPersistentGridStateType( string context )
        {
            // A null or unrecognised context matches no case label and falls to default, so it
            // also gets ProjectGridState.
            switch (context)
            {
                case "Files Grid":
                    return typeof(ProjectGridState);
                // Matching on the state class's own constant keeps this key the same as the name
                // PagedViewGridState declares.
                case PagedViewGridState.SERVICE_NAME:
                    return typeof(PagedViewGridState);
                default:
                    return typeof(ProjectGridState);
            }
        }
    }

}
