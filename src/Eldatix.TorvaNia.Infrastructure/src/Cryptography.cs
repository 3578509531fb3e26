/*
 * Static helpers for hashing strings, symmetric string encryption and generating random strings.
 * Hashes run the UTF-8 bytes through SHA-1 or SHA-512 and return Base64, and null input gives
 * null. Encrypt and Decrypt derive a 16-byte Triple DES key by MD5-hashing a key string, by
 * default the configured EncryptKey, and exchange Base64 text, so a string decrypts only with the
 * same key string. GenerateSecret and GeneratePassword draw every character through NextRandom,
 * which takes unbiased values from one shared cryptographic generator.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// Provides helper functions for creating encrypted string.
    /// </summary>
    public class Cryptography
    {
        private const string SecretEncryptKeySalt = "gf5EghFacv";
        /// <summary>
        /// 61 characters: the uppercase letters, the lowercase letters without l, and the digits.
        /// </summary>
        private const string PossibleChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz0123456789";
        private const string PunctuationChars = ".;:?!-_+*@&#$%={}";

        /// <summary>
        /// Shared by all callers; NextRandom locks on it around each read.
        /// </summary>
        private static readonly RandomNumberGenerator SecureRandom = RandomNumberGenerator.Create();

        /// <summary>
        /// Gets the secret encrypt key.
        /// </summary>
        public static string SecretEncryptKey => Configuration.SecuritySettings.Instance.MasterKey + SecretEncryptKeySalt;

        /// <summary>
        /// Computes the SHA1 hash.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static string ComputeSha1Hash(string data)
        {
            if (data == null)
            {
                return null;
            }

            var dataAsByte = Encoding.UTF8.GetBytes(data);
            var sha1 = new SHA1CryptoServiceProvider();
            var binryHash = sha1.ComputeHash(dataAsByte);
            // SHA-1 yields 20 bytes, so the result is always a 28-character Base64 string.
            var base64String = Convert.ToBase64String(binryHash);
            return base64String;
        }

        /// <summary>
        /// Computes the SHA512 hash.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static string ComputeSha512Hash(string data)
        {
            if (data == null)
            {
                return null;
            }

            using (var sha512 = SHA512.Create())
            {
                var dataAsByte = Encoding.UTF8.GetBytes(data);
                var binryHash = sha512.ComputeHash(dataAsByte);
                // SHA-512 yields 64 bytes, giving an 88-character Base64 string.
                var base64String = Convert.ToBase64String(binryHash);
                return base64String;
            }
        }

        /// <summary>
        /// Encrypts the specified string using triple DES symmetric algorithm.
        /// </summary>
        /// <param name="toEncrypt">To encrypt.</param>
        /// <returns>System.String.</returns>
        public static string Encrypt(string toEncrypt)
        {
            return Encrypt(toEncrypt, Configuration.SecuritySettings.Instance.EncryptKey);
        }

        /// <summary>
        /// Encrypts the specified string using triple DES symmetric algorithm.
        /// </summary>
        /// <param name="toEncrypt">To encrypt.</param>
        /// <param name="encryptKey">The encrypt key.</param>
        /// <returns>System.String.</returns>
        public static string Encrypt(string toEncrypt, string encryptKey)
        {
            // A null toEncrypt makes GetBytes throw ArgumentNullException.
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt); var md5CryptoService = new MD5CryptoServiceProvider();

            // MD5 of the key string gives 16 bytes, which Triple DES accepts as a two-key key, so
            // any key string maps to a valid key length.
            var keyArray = md5CryptoService.ComputeHash(Encoding.UTF8.GetBytes(encryptKey));
            md5CryptoService.Clear();

            // ECB needs no IV, so Decrypt can rebuild the transform from the key alone. PKCS7 pads
            // the input to whole 8-byte blocks.
            var tripleDESAlgo = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            var cTransform = tripleDESAlgo.CreateEncryptor();
            byte[] arrayResult = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tripleDESAlgo.Clear();
            // Example: a 5-byte plaintext pads to one 8-byte block, which encodes as 12 Base64
            // characters.
            return Convert.ToBase64String(arrayResult, 0, arrayResult.Length);
        }

        /// <summary>
        /// Decrypts the specified cipher string using triple DES symmetric algorithm.
        /// </summary>
        /// <param name="cipherString">The cipher string.</param>
        /// <returns>System.String.</returns>
        public static string Decrypt(string cipherString)
        {
            return Decrypt(cipherString, Configuration.SecuritySettings.Instance.EncryptKey);
        }

        /// <summary>
        /// Decrypts the specified cipher string using triple DES symmetric algorithm.
        /// </summary>
        /// <param name="cipherString">The cipher string.</param>
        /// <param name="encryptKey">The encrypt key.</param>
        /// <returns>System.String.</returns>
        public static string Decrypt(string cipherString, string encryptKey)
        {
            // Input that is not valid Base64 throws FormatException here, before any key work.
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            var md5CryptoService = new MD5CryptoServiceProvider();
            // Must hash the same key string that Encrypt used, since the key is derived the same
            // way on both sides.
            var keyArray = md5CryptoService.ComputeHash(Encoding.UTF8.GetBytes(encryptKey));
            md5CryptoService.Clear();

            var tripleDESAlgo = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            var cTransform = tripleDESAlgo.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0,
                toEncryptArray.Length);
            tripleDESAlgo.Clear();
            // The decrypted bytes are read as UTF-8, matching the encoding Encrypt used.
            return Encoding.UTF8.GetString(resultArray);
        }

        /// <summary>
        /// Generates the secret.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GenerateSecret()
        {
            const int possibleSpecialCharacters = 3;
            const int secretLength = 25;
            int specialCharacterIndex;
            var strBuilder = new StringBuilder();
            var special = new int[possibleSpecialCharacters];

            // Picks up to three punctuation positions from 0 to 23; if two draws are equal, fewer
            // than three positions are chosen.
            for (var counter = 0; counter < possibleSpecialCharacters; counter++)
            {
                special[counter] = NextRandom(0, secretLength - 1);
            }

            for (int i = 0; i < secretLength; i++)
            {
                // A punctuation index is drawn on every pass but used only at the positions chosen
                // above.
                specialCharacterIndex = NextRandom(0, PunctuationChars.Length - 1);
                if (special.Contains(i))
                {
                    strBuilder.Append(PunctuationChars[specialCharacterIndex]);
                }
                else
                {
                    // The upper bound is exclusive, so any of the 61 characters can be drawn.
                    strBuilder.Append(PossibleChars[NextRandom(0, PossibleChars.Length)]);
                }
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Generates a random password.
        /// </summary>
        /// <param name="length">Desired password length</param>
        /// <param name="digitsOnly">True if generate password containing only digits, false if letters</param>
        /// <returns></returns>
        public static string GeneratePassword(int length, bool digitsOnly)
        {
            var strBuilder = new StringBuilder();
            for (var i = 0; i < length; i++)
            {
                if (digitsOnly)
                {
                    // Appends a digit from 0 to 9 as text, so a length of 6 gives six digits; a
                    // length of 0 or less gives an empty string.
                    strBuilder.Append(NextRandom(0, 10));
                }
                else
                {
                    strBuilder.Append(PossibleChars[NextRandom(0, PossibleChars.Length)]);
                }
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Returns a uniform value in [minValue, maxValue), or minValue when the range is empty or
        /// negative.
        /// </summary>
        private static int NextRandom(int minValue, int maxValue)
        {
            if (maxValue <= minValue)
            {
                return minValue;
            }

            var range = (uint)(maxValue - minValue);
            // Rejects draws at or above the largest multiple of range so the modulo is not biased.
            // For range 10, uint.MaxValue % 10 is 5 and limit is 4294967290, so the accepted
            // values split evenly into ten residues.
            var limit = uint.MaxValue - uint.MaxValue % range;
            var buffer = new byte[4];
            uint value;
            do
            {
                lock (SecureRandom)
                {
                    SecureRandom.GetBytes(buffer);
                }

                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);

            return (int)(minValue + value % range);
        }
    }
}
