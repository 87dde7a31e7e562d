/*
 * Exposes a COM property set storage to managed code, letting callers create, open, delete and
 * enumerate property sets, each identified by a format Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// COM property set storage interface.
	/// </summary>
	[ComImport,InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000013A-0000-0000-C000-000000000046")]
	internal interface IPropertySetStorage 
	{
    /// <summary>
    /// PreserveSig returns the raw HRESULT instead of throwing, so callers must check the int
    /// before using propStg.
    /// </summary>
    [PreserveSig]
    int Create(
        [ In, MarshalAs(UnmanagedType.Struct)] ref Guid rfmtid,
        [ In, MarshalAs(UnmanagedType.Struct)] ref Guid pclsid,
        [ In] uint       grfFlags,
        [ In] uint       grfMode,
        [ MarshalAs(UnmanagedType.Interface) ]  out IPropertyStorage propStg

        );

    [PreserveSig]
    int Open(
        [In, MarshalAs(UnmanagedType.Struct)] ref Guid rfmtid,
        [In] Modes grfMode,
        [ MarshalAs(UnmanagedType.Interface) ] out IPropertyStorage ipropSetStg
        );

    /// <summary>
    /// Without PreserveSig, a failing HRESULT here surfaces as a managed exception rather than a
    /// return code.
    /// </summary>
    void Delete(
        [In] ref Guid rfmtid
        );

    [PreserveSig]
    int Enum(
        [In, Out,MarshalAs(UnmanagedType.Interface)] ref IEnumSTATPROPSETSTG propEnum
        );
	}
}
