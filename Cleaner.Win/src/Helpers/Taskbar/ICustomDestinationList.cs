/*
 * Declares the Windows shell's custom destination list COM interface, used to build a taskbar jump
 * list. A list is built between BeginList and either CommitList or AbortList, with categories and
 * user tasks appended in between. The members must stay in the declared order, since COM calls
 * them by slot position.
 */
using System;
using System.Runtime.InteropServices;

namespace Cleaner.Win.Helpers.Taskbar
{
    /// <summary>
    /// InterfaceIsIUnknown means only the IUnknown slots come before SetAppID, so no IDispatch
    /// methods are expected.
    /// </summary>
    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("6332DEBF-87B5-4670-90C0-5E57B408A49E")]
    interface ICustomDestinationList
    {
        void SetAppID(
            [MarshalAs(UnmanagedType.LPWStr)]
        string pszAppID);

        /// <summary>
        /// PreserveSig returns the HRESULT as-is instead of throwing, so callers must check it.
        /// </summary>
        [PreserveSig]
        HResult BeginList(
            out uint cMaxSlots,
            ref Guid riid,
            [MarshalAs(UnmanagedType.Interface)]
        out object ppvObject);

        [PreserveSig]
        HResult AppendCategory(
            [MarshalAs(UnmanagedType.LPWStr)]
            string pszCategory,
            [MarshalAs(UnmanagedType.Interface)]
            IObjectArray poa);

        [PreserveSig]
        HResult AppendKnownCategory(int category);

        [PreserveSig]
        HResult AddUserTasks(
            [MarshalAs(UnmanagedType.Interface)]
            IObjectArray poa);

        /// <summary>
        /// Methods without PreserveSig turn a failing HRESULT into an exception.
        /// </summary>
        void CommitList();

        void GetRemovedDestinations(
            ref Guid riid,
            [MarshalAs(UnmanagedType.Interface)]
        out object ppvObject);

        void DeleteList([MarshalAs(UnmanagedType.LPWStr)] string pszAppID);

        void AbortList();
    }
}
