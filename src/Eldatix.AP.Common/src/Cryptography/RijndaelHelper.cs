/*
 * Encrypts and decrypts bytes and strings with Rijndael at a 128-bit block size and PKCS7 padding,
 * using either a caller's key and IV or the class's built-in Key and IV. The string methods go
 * from UTF-8 to bytes to Base64 and back. Both string methods return null for null, empty or
 * whitespace input instead of processing it.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Eldatix.AP.Common.Cryptography
{
    public class RijndaelHelper
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CHR");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");

        public static byte[] Encrypt(byte[] dataToEncrypt, byte[] key, byte[] iv)
        {
            var rijndaelManaged = new RijndaelManaged
            {
                BlockSize = 128,
                Padding = PaddingMode.PKCS7
            };
            // Data is pushed through a CryptoStream in write mode into a MemoryStream.
            // FlushFinalBlock writes the padded last block; without it the output would be missing
            // its final block.
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                CryptoStream csEncrypt = new CryptoStream(msEncrypt, rijndaelManaged.CreateEncryptor(key, iv),
                    CryptoStreamMode.Write);
                csEncrypt.Write(dataToEncrypt, 0, dataToEncrypt.Length);
                csEncrypt.FlushFinalBlock();
                msEncrypt.Flush();
                return msEncrypt.ToArray();
            }
        }

        public static byte[] Decrypt(byte[] dataToDecrypt, byte[] key, byte[] iv)
        {
            var rijndaelManaged = new RijndaelManaged
            {
                BlockSize = 128,
                Padding = PaddingMode.PKCS7
            };
            // Decryption also uses write mode: the ciphertext is written in and the plaintext
            // collects in msDecrypt. A wrong key, IV or padding surfaces as a
            // CryptographicException from FlushFinalBlock.
            using (MemoryStream msDecrypt = new MemoryStream())
            {
                CryptoStream csDecrypt = new CryptoStream(msDecrypt, rijndaelManaged.CreateDecryptor(key, iv),
                    CryptoStreamMode.Write);
                csDecrypt.Write(dataToDecrypt, 0, dataToDecrypt.Length);
                csDecrypt.FlushFinalBlock();
                return msDecrypt.ToArray();
            }
        }

        public static byte[] Encrypt(byte[] data)
        {
            return Encrypt(data, Key, IV);
        }

        public static byte[] Decrypt(byte[] data)
        {
            return Decrypt(data, Key, IV);
        }

        public static string EncryptString(string plainText)
        {
            string result = null;
            if (!string.IsNullOrWhiteSpace(plainText))
            {
                // Example: a whitespace-only string such as "  " returns null rather than
                // ciphertext, so an encrypt-then-decrypt round trip doesn't preserve it.
                result = System.Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plainText), Key, IV));
            }
            return result;
        }

        public static string DecryptString(string cipherText)
        {
            string result = null;
            if (!string.IsNullOrWhiteSpace(cipherText))
            {
                result = Encoding.UTF8.GetString(Decrypt(System.Convert.FromBase64String(cipherText), Key, IV));
            }

            return result;
        }
    }
}
