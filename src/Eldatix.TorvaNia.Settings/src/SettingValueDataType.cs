namespace Eldatix.TorvaNia.Settings
{
    /// <summary>
    /// Names stored in SettingValue.DataType.
    /// </summary>
    public enum SettingValueDataType
    {
        String,
        Boolean,
        Int32,
        NullableInt32,
        Decimal,
        DateTimeOffset,
    }
}
