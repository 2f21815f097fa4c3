using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    /// <summary>
    /// Its description shows only the registry location.
    /// </summary>
    public class ObsoleteSoftwareTaskResult : RegistryTaskResult
    {
        public override string Description
        {
            get { return string.Format(ServiceLocator.CultureManager.GetString("ObsoleteSoftwareDescription"), Info); }
        }
    }
}
