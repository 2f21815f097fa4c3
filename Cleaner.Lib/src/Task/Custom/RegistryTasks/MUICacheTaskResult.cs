/*
 * Carries one stale MUICache entry and describes it by filling a localized template with its path,
 * stored name and key.
 */
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class MUICacheTaskResult : RegistryTaskResult
    {
        public string Path { get; set; }

        public string Name { get; set; }

        public override string Description
        {
            get { return string.Format(ServiceLocator.CultureManager.GetString("MUICacheDescription"), Path, Name, Info.Key); }
        }
    }
}
