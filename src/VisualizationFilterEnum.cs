namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Include is the default, since it is the first member and has the value 0.
    /// </summary>
    public enum VisualizationFilterEnum 
     {
         Include, // default option
         Exclude,
         Only,
         Standard = Include // the default option under its settings name
    }
}
