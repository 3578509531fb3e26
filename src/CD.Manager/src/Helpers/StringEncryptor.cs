using System;
using System.Security.Cryptography;
using System.Text;

namespace Eldatix.CD.Manager
{
    /// <summary>
    /// Protects a secret for storage in a state file; only this machine can decrypt it.
    /// </summary>
    internal static class StringEncryptor
    {
        public static string Encrypt(string plainText)
        {
            if (plainText == null)
                return null;

            var data = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(data);
        }

        public static string Decrypt(string encryptedText)
        {
            if (encryptedText == null)
                return null;

            var data = ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), null, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(data);
        }
    }
}
