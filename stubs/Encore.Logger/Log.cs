// Stand-in for the outside Encore.Logger logging library, which cannot be had here.
// It holds only the members the summarizer calls and writes each message to
// System.Diagnostics.Trace; it never throws, since its callers log from catch blocks.
using System;
using System.Diagnostics;

namespace Encore.Logger
{
    /// <summary>
    /// Static logger: writes level, source, message and exception to the trace listeners.
    /// </summary>
    public static class Log
    {
        #region Public Methods

        /// <summary>
        /// Logs an error with the exception that caused it.
        /// </summary>
        public static void LogError(string message, Exception exception, Type source)
        {
            Write("ERROR", source, message + " " + exception);
        }

        /// <summary>
        /// Logs an error.
        /// </summary>
        public static void LogError(string message, Type source)
        {
            Write("ERROR", source, message);
        }

        /// <summary>
        /// Logs a warning.
        /// </summary>
        public static void LogWarn(string message, Type source)
        {
            Write("WARN", source, message);
        }

        /// <summary>
        /// Logs an information message.
        /// </summary>
        public static void LogInfo(string message)
        {
            Write("INFO", null, message);
        }

        #endregion

        #region Private Methods

        private static void Write(string level, Type source, string message)
        {
            try
            {
                Trace.WriteLine(string.Format("{0:o} {1} [{2}] {3}", DateTime.Now, level, source == null ? "-" : source.FullName, message));
            }
            catch (Exception)
            {
                // A logger must never make its caller fail.
            }
        }

        #endregion
    }
}
