using System;
using System.Runtime.InteropServices;

namespace Connectivity.Explorer.Document
{
    #region Helper Structures

    /// <summary>
    /// Property set storage access mode flags
    /// </summary>
    [Flags()]
    internal enum Modes : int
    {
        /// <summary>
        /// STGM_DIRECT and STGM_READ are both zero, so HasFlag and bit tests always report them as
        /// set; detect them by the absence of STGM_TRANSACTED or of the write bits.
        /// </summary>
        STGM_DIRECT = 0x00000000,
        STGM_TRANSACTED = 0x00010000,
        STGM_READ = 0x00000000,
        STGM_WRITE = 0x00000001,
        /// <summary>
        /// STGM_WRITE and STGM_READWRITE are distinct values, not combinable bits; set at most one
        /// of them.
        /// </summary>
        STGM_READWRITE = 0x00000002,
        /// <summary>
        /// The share values form a field of exclusive choices: STGM_SHARE_DENY_READ (0x30) equals
        /// SHARE_DENY_WRITE (0x20) OR SHARE_EXCLUSIVE (0x10), so combining them produces a
        /// different mode.
        /// </summary>
        STGM_SHARE_DENY_NONE = 0x00000040,
        STGM_SHARE_DENY_READ = 0x00000030,
        STGM_SHARE_DENY_WRITE = 0x00000020,
        STGM_SHARE_EXCLUSIVE = 0x00000010,
    }

    /// <summary>
    /// The PRPSPEC enumeration specifies forms of identification of a particular
    /// property.
    /// </summary>
    internal enum PRPSPEC : long
    {
        /// <summary>
        /// Specifies a name property
        /// </summary>
        PRSPEC_LPWSTR = 0,
        /// <summary>
        /// Specifies an identifier property
        /// </summary>
        PRSPEC_PROPID = 1,
        /// <summary>
        /// Indicates an invalid property
        /// </summary>
        PRSPEC_INVALID = 0xFFFFFFFF
    }

    /// <summary>
    /// Property set storage mode flags
    /// </summary>
    [Flags()]
    public enum Flags : int
    {
        /// <summary>
        /// Default is zero, so a test of (value &amp; Default) never detects it; compare the whole
        /// value instead.
        /// </summary>
        Default = 0x00000000,
        NonSimple = 0x00000001,
        ANSI = 0x00000002,
        UnBuffered = 0x00000004,
    }

    /// <summary>
    /// Storage format types
    /// </summary>
    internal enum STGFMT : int
    {
        STGFMT_STORAGE = 0,
        STGFMT_FILE = 3,
        STGFMT_ANY = 4,
        STGFMT_DOCFILE = 5,
    }

    /// <summary>
    /// Standard property id's in PID_FMTID_SummaryInfo property set
    /// </summary>
    internal enum PIDSI : long
    {
        /// <summary>
        /// Title of the document.
        /// </summary>
        Title = 2L,
        /// <summary>
        /// Subject of the document.
        /// </summary>
        Subject = 3L,
        /// <summary>
        /// Author of the document.
        /// </summary>
        Author = 4L,
        /// <summary>
        /// Keywords associated with the current document.
        /// </summary>
        Keywords = 5L,
        /// <summary>
        /// Remarks associated with the current document.
        /// </summary>
        Comments = 6L,
        /// <summary>
        /// Name of template.
        /// </summary>
        Template = 7L,
        /// <summary>
        /// Name of last author.
        /// </summary>
        LastAuthor = 8L,
        /// <summary>
        /// Revision number.
        /// </summary>
        RevisionNumber = 9L,
        /// <summary>
        /// Total edit time.
        /// </summary>
        EditTime = 10L,
        /// <summary>
        /// Name of last printer.
        /// </summary>
        Lastprinted = 11L,
        /// <summary>
        /// Time of first save.
        /// </summary>
        Created = 12L,
        /// <summary>
        /// Time of last save.
        /// </summary>
        LastSaved = 13L,
        /// <summary>
        /// Page count or -1 if undefined.
        /// </summary>
        PageCount = 14L,
        /// <summary>
        /// Word count or -1 if undefined.
        /// </summary>
        WordCount = 15L,
        /// <summary>
        /// Character count or -1 if undefined.
        /// </summary>
        CharCount = 16L,
        /// <summary>
        /// Thumbnail.  Shell only.
        /// </summary>
        Thumbnail = 17L,
        /// <summary>
        /// Name of creating application.
        /// </summary>
        AppName = 18L,
        /// <summary>
        /// Security: apply roules of PSREAD ReadOnlyRecommended.
        /// </summary>
        DocSecurity = 19L,
    }

    /// <summary>
    /// StgOptions
    /// </summary>
    public struct STGOPTIONS
    {
        /// <summary>
        /// Field order and types set the native layout of this struct, so reordering or retyping
        /// fields breaks marshalling.
        /// </summary>
        public ushort usVersion;
        public ushort reserved;
        public uint ulSectorSize;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwcsTemplateFile;
    }

    /// <summary>
    /// Describes the common information for a property set
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct StatPropSetStg
    {
        /// <summary>
        /// The sequential layout must match the native structure, so keep the field order and sizes
        /// unchanged.
        /// </summary>
        public Guid FmtId;
        public Guid ClsID;
        public Flags Flags;
        /// <summary>
        /// These three time fields are 64-bit values; keep them as long so each field stays at its
        /// native size.
        /// </summary>
        public long mtime;
        public long ctime;
        public long atime;
    }

    /// <summary>
    /// Describes the common information for a property in a serial property set
    /// </summary>
    public struct StatPropStg
    {
        /// <summary>
        /// Marshalled as a pointer to a Unicode string; the name may be absent when the property is
        /// identified only by propid.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpwstrName;
        public int propid;
        public ushort vt;
    }

    #endregion Helper Structures
}
