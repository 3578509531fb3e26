using System.Collections.Generic;
using System.Text;

namespace Eldatix.TorvaNia.Logging;

public class StringSplitter
{
    /// <summary>
    /// If the message size is above the allowed size splits the message into numbered chunks
    /// </summary>
    public static string[] Split(string message, int maxSizeBytes)
    {
        // A zero limit, a null or empty message, or a message that fits is returned as the only
        // element.
        if (maxSizeBytes == 0 ||
    string.IsNullOrEmpty(message) ||
    Encoding.Unicode.GetByteCount(message) <= maxSizeBytes)
        {
            return new string[] { message };
        }

        // UTF-16 uses two bytes per char. With a 64KB limit this gives (65536 - 20) / 2 = 32758
        // chars per chunk.
        var splitSize = (maxSizeBytes - 20) / 2; //20 bytes are reserved for the numbered prefix

        var entries = new List<string>();
        string remainingMessage = message;
        while (remainingMessage.Length > splitSize)
        {
            entries.Add(remainingMessage.Substring(0, splitSize));
            remainingMessage = remainingMessage.Substring(splitSize);
        }
        if (!string.IsNullOrEmpty(remainingMessage))
        {
            entries.Add(remainingMessage);
        }

        //add number to message
        var messageCount = entries.Count;
        for (var i = 0; i < messageCount; i++)
        {
            // The prefix reads like "2/3: ".
            entries[i] = $"{i + 1}/{messageCount}: " + entries[i];
        }

        return entries.ToArray();
    }
}
