/*
 * Represents one system restore point and deletes it by passing its sequence number to
 * SRRemoveRestorePoint in Srclient.dll; a nonzero return is raised as a Win32Exception carrying
 * that code.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Cleaner.Lib.Restore
{
    public class RestoreItem
    {
        [DllImport("Srclient.dll")]
        public static extern int SRRemoveRestorePoint(uint index);

        public string Description { get; set; }

        public DateTime CreationTime { get; set; }

        public uint SequenceNumber { get; set; }

        public void Delete()
        {
            var ret = SRRemoveRestorePoint(SequenceNumber);

            if (ret != 0)
                throw new Win32Exception(ret, string.Format("Error deleting restore point {0}, sequence number {1}", Description, SequenceNumber));
        }
    }
}
