namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A table ExportMgr can write to a CSV file or a spreadsheet.
    /// </summary>
    public interface IExportable
    {
        /// <summary>
        /// The cells, by row and column; row 0 holds the headers.
        /// </summary>
        string[,] DataArray { get; }

        /// <summary>
        /// The indentation level of each row (0 for none), for hierarchical tables.
        /// </summary>
        int[] IndentionList { get; }
    }
}
