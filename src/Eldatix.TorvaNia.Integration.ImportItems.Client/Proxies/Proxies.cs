namespace Eldatix.TorvaNia.Integration.ImportItems.Client.Proxies
{
    /// <summary>
    /// A default setting value of the item import integration; Value is text whatever DataType says.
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
