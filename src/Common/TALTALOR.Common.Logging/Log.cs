using System;

namespace TALTALOR.Common.Logging
{
    /// <summary>
    /// Writes one line per message to standard error: time, category, name and message.
    /// </summary>
    public static class Log
    {
        public static void Write(LogCategory category, string name, string format, params object[] args)
        {
            string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
            Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, category, name, message);
        }

        public static void WriteIfEnabled(LogCategory category, string name, string format, params object[] args)
        {
            Write(category, name, format, args);
        }
    }
}
