using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    /// <summary>
    /// Finds the remembered order of Start menu folders that no longer exist. The folders are
    /// looked for without regard to case, as the registry keeps the names.
    /// </summary>
    public class StartMenuOrderTask : ICustomTask
    {
        private const string MenuOrderKey = @"HKCU\Software\Microsoft\Windows\CurrentVersion\Explorer\MenuOrder\Start Menu2\Programs";

        public IEnumerable<TaskResult> Analyze(Task task)
        {
            var folders = new[] { KnownFolder.GetKnownFolder("Programs"), KnownFolder.GetKnownFolder("CommonPrograms") }.Where(f => f != null).ToArray();
            return new RegistryInfo(MenuOrderKey).GetSubKeyNames(RegistryHelper.RegWow64Options.KEY_WOW64_64KEY)
                .Where(name => !folders.Any(f => new Glob(Path.Combine(f, name)).Expand().OfType<DirectoryInfo>().Any()))
                .Select(name => new StartMenuOrderTaskResult { Task = task, Info = new RegistryInfo(MenuOrderKey + @"\" + name) })
                .ToList<TaskResult>();
        }
    }
}
