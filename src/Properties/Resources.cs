namespace Connectivity.Explorer.Document.Properties
{
    /// <summary>
    /// The module's resources under their project-default name. They are the same strings and
    /// images Resource reads, so Resources.X and Resource.X give one value.
    /// </summary>
    public class Resources : Connectivity.Explorer.Document.Resource
    {
        internal Resources()
        {
        }
    }
}
