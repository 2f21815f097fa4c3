using System.Diagnostics;
using System.Linq;

namespace Cleaner.Lib.Helper
{
    public class ProcResult
    {
        public int ExitCode { get; set; }
        public string StdOut { get; set; }
        public string StdErr { get; set; }
    }

    public class Proc
    {
        /// <summary>
        /// Runs a program with the given arguments, each quoted, writes input to its standard
        /// input and waits for it to end.
        /// </summary>
        public ProcResult Exec(string fileName, string input, params string[] args)
        {
            // Each argument is wrapped in double quotes with inner quotes escaped as \", so
            // arguments containing spaces stay whole.
            var info = new ProcessStartInfo(fileName, string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            using (var process = Process.Start(info))
            {
                // Standard error is read in the background while standard output is read here, so
                // neither pipe can fill and stall the child.
                var stdErr = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(input ?? "");
                // Closing standard input tells the child that no more input follows; without it a
                // child reading to the end would wait forever.
                process.StandardInput.Close();
                var stdOut = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return new ProcResult { ExitCode = process.ExitCode, StdOut = stdOut, StdErr = stdErr.Result };
            }
        }
    }
}
