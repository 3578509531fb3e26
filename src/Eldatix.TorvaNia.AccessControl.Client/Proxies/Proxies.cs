namespace Eldatix.TorvaNia.AccessControl.Client.Proxies
{
    public class UserProxy
    {
        public string Name { get; set; }

        public string CustomerShortName { get; set; }
    }

    /// <summary>
    /// A default setting value of the access control module; Value is text whatever DataType says.
    /// </summary>
    public class SettingValueProxy
    {
        public string Id { get; set; }

        public string SettingGroupId { get; set; }

        public string DataType { get; set; }

        public string AllowedValues { get; set; }

        public string Value { get; set; }
    }
}
