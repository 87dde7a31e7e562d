using System;
using System.Runtime.InteropServices;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// COM property storage interface: the properties of one property set. Methods are declared
	/// in the interface's vtable order, so none may be removed or reordered.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000138-0000-0000-C000-000000000046")]
	internal interface IPropertyStorage
	{
		[PreserveSig]
		int ReadMultiple(uint cpspec, [In] ref PROPSPEC rgpspec, [Out] IntPtr rgpropvar);

		/// <summary>
		/// Writes cpspec values; named properties that are new get ids from propidNameFirst up.
		/// Returns the HRESULT.
		/// </summary>
		[PreserveSig]
		int WriteMultiple(int cpspec, [In] ref PROPSPEC rgpspec, [In] ref Variant rgpropvar, uint propidNameFirst);

		[PreserveSig]
		int DeleteMultiple(uint cpspec, [In] ref PROPSPEC rgpspec);

		[PreserveSig]
		int ReadPropertyNames(uint cpropid, [In] IntPtr rgpropid, [Out] IntPtr rglpwstrName);

		[PreserveSig]
		int WritePropertyNames(uint cpropid, [In] IntPtr rgpropid, [In] IntPtr rglpwstrName);

		[PreserveSig]
		int DeletePropertyNames(uint cpropid, [In] IntPtr rgpropid);

		[PreserveSig]
		int Commit(uint grfCommitFlags);

		[PreserveSig]
		int Revert();

		[PreserveSig]
		int Enum(out IntPtr ppenum);

		[PreserveSig]
		int SetTimes([In] ref System.Runtime.InteropServices.ComTypes.FILETIME pctime, [In] ref System.Runtime.InteropServices.ComTypes.FILETIME patime, [In] ref System.Runtime.InteropServices.ComTypes.FILETIME pmtime);

		[PreserveSig]
		int SetClass([In] ref Guid clsid);

		[PreserveSig]
		int Stat(out StatPropSetStg pstatpsstg);
	}

	/// <summary>
	/// COM enumerator over the property sets of a storage, in vtable order.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000013B-0000-0000-C000-000000000046")]
	internal interface IEnumSTATPROPSETSTG
	{
		/// <summary>
		/// Fills rgelt with up to celt entries; returns S_OK when all were filled, S_FALSE when
		/// fewer were.
		/// </summary>
		[PreserveSig]
		int Next(uint celt, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] StatPropSetStg[] rgelt, out uint pceltFetched);

		[PreserveSig]
		int Skip(uint celt);

		[PreserveSig]
		int Reset();

		[PreserveSig]
		int Clone(out IEnumSTATPROPSETSTG ppenum);
	}

	/// <summary>
	/// The PROPSPEC kinds: a property named by a string, or by its numeric id.
	/// </summary>
	internal enum PDDSI : int
	{
		PRSPEC_LPWSTR = 0,
		PRSPEC_PROPID = 1
	}

	/// <summary>
	/// Reserved property ids; named properties get ids from PID_FIRST_USABLE up.
	/// </summary>
	internal enum protspec : uint
	{
		PID_DICTIONARY = 0,
		PID_CODEPAGE = 1,
		PID_FIRST_USABLE = 2
	}
}
