/*
 * Minimal COM interop declarations for the web browser control's automation interface, so managed
 * code can call ExecWB with print, page setup, preview or optical zoom commands.
 */
namespace SHDocVw
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComVisible(false) keeps these enums out of COM type export.
    /// </summary>
    [ComVisible(false)]
    public enum OLECMDID
    {
        OLECMDID_PAGESETUP = 8,
        OLECMDID_PRINT = 6,
        OLECMDID_PREVIEW = 7,
        OLECMDID_OPTICAL_ZOOM = 63,
        OLECMDID_OPTICAL_GETZOOMRANGE = 64,
    }

    [ComVisible(false)]
    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DODEFAULT,
        OLECMDEXECOPT_PROMPTUSER,
        OLECMDEXECOPT_DONTPROMPTUSER,
    }

    /// <summary>
    /// Empty IDispatch base interface identified only by its GUID.
    /// </summary>
    [ComImport, Guid("0002DF05-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowserApp
    {
    }

    /// <summary>
    /// TypeIdentifier lets this local declaration be treated as equivalent to the browser's own
    /// interface type.
    /// </summary>
    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), DefaultMember("Name"), TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2 : IWebBrowserApp
    {
        [DispId(0)]
        string Name
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Invoked by dispatch ID 502. pvaIn and pvaOut are passed as by-ref VARIANT arguments.
        /// </summary>
        [DispId(502)]
        void ExecWB([In] OLECMDID cmdID,
                [In] OLECMDEXECOPT cmdexecopt,
                [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object pvaIn,
                [In, Out, Optional, MarshalAs(UnmanagedType.Struct)] ref object pvaOut);
    }
}
