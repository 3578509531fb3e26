namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// How a user signs in at a device.
    /// </summary>
    public enum AuthenticationType
    {
        UsernamePassword = 1,
        CardOrCoges = 2,
        ExternalProvider = 3,
        UserPassword = UsernamePassword,
        PinCode = 4,
    }
}
