/*
 * A row of the Settings.SettingValue table that holds one customer setting. Value, DataType and
 * AllowedValues are all kept as plain strings.
 */
namespace Eldatix.TorvaNia.IdentityServer.Data.Administration;

internal sealed class SettingValue
{
    public string Id { get; set; }

    public int CustomerId { get; set; }

    public bool IsDeleted { get; set; }

    public string SettingGroupId { get; set; }

    public int SettingGroupInternalId { get; set; }

    public string Value { get; set; }

    public string DataType { get; set; }

    public string AllowedValues { get; set; }
}
