/*
 * Declares a delegate whose handlers receive the added file by reference.
 */
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    public delegate void CopyFileWithBehavior( object sender, ref File addedFile, CopyFileWithBehaviorEventArgs e );
}
