/*
 * Registry result that only adds a description, formatting a localized template with its Info, and
 * has no fields of its own.
 */
namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    using Cleaner.Lib.Helper;

    public class StartMenuOrderTaskResult : RegistryTaskResult
    {
        #region Public Properties

        public override string Description
        {
            get
            {
                return string.Format(
                    ServiceLocator.CultureManager.GetString("StartMenuOrderDescription"), 
                    this.Info);
            }
        }

        #endregion
    }
}
