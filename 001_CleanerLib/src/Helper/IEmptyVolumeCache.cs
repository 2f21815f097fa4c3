using System.Runtime.InteropServices;

namespace Cleaner.Lib.Helper
{
  /// <summary>
  /// COM declares methods by vtable slot, so member order must match the native interface exactly;
  /// reordering breaks every call.
  /// </summary>
  [Guid("02b7e3ba-4db3-11d2-b2d9-00c04f8eec8c")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IEmptyVolumeCache2
  {
    /// <summary>
    /// Returns an HRESULT instead of throwing; flags is read and written back by the handler.
    /// </summary>
    int Initialize(nuint hkey, [MarshalAs(UnmanagedType.LPWStr)] string volume, [MarshalAs(UnmanagedType.LPWStr)] out string displayName, [MarshalAs(UnmanagedType.LPWStr)] out string description, ref uint flags);

    int GetSpaceUsed(out long spaceUsed, nint callback);

    int Purge(long spaceUsed, nint volumeCacheCallBack);

    int ShowProperties();

    int Deactivate();

    void InitializeEx();
  }
}
