using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Helper.SecureDelete;

namespace Cleaner.Lib.Config
{
    /// <summary>
    /// The user's choices, kept in Settings.conf in the current folder.
    /// </summary>
    public class Settings
    {
        public const string FileSettings = "Settings.conf";

        public event EventHandler Committed;

        public string Log { get; set; }
        public int Threads { get; set; } = 1;
        public string Culture { get; set; }
        public Method DeleteMethod { get; set; } = Method.Normal;
        public Method FreeSpaceMethod { get; set; } = Method.OnePass;
        public List<string> FreeSpaceDrives { get; set; }
        public List<string> IgnoredFiles { get; set; } = new List<string>();
        /// <summary>
        /// Path pattern to minimum age in days.
        /// </summary>
        public Dictionary<string, int> CustomFiles { get; set; } = new Dictionary<string, int>();
        public TasksSettings Tasks { get; set; } = new TasksSettings();
        public WindowSettings Window { get; set; }

        /// <summary>
        /// Runs before the log exists, so a missing or broken file silently gives the defaults.
        /// </summary>
        public static Settings Load()
        {
            try
            {
                if (File.Exists(FileSettings))
                    return ServiceLocator.ConfigSerializer.Deserialize<Settings>(File.ReadAllText(FileSettings)) ?? new Settings();
            }
            catch (Exception)
            {
            }
            return new Settings();
        }

        /// <summary>
        /// Inside a Transaction the write is put off until the transaction ends, and made once.
        /// </summary>
        public void Save()
        {
            Action write = Write;
            if (Transaction.Active != null)
            {
                if (!Transaction.Contains(write))
                    Transaction.Commit += write;
                return;
            }
            write();
        }

        private void Write()
        {
            File.WriteAllText(FileSettings, ServiceLocator.ConfigSerializer.Serialize(this));
            Committed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class TasksSettings
    {
        public TaskSettingsList Apps { get; set; } = new TaskSettingsList();
    }

    /// <summary>
    /// The stored choices of the tasks whose state differs from their default.
    /// </summary>
    public class TaskSettingsList
    {
        public List<TaskSettings> Items { get; set; } = new List<TaskSettings>();

        public TaskSettings GetTask(string group, string name)
        {
            return Items.FirstOrDefault(t => t.Group == group && t.Name == name);
        }

        public TaskSettings CreateTask(string group, string name)
        {
            var task = GetTask(group, name);
            if (task == null)
                Items.Add(task = new TaskSettings { Group = group, Name = name });
            return task;
        }

        public void DeleteTask(string group, string name)
        {
            Items.RemoveAll(t => t.Group == group && t.Name == name);
        }
    }

    public class TaskSettings
    {
        public string Group { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
    }

    public class WindowSettings
    {
        public bool Maximized { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }
}
