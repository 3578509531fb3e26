namespace Eldatix.TorvaNia.AccessControl.Client.Proxies
{
    public class UserProxy
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string UserName { get; set; }

        public string UserSurname { get; set; }

        public string CustomerShortName { get; set; }
    }

    public class UserGroupProxy
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Device limits of a customer (Customer.MaxCountOf*); null means no limit.
    /// </summary>
    public class CustomerMaxDeviceInfoProxy
    {
        public int? MaxCountOfDevices { get; set; }

        public int? MaxCountOfCloudDevices { get; set; }

        public int? MaxCountOfAllDevices { get; set; }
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
