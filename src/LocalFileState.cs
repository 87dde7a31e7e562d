/*
 * Local file comparison states; numbering starts at 1, so 0 matches no member.
 */
namespace Connectivity.Explorer.Document
{
    public enum LocalFileState
    {
        Unknown = 1,
        Newer,
        Same,
        Older,
        Absent,
        SameCheckSum
    }
}
