/*
 * Reads and clears the Windows DNS resolver cache through dnsapi.dll. GetCacheEntries walks the
 * native linked list that DnsGetCacheDataTable hands back, marshals each node into DnsCacheEntry
 * and follows pNext until it is zero, yielding the names of type 1 (A) records. FlushCache calls
 * DnsFlushResolverCache and discards its result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace Cleaner.Lib.Helper
{
    public class Dns
    {
        /// <summary>
        /// Sequential layout and field order must match the native list node, because
        /// PtrToStructure reads each field at its offset and reordering would misread every entry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DnsCacheEntry
        {
            public IntPtr pNext;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszName;
            public UInt16 wType;
            public UInt16 wDataLength;
            public UInt32 dwFlags;
        }

        [DllImport("dnsapi.dll", EntryPoint = "DnsGetCacheDataTable", SetLastError = false)]
        private static extern int DnsGetCacheDataTable(ref IntPtr pEntry);

        [DllImport("dnsapi.dll", EntryPoint = "DnsFlushResolverCache", SetLastError = false)]
        private static extern UInt32 DnsFlushResolverCache();

        public static IEnumerable<string> GetCacheEntries()
        {
            var pEntry = IntPtr.Zero;
            // The return code is ignored; pEntry starts at zero, so if the call leaves it unset
            // the loop yields nothing. Since this is an iterator, the call runs only when
            // enumeration begins.
            DnsGetCacheDataTable(ref pEntry);
            DnsCacheEntry structure;
            while(pEntry != IntPtr.Zero)
            {
                structure = (DnsCacheEntry)Marshal.PtrToStructure(pEntry, typeof(DnsCacheEntry));
                if (structure.wType == 1)
                {
                    yield return structure.pszName;
                }
                
                // A zero pNext marks the last node and ends the walk.
                pEntry = structure.pNext;
            }
        }

        public static void FlushCache()
        {
            DnsFlushResolverCache();
        }
    }
}
