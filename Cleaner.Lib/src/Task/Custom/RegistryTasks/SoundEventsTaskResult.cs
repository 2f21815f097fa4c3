/*
 * Holds a scheme key whose sound file is missing and describes it by filling a localized template
 * with the path and Info.
 */
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class SoundEventsTaskResult : RegistryTaskResult
    {
        public string Path { get; set; }

        public override string Description
        {
            get { return string.Format(ServiceLocator.CultureManager.GetString("SoundEventsDescription"), Path, Info); }
        }
    }
}
