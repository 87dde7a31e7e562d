using System;
using System.Runtime.InteropServices;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// ulKind decides whether Name_Or_ID is a pointer to a Unicode name or a numeric id held in the
    /// pointer itself.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PROPSPEC
    {
        public int ulKind; // Can be (PDDSI.PRSPEC_LPWSTR or PDDSI.PRSPEC_PROPID)

        public IntPtr Name_Or_ID; // Pointer to either the name or ID

        /// <summary>
        /// This PSProp must be initialized with a string value
        /// </summary>
        public string Name
        {
            get
            {
                if (ulKind == (int)PDDSI.PRSPEC_LPWSTR)
                    return Marshal.PtrToStringUni(this.Name_Or_ID);
                else if (ulKind == (int)PDDSI.PRSPEC_PROPID)
                    return ((PIDSI)(long)Name_Or_ID.ToInt32()).ToString();
                else
                    return "INVALID";
            }
        }
    }
}
