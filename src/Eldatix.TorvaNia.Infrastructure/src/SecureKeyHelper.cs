/*
 * Makes and checks time-limited SHA-1 hashes by hashing the key, a fixed salt and the number of
 * whole ten-minute windows since a base date together. A hash matches when it equals the hash for
 * the current window or for the window ten minutes earlier.
 */
using System;

namespace Eldatix.TorvaNia.Infrastructure
{
    public static class SecureKeyHelper
    {
        private const string PasswordSalt = "<password-salt>";
        public const int MinMinutesValid = 10;
        public const int MaxMinutesValid = 20;

        public static string CalculateHash(string key, DateTime? date = null)
        {
            date = date ?? DateTime.Now;
            return Cryptography.ComputeSha1Hash(key + PasswordSalt + GetCountOf10MinutesFromBaseDate(date.Value));
        }

        public static bool CheckKeyAgainstHash(string key, string hash, DateTime? date = null)
        {
            date = date ?? DateTime.Now;
            // Windows have fixed edges, so a hash made in window n passes until window n+1 ends:
            // made in a window's last minute it lasts about 10 minutes, made at its start about
            // 20.
            string hashFrom10MinutesInPast = CalculateHash(key, date.Value.AddMinutes(-MinMinutesValid)); //Hash 10 to 20 minutes in the past
            string hashOfCurrentWindow = CalculateHash(key, date);
            return hashFrom10MinutesInPast == hash || hashOfCurrentWindow == hash;
        }

        private static long GetCountOf10MinutesFromBaseDate(DateTime date)
        {
            // The cast truncates the total minutes before the integer division, so 25.9 minutes
            // past the base date gives 25 / 10 = 2.
            return (long)date.Subtract(new DateTime(2000, 1, 1)).TotalMinutes / 10;
        }
    }
}
