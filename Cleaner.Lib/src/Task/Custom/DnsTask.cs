/*
 * Reports and flushes the DNS cache. DnsTask counts the cache entries during analysis and wraps
 * the count in a DnsTaskResult, whose Execute later flushes the cache. Failures in either step are
 * logged at debug level rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom
{
    public class DnsTaskResult : TaskResult
    {
        public int EntryCount { get; set; }
        public override string Description
        {
            get
            {
                // The localized DNSCacheDescription format string is filled in with the entry
                // count.
                return string.Format(ServiceLocator.CultureManager.GetString("DNSCacheDescription"), EntryCount);
            }
        }

        public override void Execute()
        {
            ServiceLocator.Log.Debug("Flushing DNS cache.");
            try
            {
                Dns.FlushCache();
            }
            catch (Exception e)
            {
                // Still some machines randomly give errors. This will make sure these will not break the application.
                ServiceLocator.Log.Debug("Error flushing DNS cache: {0}", e);
                // Flagging the result records the failure instead of letting the exception
                // propagate.
                Error = true;
                ErrorDescription = "ErrorCleaningItem";
            }
        }
    }

    public class DnsTask : ICustomTask
    {
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            int entryCount = 0;
            try
            {
                ServiceLocator.Log.Debug("Getting DNS cache entries");
                entryCount = Dns.GetCacheEntries().Count();
                ServiceLocator.Log.Debug("{0} DNS cache entries.", entryCount);
            }
            catch (Exception e)
            {
                // Still some machines randomly give errors. This will make sure these will not break the application.
                ServiceLocator.Log.Debug("Error getting DNS cache entries: {0}.", e);
                // A failed count yields no result at all, so the DNS item is left out of the
                // analysis.
                yield break;
            }
            // Reached only after a successful count, even when that count is zero.
            yield return new DnsTaskResult { EntryCount = entryCount, Task = task, };
        }
    }
}
