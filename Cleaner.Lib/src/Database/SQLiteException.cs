/*
 * Exception thrown by SQLite.Query when the sqlite3 process fails; it adds no data and keeps the
 * standard constructor set, including the protected one that deserialization calls.
 */
using System;
using System.Runtime.Serialization;

namespace Cleaner.Lib.Database
{
    [Serializable]
    public class SQLiteException : Exception
    {
        public SQLiteException()
        {
        }

        public SQLiteException(string message) : base(message)
        {
        }

        public SQLiteException(string message, Exception inner) : base(message, inner)
        {
        }

        protected SQLiteException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
