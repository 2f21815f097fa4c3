/*
 * Forwards taskbar progress state and value updates to the shared TaskbarList instance, but only
 * on Windows NT 6.1 or later; elsewhere both calls do nothing.
 */
using System;

namespace Cleaner.Win.Helpers.Taskbar
{
  public class TaskbarManager
  {
    public static bool RunningOnWin7
    {
      get
      {
        // For example, version 6.0 compares below 6.1 and returns false.
        return Environment.OSVersion.Platform == PlatformID.Win32NT &&
          Environment.OSVersion.Version.CompareTo(new Version(6,1)) >= 0;
      }
    }

    public static void SetProgressState(IntPtr handle, TaskbarProgressBarStatus state)
    {
      if (RunningOnWin7)
        TaskbarList.Instance.SetProgressState(handle, state);
    }

    public static void SetProgressValue(IntPtr handle, ulong val, ulong max)
    {
      if (RunningOnWin7)
        TaskbarList.Instance.SetProgressValue(handle, val, max);
    }
  }
}
