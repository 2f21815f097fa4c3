/*
 * Runs a query on a database file through a separate sqlite3.exe process, taken from the
 * application's base directory, and hands back the process's text output.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Task;

namespace Cleaner.Lib.Database
{
    public class SQLite
    {
        private static string SqliteExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sqlite3.exe");

        public IList<Glob> DatabasePath { get; set; }

        public IList<string> Queries { get; set; }

        public static string Query(string db, string query)
        {
            var proc = new Proc();
            var res = proc.Exec(SqliteExePath, "", db, query);
            // Any nonzero exit code counts as failure, and the process's standard error becomes
            // the exception message.
            if (res.ExitCode != 0)
                throw new SQLiteException(res.StdErr);

            return res.StdOut;
        }
    }
}
