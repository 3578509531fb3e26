using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Eldatix.CD.Admin.Client.Helpers;

namespace Eldatix.CD.Admin.Client.Configuration
{
    /// <summary>
    /// One log4net configuration file of the client. The setting lists file patterns separated by ';', read as
    /// FileHelper.GetFilesByPattern reads them.
    /// </summary>
    internal class AppenderConfig
    {
        private const string RootLevelXPath = "//log4net/root/level/@value";
        private const string VerboseLevel = "DEBUG";
        private const string StandardLevel = "INFO";

        private AppenderConfig(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public static IEnumerable<AppenderConfig> Load(string configFilePatterns)
        {
            return (configFilePatterns ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .SelectMany(pattern => FileHelper.GetFilesByPattern(pattern.Trim()))
                .Select(file => new AppenderConfig(file))
                .ToList();
        }

        /// <summary>
        /// Sets the level of the log4net root logger.
        /// </summary>
        public void Update(bool verboseLogging)
        {
            var doc = XDocument.Load(FileName);
            doc.SetValueByXPath(RootLevelXPath, verboseLogging ? VerboseLevel : StandardLevel);
            doc.Save(FileName);
        }
    }
}
