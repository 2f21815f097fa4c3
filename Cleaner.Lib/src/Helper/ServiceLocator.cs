using Cleaner.Lib.Config;
using Cleaner.Lib.Localization;
using Cleaner.Lib.Task;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// The services the program sets up at start and every part reads.
    /// </summary>
    public static class ServiceLocator
    {
        public static bool Running { get; set; }
        public static ConfigSerializer ConfigSerializer { get; set; }
        public static Settings Settings { get; set; }
        public static ILog Log { get; set; }
        public static ICultureManager CultureManager { get; set; }
        public static IBinder Binder { get; set; }
        public static TaskExecutor TaskExecutor { get; set; }
        public static EventDispatcher EventDispatcher { get; set; }
    }
}
