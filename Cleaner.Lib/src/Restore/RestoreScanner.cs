/*
 * Lists system restore points by reading all instances of the WMI SystemRestore class in
 * root\default and turning each one into a RestoreItem, with the WMI datetime string converted by
 * ManagementDateTimeConverter.
 */
using System.Collections.Generic;
using System;
using System.Management;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Restore
{
    public class RestoreScanner
    {
        public static IEnumerable<RestoreItem> Scan()
        {
            var itemsList = new List<RestoreItem>();

            try
            {
                var systemRestore = new ManagementClass(@"\\.\root\default", "systemrestore", new ObjectGetOptions());
                var allInstances = systemRestore.GetInstances();
                foreach (ManagementObject item in allInstances)
                {
                    var description = item["Description"] as string;
                    var creationTime = (string) item["CreationTime"];
                    var sequenceNumber = (uint) item["SequenceNumber"];

                    var restoreItem = new RestoreItem
                                          {
                                              Description = description,
                                              CreationTime = ManagementDateTimeConverter.ToDateTime(creationTime),
                                              SequenceNumber = sequenceNumber
                                          };
                    itemsList.Add(restoreItem);
                }
            }
            catch (Exception ex)
            {
                // A failure on any instance, such as a missing property or one of an unexpected
                // type, ends the loop; it is logged as a warning and the items read so far are
                // returned, so callers get a partial or empty list instead of an exception.
                ServiceLocator.Log.Warn("Cannot enumerate system restore points: {0}.", ex);
            }

            return itemsList;
        }
    }
}
