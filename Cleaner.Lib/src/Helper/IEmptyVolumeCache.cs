/*
 * Declares the COM interface of a Windows Disk Cleanup handler. Windows calls Initialize or
 * InitializeEx with a registry key and a volume, GetSpaceUsed to measure, Purge to delete, and
 * Deactivate last.
 */
using System.Runtime.InteropServices;

namespace Cleaner.Lib.Helper
{
  /// <summary>
  /// On an IUnknown-based interface the declaration order fixes the vtable slots, so these members
  /// must not be reordered.
  /// </summary>
  [Guid("02b7e3ba-4db3-11d2-b2d9-00c04f8eec8c")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IEmptyVolumeCache
  {
    int Initialize(System.IntPtr hkey, [MarshalAs(UnmanagedType.LPWStr)] string volume, [MarshalAs(UnmanagedType.LPWStr)] out string displayName, [MarshalAs(UnmanagedType.LPWStr)] out string description, ref EmptyVolumeCacheFlags flags);

    /// <summary>
    /// Each method returns an HRESULT instead of throwing.
    /// </summary>
    int GetSpaceUsed(out long spaceUsed, IEmptyVolumeCacheCallBack callback);

    int Purge(long spaceUsed, IEmptyVolumeCacheCallBack volumeCacheCallBack);

    int ShowProperties(System.IntPtr hwnd);

    int Deactivate(out EmptyVolumeCacheFlags flags);

    int InitializeEx(System.IntPtr hkey, [MarshalAs(UnmanagedType.LPWStr)] string volume, [MarshalAs(UnmanagedType.LPWStr)] string keyName, [MarshalAs(UnmanagedType.LPWStr)] out string displayName, [MarshalAs(UnmanagedType.LPWStr)] out string description, [MarshalAs(UnmanagedType.LPWStr)] out string buttonText, ref EmptyVolumeCacheFlags flags);
  }
}
