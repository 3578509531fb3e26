using System;

namespace Eldatix.TorvaNia.Integration.Accessories.Contracts
{
    /// <summary>
    /// What the listening service does with keys read: nothing, one-time login, pre-enrolment, or
    /// both.
    /// </summary>
    [Flags]
    public enum ListeningMode
    {
        Off = 1,
        LoginKey = 2,
        PreEnroll = 4
    }

    /// <summary>
    /// The kind of key read; the number is the daily-use key type (Cardholder, Rfid, Biometric) sent
    /// with a one-time access request.
    /// </summary>
    public enum KeyType
    {
        Coges = 0,
        Barcode = 1,
        Fingerprint = 2
    }

    public class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
