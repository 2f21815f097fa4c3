using System;

namespace Cleaner.Lib.Helper
{
    public static class OS
    {
        /// <summary>
        /// True on 64-bit Windows even when this process itself runs as 32-bit.
        /// </summary>
        public static bool Is64BitOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }
}
