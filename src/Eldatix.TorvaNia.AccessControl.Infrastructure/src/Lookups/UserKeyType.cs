namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    /// <summary>
    /// Kinds of user keys: device keys (card, tag, biometric, fingerprint) and access-control
    /// identities (user, API key, service account).
    /// </summary>
    public enum UserKeyType
    {
        Cardholder,
        Rfid,
        Biometric,
        Fingerprint,
        User,
        ApiKey,
        ServiceAccount
    }
}
