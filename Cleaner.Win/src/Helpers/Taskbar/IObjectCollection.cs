/*
 * Managed declaration of the COM IObjectCollection interface. It repeats IObjectArray's two
 * methods first to keep the vtable slots aligned. Those two use PreserveSig with a void return, so
 * their status codes are dropped rather than thrown.
 */
using System.Runtime.InteropServices;
using System;

namespace Cleaner.Win.Helpers.Taskbar
{
    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("5632B1A4-E38A-400A-928A-D4CD63230295")]
    interface IObjectCollection
    {
        [PreserveSig]
        void GetCount(out uint cObjects);

        [PreserveSig]
        void GetAt(
            uint iIndex,
            ref Guid riid,
            [MarshalAs(UnmanagedType.Interface)]
        out object ppvObject);

        void AddObject([MarshalAs(UnmanagedType.Interface)] object pvObject);

        void AddFromArray(
            [MarshalAs(UnmanagedType.Interface)]
        IObjectArray poaSource);

        void RemoveObject(uint uiIndex);

        void Clear();
    }
}
