// Stand-in for the Windows Installer. "msiexec.exe /x {product code}" uninstalls a product:
// here, as the last step of a real uninstall does, its uninstall entry is removed from
// HKLM (both views) and HKCU.
using System;
using Microsoft.Win32;

static class MsiExec
{
    static int Main(string[] args)
    {
        if (args.Length != 2 || !args[0].Equals("/x", StringComparison.OrdinalIgnoreCase))
        {
            Console.Error.WriteLine("usage: msiexec.exe /x {product code}");
            return 1639; // ERROR_INVALID_COMMAND_LINE
        }
        const string uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";
        bool removed = false;
        foreach (var root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            foreach (var path in new[] { uninstall, @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" })
                using (var key = root.OpenSubKey(path + args[1]))
                {
                    if (key == null)
                        continue;
                    key.Close();
                    root.DeleteSubKeyTree(path + args[1]);
                    removed = true;
                }
        Console.WriteLine(removed ? "Removed product {0}." : "Product {0} is not installed.", args[1]);
        return removed ? 0 : 1605; // ERROR_UNKNOWN_PRODUCT
    }
}
