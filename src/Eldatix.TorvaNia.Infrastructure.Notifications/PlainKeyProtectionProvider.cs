using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Owin.Security.DataProtection;

namespace Eldatix.TorvaNia.Security.DataProtection
{
    /// <summary>
    /// Data protection with a key held in the process (no machine or user key store): AES encryption and an
    /// HMAC-SHA256 check, with keys derived for each purpose, so data protected for one purpose does not unprotect
    /// for another. Data protected by another process does not unprotect.
    /// </summary>
    public sealed class PlainKeyProtectionProvider : IDataProtectionProvider
    {
        private static readonly byte[] Key = NewKey();

        public IDataProtector Create(params string[] purposes) => new Protector(string.Join("|", purposes ?? new string[0]));

        private static byte[] NewKey()
        {
            var key = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(key);
            }

            return key;
        }

        private sealed class Protector : IDataProtector
        {
            private readonly byte[] _encryptionKey;
            private readonly byte[] _signingKey;

            public Protector(string purpose)
            {
                using (var hmac = new HMACSHA256(Key))
                {
                    _encryptionKey = hmac.ComputeHash(Encoding.UTF8.GetBytes("encryption|" + purpose));
                    _signingKey = hmac.ComputeHash(Encoding.UTF8.GetBytes("signing|" + purpose));
                }
            }

            public byte[] Protect(byte[] userData)
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = _encryptionKey;
                    aes.GenerateIV();
                    using (var encryptor = aes.CreateEncryptor())
                    {
                        var data = aes.IV.Concat(encryptor.TransformFinalBlock(userData, 0, userData.Length)).ToArray();
                        return data.Concat(Sign(data)).ToArray();
                    }
                }
            }

            public byte[] Unprotect(byte[] protectedData)
            {
                if (protectedData == null || protectedData.Length < 16 + 32)
                {
                    throw new CryptographicException("The data is not protected data.");
                }

                var data = protectedData.Take(protectedData.Length - 32).ToArray();
                var signature = protectedData.Skip(data.Length).ToArray();
                var expected = Sign(data);
                if (expected.Where((b, i) => b != signature[i]).Any())
                {
                    throw new CryptographicException("The protected data has been changed or was protected for another purpose.");
                }

                using (var aes = Aes.Create())
                {
                    aes.Key = _encryptionKey;
                    aes.IV = data.Take(16).ToArray();
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                    }
                }
            }

            private byte[] Sign(byte[] data)
            {
                using (var hmac = new HMACSHA256(_signingKey))
                {
                    return hmac.ComputeHash(data);
                }
            }
        }
    }
}
