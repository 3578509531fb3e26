/*
 * Describes one configuration entry that pairs a file name pattern with an XPath and two optional
 * values. Each property is read and written through the base ConfigurationElement indexer under
 * its constant attribute name. XPath and FilePattern are required, and the collection builds each
 * entry's key from both.
 */
using System.Configuration;

namespace Eldatix.CD.Admin.Client.Configuration
{
    public class ConfigFileElement : ConfigurationElement
    {
        private const string CfgNameFilePattern = "FilePattern";
        private const string CfgNameXPath = "XPath";
        private const string CfgNameStandardValue = "StandardValue";
        private const string CfgNameVerboseValue = "VerboseValue";

        /// <summary>
        /// This property is marked as the key, but the collection's GetElementKey combines
        /// FilePattern and XPath. Two entries may therefore share an XPath when their patterns
        /// differ.
        /// </summary>
        [ConfigurationProperty(CfgNameXPath, IsRequired = true, IsKey = true)]
        public string XPath
        {
            get { return (string)base[CfgNameXPath]; }
            set { base[CfgNameXPath] = value; }
        }

        [ConfigurationProperty(CfgNameFilePattern, IsRequired = true)]
        public string FilePattern
        {
            get { return (string)base[CfgNameFilePattern]; }
            set { base[CfgNameFilePattern] = value; }
        }

        [ConfigurationProperty(CfgNameStandardValue)]
        public string StandardValue
        {
            get { return (string)base[CfgNameStandardValue]; }
            set { base[CfgNameStandardValue] = value; }
        }

        [ConfigurationProperty(CfgNameVerboseValue)]
        public string VerboseValue
        {
            get { return (string)base[CfgNameVerboseValue]; }
            set { base[CfgNameVerboseValue] = value; }
        }
    }
}
