/*
 * Variant mirrors a 16-byte native variant: a type tag at offset 0 and one 8-byte value slot at
 * offset 8, read as a pointer, byte, long or double depending on the tag. FromObject sets the tag
 * and slot from a managed value and allocates CoTaskMem for strings. ToObject reads the value
 * back; for string tags it also frees that memory and resets the tag to VT_EMPTY.
 */
using System;
using System.Runtime.InteropServices;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The fields at offset 8 overlap, so writing one overwrites the others.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct Variant
    {
        [FieldOffset(0)]
        public short vt;//Variant Type

        [FieldOffset(8)]
        public IntPtr Ptr;

        [FieldOffset(8)]
        public byte @byte;

        [FieldOffset(8)]
        public long @long;

        [FieldOffset(8)]
        public double @double;

        public object ToObject()
        {
            object retVal = new object();//Initialize retval as a non-null

            VarEnum vtenum = (VarEnum)this.vt;

            switch (vtenum)
            {
                case VarEnum.VT_EMPTY:
                case VarEnum.VT_NULL:
                    retVal = DBNull.Value;
                    break;

                //Integer and Bool
                case VarEnum.VT_I4:
                    // Keeps only the low 32 bits of the 8-byte slot.
                    retVal = unchecked((int)this.@long);
                    break;
                case VarEnum.VT_BOOL:
                    // Any nonzero byte gives true.
                    retVal = Convert.ToBoolean(this.@byte);
                    break;

                //Real Numbers
                case VarEnum.VT_R8:
                    retVal = Convert.ToDouble(this.@double);
                    break;

                //Non-Unicode string
                case VarEnum.VT_LPSTR:
                    retVal = Marshal.PtrToStringAnsi(this.Ptr);
                    // The text is copied into a managed string before the native buffer is freed.
                    // Zeroing Ptr and the tag makes a later ToObject on this instance return
                    // DBNull and makes Clear skip the free.
                    Marshal.FreeCoTaskMem(this.Ptr);
                    this.Ptr = IntPtr.Zero;
                    this.vt = (short)VarEnum.VT_EMPTY;
                    break;
                //Unicode string
                case VarEnum.VT_LPWSTR:
                    retVal = Marshal.PtrToStringUni(this.Ptr);
                    Marshal.FreeCoTaskMem(this.Ptr);
                    this.Ptr = IntPtr.Zero;
                    this.vt = (short)VarEnum.VT_EMPTY;
                    break;

                case VarEnum.VT_FILETIME:
                    // The slot holds 100-nanosecond ticks since 1601 UTC, and FromFileTime
                    // converts them to local time.
                    retVal = DateTime.FromFileTime(this.@long);
                    break;

                default:
                    // Unhandled tags, including VT_UI1 written by FromObject, return the VarEnum
                    // value itself rather than the data.
                    retVal = vtenum;
                    break;
            }
            return retVal;

        }

        /// <summary>
        /// Set the Type and Value according to the given Object
        /// </summary>
        /// <param name="obj">Object to convert to Propvariant</param>
        /// <param name="UnicodeStrs">Option to make string unicode</param>
        public Variant FromObject(object obj, bool UnicodeStrs)
        {
            // Dispatches on the short name of the runtime type. A null obj throws here, and other
            // types leave the tag unchanged.
            switch (obj.GetType().Name)
            {
                case "String":
                    if (UnicodeStrs)
                    {
                        this.vt = (short)VarEnum.VT_LPWSTR;
                        this.Ptr = Marshal.StringToCoTaskMemUni((string)obj);
                    }
                    else
                    {
                        this.vt = (short)VarEnum.VT_LPSTR;
                        this.Ptr = Marshal.StringToCoTaskMemAnsi((string)obj);
                    }
                    break;
                case "DateTime":
                    this.vt = (short)VarEnum.VT_FILETIME;
                    DateTime dt = (DateTime)obj;
                    this.@long = dt.ToFileTime();
                    break;
                case "Boolean":
                    this.vt = (short)VarEnum.VT_BOOL;
                    // True becomes 1 and false becomes 0.
                    this.@byte = Convert.ToByte(obj);
                    break;
                case "Byte":
                    this.vt = (short)VarEnum.VT_UI1;
                    this.@byte = (byte)obj;
                    break;
                case "Int32":
                    this.vt = (short)VarEnum.VT_I4;
                    // The int is sign-extended to fill all 8 bytes, so -1 reads back as -1 through
                    // the truncation in ToObject.
                    this.@long = (int)obj;
                    break;
                case "Double":
                    this.vt = (short)VarEnum.VT_R8;
                    this.@double = (double)obj;
                    break;

                default:
                    //VT_EMPTY 
                    break;
            }
            // Variant is a value type, so this returns a copy that shares the same string pointer.
            return this;
        }

        /// <summary>
        /// Returns the VarType
        /// </summary>
        public VarEnum VarType
        {
            get { return (VarEnum)this.vt; }
        }

        public override string ToString()
        {
            // Going through ToObject means that for string tags this frees the buffer and empties
            // this instance.
            return ToObject().ToString();
        }

        /// <summary>
        /// Free Memory Allocated for this type (String)
        /// </summary>
        public void Clear()
        {
            // Only string tags own memory, because the other tags keep their value inline in the
            // slot.
            if ((this.vt == (short)VarEnum.VT_LPWSTR) || (this.vt == (short)VarEnum.VT_LPSTR))
                Marshal.FreeCoTaskMem(this.Ptr);
        }
    }
}
