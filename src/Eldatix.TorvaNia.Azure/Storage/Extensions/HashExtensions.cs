using System;
using System.Security.Cryptography;
using System.Text;

namespace Eldatix.TorvaNia.Azure.Storage.Extensions;

/// <summary>
/// How a hash is written out as text.
/// </summary>
public enum HashEncoding
{
  Hex,
  Base64
}

public static class HashExtensions
{
  /// <summary>
  /// SHA-512 of the UTF-8 bytes of the value; hex digits are usable as table keys.
  /// </summary>
  public static string Sha512(this string value, HashEncoding encoding = HashEncoding.Base64)
  {
    if (value == null)
    {
      return null;
    }

    var hash = SHA512.HashData(Encoding.UTF8.GetBytes(value));
    return encoding == HashEncoding.Hex ? Convert.ToHexString(hash).ToLowerInvariant() : Convert.ToBase64String(hash);
  }
}
