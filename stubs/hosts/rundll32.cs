// Stand-in for rundll32.exe running "inetcpl.cpl,ClearMyTracksByProcess N", Internet Explorer's
// clearing of browsing data. It clears the stores of the two flags the cleaner uses:
// 16 the form (autocomplete) data, 32 the saved passwords, kept under
// HKCU\Software\Microsoft\Internet Explorer\IntelliForms as Storage1 and Storage2.
using System;
using Microsoft.Win32;

static class RunDll32
{
    static int Main(string[] args)
    {
        int flags;
        if (args.Length != 2 || !args[0].Equals("inetcpl.cpl,ClearMyTracksByProcess", StringComparison.OrdinalIgnoreCase) || !int.TryParse(args[1], out flags))
        {
            Console.Error.WriteLine("usage: rundll32.exe inetcpl.cpl,ClearMyTracksByProcess N");
            return 1;
        }
        const string intelliForms = @"Software\Microsoft\Internet Explorer\IntelliForms\";
        if ((flags & 16) != 0)
            Clear(intelliForms + "Storage1", "form data");
        if ((flags & 32) != 0)
            Clear(intelliForms + "Storage2", "passwords");
        return 0;
    }

    static void Clear(string key, string what)
    {
        Registry.CurrentUser.DeleteSubKeyTree(key, false);
        Console.WriteLine("Cleared {0}.", what);
    }
}
