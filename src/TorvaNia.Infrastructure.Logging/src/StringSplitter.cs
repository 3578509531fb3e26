using System;
using System.Collections.Generic;

namespace TorvaNia.Infrastructure.Logging
{
    public class StringSplitter
    {
        /// <summary>
        /// Splits the specified string to smaller strings with the maximum size <see cref="maxSizeBytes"/>. 
        /// Notice that the message uses <see cref="Encoding.Unicode"/> (2 byte) encoding.
        /// </summary>
        /// <param name="message">The string message</param>
        /// <param name="maxSizeBytes">The maximum size of bytes the message can tolerate.</param>
        /// <returns>Array of split strings</returns>
        public static string[] Split(string message, int maxSizeBytes)
        {
            // Returned unsplit when maxSizeBytes is 0, when the message is null or empty, or when
            // it fits. Size is counted in UTF-16 bytes.
            if (maxSizeBytes == 0 || string.IsNullOrEmpty(message) || System.Text.Encoding.Unicode.GetByteCount(message) <= maxSizeBytes)
            {
                return new[] { message };
            }

            // Reserves 20 bytes for the "i/n: " prefix. With 65536 bytes a piece holds 32758
            // chars, so a 70000-char message becomes three pieces prefixed "1/3: ", "2/3: " and
            // "3/3: ".
            int actualItemsInArray = (maxSizeBytes - 20) / 2;

            var splitted = new List<string>();
            string remaining = message;
            while (remaining.Length > actualItemsInArray)
            {
                splitted.Add(remaining.Substring(0, actualItemsInArray));
                remaining = remaining.Substring(actualItemsInArray);
            }

            if (!string.IsNullOrEmpty(remaining))
            {
                splitted.Add(remaining);
            }

            // Add reference info
            var count = splitted.Count;
            for (int i = 0; i < count; i++)
            {
                splitted[i] = $"{i + 1}/{count}: " + splitted[i];
            }

            return splitted.ToArray();
        }
    }
}
