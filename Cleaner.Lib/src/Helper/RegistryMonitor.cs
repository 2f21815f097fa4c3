using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Threading;
using Cleaner.Lib.Task;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// Watches one registry key from a background thread and raises RegChanged when its values or
    /// subkeys change, or when it is deleted; after a deletion the watch ends.
    /// </summary>
    public class RegistryMonitor
    {
        private const int Interval = 250;

        private readonly RegistryInfo _key;
        private volatile bool _running;

        public event EventHandler RegChanged;
        public event ErrorEventHandler Error;

        public RegistryMonitor(string key, RegistryHelper.RegWow64Options option)
        {
            _key = new RegistryInfo(key, option);
        }

        public void Start()
        {
            if (_running)
                return;
            _running = true;
            new Thread(Monitor) { IsBackground = true, Name = "RegistryMonitor" }.Start();
        }

        public void Stop()
        {
            _running = false;
        }

        /// <summary>
        /// The key's value names and data and its subkey names, or null once it is gone.
        /// </summary>
        private string Snapshot()
        {
            using (var key = _key.Open(RegistryRights.ReadKey))
            {
                if (key == null)
                    return null;
                return string.Join("\n", key.GetValueNames().Select(n => n + "=" + key.GetValue(n))) + "\n\n" + string.Join("\n", key.GetSubKeyNames());
            }
        }

        private void Monitor()
        {
            try
            {
                var last = Snapshot();
                while (_running && last != null)
                {
                    Thread.Sleep(Interval);
                    var current = Snapshot();
                    if (_running && current != last)
                        RegChanged?.Invoke(this, EventArgs.Empty);
                    last = current;
                }
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new ErrorEventArgs(ex));
            }
            _running = false;
        }
    }
}
