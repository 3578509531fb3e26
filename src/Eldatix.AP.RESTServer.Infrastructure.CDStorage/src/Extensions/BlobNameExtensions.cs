/*
 * Turns blob names into file names by replacing characters with underscores, and checks whether a
 * file name ends in .zip.
 */
using System.IO;

namespace Eldatix.AP.RESTServer.Infrastructure.CDStorage.Extensions
{
    public static class BlobNameExtensions
    {
        public static string GetBlobFileName(this string name, bool isCompressed)
        {
            // Each listed character or the pair "}#" becomes "_", for example "a b/c(1)" gives
            // "a_b_c_1_", and compressed names then get ".zip".
            string fileName = name
                .Replace(" ", "_")
                .Replace("}#", "_")
                .Replace("/", "_")
                .Replace("(", "_")
                .Replace(")", "_")
                .Replace("~", "_")
                .Replace(",", "_");
            if (isCompressed)
            {
                fileName += ".zip";
            }
            return fileName;
        }
        public static string GetJsonFileName(string toolBid)
        {
            return GetBlobFileName($"{toolBid}.json", false);
        }
        public static bool HasZipExtension(this string fileName)
        {
            // The comparison ignores case, so both "data.ZIP" and "data.zip" count, while
            // "data.zip.json" does not.
            return Path.GetExtension(fileName)?.ToLowerInvariant() == ".zip";
        }
    }
}
