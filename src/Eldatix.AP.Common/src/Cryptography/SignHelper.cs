/*
 * Checks an RSA signature over a string, using SHA-1 as the hash. The key is either the caller's
 * or the built-in IpsPublicKey, and both are in RSA XML key format.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Eldatix.AP.Common.Cryptography
{
    public class SignHelper
    {
        public static bool Verify(string data, string signature)
        {
            return Verify(data, signature, IpsPublicKey);
        }

        public static bool Verify(string data, string signature, string key)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
                {
                    rsa.FromXmlString(key);
                    // The text is hashed as UTF-16 little-endian bytes (Encoding.Unicode), so a
                    // signature made over the UTF-8 bytes of the same text won't verify. The
                    // signature must be Base64, or Convert throws FormatException.
                    bool verified = rsa.VerifyData(GetBytes(data), sha1, Convert.FromBase64String(signature));

                    return verified;
                }
            }
        }

        private static byte[] GetBytes(string str)
        {
            return Encoding.Unicode.GetBytes(str); 
        }

        private const string IpsPublicKey =
            "<RSAKeyValue><Modulus>rTecoNSh6HZWmSjju60izg7EQWCf4OZVoPA+HxBozUXP6Vq3WaHJKCXxWxLrBmSnK5GpoIYErMmKbUfi01VuFVPZz6eydLbW4VwrKZItPklkZ8L7LkUs8kCPEWBfDA7uy/FC88c+8+YfCejL7zAXMPRex5rTeAwLlFqd4bsnnJs=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
    }
}
