using System.Collections.Generic;

namespace Eldatix.TorvaNia.Infrastructure.LogFiles
{
    public interface ILogFileIterator
    {
        /// <summary>
        /// The paths of the newest log file in the folder and in each folder below it.
        /// </summary>
        IEnumerable<string> GetLatestLogsFromFolder(string rootDirectory);
    }
}
