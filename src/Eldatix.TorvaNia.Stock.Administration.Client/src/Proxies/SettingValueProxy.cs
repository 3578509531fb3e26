/*
 * Carries one setting value with its group, data type and allowed values. All of these, including
 * the value, are held as strings.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class SettingValueProxy
    {
        public string Id
        {
            get;
            set;
        }

        public string SettingGroupId
        {
            get;
            set;
        }

        public string DataType
        {
            get;
            set;
        }

        public string AllowedValues
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }
    }
}
