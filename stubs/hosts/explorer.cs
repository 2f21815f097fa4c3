// Stand-in for Windows Explorer, started by the cleaner as explorer.exe /select,"path" to show
// a file in its folder. It prints the folder and the item selected in it.
using System;
using System.IO;
using System.Text.RegularExpressions;

static class Explorer
{
    static int Main(string[] args)
    {
        var match = Regex.Match(string.Join(" ", args), "^/select,\"?([^\"]*)\"?$");
        if (!match.Success)
        {
            Console.Error.WriteLine("usage: explorer.exe /select,\"path\"");
            return 1;
        }
        var path = match.Groups[1].Value;
        Console.WriteLine("Folder: {0}", Path.GetDirectoryName(path));
        Console.WriteLine("Selected: {0}{1}", Path.GetFileName(path), File.Exists(path) || Directory.Exists(path) ? "" : " (not found)");
        return 0;
    }
}
