using System;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// The EVCF_ flags an IEmptyVolumeCache handler reads and returns in Initialize.
    /// </summary>
    [Flags]
    public enum EmptyVolumeCacheFlags : uint
    {
        HasSettings = 0x1,
        EnableByDefault = 0x2,
        RemoveFromList = 0x4,
        EnableByDefaultAuto = 0x8,
        DontShowIfZero = 0x10,
        SettingsMode = 0x20,
        OutOfDiskSpace = 0x40,
    }

    /// <summary>
    /// The EVCCBF_ flags of the progress callbacks.
    /// </summary>
    [Flags]
    public enum EmptyVolumeCacheCallBackFlags : uint
    {
        LastNotification = 0x1,
    }
}
