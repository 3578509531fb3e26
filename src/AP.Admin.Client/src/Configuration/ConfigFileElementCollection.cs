/*
 * Holds the section's ConfigFile child entries, creating a ConfigFileElement for each one read and
 * identifying each entry by its file pattern plus XPath.
 */
using System.Configuration;

namespace Eldatix.CD.Admin.Client.Configuration
{
    public class ConfigFileElementCollection : ConfigurationElementCollection
    {
        private const string ConfigFile = "ConfigFile";

        public ConfigFileElementCollection()
        {
            AddElementName = ConfigFile;
        }
        
        public ConfigFileElement this[int index]
        {
            get { return (ConfigFileElement)BaseGet(index); }
            // The setter replaces: any entry already at that index is removed first, then the new
            // one is inserted at the same position, so the count stays the same.
            set
            {
                if (BaseGet(index) != null)
                    BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }

        public void Add(ConfigFileElement serviceConfig)
        {
            BaseAdd(serviceConfig);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public void Clear()
        {
            BaseClear();
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ConfigFileElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            var item = (ConfigFileElement)element;
            // Key example: pattern "*.config" with XPath "/a/b" gives "*.config:/a/b". Entries are
            // told apart only by this combined string.
            return item.FilePattern + ":" + item.XPath;
        }
    }
}
