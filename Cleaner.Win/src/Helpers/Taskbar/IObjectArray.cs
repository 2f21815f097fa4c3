/*
 * Managed declaration of the COM IObjectArray interface. Its methods must stay in vtable order,
 * and a failing HRESULT surfaces as an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Cleaner.Win.Helpers.Taskbar
{
    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("92CA9DCD-5622-4BBA-A805-5E9F541BD8C9")]
    interface IObjectArray
    {
        void GetCount(out uint cObjects);

        void GetAt(
            uint iIndex,
            ref Guid riid,
            [MarshalAs(UnmanagedType.Interface)]
        out object ppvObject);
    }
}
