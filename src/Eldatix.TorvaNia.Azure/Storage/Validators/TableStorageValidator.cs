using System.Text.RegularExpressions;

namespace Eldatix.TorvaNia.Azure.Storage.Validators;

/// <summary>
/// Rules of Azure Table Storage for PartitionKey and RowKey values.
/// </summary>
public static class TableStorageValidator
{
  /// <summary>
  /// Characters not allowed in table keys: '/', '\', '#', '?' and control characters.
  /// </summary>
  public static readonly Regex DisallowedCharsInTableKeys = new Regex(@"[\\/#?\u0000-\u001F\u007F-\u009F]", RegexOptions.Compiled);

  /// <summary>
  /// Largest key size in characters (1 KiB).
  /// </summary>
  public const int MaxTableKeyLength = 1024;

  public static bool ValidTableKey(string key)
  {
    return !string.IsNullOrEmpty(key) && key.Length <= MaxTableKeyLength && !DisallowedCharsInTableKeys.IsMatch(key);
  }
}
