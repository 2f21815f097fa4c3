namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// Logging sink. Each method takes a composite format string and its arguments.
    /// </summary>
    public interface ILog
    {
        void Debug(string format, params object[] args);
        void Trace(string format, params object[] args);
        void Info(string format, params object[] args);
        void Warn(string format, params object[] args);
        void Error(string format, params object[] args);
        void Fatal(string format, params object[] args);
    }
}
