namespace Eldatix.TorvaNia.AccessControl.Lookups
{
    /// <summary>
    /// How a device user authenticated (names as the daily-use user key service uses them).
    /// </summary>
    public enum AuthenticationMethod
    {
        None,
        UserNameAndPassword,
        CardReader,
        CodeReader,
        Coges,
        FingerprintReader
    }
}
