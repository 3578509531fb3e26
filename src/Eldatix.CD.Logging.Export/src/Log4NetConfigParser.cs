using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Eldatix.CD.Logging.Export
{
    /// <summary>
    /// Reads a parsed log4net configuration and returns the folders that its rolling file appenders
    /// write into.
    /// </summary>
    internal class Log4NetConfigParser
    {
        private readonly XElement _configContent;

        public Log4NetConfigParser(XElement configContent)
        {
            _configContent = configContent;
        }

        public IEnumerable<string> GetLogFileFolders()
        {
            // A set, so several appenders logging into the same folder give that folder only once.
            var results = new HashSet<string>();

            // identify RollingFileAppenders
            foreach (var fileEntry in _configContent.XPathSelectElements("/log4net/appender[@type='log4net.Appender.RollingFileAppender']/file"))
            {
                // get the first attribute that matches the name 'value', there will most likely just be this one
                var nodeValueAttribute = fileEntry.Attributes().FirstOrDefault(x => x.Name == "value");
                if (nodeValueAttribute != null)
                {
                    try
                    {
                        // log appenders use ${/LOCALAPPDATA} style references so we need to replace these patterns and expand the environment variables to provide a valid absolute filename for path processing
                        var sanitizedPath = Path.GetDirectoryName(
                            Environment.ExpandEnvironmentVariables(
                                nodeValueAttribute.Value.Replace("${", "%").Replace("}", "%")));
                        results.Add(sanitizedPath);
                    }
                    catch (Exception)
                    {
                        // if we can't deal with this value just ignore it
                    }
                }
            }

            // Empty when no rolling file appender with a file value matches.
            return results;
        }
    }
}
