/*
 * Starts the application in one of two modes. If any argument is /x or -x, it writes the embedded
 * task configuration and every embedded language file into the current directory, then returns
 * without showing any UI. Otherwise it registers the shared services on ServiceLocator and runs
 * MainForm. Init has to run before MainForm is constructed, because the form's Load handler checks
 * Running and uses Settings, Log and CultureManager. Unhandled UI-thread exceptions are routed to
 * a crash dialog that can send a report and close the application.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Cleaner.Lib.CrashReport;
using Cleaner.Lib.Config;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Cleaner.Lib.Task;
using Cleaner.Win.Crash;
using Task = Cleaner.Lib.Task.Task;
using Assembly = System.Reflection.Assembly;

namespace Cleaner.Win
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                foreach (string arg in args)
                {
                    // The first matching flag stops the program, so any other arguments are
                    // ignored.
                    if (arg == "/x" || arg == "-x")
                    {
                        using (Stream stream = typeof (Task).Assembly.GetManifestResourceStream("Cleaner.Lib.Task.Tasks.conf"))
                        {
                            string content = new StreamReader(stream).ReadToEnd();
                            // The file name is relative, so it lands in the working directory and
                            // replaces any existing file of that name.
                            File.WriteAllText("Tasks.original.conf", content, Encoding.UTF8);
                        }

                        Assembly assembly = Assembly.GetEntryAssembly();
                        // The pattern keeps names that end in "Lang.<name>.txt", where <name>
                        // contains no dot. For example, "Cleaner.Win.Lang.de.txt" is written out
                        // as "de.txt" by the second pattern, which keeps only the last dot-free
                        // segment plus ".txt".
                        var languageResources = assembly.GetManifestResourceNames().Where(n => Regex.IsMatch(n, @"Lang\.[^.]+\.txt$"));
                        foreach (var resource in languageResources)
                        {
                            using (Stream lang = assembly.GetManifestResourceStream(resource))
                            {
                                using (StreamReader reader = new StreamReader(lang))
                                {
                                    string content = reader.ReadToEnd();
                                    File.WriteAllText(Regex.Match(resource, @"[^.]+\.txt$").Value, content, Encoding.UTF8);
                                }
                            }
                        }

                        return;
                    }
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Init();

            Application.Run(new MainForm());
        }

        [SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Boolean.TryParse(System.String,System.Boolean@)")]
        private static void Init()
        {
            ConfigParser parser = new ConfigParser();

            // Running is set first, so the form's Load handler sees it and performs its full
            // setup.
            ServiceLocator.Running = true;
            ServiceLocator.ConfigSerializer = new ConfigSerializer
            {
                Parser = parser
            };

            ServiceLocator.Settings = Settings.Load();
            ServiceLocator.Log = new TraceLog("Cleaner");
            // The base name is "Cleaner.Win.Lang", the same resource prefix that the /x export
            // reads from.
            ServiceLocator.CultureManager = new CultureManager(typeof (Program).Namespace + ".Lang");
            ServiceLocator.Binder = new CultureBinder();

            ServiceLocator.TaskExecutor = new TaskExecutor();
            ServiceLocator.EventDispatcher = new EventDispatcher();

            Application.ThreadException += Application_ThreadException;
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ServiceLocator.Log.Error("Unhandled exception: {0}", e.Exception);

            CrashReport report = CrashReport.GenerateReport(e.Exception);
            CrashForm form = new CrashForm(report);

            // The dialog is owned by the single open MainForm. Single throws if none, or more than
            // one, is open. An Abort result means the user chose to exit.
            bool exitApplication = form.ShowDialog(Application.OpenForms.OfType<MainForm>().Single()) == DialogResult.Abort;
            if (exitApplication)
            {
                // The main form is closed before the report is sent, so its FormClosing handler
                // still saves the window settings.
                Application.OpenForms.OfType<MainForm>().Single().Close();
            }

            if (form.SendReport)
            {
                // The text the user typed in the dialog is attached to the report before it is
                // sent.
                report.Message = form.Message;
                report.Send(!exitApplication);
            }

            if (exitApplication)
            {
                Application.Exit();
            }
        }
    }
}
