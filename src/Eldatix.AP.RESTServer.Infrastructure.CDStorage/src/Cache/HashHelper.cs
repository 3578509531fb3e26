/*
 * Converts a string to its MD5 digest as 32 uppercase hex characters, two per byte, giving a
 * fixed-length token for any input length.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Eldatix.AP.RESTServer.Infrastructure.CDStorage.Cache
{
    internal static class HashHelper
    {
        public static string GetHash(String data)
        {
            var md5CryptoServiceProvider = new MD5CryptoServiceProvider();
            var hashBytes = md5CryptoServiceProvider.ComputeHash(Encoding.ASCII.GetBytes(data));
            var builder = new StringBuilder();
            foreach (var t in hashBytes)
                builder.Append(t.ToString("X2"));
            return builder.ToString();
        }
    }
}
