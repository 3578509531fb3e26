/*
 * Builds an 8-character password, drawing each character from 62 letters and digits with a
 * cryptographic random number generator.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace Eldatix.TorvaNia.Security
{
    /// <summary>
    /// Contains methods for generating users' passwords
    /// </summary>
    public static class PasswordsGenerator
    {
        /// <summary>
        /// Generates temporary password for user
        /// </summary>
        /// <returns>Temporary password</returns>
        public static string GetTemporaryForUser()
        {
            const int passwordLength = 8;
            string validChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

            using (var randNum = RandomNumberGenerator.Create())
            {
                // Repeat yields the alphabet eight times, and each copy is mapped to one randomly
                // indexed character of it.
                return new string(Enumerable.Repeat(validChars, passwordLength).Select(s => s[NextIndex(randNum, s.Length)]).ToArray());
            }
        }

        private static int NextIndex(RandomNumberGenerator randNum, int maxValue)
        {
            var buffer = new byte[4];
            randNum.GetBytes(buffer);
            // Reads four random bytes as an unsigned 32-bit value and reduces it modulo maxValue.
            // For example, 4294967295 % 62 is 3, which selects 'D'.
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)maxValue);
        }
    }
}
