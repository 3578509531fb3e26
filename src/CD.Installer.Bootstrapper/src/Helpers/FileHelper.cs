using System.IO;

namespace Eldatix.CD.Installer.Bootstrapper.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// A usable installation folder: a rooted path without invalid characters.
        /// </summary>
        public static bool IsPathValid(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || !Path.IsPathRooted(path))
            {
                return false;
            }

            try
            {
                Path.GetFullPath(path);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
