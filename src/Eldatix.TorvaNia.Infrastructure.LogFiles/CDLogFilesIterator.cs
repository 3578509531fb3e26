using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure.LogFiles
{
    /// <summary>
    /// Walks the CD logs folder: from each folder that holds files, the one written last.
    /// </summary>
    public class CDLogFilesIterator : ILogFileIterator
    {
        public IEnumerable<string> GetLatestLogsFromFolder(string rootDirectory)
        {
            if (!Directory.Exists(rootDirectory))
            {
                yield break;
            }

            var folders = new[] { rootDirectory }.Concat(Directory.GetDirectories(rootDirectory, "*", SearchOption.AllDirectories));
            foreach (var folder in folders)
            {
                var latest = new DirectoryInfo(folder).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
                if (latest != null)
                {
                    yield return latest.FullName;
                }
            }
        }
    }
}
