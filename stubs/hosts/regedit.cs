// Stand-in for the registry editor. Like regedit it opens at the key stored as LastKey under
// HKCU\Software\Microsoft\Windows\CurrentVersion\Applets\Regedit, and shows that key: its
// path, its values and its subkeys.
using System;
using Microsoft.Win32;

static class Regedit
{
    static int Main()
    {
        string lastKey;
        using (var applet = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit"))
            lastKey = applet?.GetValue("LastKey") as string;
        // Without a LastKey value this stub prints nothing and exits, while regedit still opens,
        // at the top of the tree.
        if (lastKey == null)
            return 0;

        Console.WriteLine(lastKey);
        var parts = lastKey.Split(new[] { '\\' }, 3);
        RegistryKey root;
        switch (parts.Length > 1 ? parts[1] : "")
        {
            case "HKEY_CLASSES_ROOT": root = Registry.ClassesRoot; break;
            case "HKEY_CURRENT_USER": root = Registry.CurrentUser; break;
            case "HKEY_LOCAL_MACHINE": root = Registry.LocalMachine; break;
            case "HKEY_USERS": root = Registry.Users; break;
            default: root = Registry.CurrentConfig; break;
        }
        using (var key = parts.Length > 2 ? root.OpenSubKey(parts[2]) : root)
        {
            if (key == null)
            {
                Console.WriteLine("(key not found)");
                return 1;
            }
            foreach (var name in key.GetValueNames())
                Console.WriteLine("  {0} = {1}", name == "" ? "(Default)" : name, key.GetValue(name));
            foreach (var name in key.GetSubKeyNames())
                Console.WriteLine("  [{0}]", name);
        }
        return 0;
    }
}
