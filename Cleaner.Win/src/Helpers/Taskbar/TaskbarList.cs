using System;
using System.Runtime.InteropServices;

namespace Cleaner.Win.Helpers.Taskbar
{
    /// <summary>
    /// The TBPF_ states of a taskbar button's progress bar.
    /// </summary>
    public enum TaskbarProgressBarStatus
    {
        NoProgress = 0,
        Indeterminate = 0x1,
        Normal = 0x2,
        Error = 0x4,
        Paused = 0x8
    }

    /// <summary>
    /// The shell's taskbar button interface, up to the progress calls; the order follows its
    /// vtable.
    /// </summary>
    [ComImport,
    Guid("EA1AFB91-9E28-4B86-90E9-9E9F8A5EEFAF"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ITaskbarList3
    {
        void HrInit();
        void AddTab(IntPtr hwnd);
        void DeleteTab(IntPtr hwnd);
        void ActivateTab(IntPtr hwnd);
        void SetActiveAlt(IntPtr hwnd);
        void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fFullscreen);
        void SetProgressValue(IntPtr hwnd, ulong ullCompleted, ulong ullTotal);
        void SetProgressState(IntPtr hwnd, TaskbarProgressBarStatus tbpFlags);
    }

    [ComImport,
    Guid("56FDF344-FD6D-11d0-958A-006097C9A090"),
    ClassInterface(ClassInterfaceType.None)]
    internal class CTaskbarList
    {
    }

    /// <summary>
    /// The one taskbar list of the process, made and initialised on first use.
    /// </summary>
    internal static class TaskbarList
    {
        private static ITaskbarList3 _instance;

        public static ITaskbarList3 Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (ITaskbarList3)new CTaskbarList();
                    _instance.HrInit();
                }
                return _instance;
            }
        }
    }
}
