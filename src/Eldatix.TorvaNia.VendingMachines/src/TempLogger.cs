/*
 * Process-wide logger that appends timestamped lines to a single file in the temp folder. The
 * single instance is created lazily under lockObject, and the same lock serializes every write, so
 * lines from concurrent writers do not interleave. Each line has the form "time # type # message".
 */
using System;
using System.IO;

namespace Eldatix.TorvaNia.VendingMachines
{
    public class TempLogger
    {
        private static TempLogger instance;
        private static object lockObject = new object();

        /// <summary>
        /// The name is fixed when the instance is built, so the process writes to one file named
        /// after that moment, down to hundredths of a second.
        /// </summary>
        private string _logFileName = $"MachineAdapter_{DateTime.Now:yyyyMMddHHmmssff}.log";
        private readonly string _logPath = string.Empty;
        private string _timeFormat = "yyyy/MM/dd HH:mm:ss:fff";

        // Constructor
        private TempLogger()
        {
            _logPath = Path.Combine(Path.GetTempPath(), _logFileName);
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

        public string LogPath
        {
            get
            {
                return _logPath;
            }
        }

        public void Write(string message, LogRecType recordType)
        {
            string recState = $"{DateTime.Now.ToString(_timeFormat)} # {recordType} # {message}";
            WriteFile(recState);
        }
        /// <summary>
        /// Writes the outer message and then each inner message as separate Error lines, each with
        /// its own timestamp; stack traces are not written.
        /// </summary>
        public void Write(Exception ex)
        {
            if (ex == null)
                return;
            string recState = $"{DateTime.Now.ToString(_timeFormat)} # {LogRecType.Error} # {ex.Message}";
            WriteFile(recState);
            for (var e = ex.InnerException; e != null; e = e.InnerException)
            {
                recState = $"{DateTime.Now.ToString(_timeFormat)} # {LogRecType.Error} # {e.Message}";
                WriteFile(recState);
            }
        }

        private void WriteFile(string message)
        {
            lock (lockObject)
            {
                // Opens and closes the file for every line, so nothing stays buffered, and any IO
                // exception reaches the caller of Write.
                using (StreamWriter sw = File.AppendText(_logPath))
                {
                    sw.WriteLine(message);
                    sw.Flush();
                }
            }
        }
    }
}
