/*
 * Appends timestamped lines to a single log file in the user's temp folder, named from the time
 * the logger is first used. Instance creates the logger lazily. The same lock object guards that
 * creation and every file append, so lines written from several threads do not interleave. Each
 * line has the form time # type # message, and each write opens, appends to and closes the file.
 */
using System;
using System.IO;

namespace TorvaNia.Installer.Common
{
    public class TempLogger
    {
        private static TempLogger instance;
        private static object lockObject = new object();
        private string _logFileName = $"Installer_smart_{DateTime.Now:yyyyMMddHHmmssff}.log";

        private readonly string _logPath = string.Empty;
        private string _timeFormat = "yyyy/MM/dd HH:mm:ss";

        private TempLogger()
        {
            _logPath = Path.Combine(Path.GetTempPath(),_logFileName);
        }

        public static TempLogger Instance
        {
            get
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = new TempLogger();
                    }

                    return instance;
                }
            }
        }

        public void Write(string message)
        {
            Write(message, LogRecType.Info);
        }

        public void Write(string message, LogRecType recordType)
        {
            var line = $"{DateTime.Now.ToString(_timeFormat)} # {recordType} # {message}";
            WriteFile(line);
        }

        /// <summary>
        /// A null exception writes nothing. Otherwise the outer message and then each inner
        /// exception's message go on separate Error lines, outermost first.
        /// </summary>
        public void Write(Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            var line = $"{DateTime.Now.ToString(_timeFormat)} # {LogRecType.Error} # {ex.Message}";
            WriteFile(line);

            var inner = ex.InnerException;
            while (inner != null)
            {
                line = $"{DateTime.Now.ToString(_timeFormat)} # {LogRecType.Error} # {inner.Message}";
                WriteFile(line);
                inner = inner.InnerException;
            }
        }

        private void WriteFile(string message)
        {
            lock (lockObject)
            {
                using (var sw = File.AppendText(_logPath))
                {
                    sw.WriteLine(message);
                    sw.Flush();
                }
            }
        }
    }

    public enum LogRecType
    {
        Error,
        Warning,
        Info
    }
}
