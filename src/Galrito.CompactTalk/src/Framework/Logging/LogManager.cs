/*
 * Keeps one process-wide Logger per source name and creates it on first request. Logger's
 * constructor also registers itself here, so a logger built directly replaces any earlier one for
 * that source.
 */
using System.Collections.Generic;

namespace Galrito.CompactTalk.Framework.Logging
{
    public class LogManager
    {
        private static Dictionary<string, Logger> loggers = new Dictionary<string, Logger>();

        public static Logger GetLogger(string source)
        {
            lock (loggers)
            {
                if (!loggers.ContainsKey(source))
                {
                    loggers[source] = new Logger(source);
                }

                return loggers[source];
            }
        }

        internal static void RegisterLogger(Logger logger)
        {
            lock (loggers)
            {
                loggers[logger.Source] = logger;
            }
        }
    }
}
