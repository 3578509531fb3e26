/*
 * Exposes a named configuration section whose unnamed default collection holds the ConfigFile
 * entries.
 */
using System.Configuration;

namespace Eldatix.CD.Admin.Client.Configuration
{
    public class ConfigFilesSection : ConfigurationSection
    {
        private const string SectionName = "Cd.Administration.ConfigFiles";

        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ConfigFileElementCollection ConfigFiles
        {
            get { return base[""] as ConfigFileElementCollection; }
        }

        public static ConfigFilesSection GetSection()
        {
            // Gives null if the section isn't declared; the cast throws if the section is declared
            // with another handler type.
            return (ConfigFilesSection)ConfigurationManager.GetSection(SectionName);
        }
    }
}
